using System.Windows.Forms;
using DrawToolsWindows;
using Xunit;

namespace Tests.DrawTools
{
    /// <summary>
    /// Tools > Add Symbol and Add Line Type share one form: its title and the file name it shows.
    /// </summary>
    [Collection("DrawTools")]
    public class SaveSymbolFormTests
    {
        private readonly MainWindow main;

        public SaveSymbolFormTests(MainWindow main)
        {
            this.main = main;
        }

        [Theory]
        [InlineData(68, "Save Symbol")]
        [InlineData(69, "Save Line Type")]
        public void TitleAndFileNameShow(int key, string title)
        {
            string[] shown = main.Run(() =>
            {
                MCModalForm form = (MCModalForm)main.DrawArea.FormFactory.CreateForm(key);
                // As ToolModal sets it before the form is shown.
                form.SetExtraData("FileName", new[] { "TREE.sym" });
                form.Show();
                Application.DoEvents();
                string[] texts = { form.Text, form.Controls.Find("labelFileName", true)[0].Text };
                form.Close();
                return texts;
            });
            Assert.Equal(new[] { title, "TREE.sym" }, shown);
        }
    }
}
