/*
 * Static helpers that move entries between a ListEntityManager's TheList and WinForms list
 * controls. They load a ListView or bind a ListControl, select by key, by name or by several
 * names, and read back the selected entry, entries or key. Selecting by position assumes the
 * control shows TheList in the same order, which holds after LoadListControl. When the control
 * type does not fit, each helper does nothing or returns -1, null or an empty list. LoadCombo and
 * ReloadCombo stand apart: they keep a history of strings in a plain ArrayList and refill a
 * ComboBox from it.
 */
using System;
using System.Collections ;

using System.Windows.Forms ;
using DrawTools ;
using ControlBase ;

namespace DrawToolsWindows
{
    /// <summary>
    /// Holds no state; all data lives in the managers or lists passed in, and selection expects the
    /// control to have been loaded first.
    /// </summary>
    public static class  WindowsListTools
    {
        /// <summary>
        /// Splits data on del and appends each new, non-empty token to both list and combo; neither
        /// is cleared, so repeated calls add to both.
        /// </summary>
        public static void LoadCombo(ComboBox combo, ArrayList list, string data,char del)
        {
            
            if (string.IsNullOrEmpty(data))
                return;
            
            // counter is checked after each add, so one call adds at most 21 new strings: with 25
            // distinct tokens the loop stops after the 21st.
            int MaxItemsInList = 20 ;
            int counter = 0;

                    
            string[] items = data.Split(del);
            foreach (string str in items)
            {
                if (string.IsNullOrEmpty(str))
                    continue;
                // Tokens already in list, whether from this call or an earlier one, are skipped
                // and do not count toward the limit.
                if (list.Contains(str))
                    continue;
                
                list.Add(str);
                combo.Items.Add(str);
                counter++;
                if (counter > MaxItemsInList)
                {
                    break;
                }
            }                    
        }
        
        /// <summary>
        /// Returns 0 and leaves the combo untouched for null or empty data; otherwise it clears the
        /// combo and refills it from list, returning 1 except on the move-to-top path.
        /// </summary>
        public static int ReloadCombo(ComboBox combo, ArrayList list,string data )
        {
             int rv = 0;
             if (string.IsNullOrEmpty(data))
                return rv ;
            combo.Items.Clear();

            // The two ifs nest without braces, so only a known value on an unsorted combo is moved
            // to the top, and list keeps its order; list a,b,c with data b fills the combo b,a,c
            // and returns 0.
            if (list.Contains(data))
            if ( ! combo.Sorted ) 
            {    // SWITCH the current value that was just selected to the top of the list
                combo.Items.Add(data);
                foreach (string str in list)
                {
                    if (str == data)
                        continue;
                    combo.Items.Add(str);
                }
                return rv ;
            }
            
            // A new value goes to the front of list, which is then sorted if the combo is; data d
            // on an unsorted a,b,c gives d,a,b,c. A known value on a sorted combo skips this and
            // refills in list order.
            if (! list.Contains (data) )
            {
				list.Insert(0,data );
                if (combo.Sorted)
                    list.Sort();
            }
            
			foreach (string str in list) 
            {                
                 combo.Items.Add(str);
            }
            return 1;
        }

       
        public static void LoadListControl(ListEntityManager list, object controlIn )
        {
           if (controlIn is ListView)
           {
                ListView control = (ListView)controlIn;
                bool showGroups = control.ShowGroups;

                if (showGroups)
                {
                    if (( control.Groups == null )
                            || ( control.Groups.Count == 0 ) )
                    {

                        // prev starts at a fixed placeholder so the first entry opens a group; a
                        // group is added whenever a header differs from the previous one, so
                        // headers that recur apart get a second group with the same name.
                        string prev = "XXXXX";
                        for (int x = 0; x < list.TheList.Count; x++)
                        {
                            list.Le = list.TheList[x];

                            // The header is the ShortName up to its first dot; a name without a
                            // dot, or exactly "Separator", is used whole, so "Arc.Tangent" gives
                            // "Arc".
                            string nameHeader = list.Le.ShortName;
                            if (nameHeader != "Separator" )
                                if (nameHeader.Contains("."))
                                {
                                    int  idx = nameHeader.IndexOf('.');
                                    nameHeader = nameHeader.Substring(0, idx);
                                }
                            if (nameHeader != prev)
                            {
                                ListViewGroup g = new ListViewGroup(nameHeader);
                                g.HeaderAlignment = HorizontalAlignment.Center;
                                control.Groups.Add(g);
                                prev = nameHeader;
                            }
                        }
                    }
                }
                control.Items.Clear();

                if (list.TheList.Count > 0)
                {
                    ListViewGroup currentGroup = null;
                    if (showGroups)
                        currentGroup = control.Groups[0];

                    for (int x = 0; x < list.TheList.Count; x++)
                    {
                        list.Le = list.TheList[x];
                        // Keys are overwritten with the entry's position in TheList, which changes
                        // the entries themselves.
                        list.Le.Key = x ;
                        ListViewItem lvi = new ListViewItem()
                        {
                            Text = list.Le.LongName,
                            ImageIndex = list.Le.ImageKey,
                            Tag = list.Le
                        };
                        if (showGroups)
                        {
                            // A dotted entry that does not start with the current header takes the
                            // first group whose header is a prefix of its ShortName; entries
                            // without a dot, and entries that find no group, stay in the current
                            // group.
                            if ((list.Le.ShortName.IndexOf('.') > -1) &&
                                  list.Le.ShortName.IndexOf(currentGroup.Header) != 0 )
                            {
                                foreach (ListViewGroup grp in control.Groups)
                                    if (list.Le.ShortName.IndexOf(grp.Header) == 0)
                                    {
                                        currentGroup = grp;
                                        break;
                                    }
                            }
                            lvi.Group = currentGroup;
                        }
                        control.Items.Add(lvi);
                    }
                }
             
            }
            else if (controlIn is ListControl)
            {
                ListControl control = (ListControl)controlIn;
                // Unbinding first lets the list be sorted and rebound; an empty list leaves the
                // control unbound.
                control.DataSource = null;
                
                if (list.TheList.Count > 0)
                {
                    // The member names come from the entry that is first before sorting, so all
                    // entries are expected to share them.
                    list.Le = list.TheList[0];
                    list.SortNow();
                    control.DataSource = list.TheList;
                    control.DisplayMember = list.Le.DisplayMember();
                    control.ValueMember = list.Le.KeyMember();
               }
                // Cleared after binding so that nothing is preselected.
                control.SelectedIndex = -1;
                control.Refresh();
            }
        }

        
       
        public static bool SelectItem(ListEntityManager list, object controlIn, long key, string defaultText)
        {
            bool rv = false;
            if (controlIn is ListControl)
            {
                ListControl control = (ListControl)controlIn;
                //Select No entry , so when the  validation is done there is some to change !
                control.SelectedIndex = -1;
                if (control is ComboBox)
                    control.Text = defaultText;

                // Keys are compared as long against each entry's Key, and the first equal entry
                // wins.
                if (key > -1)
                    for (int x = 0; x < list.TheList.Count; x++)
                    {
                        if  (list.TheList[x].Key == key)
                        {
                            rv = (control.SelectedIndex != x);
                            control.SelectedIndex = x;
                            break;
                        }
                    }
                control.Refresh();
            }
            return rv;
        }

        public static void SelectItem(ListEntityManager list, object controlIn,string item , int defaultIndex )
        {
            if (controlIn is ListControl)
            {
                ListControl control = (ListControl)controlIn;
                // The name is read from the control text before that text is cleared, so this
                // order matters.
                if (string.IsNullOrEmpty(item))
                    item   = control.Text ;
                //Select No entry , so when the  validation is done there is some to change !
                control.SelectedIndex = -1;
                // An exact type test, so a class derived from ComboBox keeps its text here, unlike
                // the is test in the key overload.
                if (control.GetType() == typeof( ComboBox))
                    control.Text = "";
                
                int selection  = -1 ;
                if ((selection = list.FindName( item )) > -1 )
                {
                    control.SelectedIndex = selection ;
                }
                else
                {
                    // If the name is not found, defaultIndex is selected on a non-empty list; an
                    // empty list leaves nothing selected.
                    if (list.Count > 0)
                    {
                        control.SelectedIndex  = defaultIndex;
                        if (control.GetType() == typeof(ComboBox) && defaultIndex == -1  )
                            control.Text = item;
                    }
                }
                    
            }
            return ;
        }
        
        public static void SelectAllItems(ListEntityManager list , object controlIn, string[] items)
		{
           if (controlIn is ListBox)
			{
                ListBox control = (ListBox)controlIn;

                foreach (string item in items)
                {
                    if (string.IsNullOrEmpty(item))
                        continue;
                    if (string.IsNullOrEmpty(item.Trim()))
                        continue;

                    // Calls back through the manager, whose shown overrides forward to the
                    // single-name overload below.
                    list.SelectAllItems(control, item.Trim());
                }
			}
		}

        /// <summary>
        /// Selects in the ListBox the index of the first entry whose ToString equals item, without
        /// clearing earlier selections.
        /// </summary>
        public static void SelectAllItems(ListEntityManager list, object controlIn, string item)
        {
            if (controlIn is ListBox)
            {
                ListBox  control = (ListBox)controlIn;
                if (string.IsNullOrEmpty(item))
                    return;
                for (int i = 0; i < list.TheList.Count; i++)
                {
                    if (list.TheList[i].ToString() == item)
                    {
                        control.SetSelected(i, true);
                        break;
                    }
                }

            }
        }

        /// <summary>
        /// Returns the bound SelectedValue when it is a ListEntityBase, otherwise the entry of list
        /// at the selected index; null when nothing is selected or for a control that is not a
        /// ListControl.
        /// </summary>
        public static ListEntityBase GetSelectedItem(ListEntityManager list, object controlIn)
        {
            ListEntityBase theRv = null;
            if (controlIn is ListControl)
            {
                ListControl control = (ListControl)controlIn;


                if (control.SelectedValue is ListEntityBase)
                    theRv = (ListEntityBase)control.SelectedValue;
                else if (control.SelectedIndex > -1)
                    theRv = list.TheList[control.SelectedIndex];
                
             }
            return theRv;			
        } 
        
        /// <summary>
        /// Each selected item is cast to ListEntityBase, so the ListBox must hold entries, as it
        /// does after binding to TheList.
        /// </summary>
        public static ArrayList GetAllSelectedItems(ListEntityManager list, object controlIn)
		{
            ArrayList theRv = new ArrayList();			
			if (controlIn is ListBox)
			{
				ListBox  control = (ListBox)controlIn;  
			    for ( int x = 0 ; x < control.SelectedItems.Count ;x++)
                    theRv.Add((ListEntityBase)control.SelectedItems[x]);
			 }
			return theRv;			        
		}

        public static int  GetSelectedKey(ListEntityManager list, object controlIn)
        {
            int theRv = -1;
            if (controlIn is ListControl)
            {
                ListControl control = (ListControl)controlIn;
                if (control.SelectedIndex != -1)
                {
                    // Exact type tests: a long is narrowed to int, an int is kept, and any other
                    // value type leaves -1.
                    if (control.SelectedValue.GetType() == typeof(long))
                        theRv = (int)((long)control.SelectedValue);
                    else if (control.SelectedValue.GetType() == typeof(int))
                        theRv = (int)control.SelectedValue;
                    // Bound lists take the whole entry as their value (ListEntityBase.KeyMember).
                    else if (control.SelectedValue is ListEntityBase)
                        theRv = (int)((ListEntityBase)control.SelectedValue).Key;
                }
            }
            return theRv;
        }
	}

 }
