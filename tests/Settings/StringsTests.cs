using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using CommonSettings;
using ControlLib;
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

        /// <summary>
        /// The balloon File > Merge ends with (DrawAreaControl.ClearAllTools), looked up as the main
        /// window looks it up and given the hours and minutes, and the tips of the boxes of the Point
        /// Selection form and the data recorder that can carry an error mark, looked up as the forms
        /// set them ("Help.form.control.Text", else "form.control"), read as text; the rename box of
        /// the Point Selection form has no name.
        /// </summary>
        [Fact]
        public void RunningTimeBalloonAndErrorMarkTipsHaveTheirTexts()
        {
            global::Base.Platform.SetPlatform(new global::Base.PlatformWin());
            using (new RegistryBackup())
            {
                CurrentSettings settings = new CurrentSettings();
                Assert.Equal("The program has run for 2 h 35 min.", string.Format(settings.StringMng.GetStandardString("DGS.Time.Running", ""), 2, 35));
                foreach (string box in new[] { "", "textBoxPointRange", "comboBoxPointsAndOr", "comboBoxPointSelection", "comboBoxView" })
                    Assert.False(ControlTools.GetFormHelpTextString(settings, box, "FrmPointSelectionDialog").StartsWith("FrmPointSelectionDialog."), box);
                string[] recorder =
                {
                    "DtrSta_textBoxA10", "DtrSta_textBoxA20", "DtrSta_textBoxA30",
                    "DtrObs_textBoxA10", "DtrObs_textBoxA20", "DtrObs_textBoxA30", "DtrObs_textBoxA40", "DtrObs_textBoxA50",
                    "DtrSet_textBoxA10", "DtrSet_textBoxA20", "DtrSet_textBoxA30", "DtrSet_textBoxA40", "DtrSet_textBoxA50", "DtrSet_textBoxA60",
                    "DtrRov_textBoxA20", "DtrRov_textBoxA40", "DtrRov_textBoxA60", "DtrRov_textBoxA80", "DtrRov_textBoxA90",
                    "DtrSca_textBoxA10", "DtrSca_textBoxA20", "DtrSca_textBoxA30", "DtrSca_textBoxA40", "DtrSca_textBoxA50", "DtrSca_textBoxA60", "DtrSca_comboBoxA70",
                    "cmbPortName", "cmbBaudRate", "cmbParity", "cmbDataBits", "cmbStopBits", "cmbFlowControl", "cmbInstrument", "cmbInstrumentModel",
                    "DtrPor_tbReceiveWait", "DtrPor_tbSendData"
                };
                foreach (string box in recorder)
                    Assert.False(ControlTools.GetFormHelpTextString(settings, box, "FrmDataRecorder").StartsWith("FrmDataRecorder."), box);
            }
        }

        /// <summary>
        /// Every caption of the Options colour page, looked up as FrmToolsOptions sets it, is a text
        /// and not its control name; the target height label of Setout and Observe fits the room
        /// left of its box; the point selection form's name message speaks of a point selection.
        /// </summary>
        [Fact]
        public void OptionsColoursTargetHeightAndPointSelectionNameHaveTheirTexts()
        {
            List<Control> controls = new List<Control> { new UCTOC() };
            for (int i = 0; i < controls.Count; i++) controls.AddRange(controls[i].Controls.Cast<Control>());
            foreach (Control c in controls.Where(c => !(c is TextBoxBase) && c.Text != ""))
                Assert.NotEqual(c.Name, PDN_Resources.GetFormTextString(c.Name, "FrmToolsOptions"));
            foreach (UserControl page in new UserControl[] { new DtrSet(), new DtrObs() })
            {
                Control label = page.Controls.Find(page.Name + "_labelA40", true)[0], box = page.Controls.Find(page.Name + "_textBoxA40", true)[0];
                Assert.True(TextRenderer.MeasureText(PDN_Resources.GetFormTextString(label.Name, "FrmDataRecorder"), label.Font).Width <= box.Left - label.Left, page.Name);
            }
            Assert.Contains("point selection", PDN_Resources.GetString("mc.Error.PSName.Invalid.Text"));
        }
    }
}
