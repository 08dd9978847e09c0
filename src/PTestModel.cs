/*
 * Holds the string fields for recipient, new recipient, order and image that are saved as XML and
 * sent as tokens. CreateData fills most fields with test values: text gets a numeric suffix that
 * is incremented, numbers are incremented, and dates and image types are random. SendData chooses
 * an ordered field list for each token letter and passes it to Slida.GenerateToken, then appends
 * the bytes to the given file. SaveData and LoadData go through the App instance, which holds the
 * shared model.
 */
using System;
using System.Diagnostics;
using System.Windows;
using PTest.Properties;
using System.Xml.Serialization;

namespace PTest
{
 
    public class PTestModel
    {
        /// <summary>
        /// XmlSerializer handles only public members, so this counter and the random generator are
        /// never stored. The counter starts again at zero in each process.
        /// </summary>
        [XmlIgnore]
        private int _generateDataCounter;
        /// <summary>
        /// One generator is used by every random helper below, so their values come from a single
        /// sequence.
        /// </summary>
        private Random _randomGenerator;

        // R e c i p i e n t
        public string Name { get; set; }
        public string FirstName { get; set; }
        public string DateOfBirth { get; set; }
        public string ExtCardIndexNo { get; set; }

        // N e w    R e c i p i e n t
        public string NameNew { get; set; }
        public string FirstNameNew { get; set; }
        public string DateOfBirthNew { get; set; }
        public string ExtCardIndexNoNew { get; set; }
        public string SexNew { get; set; }
        public string PregnancyNew { get; set; }
        public string PermanentDentistNew { get; set; }

        // Order
        public string Computername { get; set; }
        public string OrderDate { get; set; }
        public string OrderTime { get; set; }
        public string Sender { get; set; }
        public string Receiver { get; set; }
        public string OrderNo { get; set; }

        // Image
        public string ImageNo { get; set; }
        public string ImageType { get; set; }
        public string DateOfImage { get; set; }
        public string TimeOfImage { get; set; }        
        public string ResponsiblePerson { get; set; }
        public string Reason { get; set; }
        public string Diagnosis { get; set; }
        public string RadiationTime { get; set; }
        public string TubeVoltage { get; set; }
        public string TubeCurrent { get; set; }
        
        // SaveAPI
        public string Filename { get; set; }
        
        #region Public Methods

        public PTestModel()
        {
            Name = string.Empty;
            FirstName = string.Empty;
            DateOfBirth = string.Empty;
            ExtCardIndexNo = string.Empty;

            NameNew = string.Empty;
            FirstNameNew = string.Empty;
            DateOfBirthNew = string.Empty;
            ExtCardIndexNoNew = string.Empty;
            SexNew = string.Empty;
            PregnancyNew = string.Empty;
            PermanentDentistNew = string.Empty;

            OrderDate = string.Empty;
            OrderTime = string.Empty;
            Sender = string.Empty;
            Receiver = string.Empty;
            OrderNo = string.Empty;

            ImageNo = string.Empty;
            ImageType = string.Empty;
            DateOfImage = string.Empty;
            TimeOfImage = string.Empty;
            ResponsiblePerson = string.Empty;
            Reason = string.Empty;
            Diagnosis = string.Empty;
            RadiationTime = string.Empty;
            TubeVoltage = string.Empty;
            TubeCurrent = string.Empty;
            
            Filename = string.Empty;

            // A deserialized file overwrites this value if the file contains one. ClearData
            // empties it, and CreateData does not set it again.
            Computername = Environment.MachineName;
            _randomGenerator = new Random();
        }

        public void SaveData()
        {
            ((App) Application.Current).Save();
        }

        /// <summary>
        /// A successful load replaces App.appData, so afterwards PTestData returns a different model
        /// than this one.
        /// </summary>
        public void LoadData()
        {
            ((App) Application.Current).Load();
        }

        public void CreateData()
        {
            // Counts CreateData calls. The count becomes the suffix for any text field that has no
            // trailing digits, so on the third call an empty Name becomes "003".
            _generateDataCounter++;
            Name = GenerateStringInc(Name);
            FirstName = GenerateStringInc(FirstName);
            // The birthday is kept as a DateTime because it also sets the lower bound of the image
            // date below.
            DateTime dtBirthday = GenerateRandomDateTime(new DateTime(1920, 1, 1));
            DateOfBirth = dtBirthday.ToString("dd.MM.yyyy");
            ExtCardIndexNo = GenerateStringInc(ExtCardIndexNo);
            NameNew = GenerateStringInc(NameNew);
            FirstNameNew = GenerateStringInc(FirstNameNew);
            DateOfBirthNew = GenerateRandomDateTime(new DateTime(1920, 1, 1)).ToString("dd.MM.yyyy");
            ExtCardIndexNoNew = GenerateStringInc(ExtCardIndexNoNew);
            // Next(1, 3) returns 1 or 2, so "M" and "F" are about equally likely.
            SexNew = _randomGenerator.Next(1, 3) == 1 ? "M" : "F";
            // "M" always gets "N". Otherwise Next(0, 16) == 0 gives "P" with a chance of 1 in 16.
            PregnancyNew = SexNew == "M" ? "N" : (_randomGenerator.Next(0, 16) == 0 ? "P" : "N");
            OrderNo = GenerateIntStringInc(OrderNo);
            ImageNo = GenerateIntStringInc(ImageNo);
            ImageType = GenerateRandomTakeType();
            // The image date is never before 1990-01-01 or before the generated birthday,
            // whichever is later. DateOfBirthNew does not affect it.
            DateTime dtImageMin = dtBirthday > new DateTime(1990, 1, 1) ? dtBirthday : new DateTime(1990, 1, 1);
            DateTime dtImage = GenerateRandomDateTime(dtImageMin);
            DateOfImage = dtImage.ToString("dd.MM.yyyy");
            TimeOfImage = dtImage.ToString("HH:mm:ss");
            Reason = GenerateStringInc(Reason);
            Diagnosis = GenerateStringInc(Diagnosis);
        }

        public void TaskSwitch()
        {
            try
            {
                // Starts whatever path App resolved, which may be the bare "Sidexis.exe" if no
                // folder was found. A failure is reported together with that path.
                Process.Start(((App)Application.Current).sidexisFile);
            }
            catch (Exception e)
            {
                MessageBoxEx.Show(Resources.ApplicationName, Resources.ApplicationData_ErrorStart + 
                    "\n"+((App)Application.Current).sidexisFile +"\n"+e.Message, 
                    MessageBoxButton.OK, MessageBoxExImage.Error);
            }
        }
        
        /// <summary>
        /// Clear the recipient, order and image data except responsible person
        /// </summary>
        public void ClearData()
        {
            // Also left as they are: PermanentDentistNew, DateOfImage, TimeOfImage, RadiationTime,
            // TubeVoltage, TubeCurrent and Filename.
            Name = string.Empty;
            FirstName = string.Empty;
            DateOfBirth = string.Empty;
            ExtCardIndexNo = string.Empty;

            NameNew = string.Empty;
            FirstNameNew = string.Empty;
            DateOfBirthNew = string.Empty;
            ExtCardIndexNoNew = string.Empty;
            SexNew = string.Empty;
            PregnancyNew = string.Empty;

            OrderNo = string.Empty;

            ImageNo = string.Empty;
            ImageType = string.Empty;            
            Reason = string.Empty;
            Diagnosis = string.Empty;

            Computername = string.Empty;
            OrderDate = string.Empty;
            OrderTime = string.Empty;
            Sender = string.Empty;
            Receiver = string.Empty;
        }

        #endregion
      
        private string GenerateStringInc(string stringToInc)
        {
          
            // look for numeric value
            int cL = 0;
            // Counts the run of digits at the end of the string. The scan stops at the first
            // non-digit from the right.
            for (int i = stringToInc.Length - 1; i >= 0; i--)
            {
                if (Char.IsDigit(stringToInc[i]) == false) break;
                cL++;
            }
            int ix;
          
            // increment value
            if (int.TryParse(stringToInc.Substring(stringToInc.Length - cL, cL), out ix))
            {
                // For example, "Name007" has 3 trailing digits, 7 becomes 8, and the result is
                // "Name008". The result is padded to at least three digits, so "9" becomes "010".
                // If there are no trailing digits, the substring is empty and does not parse, so
                // the else branch appends the call counter; with the counter at 2, "Name" becomes
                // "Name002".
                ix++;
                stringToInc = stringToInc.Substring(0, stringToInc.Length - cL) + ix.ToString("000");
            }
            else
                stringToInc += _generateDataCounter.ToString("000");

            return stringToInc;
        }

        private string GenerateIntStringInc(string stringToInc)
        {
            // An empty field counts as 0, so its first value is "1". A non-numeric value is
            // returned unchanged.
            if (stringToInc == string.Empty) stringToInc = "0";

            int ix;

            if (int.TryParse(stringToInc, out ix))
            {
                ix++;
                stringToInc = ix.ToString();
            }

            return stringToInc;
        }

        private DateTime GenerateRandomDateTime(DateTime minDate)
        {
            // Results lie between minDate and four years before now, with minute resolution.
            // minDate must not be later than that upper bound, or the negative span makes
            // Random.Next throw.
            DateTime maxDate = DateTime.Now.AddYears(-4);
            TimeSpan ts = maxDate - minDate;          

            // About a hundred years is roughly 53 million minutes, so the cast to int keeps all
            // realistic spans.
            return minDate + new TimeSpan(0, _randomGenerator.Next(0, (int) ts.TotalMinutes), 0);
        }

        /// <summary>
        /// random generator for sidexis formatted image type
        /// </summary>
        /// <returns></returns>
        private string GenerateRandomTakeType()
        {     
            // The result is always four characters: mov, mas, schicht, then kv. A slot that is not
            // set stays a space.
            string mov = " ";
            string mas = " ";
            string kv = " ";

            // Next(0, 25) is 0 only one time in 25, so "V" is rare and "X" is chosen in the other
            // 24 cases.
            string schicht = _randomGenerator.Next(0,25) > 0 ? "X" : "V";

            switch (schicht)
            {
                case "V":
                    {
                        kv = "I";
                        // Next(1, 5) gives 1 to 4 and Next(1, 9) gives 1 to 8. A result looks like
                        // "37VI".
                        mov = _randomGenerator.Next(1, 5).ToString();
                        mas = _randomGenerator.Next(1, 9).ToString();
                        break;
                    }
                case "X":
                    {
                        // Each of the four sub-cases has a chance of 1 in 4.
                        switch (_randomGenerator.Next(0, 4))
                        {
                            case 0:
                                {
                                    kv = "I";
                                    mov = _randomGenerator.Next(1, 5).ToString();
                                    mas = _randomGenerator.Next(1, 9).ToString();
                                    break;
                                }
                            case 1:
                                {
                                    kv = "C";
                                    mov = _randomGenerator.Next(1, 3).ToString();
                                    mas = _randomGenerator.Next(1, 3).ToString();
                                    break;
                                }
                            case 2:
                                {
                                    kv = "P";
                                    // Gives a two-digit value from "01" to "16", which is split
                                    // over the two slots. For example, 7 becomes "07", so mov is
                                    // "0", mas is "7" and the result is "07XP".
                                    string s = _randomGenerator.Next(1, 17).ToString("00");
                                    mov = s.Substring(0, 1);
                                    mas = s.Substring(1, 1);
                                    break;
                                }
                            case 3:
                                {
                                    kv = "V";
                                    // Both slots stay blank, so the result is "  XV".
                                    mov = " ";
                                    mas = " ";
                                    break;
                                }
                        }
                        break;
                    }
            }
        return mov + mas + schicht + kv;
        }

        public void SendData(string textBoxMailslot, SlidaTokens tokenSelection)
        {
            // The order of Add calls is the order of fields in the token. Reordering or dropping a
            // call changes the bytes that are sent.
            var tokenValues = new System.Collections.Generic.List<string>();
            byte[] tokenData;
            switch (tokenSelection)
            {
                case SlidaTokens.A:
                    tokenValues.Add(Name);
                    tokenValues.Add(FirstName);
                    tokenValues.Add(DateOfBirth);
                    tokenValues.Add(ExtCardIndexNo);
                    tokenValues.Add(Computername);
                    tokenValues.Add(OrderDate);
                    tokenValues.Add(OrderTime);
                    tokenValues.Add(Sender);
                    tokenValues.Add(Receiver);
                    tokenValues.Add(ImageNo);
                    break;

                case SlidaTokens.I:
                    tokenValues.Add(Name);
                    tokenValues.Add(FirstName);
                    tokenValues.Add(DateOfBirth);
                    tokenValues.Add(ExtCardIndexNo);
                    tokenValues.Add(ImageNo);
                    tokenValues.Add(ImageType);
                    tokenValues.Add(DateOfImage);
                    tokenValues.Add(TimeOfImage);
                    tokenValues.Add(ResponsiblePerson);
                    tokenValues.Add(Reason);
                    tokenValues.Add(Diagnosis);
                    tokenValues.Add(RadiationTime);
                    tokenValues.Add(TubeVoltage);
                    tokenValues.Add(TubeCurrent);
                    tokenValues.Add(Sender);
                    tokenValues.Add(Receiver);
                    break;

                case SlidaTokens.M:
                    tokenValues.Add(Name);
                    tokenValues.Add(FirstName);
                    tokenValues.Add(DateOfBirth);
                    tokenValues.Add(ExtCardIndexNo);
                    tokenValues.Add(ImageType);
                    tokenValues.Add(DateOfImage);
                    tokenValues.Add(TimeOfImage);
                    tokenValues.Add(ResponsiblePerson);
                    tokenValues.Add(Filename);
                    tokenValues.Add(Sender);
                    tokenValues.Add(Receiver);
                    tokenValues.Add(ImageNo);
                    break;

                case SlidaTokens.S:
                    tokenValues.Add(Name);
                    tokenValues.Add(FirstName);
                    tokenValues.Add(DateOfBirth);
                    tokenValues.Add(ExtCardIndexNo);
                    tokenValues.Add(Computername);
                    tokenValues.Add(OrderDate);
                    tokenValues.Add(OrderTime);
                    tokenValues.Add(Sender);
                    tokenValues.Add(Receiver);
                    break;

                case SlidaTokens.N:
                    tokenValues.Add(NameNew);
                    tokenValues.Add(FirstNameNew);
                    tokenValues.Add(DateOfBirthNew);
                    tokenValues.Add(ExtCardIndexNoNew);
                    tokenValues.Add(SexNew);
                    tokenValues.Add(PermanentDentistNew);
                    tokenValues.Add(Sender);
                    tokenValues.Add(Receiver);
                    break;

                case SlidaTokens.T:
                    tokenValues.Add(OrderNo);
                    tokenValues.Add(Name);
                    tokenValues.Add(FirstName);
                    tokenValues.Add(DateOfBirth);
                    tokenValues.Add(ExtCardIndexNo);
                    tokenValues.Add(ImageNo);
                    tokenValues.Add(SexNew);
                    tokenValues.Add(PregnancyNew);
                    tokenValues.Add(ImageType);
                    tokenValues.Add(DateOfImage);
                    tokenValues.Add(TimeOfImage);
                    tokenValues.Add(ResponsiblePerson);
                    tokenValues.Add(Reason);
                    tokenValues.Add(Diagnosis);
                    tokenValues.Add(RadiationTime);
                    tokenValues.Add(TubeVoltage);
                    tokenValues.Add(TubeCurrent);
                    tokenValues.Add(Sender);
                    tokenValues.Add(Receiver);
                    break;

                case SlidaTokens.U:
                    tokenValues.Add(Name);
                    tokenValues.Add(FirstName);
                    tokenValues.Add(DateOfBirth);
                    tokenValues.Add(ExtCardIndexNo);
                    tokenValues.Add(NameNew);
                    tokenValues.Add(FirstNameNew);
                    tokenValues.Add(DateOfBirthNew);
                    tokenValues.Add(ExtCardIndexNoNew);
                    tokenValues.Add(SexNew);
                    tokenValues.Add(PermanentDentistNew);
                    tokenValues.Add(Sender);
                    tokenValues.Add(Receiver);
                    break;

                case SlidaTokens.X:
                    tokenValues.Add(OrderNo);
                    tokenValues.Add(Name);
                    tokenValues.Add(FirstName);
                    tokenValues.Add(DateOfBirth);
                    tokenValues.Add(ExtCardIndexNo);
                    tokenValues.Add(SexNew);
                    tokenValues.Add(PregnancyNew);
                    tokenValues.Add(ImageType);
                    tokenValues.Add(Reason);
                    tokenValues.Add(Computername);
                    tokenValues.Add(OrderDate);
                    tokenValues.Add(OrderTime);
                    tokenValues.Add(Sender);
                    tokenValues.Add(Receiver);
                    break;

                default:
                    // An enum value without a case here throws instead of sending an empty token.
                    throw new ArgumentOutOfRangeException("tokenSelection", tokenSelection, null);
            }
            // The token letter is the first character of the enum member's name, so SlidaTokens.T
            // sends 'T'. The text box value is passed on as the target path, and WriteToSlida
            // appends the bytes at the end of that file.
            tokenData = Slida.GenerateToken(tokenSelection.ToString()[0], tokenValues);
            Slida.WriteToSlida(textBoxMailslot, tokenData);      
        }

    
    }


 

}
