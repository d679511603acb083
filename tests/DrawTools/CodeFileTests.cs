using DrawTools;
using Xunit;

namespace Tests.DrawTools
{
    /// <summary>
    /// Tools > Code File: the detail dialogs' Add New reaches the wizard's tool while the wizard,
    /// the dialogs' owner, is disabled under Mono. The modal wizard itself cannot be held open by
    /// the test window (it answers modal windows with Cancel), so the rule is shown on a tool form.
    /// </summary>
    [Collection("DrawTools")]
    public class CodeFileTests
    {
        private readonly MainWindow main;

        public CodeFileTests(MainWindow main)
        {
            this.main = main;
            main.NewJob();
        }

        [Fact]
        public void ToolKeepsItsFormWhileTheFormOwnsADialog()
        {
            main.Command("Draw.Point");
            var form = main.InputForm;
            bool valid = main.Run(() =>
            {
                form.Enabled = false;
                bool result = ((ToolObject)main.DrawArea.ToolGetActive()).ValidInputForm();
                form.Enabled = true;
                return result;
            }, 0);
            Assert.True(valid);
        }
    }
}
