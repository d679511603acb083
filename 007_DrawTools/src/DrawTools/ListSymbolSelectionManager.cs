/*
 * Holds ListSymbol entries for symbols, linestyles or toolbar items, taken from the draw area's
 * symbol manager or from name-to-image tables passed in by the caller. The main LoadList asks the
 * symbol manager for the file extension and, outside job mode, loads symbols from a path. It then
 * gets names and optional small and large images and assigns keys. PathUsed and ExtensionUsed keep
 * what that load used. GetSymbolIcon and HasSymbol scan the list by short name, so they find only
 * what the last load added.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using File_MCD;
using Base;
using Base.Drawing;
using Base.Images;
using ControlBase;

namespace DrawTools
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ListSymbolSelectionManager : ListEntityManager
    {
        private DrawAreaControl Dac;

        /// <summary>
        /// Path returned by the symbol manager's Load. Job loads skip Load, so they leave this
        /// unchanged.
        /// </summary>
        public string PathUsed = "";
        public string ExtensionUsed = "";

        public ListSymbolSelectionManager(DrawAreaControl dac)
            : base()
        {
            Dac = dac;
            EntityType = typeof(ListSymbol);
        }

        /// <summary>
        /// Adds one entry per image-table name, in the table's sorted order, keyed 0 upward,
        /// without clearing the list first. A name with no menu string is shown as a separator.
        /// </summary>
        public void LoadList(MC_Constants.SymbolType func, SortedList<string, int> ImageIndexes, bool fromJob)
        {
            int keyCnt = 0;
            foreach (string ShortName in ImageIndexes.Keys)
            {
                int imageIndex = ImageIndexes[ShortName];
                ListSymbol entity = new ListSymbol(keyCnt, ShortName, Dac.GetApp().PgmSet.StringMng.GetMenuString(ShortName));
                if (string.IsNullOrEmpty(entity.LongName))
                {
                    entity.LongName = "- - - Separator - - -";
                }
                entity.ImageKey = imageIndex;
                entity.InJob = fromJob;
                Add(entity);
                ++keyCnt;
            }
        }

        /// <summary>
        /// Like the overload above, but adds only names in data that are also in the image table,
        /// in data's order. Keys count only the names actually added.
        /// </summary>
        public void LoadList(MC_Constants.SymbolType func, SortedList<string, int> ImageIndexes, ArrayList data, bool fromJob)
        {
            int keyCnt = 0;

            if (data != null && data.Count > 0)
            {
                foreach (string de in data)
                {
                    string ShortName = de;
                    int firstDot = de.IndexOf('.');
                    int secondDot = de.IndexOf('.', firstDot + 1);
                    // When there are at least two dots, the text up to the first dot is dropped;
                    // for example, "A.B.C" becomes "B.C", while "A.B" is kept whole.
                    if (firstDot != secondDot && firstDot != -1 && secondDot != -1)
                    {   // Drop the leading prefix
                        ShortName = de.Substring(firstDot + 1);
                    }
                    if (ImageIndexes.ContainsKey(ShortName))
                    {
                        int imageIndex = ImageIndexes[ShortName];
                        ListSymbol entity = new ListSymbol(keyCnt, ShortName, Dac.GetApp().PgmSet.StringMng.GetMenuString(ShortName));
                        if (string.IsNullOrEmpty(entity.LongName))
                        {
                            entity.LongName = "- - - Separator - - -";
                        }
                        entity.ImageKey = imageIndex;
                        entity.InJob = fromJob;
                        Add(entity);
                        ++keyCnt;
                    }
                }
            }
        }

        /// <summary>
        /// The shorter overloads pass false for every flag they do not take.
        /// </summary>
        public void LoadList(MC_Constants.SymbolType func, string path, int batchNo)
        {
            LoadList(func, path, batchNo, false, false, false, false, false);
        }
        public void LoadList(MC_Constants.SymbolType func, string path, int batchNo, bool loadImages, bool fromJob)
        {
            LoadList(func, path, batchNo, loadImages, fromJob, false, false, false);
        }
        public void LoadList(MC_Constants.SymbolType func, string path, int batchNo, bool loadImages, bool fromJob, bool append)
        {
            LoadList(func, path, batchNo, loadImages, fromJob, append, false, false);
        }
        /// <summary>
        /// Clears the list unless append is set, then loads symbols of the given type. Non-job
        /// loads number keys from batchNo * 1000 upward; for example, batch 2 gives 2000, 2001 and
        /// so on. Job loads use the job symbol index plus one instead, except for toolbar items.
        /// </summary>
        public void LoadList(MC_Constants.SymbolType func, string path, int batchNo, bool loadImages, bool fromJob, bool append, bool addDefault, bool square)
        {
            if (!append)
            {
                TheList.Clear();
            }
            Key = -1;

            Dictionary<string, BitmapObject> smalls = null;
            Dictionary<string, BitmapObject> larges = null;

            ExtensionUsed = Dac.SymMng.GetExtension(func);
            // Job loads skip Load, so PathUsed keeps its earlier value.
            if (!fromJob)
            {
                PathUsed = Dac.SymMng.Load(ExtensionUsed, path);
            }

            if (loadImages)
            {
                // Pens 101 and 102 draw the small and large images respectively. The pen manager
                // is disposed once both sets are made.
                using (PenManager penmng = Platform.GetPenManager())
                {
                    penmng.Set(101, new Pen(Color.Navy));
                    penmng.Set(102, new Pen(Color.SteelBlue));
                    // Small square icons are 14 by 14 pixels, otherwise 28 by 14; large images are
                    // always 60 by 45.
                    if (square)
                    {
                        smalls = Dac.SymMng.GetImages(new Size(14,14), func, ExtensionUsed, penmng, 101, fromJob);
                    }
                    else
                    {
                        smalls = Dac.SymMng.GetImages(new Size(28, 14), func, ExtensionUsed, penmng, 101, fromJob);
                    }
                    larges = Dac.SymMng.GetImages(new Size(60, 45), func, ExtensionUsed, penmng, 102, fromJob);
                }
            }

            ListSymbol entity = null;
            int keyCnt = 0;
            int start = batchNo * 1000;
            
            Dictionary<string, string> symbolList = Dac.SymMng.GetSymbols(func, ExtensionUsed, fromJob, path);
            // In job mode key 0 is reserved: keyCnt starts at 1. When addDefault is set, a default
            // linestyle or point code entry takes key 0, but only for those two types.
            if (fromJob)
            {   // Include defaults in symbol key list
                if (addDefault)
                {
                    if (func == MC_Constants.SymbolType.Linestyle)
                    {
                        entity = new ListSymbol(0, Dac.GetApp().PgmSet.GetToolSettings.DefaultLinestyleName, Dac.GetApp().PgmSet.GetToolSettings.DefaultLinestyleName);
                        entity.InJob = fromJob;
                        Add(entity);
                    }
                    else if (func == MC_Constants.SymbolType.Symbol)
                    {
                        entity = new ListSymbol(0, Dac.GetApp().PgmSet.GetToolSettings.DefaultPointCode, Dac.GetApp().PgmSet.GetToolSettings.DefaultPointCode);
                        entity.InJob = fromJob;
                        Add(entity);
                    }
                    else
                    {
                    }
                }
                ++keyCnt;
            }

            foreach (string name in symbolList.Keys)
            {
                long keyNum = start + keyCnt;
                if (fromJob && func != MC_Constants.SymbolType.ToolBarItem)
                {
                    // Job index i becomes key i + 1, which keeps clear of the reserved key 0.
                    keyNum  = Dac.MCDMng.GetSymbolIndex(func, name) + 1;
                }

                entity = new ListSymbol(keyNum, name, symbolList[name]);
                if (loadImages)
                {   // Load images if required.
                    // A name with no image in either table simply gets no image for that size
                    // instead of causing an error.
                    if (smalls != null && smalls.ContainsKey(name))
                    {
                        entity.SetImage("s", smalls[name]);
                    }
                    if (larges != null && larges.ContainsKey(name))
                    {
                        entity.SetImage("l", larges[name]);
                    }
                }

                entity.InJob = fromJob;
                Add(entity);
                ++keyCnt;
            }
        }

        /// <summary>
        /// Returns the small or large image of the first entry with exactly this name, or null when
        /// none matches.
        /// </summary>
        public BitmapObject GetSymbolIcon(string name, bool small)
        {
            foreach (ListEntityBase sd  in TheList)
            {
                ListSymbol symbol = (ListSymbol)sd;
                if (symbol.ShortName == name)
                {
                    if (small)
                    {
                        return symbol.GetImage("s");
                    }
                    else
                    {
                        return symbol.GetImage("l");
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Trims and upper-cases the name, then looks for an entry with exactly that short name, so
        /// stored names match only when held in upper case. Empty, null and "0" return false.
        /// </summary>
        public bool HasSymbol(string name)
        {
            string name2 = "";
            if (!string.IsNullOrEmpty(name))
            {
                name2 = name.Trim().ToUpper();
            }
            else
            {
                return false;
            }

            if (name2 == "0")
            {
                return false;
            }
            else
            {
                foreach (ListEntityBase sd in TheList)
                {
                    ListSymbol symbol = (ListSymbol)sd;
                    if (symbol.ShortName == name2)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
    }
}
