/*
 * Keeps a catalogue of symbol and linestyle definitions and draws them. Four sorted dictionaries
 * share keys of the form "ext:::NAME", where ext is "sym" or "lin", and hold each entry's name,
 * file path, file text and layer name. Load scans the support folders or a given directory and
 * fills all four through AddSymbol; RemoveAll and Clear empty them together. Lookups try the job's
 * own symbol tables through the draw area first and fall back to files on disk. The drawing
 * methods turn a definition's lines and arcs into offset, scaled, and for linestyles repeated or
 * bent, components, passing each to DrawingToolsEx. Most members use the draw area, so it must be
 * supplied by the constructor or SetDac before they are called.
 */
using CommonSettings;
using JaltaRa;
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Base;
using Base.Drawing;
using Base.Images;

namespace DrawTools
{
    /// <summary>
    /// The four public dictionaries are kept in step: AddSymbol writes every one of them for a key,
    /// and RemoveAll removes a key from every one of them.
    /// </summary>
    [ComVisible(false)]
    public class SymbolManager : IDisposable
    {
        /// <summary>
        /// Set at the end of the first Dispose call, so Close runs only once through Dispose.
        /// </summary>
        private bool disposed;
        /// <summary>
        /// Every lookup, load and draw method dereferences this, so it stays null, and those calls
        /// fail, until the DrawAreaControl constructor or SetDac has run.
        /// </summary>
        private DrawAreaControl dac;
        private CurrentSettings pgmset;

        /// <summary>
        /// The key prefix is the extension from GetExtension plus ":::", so "sym:::TREE" and
        /// "lin:::TREE" can coexist; the value is the name after CStools.GetValidName.
        /// </summary>
        public SortedDictionary<string, string> SymbolList; // code or name, name
        /// <summary>
        /// Holds the whole text of the file as read by AddSymbol, or "" when the file is missing or
        /// access to it was denied; GetImages feeds it to MCsymbolfile.Update.
        /// </summary>
        public SortedDictionary<string, string> SymbolEntityList;// code or name, combined_entity
        public SortedDictionary<string, string> SymbolPathList;// code or name, filepath+name
        /// <summary>
        /// Uses the same prefixed key as the other lists; GetLayerNameFromCode builds that key to
        /// read it back.
        /// </summary>
        public SortedDictionary<string, string> SymbolLayerNamesList;// symbol name, layer name
        
        /// <summary>
        /// Cleared after the first access error is shown, so later load failures stay silent; Clear
        /// does not reset it.
        /// </summary>
        private bool showError = true;
        /// <summary>
        /// Slot 0 is for symbols and slot 1 for linestyles, as chosen by GetExtensionIndex; ""
        /// means no path has been remembered.
        /// </summary>
        private string[] _lastPathsUsed = new string[] { "", "" };

        /// <summary>
        /// Creates the four empty dictionaries through Clear(true), leaving the draw area unset.
        /// </summary>
        public SymbolManager()
        {
            Clear(true);
        }

        /// <summary>
        /// Chains to the default constructor so the dictionaries exist before the draw area and
        /// settings are taken.
        /// </summary>
        public SymbolManager(DrawAreaControl drawarea) : this()
        {
            dac = drawarea;
            pgmset = drawarea.GetApp().PgmSet;
        }

        /// <summary>
        /// Clears the dictionaries through Close and then skips finalization.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    // Dispose of other objects here
                    Close();
                }
            }
            // Set even when disposing is false, so a later Dispose(true) no longer clears
            // anything.
            disposed = true;
        }

        /// <summary>
        /// Empties the dictionaries but keeps them in place; any exception from clearing is
        /// swallowed.
        /// </summary>
        public void Close()
        {
            try
            {
                Clear();
            }
            catch
            {
            }
        }
        
        /// <summary>
        /// Empties without creating, so a dictionary that is null stays null.
        /// </summary>
        public void Clear()
        {
            Clear(false);
        }

        /// <summary>
        /// Counts entries under one extension by key prefix; for example Count("sym") counts
        /// "sym:::TREE" but not "lin:::TREE", because the ":::" separator is part of the prefix.
        /// GetNewSymbol uses a count of zero to trigger a load.
        /// </summary>
        public int Count(string ext)
        {
            string pre = ext + ":::";
            int newCount = 0;
            foreach (string key in SymbolList.Keys)
            {
                if (key.StartsWith(pre))
                {
                    newCount++;
                }
            }
            return newCount;
        }

        /// <summary>
        /// When create is true, any missing dictionary is made first; then every dictionary that
        /// exists is emptied and both remembered paths are reset to "".
        /// </summary>
        public void Clear(bool create)
        {
            if (create)
            {
                if (SymbolList == null)
                {
                    SymbolList = new SortedDictionary<string, string>();
                }
                if (SymbolEntityList == null)
                {
                    SymbolEntityList = new SortedDictionary<string, string>();
                }
                if (SymbolPathList == null)
                {
                    SymbolPathList = new SortedDictionary<string, string>();
                }
                if (SymbolLayerNamesList == null)
                {
                    SymbolLayerNamesList = new SortedDictionary<string, string>();
                }
            }
            if (SymbolList != null)
            {
                SymbolList.Clear();
            }
            if (SymbolEntityList != null)
            {
                SymbolEntityList.Clear();
            }
            if (SymbolPathList != null)
            {
                SymbolPathList.Clear();
            }
            if (SymbolLayerNamesList != null)
            {
                SymbolLayerNamesList.Clear();
            }
            _lastPathsUsed[0] = ""; _lastPathsUsed[1] = "";
        }

        /// <summary>
        /// Replaces the draw area and rereads the program settings from its application, so the
        /// manager can follow a different drawing.
        /// </summary>
        public void SetDac(DrawAreaControl data)
        {
            dac = data;
            pgmset = dac.GetApp().PgmSet;
        }

        /// <summary>
        /// The returned string is both the file extension searched by Load and the key prefix; any
        /// type other than Symbol or Linestyle falls back to "sym".
        /// </summary>
        public string GetExtension(File_MCD.MC_Constants.SymbolType type)
        {
            if (type == File_MCD.MC_Constants.SymbolType.Symbol)
            {
                return "sym";
            }
            else if (type == File_MCD.MC_Constants.SymbolType.Linestyle)
            {
                return "lin";
            }
            return "sym";
        }

        /// <summary>
        /// Any type other than Linestyle shares slot 0 with symbols, in line with GetExtension's
        /// fallback.
        /// </summary>
        public int GetExtensionIndex(File_MCD.MC_Constants.SymbolType type)
        {
            if (type == File_MCD.MC_Constants.SymbolType.Symbol)
            {
                return 0;
            }
            else if (type == File_MCD.MC_Constants.SymbolType.Linestyle)
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Remembers the folder a load used; Load(symtype) reads it back in DGS mode instead of
        /// scanning again.
        /// </summary>
        public void SetPathUsed(string path, File_MCD.MC_Constants.SymbolType type)
        {
            _lastPathsUsed[GetExtensionIndex(type)] = path;
        }

        public string GetPathUsed(File_MCD.MC_Constants.SymbolType type)
        {
            return _lastPathsUsed[GetExtensionIndex(type)];
        }

        /// <summary>
        /// An empty or null slot counts as not set, which is what Clear leaves behind.
        /// </summary>
        public bool IsPathUsedSet(File_MCD.MC_Constants.SymbolType type)
        {
            return !string.IsNullOrEmpty(_lastPathsUsed[GetExtensionIndex(type)]);
        }

        /// <summary>
        /// Returns 0 when the point or the symbol is missing; symix is one-based, hence symix-1.
        /// With DGS active the radius uses the factor from GetSymbolScaleFactor with the unscaled
        /// branch, times 1000. Otherwise a symbol whose scale flag is off uses the plot or draw
        /// text scale, and one whose flag is on uses the scale carried by the point's code times
        /// the draw area's millimetre conversion.
        /// </summary>
        public float GetSymbolBreakRadius(DrawControlManager dcm, int symix, uint ptno)
        {
            float retval = 0;
            File_MCD.MCfilept pt = dac.mcd.GetFilePoint(ptno);
            if (pt != null)
            {
                float scale = 1f;
                File_MCD.MCsymbol sym = GetSymbol(symix-1);
                if (sym != null)
                {
                    if (dcm.DGS != null && dcm.DGS.active)
                    {
                        scale = SymbolManager.GetSymbolScaleFactor(dcm, false, pt.code);
                        retval =(float)sym.drawing_break_rad() * scale * 1000f;
                    }
                    else
                    {
                        if (!sym.scale)
                        {
                            scale = dcm.PlotOrDrawTextScale;
                        }
                        else
                        {
                            scale = File_MCD.MCDtools.SymbolCodeScale(pt.code) * (float)dac.MILLIMETRE_CONVERT;
                        }
                        retval = (float)sym.drawing_break_rad() * scale;
                    }
                }
            }
            return retval;
        }

        /// <summary>
        /// Reads the job's symbol table by zero-based index.
        /// </summary>
        public File_MCD.MCsymbol GetSymbol(int ix)
        {
            return GetSymbol(ix, true, false);
        }

        /// <summary>
        /// Only job lookups exist: with fromJob false, or a negative index, the result is always
        /// null. The linestyle flag picks the linestyle table instead of the symbol table.
        /// </summary>
        public File_MCD.MCsymbol GetSymbol(int ix, bool fromJob, bool linestyle)
        {
            if (fromJob && ix > -1)
            {
                if (linestyle)
                {
                    return dac.MCDMng.GetLinestyle(ix);
                }
                else
                {
                    return dac.MCDMng.GetSymbol(ix);
                }
            }
            return null;
        }

        /// <summary>
        /// Returns an entry with index -1, the name as given, and the file path as its long name,
        /// or null when no file of that name was loaded.
        /// </summary>
        public ControlBase.ListEntityBase GetNewSymbol(File_MCD.MC_Constants.SymbolType type, string name)
        {
            // The lookup uses the upper-cased name, so it only finds entries whose stored name is
            // upper case. The support folders are read the first time a name is looked up.
            if (Count(GetExtension(type)) == 0)
            {
                Load(GetExtension(type), "");
            }
            // For example type Symbol and name "tree" give the key "sym:::TREE".
            string usedname = GetExtension(type) + ":::" + name.ToUpper();
            if (SymbolPathList.ContainsKey(usedname))
            {
                return new ControlBase.ListEntityBase(-1, name, SymbolPathList[usedname]);
            }
            return null;
        }

        /// <summary>
        /// Same lookup as the overload below, for callers that do not need the job index.
        /// </summary>
        public File_MCD.MCsymbolfile GetSymbol(File_MCD.MC_Constants.SymbolType type, string name)
        {
            int ix = -1;
            return GetSymbol(type, name, ref ix);
        }

        /// <summary>
        /// Tries the job first: a job symbol found by name is wrapped in a new MCsymbolfile through
        /// Copy. If that fails, the extension's files are reloaded and the symbol is read from its
        /// file path. ix receives the job index, or the value GetSymbolIndex returned when the job
        /// had no match. Returns null when neither source has the name.
        /// </summary>
        public File_MCD.MCsymbolfile GetSymbol(File_MCD.MC_Constants.SymbolType type, string name, ref int ix)
        {
            File_MCD.MCsymbolfile file = null;
            ix = dac.MCDMng.GetSymbolIndex(type, name);
            if(ix >-1)
            {
                File_MCD.MCsymbol sym = GetSymbol(ix, true, type == File_MCD.MC_Constants.SymbolType.Linestyle);
                if (sym != null)
                {
                    file = new File_MCD.MCsymbolfile();
                    file.Copy(sym);
                }
            }
            if (file == null)
            {
                // This reload runs on every miss, so the lookup below sees the current folder
                // contents rather than an earlier scan.
                Load(GetExtension(type), "");
                ControlBase.ListEntityBase lb = GetNewSymbol(type, name);
                if (lb != null && File.Exists(lb.LongName))
                {
                    // Only UnauthorizedAccessException is caught here; other exceptions from
                    // reading the file reach the caller.
                    try
                    {
                        file = new File_MCD.MCsymbolfile(lb.LongName);
                    }
                    catch (UnauthorizedAccessException ex)
                    {
                        if (showError)
                        {
                            showError = false;
                            dac.GetApp().Show("Load Symbol Error: " + ex.Message);
                        }
                    }
                    if (file != null)
                    {
                        // The name is set to the one requested, with its original case, rather
                        // than the upper-cased key.
                        file.name = name;
                    }
                }
            }
            return file;
        }

        /// <summary>
        /// Maps each symbol name to a file path. From disk, it takes entries under the extension's
        /// prefix that have a non-empty name and a path, and the first key wins when names repeat.
        /// From the job, it takes the job's symbol names and builds each path as pathForUpdate plus
        /// name.ext, for example "TREE" and "sym" give TREE.sym in that folder, whether or not such
        /// a file exists.
        /// </summary>
        public Dictionary<string, string> GetSymbols(File_MCD.MC_Constants.SymbolType type,
            string ext, bool fromJob, string pathForUpdate) 
        {        
            Dictionary<string, string> k = new Dictionary<string, string>(100);
            
            if (!fromJob)
            {
                string pre = ext + ":::";
                foreach (string key in SymbolList.Keys)
                {
                    if (key.StartsWith(pre))
                    {
                        string sym = SymbolList[key];
                        if (!string.IsNullOrEmpty(sym))
                        {
                            if (SymbolPathList.ContainsKey(key) && !k.ContainsKey(sym))
                            {
                                k.Add(sym, SymbolPathList[key]);
                            }
                        }
                    }
                }
            }
            else
            {
                // The type argument is only used here; the disk branch selects entries by ext
                // alone.
                string[] syms = dac.mcd.GetAllSymbols(type, true);
                if (syms != null)
                {
                    foreach (string sym in syms)
                    {
                        if (k.ContainsKey(sym) == false)
                        {
                            k.Add(sym, Path.Combine(pathForUpdate, (sym + "." + ext)));
                        }
                    }
                }
            }
            return k;
        }

        /// <summary>
        /// Looks the code up under the "sym" prefix, so "TREE" reads the key "sym:::TREE"; an
        /// unknown code is returned unchanged as its own layer name.
        /// </summary>
        public string GetLayerNameFromCode(string code)
        {
            string key = GetExtension(File_MCD.MC_Constants.SymbolType.Symbol) + ":::" + code;
            if (this.SymbolLayerNamesList.ContainsKey(key))
            {
                return this.SymbolLayerNamesList[key];
            }
            return code;
        }

        /// <summary>
        /// Adds or overwrites all four entries for one file. The key uses the cleaned name, so two
        /// files whose names clean to the same value leave only the last one processed. The layer
        /// name comes from the code list manager for the cleaned name.
        /// </summary>
        private void AddSymbol(string prefix, string Name, string path, ListCodeSelectionManager listCodesManager)
        {
            Name = CStools.GetValidName(Name, true);
            string key = prefix + Name;
            string entity = "";

            if (SymbolList.ContainsKey(key))
            {
                SymbolList[key] = Name;
            }
            else
            {
                SymbolList.Add(key, Name);
            }
            
            if (SymbolPathList.ContainsKey(key))
            {
                SymbolPathList[key] = path;
            }
            else
            {
                SymbolPathList.Add(key, path);
            }
            
            
            // The file text is cached so that GetImages can render previews without opening each
            // file again.
            if (System.IO.File.Exists(path))
            {
                try
                {
                    using (StreamReader sr = new StreamReader(path))
                    {
                        entity = sr.ReadToEnd();
                        sr.Close();
                    }
                }
                catch (UnauthorizedAccessException ex)
                {
                    if (showError)
                    {
                        showError = false;
                        dac.GetApp().Show("Load Symbol Error: " + ex.Message);
                    }
                }
            }
            // An entry is written even when reading failed, so that the four dictionaries keep the
            // same keys.
            if (SymbolEntityList.ContainsKey(key))
            {
                SymbolEntityList[key] = entity;
            }
            else
            {
                SymbolEntityList.Add(key, entity);
            }

            string layerName = listCodesManager.GetCodeLayername(Name);
            if (SymbolLayerNamesList.ContainsKey(key))
            {
                SymbolLayerNamesList[key] = layerName;
            }
            else
            {
                SymbolLayerNamesList.Add(key, layerName);
            }
        }

        /// <summary>
        /// In DGS mode a remembered path short-circuits the call: the path is returned without
        /// rescanning, and the dictionaries keep whatever an earlier load put there. Otherwise it
        /// scans the support locations and remembers the folder found, which may be "".
        /// </summary>
        public string Load(File_MCD.MC_Constants.SymbolType symtype)
        {
            if (IsDgs && IsPathUsedSet(symtype))
            {
                return GetPathUsed( symtype);
            }
            string pth = Load(GetExtension(symtype), null);
            SetPathUsed(pth, symtype);
            return pth;
        }

        /// <summary>
        /// Always removes the extension's existing entries first, so entries from a previous folder
        /// do not survive. With no path, it loads every support file found for the extension and
        /// returns the folder of the first one; when the search returns null, nothing is added and
        /// the support path is returned instead. With an existing directory, it loads the matching
        /// files there and returns that directory. A directory that does not exist leaves the
        /// extension empty and returns "".
        /// </summary>
        public string Load(string ext, string path)
        {
            string pth = "";
            // Created once per load and passed to every AddSymbol call to supply layer names.
            ListCodeSelectionManager listCodesManager = ListCodeSelectionManager.CreateListCodeSelectionManager(dac);

            RemoveAll(ext);

            string pre = ext + ":::";
            if (string.IsNullOrEmpty(path))
            {
                string[] paths = Utility.FindAllSupportFiles(dac, ext, dac.DocMng.FileName);
                if (paths != null)
                {
                    foreach (string nm in paths)
                    {
                        AddSymbol(pre, System.IO.Path.GetFileNameWithoutExtension(nm), nm, listCodesManager);
                        if (string.IsNullOrEmpty(pth))
                        {
                            pth = System.IO.Path.GetDirectoryName(nm);
                        }
                    }
                }
                else
                {
                    pth = Utility.FindSupportPath(dac, dac.DocMng.FileName);
                }
            }
            else if (Directory.Exists(path))
            {
                pth = path;
                // The comparison ignores case by upper-casing both sides, so "Tree.Sym" matches
                // ".SYM".
                string myExt = "." + ext.ToUpper();
                foreach (string nm in Directory.GetFiles(path))
                {
                    if (Path.GetExtension(nm).ToUpper() == myExt)
                    {
                        AddSymbol(pre, Path.GetFileNameWithoutExtension(nm), nm, listCodesManager);
                    }
                }
            }
            return pth;
        }

        /// <summary>
        /// Keys are gathered first because a SortedDictionary cannot be changed while its Keys are
        /// being enumerated. If a removal throws, every dictionary is emptied through Clear(true)
        /// so that they do not end up with different keys.
        /// </summary>
        public void RemoveAll(string ext)
        {
            string pre = ext + ":::";
            ArrayList keys = new ArrayList();
            foreach (string key in SymbolList.Keys)
            {
                if (key.StartsWith(pre))
                {
                    keys.Add(key);
                }
            }
            try
            {
                foreach (string key in keys)
                {
                    SymbolList.Remove(key);
                    SymbolEntityList.Remove(key);
                    SymbolPathList.Remove(key);
                    SymbolLayerNamesList.Remove(key);
                }
            }
            catch
            {
                Clear(true);
            }
        }

        /// <summary>
        /// Renders a preview bitmap of window size for each symbol, keyed by name; the caller
        /// receives the stored bitmaps. One MCsymbolfile is reused: it is refilled from the cached
        /// file text or copied from a job symbol before each drawing. A bitmap is kept only if the
        /// drawn file is not marked Deleted and its name is not already present, and a fresh bitmap
        /// is allocated after every symbol.
        /// </summary>
        public Dictionary<string, BitmapObject> GetImages(Size window, File_MCD.MC_Constants.SymbolType type,
            string ext, Base.PenManager penMng, int penIX, bool fromJob)
        {
            Dictionary<string, BitmapObject> k = new Dictionary<string, BitmapObject>();
            BitmapObject b = ImageTools.GetBitmapObject(window.Width, window.Height);
            DrawControlManager newDcm = new DrawControlManager(dac.DcmMng, b, new File_MCD.MCheader());
            newDcm.DrawConsoleNow = true;
            newDcm.RotateYAxis = true;
            File_MCD.MCsymbolfile file = new File_MCD.MCsymbolfile();
            float minX = 0, minY = 0;
            // These extents feed GetDisplayScale, which sizes each symbol to fit the preview.
            newDcm.GetDrawingExtents(ref minX, ref minY);
            PointD newcp = new PointD(window.Width / 2d, window.Height / 2d);
            // Linestyles start at the left edge, halfway down, with a 90 degree rotation that
            // DrawLinetype applies to every point through WorldRotationOnly.
            if (type == File_MCD.MC_Constants.SymbolType.Linestyle)
            {
                newcp.X = 0;
                newDcm.SetRotation(90d, newcp.X, newcp.Y);
            }
            if (!fromJob)
            {
                string pre = ext + ":::";
                foreach (string key in SymbolList.Keys)
                {
                    if (key.StartsWith(pre))
                    {
                        string nm = SymbolList[key];
                        if (!string.IsNullOrEmpty(nm))
                        {
                            using (GraphicsObject g = Platform.GetGraphics(b,
                                GraphicsObject.StatisticsSubject(GraphicsObject.StatisticsSource.SingleBitmapImageSymbol)))
                            {
                                g.SetPens(penMng);
                                file.Update(SymbolEntityList[key]);
                                if (type == File_MCD.MC_Constants.SymbolType.Linestyle)
                                {
                                    DrawLinetype(g, newDcm, penIX, file, newcp, true/*fromPoint*/, file.GetDisplayScale(minX, minY, true), true);
                                }
                                else
                                {
                                    DrawPointSymbol(g, newDcm, penIX, file, newcp, true/*fromPoint*/, file.GetDisplayScale(minX, minY, false), true);
                                }
                            }

                            // If it was not filtered out we save it to the dict
                            if (!file.Deleted)
                            {
                                if (!k.ContainsKey(nm))
                                {
                                    k.Add(nm, b);
                                }
                            }
                            // A new bitmap for each name keeps stored previews from sharing pixels
                            // with the next drawing.
                            b = ImageTools.GetBitmapObject(window.Width, window.Height);
                        }
                    }
                }
            }
            else
            {
                ArrayList syms = dac.mcd.GetAllActiveSymbols(type);
                foreach (File_MCD.MCsymbol sym in syms)
                {
                    using (GraphicsObject g = Platform.GetGraphics(b,
                        GraphicsObject.StatisticsSubject(GraphicsObject.StatisticsSource.SingleBitmapImageSymbol)))
                    {
                        g.SetPens(penMng);
                        file.Copy(sym);
                        if (type == File_MCD.MC_Constants.SymbolType.Linestyle)
                        {
                            DrawLinetype(g, newDcm, penIX, file, newcp, true/*fromPoint*/, file.GetDisplayScale(minX, minY, true), true);
                        }
                        else
                        {
                            DrawPointSymbol(g, newDcm, penIX, file, newcp, true/*fromPoint*/, file.GetDisplayScale(minX, minY, false), true);
                        }
                    }
                    // If it was not filtered out we save it to the dict
                    if (!file.Deleted)
                    {
                        if (!k.ContainsKey(sym.name))
                        {
                            k.Add(sym.name, b);
                        }
                    }
                    b = ImageTools.GetBitmapObject(window.Width, window.Height);
                }
                // Only the list's contents are cleared here; the symbols themselves are not
                // touched.
                syms.Clear();
            }
            // At this point b is the last bitmap allocated, or the first one if nothing was drawn,
            // and none of the stored entries refer to it.
            if (b != null)
            {
                b.Dispose();
            }
            return k;
        }

        /// <summary>
        /// Turns a symbol's geometry into drawable entities: each line's scaled endpoints and each
        /// arc's three scaled points are offset by fpt and wrapped as DrawLine or Draw2PointArc.
        /// The buffer holds six values because arcs fill all six, while lines use the first four. A
        /// null symbol gives an empty list.
        /// </summary>
        public ArrayList GetDrawnEntities(File_MCD.MCsymbolfile sym, PointD fpt, float scale)
        {
            ArrayList entities = new ArrayList(20);
            if (sym != null)
            {
                double x = fpt.X;
                double y = fpt.Y;
                float[] pts = new float[6];
                double ef = 0, nf = 0, et = 0, nt = 0, po = 0, pe = 0;
                
                foreach (File_MCD.MClinesymfile line in sym.lines)
                {
                    line.GetPointsF(pts, scale);
                    ef = x + pts[0];
                    nf = y + pts[1];
                    et = x + pts[2];
                    nt = y + pts[3];
                    DrawLine someline = new DrawLine(dac, ef, nf, et, nt);
                    entities.Add(someline);
                }
                foreach (File_MCD.MCarcsymfile arc in sym.arcs)
                {
                    arc.GetPointsFArray(pts, scale);
                    ef = x + pts[0];
                    nf = y + pts[1];
                    et = x + pts[2];
                    nt = y + pts[3];
                    po = x + pts[4];
                    pe = y + pts[5];
                    Draw2PointArc someArc = new Draw2PointArc(dac, ef, nf, et, nt, po, pe);
                    entities.Add(someArc);
                }
            }
            return entities;
        }

        /// <summary>
        /// symbolFileIndex is one-based. In DGS mode with the zero-symbol-only setting, any symbol
        /// whose name is not a DGS zero code is skipped, returning false. Otherwise it draws at the
        /// point's coordinates, passing the point's code to DrawingToolsEx. It returns false when
        /// the symbol or the point is missing.
        /// </summary>
        public bool DrawPointSymbol(DXFManager dxf, GraphicsObject e, DrawControlManager dcm, int pen,
            int symbolFileIndex, uint ptno, bool BitmapNotScreen)
        {
            File_MCD.MCsymbol sym = GetSymbol(symbolFileIndex - 1);
            if (dcm.IsDGS && App.AppManager.IsPointDrawZeroSymbolOnly && 
                sym != null && !File_MCD.MC_Constants.IsDGSZeroCode(sym.name))
            {
                return false;
            }

            File_MCD.MCfilept pt = dac.MCDMng.GetFilePoint(ptno);
            return (sym != null && pt != null && 
                DrawingToolsEx.DrawPointSymbol(dxf, e, dcm, pen, sym, pt.code, pt.GetPointD(), true, BitmapNotScreen));
        }

        /// <summary>
        /// Takes a zero-based index and a world point and passes an empty code, unlike the
        /// point-number overload above.
        /// </summary>
        public bool DrawPointSymbol(DXFManager dxf, GraphicsObject e, DrawControlManager dcm, int pen,
            int symRealIndex, PointD worldPoint, bool BitmapNotScreen)
        {
            File_MCD.MCsymbol sym = GetSymbol(symRealIndex);
            return (sym != null && DrawingToolsEx.DrawPointSymbol(dxf, e, dcm, pen, sym,
                "", worldPoint, true, BitmapNotScreen));
        }

        /// <summary>
        /// Rotates the symbol-relative point about (0,0) before adding the origin, so the rotation
        /// turns about the insertion point. It then transforms the result with the draw control
        /// manager and writes a DXF insert that refers to the symbol by name.
        /// </summary>
        public void PlotInsertPointSymbol(DXFManager dxf, DrawControlManager dcm, File_MCD.MCsymbolfile sym,
            PointD fpt, PointD origin, float rotation)
        {
            if (!SurveyMaths.iszero(rotation))
            {
                Platform.GetMatrixManager(0, 0, rotation, true).TransformPoint(ref fpt.X, ref fpt.Y);
            }
            fpt.X += origin.X;
            fpt.Y += origin.Y;
            dcm.TransformPoint(fpt);
            dxf.DxfInsert(sym.name, fpt);
        }

        /// <summary>
        /// Places the symbol like PlotInsertPointSymbol, but writes the geometry itself: each
        /// entity from GetDrawnEntities is drawn through the DXF overload when a DXF manager is
        /// given, and otherwise to the graphics only.
        /// </summary>
        public void PlotPointSymbol(DXFManager dxf, GraphicsObject e, DrawControlManager dcm, int pen,
            File_MCD.MCsymbolfile sym, PointD fpt, PointD origin, float scale, float rotation)
        {
            if (!SurveyMaths.iszero(rotation))
            {
                Platform.GetMatrixManager(0, 0, rotation, true).TransformPoint(ref fpt.X, ref fpt.Y);
            }
            fpt.X += origin.X;
            fpt.Y += origin.Y;
            ArrayList ents = GetDrawnEntities(sym, fpt, scale);
            foreach (Entity line in ents)
            {
                if (dxf != null)
                {
                    line.Draw(dxf, e, dcm, pen, true);
                }
                else
                {
                    line.Draw(e, dcm, pen);
                }
            }
        }

        /// <summary>
        /// Draws a symbol's scaled lines and arcs offset from fpt without any rotation; a null DXF
        /// manager is passed, so output goes to the graphics object only.
        /// </summary>
        public void DrawPointSymbol(GraphicsObject e, DrawControlManager dcm, int pen, File_MCD.MCsymbolfile sym,
            PointD fpt, bool fromPoint, float scale, bool BitmapNotScreen)
        {
            if (sym != null)
            {
                double x = fpt.X;
                double y = fpt.Y;
                float[] pts = new float[6];
                double ef = 0, nf = 0, et = 0, nt = 0, po = 0, pe = 0;
                foreach (File_MCD.MClinesymfile line in sym.lines)
                {
                    line.GetPointsF(pts, scale);
                    ef = x + pts[0];
                    nf = y + pts[1];
                    et = x + pts[2];
                    nt = y + pts[3];
                    DrawingToolsEx.DrawSymbolComponent(null, e, dcm, pen, ef, nf, et, nt, fromPoint, BitmapNotScreen);
                }
                foreach (File_MCD.MCarcsymfile arc in sym.arcs)
                {
                    arc.GetPointsFArray(pts, scale);
                    ef = x + pts[0];
                    nf = y + pts[1];
                    et = x + pts[2];
                    nt = y + pts[3];
                    po = x + pts[4];
                    pe = y + pts[5];
                    DrawingToolsEx.DrawSymbolComponent(null, e, dcm, pen, ef, nf, et, nt, po, pe, fromPoint, BitmapNotScreen);
                }
            }
        }
        
        /// <summary>
        /// Draws a preview of a linestyle as two copies of its pattern. The second copy is shifted
        /// in Y by the break radius, break_rad times scale times 1000. For example, break_rad 0.005
        /// with scale 2 gives 10, so the second copy sits 10 units higher. Every point is then
        /// turned by the world rotation only.
        /// </summary>
        public void DrawLinetype(GraphicsObject e, DrawControlManager dcm, int pen, File_MCD.MCsymbolfile sym,
            PointD fpt, bool fromPoint, float scale, bool BitmapNotScreen)
        {
            if (sym != null)
            {
                double x = fpt.X;
                double y = fpt.Y;
                double brkrad = (sym.break_rad * scale * 1000d); // millimetres
                float[] pts = new float[6];
                double ef = 0, nf = 0, et = 0, nt = 0, po = 0, pe = 0;

                for (int i = 0; i < 2; i++)
                {
                    foreach (File_MCD.MClinesymfile line in sym.lines)
                    {
                        line.GetPointsF(pts, scale);
                        ef = x + pts[0];
                        nf = y + pts[1];
                        et = x + pts[2];
                        nt = y + pts[3];
                        if (i > 0)
                        {
                            nf += (brkrad * i);
                            nt += (brkrad * i);
                        }
                        dcm.WorldRotationOnly(ref ef, ref nf);
                        dcm.WorldRotationOnly(ref et, ref nt);
                        DrawingToolsEx.DrawSymbolComponent(null, e, dcm, pen, ef, nf, et, nt, fromPoint, BitmapNotScreen);
                    }
                    foreach (File_MCD.MCarcsymfile arc in sym.arcs)
                    {
                        arc.GetPointsFArray(pts, scale);
                        ef = x + pts[0];
                        nf = y + pts[1];
                        et = x + pts[2];
                        nt = y + pts[3];
                        po = x + pts[4];
                        pe = y + pts[5];
                        if (i > 0)
                        {
                            nf += (brkrad * i);
                            nt += (brkrad * i);
                            // For arcs the third point's Y is shifted too; X values stay the same
                            // in both copies.
                            pe += (brkrad * i);
                        }
                        dcm.WorldRotationOnly(ref ef, ref nf);
                        dcm.WorldRotationOnly(ref et, ref nt);
                        dcm.WorldRotationOnly(ref po, ref pe);
                        DrawingToolsEx.DrawSymbolComponent(null, e, dcm, pen, ef, nf, et, nt, po, pe, fromPoint, BitmapNotScreen);
                    }
                }
            }
        }
    
        /// <summary>
        /// Repeats a linestyle's pattern along the line from (ef,nf) to (et,nt); symix is a
        /// one-based linestyle index and false is returned when it is unknown. The bearing and
        /// length of the line set the pattern's orientation and the number of repeats. For example,
        /// length 100, plot scale 10 and break radius 2 give 100/10/2 = 5 repeats, each advancing
        /// scale*brkrad = 20, which covers the 100.
        /// </summary>
        public bool DrawLinetype(DXFManager dxf, GraphicsObject e, DrawControlManager dcm, int pen,
            double ef, double nf, double et, double nt, bool fromPoint, int symix, bool BitmapNotScreen)
        {
            File_MCD.MCsymbol sym = GetSymbol(symix - 1, true, true);
            if (sym == null)
            {
                return false;
            }
            double bearr = 0, ht = 0;
            double brkrad = (float)sym.drawing_break_rad();
            double scale = dcm.PlotOrDrawTextScale; // At least the scale applies regardless.
            SurveyMaths.polar((et - ef), (nt - nf), ref bearr, ref ht);
            double numLines = (uint)Math.Ceiling(ht / scale / brkrad);
            double kscale = scale / 1000d;
            double ntscale = kscale * (brkrad * 1000d);
            // Above 900 repeats the count is halved and the step doubled, so the same length is
            // covered with fewer pattern copies.
            while (numLines > 900)
            {
                numLines /= 2;
                ntscale *= 2;
            }
            // A zero-length line still draws one copy of the pattern.
            if (numLines < 1)
            {
                numLines = 1;
            }
            float[] pts = new float[6];
            double r = 0, brg = 0, x = 0, y = 0, xx = 0, yy = 0, x2 = 0, y2 = 0;
            uint lastLine = ((uint)numLines) - 1;
            bool needBreak = false;
            // The original start is kept here because ef and nf advance with each repeat and the
            // last repeat is measured against this point.
            double etc = ef, ntc = nf;
            for (uint j = 0; j < (uint)numLines; j++)
            {
                x = 0; y = 0; xx = 0; yy = 0; x2 = 0; y2 = 0;
                foreach (File_MCD.MClinesym line in sym.lines)
                {
                    line.GetPointsF(pts);
                    // polar gives the pattern point's bearing in r and its distance in brg; coord
                    // then rotates that point by the line bearing and scales it by kscale before
                    // it is offset from the current start.
                    SurveyMaths.polar(pts[0], pts[1], ref r, ref brg);
                    SurveyMaths.coord(bearr + r, brg * kscale, ref x, ref y);
                    SurveyMaths.polar(pts[2], pts[3], ref r, ref brg);
                    SurveyMaths.coord(bearr + r, brg * kscale, ref xx, ref yy);
                    x += ef; y += nf;
                    xx += ef; yy += nf;
                    // don't allow intersections of the entity length; this stops overshooting the entity.
                    // ie. assume a line entity is passed, which must contain all the linetypes,
                    // and an angle/brkrad don't satisfy length exactly, then just draw one more
                    // only if it do not go pass the entity. 
                    if (j == lastLine)
                    {
                        if (SurveyMaths.distance(x, y, etc, ntc) < ht)
                        {
                            if (SurveyMaths.distance(xx, yy, etc, ntc) > ht)
                            {
                                double am = ht - SurveyMaths.distance(xx, yy, etc, ntc);
                                SurveyMaths.coordAddition(bearr + r, am, ref xx, ref yy);
                                needBreak = true;// flag to break 
                            }
                            DrawingToolsEx.DrawSymbolComponent(dxf, e, dcm, pen, x, y, xx, yy, fromPoint, BitmapNotScreen);
                        }
                    }
                    else
                    {
                        DrawingToolsEx.DrawSymbolComponent(dxf, e, dcm, pen, x, y, xx, yy, fromPoint, BitmapNotScreen);
                    }
                    if (needBreak)
                    {
                        break;
                    }
                }
                if (needBreak)
                {
                    break;
                }
                x = 0; y = 0; xx = 0; yy = 0; x2 = 0; y2 = 0;
                // Arcs are not clipped: in the last repeat they are drawn in full unless a line
                // segment has already ended the loop.
                foreach (File_MCD.MCarcsym arc in sym.arcs)
                {
                    arc.GetPointsFArray(pts);
                    SurveyMaths.polar(pts[0], pts[1], ref r, ref brg);
                    SurveyMaths.coord(bearr + r, brg * kscale, ref x, ref y);
                    SurveyMaths.polar(pts[2], pts[3], ref r, ref brg);
                    SurveyMaths.coord(bearr + r, brg * kscale, ref xx, ref yy);
                    SurveyMaths.polar(pts[4], pts[5], ref r, ref brg);
                    SurveyMaths.coord(bearr + r, brg * kscale, ref x2, ref y2);
                    x += ef; y += nf;
                    xx += ef; yy += nf;
                    x2 += ef; y2 += nf;
                    DrawingToolsEx.DrawSymbolComponent(dxf, e, dcm, pen, x, y, xx, yy, x2, y2, fromPoint, BitmapNotScreen);
                    if (needBreak)
                    {
                        break;
                    }
                }
                // et and nt are reused here as the step vector, since the real end point was
                // already reduced to bearr and ht.
                SurveyMaths.coord(bearr, ntscale, ref et, ref nt);
                ef += et;
                nf += nt;
                if (needBreak || j > 10000)
                {
                    break;
                }
            }
            return true;
        }

        /// <summary>
        /// Bends a linestyle's pattern around the arc from fpt to tpt about the centre cpt; symix
        /// is one-based and an unknown linestyle draws nothing. The arc length sets the number of
        /// repeats, and each repeat places every pattern point by bearing and radius from the
        /// centre before stepping the bearing by an equal share of the sweep.
        /// </summary>
        public void DrawArcLinetype(DXFManager dxf, GraphicsObject e, DrawControlManager dcm, int pen, PointD fpt,
            PointD tpt, PointD cpt, bool fromPoint, int symix, bool BitmapNotScreen)
        {
            File_MCD.MCsymbol sym = GetSymbol(symix - 1, true, true);
            if (sym == null)
            {
                return;
            }
            double r = 0, bearrfc = 0, dist = 0, temp = 0, ignore = 0, opp = 0;
            SurveyMaths.polar(fpt, cpt, ref bearrfc, ref dist);
            SurveyMaths.polar(tpt, cpt, ref r, ref dist);
            SurveyMaths.polar(tpt, fpt, ref opp, ref temp);
            double sweep = SurveyMaths.degrees(bearrfc - r);
            double arclen = 0;
            // A zero chord between the end points means a full circle, so the length is the whole
            // circumference. Otherwise it is the sweep's share of it: radius 10 and a 90 degree
            // sweep give 90*2*PI*10/360, about 15.71.
            if (SurveyMaths.iszero(temp))
            {
                arclen = dist * 2 * Math.PI;
            }
            else
            {
                arclen = sweep * 2 * Math.PI * dist / 360;
            }
            // A zero sweep is treated as a full turn; arclen was already computed above, so this
            // only affects the bearing step.
            if (SurveyMaths.iszero(sweep))
            {
                sweep = 360;
            }
            double halfRad = 57.29577951308232;
            double brkrad = (float)sym.drawing_break_rad();
            double scale = dcm.PlotOrDrawTextScale;
            // There is no lower limit here, so a zero-length arc gives zero repeats and nothing is
            // drawn.
            double numLines = (uint)Math.Ceiling(arclen / scale / brkrad);
            double kscale = scale / 1000d;
            // Above 500 repeats the count is halved and kscale doubled, which enlarges the pattern
            // geometry so that fewer copies cover the arc.
            while (numLines > 500)
            {
                numLines /= 2;
                kscale *= 2;
            }

            float[] pts = new float[6];
            double around = 0, brg = 0, x = 0, y = 0,
                xx = 0, yy = 0, x2 = 0, y2 = 0, dlt = 0;

            for (uint j = 0; j < (uint)numLines; j++)
            {
                foreach (File_MCD.MClinesym line in sym.lines)
                {
                    line.GetPointsF(pts);
                    x = 0; y = 0;
                    xx = 0; yy = 0;
                    x2 = 0; y2 = 0;
                    // perpoffs resolves the pattern point into two values. One, scaled by kscale
                    // and divided by the radius, becomes an angle subtracted from the current
                    // bearing. The other, scaled by kscale, shortens the radius.
                    dlt = SurveyMaths.perpoffs(pts[0], pts[1], 0, 0, 0,
                        brkrad, ref ignore, ref brg, ref around);
                    double rc = (ignore * kscale / dist) * halfRad;
                    SurveyMaths.coord(bearrfc - (rc), (dist - (dlt * kscale)), ref x, ref y);
                    dlt = SurveyMaths.perpoffs(pts[2], pts[3], 0, 0, 0,
                        brkrad, ref ignore, ref brg, ref around);
                    rc = (ignore * kscale / dist) * halfRad;
                    SurveyMaths.coord(bearrfc - (rc), (dist - (dlt * kscale)), ref xx, ref yy);
                    x += cpt.X; y += cpt.Y;
                    xx += cpt.X; yy += cpt.Y;
                    DrawingToolsEx.DrawSymbolComponent(dxf, e, dcm, pen, x, y, xx, yy, fromPoint, BitmapNotScreen);
                }
                foreach (File_MCD.MCarcsym arc in sym.arcs)
                {
                    arc.GetPointsFArray(pts);
                    x = 0; y = 0;
                    xx = 0; yy = 0;
                    x2 = 0; y2 = 0;
                    dlt = SurveyMaths.perpoffs(pts[0], pts[1], 0, 0, 0,
                        brkrad, ref ignore, ref brg, ref around);
                    double rc = (ignore * kscale / dist) * halfRad;
                    SurveyMaths.coord(bearrfc - (rc), (dist - (dlt * kscale)), ref x, ref y);
                    dlt = SurveyMaths.perpoffs(pts[2], pts[3], 0, 0, 0,
                        brkrad, ref ignore, ref brg, ref around);
                    rc = (ignore * kscale / dist) * halfRad;
                    SurveyMaths.coord(bearrfc - (rc), (dist - (dlt * kscale)), ref xx, ref yy);
                    dlt = SurveyMaths.perpoffs(pts[4], pts[5], 0, 0, 0,
                        brkrad, ref ignore, ref brg, ref around);
                    rc = (ignore * kscale / dist) * halfRad;
                    SurveyMaths.coord(bearrfc - (rc), (dist - (dlt * kscale)), ref x2, ref y2);
                    x += cpt.X; y += cpt.Y;
                    xx += cpt.X; yy += cpt.Y;
                    x2 += cpt.X; y2 += cpt.Y;
                    DrawingToolsEx.DrawSymbolComponent(dxf, e, dcm, pen, x, y, xx, yy, x2, y2, fromPoint, BitmapNotScreen);
                }
                // Moves the bearing back by one repeat's share of the sweep, so the copies advance
                // around the arc from the start point.
                bearrfc -= (float)sweep / numLines;
                if (j > 10000)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Without the code's scale, the factor is the plot or draw text scale divided by 1000;
        /// with it, the factor is the scale read from the code. While DGS is active and not
        /// plotting, the factor is replaced by the fixed symbol height, times the code scale when
        /// scale is true. For example, a fixed height of 3 and a code scale of 2 give 6.
        /// </summary>
        public static float GetSymbolScaleFactor(DrawControlManager dcm, bool scale, string code)
        {
            string newc = "";
            float fscale = 1f;
            if (!scale)
            {
                fscale = dcm.PlotOrDrawTextScale / 1000;
            }
            else
            {
                fscale = File_MCD.MCDtools.SymbolCodeScale(code, ref newc);
            }
            if (dcm.DGS != null && dcm.DGS.active && !dcm.PlotActive)
            {
                fscale = dcm.GetFixedSymbolHeight();
                if (scale)
                {
                    fscale *= File_MCD.MCDtools.SymbolCodeScale(code, ref newc);
                }
            }
            return fscale;
        }

        /// <summary>
        /// Returns false when no draw area is set, instead of reading through a null reference.
        /// </summary>
        public bool IsDgs
        {
            get
            {
                if (dac == null) { return false; }
                return dac.IsDgs;
            }
        }
    }
}
