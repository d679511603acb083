/*
 * Keeps an ordered list of ListEntityBase entries plus a separate current entry, _le. The manager
 * exposes _le's Key, ShortName and LongName as its own, and the LoadList overloads set Key to the
 * first loaded key, or -1 when nothing loads. Entries come in through Add or a LoadList overload,
 * are found by linear scans on key or short name, are renamed through UpdateName and are ordered
 * by SortNow. Count is a stored copy of the list size that Add, Remove, Clear and one LoadList
 * overload refresh. The control-facing methods do nothing here and return false, null or -1 unless
 * a subclass overrides them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ControlBase;
using File_MCD;
using Base;
using Base.Drawing;

namespace DrawTools
{
    /// <summary>
    /// Summary description for ListEntityManager.
    /// This manages the list objects for use on different list sources
    /// </summary>
    [ComVisible(false)]
    public class ListEntityManager
    {
        #region Variables

        /// <summary>
        /// Entry type reported through EntityType; the constructor starts it at ListEntityBase and
        /// subclasses replace it.
        /// </summary>
        protected Type _type;
        /// <summary>
        /// Stored list size; ReadRecordAt bounds its index by this value rather than by the list
        /// itself, so it has to stay in step with _List.
        /// </summary>
        protected int _Count;
        protected List<ListEntityBase> _List = new List<ListEntityBase>();
        /// <summary>
        /// Current entry, kept apart from the list: it carries the manager's selected key and
        /// names, and its DisplayMember decides which name UpdateName checks for clashes.
        /// </summary>
        protected ListEntityBase _le = new ListEntityBase();

        #endregion
        #region Constructor, Destructor
        
        /// <summary>
        /// When false, SortNow leaves the list in insertion order.
        /// </summary>
        public bool SortList = true;

        public ListEntityManager()
        {
            _type = typeof(ListEntityBase);
        }

        #endregion
        #region Properties

        /// <summary>
        /// Selected key, held in _le; the LoadList overloads set it to the first loaded key and
        /// leave -1 after an empty load.
        /// </summary>
        public long Key
        {
            get
            {
                return _le.Key;
            }
            set
            {
                _le.Key = value;
            }
        }

        public string ShortName
        {
            get
            {
                return _le.ShortName;
            }
            set
            {
                _le.ShortName = value;
            }
        }

        public string LongName
        {
            get
            {
                return _le.LongName;
            }
            set
            {
                _le.LongName = value;
            }
        }

        public Type EntityType
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
            }
        }

        public int Count
        {
            get
            {
                return _Count;
            }
            set
            {
                _Count = value;
            }
        }

        /// <summary>
        /// Replacing the current entry also changes which name UpdateName tests for uniqueness,
        /// since UpdateName asks this entry for its DisplayMember.
        /// </summary>
        public ListEntityBase Le
        {
            get
            {
                return _le;
            }
            set
            {
                _le = value;
            }
        }

        /// <summary>
        /// Returns the live list itself, so changes made through it skip the Count update that Add
        /// and Remove perform.
        /// </summary>
        public List<ListEntityBase> TheList
        {
            get
            {
                return _List;
            }
        }

        #endregion
        #region Methods

        /// <summary>
        /// Reports the current entry's short name, not anything taken from the list.
        /// </summary>
        public override string ToString()
        {
            return _le.ShortName;
        }

        public virtual void Add(ListEntityBase item)
        {
            _List.Add(item);
            Count = _List.Count;
        }

        /// <summary>
        /// An index outside 0..Count-1 appends instead of throwing: with three entries, pos 1
        /// inserts before the second, while pos 3 or -1 appends at the end.
        /// </summary>
        public virtual void Add(ListEntityBase item, int pos)
        {
            if (pos > -1 && pos < _List.Count)
                _List.Insert(pos, item);
            else
                _List.Add(item);
            Count = _List.Count;
        }

        /// <summary>
        /// Also resets the current entry's key to 0 and its short name to empty, leaving its long
        /// name as it was.
        /// </summary>
        public virtual void Clear()
        {
            _List.Clear();
            _Count = 0;
            _le.Key = 0;
            _le.ShortName = "";
        }

        /// <summary>
        /// Orders by each entry's sort text (see CompareName) rather than its key.
        /// </summary>
        public virtual void SortNow()
        {
            if (SortList) _List.Sort(CompareName);
        }

        /// <summary>
        /// A negative key removes nothing; otherwise only the first entry with that key is removed,
        /// and Count is refreshed either way.
        /// </summary>
        public virtual void Remove(long key)
        {
            if (key >= 0)
            {
                for (int i = 0; i < _List.Count; i++)
                {
                    if (_List[i].Key == key)
                    {
                        _List.RemoveAt(i);
                        break;
                    }
                }
            }

            Count = _List.Count;
        }

        /// <summary>
        /// Returns null rather than throwing for an index outside 0..Count-1.
        /// </summary>
        public virtual ListEntityBase ReadRecordAt(int index)
        {
            ListEntityBase le = null;
            if (index >= 0 && index < Count)
                le = _List[index];
            return le;
        }

        public ListEntityBase ReadRecord(long key)
        {
            return ReadRecordByKey(key);
        }

        /// <summary>
        /// Linear scan returning the first entry with the key, or null; ReadRecord is the same
        /// lookup under another name.
        /// </summary>
        public ListEntityBase ReadRecordByKey(long key)
        {
            ListEntityBase le;
            ListEntityBase found = null;

            for (int i = 0; i < _List.Count; i++)
            {
                le = _List[i];
                if (le.Key == key)
                {
                    found = le;
                    break;
                }
            }
            return found;
        }

        /// <summary>
        /// Exact, case-sensitive match on ShortName; returns the first matching index, or -1.
        /// </summary>
        public int FindName(string name)
        {
            int found = -1;

            for (int i = 0; i < _List.Count; i++)
            {
                if (_List[i].ShortName == name)
                {
                    found = i;
                    break;
                }
            }
            return found;
        }

        /// <summary>
        /// Like FindName, but returns the first match's key, with -1 for no match.
        /// </summary>
        public long FindNameKey(string name)
        {
            ListEntityBase le;
            long found = -1;

            for (int i = 0; i < _List.Count; i++)
            {
                le = _List[i];
                if (le.ShortName == name)
                {
                    found = le.Key;
                    break;
                }
            }
            return found;
        }

        /// <summary>
        /// Returns an empty string for an unknown key, the same result as for an entry whose short
        /// name is empty.
        /// </summary>
        public string GetShortName(long key)
        {
            ListEntityBase le;

            for (int i = 0; i < _List.Count; i++)
            {
                le = _List[i];
                if (le.Key == key) return le.ShortName;
            }
            return "";
        }

        /// <summary>
        /// Renames the entry with the given key to newText in both names, but only if no other
        /// entry already shows that text.
        /// </summary>
        public virtual bool UpdateName(long key, string newText)
        {
            ListEntityBase le;
            ListEntityBase found = null;
            bool unique = true;

            // One full pass without a break: a matching key is remembered (the last one wins if
            // keys repeat), and every other entry is compared on the name given by the current
            // entry's DisplayMember.
            for (int i = 0; i < _List.Count; i++)
            {
                le = _List[i];
                if (le.Key == key)
                {
                    found = le;
                }
                else
                {
                    // A DisplayMember other than ShortName or LongName triggers no comparison, so
                    // any text counts as unique.
                    if (_le.DisplayMember() == "ShortName")
                    {
                        if (le.ShortName == newText)
                        {
                            unique = false;
                        }
                    }
                    else if (_le.DisplayMember() == "LongName")
                    {
                        if (le.LongName == newText)
                        {
                            unique = false;
                        }
                    }
                }
            }

            // An unknown key makes the call fail even when the text is free.
            if (found == null)
                unique = false;

            if (unique)
            {
                // Both names get the new text, whichever one was checked.
                found.LongName = found.ShortName = newText;
            }

            return unique;
        }

        /// <summary>
        /// Builds a one-entry list with key 10 and short name MC_Constants.DefaultKey; only the
        /// long name depends on func, e.g. "DefaultColour" gives "15", and any func not listed gets
        /// DefaultKey again.
        /// </summary>
        public void LoadCommandList(string func)
        {
            string longName = MC_Constants.DefaultKey;
            if (func == "DefaultLayer")
                longName = "0";
            if (func == "DefaultColour")
                longName = "15";
            if (func == "DefaultTextFont")
                longName = "Standard";

            LoadList(new string[] { "10" }, new string[] { MC_Constants.DefaultKey }, new string[] { longName });
        }

        /// <summary>
        /// The three arrays are parallel; names and longnames need at least keys.Length items.
        /// </summary>
        public void LoadList(string[] keys, string[] names, string[] longnames)
        {
            _List.Clear();
            Key = -1;
            ListEntityBase le;

            for (int i = 0; i < keys.Length; i++)
            {
                // int.Parse throws on text that is not a whole number, leaving the entries loaded
                // so far in the list.
                int key = int.Parse(keys[i]);
                le = new ListEntityBase(key, names[i], longnames[i]);
                Add(le);
                // Only the first entry sets the selected key; with no keys it stays -1.
                if (Key == -1)
                    Key = key;
            }
        }

        public void LoadList(string[] names)
        {
            LoadList(names, true);
        }

        /// <summary>
        /// Keys are handed out from 10 upward, and only kept names use one: for {"A", "", "B"} with
        /// allowBlanks false, A gets 10 and B gets 11, while with true the blank takes 11 and B
        /// gets 12. A null array leaves an empty list with Key -1.
        /// </summary>
        public void LoadList(string[] names, bool allowBlanks)
        {
            _List.Clear();
            Count = _List.Count;
            Key = -1;
            int nextKey = 10;
            ListEntityBase le;

            if (names != null)
            {
                for (int i = 0; i < names.Length; i++)
                {
                    if (allowBlanks || !string.IsNullOrEmpty(names[i]))
                    {
                        int key = nextKey++;
                        le = new ListEntityBase(key, names[i]);
                        Add(le);
                        if (Key == -1)
                            Key = key;
                    }
                }
            }
        }

        /// <summary>
        /// keys and names are parallel lists; each key has to be a boxed int or long, since
        /// unboxing any other type to long throws InvalidCastException.
        /// </summary>
        public void LoadList(ArrayList keys, ArrayList names)
        {
            _List.Clear();
            Key = -1;
            ListEntityBase le;

            for (int i = 0; i < keys.Count; i++)
            {
                long key;
                if (keys[i].GetType() == typeof(int))
                    key = (int)keys[i];
                else
                    key = (long)keys[i];

                le = new ListEntityBase(key, (string)names[i]);
                Add(le);
                if (Key == -1)
                    Key = key;
            }
        }

        /// <summary>
        /// The base versions of this and the control methods below do nothing and report no
        /// selection (false, null or -1); a subclass has to override them to work with a control.
        /// </summary>
        public virtual void LoadListControl(object control)
        {
        }

        public virtual bool SelectItem(object control, long key)
        {
            return SelectItem(control, key, "");
        }

        public virtual bool SelectItem(object control, long key, string defaultText)
        {
            return false;
        }

        public virtual void SelectItem(object control, string item, int defaultIndex)
        {
        }

        public virtual void SelectAllItems(object listBoxControl, string[] items)
        {
        }

        public virtual void SelectAllItems(object listBoxControl, string item)
        {
        }

        public virtual ListEntityBase GetSelectedItem(object control)
        {
            return null;
        }

        public virtual ArrayList GetAllSelectedItems(object listBoxControl)
        {
            return null;
        }

        public virtual int GetSelectedKey(object control)
        {
            return -1;
        }

        /// <summary>
        /// Builds a ListColour for the data value and asks it for that value's colour.
        /// </summary>
        protected Color LayerColour(int data)
        {
            ListColour lc = new ListColour(data);
            return lc.GetColour(data);
        }

        #endregion
        #region Sorting

        /// <summary>
        /// Compares through Utility.StringCompare the text entries showed before they showed their
        /// short name: an entry of a kind that names its own display member (layer, symbol, title
        /// block) by that text, any other by its long name, so views and paper sizes keep the order
        /// of their codes ("1001", "1002", ...).
        /// </summary>
        protected static int CompareName(ListEntityBase listx, ListEntityBase listy)
        {
            return Utility.StringCompare(SortName(listx), SortName(listy));
        }

        private static string SortName(ListEntityBase le)
        {
            // GetMethod finds the most derived public DisplayMember, so its DeclaringType is
            // ListEntityBase only when no class between ListEntityBase and the entry's type
            // declares its own.
            return le.GetType().GetMethod("DisplayMember").DeclaringType == typeof(ListEntityBase) ? le.LongName : le.ToString();
        }
        #endregion
    }
}
