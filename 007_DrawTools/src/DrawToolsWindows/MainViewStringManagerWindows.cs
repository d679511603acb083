/*
 * Localises Windows Forms menus and toolbars by walking their control trees. For each button or
 * menu item it replaces the text, and for buttons the tooltip, with strings the base string
 * manager looks up by the item's name or tag. Each item is then registered with the owning view
 * form. Menus recurse through nested drop-downs, and custom controls recurse through child
 * controls until they reach a menu strip or tool strip.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Base.Interfaces;
using DrawTools;

namespace DrawToolsWindows
{
    public class MainViewStringManagerWindows : MainViewStringManager
    {
        public MainViewStringManagerWindows(CommonSettings.CurrentSettings settings)
            : base(settings)
        {
        }

        /// <summary>
        /// Buttons on these tool strips are looked up by their Tag rather than their Name, so each
        /// button needs a Tag. Every element of the list is cast to Control.
        /// </summary>
        public override void UpdateToolStrip(ArrayList objs, IViewForm parentForm)
        {
            foreach (object obj in objs)
            {
                UpdateToolStrip((Control)obj, parentForm, true);
            }
        }

        public override void UpdateCustomControl(object parent, IViewForm parentForm)
        {
            if (parent is Control)
            {
                Control aControl = (Control)parent;
                for (int i = 0; i < aControl.Controls.Count; i++)
                {
                    Control aSubControl = aControl.Controls[i];
                    string name = aSubControl.GetType().ToString();
                    // Types are matched by exact full name, so a derived strip type with another
                    // name is not updated but only searched for children. A matched strip is not
                    // searched further for nested controls.
                    if (name == "System.Windows.Forms.MenuStrip" || name == "ControlLib.MenuStripEnhanced")
                    {
                        UpdateMenuStrip(aSubControl, parentForm);
                    }
                    else if (name == "System.Windows.Forms.ToolStrip")
                    {
                        UpdateToolStrip(aSubControl, parentForm);
                    }
                    else if (aSubControl.HasChildren)
                    {
                        UpdateCustomControl(aSubControl, parentForm);
                    }
                }
            }
        }

        private void UpdateToolStrip(object obj, IViewForm parentForm)
        {
            UpdateToolStrip(obj, parentForm, false);
        }

        /// <summary>
        /// When useTagOrName is true the lookup key is the button's Tag text, otherwise its Name.
        /// Only ToolStripButton items are processed.
        /// </summary>
        private void UpdateToolStrip(object obj, IViewForm parentForm, bool useTagOrName)
        {
            if (obj is ToolStrip)
            {
                ToolStrip aToolBar = (ToolStrip) obj;
                for (int i = 0; i < aToolBar.Items.Count; i++)
                {
                    if (aToolBar.Items[i] is ToolStripButton)
                    {
                        ToolStripButton button = (ToolStripButton)(aToolBar.Items[i]);
                        string menu_item_name = useTagOrName ? button.Tag.ToString() : button.Name;
                        string menu_string = GetMenuString(menu_item_name, button.Text);
                        string button_string = GetButtonString(menu_item_name, button.Text); // buttons are often shortened to 1 or 2 chars
                        string tool_tip_string = GetToolTipString(menu_item_name, menu_string); // menu string becomes the tooltip if no tooltip exists
                        // An empty short button string falls back to the full menu string.
                        if (String.IsNullOrEmpty(button_string))
                        {
                            button.Text = menu_string;
                        }
                        else
                        {
                            button.Text = button_string;
                        }
                        // Tooltips are replaced only on buttons that already have one. AutoToolTip
                        // is turned off so the assigned ToolTipText is shown instead of the button
                        // text. Each button is registered under a group id taken from the strip's
                        // name.
                        if (!String.IsNullOrEmpty(button.ToolTipText))
                        {
                            button.AutoToolTip = false;
                            if (!String.IsNullOrEmpty(tool_tip_string))
                            {
                              button.ToolTipText= tool_tip_string;
                            }
                            else
                            {
                              button.ToolTipText = menu_string;
                            }
                        }
                        parentForm.AddToolBarItem(button.Name, (ToolStripButton)aToolBar.Items[i], Utility.GetUID(aToolBar.Name));
                    }
                }
            }
        }

        private void UpdateMenuStrip(object obj, IViewForm parentForm)
        {
            if (obj is MenuStrip)
            {
                MenuStrip aMenu = (MenuStrip) obj;
                for (int i = 0; i < aMenu.Items.Count; i++)
                {
                    // Every top-level item is cast to ToolStripDropDownItem without a check, so
                    // the menu bar is expected to hold only drop-down items. Top-level text uses
                    // the single-argument lookup.
                    ToolStripDropDownItem menubarMenu = (ToolStripDropDownItem)(aMenu.Items[i]);
                    menubarMenu.Text = GetMenuString(menubarMenu.Name);
                    if (aMenu.Items[i] is ToolStripMenuItem)
                    {
                        parentForm.AddToolBarItem(menubarMenu.Name, (ToolStripMenuItem)aMenu.Items[i], Utility.GetUID(aMenu.Name));
                    }
                    this.UpdateMenu(menubarMenu, parentForm);
                }
            }
        }

        /// <summary>
        /// Always returns true. Every drop-down entry, separators included, gets a looked-up text
        /// and an image requested from the form by its name. Only ToolStripMenuItem entries are
        /// registered with the form.
        /// </summary>
        private bool UpdateMenu(object menu, IViewForm parentForm)
        {
           
            if (menu is ToolStripDropDownItem)
            {
               
                ToolStripDropDownItem menubarItem = (ToolStripDropDownItem)menu;
               
                for (int i = 0; i < menubarItem.DropDownItems.Count; i++)
                {
                    ToolStripItem subItem = menubarItem.DropDownItems[i];
                    string menu_item_name = subItem.Name;
                    subItem.Text = GetMenuString(menu_item_name, subItem.Name);
                    subItem.Image = (System.Drawing.Image)parentForm.SendCommand(CommandStrings.getImage, menu_item_name);
                    if (menubarItem.DropDownItems[i] is ToolStripMenuItem)
                    {
                        parentForm.SetToolStripItem(menu_item_name, menubarItem.DropDownItems[i]);
                    }
                    
                    // Nested drop-downs with entries are handled recursively. An exception inside
                    // one submenu is swallowed, so its remaining siblings are still updated.
                    try
                    {
                       if (menubarItem.DropDownItems[i] is ToolStripDropDownItem)
                       {
                           ToolStripDropDownItem dd = (ToolStripDropDownItem)menubarItem.DropDownItems[i];
                           if (dd.DropDownItems.Count > 0)
                           {
                               UpdateMenu(dd, parentForm); 
                           }
                       }
                    }
                    catch{}
                    
                }
            }

            return true;
        }
    }
}
