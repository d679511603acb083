using System;
using System.Collections;
using System.Collections.Generic;

using Base;
using Base.Drawing;
using Base.Images;

using CommonSettings;

using JaltaRa;

using ControlBase;

using ResourcesBase;

using File_MCD;

namespace DrawTools
{
    /// <summary>
    /// ListSymbolSelectionManager is used to fill a ListView or ColumnList with a list of all tool command
    /// </summary>
    public class ListSymbolSelectionManager : ListEntityManager
    {
        /// <summary>
        /// Only the constructor assigns this, so every load path assumes a non-null control was
        /// passed in.
        /// </summary>
        DrawAreaControl Dac;
        public string PathUsed = "";
		public string ExtensionUsed = "";
		/// <summary>
        /// Constructor requiring a link to DrawAreaControl
        /// </summary>
        /// <param name="dac">Pointer to DrawAreaControl</param>	
        public ListSymbolSelectionManager(DrawAreaControl dac)
        {
            Dac = dac;
            EntityType = typeof(ListSymbol);
        }

        /// <summary>
        /// Load the list with so user can select the function to enter
        /// </summary>
        /// <param name="func">Command name to filter the list</param>
        public void LoadList(File_MCD.MC_Constants.SymbolType func, SortedList<string, int> ImageIndexes, bool fromJob)
        {
            // Keys here are sequential from zero in the sorted order of ImageIndexes, not taken
            // from the image index values.
            int Key = 0;
            foreach (string name in ImageIndexes.Keys)
            {
                int imageInd = ImageIndexes[name];               

                // An empty menu string marks the entry as a separator, so the display name is
                // replaced with a visible divider text.
                ListSymbol newItem = new ListSymbol(Key, name, Dac.GetApp().PgmSet.StringMng.GetMenuString(name));
                if (string.IsNullOrEmpty(newItem.LongName))
                    newItem.LongName = "- - - Separator - - -";
                newItem.ImageKey = imageInd;
                newItem.InJob = fromJob;
                base.Add(newItem);
                Key++;
            }
        }
        /// <summary>
        /// Load the list with so user can select the function to enter
        /// </summary>
        /// <param name="func">Command name to filter the list</param>
        public void LoadList(File_MCD.MC_Constants.SymbolType func, SortedList<string, int> ImageIndexes, ArrayList data, bool fromJob)
        {
            // Unlike the other overloads, this one does not clear the list first, so repeated
            // calls append entries with keys restarting at zero.
            int Key = 0;
            if (data != null && data.Count > 0)
            {
                foreach (string s in data)
                {
                    string newkey = s;
                    // A name with at least two dots keeps only what follows the first dot; with
                    // fewer than two dots the whole string is used as the key.
                    int firstPoint = s.IndexOf('.');
                    // When the first dot is missing, the search starts at index zero and also
                    // returns -1, which the check below rejects.
                    int secondPoint = s.IndexOf('.', firstPoint + 1);
                    if (firstPoint != secondPoint && firstPoint != -1 && secondPoint != -1)
                        newkey = s.Substring(firstPoint + 1);

                    // Names with no image index are skipped and do not use up a key, so keys stay
                    // contiguous.
                    if (ImageIndexes.ContainsKey(newkey))
                    {
                        int imageInd = ImageIndexes[newkey];
                        ListSymbol newItem = new ListSymbol(Key, newkey, Dac.GetApp().PgmSet.StringMng.GetMenuString(newkey));
                        if (string.IsNullOrEmpty(newItem.LongName))
                            newItem.LongName = "- - - Separator - - -";
                        newItem.ImageKey = imageInd;
                        newItem.InJob = fromJob;
                        base.Add(newItem);
                        Key++;
                    }
                }
            }
        }
        /// <summary>
        /// Load the list of existing plotting symblols
        /// </summary>
        /// <param name="func"></param>
        public void LoadList(File_MCD.MC_Constants.SymbolType func, string path, int batchNo)
        {
            LoadList(func, path, batchNo, false, false, false, false, false);
        }
        public void LoadList(File_MCD.MC_Constants.SymbolType func, string path, int batchNo, bool loadImages, bool fromJob)
        {
            LoadList(func, path, batchNo, loadImages, fromJob, false, false, false);
        }
        public void LoadList(File_MCD.MC_Constants.SymbolType func, string path, int batchNo, bool loadImages, bool fromJob, bool append)
        {
            LoadList(func, path, batchNo, loadImages, fromJob, append, false, false);
        }
        /// <summary>
        /// All the shorter overloads route here, leaving addDefault and square false and append
        /// false unless given.
        /// </summary>
        public void LoadList(File_MCD.MC_Constants.SymbolType func, string path, int batchNo, bool loadImages, bool fromJob, bool append, bool addDefault, bool square)
        {
            if (!append)
                TheList.Clear();
            // Resets the inherited key counter. The items added below carry explicit keys of their
            // own.
            Key = -1;

            Dictionary<string, BitmapObject> images = null;
            Dictionary<string, BitmapObject> Lgimages = null;

            ExtensionUsed = Dac.SymMng.GetExtension(func);

            // Symbol definitions are loaded from disk only for the library case; job symbols come
            // from the current job instead.
            if (!fromJob)
            {
                PathUsed = Dac.SymMng.Load(ExtensionUsed, path);
            }

            if (loadImages)
            {
                // The pen manager is disposed at the end of the block, so both image sets must be
                // rendered inside it.
                using ( PenManager mcpen = Platform.GetPenManager())
                {
                    mcpen.Set(101, new Pen(Base.Drawing.Color.Navy));
                    mcpen.Set(102, new Pen(Base.Drawing.Color.SteelBlue));
                   
                    // The square flag gives 14x14 small previews instead of the default 28x14
                    // strip; large previews are always 60x45.
                    if (square)
                    {
                        images = Dac.SymMng.GetImages(new Base.Drawing.Size(14, 14), func, ExtensionUsed, mcpen, 101, fromJob);
                    }
                    else
                    {
                        images = Dac.SymMng.GetImages(new Base.Drawing.Size(28, 14), func, ExtensionUsed, mcpen, 101, fromJob);
                    }
                    
                    Lgimages = Dac.SymMng.GetImages(new Base.Drawing.Size(60, 45), func, ExtensionUsed, mcpen, 102, fromJob);
                }
            }

			string PreNAME = "." + ExtensionUsed.ToUpper();

			ListSymbol newItem = null;

            int firstKey = 0;
            // Each batch owns a block of 1000 keys, for example batch 3 starts at 3000, so
            // appended batches do not collide while each holds fewer than 1000 symbols.
            int nextKey = batchNo * 1000;
            Dictionary<string,string> symbolList = Dac.SymMng.GetSymbols(func, ExtensionUsed, fromJob, path);

            // For job lists, slot zero is reserved for the optional default entry, so real symbols
            // start at offset one.
            if (fromJob)
            {
                if (addDefault)
                {
                    if (func == File_MCD.MC_Constants.SymbolType.LINE)
                    {
                        newItem = new ListSymbol(0, Dac.GetApp().PgmSet.GetToolSettings.DefaultLinestyleName, Dac.GetApp().PgmSet.GetToolSettings.DefaultLinestyleName);
                        newItem.InJob = fromJob;
                        base.Add(newItem);
                    }
                    else if (func == File_MCD.MC_Constants.SymbolType.POINT)
                    {
                        newItem = new ListSymbol(0, Dac.GetApp().PgmSet.GetToolSettings.DefaultPointCode, Dac.GetApp().PgmSet.GetToolSettings.DefaultPointCode);
                        newItem.InJob = fromJob;
                        base.Add(newItem);
                    }
                    else
                    { }
                }
                firstKey += 1;
            }

            foreach (string key in symbolList.Keys)
            {
                int newkey = nextKey + firstKey;
                // Job lines and points take their key from the job's symbol index plus one, which
                // keeps slot zero for the default entry; job symbols keep the batch numbering.
                if (fromJob && func != File_MCD.MC_Constants.SymbolType.SYMBOL)
                {
                    newkey = Dac.MCDMng.GetSymbolIndex(func, key) + 1;
                }
                newItem = new ListSymbol(newkey, key, symbolList[key]);
                if (loadImages)
                {
                    // A symbol whose preview failed or was not produced keeps no image rather than
                    // failing the load.
                    if (images != null && images.ContainsKey(key))
                        newItem.SetImage("s", images[key]);
                    if (Lgimages != null && Lgimages.ContainsKey(key))
                        newItem.SetImage("l", Lgimages[key]);
                }
                newItem.InJob = fromJob;
                base.Add(newItem);
                firstKey++;
            }
        }
        public BitmapObject GetSymbolIcon(string name, bool small)
        {
            // Returns the first match, so with duplicate short names the earlier entry's icon
            // wins.
            foreach (ListSymbol item in TheList)
            {
                if (item.ShortName == name)
                {
                    if (small)
                    {
                        return item.GetImage("s");
                    }
                    else
                    {
                        return item.GetImage("l");
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// The lookup is case-insensitive only because the input is upper-cased; stored short names
        /// are compared as they are.
        /// </summary>
        public bool HasSymbol(string name)
        {
            string shortName = "";
            if (!string.IsNullOrEmpty(name))
                shortName = name.Trim().ToUpper();
            else
                return false;
            // "0" is treated as no symbol and never counts as a match.
            if(shortName == "0")
                return false;
            foreach (ListEntityBase item in TheList)
            {
                if (((ListSymbol)item).ShortName == shortName)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// ListColourSelectionManager is used to fill a ColumnList with a list of all laser colors
    /// </summary>
    public class ListColourSelectionManager : ListEntityManager
    {
        DrawAreaControl _Dac;
        /// <summary>
        /// Default constructor
        /// </summary>
        public ListColourSelectionManager()
        {
            EntityType = typeof(ListColour);
        }

        /// <summary>
        /// Constructor requiring a link to DrawAreaControl
        /// </summary>
        /// <param name="dac">Pointer to DrawAreaControl</param>	
        public ListColourSelectionManager(DrawAreaControl dac)
        {
            _Dac = dac;
            EntityType = typeof(ListColour);
        }

        /// <summary>
        /// Load the list with so user can select the function to enter
        /// </summary>
        /// <param name="func">a string value holding the function</param>
        public void LoadList(string func)
        {
            // Only clears the list; nothing is added here.
            TheList.Clear();
        }

        /// <summary>
        /// Read a record from the list using the htey value
        /// </summary>
        /// <param name="key">The unqiue key value of the item</param>
        public ListColour ReadRecord(long key)
        {
            return (ListColour)ReadRecordByKey(key);
        }
    }

    /// <summary>
    /// ListLineWidthSelectionManager is used to fill a ColumnList with a list of all laser colors
    /// </summary>
    public class ListLineWidthSelectionManager : ListEntityManager
    {
        DrawAreaControl _Dac;

        /// <summary>
        /// Constructor requiring a link to DrawAreaControl
        /// </summary>
        /// <param name="dac">Pointer to DrawAreaControl</param>	
        public ListLineWidthSelectionManager(DrawAreaControl dac)
        {
            _Dac = dac;
            EntityType = typeof(ListLineWidth);
        }

        /// <summary>
        /// Load the list with so user can select the function to enter
        /// </summary>
        /// <param name="func">Command name to filter the list</param>
        public void LoadList(string func)
        {
            TheList.Clear();
            Key = -1;

            // Fixed at five width entries with keys 0 to 4; each ListLineWidth derives its value
            // from the index and the metric setting.
            int MAXLines = 5;
            ListLineWidth newItem = null;

            for (int i = 0; i < MAXLines; i++)
            {
                newItem = new ListLineWidth(i, _Dac.GetApp().PgmSet.DistanceMetric);
                base.Add(newItem);
            }
        }

        /// <summary>
        /// Read a record from the list using the htey value
        /// </summary>
        /// <param name="key">The unqiue key value of the item</param>
        public ListLineWidth ReadRecord(long key)
        {
            return (ListLineWidth)ReadRecordByKey(key);
        }
    }

    /// <summary>
    /// ListPlotOutputSelectionManager is used to fill a ListView or ColumnList with a list of all tool command
    /// </summary>
 	public class ListPlotOutputSelectionManager : ListEntityManager
    {
        DrawAreaControl _Dac;
        /// <summary>
        /// Constructor requiring a link to DrawAreaControl
        /// </summary>
        /// <param name="dac">Pointer to DrawAreaControl</param>	
        public ListPlotOutputSelectionManager(DrawAreaControl dac)
        {
            _Dac = dac;
            EntityType = typeof(ListTitleBlock);
        }

        /// <summary>
        /// Load the list with so user can select the function to enter
        /// </summary>
        /// <param name="func">Command name to filter the list</param>
        public void LoadList(string func)
        {
            TheList.Clear();
            Key = -1;
            if (string.IsNullOrEmpty(func))
                func = "None";

            ListEntityBase newItem = null;

            // Keys 0 to 3 identify the output target, so callers rely on this order: printer,
            // preview, DXF R12, PDF.
            newItem = new ListEntityBase(0, PDN_Resources.GetString("mc.Name.To.Printer.Text"));
            base.Add(newItem);
            newItem = new ListEntityBase(1, PDN_Resources.GetString("mc.Name.To.Printer.Preview.Text"));
            base.Add(newItem);
            newItem = new ListEntityBase(2, PDN_Resources.GetString("mc.Name.To.DXFR12.Text"));
            base.Add(newItem);
            newItem = new ListEntityBase(3, PDN_Resources.GetString("mc.Name.To.PDF.Text"));
            base.Add(newItem);
        }
    }

    /// <summary>
    /// ListStringTypesSelectionManager is used to fill a ListView or ColumnList with a list of all tool command
    /// </summary>
    public class ListStringTypesSelectionManager : ListEntityManager
    {
        DrawAreaControl _Dac;
        /// <summary>
        /// Constructor requiring a link to DrawAreaControl
        /// </summary>
        /// <param name="dac">Pointer to DrawAreaControl</param>	
        public ListStringTypesSelectionManager(DrawAreaControl dac)
        {
            _Dac = dac;
            EntityType = typeof(ListEntityBase);
        }
        /// <summary>
        /// Load the list with so user can select the function to enter
        /// </summary>
        /// <param name="func">Command name to filter the list</param>
        public void LoadList(string func)
        {
            TheList.Clear();
            Key = -1;
            if (string.IsNullOrEmpty(func))
                func = "None";

            int key = 0;
            ListEntityBase newItem = null;
		    // Types set in the current profile take precedence; the built-in names below are used
		    // only when the profile gives none.
		    OptionProfile SuP = _Dac.ProfileMng.GetCurrentProfile(false);
		    if (SuP != null)
		    {
			    string data = SuP.GetNamedData("String.Types");
			    if (!string.IsNullOrEmpty(data))
			    {
				    string[] SplitData = data.StringToCleanStringArray();
				    for (int i=0; i<SplitData.Length; i++)
				    {
					    // Blank items in the profile data are skipped and do not use up a key.
					    if (!string.IsNullOrEmpty(SplitData[i]))
					    {
                        newItem = new ListEntityBase(key++, SplitData[i]);
                        base.Add(newItem);
                    }
				    }
			    }
		    }

		    // key still being zero means nothing came from the profile, which also covers a
		    // missing profile.
		    if (key==0)
		    {
			    newItem= new ListEntityBase(key++, PDN_Resources.GetString("mc.Name.String.Text"));
			    base.Add(newItem);
			    newItem= new ListEntityBase(key++, PDN_Resources.GetString("mc.Name.Alignment.Text"));
			    base.Add(newItem);
			    newItem= new ListEntityBase(key++, PDN_Resources.GetString("mc.Name.Drainage.Text"));
			    base.Add(newItem);
			    newItem= new ListEntityBase(key++, PDN_Resources.GetString("mc.Name.Lot.Text"));
			    base.Add(newItem);
			    newItem= new ListEntityBase(key++, PDN_Resources.GetString("mc.Name.Parcel.Text"));
			    base.Add(newItem);
			    newItem= new ListEntityBase(key++, PDN_Resources.GetString("mc.Name.Polygon.Text"));
			    base.Add(newItem);
			    newItem= new ListEntityBase(key++, PDN_Resources.GetString("mc.Name.Platform.Text"));
			    base.Add(newItem);
			    newItem= new ListEntityBase(key++, PDN_Resources.GetString("mc.Name.Boundary.Text"));
			    base.Add(newItem);
		    }
        }
    }

    /// <summary>
    /// ListSurfaceTypesSelectionManager is used to fill a ListView or ColumnList with a list of all tool command
    /// </summary>
    public class ListSurfaceTypesSelectionManager : ListEntityManager
    {
        DrawAreaControl _Dac;
        /// <summary>
        /// Constructor requiring a link to DrawAreaControl
        /// </summary>
        /// <param name="dac">Pointer to DrawAreaControl</param>	
        public ListSurfaceTypesSelectionManager(DrawAreaControl dac)
        {
            _Dac = dac;
            EntityType = typeof(ListEntityBase);
        }
        /// <summary>
        /// Load the list with so user can select the function to enter
        /// </summary>
        public void LoadList()
        {
            LoadList(null);
        }
        /// <summary>
        /// Load the list with so user can select the function to enter
        /// </summary>
        /// <param name="func">Command name to filter the list</param>
        public void LoadList(string func)
        {
            TheList.Clear();
            Key = -1;
            if (string.IsNullOrEmpty(func))
                func = "None";

            int key = 0;
            ListEntityBase newItem = null;
            // Names are shortened so that a name with the "_MTRI_" suffix still fits within the
            // layer name limit.
            int MaxLayerName = MC_Constants.LayerNameLength - "_MTRI_".Length;
            OptionProfile SuP = _Dac.ProfileMng.GetCurrentProfile(false);
            if (SuP != null)
            {
                string data = SuP.GetNamedData("Surfaces");
                if (!string.IsNullOrEmpty(data))
                {
                    string[] SplitData = data.StringToCleanStringArray();
                    for (int i = 0; i < SplitData.Length; i++)
                    {
                        if (!string.IsNullOrEmpty(SplitData[i]))
                        {
                            string layer = SplitData[i];
                            // A name exactly at the limit also goes through Substring, which
                            // leaves it unchanged.
                            if(layer.Length < MaxLayerName)
                                newItem = new ListEntityBase(key++, layer);
                            else
                                newItem = new ListEntityBase(key++, layer.Substring(0, MaxLayerName));
                            base.Add(newItem);
                        }
                    }
                }
            }
	        // Job surfaces are added after the profile ones, and a name already in the list is not
	        // added twice.
	        foreach (MCSurface surface in _Dac.MCDMng.GetJobSurfaces())
	        {
                if(FindNameKey(surface.Name) == -1)
                { 
		            newItem = new ListEntityBase(key++, surface.Name);
		            base.Add(newItem);
                }
	        }

            // Natural and Design are defaults only when neither the profile nor the job gave any
            // surface.
            if (key == 0)
            {
                newItem = new ListEntityBase(key++, PDN_Resources.GetString("mc.Name.Natural.Text"));
                base.Add(newItem);
                newItem = new ListEntityBase(key++, PDN_Resources.GetString("mc.Name.Design.Text"));
                base.Add(newItem);
            }
        }
    }

    /// <summary>
    /// ListFontSelectionManager is used to fill a ListView or ColumnList with a list of all font styles
    /// </summary>
    public class ListFontSelectionManager : ListEntityManager
    {
        DrawAreaControl _Dac;
        /// <summary>
        /// Constructor requiring a link to DrawAreaControl
        /// </summary>
        /// <param name="dac">Pointer to DrawAreaControl</param>	
        public ListFontSelectionManager(DrawAreaControl dac)
        {
            _Dac = dac;
            EntityType = typeof(ListFont);
        }
        /// <summary>
        /// Load the list with available fonts
        /// </summary>
        /// <param name="func">String description of source</param>
        public void LoadList(string func)
        {
            TheList.Clear();
            Key = -1;
            if (string.IsNullOrEmpty(func))
                func = "None";

            int key = 0;
            ListEntityBase newItem = null;

            // Keys follow the order the font manager returns, starting at zero.
            List<string> fonts = _Dac.GetApp().GetFontManager().GetFamilyNames();
            foreach (string item in fonts)
            {
                newItem = new ListEntityBase(key++, item);
                base.Add(newItem);
            }
        }
    }

    /// <summary>
    /// ListAnchorSelectionManager is used to fill a ColumnList with a list of all laser colors
    /// </summary>
    public class ListAnchorSelectionManager : ListEntityManager
    {
        DrawAreaControl _Dac;
        /// <summary>
        /// Constructor requiring a link to DrawAreaControl
        /// </summary>
        /// <param name="dac">Pointer to DrawAreaControl</param>	
        public ListAnchorSelectionManager(DrawAreaControl dac)
        {
            _Dac = dac;
            EntityType = typeof(ListEntityBase);
        }

        /// <summary>
        /// Load the list with so user can select the function to enter
        /// </summary>
        /// <param name="func">a string value holding the function</param>
        public void LoadList(string func)
        {
            TheList.Clear();
            Key = -1;
            int key = 0;
            ListEntityBase newItem = null;

            // Some keys are used twice on purpose, because both items after a non-incremented key
            // share it. Alternative spellings of one anchor position then map to the same value,
            // giving keys 0 to 8 in bottom, centre and top rows from left to right.
            newItem = new ListEntityBase(key++, PDN_Resources.GetString("Anchor.BL.Text"));
            base.Add(newItem);
            newItem = new ListEntityBase(key, PDN_Resources.GetString("Anchor.BC.Text"));
            base.Add(newItem);
            newItem = new ListEntityBase(key++, PDN_Resources.GetString("Anchor.BC2.Text"));
            base.Add(newItem);
            newItem = new ListEntityBase(key++, PDN_Resources.GetString("Anchor.BR.Text"));
            base.Add(newItem);

            newItem = new ListEntityBase(key, PDN_Resources.GetString("Anchor.CL.Text"));
            base.Add(newItem);
            newItem = new ListEntityBase(key++, PDN_Resources.GetString("Anchor.CL2.Text"));
            base.Add(newItem);
            newItem = new ListEntityBase(key, PDN_Resources.GetString("Anchor.CC.Text"));
            base.Add(newItem);
            newItem = new ListEntityBase(key++, PDN_Resources.GetString("Anchor.CC2.Text"));
            base.Add(newItem);
            newItem = new ListEntityBase(key, PDN_Resources.GetString("Anchor.CR.Text"));
            base.Add(newItem);
            newItem = new ListEntityBase(key++, PDN_Resources.GetString("Anchor.CR2.Text"));
            base.Add(newItem);

            newItem = new ListEntityBase(key++, PDN_Resources.GetString("Anchor.TL.Text"));
            base.Add(newItem);
            newItem = new ListEntityBase(key, PDN_Resources.GetString("Anchor.TC.Text"));
            base.Add(newItem);
            newItem = new ListEntityBase(key++, PDN_Resources.GetString("Anchor.TC2.Text"));
            base.Add(newItem);
            newItem = new ListEntityBase(key++, PDN_Resources.GetString("Anchor.TR.Text"));
            base.Add(newItem);

        }
    }

    /// <summary>
    /// ListPointAttributesDisplayManager is used to fill a ColumnList with different ways to display the attributes for a Point
    /// </summary>
    public class ListPointAttributesDisplayManager : ListEntityManager
    {
        DrawAreaControl _Dac;
        /// <summary>
        /// Constructor requiring a link to DrawAreaControl
        /// </summary>
        /// <param name="dac">Pointer to DrawAreaControl</param>	
        public ListPointAttributesDisplayManager(DrawAreaControl dac)
        {
            _Dac = dac;
            EntityType = typeof(ListEntityBase);
        }

        /// <summary>
        /// Load the list with so user can select the function to enter
        /// </summary>
        public void LoadList()
        {
            TheList.Clear();
            Key = -1;
            int key = 0;
            ListEntityBase newItem = null;

            // The four display styles take keys 0 to 3 in this order.
            newItem = new ListEntityBase(key++, PDN_Resources.GetString("Point.Attributes.Display.Standard.Text"));
            base.Add(newItem);
            newItem = new ListEntityBase(key++, PDN_Resources.GetString("Point.Attributes.Display.Standard.Join01.Text"));
            base.Add(newItem);
            newItem = new ListEntityBase(key++, PDN_Resources.GetString("Point.Attributes.Display.Standard.Centre.Text"));
            base.Add(newItem);
            newItem = new ListEntityBase(key++, PDN_Resources.GetString("Point.Attributes.Display.Stacked.Text"));
            base.Add(newItem);
        }
    }

    /// <summary>
    /// ListTextFontSelectionManager is used to fill a ColumnList with a list of all layers, anno, snap and drawing
    /// </summary>
    public class ListTextFontSelectionManager : ListEntityManager
    {
        /// <summary>
        /// Constructor requiring a link to DrawAreaControl
        /// </summary>
        /// <param name="dac">Pointer to DrawAreaControl</param>	
        public ListTextFontSelectionManager(DrawAreaControl dac)
        {
            // The control argument is not kept; the layer manager is passed in at load time
            // instead.
            EntityType = typeof(ListLayer);
        }

        /// <summary>
        /// Load the list with so user can select the function to enter
        /// </summary>
        /// <param name="func">a string value holding the function</param>
        public void LoadList(LayerManager LayerMng, string func, string annoFont)
        {
            TheList.Clear();
            Key = -1;
            // The sorted list removes duplicate family names and orders them alphabetically.
            SortedList names = new SortedList(64);

            if (string.IsNullOrEmpty(func))
                func = "None";

            ListEntityBase newItem = null;

            List<string> fonts = LayerMng.GetAllFontFamilyNames(func);
            foreach (string item in fonts)
            {
                if (!names.ContainsKey(item))
                    names.Add(item, true);
            }
            // The annotation font is added only when all fonts are requested, and only if it is
            // not already present.
            if (func == "All")
            {
                if (!string.IsNullOrEmpty(annoFont) && !names.ContainsKey(annoFont))
                    names.Add(annoFont, true);
            }
            // Keys start at 10 here rather than zero.
            Key = 10;
            foreach (string s in names.Keys)
            {
                string valid = CStools.GetValidName(s);
                newItem = new ListEntityBase(Key++, s, valid);
                base.Add(newItem);
            }

        }
    }

    /// <summary>
    /// ListInstrumentSelectionManager is used to fill a ColumnList with a list of all Instruments
    /// </summary>
    public class ListInstrumentSelectionManager : ListEntityManager
    {
        DrawAreaControl _Dac;
        /// <summary>
        /// Constructor requiring a link to DrawAreaControl
        /// </summary>
        /// <param name="dac">Pointer to DrawAreaControl</param>	
        public ListInstrumentSelectionManager(DrawAreaControl dac)
        {
            _Dac = dac;
            EntityType = typeof(ListEntityBase);
        }

        /// <summary>
        /// Load the list with so user can select the function to enter
        /// </summary>
        /// <param name="func">a string value holding the function</param>
        public void LoadList(string func)
        {
            TheList.Clear();
            this.Key = -1;

            string iItems = PDN_Resources.GetString("Names.Instrument.0000.Text");
            if (string.IsNullOrEmpty(iItems))
                return;

            ListEntityBase newItem = null;

            // The resource holds dash-separated three-character codes. The first character selects
            // the instrument name, and a third character of "0" excludes the entry.
            string[] Items = iItems.Split(new char[] { '-' });

            int Key = 0;
            string item;
            for (int i = 0; i < Items.Length; i++)
            {
                item = Items[i];
                if (!string.IsNullOrEmpty(item) && item.Length == 3 && item.Substring(2, 1) != "0")
                {
                    string finalText = PDN_Resources.GetString("Names.Instrument.000" + item.Substring(0, 1) + ".Text");
                    // The three-character code is kept as the item's data, so it can be passed to
                    // the model list.
                    newItem = new ListEntityBase(Key++, finalText, item);
                    base.Add(newItem);
                }
            }
        }
    }

    /// <summary>
    /// ListInstrumentModelSelectionManager is used to fill a ColumnList with a list of all Instruments
    /// </summary>
    public class ListInstrumentModelSelectionManager : ListEntityManager
    {
        DrawAreaControl _Dac;
        /// <summary>
        /// Constructor requiring a link to DrawAreaControl
        /// </summary>
        /// <param name="dac">Pointer to DrawAreaControl</param>	
        public ListInstrumentModelSelectionManager(DrawAreaControl dac)
        {
            _Dac = dac;
            EntityType = typeof(ListEntityBase);
        }

        /// <summary>
        /// Load the list with so user can select the function to enter
        /// </summary>
        /// <param name="func">a string value holding the function</param>
        public void LoadList(string func)
        {
            TheList.Clear();
            Key = -1;

            if (string.IsNullOrEmpty(func))
            {
                return;
            }

            ListEntityBase newItem = null;

            // func is expected to be a three-character instrument code. The first character
            // selects the model names and the third character gives how many models there are.
            string Name = func.Substring(0, 1);
            int count = 0;
            // A third character that is missing or not a digit leaves count at zero, which yields
            // an empty list.
            try
            {
                count = int.Parse(func.Substring(2, 1));
            }
            catch
            {
            }
            int key = 1;
            string finalText;
            for (int i = 1; i <= count; i++)
            {
                // Model number i builds resource and data codes such as "<name>01"; the fixed "0"
                // prefix limits this to single-digit counts.
                finalText = PDN_Resources.GetString("Names.Instrument.000" + Name + "0" + i.ToString() + ".Text");
                newItem = new ListEntityBase(key++, finalText, Name + "0" + i.ToString());
                base.Add(newItem);
            }
        }
    }

    /// <summary>
    /// ListViewSelectionManager is used to fill a ColumnList with a list of all View Table Options
    /// </summary>
    public class ListViewSelectionManager : ListEntityManager
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public ListViewSelectionManager()
        {
            EntityType = typeof(ListEntityBase);
        }

        /// <summary>
        /// Load the list with so user can select the function to enter
        /// </summary>
        /// <param name="func">a string value holding the function</param>
        public void LoadList(string func)
        {
            TheList.Clear();
            Key = -1;

            ListEntityBase newItem = null;
            int key = 1;
            int MAXCAT = 100;
            // Views are read as resources 1001 upwards until the first missing name, with at most
            // 100.
            for (int i = 1; i <= MAXCAT; i ++)
            {
                string finalText = PDN_Resources.GetString("Names.View.10" + i.ToString("00") + ".Text");
                if (string.IsNullOrEmpty(finalText))
                    break;
                newItem = new ListEntityBase(key++, finalText, "10" + i.ToString("00"));
                base.Add(newItem); 
            }
        }
    }

    /// <summary>
    /// ListPaperSizeSelectionManager is used to fill a ColumnList with a list of all View Table Options
    /// </summary>
    public class ListPaperSizeSelectionManager : ListEntityManager
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public ListPaperSizeSelectionManager()
        {
            EntityType = typeof(ListEntityBase);
        }

        /// <summary>
        /// Load the list with so user can select the function to enter
        /// </summary>
        /// <param name="func">a string value holding the function</param>
        public void LoadList(string func)
        {
            TheList.Clear();
            Key = -1;

            ListEntityBase newItem = null;
            int key = 1;
            for (int i = 0; i < CSconstants.PaperTypes.Length; i++)
            {
                // Codes run from "1000" because the index starts at zero here, while keys start at
                // one.
                newItem = new ListEntityBase(key++, CSconstants.PaperTypes[i], "10" + i.ToString("00"));
                base.Add(newItem);
            }
        }
    }

    /// <summary>
    /// ListCSVViewSelectionManager is used to fill a ColumnList with a list of all CSV Output Options
    /// </summary>
    public class ListCSVViewSelectionManager : ListEntityManager
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public ListCSVViewSelectionManager()
        {
            EntityType = typeof(ListEntityBase);
        }

        /// <summary>
        /// Load the list with so user can select the function to enter
        /// </summary>
        /// <param name="func">a string value holding the function</param>
        public void LoadList(string func)
        {
            TheList.Clear();
            Key = -1;

            ListEntityBase newItem = null;
            int key = 1;
            int MAXCAT = 100;
            string thead = "10";
            // The "ne" option switches to the 20xx layout series; any other value uses 10xx.
            if (func == "ne")
            {
                thead = "20";
            }
            for (int i = 1; i <= MAXCAT; i++)
            {
                string finalText = PDN_Resources.GetString("Names.CSV.View." + thead + i.ToString("00") + ".Text");
                if (string.IsNullOrEmpty(finalText))
                    break;
                newItem = new ListEntityBase(key++, finalText, thead + i.ToString("00"));
                base.Add(newItem);
            }
        }
    }
}
