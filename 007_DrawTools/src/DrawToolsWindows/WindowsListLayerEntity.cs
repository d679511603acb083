/*
 * Connects each list manager from the DrawTools layer to WinForms controls. Each one overrides the
 * control hooks and hands every call, together with the manager itself, to the static helpers in
 * WindowsListTools. The helpers then work on that manager's TheList, so the order of the control's
 * items and the order of the list have to stay in step. Controls arrive typed as object and the
 * helpers check the type themselves, so a control they do not support is ignored rather than
 * rejected. Only the line width manager adds logic of its own: a SelectItem overload that finds
 * entries by their integer width.
 */
using DrawTools ;
using ControlBase ;
using System.Collections ;
using System.Windows.Forms;


namespace DrawToolsWindows
{
    /// <summary>
    /// Manager for plain entities, one of two here that can be built without a DrawAreaControl; it
    /// holds no state beyond what ListEntityManager provides.
    /// </summary>
    public class  WindowsListEntityManager : ListEntityManager
    {
        #region Constructor 
        public WindowsListEntityManager() 
            : base() 
        {
        }
        #endregion
        #region LoadControl
        /// <summary>
        /// A ListView is cleared and refilled with items, plus groups when they are shown; any
        /// other ListControl is unbound, its list sorted and then rebound with nothing selected.
        /// </summary>
        public override void LoadListControl(object controlIn)
        {
            WindowsListTools.LoadListControl(this, controlIn);
        }
        #endregion
        #region SelectItem
        /// <summary>
        /// Returns true only when an entry with a matching Key is found and selected; a combo box
        /// first gets defaultText as its text, which stays visible if there is no match.
        /// </summary>
        public override bool SelectItem(object controlIn, long key, string defaultText)
        {
            return  WindowsListTools.SelectItem(this, controlIn, key, defaultText);
        }
        /// <summary>
        /// Selects by name through FindName and falls back to defaultIndex when the name is missing
        /// and the list is not empty.
        /// </summary>
        public override void SelectItem(object controlIn, string item , int defaultIndex )
        {
            WindowsListTools.SelectItem(this, controlIn , item , defaultIndex );
        }

        /// <summary>
        /// Only list boxes react; each non-blank name is trimmed and selected in turn, adding to
        /// any selection already made.
        /// </summary>
        public override void SelectAllItems(object controlIn, string[] items)
        {
            WindowsListTools.SelectAllItems(this, controlIn, items);
        }
        /// <summary>
        /// Selects the first entry whose ToString equals items; null or empty text selects nothing.
        /// </summary>
        public override void SelectAllItems(object controlIn, string items)
        {
            WindowsListTools.SelectAllItems(this, controlIn, items);
        }
        #endregion
        #region GetItem
        /// <summary>
        /// Null when nothing is selected or the control is not a ListControl.
        /// </summary>
        public override ListEntityBase GetSelectedItem(object controlIn)
        {
            return WindowsListTools.GetSelectedItem(this, controlIn );
        }
        /// <summary>
        /// Returns an empty ArrayList, never null, for controls other than ListBox.
        /// </summary>
        public override ArrayList GetAllSelectedItems(object controlIn)
        {
            return WindowsListTools.GetAllSelectedItems(this, controlIn );
        }
        /// <summary>
        /// Gives -1 when nothing is selected, for controls that are not list controls, or when the
        /// selected value is neither long, int nor a ListEntityBase.
        /// </summary>
        public override int GetSelectedKey(object controlIn)
        {
            return WindowsListTools.GetSelectedKey(this, controlIn);
        }
        #endregion

        
    }


    

    /// <summary>
    /// Layer list manager; the draw area is only passed to ListLayerEntityManager, and every
    /// override hands this manager to WindowsListTools so its TheList drives the control.
    /// </summary>
    public class WindowsListLayerEntityManager : ListLayerEntityManager
    {
        #region Constructor 
        public WindowsListLayerEntityManager( DrawAreaControl dac)
            : base( dac )
        {
        }
        #endregion
        #region LoadControl
        /// <summary>
        /// Loading a ListView renumbers each entry's Key to its position, so later selection by key
        /// matches positions; a bound control keeps the keys the entries already had.
        /// </summary>
        public override void LoadListControl(object controlIn)
        {
            WindowsListTools.LoadListControl(this, controlIn);
        }
        #endregion
        #region SelectItem
        public override bool SelectItem(object controlIn, long key, string defaultText)
        {
            // Negative keys select nothing but still reset the control and set a combo's text to
            // defaultText.
            return WindowsListTools.SelectItem(this, controlIn, key, defaultText);
        }
        public override void SelectItem(object controlIn, string item, int defaultIndex)
        {
            WindowsListTools.SelectItem(this, controlIn, item, defaultIndex);
        }

        public override void SelectAllItems(object controlIn, string[] items)
        {
            WindowsListTools.SelectAllItems(this, controlIn, items);
        }
        public override void SelectAllItems(object controlIn, string items)
        {
            WindowsListTools.SelectAllItems(this, controlIn, items);
        }
        #endregion
        #region GetItem
        /// <summary>
        /// Prefers the control's SelectedValue when it is an entry and falls back to the entry of
        /// TheList at the selected index.
        /// </summary>
        public override ListEntityBase GetSelectedItem(object controlIn)
        {
            return WindowsListTools.GetSelectedItem(this, controlIn);
        }
        public override ArrayList GetAllSelectedItems(object controlIn)
        {
            return WindowsListTools.GetAllSelectedItems(this, controlIn);
        }
        /// <summary>
        /// A long value is narrowed to int before it is returned.
        /// </summary>
        public override int GetSelectedKey(object controlIn)
        {
            return WindowsListTools.GetSelectedKey(this, controlIn);
        }
        #endregion

    }


    /// <summary>
    /// Special names manager; its wiring matches the layer manager, and only the base class
    /// differs.
    /// </summary>
    public class WindowsListSpecialNamesManager : ListSpecialNamesManager
    {
        #region Constructor 
        public WindowsListSpecialNamesManager(DrawAreaControl dac)
            : base( dac )
        {
        }
        #endregion
        #region LoadControl
        /// <summary>
        /// Call this before any selection method, since selection by position assumes the control
        /// mirrors TheList.
        /// </summary>
        public override void LoadListControl(object controlIn)
        {
            WindowsListTools.LoadListControl(this, controlIn);
        }
        #endregion
        #region SelectItem
        public override bool SelectItem(object controlIn, long key, string defaultText)
        {
            return WindowsListTools.SelectItem(this, controlIn, key, defaultText);
        }
        /// <summary>
        /// Reads the control's own text as the name when item is null or empty.
        /// </summary>
        public override void SelectItem(object controlIn, string item, int defaultIndex)
        {
            WindowsListTools.SelectItem(this, controlIn, item, defaultIndex);
        }

        public override void SelectAllItems(object controlIn, string[] items)
        {
            WindowsListTools.SelectAllItems(this, controlIn, items);
        }
        public override void SelectAllItems(object controlIn, string items)
        {
            WindowsListTools.SelectAllItems(this, controlIn, items);
        }
        #endregion
        #region GetItem
        public override ListEntityBase GetSelectedItem(object controlIn)
        {
            return WindowsListTools.GetSelectedItem(this, controlIn);
        }
        /// <summary>
        /// The selected list box items must be ListEntityBase entries, as they are after binding to
        /// TheList.
        /// </summary>
        public override ArrayList GetAllSelectedItems(object controlIn)
        {
            return WindowsListTools.GetAllSelectedItems(this, controlIn);
        }
        public override int GetSelectedKey(object controlIn)
        {
            return WindowsListTools.GetSelectedKey(this, controlIn);
        }
        #endregion

    }



    /// <summary>
    /// Point selection manager; like the others, it passes itself to WindowsListTools so that all
    /// reads and writes go through its TheList.
    /// </summary>
    public class WindowsListPointSelectionEntityManager : ListPointSelectionEntityManager
    {
        #region Constructor 
        public WindowsListPointSelectionEntityManager( DrawAreaControl dac)
            : base( dac )
        {
        }
        #endregion
        #region LoadControl
        /// <summary>
        /// For a bound list control the display and value members come from the first entry, so
        /// every entry in TheList should expose the same members.
        /// </summary>
        public override void LoadListControl(object controlIn)
        {
            WindowsListTools.LoadListControl(this, controlIn);
        }
        #endregion
        #region SelectItem
        public override bool SelectItem(object controlIn, long key, string defaultText)
        {
            return WindowsListTools.SelectItem(this, controlIn, key, defaultText);
        }
        public override void SelectItem(object controlIn, string item, int defaultIndex)
        {
            WindowsListTools.SelectItem(this, controlIn, item, defaultIndex);
        }

        /// <summary>
        /// Blank entries of items are skipped rather than clearing the selection.
        /// </summary>
        public override void SelectAllItems(object controlIn, string[] items)
        {
            WindowsListTools.SelectAllItems(this, controlIn, items);
        }
        public override void SelectAllItems(object controlIn, string items)
        {
            WindowsListTools.SelectAllItems(this, controlIn, items);
        }
        #endregion
        #region GetItem
        public override ListEntityBase GetSelectedItem(object controlIn)
        {
            return WindowsListTools.GetSelectedItem(this, controlIn);
        }
        public override ArrayList GetAllSelectedItems(object controlIn)
        {
            return WindowsListTools.GetAllSelectedItems(this, controlIn);
        }
        public override int GetSelectedKey(object controlIn)
        {
            return WindowsListTools.GetSelectedKey(this, controlIn);
        }
        #endregion

        

    }


    /// <summary>
    /// Code selection manager, wired the same way as the other managers built from a
    /// DrawAreaControl.
    /// </summary>
    public class WindowsListCodeSelectionManager : ListCodeSelectionManager
    {
        #region Constructor 
        public WindowsListCodeSelectionManager(DrawAreaControl dac)
            : base( dac )
        {
        }
        #endregion
        #region LoadControl
        /// <summary>
        /// Reloading unbinds the control first, so an empty TheList leaves it with no data source.
        /// </summary>
        public override void LoadListControl(object controlIn)
        {
            WindowsListTools.LoadListControl(this, controlIn);
        }
        #endregion
        #region SelectItem
        public override bool SelectItem(object controlIn, long key, string defaultText)
        {
            return WindowsListTools.SelectItem(this, controlIn, key, defaultText);
        }
        /// <summary>
        /// A defaultIndex of -1 on a plain ComboBox keeps the unmatched name as free text in the
        /// box.
        /// </summary>
        public override void SelectItem(object controlIn, string item, int defaultIndex)
        {
            WindowsListTools.SelectItem(this, controlIn, item, defaultIndex);
        }

        public override void SelectAllItems(object controlIn, string[] items)
        {
            WindowsListTools.SelectAllItems(this, controlIn, items);
        }
        public override void SelectAllItems(object controlIn, string items)
        {
            WindowsListTools.SelectAllItems(this, controlIn, items);
        }
        #endregion
        #region GetItem
        public override ListEntityBase GetSelectedItem(object controlIn)
        {
            return WindowsListTools.GetSelectedItem(this, controlIn);
        }
        public override ArrayList GetAllSelectedItems(object controlIn)
        {
            return WindowsListTools.GetAllSelectedItems(this, controlIn);
        }
        public override int GetSelectedKey(object controlIn)
        {
            return WindowsListTools.GetSelectedKey(this, controlIn);
        }
        #endregion

    }

    /// <summary>
    /// Symbol selection manager; it keeps no fields and relies entirely on
    /// ListSymbolSelectionManager for its contents.
    /// </summary>
    public class WindowsListSymbolSelectionManager : ListSymbolSelectionManager
    {
        #region Constructor
        public WindowsListSymbolSelectionManager(DrawAreaControl dac)
            : base(dac)
        {
        }
        #endregion
        #region LoadControl
        /// <summary>
        /// Groups in a ListView are built only when it has none yet, so a reload keeps the first
        /// set of groups.
        /// </summary>
        public override void LoadListControl(object controlIn)
        {
            WindowsListTools.LoadListControl(this, controlIn);
        }
        #endregion
        #region SelectItem
        public override bool SelectItem(object controlIn, long key, string defaultText)
        {
            return WindowsListTools.SelectItem(this, controlIn, key, defaultText);
        }
        public override void SelectItem(object controlIn, string item, int defaultIndex)
        {
            WindowsListTools.SelectItem(this, controlIn, item, defaultIndex);
        }

        public override void SelectAllItems(object controlIn, string[] items)
        {
            WindowsListTools.SelectAllItems(this, controlIn, items);
        }
        public override void SelectAllItems(object controlIn, string items)
        {
            WindowsListTools.SelectAllItems(this, controlIn, items);
        }
        #endregion
        #region GetItem
        public override ListEntityBase GetSelectedItem(object controlIn)
        {
            return WindowsListTools.GetSelectedItem(this, controlIn);
        }
        public override ArrayList GetAllSelectedItems(object controlIn)
        {
            return WindowsListTools.GetAllSelectedItems(this, controlIn);
        }
        public override int GetSelectedKey(object controlIn)
        {
            return WindowsListTools.GetSelectedKey(this, controlIn);
        }
        #endregion

    }
   
    /// <summary>
    /// Colour selection manager with two constructors, so it can be created with or without a draw
    /// area.
    /// </summary>
    public class WindowsListColourSelectionManager : ListColourSelectionManager
    {
        #region Constructor 
        /// <summary>
        /// Lets the colour list be created without a DrawAreaControl, in the same way as
        /// WindowsListEntityManager.
        /// </summary>
        public WindowsListColourSelectionManager()
            : base() 
        {
           
        }

        public WindowsListColourSelectionManager(DrawAreaControl dac)
            : base( dac )
        {
        }
        #endregion
        #region LoadControl
        public override void LoadListControl(object controlIn)
        {
            WindowsListTools.LoadListControl(this, controlIn);
        }
        #endregion
        #region SelectItem
        public override bool SelectItem(object controlIn, long key, string defaultText)
        {
            return WindowsListTools.SelectItem(this, controlIn, key, defaultText);
        }
        public override void SelectItem(object controlIn, string item, int defaultIndex)
        {
            WindowsListTools.SelectItem(this, controlIn, item, defaultIndex);
        }

        public override void SelectAllItems(object controlIn, string[] items)
        {
            WindowsListTools.SelectAllItems(this, controlIn, items);
        }
        public override void SelectAllItems(object controlIn, string items)
        {
            WindowsListTools.SelectAllItems(this, controlIn, items);
        }
        #endregion
        #region GetItem
        public override ListEntityBase GetSelectedItem(object controlIn)
        {
            return WindowsListTools.GetSelectedItem(this, controlIn);
        }
        public override ArrayList GetAllSelectedItems(object controlIn)
        {
            return WindowsListTools.GetAllSelectedItems(this, controlIn);
        }
        public override int GetSelectedKey(object controlIn)
        {
            return WindowsListTools.GetSelectedKey(this, controlIn);
        }
        #endregion

    }

    /// <summary>
    /// Line width manager; apart from the shared forwarding overrides, it adds a lookup by width
    /// value.
    /// </summary>
    public class WindowsListLineWidthSelectionManager : ListLineWidthSelectionManager
    {
        #region Constructor 
        public WindowsListLineWidthSelectionManager(DrawAreaControl dac)
            : base(dac) 
        {
           
        }
        #endregion
        #region LoadControl
        /// <summary>
        /// Extra overload without default text that matches entries of TheList by LineWidthInt
        /// instead of Key, so every entry must be a ListLineWidth or the cast throws.
        /// </summary>
        public override bool SelectItem(object controlIn, long key)
        {
            bool rv = false;
            if (controlIn is ListControl)
            {
                ListControl control = (ListControl)controlIn;
                //Select No entry , so when the  validation is done there is some to change !
                control.SelectedIndex = -1;
                // The combo text is blanked rather than set, so a failed lookup leaves the box
                // empty.
                if (control is ComboBox)
                    control.Text = "";

                // Key 0 takes the first entry by position, whatever its width, and leaves rv
                // false; for example, key 0 on a three-entry list selects index 0 and returns
                // false.
                if ((key == 0) && ( TheList.Count > 0 ))
                {
                    control.SelectedIndex = 0 ;
                }
                else if (key > -1)
                    for (int x = 0; x < TheList.Count; x++)
                    {
                        // Negative keys skip the search, and a positive key with no matching width
                        // leaves nothing selected; because the index was just cleared to -1, a
                        // match normally makes rv true at any position.
                        if (((ListLineWidth)TheList[x]).LineWidthInt == key)
                        {
                            rv = (control.SelectedIndex != x);
                            control.SelectedIndex = x;
                            break;
                        }
                    }
                // Redraws the control whether or not a match was found.
                control.Refresh();
            }
            return rv;
        }
        public override void LoadListControl(object controlIn)
        {
            WindowsListTools.LoadListControl(this, controlIn);
        }

        #endregion
        #region SelectItem
        public override bool SelectItem(object controlIn, long key, string defaultText)
        {
            return WindowsListTools.SelectItem(this, controlIn, key, defaultText);
        }
        public override void SelectItem(object controlIn, string item, int defaultIndex)
        {
            WindowsListTools.SelectItem(this, controlIn, item, defaultIndex);
        }

        public override void SelectAllItems(object controlIn, string[] items)
        {
            WindowsListTools.SelectAllItems(this, controlIn, items);
        }
        public override void SelectAllItems(object controlIn, string items)
        {
            WindowsListTools.SelectAllItems(this, controlIn, items);
        }
        #endregion
        #region GetItem
        public override ListEntityBase GetSelectedItem(object controlIn)
        {
            return WindowsListTools.GetSelectedItem(this, controlIn);
        }
        public override ArrayList GetAllSelectedItems(object controlIn)
        {
            return WindowsListTools.GetAllSelectedItems(this, controlIn);
        }
        public override int GetSelectedKey(object controlIn)
        {
            return WindowsListTools.GetSelectedKey(this, controlIn);
        }
        #endregion

    }

    /// <summary>
    /// Plot output selection manager, wired to WindowsListTools like every other manager here.
    /// </summary>
    public class WindowsListPlotOutputSelectionManager : ListPlotOutputSelectionManager
    {
        #region Constructor 
        public WindowsListPlotOutputSelectionManager( DrawAreaControl dac)
            : base( dac )
        {
        }
        #endregion
        #region LoadControl
        /// <summary>
        /// Any control that is neither a ListView nor a ListControl is left untouched.
        /// </summary>
        public override void LoadListControl(object controlIn)
        {
            WindowsListTools.LoadListControl(this, controlIn);
        }
        #endregion
        #region SelectItem
        public override bool SelectItem(object controlIn, long key, string defaultText)
        {
            return WindowsListTools.SelectItem(this, controlIn, key, defaultText);
        }
        public override void SelectItem(object controlIn, string item, int defaultIndex)
        {
            WindowsListTools.SelectItem(this, controlIn, item, defaultIndex);
        }

        public override void SelectAllItems(object controlIn, string[] items)
        {
            WindowsListTools.SelectAllItems(this, controlIn, items);
        }
        public override void SelectAllItems(object controlIn, string items)
        {
            WindowsListTools.SelectAllItems(this, controlIn, items);
        }
        #endregion
        #region GetItem
        public override ListEntityBase GetSelectedItem(object controlIn)
        {
            return WindowsListTools.GetSelectedItem(this, controlIn);
        }
        public override ArrayList GetAllSelectedItems(object controlIn)
        {
            return WindowsListTools.GetAllSelectedItems(this, controlIn);
        }
        public override int GetSelectedKey(object controlIn)
        {
            return WindowsListTools.GetSelectedKey(this, controlIn);
        }
        #endregion

    }

}
