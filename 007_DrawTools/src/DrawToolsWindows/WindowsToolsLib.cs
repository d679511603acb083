/*
 * Windows Forms versions of the list-selection managers and of the context-menu factory used by
 * the drawing area. Each list manager subclass keeps the data logic of its platform-neutral base
 * class and hands every control operation to static WindowsListTools methods, passing itself
 * along. WindowsMenuFactory creates ContextMenuStripEx menus with increasing ids and fills them
 * from a tool's switches in LoadMenu. It keeps an active flag per menu id, and a menu click is
 * only acted on while that flag is set. LoadMenu sets the flag before showing the menu, and the
 * click handler clears it before hiding the menu and sending the item's name to the draw area.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using DrawTools;
using Base;
using Base.Drawing;
using Base.Interfaces;
using JaltaRa;
using Base.Images;
using ControlLib;
using ControlBase;
using MouseButtons = Base.Drawing.MouseButtons;

namespace DrawToolsWindows
{
    //**********************listControlManagers**********************************

    #region LIST CONTROLS
    public class WindowsListStringTypesSelectionManager : ListStringTypesSelectionManager
    {
        /// <summary>
        /// The drawing area is passed straight to the base class; this subclass adds no state of
        /// its own.
        /// </summary>
        public WindowsListStringTypesSelectionManager(DrawAreaControl dac): base(dac)
        {
        }

        /// <summary>
        /// Each override passes this manager as the first argument, so WindowsListTools can use
        /// this manager's entries while it works on controlIn, which arrives untyped as object.
        /// </summary>
        public override void LoadListControl(object controlIn) { WindowsListTools.LoadListControl(this, controlIn); }
        /// <summary>
        /// The bool result and the use of key and defaultText come entirely from WindowsListTools;
        /// nothing is added or checked here.
        /// </summary>
        public override bool SelectItem(object controlIn, long key, string defaultText) { return WindowsListTools.SelectItem(this, controlIn, key, defaultText); }
        public override void SelectItem(object controlIn, string item, int defaultIndex) { WindowsListTools.SelectItem(this, controlIn, item, defaultIndex); }

        /// <summary>
        /// The array and single-string overloads are forwarded unchanged; any splitting or matching
        /// of the items happens in WindowsListTools.
        /// </summary>
        public override void SelectAllItems(object controlIn, string[] items) { WindowsListTools.SelectAllItems(this, controlIn, items); }

        public override void SelectAllItems(object controlIn, string items) { WindowsListTools.SelectAllItems(this, controlIn, items); }
        public override ListEntityBase GetSelectedItem(object controlIn){ return WindowsListTools.GetSelectedItem(this, controlIn); }
        public override System.Collections.ArrayList GetAllSelectedItems(object controlIn) { return WindowsListTools.GetAllSelectedItems(this, controlIn); }
        public override int GetSelectedKey(object controlIn) { return WindowsListTools.GetSelectedKey(this, controlIn); }
    }

    /// <summary>
    /// Same forwarding pattern as the string-types manager; only the base class, and so the entries
    /// offered, differs.
    /// </summary>
    public class WindowsListSurfaceTypesSelectionManager : ListSurfaceTypesSelectionManager
    {
        public WindowsListSurfaceTypesSelectionManager(DrawAreaControl dac)
            : base(dac)
        {
        }

        public override void LoadListControl(object controlIn) { WindowsListTools.LoadListControl(this, controlIn); }
        public override bool SelectItem(object controlIn, long key, string defaultText) { return WindowsListTools.SelectItem(this, controlIn, key, defaultText); }

        public override void SelectItem(object controlIn, string item, int defaultIndex) { WindowsListTools.SelectItem(this, controlIn, item, defaultIndex);}

        public override void SelectAllItems(object controlIn, string[] items) { WindowsListTools.SelectAllItems(this, controlIn, items); }

        public override void SelectAllItems(object controlIn, string items) { WindowsListTools.SelectAllItems(this, controlIn, items); }
        public override ListEntityBase GetSelectedItem(object controlIn) { return WindowsListTools.GetSelectedItem(this, controlIn); }
        public override System.Collections.ArrayList GetAllSelectedItems(object controlIn) { return WindowsListTools.GetAllSelectedItems(this, controlIn); }
        public override int GetSelectedKey(object controlIn) { return WindowsListTools.GetSelectedKey(this, controlIn); }
    }

    /// <summary>
    /// Font entries are loaded and selected through the same shared WindowsListTools calls as the
    /// other managers.
    /// </summary>
    public class WindowsListFontSelectionManager : ListFontSelectionManager
    {
        public WindowsListFontSelectionManager(DrawAreaControl dac): base(dac)
        {
        }

        public override void LoadListControl(object controlIn) { WindowsListTools.LoadListControl(this, controlIn); }
        public override bool SelectItem(object controlIn, long key, string defaultText) { return WindowsListTools.SelectItem(this, controlIn, key, defaultText); }
        public override void SelectItem(object controlIn, string item, int defaultIndex) { WindowsListTools.SelectItem(this, controlIn, item, defaultIndex); }
        public override void SelectAllItems(object controlIn, string[] items) { WindowsListTools.SelectAllItems(this, controlIn, items); }

        public override void SelectAllItems(object controlIn, string items) { WindowsListTools.SelectAllItems(this, controlIn, items); }
        public override ListEntityBase GetSelectedItem(object controlIn) { return WindowsListTools.GetSelectedItem(this,controlIn); }
        public override System.Collections.ArrayList GetAllSelectedItems(object controlIn) { return WindowsListTools.GetAllSelectedItems(this, controlIn); }
        public override int GetSelectedKey(object controlIn) { return WindowsListTools.GetSelectedKey(this, controlIn); }
    }
    
    /// <summary>
    /// Anchor manager; every override delegates one-to-one to WindowsListTools.
    /// </summary>
    public class WindowsListAnchorSelectionManager : ListAnchorSelectionManager
    {
        public WindowsListAnchorSelectionManager(DrawAreaControl dac): base(dac)
        {
        }

        public override void LoadListControl(object controlIn) { WindowsListTools.LoadListControl(this, controlIn); }
        public override bool SelectItem(object controlIn, long key, string defaultText) { return WindowsListTools.SelectItem(this, controlIn, key, defaultText); }
        public override void SelectItem(object controlIn, string item, int defaultIndex) { WindowsListTools.SelectItem(this, controlIn, item, defaultIndex); }
        public override void SelectAllItems(object controlIn, string[] items) { WindowsListTools.SelectAllItems(this, controlIn, items); }

        public override void SelectAllItems(object controlIn, string items) { WindowsListTools.SelectAllItems(this, controlIn, items); }
        public override ListEntityBase GetSelectedItem(object controlIn) { return WindowsListTools.GetSelectedItem(this,controlIn); }
        public override System.Collections.ArrayList GetAllSelectedItems(object controlIn) { return WindowsListTools.GetAllSelectedItems(this, controlIn); }
        public override int GetSelectedKey(object controlIn) { return WindowsListTools.GetSelectedKey(this, controlIn); }
    }

    /// <summary>
    /// Point-attribute display manager; control handling is shared with the other list managers
    /// through WindowsListTools.
    /// </summary>
    public class WindowsListPointAttributesDisplayManager : ListPointAttributesDisplayManager
    {
        public WindowsListPointAttributesDisplayManager(DrawAreaControl dac): base(dac)
        {
        }

        public override void LoadListControl(object controlIn) { WindowsListTools.LoadListControl(this, controlIn); }
        public override bool SelectItem(object controlIn, long key, string defaultText) { return WindowsListTools.SelectItem(this, controlIn, key, defaultText); }
        public override void SelectItem(object controlIn, string item, int defaultIndex) { WindowsListTools.SelectItem(this, controlIn, item, defaultIndex); }
        public override void SelectAllItems(object controlIn, string[] items) { WindowsListTools.SelectAllItems(this, controlIn, items); }

        public override void SelectAllItems(object controlIn, string items) { WindowsListTools.SelectAllItems(this, controlIn, items); }
        public override ListEntityBase GetSelectedItem(object controlIn) { return WindowsListTools.GetSelectedItem(this,controlIn); }
        public override System.Collections.ArrayList GetAllSelectedItems(object controlIn) { return WindowsListTools.GetAllSelectedItems(this, controlIn); }
        public override int GetSelectedKey(object controlIn) { return WindowsListTools.GetSelectedKey(this, controlIn); }
    }
    
    /// <summary>
    /// Text-font manager; forwards each list operation unchanged.
    /// </summary>
    public class WindowsListTextFontSelectionManager : ListTextFontSelectionManager
    {
        public WindowsListTextFontSelectionManager(DrawAreaControl dac): base(dac)
        {
        }

        public override void LoadListControl(object controlIn) { WindowsListTools.LoadListControl(this, controlIn); }
        public override bool SelectItem(object controlIn, long key, string defaultText) { return WindowsListTools.SelectItem(this, controlIn, key, defaultText); }
        public override void SelectItem(object controlIn, string item, int defaultIndex) { WindowsListTools.SelectItem(this, controlIn, item, defaultIndex); }
        public override void SelectAllItems(object controlIn, string[] items) { WindowsListTools.SelectAllItems(this, controlIn, items); }

        public override void SelectAllItems(object controlIn, string items) { WindowsListTools.SelectAllItems(this, controlIn, items); }
        public override ListEntityBase GetSelectedItem(object controlIn) { return WindowsListTools.GetSelectedItem(this,controlIn); }
        public override System.Collections.ArrayList GetAllSelectedItems(object controlIn) { return WindowsListTools.GetAllSelectedItems(this, controlIn); }
        public override int GetSelectedKey(object controlIn) { return WindowsListTools.GetSelectedKey(this, controlIn); }
    }

    /// <summary>
    /// Instrument manager; forwards each list operation unchanged.
    /// </summary>
    public class WindowsListInstrumentSelectionManager : ListInstrumentSelectionManager
    {
        public WindowsListInstrumentSelectionManager(DrawAreaControl dac): base(dac)
        {
        }

        public override void LoadListControl(object controlIn) { WindowsListTools.LoadListControl(this, controlIn); }
        public override bool SelectItem(object controlIn, long key, string defaultText) { return WindowsListTools.SelectItem(this, controlIn, key, defaultText); }
        public override void SelectItem(object controlIn, string item, int defaultIndex) { WindowsListTools.SelectItem(this, controlIn, item, defaultIndex); }
        public override void SelectAllItems(object controlIn, string[] items) { WindowsListTools.SelectAllItems(this, controlIn, items); }

        public override void SelectAllItems(object controlIn, string items) { WindowsListTools.SelectAllItems(this, controlIn, items); }
        public override ListEntityBase GetSelectedItem(object controlIn) { return WindowsListTools.GetSelectedItem(this,controlIn); }
        public override System.Collections.ArrayList GetAllSelectedItems(object controlIn) { return WindowsListTools.GetAllSelectedItems(this, controlIn); }
        public override int GetSelectedKey(object controlIn) { return WindowsListTools.GetSelectedKey(this, controlIn); }
    }

    /// <summary>
    /// Instrument-model manager; same one-to-one delegation as the managers above.
    /// </summary>
    public class WindowsListInstrumentModelSelectionManager : ListInstrumentModelSelectionManager
    {
        public WindowsListInstrumentModelSelectionManager(DrawAreaControl dac)
            : base(dac)
        {
        }

        public override void LoadListControl(object controlIn) { WindowsListTools.LoadListControl(this, controlIn); }
        public override bool SelectItem(object controlIn, long key, string defaultText) { return WindowsListTools.SelectItem(this, controlIn, key, defaultText); }
        public override void SelectItem(object controlIn, string item, int defaultIndex) { WindowsListTools.SelectItem(this, controlIn, item, defaultIndex); }
        public override void SelectAllItems(object controlIn, string[] items) { WindowsListTools.SelectAllItems(this, controlIn, items); }

        public override void SelectAllItems(object controlIn, string items) { WindowsListTools.SelectAllItems(this, controlIn, items); }
        public override ListEntityBase GetSelectedItem(object controlIn) { return WindowsListTools.GetSelectedItem(this, controlIn); }
        public override System.Collections.ArrayList GetAllSelectedItems(object controlIn) { return WindowsListTools.GetAllSelectedItems(this, controlIn); }
        public override int GetSelectedKey(object controlIn) { return WindowsListTools.GetSelectedKey(this, controlIn); }
    }
    
    /// <summary>
    /// Unlike the managers above, this one and the two that follow are built without a
    /// DrawAreaControl, since their base constructors take no arguments.
    /// </summary>
    public class WindowsListViewSelectionManager : ListViewSelectionManager
    {
        public WindowsListViewSelectionManager()
            : base()
        {
        }

        public override void LoadListControl(object controlIn) { WindowsListTools.LoadListControl(this, controlIn); }
        public override bool SelectItem(object controlIn, long key, string defaultText) { return WindowsListTools.SelectItem(this, controlIn, key, defaultText); }
        public override void SelectItem(object controlIn, string item, int defaultIndex) { WindowsListTools.SelectItem(this, controlIn, item, defaultIndex); }
        public override void SelectAllItems(object controlIn, string[] items) { WindowsListTools.SelectAllItems(this, controlIn, items); }

        public override void SelectAllItems(object controlIn, string items) { WindowsListTools.SelectAllItems(this, controlIn, items); }
        public override ListEntityBase GetSelectedItem(object controlIn) { return WindowsListTools.GetSelectedItem(this, controlIn); }
        public override System.Collections.ArrayList GetAllSelectedItems(object controlIn) { return WindowsListTools.GetAllSelectedItems(this, controlIn); }
        public override int GetSelectedKey(object controlIn) { return WindowsListTools.GetSelectedKey(this, controlIn); }
    }

    /// <summary>
    /// Paper-size manager; parameterless constructor, delegation as above.
    /// </summary>
    public class WindowsListPaperSizeSelectionManager : ListPaperSizeSelectionManager
    {
        public WindowsListPaperSizeSelectionManager()
            : base()
        {
        }

        public override void LoadListControl(object controlIn) { WindowsListTools.LoadListControl(this, controlIn); }
        public override bool SelectItem(object controlIn, long key, string defaultText) { return WindowsListTools.SelectItem(this, controlIn, key, defaultText); }
        public override void SelectItem(object controlIn, string item, int defaultIndex) { WindowsListTools.SelectItem(this, controlIn, item, defaultIndex); }
        public override void SelectAllItems(object controlIn, string[] items) { WindowsListTools.SelectAllItems(this, controlIn, items); }

        public override void SelectAllItems(object controlIn, string items) { WindowsListTools.SelectAllItems(this, controlIn, items); }
        public override ListEntityBase GetSelectedItem(object controlIn) { return WindowsListTools.GetSelectedItem(this, controlIn); }
        public override System.Collections.ArrayList GetAllSelectedItems(object controlIn) { return WindowsListTools.GetAllSelectedItems(this, controlIn); }
        public override int GetSelectedKey(object controlIn) { return WindowsListTools.GetSelectedKey(this, controlIn); }
    }

    /// <summary>
    /// CSV-view manager; parameterless constructor, delegation as above.
    /// </summary>
    public class WindowsListCSVViewSelectionManager : ListCSVViewSelectionManager
    {
        public WindowsListCSVViewSelectionManager()
            : base()
        {
        }

        public override void LoadListControl(object controlIn) { WindowsListTools.LoadListControl(this, controlIn); }
        public override bool SelectItem(object controlIn, long key, string defaultText) { return WindowsListTools.SelectItem(this, controlIn, key, defaultText); }
        public override void SelectItem(object controlIn, string item, int defaultIndex) { WindowsListTools.SelectItem(this, controlIn, item, defaultIndex); }
        public override void SelectAllItems(object controlIn, string[] items) { WindowsListTools.SelectAllItems(this, controlIn, items); }

        public override void SelectAllItems(object controlIn, string items) { WindowsListTools.SelectAllItems(this, controlIn, items); }
        public override ListEntityBase GetSelectedItem(object controlIn) { return WindowsListTools.GetSelectedItem(this, controlIn); }
        public override System.Collections.ArrayList GetAllSelectedItems(object controlIn) { return WindowsListTools.GetAllSelectedItems(this, controlIn); }
        public override int GetSelectedKey(object controlIn) { return WindowsListTools.GetSelectedKey(this, controlIn); }
    }

    /// <summary>
    /// Builds and fills context menus and routes their clicks back to the drawing area held in dac.
    /// </summary>
    public class WindowsMenuFactory : MenuFactoryBase
    {
        /// <summary>
        /// Maps a menu ControlID to whether its clicks should be handled; an id missing from the
        /// list counts as inactive in GetActiveList.
        /// </summary>
        System.Collections.Generic.SortedList<int, bool> ContextMenuStripsActive = new System.Collections.Generic.SortedList<int, bool>();

        /// <summary>
        /// Next id to hand out: the first menu created by this factory gets 100, the next 101, and
        /// so on, so ids are unique only within one factory instance.
        /// </summary>
        int lastid = 100;

        public WindowsMenuFactory(DrawAreaControl drawArea): base(drawArea)
        {
        }

        /// <summary>
        /// Only the base class is disposed; the active-flag list is left as it is.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
        }

        /// <summary>
        /// A null menu is ignored; otherwise the given flag is stored for the menu's id, adding an
        /// entry if the id is new.
        /// </summary>
        public override void SetVisibleStatus(IMenu menu, bool visible) 
        {
            if (menu != null)
            {
                UpdateActiveList(menu.ControlID, visible);
            }
        }
        /// <summary>
        /// Same as the overload above, but the stored flag is taken from the menu's own Visible
        /// property.
        /// </summary>
        public override void SetVisibleStatus(IMenu menu)
        {
            if (menu != null)
            {
                UpdateActiveList(menu.ControlID, menu.Visible);
            }
        }
        /// <summary>
        /// Handles a click only when the sender is a ContextMenuStripEx, the clicked item's exact
        /// type is ToolStripMenuItem (subclasses fail the GetType comparison), and the menu's
        /// active flag is set.
        /// </summary>
        void ContextMenuStrip_Click(object sender, ToolStripItemClickedEventArgs e)
        {
            if (sender is ContextMenuStripEx)
            {
                ContextMenuStripEx cms = (ContextMenuStripEx)sender;
                if (e.ClickedItem.GetType() == typeof(ToolStripMenuItem) && GetActiveList(cms.ControlID))
                {
                    // The flag is cleared before the item is inspected, so further clicks on this
                    // strip are ignored until LoadMenu or SetVisibleStatus sets it again.
                    UpdateActiveList(cms.ControlID, false);
                    ToolStripMenuItem item = (ToolStripMenuItem)e.ClickedItem;
                    if (item.HasDropDownItems)
                    {
                        //skip the parent
                    }
                    else
                    {
                        // The strip is hidden and pending work is run through the platform task
                        // before the message is sent, so whatever handles message 74 runs with the
                        // menu already gone.
                        cms.Visible = false;
                        Base.Platform.Execute(Base.Task.DoEvents);
                        // The item's Name is the raw switch key set in LoadMenu, so the receiver
                        // gets the key rather than the translated or trimmed display text.
                        dac.SendMessage(74, item.Name);
                    }
                }
            }
        }
        /// <summary>
        /// Rebuilds and shows the menu for parentTool at the mouse position; any menu that is not a
        /// ContextMenuStripEx is left untouched, and the result is null on every path.
        /// </summary>
        public override System.Collections.ArrayList LoadMenu(Base.Interfaces.IMenu cms, Base.Drawing.MouseEventArgs e, DrawTools.Tool parentTool)
        {
            // fill Context menu with correct items
            if (cms is ContextMenuStripEx)
            {
                ContextMenuStripEx cmsex = (ContextMenuStripEx)cms;
                // Clearing first keeps items from a previous opening from piling up when the same
                // strip is reused.
                cmsex.Items.Clear();
                IViewForm control = dac.Owner;
                // The click location is taken as owner-relative and converted to screen
                // coordinates for Show.
                Base.Drawing.Point p = control.PointToScreen(e.Location.X, e.Location.Y);
                PointI ps = new PointI(p.X, p.Y);
                int items = 0;
                // Clicks equal to 999 means the location is used as the screen point without
                // conversion; the same value also skips the extra XML menu and the offset further
                // down.
                if (e.Clicks == 999)
                {
                    ps.Copy(e.Location.X, e.Location.Y);
                }
                System.Collections.ArrayList parts = new System.Collections.ArrayList();
                // Switch names containing ".xml" are loaded as menu strip files through the owner,
                // unless Delta is 900, in which case they are listed like any other name; the
                // count kept here is reset before it is used.
                foreach (string name in parentTool.Switches.Keys)
                {
                    if (e.Delta != 900 && name.Contains(".xml"))
                    {
                        dac.Owner.LoadMenuStrip(cmsex, name, dac.Owner);
                    }
                    else
                    {
                        parts.Add(name);
                        items++;
                    }
                }
                // Sorting by the default string comparison sets the menu order from the names, and
                // separator entries land wherever their names sort.
                parts.Sort();
                items = 0;
                foreach (string name in parts)
                {
                    // A separator is added only after at least one item and while items is below
                    // parts.Count - 1; for example, with four parts and two items already added, 2
                    // < 3 lets it through, but a separator that sorts first is always dropped.
                    if (name.Contains("ToolStripSeparator"))
                    {
                        if (items < parts.Count - 1 && items != 0)
                        {
                            cmsex.Items.Add(new ToolStripSeparator());
                            // items counts entries actually added, not positions in parts, so it
                            // can lag behind the loop position when names are filtered out below.
                            items++;
                        }
                    }
                    else
                    {
                        // Every non-separator name is synchronised with the draw area, even one
                        // that the filter on the next line then leaves out of the menu.
                        parentTool.SyncroniseSwitch(dac, name);
                        // With ShowContextSelectionList false every name is shown; with it true
                        // only names accepted by ContextSelectionString are shown.
                        if (dac.ShowContextSelectionList == false || DrawTools.Utility.ContextSelectionString(name))
                        {
                            //normal behaviour for a menu name
                            ToolStripMenuItem menuItem = new ToolStripMenuItem();
                            // With no mouse button the name encodes an icon: its third character
                            // picks the image and the text starts at the fourth character; for
                            // example "12Lxyz" gives the line image and the text "xyz", so names
                            // need at least three characters here.
                            if (e.Button == MouseButtons.None)
                            {
                                //Code for Images type
                                string source = "";
                                if (name.Substring(2).ToCharArray(0, 1)[0] == 'P')
                                {
                                    source = "Images.CMCross.PNG";
                                }
                                else if (name.Substring(2).ToCharArray(0, 1)[0] == 'L')
                                {
                                    source = "Images.CMLine.PNG";
                                }
                                else if (name.Substring(2).ToCharArray(0, 1)[0] == 'A')
                                {
                                    source = "Images.CMArc.PNG";
                                }
                                else if (name.Substring(2).ToCharArray(0, 1)[0] == 'I')
                                {
                                    source = "Images.CMPolyLine.PNG";
                                }
                                if (!string.IsNullOrEmpty(source))
                                {
                                    // If the image resource cannot be read or decoded, the
                                    // exception is swallowed and the item keeps only its text.
                                    try
                                    {
                                        BitmapObject bitenc = ImageTools.GetBitmapObject(ResourcesBase.PDN_Resources.GetImageStream(source));
                                        menuItem.Image = (System.Drawing.Bitmap)bitenc.GetBitmap();
                                    }
                                    catch
                                    {
                                        //only menu text - no image
                                    }
                                }
                                // Black is set as the transparent colour even when no image was
                                // loaded, which has no visible effect in that case.
                                menuItem.ImageTransparentColor = System.Drawing.Color.Black;
                                menuItem.Text = name.Substring(3);
                            }
                            else
                            {
                                //display menu item name
                                menuItem.Text = dac.GetApp().PgmSet.StringMng.GetMenuString(name);
                            }
                            // The Name property carries the switch key that ContextMenuStrip_Click
                            // sends on.
                            menuItem.Name = name;
                            // Names that also appear in SwitchButtons are never given a check mark
                            // here; all other names show their current switch value.
                            if (!parentTool.SwitchButtons.ContainsKey(name))
                            {
                                menuItem.Checked = parentTool.Switches[name];
                            }
                            cmsex.Items.Add(menuItem);
                            items++;
                        }
                    }
                }
                // The appended menu file is Menu_Context_00.xml by default; with no mouse button
                // it becomes Menu_Context_20.xml when select-all is requested, or no file at all.
                string filename = "Menu_Context_00.xml";
                if (e.Button == MouseButtons.None)
                {
                    if (dac.ShowSelectAllContextSelection)
                    {
                        filename = "Menu_Context_20.xml";
                    }
                    else
                    {
                        filename = "";
                    }
                }
                // Unless Clicks is 999, the menu file is appended (an empty name is still passed
                // to LoadMenuStrip) and the show point moves 10 px right and 15 px down.
                if (e.Clicks != 999)
                {
                    // The dividing separator appears only when switch items were added and a file
                    // name is set, so it never sits at the top or bottom on its own.
                    if (items > 0 && string.IsNullOrEmpty(filename) == false)
                    {
                        cmsex.Items.Add(new ToolStripSeparator());
                    }
                    dac.Owner.LoadMenuStrip(cmsex, filename, dac.Owner);
                    ps.X = ps.X + 10;
                    ps.Y = ps.Y + 15;
                }

                // The flag is set before Show so that clicks arriving while the menu is open are
                // handled by ContextMenuStrip_Click.
                UpdateActiveList(cmsex.ControlID, true);

                cmsex.Show(ps.X, ps.Y);
                // Both selection flags act for one opening only and are reset after every show, so
                // the next call uses the defaults unless the caller sets them again.
                dac.ShowContextSelectionList = false;
                dac.ShowSelectAllContextSelection = false;
            }
            return null; //nothing to report
        }
        /// <summary>
        /// Checks the key first because SortedList.Add throws on a duplicate key; an existing entry
        /// is overwritten instead.
        /// </summary>
        private void UpdateActiveList(int id, bool visible)
        {
            if (ContextMenuStripsActive.ContainsKey(id))
            {
                ContextMenuStripsActive[id] = visible;
            }
            else
            {
                ContextMenuStripsActive.Add(id, visible);
            }
        }
        /// <summary>
        /// An unknown id returns false, so clicks from a menu never registered here are ignored.
        /// </summary>
        private bool GetActiveList(int id)
        {
            return (ContextMenuStripsActive.ContainsKey(id) && ContextMenuStripsActive[id]);
        }
        /// <summary>
        /// Same as the two-argument overload with a null subkey.
        /// </summary>
        public override IMenu CreateMenu(int key)
        {
            return CreateMenu(key, null);
        }
        /// <summary>
        /// Only key 1, a context menu, is supported, and subkey is not used; any other key throws.
        /// </summary>
        public override IMenu CreateMenu(int key, string subkey)
        {
            if (key == 1)
            {
                //Context menu
                ContextMenuStripEx cms = new ContextMenuStripEx();
                // The click handler is attached once per created menu, so LoadMenu can refill the
                // same strip without adding handlers again.
                cms.ItemClicked += new ToolStripItemClickedEventHandler(ContextMenuStrip_Click);
                cms.ControlID = lastid++;
                // A new menu starts active, so it can handle clicks even before LoadMenu is first
                // called.
                UpdateActiveList(cms.ControlID, true);
                return cms;
            }
            throw new Exception(" Menu not VALID ");
        }
    }
    #endregion
}
