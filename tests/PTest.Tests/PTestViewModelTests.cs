/*
 * Checks PTestViewModel without a running WPF application: each test builds the view model with
 * the model injected, then drives its properties or private handlers and reads the results back
 * from the model or by reflection. The tests cover which fields each token enables, the field size
 * limit and number checks, the insert date and time command, and that PTestView.xaml binds each
 * view model property. They rely on a naming pattern: a field X has a property TextBoxX or
 * DatePickerX and a flag property ending in XActive.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace PTest.Tests
{
    public class PTestViewModelTests
    {
        // The constructor asks Application.Current for the model, which needs WPF, so the view
        // model is made without it and given the model the App would hand over.
        private static PTestViewModel NewViewModel(PTestModel model)
        {
            // GetUninitializedObject skips the constructor and every field initializer, so each
            // field but the one set below stays at its default.
            var viewModel = (PTestViewModel) RuntimeHelpers.GetUninitializedObject(typeof(PTestViewModel));
            // The private field is found by its name as a string, so renaming it makes GetField
            // return null and the test fail at run time.
            typeof(PTestViewModel).GetField("_pTestModel", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(viewModel, model);
            return viewModel;
        }

        // Each list is the set of fields that PTestModel.SendData sends for the token.
        [Theory]
        [InlineData(SlidaTokens.A, "Name FirstName DateOfBirth ExtCardIndexNo Computername OrderDate OrderTime Sender Receiver ImageNo")]
        [InlineData(SlidaTokens.I, "Name FirstName DateOfBirth ExtCardIndexNo ImageNo ImageType DateOfImage TimeOfImage ResponsiblePerson Reason Diagnosis RadiationTime TubeVoltage TubeCurrent Sender Receiver")]
        [InlineData(SlidaTokens.M, "Name FirstName DateOfBirth ExtCardIndexNo ImageType DateOfImage TimeOfImage ResponsiblePerson Filename Sender Receiver ImageNo")]
        [InlineData(SlidaTokens.N, "NameNew FirstNameNew DateOfBirthNew ExtCardIndexNoNew SexNew PermanentDentistNew Sender Receiver")]
        [InlineData(SlidaTokens.S, "Name FirstName DateOfBirth ExtCardIndexNo Computername OrderDate OrderTime Sender Receiver")]
        [InlineData(SlidaTokens.T, "OrderNo Name FirstName DateOfBirth ExtCardIndexNo ImageNo SexNew PregnancyNew ImageType DateOfImage TimeOfImage ResponsiblePerson Reason Diagnosis RadiationTime TubeVoltage TubeCurrent Sender Receiver")]
        [InlineData(SlidaTokens.U, "Name FirstName DateOfBirth ExtCardIndexNo NameNew FirstNameNew DateOfBirthNew ExtCardIndexNoNew SexNew PermanentDentistNew Sender Receiver")]
        [InlineData(SlidaTokens.X, "OrderNo Name FirstName DateOfBirth ExtCardIndexNo SexNew PregnancyNew ImageType Reason Computername OrderDate OrderTime Sender Receiver")]
        public void TokenSelectionEnablesTheFieldsTheTokenSends(SlidaTokens token, string fields)
        {
            var viewModel = NewViewModel(new PTestModel());
            // Start from another token, so every flag is set by the case under test.
            viewModel.TokenSelection = token == SlidaTokens.U ? SlidaTokens.X : SlidaTokens.U;

            viewModel.TokenSelection = token;

            // Takes each property whose name ends in "Active" and whose value is true, then strips
            // the prefix and suffix, so TextBoxNameActive gives "Name" and
            // DatePickerOrderDateActive gives "OrderDate"; a non-bool property ending in "Active"
            // would make the cast throw.
            var enabled = typeof(PTestViewModel).GetProperties()
                .Where(p => p.Name.EndsWith("Active") && (bool) p.GetValue(viewModel))
                .Select(p => Regex.Replace(p.Name, "^(TextBox|DatePicker)|Active$", ""));
            // Both lists are sorted, so order doesn't count, but a missing, extra or repeated
            // field does.
            Assert.Equal(fields.Split(' ').OrderBy(f => f), enabled.OrderBy(f => f));
        }

        [Fact]
        public void FieldSizeLimitCutsFieldsAndNumbersTakeWholeNumbersOnly()
        {
            var model = new PTestModel();
            var viewModel = NewViewModel(model);
            // Forty characters, longer than the 32 the limit allows.
            string longName = new string('a', 40);

            viewModel.CheckBoxFieldSizeLimit = false;
            viewModel.TextBoxName = longName;
            Assert.Equal(longName, model.Name);

            // Turning the limit on cuts the value already held to 32 characters, without a new
            // set.
            viewModel.CheckBoxFieldSizeLimit = true;
            Assert.Equal(longName.Substring(0, 32), viewModel.TextBoxName);
            viewModel.TextBoxSexNew = "MF";
            // SexNew is limited to one character.
            Assert.Equal("M", model.SexNew);

            viewModel.TextBoxOrderNo = "12";
            // A non-digit is rejected with an exception instead of being stored.
            Assert.Throws<ArgumentOutOfRangeException>(() => viewModel.TextBoxOrderNo = "1a");
            // An 11-digit number is rejected too.
            Assert.Throws<ArgumentOutOfRangeException>(() => viewModel.TextBoxImageNo = "12345678901");
            // The rejected values left the last accepted value, "12", in the model.
            Assert.Equal("12", model.OrderNo);
            viewModel.TextBoxImageNo = "";
            // An empty string passes through as empty.
            Assert.Equal("", model.ImageNo);
        }

        [Fact]
        public void InsertDateTimeSetsTheOrderDateAndTimeToNow()
        {
            var model = new PTestModel();
            var viewModel = NewViewModel(model);

            // The private handler is called directly with a null parameter, so no command wiring
            // is needed.
            typeof(PTestViewModel).GetMethod("OnInsertDateTimeExecuted", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(viewModel, new object[] { null });

            Assert.Equal(DateTime.Today, viewModel.DatePickerOrderDate);
            // The model keeps the date as a dd.MM.yyyy string and the time as hh:mm:ss with two
            // digits each.
            Assert.Equal(DateTime.Today.ToString("dd.MM.yyyy"), model.OrderDate);
            Assert.Matches(@"^\d\d:\d\d:\d\d$", model.OrderTime);
        }

        [Fact]
        public void TheViewBindsEveryPropertyOfTheViewModelByItsName()
        {
            // Reads the XAML from the test output directory.
            string xaml = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "PTestView.xaml"));
            XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";

            // The first path name of each binding, each name once.
            var bound = Regex.Matches(xaml, @"\{Binding (\w+)").Select(m => m.Groups[1].Value).Distinct();
            var properties = typeof(PTestViewModel).GetProperties().Select(p => p.Name);
            // The bound names must equal the public property names exactly: each property is
            // bound, and no binding names a property that doesn't exist.
            Assert.Equal(properties.OrderBy(n => n), bound.OrderBy(n => n));
            // The tokens named in the XAML must be exactly the enum members, each once, in
            // declaration order.
            Assert.Equal(Enum.GetNames(typeof(SlidaTokens)), Regex.Matches(xaml, @"SlidaTokens\.(\w+)").Select(m => m.Groups[1].Value));

            foreach (var element in XDocument.Parse(xaml).Descendants())
            {
                string name = (string) element.Attribute(x + "Name");
                string value = (string) element.Attribute("Text") ?? (string) element.Attribute("SelectedDate");
                if (value == null || name == null)
                    continue;
                // The name must be followed by "," or "}", so TextBoxName bound to TextBoxNameNew
                // fails.
                Assert.Matches(@"^\{Binding " + name + "[,}]", value);
                // These two fields have no Active flag; every other named field must have
                // IsEnabled bound to its own flag.
                if (name != "TextBoxMailslot" && name != "TextBoxTaskSwitch")
                    Assert.Equal("{Binding " + name + "Active}", (string) element.Attribute("IsEnabled"));
            }
            // Exactly two bindings turn setter exceptions into validation errors.
            Assert.Equal(2, Regex.Matches(xaml, @"ValidatesOnExceptions=True").Count);
        }
    }
}
