using ResourcesBase;
using Xunit;

namespace Tests.Settings
{
    /// <summary>
    /// The program's strings: the embedded Strings.xml read through PDN_Resources.
    /// </summary>
    public class StringsTests
    {
        [Fact]
        public void KeyLooksUpItsText()
        {
            Assert.Equal("valroNia.50", PDN_Resources.GetString("Application.ProductName"));
            Assert.Equal("East", PDN_Resources.GetStringCommon("East"));
        }

        [Fact]
        public void MissingKeyGivesNullOrTheNameItself()
        {
            Assert.Null(PDN_Resources.GetString("No.Such.Key"));
            Assert.Equal("No.Such.Key", PDN_Resources.GetStringNeverEmpty("No.Such.Key"));
            Assert.Equal("buttonNone", PDN_Resources.GetFormTextString("buttonNone", "FrmNoSuch"));
        }

        [Fact]
        public void LanguageWithoutTranslationsFallsBackToEnglish()
        {
            string before = PDN_Language.LanguageCode;
            try
            {
                PDN_Language.LanguageCode = "DE";
                PDN_Resources.Initialize();
                Assert.Equal("East", PDN_Resources.GetString("Common.East"));
            }
            finally
            {
                PDN_Language.LanguageCode = before;
                PDN_Resources.Initialize();
            }
        }

        /// <summary>
        /// The data recorder's set-up prompt, formatted with the instrument height as
        /// InstrumentBase.GetMessageLine does, asks for the backsight and shows the height.
        /// </summary>
        [Fact]
        public void SetUpPromptAsksForTheBacksight()
        {
            string prompt = string.Format(PDN_Resources.GetString("mc.Serial.DRString120.Text"), 1.5);
            Assert.Contains("backsight", prompt);
            Assert.Contains("1.500", prompt);
        }

        [Fact]
        public void FileDialogFiltersComeInNamePatternPairs()
        {
            for (int i = 1; i <= 9; i++)
            {
                string filter = PDN_Resources.GetString("Filter.SaveType." + i.ToString("00"));
                Assert.True(filter != null && filter.Split('|').Length % 2 == 0, "Filter.SaveType." + i.ToString("00"));
            }
        }
    }
}
