/*
 * Keeps in-memory lists of keyed name entries, each with a Key, a ShortName and a LongName, and
 * fills them from several sources: string arrays, the drawing's layers, profile names,
 * point-selection layers, title-block support files and a codes file. The base ListEntityManager
 * holds the list and a separate current entry `_le`, whose Key serves as the selected key, and
 * keeps Count in step with the list in Add, Remove and Clear. Each derived manager's LoadList
 * clears the list, sets Key to -1, adds entries through base.Add and usually sets Key to the first
 * or active entry. The control-binding methods in the base do nothing, returning false, null or
 * -1. ListCodeSelectionManager stores a two-level hierarchy in the keys themselves: layer entries
 * have keys below 1000 and code entries have keys of layer*1000 plus a counter, and its lookup,
 * display and save methods split the list on that boundary.
 */
using Base;
using Base.Display;
using CommonSettings;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using ControlBase;
using File_MCD;
using ResourcesBase;
using Base.Drawing;

namespace DrawTools
{
	#region List Manager
	/// <summary>
	/// Base list manager: a list of ListEntityBase entries plus one current entry whose Key,
	/// ShortName and LongName are exposed as properties of the manager itself.
	/// </summary>
	public class ListEntityManager
    {
		/// <summary>
		/// Entry type the list holds; derived managers set it in their constructors to the entity
		/// class they add.
		/// </summary>
		protected Type _type;
		/// <summary>
		/// Cached entry count, refreshed after each Add and Remove and zeroed by Clear;
		/// ReadRecordAt bounds its index by this value rather than by the list.
		/// </summary>
		protected int _Count;
		/// <summary>
		/// Created up front so every lookup loop can run on an empty list before any LoadList call.
		/// </summary>
		protected List<ListEntityBase> _List = new List<ListEntityBase>(); // empty list to avoid running into null
		/// <summary>
		/// Current entry; Key, ShortName and LongName read and write this object, not any entry
		/// inside the list.
		/// </summary>
		protected ListEntityBase _le = new ListEntityBase();

		/// <summary>
		/// When false, SortNow leaves the list in insertion order.
		/// </summary>
		public bool SortList = true;

		public ListEntityManager()
		{
			// Alway override this IF you need to save an extended list entry type.
			_type = typeof(ListEntityBase);
		}

		#region Property
		/// <summary>
		/// This sets or reads the current key from the list.
		/// </summary>
		public long Key
		{
			// The loaders set this to -1 first and then to the key of the first or chosen entry,
			// so -1 after a load means nothing was selected.
			get { return _le.Key; }
			set { _le.Key = value; }
		}
		public string ShortName
		{
			get { return _le.ShortName; }
			set { _le.ShortName = value; }
		}
		public string LongName
		{
			get { return _le.LongName; }
			set { _le.LongName = value; }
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
		/// Returns the list object itself, so changes made through it are seen by every method
		/// here, but Count is not refreshed by them.
		/// </summary>
		public List<ListEntityBase> TheList
		{
			get { return _List; }
		}
		#endregion
		/// <summary>
		/// This prints the code's short name.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// Uses the current entry, so the text is whatever ShortName was last set, not a list
			// item.
			return _le.ShortName;
		}

		/// <summary>
		/// Adds an item to list end.
		/// </summary>
		/// <param name="item"></param>
		public virtual void Add(ListEntityBase item)
		{
			// Count is reassigned from the list after every insertion so the two stay equal.
			_List.Add(item);
			Count = _List.Count;
		}
		/// <summary>
		/// Adds an item at an index.
		/// </summary>
		/// <param name="item"></param>
		/// <param name="pos"></param>
		public virtual void Add(ListEntityBase item, int pos)
		{
			// An out-of-range position appends instead of failing; for example, pos -1 or pos
			// equal to the list size both put the item at the end.
			if (pos > -1 && pos < _List.Count)
			{
				_List.Insert(pos, item);
			}
			else
			{
				_List.Add(item);
			}
			Count = _List.Count;
		}
		/// <summary>
		/// This resets the code _list to an empty state.  
		/// </summary>
		public virtual void Clear()
		{
			// Resets the current entry to key 0 and an empty short name; the LongName of the
			// current entry is left as it was.
			_List.Clear();
			_Count = 0;
			_le.Key = 0;
			_le.ShortName = "";
		}
		public virtual void SortNow()
		{
			if (SortList)
			{
				// Orders entries by their ToString text through Utility.StringCompare, as
				// CompareName shows.
				_List.Sort(CompareName);
			}
		}
		public virtual void Remove(long key)
		{
			// Negative keys skip the search, and only the first entry with a matching key is
			// removed; Count is refreshed either way.
			if (key >= 0)
			{
				for (int a = 0; a < _List.Count; a++)
				{
					if (_List[a].Key == key)
					{
						_List.RemoveAt(a);
						break;
					}
				}
			}
			Count = _List.Count;
		}
		public virtual ListEntityBase ReadRecordAt(int index)
		{
			ListEntityBase output = null;

			// Returns null for any index outside 0 to Count-1 instead of throwing.
			if (index >= 0 && index < Count)
			{
				output = _List[index];
			}

			return output;
		}
		public ListEntityBase ReadRecord(long key)
		{
			return ReadRecordByKey(key);
		}
		/// <summary>
		/// Linear scan that returns the first entry with this key, or null when none matches.
		/// </summary>
		public ListEntityBase ReadRecordByKey(long key)
		{
			ListEntityBase entity;
			ListEntityBase entityOut;

			entityOut = null;
			for (int a = 0; a < _List.Count; a++)
			{
				entity = (ListEntityBase)_List[a];
				if (entity.Key == key)
				{
					entityOut = entity;
					break;
				}
			}
			return entityOut;
		}
		/// <summary>
		/// Index of the first entry whose ShortName equals the name with ordinal, case-sensitive
		/// string equality; -1 when absent.
		/// </summary>
		public int FindName(string name)
        {
			int ret = -1;

			for (int a = 0; a < _List.Count; a++)
			{
				if (_List[a].ShortName == name)
				{
					ret = a; 
					break;
				}
			}
			return ret;
		}
		/// <summary>
		/// Same scan as FindName, but returns the entry's Key, or -1 when no ShortName matches.
		/// </summary>
		public long FindNameKey(string name)
		{
			ListEntityBase entity;
			long key = -1;

			for (int a = 0; a < _List.Count; a++)
			{
				entity = (ListEntityBase)_List[a];
				if (entity.ShortName == name)
				{
					key = entity.Key; 
					break;
				}
			}
			return key;
		}
		/// <summary>
		/// Returns an empty string, not null, when no entry has the key.
		/// </summary>
		public string GetShortName(long key)
		{
			ListEntityBase entity;
			
			for (int a = 0; a < _List.Count; a++)
			{
				entity = (ListEntityBase)_List[a];
				if (entity.Key == key)
				{
					return entity.ShortName;
				}
			}
			return "";
		}
		/// <summary>
		/// Renames the entry with this key only if no other entry already shows the same text, and
		/// returns whether the rename happened.
		/// </summary>
		public virtual bool UpdateName(long key, string newText)
		{
			bool ok = true;

			ListEntityBase entity;
			ListEntityBase cEntity = null;
			for (int a = 0; a < _List.Count; a++)
			{
				entity = _List[a];
				if (entity.Key == key)
					cEntity = entity;
				else
				{
					// Which field counts as a clash follows the current entry's DisplayMember; if
					// it reports neither ShortName nor LongName, no clash test is made.
					if(_le.DisplayMember() == "ShortName")
                    {
						if (entity.ShortName == newText)
							ok = false; //there is already a name with this text
					}
					else if(_le.DisplayMember() == "LongName")
                    {
						if (entity.LongName == newText)
							ok = false; //there is already a name with this text
					}
				}
			}

			// A key that matches no entry also gives false, which keeps the assignment below from
			// running on null.
			if (cEntity == null)
				ok = false;

			if (ok)
			{
				// Both names get the new text, so the entry reads the same whichever field a
				// control displays.
				cEntity.LongName = cEntity.ShortName = newText; //Really just the short name is used.
			}
			return ok;
		}
		#region Load List
		/// <summary>
		/// Builds a one-entry list with key 10 and ShortName MC_Constants.DefaultKey; only the
		/// LongName depends on the function name.
		/// </summary>
		public void LoadCommandList(string func)
		{
			// For example, "DefaultColour" gives the LongName "15", and any name not tested below
			// keeps MC_Constants.DefaultKey.
			string akey = MC_Constants.DefaultKey;

			if (func == "DefaultLayer")
				akey = "0";
			if (func == "DefaultColour")
				akey = "15";
			if (func == "DefaultTextFont")
				akey = "Standard";

			LoadList(new string [] { "10" }
			, new string[] { MC_Constants.DefaultKey }
			,new string[] { akey });
        }

		/// <summary>
		/// Parallel arrays: names and longnames must be at least as long as keys, since each is
		/// indexed by the same i.
		/// </summary>
		public void LoadList(string[] keys, string [] names, string[] longnames)
		{
			_List.Clear();
			Key = -1;

			ListEntityBase entity = null;
			for (int i = 0; i < keys.Length; i++)
			{
				// int.Parse throws a FormatException for non-numeric key text, which stops the
				// load part way with the earlier entries already added.
				int akey = int.Parse(keys[i]);

				entity = new ListEntityBase(akey, names[i], longnames[i]);
				Add(entity);

				// Selects the first loaded key, so the first row is current after loading.
				if (Key == -1)
					Key = akey;
			}
		}
		public void LoadList(string[] names)
		{
			LoadList(names, true);
		}
		/// <summary>
		/// Builds entries from names alone, giving them generated keys in order.
		/// </summary>
		public void LoadList(string[] names, bool allowBlanks)
		{
			_List.Clear();
			Key = -1;
			// Keys start at 10 and rise only for entries actually added; for example, {"A", "",
			// "B"} with allowBlanks false gives A=10 and B=11.
			int akey = 10;

			ListEntityBase entity = null;

			// A null array leaves an empty list with Key -1.
			if (names != null)
			{
				for (int i = 0; i < names.Length; i++)
				{
					if (allowBlanks || !String.IsNullOrEmpty(names[i]))
					{
						int iakey = akey++;

						entity = new ListEntityBase(iakey, names[i]);
						Add(entity);

						if (Key == -1)
							Key = iakey;
					}
				}
			}
		}
		/// <summary>
		/// Keys arrive boxed, so each is unboxed by its exact type.
		/// </summary>
		public void LoadList(ArrayList keys, ArrayList names)
		{
			_List.Clear();
			Key = -1;

			ListEntityBase entity = null;

			for (int i = 0; i < keys.Count; i++)
			{

				long lakey = 0;
				// Only int and long boxes are handled; any other boxed type makes the long unbox
				// throw an InvalidCastException.
				if (keys[i].GetType() == typeof(int))
					lakey = (int)keys[i];
				else
					lakey = (long)keys[i];

				entity = new ListEntityBase(lakey, (string)names[i]);
				Add(entity);

				if (Key == -1)
					Key = lakey;
			}
		}
		#endregion

		#region Controls
		/// <summary>
		/// The control methods below are empty hooks here: they do nothing and return false, null
		/// or -1.
		/// </summary>
		public virtual void LoadListControl(object control)
		{
		}
		public virtual bool SelectItem(Object control, long key)
		{
			return SelectItem(control, key, "");
		}

		public virtual bool SelectItem(Object control, long key, string defaultText)
		{
			return false;
		}
		public virtual void SelectItem(Object control, string item, int defaultIndex)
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
		#endregion

		// Utility
		protected Color LayerColour(int data)
		{
			// Maps a stored colour number to a drawing Color through ListColour.
			ListColour lc = new ListColour(data);
			return lc.GetColour(data);
		}
		/// <summary>
		/// Comparison used by SortNow; it compares the entries' ToString text.
		/// </summary>
		protected static int CompareName(ListEntityBase listx, ListEntityBase listy)
		{
			return Utility.StringCompare(listx.ToString(), listy.ToString());
		}
	}
	#endregion 

	#region Layers
	/// <summary>
	///	A class to manage the layer list.
	/// </summary>
	public class ListLayerEntityManager : ListEntityManager
	{
		/// <summary>
		/// Drawing area that supplies the layers, the symbol manager and the linestyle names.
		/// </summary>
		DrawAreaControl _Dac;

		public ListLayerEntityManager(DrawAreaControl dac)
			: base()
		{
			_Dac = dac;
			EntityType = typeof(ListLayer);
		}

		#region List
		/// <summary>
		/// Loads the layer list from the drawing's own layers, since no entity list is given.
		/// </summary>
		public virtual void LoadList(string func)
		{
			LoadList(func, null);
		}

		/// <summary>
		/// Fills the list either from given ListCodeEntity items or from the drawing's layers; the
		/// function name picks extra rows, images and filters.
		/// </summary>
		public void LoadList(string func, ArrayList entities)
		{
			#region Load the list of layers...
			_List.Clear();
			Key = -1;
			ListLayer entity;

			// Two linestyle image sets; a layer's image is taken from the first set when it has
			// the name, otherwise from the second.
			Dictionary<string, Base.Images.BitmapObject> imagesP = null;
			Dictionary<string, Base.Images.BitmapObject> imagesG = null;
			MC_Constants.SymbolType atype = MC_Constants.SymbolType.Linestyle;

			// A null or empty function name is treated as "None", so the string compares below
			// never see null.
			if(String.IsNullOrEmpty(func))
				func = "None";

			if (func == "ShowLinestyles")
			{
				// The pen manager lives only while the 28x14 images are built, with pen 101 set to
				// navy for both sets; the sets differ only in the final flag passed to GetImages.
				using (PenManager pmng = Platform.GetPenManager())
				{
					pmng.Set(101, Base.Drawing.Color.Navy);

					imagesP = _Dac.SymMng.GetImages(new Size(28, 14), atype,
						_Dac.SymMng.GetExtension(atype),
						pmng, 101, true);
					imagesG = _Dac.SymMng.GetImages(new Size(28, 14), atype,
						_Dac.SymMng.GetExtension(atype),
						pmng, 101, false);
				}
			}

			entity = null;
			// Adds the "visible" and "all" range rows ahead of the real layers.
			if (func == "Extras.Range")
			{
                entity = new ListLayer(MC_Constants.LayerVisibleKey, PDN_Resources.GetString("Names.Layer.Range.Visible.Text"));
                base.Add(entity);

                entity = new ListLayer(MC_Constants.LayerAllKey, PDN_Resources.GetString("Names.Layer.Range.All.Text"));
				base.Add(entity);
			}

			// Entities given by the caller replace the scan of the drawing's layers, and Key is
			// not set from them.
			if (entities != null)
			{
				foreach(ListCodeEntity ce in entities)
				{
					entity = new ListLayer(ce.Key, ce.ShortName);
					entity.LinetypeName = ce.LinestyleName;
					entity.ValidLinetype = ce.ValidLinestyleName;
					entity.Colour = ce.colourKey;
					entity.Breakline = ce.breakline;
					entity.LayerColor = LayerColour(entity.Colour);
					entity.OffsetForImage = true;
					entity.DefaultEntry = ce.DefaultEntry;

					if (func == "ShowLinestyles" && !string.IsNullOrEmpty(entity.LinetypeName))
					{
						if (imagesP != null && imagesP.ContainsKey(entity.LinetypeName))
						{
							entity.SetImage(imagesP[entity.LinetypeName]);
						}
						else if (imagesG != null && imagesG.ContainsKey(entity.LinetypeName))
						{
							entity.SetImage(imagesG[entity.LinetypeName]);
						}
					}
					base.Add(entity);
				}
			}
			else
			{
				// Scans drawing layers, skipping deleted and internal layers.
				for (int x = 0; x < _Dac.TheLayers.Count; x++)
				{
					string linestyle = "";

					Layer tLayer = _Dac.TheLayers[x]; 
					if (!tLayer.Deleted && !tLayer.LayerInternal)
					{
						// The layer's linetype number is passed to GetLinestyleName minus one.
						linestyle = _Dac.MCDMng.GetLinestyleName(tLayer.MCLinetype - 1);
						// In this mode only annotation layers are listed, and Key is not set from
						// any of them.
						if (func == "Annotation.Layers")
						{
							if (tLayer.LayerAnnotation)
							{
								base.Add(tLayer.GetListLayerData(linestyle, false));
							}
						}
						else
						{
							entity = tLayer.GetListLayerData(linestyle, func=="ShowLinestyles");
							// For "DXF" the LongName is replaced by a valid-name form of the
							// ShortName.
							if (func == "DXF")
							{
								//Never show the layer names as a hidden string - these are really column names in the mdb file.
								entity.LongName = CStools.GetValidName(entity.ShortName);
							}

							if (func == "ShowLinestyles" && !string.IsNullOrEmpty(entity.LinetypeName))
							{
								if (imagesP != null && imagesP.ContainsKey(entity.LinetypeName))
								{
									entity.SetImage(imagesP[entity.LinetypeName]);
								}
								else if (imagesG != null && imagesG.ContainsKey(entity.LinetypeName))
								{
									entity.SetImage(imagesG[entity.LinetypeName]);
								}
							}
							base.Add(entity);

							// The first active layer becomes the selected key; if none is active,
							// Key stays -1 or keeps a value set earlier.
							if (Key == -1 && tLayer.Active)
							{
								Key = tLayer.ID;
							}
						}
					}
				}
			}
			#endregion
		}

		/// <summary>
		/// Returns the key of an existing layer with this name, or one more than the largest key in
		/// the list.
		/// </summary>
		public long GetNewLayerKey(string newLayerName)
		{
			ListEntityBase ple;
			long key = -1;

			for (int i = 0; i < _List.Count; i++)
			{
				ple = (ListEntityBase)_List[i];
				if (ple.ShortName == newLayerName)
				{
					return ple.Key;
				}
				// Tracks the largest key seen so far; for example, keys 3 and 7 with no name match
				// give 8, and an empty list gives 0.
				if (key < ple.Key)
				{
					key = ple.Key;
				}
			}
			return key + 1;
		}
		#endregion
	}
	#endregion

	/// <summary>
	/// Lists the special name tokens and the names from the current option profile.
	/// </summary>
	public class ListSpecialNamesManager : ListEntityManager
	{
		DrawAreaControl _Dac;

		public ListSpecialNamesManager(DrawAreaControl dac) : base()
        {
			_Dac = dac;
			EntityType = typeof(ListEntityBase);
		}

		public void LoadList(string func, string lastName)
		{
			#region Load the list of names...

			ListEntityBase entity;
			_List.Clear();
			Key = -1;

			if (String.IsNullOrEmpty(func))
				func = "None";
			
			// Without a current profile, the list is left empty and Key stays -1.
			OptionProfile fsp = _Dac.ProfileMng.GetCurrentProfile(false);
			if(fsp != null)
            {
				// The two fixed tokens are listed first, with keys 9990 and 9980.
				entity = new ListEntityBase(9990, "<TAB>");
				Add(entity);
				if (Key == -1)
				{
					if(lastName == "<TAB>")
						Key = 9990;
				}
				entity = new ListEntityBase(9980, "<PERCENT>");
				Add(entity);
				if (Key == -1)
				{
					if (lastName == "<PERCENT>")
						Key = 9980;
				}

				// Names and keys come back as parallel arrays; keys must be at least as long as
				// names.
				string[] names = fsp.GetAllNamesData();
				int[] keys = fsp.GetAllNameKeysData();
				for (int i = 0; i < names.Length; i++)
				{
					entity = new ListEntityBase(keys[i], names[i]);
					Add(entity);
					if (Key == -1)
					{
						// The first entry whose name equals lastName becomes selected; with no
						// match, Key stays -1.
						if(names[i] == lastName)
							Key = keys[i];
					}
				}
			}
			#endregion
		}
	}

	#region ListPointSelectionEntityManager
	/// <summary>
	/// Builds the list of point sources: fixed selection rows, internal point layers and system
	/// range layers.
	/// </summary>
	public class ListPointSelectionEntityManager : ListEntityManager
	{
		DrawAreaControl _Dac;

		public ListPointSelectionEntityManager(DrawAreaControl dac)
			: base()
		{
			_Dac = dac;
			EntityType = typeof(ListPointSelection);
		}

		/// <summary>
		/// The function name decides which groups are added, in this order: fixed rows, internal
		/// layers, then system range layers.
		/// </summary>
		public void LoadList(string func)
		{
			#region Load the list of points...
			_List.Clear();
			Key = -1;

			if(String.IsNullOrEmpty(func))
				func = "None";

			// "Extras.Section" adds only the current-selection row; the standard and string modes
			// add visible, all and current selection.
			if (func == "Extras.Section")
			{
				ListPointSelection lr0 = new ListPointSelection(MC_Constants.LayerCurrentSelectionKey, _Dac);
				base.Add(lr0);
			}
			if (func == "Extras.Standard" || func == "Extras.Strings")
			{
				// Always add a visible layer
				ListPointSelection lr1 = new ListPointSelection(MC_Constants.LayerVisibleKey, _Dac);
				base.Add(lr1);

				// Always add a "All Layers"
				ListPointSelection lr2 = new ListPointSelection(MC_Constants.LayerAllKey, _Dac);
				base.Add(lr2);

				// Always add a current selection
				ListPointSelection lr3 = new ListPointSelection(MC_Constants.LayerCurrentSelectionKey, _Dac);
				base.Add(lr3);
			}

			// Now add all the internal points point layers...
			if (func == "Extras.Strings"
				|| func == "Only.Strings" || func == "Only.Strings.Unique" || func == "Extras.Surface" || func == "Extras.Section")
			{
				// Internal layers are listed for the string, surface and section modes, and only
				// when they report IsValidInternalLayer.
				for (int j = 0; j < _Dac.TheLayers.Count; j++)
				{
					Layer tLayer = _Dac.TheLayers[j];
					if (!tLayer.Deleted && tLayer.LayerInternal && tLayer.IsValidInternalLayer())
					{
						ListPointSelection lr = new ListPointSelection(tLayer, _Dac, 1, true, (func == "Only.Strings.Unique"));
						// "Only.Strings.Unique" adds every layer, even one whose name is already
						// in the list; the other modes skip a name that already exists.
						if (func == "Only.Strings.Unique")
						{
							base.Add(lr);
						}
						else if (FindName(lr.ShortName) < 0)
						{
							base.Add(lr);
						}
					}
				}
			}

			// Always add system internal layers
			if (func != "Only.Strings" && func != "Only.Strings.Unique")
			{
				// System range layers are added in every mode except the two "Only.Strings" modes.
				for (int j = 0; j < _Dac.TheSystemLayers.Count; j++)
				{
					Layer tLayer = _Dac.TheSystemLayers[j];
					if (!tLayer.Deleted && MC_Convert.IsLayerRangeName(tLayer.LayerNameInternal, true))
					{
						// Searches for a free numbered name, starting at 1.
						int ip = 1;
						int iprev;
						do
						{
							// Each pass raises ip once for every list entry with the current
							// candidate name. The loop stops when a pass finds no match or ip
							// passes 100; for example, if the name for 1 exists but the name for 2
							// does not, ip ends at 2.
							iprev = ip;
							string aname = Utility.GetPointSelectionName(MC_Convert.ShortLayerRangeName(tLayer.LayerName), ip);

							for (int i = 0; i < TheList.Count; i++)
							{
								if (TheList[i].ShortName == aname)
								{
									ip++;
								}
							}
						} while (iprev != ip && ip <= 100);

						// The entry is built with the index found, so its name differs from those
						// already listed unless the 100 limit was reached.
						ListPointSelection lr = new ListPointSelection(tLayer, _Dac, ip, true, false);
						base.Add(lr);
					}
				}
			}
			#endregion
		}

		/// <summary>
		/// Hides the base ReadRecord to return the derived type; an entry of another type with this
		/// key makes the cast throw.
		/// </summary>
		public new ListPointSelection ReadRecord(long key)
		{
			ListEntityBase entity = ReadRecordByKey(key);
			if (entity != null)
			{
				return (ListPointSelection)entity;
			}
			return null;
		}
	}
	#endregion

	#region Title Block:  appmange_titleblock, menumanager,  List / object manager / Display

	/// <summary>
	/// Lists title block choices: optional whole-area and extents rows, then each title file found.
	/// </summary>
	public class ListTitleBlockSelectionManager : ListEntityManager
	{
		DrawAreaControl _Dac;
        private DrawTools.App.AppManager App;

		public ListTitleBlockSelectionManager(DrawAreaControl dac, DrawTools.App.AppManager appin)
			: base()
		{
			_Dac = dac;
			App = appin;
			EntityType = typeof(ListTitleBlock);
		}

		/// <summary>
		/// Key is left at -1 by this loader; keys are assigned in the order the rows are added,
		/// starting at 0.
		/// </summary>
		public void LoadList(string func)
		{
			_List.Clear();
			Key = -1;

			if (String.IsNullOrEmpty(func))
				func = "None";

			ListTitleBlock lr;
			int cnt = 0;

			// Adds two fixed rows with keys 0 and 1, marked WholeArea and DXF_Extents.
			if (func == "Whole.Area")
			{
				// It is hopefully always a standard to have a whole area option in ttl files.  However not all ttl files will support it.
				lr = new ListTitleBlock(_Dac, App, cnt++, PDN_Resources.GetString("mc.Name.Whole.Area.Text"), true);
				lr.WholeArea = true;
				base.Add(lr);

				lr = new ListTitleBlock(_Dac, App, cnt++, PDN_Resources.GetString("mc.Name.DXF.Extents.Text"), false);
				lr.DXF_Extents = true;
				base.Add(lr);
			}
			// Each "ttl" support file found for the document becomes a row showing its file name
			// and holding the full path.
			string [] titles = Utility.FindAllSupportFiles(_Dac, "ttl", _Dac.DocMng.FileName);
			if(titles != null)
			{
				foreach (string title in titles)
				{
					lr =new ListTitleBlock(_Dac, App, cnt, System.IO.Path.GetFileName(title), title);
					base.Add(lr);
					cnt++;
				}
			}
		}

		public new ListTitleBlock ReadRecord(long key)
		{
			ListEntityBase entity = ReadRecordByKey(key);
			if (entity != null)
			{
				return (ListTitleBlock)entity;
			}
			return null;
		}

	}
	#endregion

	#region Code Selection
	/// <summary>
	/// Holds layers and their codes read from the codes file; layer keys are below 1000 and code
	/// keys are layer*1000 plus a counter.
	/// </summary>
	public class ListCodeSelectionManager : ListEntityManager
	{
		DrawAreaControl _Dac;

		/// <summary>
		/// Running layer number used to build keys; it carries across LoadList calls, so a later
		/// load numbers its layers from the previous count.
		/// </summary>
		int layerCount = 0;
	
		public ListCodeSelectionManager(DrawAreaControl dac)
			: base()
		{
			_Dac = dac;
			EntityType = typeof(ListCodeEntity);
		}
		/// <summary>
		/// Builds a manager already loaded in the default mode, without images or the "All" extras.
		/// </summary>
		public static ListCodeSelectionManager CreateListCodeSelectionManager(DrawAreaControl dac)
		{
			ListCodeSelectionManager cAppData = new ListCodeSelectionManager(dac);
			cAppData.LoadList(null, false);
			return cAppData;
		}

		/// <summary>
		/// Writes the layer and code hierarchy back to the codes file and returns the path used, or
		/// an error text if no path is set.
		/// </summary>
		public string SaveFile()
		{
			string fname = _Dac.NameMng.GetNameString("valronia.cod");

			// Uses the codes file already found for the document, otherwise a file of the same
			// name in the support folder.
			string w = Utility.FindSupportFile(_Dac, fname, _Dac.DocMng.FileOrMergeFileName, true);
			if(String.IsNullOrEmpty(w))
			{
				w = string.Format ("{0}{1}{2}", _Dac.GetApp().PgmSet.GetGeneralSettings.SupportPath, System.IO.Path.DirectorySeparatorChar, fname);
			}
			if (!string.IsNullOrEmpty(w))
			{
				ArrayList layerNames = GetDisplayData("Layers", 0);

				FileManagerBase mng = new FileManagerBase(_Dac.GetApp().PgmSet, _Dac.DocMng);

				mng.CurrentOpenType = FileManagerBase.OpenType.Write;
				// If opening for write fails, the data-files folder is tried next, and the user is
				// told whether the save failed or went there.
				bool ok = mng.OpenDocument(w, "cod");
				if (!ok)
				{
					w = string.Format ("{0}{1}{2}", _Dac.GetApp().PgmSet.GetGeneralSettings.DataFiles, System.IO.Path.DirectorySeparatorChar, fname);
					ok = mng.OpenDocument(w, "cod");
					if (!ok)
					{
						MessageBox.Show(PDN_Resources.GetStringNeverEmpty("mc.Layer.Codes.Save.Error"));
					}
					else
					{
						MessageBox.Show(PDN_Resources.GetStringNeverEmpty("mc.Layer.Codes.Save.To.Data"));
					}
				}

				if (ok)
				{
					if (layerNames.Count > 0)
					{
						// Sorting puts equal names next to each other, so comparing with the
						// previous name is enough to write each layer only once.
						layerNames.Sort();

						#region With a codes file open for appending create/update the needed codes.
						string ln = "";
						foreach (string tfind in layerNames)
						{
							ListCodeEntity lce = null;
							//Process the layer only once, so ignore multiples of layers sequentially in the codes list.
							if (tfind != ln)
							{
								ln = tfind;
								ArrayList al = GetLayerCodes(tfind, ref lce);
								// Layers marked DefaultEntry, and those with key 0 or below, are
								// not written; a layer line is followed by one line per code in
								// its key range.
								if (lce != null && !lce.DefaultEntry)
								{
									if (lce.Key > 0)
									{
										mng.fprintf(lce.GetLayerLine()+"\n");
										foreach (ListCodeEntity le in al)
										{
											mng.fprintf(le.GetCodeLine()+"\n");
										}
									}
								}
							}
						}
						#endregion
					}
					// The closing newline is written and the file closed only when it opened; the
					// manager is disposed in both cases.
					mng.fprintf("\n");
					mng.Close();
				}
				mng.Dispose();
			}
			else
			{
				w = PDN_Resources.GetString("mc.Bad.Support.Path.Text");
			}
			return w;
		}

		/// <summary>
		/// Reads the codes file into layer and code entries; "All" adds an all-codes row,
		/// descriptive long names, symbol images and rows for symbols that are missing from the
		/// file.
		/// </summary>
		public void LoadList(string func, bool loadImages)
		{
			#region Load the list of codes...
			_List.Clear();
			Key = -1;

			if(String.IsNullOrEmpty(func))
				func = "None";

			ListCodeEntity lce = null;

			// With no codes file found, the file step is skipped; in "All" mode the missing-symbol
			// step still runs.
			string fname = Utility.FindSupportFile(_Dac, _Dac.NameMng.GetNameString("valronia.cod"), _Dac.DocMng.FileOrMergeFileName, true);

			// The "All" row has key 0, which sits in the layer key range below 1000.
			if(func == "All")
			{
				// wants ALL option so add it first
				lce = new ListCodeEntity(0, PDN_Resources.GetString("mc.Name.All.Codes.Text"), fname, 0, "", false, false);
				lce.layername = "N/A";
				base.Add(lce);
			}

			string layername = "";
			string linetype = "";
			string s = "";
			// Per-layer code counter; it is reset to 1 at each layer and raised before use, so a
			// layer's first code gets 2, for example key 2002 under layer 2.
			int icnt = 1;
			int colourentity = 0;
			// Codes already added, keyed by code text, so a code repeated later in the file is
			// skipped.
			SortedList sl = new SortedList();
			ListSymbolSelectionManager smng = null;
			ListSymbolSelectionManager lmng = null;

			// Symbol and linestyle lists are loaded only in "All" mode; they are used to mark
			// codes and layers whose symbol or linestyle exists.
			if(func == "All")
			{
				// Load a symbol lists
				smng = new ListSymbolSelectionManager(_Dac);
				lmng = new ListSymbolSelectionManager(_Dac);

				// Always load both symbols and linestyles...
				smng.LoadList(MC_Constants.SymbolType.Symbol, "", 0, loadImages, false, false, false, true);
				lmng.LoadList(MC_Constants.SymbolType.Linestyle, "", 0);
			}

			if (!string.IsNullOrEmpty(fname))
			{

				try
				{
					using (StreamReader tr = new StreamReader(fname))
					{
						string line;

						bool first = true;
						string layertext = "N/A";

						// Lines of 4 characters or fewer are ignored; a line starting with a space
						// is a code under the current layer, and any other line starts a new
						// layer.
						while ((line = tr.ReadLine()) != null)
						{
							if (!String.IsNullOrEmpty(line)&&line.Length > 4)
							{
								if (line.Substring(0, 1) == " ")
								{
									s = "";
									first = true;
									System.Text.StringBuilder text = new System.Text.StringBuilder();
									// The first token is the code and the rest are joined with ",
									// " and a trailing comma; for example, " TREE Y 2" gives code
									// TREE and text "Y, 2,".
									string[] bits = Utility.StringSpaceStrip(line.Trim()).Split(new char[] { ' ', '\t' });
									if (bits != null && bits.Length > 0)
									{
										int i = 0;
										foreach (string bi in bits)
										{
											string btrim = bi.Trim();

											if (!String.IsNullOrEmpty(bi))
											{
												if (i == 0 && btrim.Length > 0)
												{
													s = btrim;
													i++;
												}
												else
												{
													if(i > 1)
														text.Append(", ");
													text.Append(bi);
													i++;
												}
											}
										}
										text.Append(",");
									}

									#region process each code
									if (!string.IsNullOrEmpty(s))
									{
										// The contour flag is set when "Y, " appears in the
										// upper-cased text, so a Y must be followed by another
										// token: "Y, 2," matches but "Y," alone does not.
										string ctext = text.ToString().ToUpper();
										string atext = "";
										bool con = false;
										bool brk = false;

										if (func == "All")
										{
											if (smng.HasSymbol(s.ToUpper()))
											{
												if(ctext.Contains("Y, "))
												{
													atext = ctext + " Contourable, Symbol found";
													con = true;
												}
												else
												{
													atext = ctext + " Symbol found";
												}
											}
											else if (ctext.Contains("Y, "))
											{
												atext = ctext + " Contourable";
												con = true;
											}
											else
												atext = ctext.TrimEnd(new char[] { ',' });
										}
										else
										{
											if (ctext.Contains("Y, "))
												con = true;
										}

										// Only the first use of a code text is kept; later lines
										// with the same code under any layer add nothing.
										if (!sl.ContainsKey(s))
										{
											icnt++;
											//Key range = lay*1000 + code
											lce = new ListCodeEntity(layerCount*1000+icnt, s, atext, colourentity, "", con, brk);
											lce.layername = layertext;

											if (smng != null)
												lce.SetImage(smng.GetSymbolIcon(s.ToUpper(), true));
											sl.Add(s, true);
											base.Add(lce);
										}
									}
									#endregion process each code
								}
								else
								{
									#region process each layer
									// A header directly after another header, with no code line
									// between, adds a code under the previous layer named after
									// that layer; the first header of the file does not.
									if (!first)
									{
										icnt++;
										lce = new ListCodeEntity(layerCount*1000+icnt, layername, layername, colourentity, "", true, false);
										lce.layername = layername;
										base.Add(lce);
									}

									// start new layer
									layertext = "";
									layername = "";
									linetype = "";
									System.Text.StringBuilder text = new System.Text.StringBuilder();
									// Header tokens are name, colour number, linetype and any
									// flags; for example, "ROAD 3 DASH Y" gives colour 3, linetype
									// DASH and text "3, DASH, Y,".
									string[] bits = Utility.StringSpaceStrip(line.Trim()).Split(new char[] { ' ', '\t' });
									if (bits != null && bits.Length > 0)
									{
										int i = 0;
										foreach (string bi in bits)
										{
											string btrim = bi.Trim();

											if (!string.IsNullOrEmpty(bi))
											{
												if (i == 0 && btrim.Length > 0)
												{
													layertext = layername = btrim;
													i++;
												}
												else
												{
													if(i > 1)
														text.Append(", ");

													text.Append(bi);
													if (i == 1)
													{
														colourentity = 0;
														try
														{
															// A colour token that is not a whole number leaves
															// the colour at 0.
															colourentity = int.Parse(bi);
														}
														catch
														{
														}
													}
													else if (i == 2)
													{
														linetype = bi;
													}
													i++;
												}
											}
										}
										text.Append(",");
									}
									if (!String.IsNullOrEmpty(layername))
									{
										string ctext = text.ToString().ToUpper();
										string atext = "";
										bool con = false;
										bool brk = false;

										if (func == "All")
										{
											if (lmng != null)
											{
												if (lmng.HasSymbol(linetype))
												{
													// Breakline is set when ", Y," appears, so the Y
													// token must have tokens both before and after it in
													// the joined text.
													if (ctext.Contains(", Y,"))
													{
														atext = ctext + " Breakline, Linestyle Found";
														brk = true;
													}
													else
													{
														atext = ctext + " Linestyle Found";
													}
												}
												else if (ctext.Contains(", Y,"))
												{
													atext = ctext + " Breakline";
													brk = true;
												}
												else
													atext = ctext.TrimEnd(new char[] { ',' });
											}
										} 
										else
										{
											if (ctext.Contains(", Y,"))
												brk = true;
										}

										first = false;
										// The new layer's key is the raised layer count; its codes
										// then use that count times 1000.
										layerCount++;
										lce = new ListCodeEntity(layerCount, layername, atext, colourentity, linetype, con, brk);

										base.Add(lce);
										icnt = 1;
									}
									#endregion process each layer
								}
							}
						}
					}
				}
				catch
				{
					// Any read failure ends the file step with a message naming the last layer
					// header and the file; entries added before it stay in the list.
					_Dac.GetApp().Show("Last layer: "+layername+string.Format(".  Error Opening/Reading: {0}", fname));
				}
			}

			// Continues numbering after the last layer read, for layers added for missing symbols.
			int xxx = layerCount;
			//Now add any symbols that were missing from the codes list
			if (func == "All"  && smng != null)
			{
				foreach (ListSymbol ls in smng.TheList)
				{
					// A symbol is missing when neither its raw name nor its valid-name form was
					// added as a code.
					if (!sl.ContainsKey(ls.ShortName) && !sl.ContainsKey(CStools.GetValidName(ls.ShortName, true)))
					{
						ArrayList al = GetLayerCodes(ls.ShortName, ref lce);
						// With no layer of the symbol's name, a new default layer is added with
						// the next key and its code takes counter 1 in the key below.
						if(lce == null)
                        {
							xxx++;
							layerCount = xxx;
							lce = new ListCodeEntity(layerCount, ls.ShortName, "", 1, "", false, false);
							lce.DefaultEntry = true;
							base.Add(lce);
							icnt = 1;
						}
						else
                        {
							layerCount = (int)lce.Key;
							// With an existing layer, the new code goes after its codes; for
							// example, a layer with codes 2, 3 and 4 gives icnt 5.
							icnt = al.Count + 2;
                        }
						string expected = CStools.GetValidName(ls.ShortName, true);
						lce = new ListCodeEntity(layerCount*1000+icnt, expected, "", 1, "", false, false);
						lce.layername = expected;
						lce.SetImage(smng.GetSymbolIcon(expected, true));
						lce.DefaultEntry = true;
						base.Add(lce);
						// The code is recorded under its valid-name form. The check above looks for
						// both the symbol's raw ShortName and its valid-name form.
						sl.Add(expected, true);

					}
				}
			}
			#endregion
		}

		/// <summary>
		/// Returns the name of the layer that owns the code, or "BASE" when the code or its layer
		/// is not found.
		/// </summary>
		public string GetCodeLayername(string code)
		{
			string retlayer = "BASE";

			string linetype = "";
			bool contour = false;
			bool breakline = false;
			int colourkey = 1;

			GetCodeAttributes(code, ref retlayer, ref linetype, ref contour, ref breakline, ref colourkey);
			return retlayer;
		}

		/// <summary>
		/// Returns the owning layer's key and fills the ref values from the code and its layer, or
		/// returns -1 and leaves the layer fields unchanged.
		/// </summary>
		public int GetCodeAttributes(string code, ref string layer, ref string linetype, ref bool con, ref bool brk, ref int colour)
		{
			int ret = -1;

			long key = -1;
			long lay = -1;

			// Only code entries (key above 999) are searched; the first one with this name
			// supplies the key and the contour flag.
			foreach (ListCodeEntity cEntity in TheList)
			{
				//Key range = lay*1000 + code
				if(cEntity.Key > 999 && cEntity.ShortName == code)
				{
					key = cEntity.Key;
					con = cEntity.contour;
					break;
				}
			}
			if(key > -1)
			{
				// Integer division recovers the layer key; for example, 3005 / 1000 gives layer 3.
				lay = key/1000;

				ListCodeEntity n = ReadRecord(lay);
				if(n != null)
				{
					layer = n.ShortName;
					linetype = n.LinestyleName;
					brk = n.breakline;
					ret = (int)lay;
					colour = n.colourKey;
					// A linetype of "0" is returned as an empty string.
					if (linetype == "0")
						linetype = "";
				}
			}
			return ret;
		}

		/// <summary>
		/// "Layers" returns entries with keys below 1000; "Codes" returns every code when key is 0,
		/// otherwise codes in key*1000 to key*1000+999; any other function name gives an empty
		/// list.
		/// </summary>
		public ArrayList GetListEntities(string func, int key)
		{
			ArrayList layerNames = new ArrayList();

			// For layer 3 the range is 3000 to 3999.
			int down = key * 1000;
			int top = down + 999;

			foreach (ListEntityBase lb in TheList)
			{
				if (func == "Layers")
				{
					if (lb.Key < 1000)
					{
						layerNames.Add(lb);
					}
				}
				else if (func == "Codes")
				{
					if(key == 0)
					{
						//Key range = lay*1000 + code
						if(lb.Key > 999) 
						{
							layerNames.Add(lb);
						}
					}
					else
					{
						if (lb.Key >= down && lb.Key <= top)
						{
							layerNames.Add(lb);
						}
					}
				}
			}
			return layerNames;
		}

		/// <summary>
		/// Finds the layer entry by ShortName, passes it back through the ref argument, and returns
		/// its codes.
		/// </summary>
		public ArrayList GetLayerCodes(string layername, ref ListCodeEntity layer)
		{
			layer = null;
			long key = -1;

			foreach (ListCodeEntity lb in TheList)
			{
				if (lb.Key < 1000)
				{
					if (layername == lb.ShortName)
					{
						layer = lb;
						key = lb.Key;
						break;
					}
				}
			}
		
			// When no layer matches, key -1 gives the range -1000 to -1, which matches none of the
			// keys this class loads, so the list is empty.
			return GetListEntities("Codes", (int)key);
		}
		/// <summary>
		/// Returns short names only, split by the same 1000 boundary; the key argument is not used
		/// to filter.
		/// </summary>
		public ArrayList GetDisplayData(string func, long key)
		{
			ArrayList layerNames = new ArrayList();

			foreach (ListEntityBase lb in TheList)
			{
				if (func == "Layers")
				{
					if (lb.Key < 1000)
					{
						layerNames.Add(lb.ShortName);
					}
				}
				else if (func == "Codes")
				{
					if ((lb.Key > 999))
					{
						layerNames.Add(lb.ShortName);
					}
				}
			}
			return layerNames;
		}
		/// <summary>
		/// Same selection as GetListEntities, returned as text rows of ShortName, a tab and
		/// LongName, each ended by CRLF.
		/// </summary>
		public string GetGridDisplayData(string func, int key)
		{
			System.Text.StringBuilder layers = new System.Text.StringBuilder();

			int down = key * 1000;
			int top = down + 999;

			foreach (ListEntityBase lb in TheList)
			{
				if (func == "Layers")
				{
					if (lb.Key < 1000)
					{
						layers.Append(lb.ShortName + "\t" + lb.LongName + "\r\n");
					}
				}
				else if (func == "Codes")
				{
					if (key == 0)
					{
						if (lb.Key > 999)
						{
							layers.Append(lb.ShortName + "\t" + lb.LongName + "\r\n");
						}
					}
					else
					{
						if (lb.Key >= down && lb.Key <= top)
						{
							layers.Append(lb.ShortName + "\t" + lb.LongName + "\r\n");
						}
					}
				}
			}
			return layers.ToString();
		}

		/// <summary>
		/// Same selection as GetListEntities, returning the keys as boxed longs.
		/// </summary>
		public ArrayList GetKeyData(string func, int key)
		{
			ArrayList keys = new ArrayList();

			int down = key * 1000;
			int top = down + 999;
			foreach (ListEntityBase lb in TheList)
			{
				if (func == "Layers")
				{
					if (lb.Key < 1000)
					{
						keys.Add(lb.Key);
					}
				}
				else if (func == "Codes")
				{
					if (key == 0)
					{
						//Key range = lay*1000 + code
						if (lb.Key > 999)
						{
							keys.Add(lb.Key);
						}
					}
					else
					{
						if (lb.Key >= down && lb.Key <= top)
						{
							keys.Add(lb.Key);
						}
					}
				}
			}
			return keys;
		}
		/// <summary>
		/// Clears the caller's list and then fills it with the short name of every code entry.
		/// </summary>
		public void GetCodeList(ref ArrayList codeList)
		{
			codeList.Clear();
			foreach (ListEntityBase lb in TheList)
			{
				if (lb.Key > 999)
				{
					codeList.Add(lb.ShortName);
				}
			}
		}

		/// <summary>
		/// Hides the base ReadRecord to return ListCodeEntity; an entry of another type with this
		/// key makes the cast throw.
		/// </summary>
		public new ListCodeEntity ReadRecord(long key)
		{
			ListEntityBase entity = ReadRecordByKey(key);
			if (entity != null)
			{
				return (ListCodeEntity)entity;
			}
			return null;
		}
	}
	#endregion
}
