using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using ControlLib;
using Xunit;

namespace Tests.Controls
{
    [Collection("Controls")]
    public class MenuStripEnhancedTests
    {
        /// <summary>
        /// The main menu loads from the program's embedded Menu_Main.xml as the main form loads it,
        /// and every item without a submenu sends its own name as the command (an item holding only
        /// a separator is a submenu filled while the program runs).
        /// </summary>
        [Fact]
        public void EveryMainMenuItemSendsItsCommand()
        {
            List<string> expected = new List<string>();
            ViewFormRecorder owner = new ViewFormRecorder();
            using (MenuStripEnhanced menu = new MenuStripEnhanced())
            {
                using (Stream xml = MenuXml("Menu_Main.xml"))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(xml);
                    foreach (XmlElement item in doc.SelectNodes("//Item[not(*)]"))
                        expected.Add(item.GetAttribute("Name"));
                }
                using (XmlTextReader reader = new XmlTextReader(MenuXml("Menu_Main.xml")))
                {
                    reader.XmlResolver = null;
                    Assert.True(menu.LoadDynamicMenu(reader, owner.View));
                }
                Click(menu.Items);
            }
            Assert.Equal(expected, owner.Commands);
        }

        private static Stream MenuXml(string name)
        {
            return typeof(MenuStripEnhanced).Assembly.GetManifestResourceStream("DrawToolsWindows.MenuXML." + name);
        }

        private static void Click(ToolStripItemCollection items)
        {
            foreach (ToolStripItem item in items)
            {
                item.PerformClick();
                if (item is ToolStripMenuItem)
                    Click(((ToolStripMenuItem)item).DropDownItems);
            }
        }
    }
}
