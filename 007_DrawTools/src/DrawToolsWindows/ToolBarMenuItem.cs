using System.Windows.Forms;

namespace DrawToolsWindows
{
    /// <summary>
    /// One registered tool strip entry: a button, a status label or a menu item, with the
    /// command it sends and the id of the bar it sits on.
    /// </summary>
    public class ToolBarMenuItem
    {
        public ToolStripButton Btn;
        public ToolStripStatusLabel Lbl;
        public ToolStripMenuItem MenuItem;
        public string Command;
        public int Type;
        public uint BarUID;

        public ToolBarMenuItem(ToolStripButton btn, string command, uint barUID)
        {
            Btn = btn;
            Command = command;
            BarUID = barUID;
        }

        public ToolBarMenuItem(ToolStripStatusLabel lbl, int type, uint barUID)
        {
            Lbl = lbl;
            Type = type;
            Command = lbl.Name;
            BarUID = barUID;
        }

        public ToolBarMenuItem(ToolStripMenuItem item, uint barUID)
        {
            MenuItem = item;
            Command = item.Name;
            BarUID = barUID;
        }
    }
}
