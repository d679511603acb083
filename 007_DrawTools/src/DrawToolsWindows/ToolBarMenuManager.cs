using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using CommonSettings;
using ControlBase.CaldeLin;
using DrawToolsWindows;

namespace DrawTools.MenuSupport
{
    /// <summary>
    /// Keeps the main menu items and the fixed tool strip buttons of the main form, finds the
    /// button under a mouse release and sets the checked and enabled state of the registered
    /// items from the active tool and the job.
    /// </summary>
    public class ToolBarMenuManager : IDisposable
    {
        private CurrentSettings PgmSet;
        private List<ToolBarMenuItem> items = new List<ToolBarMenuItem>();

        public ToolBarMenuManager(CurrentSettings settings)
        {
            PgmSet = settings;
        }

        public void Dispose()
        {
            Close();
        }

        public void Close()
        {
            Clear();
        }

        /// <summary>
        /// Forgets every registered item; called before a menu is loaded again.
        /// </summary>
        public void Clear()
        {
            items.Clear();
        }

        public void AddButton(ToolStripButton button, string command, uint barUID)
        {
            items.Add(new ToolBarMenuItem(button, command, barUID));
        }

        public void AddMenuItem(ToolStripMenuItem item, uint barUID)
        {
            items.Add(new ToolBarMenuItem(item, barUID));
            foreach (ToolStripItem subItem in item.DropDownItems)
            {
                if (subItem is ToolStripMenuItem)
                {
                    AddMenuItem((ToolStripMenuItem)subItem, barUID);
                }
            }
        }

        /// <summary>
        /// Only a left button release (514) is hit-tested. lParam holds the client position on the
        /// strip: X in the low word, Y in the high word. Returns the command of the button hit on
        /// the named strip, or null.
        /// </summary>
        public string FindButtonControlHit(IntPtr lParam, string stripName, int msg)
        {
            if (msg != 514 || string.IsNullOrEmpty(stripName))
            {
                return null;
            }

            int x = (int)(lParam.ToInt64() & 0xFFFF);
            int y = (int)((lParam.ToInt64() >> 16) & 0xFFFF);
            uint uid = Utility.GetUID(stripName);
            foreach (ToolBarMenuItem item in items)
            {
                if (item.Btn != null && item.BarUID == uid && item.Btn.Visible && item.Btn.Enabled &&
                    item.Btn.Bounds.Contains(x, y))
                {
                    return item.Command;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the command of the open menu item under the screen point, or null.
        /// </summary>
        public string FindMenuHit(Point screenPoint, int level, int msg)
        {
            foreach (ToolBarMenuItem item in items)
            {
                ToolStripMenuItem mi = item.MenuItem;
                if (mi != null && mi.Visible && mi.Owner != null && mi.Owner.IsHandleCreated)
                {
                    Rectangle r = mi.Owner.RectangleToScreen(mi.Bounds);
                    if (r.Contains(screenPoint))
                    {
                        return item.Command;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The item of the active tool's menu names is checked and the others cleared; view
        /// settings show their on/off state; undo, redo and paste follow what can be done;
        /// terrain commands need a surface.
        /// </summary>
        public void SetStateOfControls(int type, string[] menunames, bool[] flags)
        {
            foreach (ToolBarMenuItem item in items)
            {
                ToolStripItem mi = (item.Btn != null) ? item.Btn : item.MenuItem;
                if (mi == null || string.IsNullOrEmpty(item.Command))
                {
                    continue;
                }

                string command = item.Command;
                if (mi.Tag != null && !string.IsNullOrEmpty(mi.Tag.ToString()))
                {
                    command = mi.Tag.ToString();
                }

                bool check = false;
                if (PgmSet.IsViewSetting(command))
                {
                    check = PgmSet.GetViewDisplaySetting(command);
                }
                else if (menunames != null)
                {
                    check = Array.IndexOf(menunames, command) > -1;
                }
                SetChecked(mi, check);

                string lower = command.ToLower();
                if (lower.EndsWith("undo"))
                {
                    mi.Enabled = UndoRedoManager.CanUndo;
                }
                else if (lower.EndsWith("redo"))
                {
                    mi.Enabled = UndoRedoManager.CanRedo;
                }
                else if (lower.EndsWith("paste"))
                {
                    mi.Enabled = flags[ControlStateFlags.IsClipString];
                }
                else if (command == "Terrain.Volume" || command == "Terrain.Section" || command == "Terrain.Update")
                {
                    mi.Enabled = flags[ControlStateFlags.MCDMngGetIsSurfaceActive];
                }
            }
        }

        private static void SetChecked(ToolStripItem mi, bool check)
        {
            // Items with sub menus are never checked.
            if (mi is ToolStripMenuItem)
            {
                ToolStripMenuItem tmi = (ToolStripMenuItem)mi;
                if (!tmi.HasDropDownItems && tmi.Checked != check)
                {
                    tmi.Checked = check;
                }
            }
            else if (mi is ToolStripButton)
            {
                ToolStripButton btn = (ToolStripButton)mi;
                if (btn.Checked != check)
                {
                    btn.Checked = check;
                }
            }
        }
    }
}
