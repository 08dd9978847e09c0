/*
 * Checks the two data methods of PTestModel: CreateData, which fills the fields with generated
 * values, and ClearData, which empties a fixed set of string properties. The first test seeds a
 * few fields and checks how CreateData carries their numbers on, then runs it 200 times to check
 * that the random values stay in range. The second test sets every string property by reflection
 * and checks which ones ClearData leaves alone.
 */
using System;
using System.Globalization;
using System.Linq;
using Xunit;

namespace PTest.Tests
{
    public class PTestModelTests
    {
        private static DateTime ParseDate(string text)
        {
            return DateTime.ParseExact(text, "dd.MM.yyyy", CultureInfo.InvariantCulture);
        }

        [Fact]
        public void CreateDataFollowsItsRules()
        {
            // The seeds show the counting rules: "A7" becomes "A008", a trailing number plus one
            // padded to three digits, and "A999" becomes "A1000", growing past three digits, while
            // "Smith" has no digits and takes the run counter 001.
            var model = new PTestModel { FirstName = "Smith", ExtCardIndexNo = "A7", ExtCardIndexNoNew = "A999" };

            model.CreateData();

            Assert.Equal("001", model.Name);
            Assert.Equal("Smith001", model.FirstName);
            Assert.Equal("A008", model.ExtCardIndexNo);
            Assert.Equal("A1000", model.ExtCardIndexNoNew);
            // OrderNo and ImageNo are left unset here and come out as plain "1", with no padding.
            Assert.Equal("1", model.OrderNo);
            Assert.Equal("1", model.ImageNo);

            // Text without trailing digits takes the counter of the run, now 2.
            model.Reason = "Pain";
            model.OrderNo = "abc";
            model.CreateData();

            Assert.Equal("002", model.Name);
            Assert.Equal("Pain002", model.Reason);
            // A non-numeric OrderNo is kept as it is, unlike Reason, while ImageNo still counts
            // on.
            Assert.Equal("abc", model.OrderNo);
            Assert.Equal("2", model.ImageNo);

            // Taken once before the loop, so every generated date must be at least four years
            // before the test started.
            DateTime latest = DateTime.Now.AddYears(-4);
            for (int i = 0; i < 200; i++)
            {
                model.CreateData();

                Assert.Contains(model.SexNew, new[] { "M", "F" });
                // Only males are pinned to "N"; a female may get any pregnancy value.
                if (model.SexNew == "M")
                    Assert.Equal("N", model.PregnancyNew);
                DateTime birth = ParseDate(model.DateOfBirth);
                DateTime image = ParseDate(model.DateOfImage);
                Assert.InRange(birth, new DateTime(1920, 1, 1), latest);
                Assert.InRange(ParseDate(model.DateOfBirthNew), new DateTime(1920, 1, 1), latest);
                // The image date can be no earlier than the later of the birth date and 1 Jan
                // 1990.
                Assert.InRange(image, new[] { birth, new DateTime(1990, 1, 1) }.Max(), latest);
                // The seconds of the image time are always zero.
                Assert.Matches(@"^\d\d:\d\d:00$", model.TimeOfImage);
                Assert.Equal(4, model.ImageType.Length);
            }
        }

        [Fact]
        public void ClearDataEmptiesWhatItListsAndKeepsTheRest()
        {
            var model = new PTestModel();
            var properties = typeof(PTestModel).GetProperties().Where(p => p.PropertyType == typeof(string)).ToList();
            properties.ForEach(p => p.SetValue(model, "x"));

            model.ClearData();

            // Only these eight keep "x"; every other string property must be empty, and the
            // property name is the failure message.
            var kept = new[] { "ResponsiblePerson", "DateOfImage", "TimeOfImage", "RadiationTime", "TubeVoltage", "TubeCurrent", "PermanentDentistNew", "Filename" };
            foreach (var p in properties)
                Assert.True((string) p.GetValue(model) == (kept.Contains(p.Name) ? "x" : string.Empty), p.Name);
        }
    }
}
