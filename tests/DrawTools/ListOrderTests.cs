using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using DrawToolsWindows;
using Xunit;

namespace Tests.DrawTools
{
    /// <summary>
    /// Jobs that take the first entry of the search kinds (Code Search, Zoom to Code, Code Inverse
    /// Search, ...), which keep the order of their codes while their list shows their names: File >
    /// Export > LandXML with its defaults and Edit > Point Selection's View; and Point Selection's
    /// error mark on a bad range.
    /// </summary>
    [Collection("DrawTools")]
    public class ListOrderTests
    {
        private readonly MainWindow main;

        public ListOrderTests(MainWindow main)
        {
            this.main = main;
            main.NewJob();
        }

        /// <summary>Points 1 to 13 typed in with Draw > Point.</summary>
        private void Job()
        {
            main.Command("Draw.Point");
            for (int i = 1; i <= 13; i++)
                main.Store(i.ToString(), (1000 + 10 * i).ToString(), "2000", "10", "N", "");
            main.Run(() => main.DrawArea.ToolCancel());
            main.Command("Edit.UnSelectAll");
        }

        [Fact]
        public void LandXmlExportWithItsDefaultsWritesEveryPoint()
        {
            Job();
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xml");
            try
            {
                main.Run(() => main.DrawArea.CommandExport("xml", path));
                MCModalForm form = main.InputForm;
                main.Run(() => form.Store(), 1000);
                Assert.Equal(Enumerable.Range(1, 13).Select(i => i.ToString()), XDocument.Load(path).Descendants().Where(e => e.Name.LocalName == "CgPoint").Select(e => (string)e.Attribute("name")));
            }
            finally
            {
                File.Delete(path);
                main.NewJob();
            }
        }

        [Fact]
        public void PointSelectionViewSelectsTheRange()
        {
            Job();
            try
            {
                main.Command("Edit.PointSelectionLoad");
                MCModalForm form = main.InputForm;
                main.Run(() =>
                {
                    form.GetCurrentControl(2).Text = "1-3";
                    form.SetSwitch("View", false);
                });
                Assert.Equal(new object[] { 1u, 2u, 3u }, main.Run(() => main.DrawArea.LayerMng.GetSelectedPointNumbers().Keys.Cast<object>().ToArray()));
                Assert.Equal(3, main.Run(() => main.DrawArea.SelectionCount));
            }
            finally
            {
                main.Run(() => main.DrawArea.ToolCancel());
                main.NewJob();
            }
        }

        [Fact]
        public void PointSelectionMarksABadRangeOnTheRangeBox()
        {
            Job();
            try
            {
                main.Command("Edit.PointSelectionLoad");
                MCModalForm form = main.InputForm;
                main.Run(() => form.GetCurrentControl(2).Text = "9-5", 1000);
                ErrorProvider marks = (ErrorProvider)typeof(MCModalForm).GetField("errorProvider1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                Assert.StartsWith(main.Run(() => form.Controls.Find("labelPointRange", true)[0].Text) + ": ", main.Run(() => marks.GetError(form.GetCurrentControl(2))));
            }
            finally
            {
                main.Run(() => main.DrawArea.ToolCancel());
                main.NewJob();
            }
        }

        /// <summary>The last entity of a bag is the one added last, as the tools that copy onto their newest guide line take it.</summary>
        [Fact]
        public void LastEntityOfABagIsTheOneAddedLast()
        {
            global::DrawTools.EntityConcurrentBag bag = new global::DrawTools.EntityConcurrentBag();
            global::DrawTools.DrawLine first = main.Run(() => new global::DrawTools.DrawLine(main.DrawArea, 1000, 2000, 1010, 2000), 0);
            global::DrawTools.DrawLine last = main.Run(() => new global::DrawTools.DrawLine(main.DrawArea, 1010, 2000, 1010, 2010), 0);
            bag.Add(first);
            bag.Add(last);
            Assert.Same(last, bag.LastEntity);
        }

        /// <summary>A list loaded again with only blanks, which it skips, is empty: no entry is read at its old places.</summary>
        [Fact]
        public void ListLoadedAgainWithOnlyBlanksIsEmpty()
        {
            global::DrawTools.ListEntityManager list = new global::DrawTools.ListEntityManager();
            list.LoadList(new[] { "A", "B" }, false);
            list.LoadList(new[] { "" }, false);
            Assert.Equal(0, list.Count);
            Assert.Null(list.ReadRecordAt(0));
        }
    }
}
