using System.Collections;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ControlBase;
using DrawToolsWindows;
using Xunit;

namespace Tests.DrawTools
{
    /// <summary>
    /// Tools > Tool Bars and the forms of the Tools and File menus that hand their tools what the
    /// tools read.
    /// </summary>
    [Collection("DrawTools")]
    public class ToolBarAndFormTests
    {
        private readonly MainWindow main;

        public ToolBarAndFormTests(MainWindow main)
        {
            this.main = main;
            main.NewJob();
        }

        /// <summary>Each user tool bar, and whether it lies inside the tool bar panel.</summary>
        private string[] Bars(ToolStripContainer container)
        {
            return main.Run(() => container.TopToolStripPanel.Controls.OfType<ToolStrip>().Select(s => s.Name
                + (container.TopToolStripPanel.ClientRectangle.Contains(s.Bounds) ? " inside" : " outside at " + s.Bounds)).OrderBy(n => n).ToArray(), 0);
        }

        /// <summary>
        /// A tool bar made in Tools > Tool Bars (the form hands its list to LoadToolBar) lies inside
        /// the tool bar panel, and the panel stays at the top of the drawing when the window grows.
        /// </summary>
        [Fact]
        public void NewToolBarIsInsideThePanelAlsoAfterTheWindowGrows()
        {
            MainFormWindows form = (MainFormWindows)main.DrawArea.Owner;
            ToolStripContainer container = (ToolStripContainer)typeof(MainFormWindows)
                .GetField("toolStripContainerUserToolBars", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
            ArrayList tools = new ArrayList { new ListEntityBase(2, "Tools.Tools.FieldCodeSettings", "Field Code Settings...") };

            main.Run(() => form.LoadToolBar("AddToolBar", "", "Test Tools", true, true, tools), 1000);
            Assert.Equal(new[] { "Standard Tools inside", "Test Tools inside" }, Bars(container));

            Size size = main.Run(() => form.Size, 0);
            main.Run(() => form.Size = new Size(size.Width + 300, size.Height + 200), 1000);
            Assert.Equal(main.Run(() => main.DrawArea.GetLocation().Y, 0), main.Run(() => container.Top, 0));
            Assert.Equal(new[] { "Standard Tools inside", "Test Tools inside" }, Bars(container));
            main.Run(() =>
            {
                form.LoadToolBar("UpdateToolBar", "Test Tools", "Test Tools", true, true, null);
                form.Size = size;
            });
        }
    }
}
