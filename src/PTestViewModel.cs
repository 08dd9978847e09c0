/*
 * A WPF view model that binds a form of text boxes and one date picker to the single PTestModel
 * object held by the App. The constructor fixes the thread's date and time patterns, wires every
 * command to a handler that forwards to the model, and selects token A so that the per-field
 * Active flags start in a defined state. Each text property reads and writes straight through to a
 * model field and cuts the text to a fixed length while the size-limit checkbox is on. Handlers
 * that change many fields at once raise PropertyChanged with a null name, so every binding
 * re-reads, including the Active flags, which raise no events of their own.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Input;
 
using Microsoft.Win32;

using PTest.Properties;


namespace PTest
{
    /// <summary>
    /// Holds no field values of its own apart from the token and the size-limit switch; everything
    /// else lives in the model or in the App, so several views bound to it see the same data.
    /// </summary>
    class PTestViewModel : INotifyPropertyChanged
    {
        #region data property size limits

        /// <summary>
        /// Maximum character counts that CutToTextFieldLimitIfLimitOn applies to the matching
        /// properties, both when a value is read and when it is written.
        /// </summary>
        private const int SIZE_LIMIT_NAME = 32;
        private const int SIZE_LIMIT_DATE = 10;
        private const int SIZE_LIMIT_TIME = 8;
        /// <summary>
        /// Shared by the external card index number, the order number and the image number. The
        /// last two are also checked to be Int32 values, which in practice rejects anything longer
        /// than 10 or 11 characters well before this limit.
        /// </summary>
        private const int SIZE_LIMIT_INDEX = 20;
        private const int SIZE_LIMIT_SEX = 1;
        private const int SIZE_LIMIT_PREGNANCY = 1;
        private const int SIZE_LIMIT_DENTIST = 12;
        /// <summary>
        /// Shared by the computer name, sender and receiver fields.
        /// </summary>
        private const int SIZE_LIMIT_STATION = 20;
        private const int SIZE_LIMIT_TYPE = 4;
        private const int SIZE_LIMIT_RESPONSIBLE = 12;
        private const int SIZE_LIMIT_REASON = 31;
        private const int SIZE_LIMIT_DIAGNOSIS = 99;
        /// <summary>
        /// Shared by radiation time, tube voltage and tube current. These fields are cut to length
        /// but, unlike order and image numbers, are not checked to be numeric.
        /// </summary>
        private const int SIZE_LIMIT_INTVALUE = 5;
        private const int SIZE_LIMIT_FILENAME = 99;

        #endregion data property size limits

#pragma warning disable 0169
        /// <summary>
        /// Backing store for TokenSelection. It is read directly by OnSendExecuted, so the token
        /// sent is always the last one assigned through the property.
        /// </summary>
        private SlidaTokens _tokenSelection;
        /// <summary>
        /// Cached reference to App.PTestData. Every field property reads and writes through it, so
        /// it must be re-read whenever the App's model object may have been replaced.
        /// </summary>
        private PTestModel  _pTestModel;
        /// <summary>
        /// Starts true, so cutting to length is on until the user clears the checkbox.
        /// </summary>
        private bool        _checkBoxFieldSizeLimit = true;
#pragma warning restore 0169

        /// <summary>
        /// PropertyChanged event is  to notify UI when a certain property value has changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #region ICommand Objects

        /// <summary>
        /// Every command is created with a can-execute predicate that always returns true, so
        /// buttons bound to them are never disabled by the command itself.
        /// </summary>
        public ICommand LoadData { get; private set; }
        public ICommand Send { get; private set; }
        public ICommand SaveData { get; private set; }
        public ICommand TaskSwitch { get; private set; }
        public ICommand CreateData { get; private set; }
        public ICommand InsertDateTime { get; private set; }
        public ICommand About { get; private set; }
        public ICommand ClearData { get; private set; }
        public ICommand Exit { get; private set; }
        public ICommand  BrowseSlidaPath { get; private set; }
        public ICommand  BrowseSidexisPath { get; private set; }
        public ICommand  BrowseImageFilename { get; private set; }

        #endregion ICommand Objects

        #region TextBoxActive bound values

        /// <summary>
        /// These flags are plain auto-properties that raise no PropertyChanged. A bound control
        /// only picks up a new value when the TokenSelection setter raises its null-name
        /// notification afterwards. Until the constructor sets the first token, all of them are
        /// false.
        /// </summary>
        public Boolean TextBoxNameActive { get; set; }
        public Boolean TextBoxFirstNameActive { get; set; }
        public Boolean TextBoxDateOfBirthActive { get; set; }
        public Boolean TextBoxExtCardIndexNoActive { get; set; }

        public Boolean TextBoxNameNewActive { get; set; }
        public Boolean TextBoxFirstNameNewActive { get; set; }
        public Boolean TextBoxDateOfBirthNewActive { get; set; }
        public Boolean TextBoxExtCardIndexNoNewActive { get; set; }
        public Boolean TextBoxSexNewActive { get; set; }
        public Boolean TextBoxPregnancyNewActive { get; set; }
        public Boolean TextBoxPermanentDentistNewActive { get; set; }

        public Boolean TextBoxComputernameActive { get; set; }
        public Boolean DatePickerOrderDateActive { get; set; }
        public Boolean TextBoxOrderTimeActive { get; set; }
        public Boolean TextBoxSenderActive { get; set; }
        public Boolean TextBoxReceiverActive { get; set; }
        public Boolean TextBoxOrderNoActive { get; set; }

        public Boolean TextBoxImageNoActive { get; set; }
        public Boolean TextBoxImageTypeActive { get; set; }
        public Boolean TextBoxDateOfImageActive { get; set; }
        public Boolean TextBoxTimeOfImageActive { get; set; }
        public Boolean TextBoxResponsiblePersonActive { get; set; }
        public Boolean TextBoxReasonActive { get; set; }
        public Boolean TextBoxDiagnosisActive { get; set; }
        public Boolean TextBoxRadiationTimeActive { get; set; }
        public Boolean TextBoxTubeVoltageActive { get; set; }
        public Boolean TextBoxTubeCurrentActive { get; set; }

        public Boolean TextBoxFilenameActive { get; set; }

        #endregion

        #region  ctor & field initialization

        /// <summary>
        /// Order matters here: the culture is set first, then the commands, then the model
        /// reference. The token is assigned last because its setter raises PropertyChanged and
        /// should only run once the object is fully built.
        /// </summary>
        public PTestViewModel()
        {
            #region set culture info for date and time formats

            // Starts from a specific culture for the user's current culture name, then overrides
            // only the short date and time patterns. Other culture settings, such as separators
            // and month names, stay as the user's culture has them.
            var ci = CultureInfo.CreateSpecificCulture(CultureInfo.CurrentCulture.Name);

            ci.DateTimeFormat.ShortDatePattern = "dd.MM.yyyy";
            ci.DateTimeFormat.ShortTimePattern = "HH:mm:ss";

            // Only the thread that constructs the view model gets this culture; other threads keep
            // their own.
            Thread.CurrentThread.CurrentCulture = ci;

            #endregion

            // The handler receives the command parameter as its object argument; none of the
            // handlers below make use of it.
            LoadData         = new ActionCommand(OnLoadDataExecuted,         x => true);
            Send             = new ActionCommand(OnSendExecuted,             x => true);
            SaveData         = new ActionCommand(OnSaveDataExecuted,         x => true);
            TaskSwitch       = new ActionCommand(OnTaskSwitchExecuted,       x => true);
            CreateData       = new ActionCommand(OnCreateDataExecuted,       x => true);
            InsertDateTime   = new ActionCommand(OnInsertDateTimeExecuted,   x => true);
            this.About       = new ActionCommand(OnAboutExecuted,            x => true);
            ClearData        = new ActionCommand(OnClearDataExecuted,        x => true);
            Exit             = new ActionCommand(OnExitExecuted,             x => true);
            BrowseSlidaPath  = new ActionCommand(OnBrowseSlidaPath,          x => true);
            BrowseSidexisPath = new ActionCommand(OnBrowseSidexisPath,       x => true);
            BrowseImageFilename = new ActionCommand(OnBrowseImageFilename,   x => true);

            // Taken from the App, not created here, so loaded or created data is shared with the
            // rest of the application.
            this._pTestModel = ((App)Application.Current).PTestData;

            // Goes through the property setter, not the field, so the Active flags are set for
            // token A at start-up.
            TokenSelection   = SlidaTokens.A;
        }


        #endregion

        #region public properties

        /// <summary>
        /// Token A -> full set
        /// Tokens N -> Patient data
        /// Tokens C -> Computer information
        /// Tokens O -> Order
        /// Token I -> Image
        /// Tokens M -> Image description
        /// Token U -> Patient data update in PDM
        /// Token T -> Process approval (from Appligator or GDT protocol) and teeth state (from SIDEXIS)
        /// </summary>
        public SlidaTokens TokenSelection
        {
            get
            {
                return _tokenSelection;
            }
            set
            {
                _tokenSelection = value;

                // Sender and receiver belong to none of the Enable groups below, so they are set
                // once here and stay enabled for every token.
                TextBoxSenderActive   = true;
                TextBoxReceiverActive = true;

                // Each case first sets whole groups with the Enable helpers and then overrides
                // single flags. The overrides must come after the group calls, or the group call
                // would reset them. A value not listed here leaves every flag except sender and
                // receiver as the previous token set it.
                switch (value)
                {
                    // Example for A: the image group is switched off, which also clears the order
                    // number, and then only the image number is switched back on.
                    case SlidaTokens.A:
                        EnablePatientRelatedData(true);
                        EnablePatientRelatedDataNew(false);
                        EnablePracticeRelevantData(true);
                        EnableImageRelatedData(false);

                        // This override runs after EnableImageRelatedData(false), so of the twelve
                        // image-group fields only the image number ends up active.
                        TextBoxImageNoActive = true;
                    break;

                    // The image group includes the order number and file name, so both are
                    // switched off again after the group is enabled.
                    case SlidaTokens.I:
                        EnablePatientRelatedData(true);
                        EnablePatientRelatedDataNew(false);
                        EnablePracticeRelevantData(false);
                        EnableImageRelatedData(true);

                        TextBoxOrderNoActive  = false;
                        TextBoxFilenameActive = false;
                    break;

                    // The whole image group is switched off, then six of its fields are switched
                    // back on. Diagnosis, reason, radiation and tube values stay off.
                    case SlidaTokens.M:
                        EnablePatientRelatedData(true);
                        EnablePatientRelatedDataNew(false);
                        EnablePracticeRelevantData(false);
                        EnableImageRelatedData(false);

                        TextBoxImageNoActive  = true;
                        TextBoxImageTypeActive = true;
                        TextBoxDateOfImageActive = true;
                        TextBoxTimeOfImageActive = true;
                        TextBoxResponsiblePersonActive = true;
                        TextBoxFilenameActive = true;
                    break;

                    // Only the new-patient group is active, minus pregnancy. The current patient
                    // fields are off, so N is the one token shown here that disables them.
                    case SlidaTokens.N:
                        EnablePatientRelatedData(false);
                        EnablePatientRelatedDataNew(true);
                        EnablePracticeRelevantData(false);
                        EnableImageRelatedData(false);

                        TextBoxPregnancyNewActive = false;
                    break;

                    // Same groups as A, but without the extra image number override, so no image
                    // field is active.
                    case SlidaTokens.S:
                        EnablePatientRelatedData(true);
                        EnablePatientRelatedDataNew(false);
                        EnablePracticeRelevantData(true);
                        EnableImageRelatedData(false);
                    break;

                    // Sex and pregnancy are switched on after the new-patient group was disabled,
                    // so they are the only two fields of that group that stay active.
                    case SlidaTokens.T:
                        EnablePatientRelatedData(true);
                        EnablePatientRelatedDataNew(false);
                        TextBoxSexNewActive = true;
                        TextBoxPregnancyNewActive = true;
                        EnablePracticeRelevantData(false);
                        EnableImageRelatedData(true);
                        TextBoxFilenameActive = false;
                    break;

                    // Both patient groups are enabled, then pregnancy is taken back out of the new
                    // group.
                    case SlidaTokens.U:
                        EnablePatientRelatedData(true);
                        EnablePatientRelatedDataNew(true);
                        TextBoxPregnancyNewActive = false;
                        EnablePracticeRelevantData(false);
                        EnableImageRelatedData(false);
                    break;

                    // Like S plus sex and pregnancy, with three image-group fields re-enabled at
                    // the end: order number, image type and reason.
                    case SlidaTokens.X:
                        EnablePatientRelatedData(true);
                        EnablePatientRelatedDataNew(false);
                        TextBoxSexNewActive = true;
                        TextBoxPregnancyNewActive = true;
                        EnablePracticeRelevantData(true);
                        EnableImageRelatedData(false);
                        
                        TextBoxOrderNoActive  = true;
                        TextBoxImageTypeActive = true;
                        TextBoxReasonActive = true;
                    break;
                }

                // With no name given, the event reports that every property changed. This is what
                // pushes the new Active flags, which have no events of their own, to the UI.
                OnPropertyChanged();
            }
        }

        #region Files (mailslot and task switch)

        /// <summary>
        /// Stored on the App instead of the model, so the path survives model reloads and is the
        /// one OnSendExecuted passes to SendData. No length limit is applied to it.
        /// </summary>
        public String TextBoxMailslot
        {
            get
            {
                return ((App)Application.Current).slidaFile;
            }
            set
            {
                ((App)Application.Current).slidaFile = value;

                OnPropertyChanged("TextBoxMailslot");
            }
        }
        public String TextBoxTaskSwitch
        {
            get
            {
                return ((App)Application.Current).sidexisFile;
            }
            set
            {
                ((App)Application.Current).sidexisFile = value;

                OnPropertyChanged("TextBoxTaskSwitch");
            }
        }

        #endregion


        #region CheckBoxFieldSizeLimitActive

        /// <summary>
        /// Raises a null-name change, so every field getter is re-read and the display is cut or
        /// uncut at once. The model keeps whatever text it already had until a setter runs again.
        /// </summary>
        public Boolean CheckBoxFieldSizeLimit
        {
            get
            {
                return _checkBoxFieldSizeLimit;
            }

            set
            {
                _checkBoxFieldSizeLimit = value;
                
                // The null name makes WPF re-query all bound properties, which is needed because
                // the limit affects every text getter.
                OnPropertyChanged();
            }
        }

        #endregion

        #region Patient data

        /// <summary>
        /// Pattern shared by all text fields. The setter cuts the value before storing it, so with
        /// the limit on the model never gets more than the limit from here. The getter cuts again
        /// because the model can also be filled by load or create, or while the limit was off.
        /// Example: with the limit on, a 40-character name is stored as its first 32 characters.
        /// </summary>
        public String TextBoxName
        {
            get
            {
                return CutToTextFieldLimitIfLimitOn(_pTestModel.Name, SIZE_LIMIT_NAME);
            }
            set
            {
                // The model field must not be null when the getter runs with the limit on, because
                // the cutting helper reads Length.
                _pTestModel.Name = CutToTextFieldLimitIfLimitOn(value, PTestViewModel.SIZE_LIMIT_NAME);
                
                OnPropertyChanged("TextBoxName");
            }
        }

        public String TextBoxFirstName
        {
            get
            {
                return CutToTextFieldLimitIfLimitOn(_pTestModel.FirstName, SIZE_LIMIT_NAME);
            }
            set
            {
                _pTestModel.FirstName = CutToTextFieldLimitIfLimitOn(value, PTestViewModel.SIZE_LIMIT_NAME);
                
                OnPropertyChanged("TextBoxFirstName");
            }
        }

        public String TextBoxDateOfBirth
        {
            get
            {
                return CutToTextFieldLimitIfLimitOn(_pTestModel.DateOfBirth, SIZE_LIMIT_DATE);
            }
            set
            {
                _pTestModel.DateOfBirth = CutToTextFieldLimitIfLimitOn(value, PTestViewModel.SIZE_LIMIT_DATE);
                
                OnPropertyChanged("TextBoxDateOfBirth");
            }
        }

        public String TextBoxExtCardIndexNo
        {
            get
            {
                return CutToTextFieldLimitIfLimitOn(_pTestModel.ExtCardIndexNo, SIZE_LIMIT_INDEX);
            }
            set
            {
                _pTestModel.ExtCardIndexNo = CutToTextFieldLimitIfLimitOn(value, PTestViewModel.SIZE_LIMIT_INDEX);
                
                OnPropertyChanged("TextBoxExtCardIndexNo");
            }
        }

        #endregion

        #region Patient data (new)

        public String TextBoxNameNew
        {
            get
            {
                return CutToTextFieldLimitIfLimitOn(_pTestModel.NameNew, SIZE_LIMIT_NAME);
            }
            set
            {
                _pTestModel.NameNew = CutToTextFieldLimitIfLimitOn(value, PTestViewModel.SIZE_LIMIT_NAME);
                
                OnPropertyChanged("TextBoxNameNew");
            }
        }

        public String TextBoxFirstNameNew
        {
            get
            {
                return CutToTextFieldLimitIfLimitOn(_pTestModel.FirstNameNew, SIZE_LIMIT_NAME);
            }
            set
            {
                _pTestModel.FirstNameNew = CutToTextFieldLimitIfLimitOn(value, PTestViewModel.SIZE_LIMIT_NAME);
                
                OnPropertyChanged("TextBoxFirstNameNew");
            }
        }

        public String TextBoxDateOfBirthNew
        {
            get
            {
                return CutToTextFieldLimitIfLimitOn(_pTestModel.DateOfBirthNew, SIZE_LIMIT_DATE);
            }
            set
            {
                _pTestModel.DateOfBirthNew = CutToTextFieldLimitIfLimitOn(value, PTestViewModel.SIZE_LIMIT_DATE);
                
                OnPropertyChanged("TextBoxDateOfBirthNew");
            }
        }

        public String TextBoxExtCardIndexNoNew
        {
            get
            {
                return CutToTextFieldLimitIfLimitOn(_pTestModel.ExtCardIndexNoNew, SIZE_LIMIT_INDEX);
            }
            set
            {
                _pTestModel.ExtCardIndexNoNew = CutToTextFieldLimitIfLimitOn(value, PTestViewModel.SIZE_LIMIT_INDEX);
                
                OnPropertyChanged("TextBoxExtCardIndexNoNew");
            }
        }

        /// <summary>
        /// With a limit of one character, typing "FM" stores only "F" while the limit is on.
        /// </summary>
        public String TextBoxSexNew
        {
            get
            {
                return CutToTextFieldLimitIfLimitOn(_pTestModel.SexNew, SIZE_LIMIT_SEX);
            }
            set
            {
                _pTestModel.SexNew = CutToTextFieldLimitIfLimitOn(value, PTestViewModel.SIZE_LIMIT_SEX);
                
                OnPropertyChanged("TextBoxSexNew");
            }
        }

        public String TextBoxPregnancyNew
        {
            get
            {
                return CutToTextFieldLimitIfLimitOn(_pTestModel.PregnancyNew, SIZE_LIMIT_PREGNANCY);
            }
            set
            {
                _pTestModel.PregnancyNew = CutToTextFieldLimitIfLimitOn(value, PTestViewModel.SIZE_LIMIT_PREGNANCY);
                
                OnPropertyChanged("TextBoxPregnancyNew");
            }
        }

        public String TextBoxPermanentDentistNew
        {
            get
            {
                return CutToTextFieldLimitIfLimitOn(_pTestModel.PermanentDentistNew, SIZE_LIMIT_DENTIST);
            }
            set
            {
                _pTestModel.PermanentDentistNew = CutToTextFieldLimitIfLimitOn(value, PTestViewModel.SIZE_LIMIT_DENTIST);
                
                OnPropertyChanged("TextBoxPermanentDentistNew");
            }
        }

        #endregion

        #region Practice details

        #region Computer Information

        public String TextBoxComputername
        {
            get
            {
                return CutToTextFieldLimitIfLimitOn(_pTestModel.Computername, SIZE_LIMIT_STATION);
            }
            set
            {
                _pTestModel.Computername = CutToTextFieldLimitIfLimitOn(value, PTestViewModel.SIZE_LIMIT_STATION);
                
                OnPropertyChanged("TextBoxComputername");
            }
        }

        #endregion

        #region Order

        /// <summary>
        /// The model stores the order date as text in dd.MM.yyyy form. This property converts that
        /// text to and from a nullable DateTime for a date picker.
        /// </summary>
        public DateTime? DatePickerOrderDate
        {
            get
            {
                // Null or empty text gives a cleared picker instead of a parse attempt.
                if (string.IsNullOrEmpty(_pTestModel.OrderDate))
                    return null;

                DateTime orderDate;

                // Parsed with the invariant culture and an exact pattern, so the result does not
                // depend on the thread culture. Example: "05.03.2021" gives 5 March 2021, while
                // "31.02.2021" or "5.3.2021" gives null and shows an empty picker, although the
                // model text is left unchanged.
                return
                        DateTime.TryParseExact(_pTestModel.OrderDate, "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out orderDate)
                        ? orderDate
                        : (DateTime?)null
                        ;
            }
            set
            {
                // A cleared picker stores an empty string, not null, which keeps the text getters
                // and the empty check above working. A four-digit year always gives exactly 10
                // characters, matching SIZE_LIMIT_DATE, so no cutting is done here.
                _pTestModel.OrderDate =
                        value.HasValue
                        ? value.Value.ToString("dd.MM.yyyy")
                        : string.Empty
                        ;
                
                OnPropertyChanged("DatePickerOrderDate");
            }
        }

        public String TextBoxOrderTime
        {
            get
            {
                return CutToTextFieldLimitIfLimitOn(_pTestModel.OrderTime, SIZE_LIMIT_TIME);
            }
            set
            {
                _pTestModel.OrderTime = CutToTextFieldLimitIfLimitOn(value, PTestViewModel.SIZE_LIMIT_TIME);
                
                OnPropertyChanged("TextBoxOrderTime");
            }
        }

        public String TextBoxSender
        {
            get
            {
                return CutToTextFieldLimitIfLimitOn(_pTestModel.Sender, SIZE_LIMIT_STATION);
            }
            set
            {
                _pTestModel.Sender = CutToTextFieldLimitIfLimitOn(value, PTestViewModel.SIZE_LIMIT_STATION);
                
                OnPropertyChanged("TextBoxSender");
            }
        }

        public String TextBoxReceiver
        {
            get
            {
                return CutToTextFieldLimitIfLimitOn(_pTestModel.Receiver, SIZE_LIMIT_STATION);
            }
            set
            {
                _pTestModel.Receiver = CutToTextFieldLimitIfLimitOn(value, PTestViewModel.SIZE_LIMIT_STATION);
                
                OnPropertyChanged("TextBoxReceiver");
            }
        }

        /// <summary>
        /// Order number setter: the value must be empty or parse as an Int32, otherwise the setter
        /// throws and the model is left unchanged.
        /// </summary>
        public String TextBoxOrderNo
        {
            get
            {
                return CutToTextFieldLimitIfLimitOn(_pTestModel.OrderNo, SIZE_LIMIT_INDEX);
            }
            set
            {
                // Runs on the value before it is cut, so the full typed text must be a valid
                // Int32. Example: "123" and "-5" pass, "12a" and "99999999999" throw.
                CheckIfInt(value);

                _pTestModel.OrderNo = CutToTextFieldLimitIfLimitOn(value, PTestViewModel.SIZE_LIMIT_INDEX);
                
                OnPropertyChanged("TextBoxOrderNo");
            }
        }

        #endregion

        #region Image

        /// <summary>
        /// Same rule as the order number: empty or an Int32, checked before cutting.
        /// </summary>
        public String TextBoxImageNo
        {
            get
            {
                return CutToTextFieldLimitIfLimitOn(_pTestModel.ImageNo, SIZE_LIMIT_INDEX);
            }
            set
            {
                CheckIfInt(value);

                _pTestModel.ImageNo = CutToTextFieldLimitIfLimitOn(value, PTestViewModel.SIZE_LIMIT_INDEX);
                
                OnPropertyChanged("TextBoxImageNo");
            }
        }

        public String TextBoxImageType
        {
            get
            {
                return CutToTextFieldLimitIfLimitOn(_pTestModel.ImageType, SIZE_LIMIT_TYPE);
            }
            set
            {
                _pTestModel.ImageType = CutToTextFieldLimitIfLimitOn(value, PTestViewModel.SIZE_LIMIT_TYPE);
                
                OnPropertyChanged("TextBoxImageType");
            }
        }

        public String TextBoxDateOfImage
        {
            get
            {
                return CutToTextFieldLimitIfLimitOn(_pTestModel.DateOfImage, SIZE_LIMIT_DATE);
            }
            set
            {
                _pTestModel.DateOfImage = CutToTextFieldLimitIfLimitOn(value, PTestViewModel.SIZE_LIMIT_DATE);
                
                OnPropertyChanged("TextBoxDateOfImage");
            }
        }

        public String TextBoxTimeOfImage
        {
            get
            {
                return CutToTextFieldLimitIfLimitOn(_pTestModel.TimeOfImage, SIZE_LIMIT_TIME);
            }
            set
            {
                _pTestModel.TimeOfImage = CutToTextFieldLimitIfLimitOn(value, PTestViewModel.SIZE_LIMIT_TIME);
                
                OnPropertyChanged("TextBoxTimeOfImage");
            }
        }

        public String TextBoxResponsiblePerson
        {
            get
            {
                return CutToTextFieldLimitIfLimitOn(_pTestModel.ResponsiblePerson, SIZE_LIMIT_RESPONSIBLE);
            }
            set
            {
                _pTestModel.ResponsiblePerson = CutToTextFieldLimitIfLimitOn(value, PTestViewModel.SIZE_LIMIT_RESPONSIBLE);
                
                OnPropertyChanged("TextBoxResponsiblePerson");
            }
        }

        public String TextBoxReason
        {
            get
            {
                return CutToTextFieldLimitIfLimitOn(_pTestModel.Reason, SIZE_LIMIT_REASON);
            }
            set
            {
                _pTestModel.Reason = CutToTextFieldLimitIfLimitOn(value, PTestViewModel.SIZE_LIMIT_REASON);
                
                OnPropertyChanged("TextBoxReason");
            }
        }

        public String TextBoxDiagnosis
        {
            get
            {
                return CutToTextFieldLimitIfLimitOn(_pTestModel.Diagnosis, SIZE_LIMIT_DIAGNOSIS);
            }
            set
            {
                _pTestModel.Diagnosis = CutToTextFieldLimitIfLimitOn(value, PTestViewModel.SIZE_LIMIT_DIAGNOSIS);
                
                OnPropertyChanged("TextBoxDiagnosis");
            }
        }

        public String TextBoxRadiationTime
        {
            get
            {
                return CutToTextFieldLimitIfLimitOn(_pTestModel.RadiationTime, SIZE_LIMIT_INTVALUE);
            }
            set
            {
                _pTestModel.RadiationTime = CutToTextFieldLimitIfLimitOn(value, PTestViewModel.SIZE_LIMIT_INTVALUE);
                
                OnPropertyChanged("TextBoxRadiationTime");
            }
        }

        public String TextBoxTubeVoltage
        {
            get
            {
                return CutToTextFieldLimitIfLimitOn(_pTestModel.TubeVoltage, SIZE_LIMIT_INTVALUE);
            }
            set
            {
                _pTestModel.TubeVoltage = CutToTextFieldLimitIfLimitOn(value, PTestViewModel.SIZE_LIMIT_INTVALUE);
                
                OnPropertyChanged("TextBoxTubeVoltage");
            }
        }

        public String TextBoxTubeCurrent
        {
            get
            {
                return CutToTextFieldLimitIfLimitOn(_pTestModel.TubeCurrent, SIZE_LIMIT_INTVALUE);
            }
            set
            {
                _pTestModel.TubeCurrent = CutToTextFieldLimitIfLimitOn(value, PTestViewModel.SIZE_LIMIT_INTVALUE);
                
                OnPropertyChanged("TextBoxTubeCurrent");
            }
        }

        /// <summary>
        /// Filled by OnBrowseImageFilename with a path relative to the mailslot folder, which can
        /// then be cut to 99 characters if the limit is on.
        /// </summary>
        public String TextBoxFilename
        {
            get
            {
                return CutToTextFieldLimitIfLimitOn(_pTestModel.Filename, SIZE_LIMIT_FILENAME);
            }
            set
            {
                _pTestModel.Filename = CutToTextFieldLimitIfLimitOn(value, PTestViewModel.SIZE_LIMIT_FILENAME);
                
                OnPropertyChanged("TextBoxFilename");
            }
        }

        #endregion

        #endregion

        #endregion

        #region private methods

        /// <summary>
        /// Returns the text unchanged when it fits or the limit is off. Otherwise it returns the
        /// first maxTextSize characters. Example: "ABCDEF" with a limit of 4 gives "ABCD". The text
        /// must not be null while the limit is on.
        /// </summary>
        private String CutToTextFieldLimitIfLimitOn(String text, int maxTextSize)
        {
            // Reads the field, not the property, and is evaluated on every get and set, so
            // toggling the checkbox takes effect on the next read without touching stored data.
            if (this._checkBoxFieldSizeLimit)
                return ((text.Length <= maxTextSize) ? text : text.Substring(0, maxTextSize));

            return text;
        }

        /// <summary>
        /// Besides the image fields, this group also covers the order number and the file name, so
        /// tokens that need only those must re-enable them after calling this.
        /// </summary>
        private void EnableImageRelatedData(Boolean enable = true)
        {
            TextBoxOrderNoActive = enable;
            TextBoxImageNoActive = enable;
            TextBoxImageTypeActive = enable;
            TextBoxDateOfImageActive = enable;
            TextBoxTimeOfImageActive = enable;
            TextBoxResponsiblePersonActive = enable;
            TextBoxReasonActive = enable;
            TextBoxDiagnosisActive = enable;
            TextBoxRadiationTimeActive = enable;
            TextBoxTubeVoltageActive = enable;
            TextBoxTubeCurrentActive = enable;
            TextBoxFilenameActive = enable;
        }

        /// <summary>
        /// Fields for the current patient; they share no flag with the new-patient group below.
        /// </summary>
        private void EnablePatientRelatedData(Boolean enable = true)
        {
            TextBoxNameActive = enable;
            TextBoxFirstNameActive = enable;
            TextBoxDateOfBirthActive = enable;
            TextBoxExtCardIndexNoActive = enable;
        }

        /// <summary>
        /// Includes sex and pregnancy, which several tokens then override individually.
        /// </summary>
        private void EnablePatientRelatedDataNew(Boolean enable = true)
        {
            TextBoxNameNewActive = enable;
            TextBoxFirstNameNewActive = enable;
            TextBoxDateOfBirthNewActive = enable;
            TextBoxExtCardIndexNoNewActive = enable;
            TextBoxSexNewActive = enable;
            TextBoxPregnancyNewActive = enable;
            TextBoxPermanentDentistNewActive = enable;
        }

        /// <summary>
        /// Covers computer name, order date and order time only; sender and receiver are handled by
        /// the TokenSelection setter, and the order number by the image group.
        /// </summary>
        private void EnablePracticeRelevantData(Boolean enable = true)
        {
            TextBoxComputernameActive = enable;
            DatePickerOrderDateActive = enable;
            TextBoxOrderTimeActive = enable;
        }
        
        #endregion

        #region private event methods

        /// <summary>
        /// Raise PropertyChanged event.
        /// </summary>
        private void OnPropertyChanged(String propertyName = null)
        {
            // Without a name the event stands for every property. The bulk handlers, the token
            // setter and the checkbox rely on this to refresh the whole form with one call.
            if (PropertyChanged != null)
                PropertyChanged (this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region private validation stuff

        /// <summary>
        /// Accepts the empty string so a cleared box can be stored, but a null value fails TryParse
        /// and throws. Int32.TryParse uses the thread culture and allows surrounding white space
        /// and a leading sign.
        /// </summary>
        private static void CheckIfInt(String value)
        {
            // Checks reference equality against string.Empty, which matches any empty string
            // because string equality here compares content.
            if (value == string.Empty)
                return;

            int dummy;

            // Thrown from a property setter, so the exception reaches whatever performed the
            // assignment, such as the binding engine, before any model field changes.
            if (! Int32.TryParse(value, out dummy))
                throw new System.ArgumentOutOfRangeException("Should be a number");
        }

        #endregion

        #region Command delegates

        /// <summary>
        /// The model empties its fields, then one null-name event makes every bound control show
        /// the cleared values.
        /// </summary>
        private void OnClearDataExecuted(Object obj)
        {
            _pTestModel.ClearData();
            
            OnPropertyChanged();
        }

        private void OnAboutExecuted(Object obj)
        {
            var about = new About();
            about.ShowDialog();
        }
        /// <summary>
        /// Works on App.PTestData directly instead of the cached field; they are the same object
        /// after construction and after each load.
        /// </summary>
        private void OnCreateDataExecuted(Object parameter)
        {
            ((App)Application.Current).PTestData.CreateData();
            
            OnPropertyChanged();
        }

        private void OnInsertDateTimeExecuted(Object obj)
        {
            // The date goes through the picker property so it is stored in dd.MM.yyyy form. The
            // time uses the same HH:mm:ss form and is then cut to the 8-character time limit.
            // DateTime.Now is read once, so date and time cannot straddle midnight.
            var now = DateTime.Now;
            // Sets both values through their properties, so they get the same cutting and change
            // events as typed input.
            DatePickerOrderDate = now;
            TextBoxOrderTime    = now.ToString("HH:mm:ss");
        }

        private void OnTaskSwitchExecuted(Object obj)
        {
            _pTestModel.TaskSwitch();
        }

        private void OnSaveDataExecuted(Object obj)
        {
            _pTestModel.SaveData();
        }

        /// <summary>
        /// Passes the current mailslot path from the App and the selected token; which fields are
        /// written is left to SendData.
        /// </summary>
        private void OnSendExecuted(Object obj)
        {
            _pTestModel.SendData(TextBoxMailslot, _tokenSelection);
        }

        /// <summary>
        /// Loads into the model, re-reads the App's model reference, then refreshes every binding.
        /// The refresh must come after the reference is updated, or the getters would still read
        /// the old object.
        /// </summary>
        private void OnLoadDataExecuted(Object obj)
        {
            _pTestModel.LoadData();

            // for some strange reason I had to 'refresh' the local reference ...
            _pTestModel = ((App)Application.Current).PTestData;

            OnPropertyChanged();
        }
        private void OnExitExecuted(Object parameter)
        {
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Pre-fills the dialog from the current task-switch path. Example: "C:\data\x.txt" opens
        /// in "C:\data" with "x.txt" selected. An empty path leaves both at the dialog's defaults.
        /// </summary>
        private void OnBrowseSidexisPath(Object obj)
        {
            var ofd = new OpenFileDialog();

            ofd.Title = Resources.BrowseSidexisPath_Title;
            ofd.Filter = Resources.BrowseSidexisPath_Filter;
            // Null from TryToGetDir leaves the initial directory unset, so the dialog chooses its
            // own start folder.
            ofd.InitialDirectory = TryToGetDir(TextBoxTaskSwitch);
            ofd.FileName = TryToGetFileName(TextBoxTaskSwitch);

            // ShowDialog returns a nullable bool; only an explicit true, meaning the user
            // confirmed, stores the chosen path.
            if ((ofd.ShowDialog() == true) && (ofd.FileName != null))
                TextBoxTaskSwitch = ofd.FileName;
        }
        private void OnBrowseSlidaPath(Object obj)
        {
            var ofd = new OpenFileDialog();

            ofd.Title = Resources.BrowseSlidaPath_Title;
            ofd.Filter = Resources.BrowseSlidaPath_Filter;
            ofd.InitialDirectory = TryToGetDir(TextBoxMailslot);
            ofd.FileName = TryToGetFileName(TextBoxMailslot); 
            
            if ((ofd.ShowDialog() == true) && (ofd.FileName != null))
                TextBoxMailslot = ofd.FileName;
        }
        /// <summary>
        /// Lets the user pick an image inside the mailslot folder and stores its path relative to
        /// that folder, which is why a mailslot path must already be set.
        /// </summary>
        private void OnBrowseImageFilename(Object obj)
        {
            var ofd = new OpenFileDialog();

            ofd.Title = Resources.BrowseImageFilename_Title;
            ofd.Filter = Resources.BrowseImageFilename_Filter;

            // A bare file name such as "slida.txt" gives an empty directory, and a root such as
            // "C:\" gives null. Both cases end in the message below, not in an open dialog.
            var slidaPath = TryToGetDir(TextBoxMailslot);

            // Shows an information box and returns without opening the dialog, so TextBoxFilename
            // keeps its old value.
            if (string.IsNullOrEmpty(slidaPath))
            {
                MessageBoxEx.Show(Resources.ApplicationName, Resources.BrowseImageFilename_EmptySlidaMailslot, MessageBoxButton.OK, MessageBoxExImage.Information);
                return;
            }

            ofd.InitialDirectory = slidaPath;

            if ((ofd.ShowDialog() == true) && (ofd.FileName != null))
            {
                // Files outside the mailslot folder are rejected because they cannot be expressed
                // relative to it. The folder is compared with its trailing separator, so a sibling
                // folder such as "C:\slida2" does not match and a root such as "C:\" stays whole.
                var slidaDir = App.GetDirWithTrailingBackslash(slidaPath);
                if (!ofd.FileName.StartsWith(slidaDir))
                {
                    MessageBoxEx.Show(Resources.ApplicationName, Resources.ErrorImageFilenamePlace, MessageBoxButton.OK, MessageBoxExImage.Error);
                    return;
                }

                // Example: folder "C:\slida" and pick "C:\slida\img\a.bmp" give "img\a.bmp".
                TextBoxFilename = ofd.FileName.Substring(slidaDir.Length);
            }
        }

        /// <summary>
        /// Returns the directory part of a path, or null for a null or empty path. Any exception
        /// from a malformed path is turned into null, so the browse dialogs fall back to their
        /// defaults instead of failing.
        /// </summary>
        private string TryToGetDir(string path)
        {
            if (string.IsNullOrEmpty(path))
                return null;

            try
            {
                // Example: "C:\slida\in.txt" gives "C:\slida".
                return Path.GetDirectoryName(path);
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Same handling as TryToGetDir but for the file name part. Example: "C:\slida\in.txt"
        /// gives "in.txt", and a path ending in a separator gives an empty name.
        /// </summary>
        private string TryToGetFileName(string path)
        {
            if (string.IsNullOrEmpty(path))
                return null;

            try
            {
                return Path.GetFileName(path);
            }
            catch (Exception)
            {
                return null;
            }
        }

        #endregion

    }
}
