/*
 * Keeps an in-memory catalogue of symbol and linestyle definition files found on disk, and draws
 * symbols and linestyles taken from that catalogue or from the current job. Four sorted
 * dictionaries share one key scheme (extension, separator, cleaned name), so each definition sits
 * at the same key in all of them. Load clears one extension with RemoveAll and refills it through
 * AddSymbol. GetSymbol asks the job for a definition by name first and falls back to the catalogue
 * and the file only when the job has none. The drawing methods turn a definition's line and arc
 * pieces into offsets from an insertion point, or into repeats along a line or arc, and pass each
 * piece to DrawingToolsEx.DrawSymbolComponent. Methods that use dac do not check it for null, so
 * the draw-area constructor or SetDac must run before them.
 */
using Base;
using Base.Drawing;
using File_MCD;
using JaltaRa;
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using Base.Images;

namespace DrawTools
{
	public class SymbolManager : IDisposable
	{
		/// <summary>
		/// Joins extension and name in every dictionary key, e.g. "sym" and "TREE" give
		/// "sym:::TREE"; Count, RemoveAll and the listing methods select one type by matching this
		/// prefix.
		/// </summary>
		private const string prefixSep = ":::";
		private const string SYMBOL_EXTENSION = "sym";
		private const string LINETYPE_EXTENSION = "lin";
		/// <summary>
		/// Extra bound on the repeat loops of DrawLinetype and DrawArcLinetype, checked after each
		/// repeat has been drawn.
		/// </summary>
		private const uint FOR_LIMIT = 10000;

		private bool disposed;
		private DrawAreaControl dac;
		private CommonSettings.CurrentSettings pgmset;
		/// <summary>
		/// Key to cleaned display name; GetSymbols and GetImages use it to find the entries of one
		/// extension.
		/// </summary>
		public SortedDictionary<string,string> SymbolList;
		/// <summary>
		/// Key to the whole text of the definition file, or an empty string when the file was
		/// missing or access to it was denied.
		/// </summary>
		public SortedDictionary<string,string> SymbolEntityList;
		/// <summary>
		/// Key to the full path of the definition file.
		/// </summary>
		public SortedDictionary<string,string> SymbolPathList;
		/// <summary>
		/// Key to the layer name that the list code manager gives for the cleaned name.
		/// </summary>
		public SortedDictionary<string,string> SymbolLayerNamesList;
		/// <summary>
		/// Once cleared, access errors in AddSymbol and GetSymbol are ignored silently for the life
		/// of the instance; Clear does not reset it.
		/// </summary>
		private bool showError = true;
		/// <summary>
		/// Last folder each type was loaded from: slot 0 for symbols, slot 1 for linestyles, as
		/// chosen by GetExtensionIndex.
		/// </summary>
		private string[] _lastPathsUsed = new string[2] {"",""};
	    
		#region Constructors and Cleanup
		public SymbolManager()
		{
			// Creating the dictionaries here lets every later method use them without null checks;
			// dac stays null until a draw area is given.
			Clear(true);
		}
		
		public SymbolManager(DrawAreaControl drawarea) : this()
		{
			dac = drawarea;
			// Settings are taken from the application that owns the draw area; SetDac does the
			// same when the area changes.
			pgmset = drawarea.GetApp().PgmSet;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		
		/// <summary>
		/// Close runs only on the first call made with disposing true, and disposed is set either
		/// way, so repeated calls do nothing.
		/// </summary>
		private void Dispose(bool disposing)
		{
			if (!this.disposed)
			{
				if (disposing)
				{
					Close();
				}
			}
			disposed = true;
		}
		
		public void Close()
		{
			try
			{
				// Clear(false) empties the dictionaries but keeps them, so the manager can still
				// be used after Close; any exception is swallowed.
				Clear();
			}
			catch
			{
			}
		}
		#endregion

		public void Clear()
		{
			Clear(false);
		}
		
		/// <summary>
		/// Linear scan over the catalogue keys, e.g. "lin" counts only the linestyle entries and
		/// ignores "sym:::" keys.
		/// </summary>
		public int Count(string ext)
		{
			string key = ext + prefixSep;
			int result = 0;
			foreach(string sk in SymbolList.Keys)
			{
				if (sk.StartsWith(key))
				{
					result++;
				}
			}
			return result;
		}
		
		/// <summary>
		/// With create true, any missing dictionary is allocated before all are emptied; with
		/// false, only existing ones are emptied. Both reset the remembered folders, so the next
		/// Load(symtype) rescans even for DGS jobs.
		/// </summary>
		public void Clear(bool create)
		{
			if (create)
			{
				if (SymbolList == null)
				{
					SymbolList = new System.Collections.Generic.SortedDictionary<string,string>();
				}
				if (SymbolEntityList == null)
				{
					SymbolEntityList = new System.Collections.Generic.SortedDictionary<string,string>();
				}
				if (SymbolPathList == null)
				{
					SymbolPathList = new System.Collections.Generic.SortedDictionary<string,string>();
				}
				if (SymbolLayerNamesList == null)
				{
					SymbolLayerNamesList = new System.Collections.Generic.SortedDictionary<string,string>();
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
			_lastPathsUsed[0] = "";
			_lastPathsUsed[1] = "";
		}

		public void SetDac(DrawAreaControl data)
		{
			dac = data;
			pgmset = dac.GetApp().PgmSet;
		}

		/// <summary>
		/// Any type other than SYMBOL or LINESTYLE falls back to the symbol extension.
		/// </summary>
		public string GetExtension(MC_Constants.SymbolType type)
		{
			if (type == MC_Constants.SymbolType.SYMBOL)
			{
				return SYMBOL_EXTENSION;
			}
			else if (type == MC_Constants.SymbolType.LINESTYLE)
			{
				return LINETYPE_EXTENSION;
			}
			return SYMBOL_EXTENSION;
		}
		
		/// <summary>
		/// The returned index is the slot in _lastPathsUsed and uses the same fallback as
		/// GetExtension.
		/// </summary>
		public int GetExtensionIndex(MC_Constants.SymbolType type)
		{
			if (type == MC_Constants.SymbolType.SYMBOL)
			{
				return 0;
			}
			else if (type == MC_Constants.SymbolType.LINESTYLE)
			{
				return 1;
			}
			return 0;
		}
		
		/// <summary>
		/// Load(symtype) records its folder here so that DGS jobs can skip rescanning.
		/// </summary>
		public void SetPathUsed(string path, MC_Constants.SymbolType type)
		{
			_lastPathsUsed[GetExtensionIndex(type)] = path;
		}
		
		public string GetPathUsed(MC_Constants.SymbolType type)
		{
			return _lastPathsUsed[GetExtensionIndex(type)];
		}
		
		public bool IsPathUsedSet(MC_Constants.SymbolType type)
		{
			// An empty folder counts as unset, so a load that found nothing is tried again next
			// time.
			return !String.IsNullOrEmpty(_lastPathsUsed[GetExtensionIndex(type)]);
		}
		
		/// <summary>
		/// symix is one-based and converted to the job's zero-based index. The result is 0 when the
		/// point or symbol is missing. With DGS active, the factor comes from GetSymbolScaleFactor
		/// with scale false and is multiplied by 1000. Otherwise an unscaled symbol uses the plot
		/// or text scale, and a scaled one uses its code scale converted to millimetres. Example:
		/// break radius 0.5 and scale 500 give 250 on the non-DGS path, and 0.5 * 0.5 * 1000 = 250
		/// on the DGS path while plotting.
		/// </summary>
		public float GetSymbolBreakRadius(DrawControlManager dcm, int symix, uint ptno)
		{
			float result = 0;
			MCfilept pt = dac.mcd.GetFilePoint(ptno);
			if (pt != null)
			{
				float scale = 1;
				MCsymbol sym = GetSymbol(symix - 1);
				if (sym != null)
				{
					if (dcm.DGS != null && dcm.DGS.active)
					{
						scale = GetSymbolScaleFactor(dcm, false, pt.code);
						result = sym.drawing_break_rad() * scale * 1000;
					}
					else
					{
						if (!sym.scale)	// If it's not setup to scale, then use the actual drawing scale 
						{
							scale = dcm.PlotOrDrawTextScale;
						}
						else
						{
							scale = MCDtools.SymbolCodeScale(pt.code) * (float)dac.MILLIMETRE_CONVERT;
						}
						result = sym.drawing_break_rad() * scale;
					}
				}
			}
			return result;
		}
		
		public MCsymbol GetSymbol(int ix)
		{
			return GetSymbol(ix, true, false);
		}
		
		/// <summary>
		/// Returns null when fromJob is false or ix is negative; otherwise ix is a zero-based index
		/// into the job's linestyle table or its symbol table.
		/// </summary>
		public MCsymbol GetSymbol(int ix, bool fromJob, bool linestyle)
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
		/// Looks up the catalogue by the upper-cased name, so it finds only entries whose stored
		/// key name matches that form; the returned entity carries index -1 and the file path.
		/// </summary>
		public ControlBase.ListEntityBase GetNewSymbol(MC_Constants.SymbolType type, string name)
		{
			string key = GetExtension(type) + prefixSep + name.ToUpper();
			if (SymbolPathList.ContainsKey(key))
			{
				return new ControlBase.ListEntityBase(-1, name, SymbolPathList[key]);
			}
			return null;
		}
		
		public MCsymbolfile GetSymbol(MC_Constants.SymbolType type, string name)
		{
			int ix = -1;
			return GetSymbol(type, name, ref ix);
		}
		
		/// <summary>
		/// The job is tried first, and ix receives its index or a negative value. When the job has
		/// no such symbol, the catalogue for this type is rebuilt from the document's folder and
		/// the symbol is read from its file. The result is given the requested name. It stays null
		/// when neither source has the symbol or access is denied. Other exceptions from reading
		/// the file reach the caller.
		/// </summary>
		public MCsymbolfile GetSymbol(MC_Constants.SymbolType type, string name, ref int ix)
		{
			MCsymbolfile result = null;
			ix = dac.MCDMng.GetSymbolIndex(type, name);
			if (ix > -1)
			{
				MCsymbol src = GetSymbol(ix, true, type == MC_Constants.SymbolType.LINESTYLE);
				if (src != null)
				{
					result = new MCsymbolfile();
					// Copy to a MCsymbolfile.
					result.Copy(src);
				}
			}
			
			if (result == null)
			{
				// An empty path makes Load search beside the document, and it replaces every entry
				// of this extension on each call that misses in the job.
				Load(GetExtension(type), "");
				ControlBase.ListEntityBase newSym = GetNewSymbol(type, name);
				if (newSym != null)
				{
					if (File.Exists(newSym.LongName))
					{
						try
						{
							result = new MCsymbolfile(newSym.LongName);
						}
						catch (System.UnauthorizedAccessException ex)
						{
							if (showError)	// Only show the error once.
							{
								showError = false;	// Only show it once, otherwise it just keeps on popping up multiple times.
								dac.GetApp().Show("Load Symbol Error: " + ex.Message);
							}
						}
						if (result != null)
						{
							result.name = name;
						}
					}
				}
			}
			return result;
		}
		
		// Return a Dictionary of symbol names and the path to where they are located
		public Dictionary<string,string> GetSymbols(MC_Constants.SymbolType type, string ext, bool fromJob, string pathForUpdate)
		{
			Dictionary<string,string> results = new Dictionary<string, string>(100);
			if (!fromJob)
			{
				string key = ext + prefixSep;
				foreach(string sk in SymbolList.Keys)
				{
					if (sk.StartsWith(key))
					{
						string symbol = SymbolList[sk];
						if (!string.IsNullOrEmpty(symbol) && SymbolPathList.ContainsKey(sk) && !results.ContainsKey(symbol))
						{
							results.Add(symbol, SymbolPathList[sk]);
						}
					}
				}
			}
			else
			{
				string[] syms = dac.mcd.GetAllSymbols(type, true);
				if (syms != null)
				{
					foreach(string sk in syms)
					{
						if (!results.ContainsKey(sk))
						{
							results.Add(sk, Path.Combine(pathForUpdate, sk + "." + ext));
						}
					}
				}
			}
			return results;
		}
		
		public string GetLayerNameFromCode(string code)
		{
			// Always searches symbol keys and uses the code unchanged, without the cleaning
			// AddSymbol applies; an unknown code is returned as its own layer name.
			string key = GetExtension(MC_Constants.SymbolType.SYMBOL) + prefixSep + code;
			if (SymbolLayerNamesList.ContainsKey(key))
			{
				return SymbolLayerNamesList[key];
			}
			return code;
		}
		
		/// <summary>
		/// The key is prefix plus the cleaned name. Existing entries are overwritten in all four
		/// dictionaries, so a second file with the same cleaned name leaves one entry that holds
		/// the last path. The file is read whole into the entity text; a missing file or denied
		/// access leaves that text empty.
		/// </summary>
		private void AddSymbol(string prefix, string Name, string path, ListCodeSelectionManager listCodesManager)
		{
			Name = CommonSettings.CStools.GetValidName(Name, true);
			
			string name = prefix + Name;
			
			string entity = "";
			if (SymbolList.ContainsKey(name))
			{
				SymbolList[name] = Name;
			}
			else
			{
				SymbolList.Add(name, Name);
			}
			if (SymbolPathList.ContainsKey(name))
			{
				SymbolPathList[name] = path;
			}
			else
			{
				SymbolPathList.Add(name, path);
			}
			// A missing file still gets name, path and layer entries, with empty entity text.
			if (File.Exists(path))
			{
				try
				{
					using (StreamReader sr = new StreamReader(path))
					{
						entity = sr.ReadToEnd();
						sr.Close();
					}
				}
				catch(System.UnauthorizedAccessException ex)
				{
					if (showError)	// Only show the error once.
					{
						showError = false;	// Only show it once, otherwise it just keeps on popping up multiple times.
						dac.GetApp().Show("Load Symbol Error: " + ex.Message);
					}
				}
			}
			if (SymbolEntityList.ContainsKey(name))
			{
				SymbolEntityList[name] = entity;
			}
			else
			{
				SymbolEntityList.Add(name,entity);
			}
			
			string listlayername = listCodesManager.GetCodeLayername(Name);
			if (SymbolLayerNamesList.ContainsKey(name))
			{
				SymbolLayerNamesList[name] = listlayername;
			}
			else
			{
				SymbolLayerNamesList.Add(name, listlayername);
			}
		}

		public string Load(MC_Constants.SymbolType symtype)
		{
			// A DGS job reuses the first successful scan of this type; any other document rescans
			// on every call.
			if (IsDgs && IsPathUsedSet(symtype))
			{
				return GetPathUsed(symtype);	// For DGS jobs we only need to load the Symbols or Linestyles ONCE.
			}
			// A null path makes the overload below search the folders tied to the document.
			string result = Load(GetExtension(symtype), null);
			SetPathUsed(result, symtype);
			return result;
		}
		
		// Load a symbols. Returns the path it was loaded from.
		public string Load(string ext, string path)
		{
			string result = "";
			// One list code manager per load supplies the layer name of every entry added below.
			ListCodeSelectionManager listCodesManager = ListCodeSelectionManager.CreateListCodeSelectionManager(dac);
			RemoveAll(ext);
			string prefix = ext + prefixSep;
			if (String.IsNullOrEmpty(path))
			{
				// Look for any support file in the same directory as the document.
				string[] paths = Utility.FindAllSupportFiles(dac, ext, dac.DocMng.FileName);
				if (paths != null)
				{
					foreach(string s in paths)
					{
						AddSymbol(prefix, Path.GetFileNameWithoutExtension(s), s, listCodesManager);
						if (String.IsNullOrEmpty(result))
						{
							result = Path.GetDirectoryName(s);
						}
					}
				}
				else
				{
					result = Utility.FindSupportPath(dac, dac.DocMng.FileName);
				}
			}
			else if (Directory.Exists(path))
			{
				result = path;
				// Extensions are compared after upper-casing, so "TREE.Sym" matches "sym"; only
				// the top level of the folder is searched.
				string dotExt = "." + ext.ToUpper();
				foreach(string fi in Directory.GetFiles(path))
				{
					if (Path.GetExtension(fi).ToUpper() == dotExt)
					{
						AddSymbol(prefix, Path.GetFileNameWithoutExtension(fi), fi, listCodesManager);
					}
				}
			}
			return result;
		}

		public void RemoveAll(string ext)
		{
			string key = ext + prefixSep;
			// Keys are collected first because removing entries while enumerating
			// SortedDictionary.Keys throws.
			ArrayList matches = new ArrayList();
			foreach(string sk in SymbolList.Keys)
			{
				if (sk.StartsWith(key))
				{
					matches.Add(sk);
				}
			}
			try
			{
				foreach(string s in matches)
				{
					SymbolList.Remove(s);
					SymbolEntityList.Remove(s);
					SymbolPathList.Remove(s);
					SymbolLayerNamesList.Remove(s);
				}
			}
			catch
			{
				// Just for safety.
				Clear(true);
			}
		}
		
		// Return a Dictionary of symbol names and images 
		public Dictionary<string,BitmapObject> GetImages(Size window, MC_Constants.SymbolType type, string ext, PenManager penMng, int penIX, bool fromJob)
		{
			Dictionary<string,BitmapObject> results = new Dictionary<string, BitmapObject>();
			BitmapObject bitmap = ImageTools.GetBitmapObject(window.Width, window.Height);
			DrawControlManager dcm = new DrawControlManager(dac.DcmMng, bitmap, new MCheader());
			dcm.DrawConsoleNow = true;
			dcm.RotateYAxis = true;
			// A single definition object is reused: it is filled from the cached file text or
			// copied from the job symbol on each pass.
			MCsymbolfile sym = new MCsymbolfile();
			float planScale = 0;
			float scale = 0;
			// Both scales feed GetDisplayScale, which sizes each preview.
			dcm.GetDrawingExtents(out planScale, out scale);
			PointD pt = new PointD(window.Width/2.0, window.Height/2.0);
			if (type == MC_Constants.SymbolType.LINESTYLE)
			{
				pt.X = 0;
				dcm.SetRotation(90, pt.X, pt.Y);
			}
			
			if (!fromJob)
			{
				string key = ext + prefixSep;
				foreach(string sk in SymbolList.Keys)
				{
					if (sk.StartsWith(key))
					{
						string symbol = SymbolList[sk];
						if (!string.IsNullOrEmpty(symbol))
						{
							using (GraphicsObject e = Platform.GetGraphics(bitmap, GraphicsObject.StatisticsSubject(GraphicsObject.StatisticsSource.SYMBOLMNG)))
							{
								e.SetPens(penMng);
								sym.Update(SymbolEntityList[sk]);
								if (type == MC_Constants.SymbolType.LINESTYLE)
								{
									DrawLinetype(e, dcm, penIX, sym, pt, true, sym.GetDisplayScale(planScale, scale, true), true);
								}
								else
								{
									DrawPointSymbol(e, dcm, penIX, sym, pt, true, sym.GetDisplayScale(planScale, scale), true);
								}
							}
							if (!sym.Deleted && !results.ContainsKey(symbol))
							{
								results.Add(symbol, bitmap);
							}
							bitmap = ImageTools.GetBitmapObject(window.Width, window.Height);
						}
					}
				}
			}
			else
			{
				ArrayList list = dac.mcd.GetAllActiveSymbols(type);
				foreach (MCsymbol sym2 in list)
				{
					using (GraphicsObject e = Platform.GetGraphics(bitmap, GraphicsObject.StatisticsSubject(GraphicsObject.StatisticsSource.SYMBOLMNG)))
					{
						e.SetPens(penMng);
						sym.Copy(sym2);
						if (type == MC_Constants.SymbolType.LINESTYLE)
						{
							DrawLinetype(e, dcm, penIX, sym, pt, true, sym.GetDisplayScale(planScale, scale, true), true);
						}
						else
						{
							DrawPointSymbol(e, dcm, penIX, sym, pt, true, sym.GetDisplayScale(planScale, scale), true);
						}
					}
					if (!sym.Deleted && !results.ContainsKey(sym2.name))
					{
						results.Add(sym2.name, bitmap);
					}
					bitmap = ImageTools.GetBitmapObject(window.Width, window.Height);
				}
				list.Clear();
			}
			
			if (bitmap != null)
			{
				bitmap.Dispose();
			}
			
			return results;
		}

	    #region Draw Symbols/Linestyles
		// Get a list of drawn entities found in the symbol definition
		public ArrayList GetDrawnEntities(MCsymbolfile sym, PointD fpt, float scale)
		{
			ArrayList result = new ArrayList(20);
			if (sym != null)
			{
				double dx = fpt.X;
				double dy = fpt.Y;
				float[] pts = new float[6]; // dx,dy,tx,ty,bx,by
				double ex = 0;
				double ey = 0;
				double tx = 0;
				double ty = 0;
				double bx = 0;
				double by = 0;

				foreach (MClinesymfile l in sym.lines)
				{
					l.GetPointsF(pts, scale);
					ex = dx + pts[0];
					ey = dy + pts[1];
					tx = dx + pts[2];
					ty = dy + pts[3];
					DrawLine entity = new DrawLine(dac, ex, ey, tx, ty);
					result.Add(entity);
				}
				foreach (MCarcsymfile a in sym.arcs)
				{
					a.GetPointsFArray(pts, scale);
					ex = dx + pts[0];
					ey = dy + pts[1];
					tx = dx + pts[2];
					ty = dy + pts[3];
					bx = dx + pts[4];
					by = dy + pts[5];
					Draw2PointArc entity = new Draw2PointArc(dac, ex, ey, tx, ty, bx, by);
					result.Add(entity);
				}
			}
			return result;
		}
		
		// Draw a point symbol
		public bool DrawPointSymbol(DXFManager dxf, GraphicsObject e, DrawControlManager dcm, int pen, int symbolFileIndex, uint ptno, bool BitmapNotScreen)
		{
			MCsymbol sym = GetSymbol(symbolFileIndex-1);
			if (dcm.IsDGS && App.AppManager.IsPointDrawZeroSymbolOnly && sym != null && !MC_Constants.IsDGSZeroCode(sym.name))
			{
				return false;
			}
			MCfilept pt = dac.MCDMng.GetFilePoint(ptno);
			return (sym != null && pt != null && DrawingToolsEx.DrawPointSymbol(dxf, e, dcm, pen, sym, pt.code, pt.GetPointD(), true, BitmapNotScreen));
		}

		// Draw a point symbol
		public bool DrawPointSymbol(DXFManager dxf, GraphicsObject e, DrawControlManager dcm, int pen, int symRealIndex, PointD worldPoint, bool BitmapNotScreen)
		{
			MCsymbol sym = GetSymbol(symRealIndex);
			return (sym != null && DrawingToolsEx.DrawPointSymbol(dxf, e, dcm, pen, sym, "", worldPoint, true, BitmapNotScreen));
		}
		
		// Plot an engineering point symbol
		public void PlotInsertPointSymbol(DXFManager dxf, DrawControlManager dcm, MCsymbolfile sym, PointD fpt, PointD origin, float rotation)
		{
			if (!SurveyMaths.iszero(rotation))
			{
				MatrixManager mm = Platform.GetMatrixManager(0, 0, rotation);
				mm.TransformPoint(ref fpt.X, ref fpt.Y);
			}
			fpt.X += origin.X;
			fpt.Y += origin.Y;
			
			// We need to transform these points first. We can't transform them in the DrawingTook function.
			// Always transform any permanent points before using them.
			dcm.TransformPoint(fpt);
			dxf.DxfInsert(sym.name, fpt);	// fpt is 'ef,nf'
		}

		// Plot an engineering point symbol (not on BitmapObject)
		public void PlotPointSymbol(DXFManager dxf, GraphicsObject e, DrawControlManager dcm, int pen, MCsymbolfile sym, PointD fpt, PointD origin, float scale, float rotation)
		{
			if (!SurveyMaths.iszero(rotation))
			{
				MatrixManager mm = Platform.GetMatrixManager(0, 0, rotation);
				mm.TransformPoint(ref fpt.X, ref fpt.Y);
			}
			fpt.X += origin.X;
			fpt.Y += origin.Y;
			ArrayList entities = GetDrawnEntities(sym, fpt, scale);
			foreach (Entity en in entities)
			{
				// Only use the dxf if it's not null.
				if (dxf != null)
				{
					en.Draw(dxf, e, dcm, pen, true);
				}
				else
				{
					en.Draw(e, dcm, pen);
				}
			}
		}

		// Draws a point symbol
		public void DrawPointSymbol(GraphicsObject e, DrawControlManager dcm, int pen, MCsymbolfile sym, PointD fpt, bool fromPoint, float scale, bool BitmapNotScreen)
		{
			if (sym != null)
			{
				double dx = fpt.X;
				double dy = fpt.Y;
				float[] pts = new float[6]; // dx,dy,tx,ty,bx,by
				double ex = 0;
				double ey = 0;
				double tx = 0;
				double ty = 0;
				double bx = 0;
				double by = 0;

				foreach (MClinesymfile l in sym.lines)
				{
					l.GetPointsF(pts, scale);
					ex = dx + pts[0];
					ey = dy + pts[1];
					tx = dx + pts[2];
					ty = dy + pts[3];
					DrawingToolsEx.DrawSymbolComponent(null, e, dcm, pen, ex, ey, tx, ty, fromPoint, BitmapNotScreen);
				}
				foreach (MCarcsymfile a in sym.arcs)
				{
					a.GetPointsFArray(pts, scale);
					ex = dx + pts[0];
					ey = dy + pts[1];
					tx = dx + pts[2];
					ty = dy + pts[3];
					bx = dx + pts[4];
					by = dy + pts[5];
					DrawingToolsEx.DrawSymbolComponent(null, e, dcm, pen, ex, ey, tx, ty, bx, by, fromPoint, BitmapNotScreen);
				}
			}
		}

		// Draw the linetype (starting at the middle)
		public void DrawLinetype(GraphicsObject e, DrawControlManager dcm, int pen, MCsymbolfile sym, PointD fpt, bool fromPoint, float scale, bool BitmapNotScreen)
		{
			if (sym != null)
			{
				double dx = fpt.X;
				double dy = fpt.Y;
				double bd = sym.break_rad * scale * 1000.0f;
				float[] pts = new float[6]; // dx,dy,tx,ty,bx,by
				double ex = 0;
				double ey = 0;
				double tx = 0;
				double ty = 0;
				double bx = 0;
				double by = 0;
				int half = 2;
				for (int h=0;h<half;h++) // A 1/2 off.
				{
					foreach (MClinesymfile l in sym.lines)
					{
						l.GetPointsF(pts, scale);
						ex = dx + pts[0];
						ey = dy + pts[1];
						tx = dx + pts[2];
						ty = dy + pts[3];
						if (h > 0)
                        {
                            ey += bd * h;
                            ty += bd * h;
                        }
						dcm.WorldRotationOnly(ref ex, ref ey);
						dcm.WorldRotationOnly(ref tx, ref ty);
						DrawingToolsEx.DrawSymbolComponent(null, e, dcm, pen, ex, ey, tx, ty, fromPoint, BitmapNotScreen);
					}
					foreach (MCarcsymfile a in sym.arcs)
					{
						a.GetPointsFArray(pts, scale);
						ex = dx + pts[0];
						ey = dy + pts[1];
						tx = dx + pts[2];
						ty = dy + pts[3];
						bx = dx + pts[4];
						by = dy + pts[5];
						if (h > 0)
                        {
                            ey += bd * h;
                            ty += bd * h;
                            by += bd * h;
                        }
						dcm.WorldRotationOnly(ref ex, ref ey);
						dcm.WorldRotationOnly(ref tx, ref ty);
						dcm.WorldRotationOnly(ref bx, ref by);
						DrawingToolsEx.DrawSymbolComponent(null, e, dcm, pen, ex, ey, tx, ty, bx, by, fromPoint, BitmapNotScreen);
					}
				}
			}
		}
		
		/// <summary>
		/// symix is a one-based linestyle index; false means the job has no such linestyle. The
		/// pattern repeats from (ef,nf) toward (et,nt), one copy every increment. The last copy is
		/// cut at the end point.
		/// </summary>
		public bool DrawLinetype(DXFManager dxf, GraphicsObject e, DrawControlManager dcm, int pen, double ef, double nf, double et, double nt, bool fromPoint, int symix, bool BitmapNotScreen)
		{
			MCsymbol sym = GetSymbol(symix-1, true, true);
			if (sym == null)
			{
				return false;
			}
			double bearing = 0;
			double dist = 0;
			double xinc = (float)sym.drawing_break_rad();
			double scale = dcm.PlotOrDrawTextScale;
			SurveyMaths.polar(et - ef, nt - nf, out bearing, out dist);
			// Example: length 100, scale 500 and break radius 0.002 give 100 / 500 / 0.002 = 100
			// repeats. cscale 0.5 times 2 gives an increment of 1, covering the line exactly.
			double count = (uint)Math.Ceiling(dist / scale / xinc);
			double cscale = scale/1000.0f;
			double increment = cscale * (xinc * 1000.0f);
			// Long lines are capped below 901 repeats by halving the count and doubling the
			// spacing, so the pattern is spread out, not truncated.
			while (count > 900)
			{
				count /= 2;
				increment *= 2;
			}
			if (count < 1)
			{
				count = 1;
			}
			
			float[] pts = new float[6]; // dx,dy,tx,ty,ax,ay
			double ex = 0;
			double ey = 0;
			double tx = 0;
			double ty = 0;
			double ax = 0;
			double ay = 0;
			double lx = 0;
			double ly = 0;
			
			// ci marks the last repeat, where pieces are checked against the original start point
			// (lef,lnf) and the line length.
			uint ci = (uint)count-1;
			bool breaked = false;
			double lef = ef;
			double lnf = nf;
			for(uint i=0; i<(uint)count; i++)
			{
				ex = 0;
				ey = 0;
				tx = 0;
				ty = 0;
				lx = 0;
				ly = 0;
				ax = 0;
				ay = 0;
				foreach (MClinesym l in sym.lines)
				{
					l.GetPointsF(pts);
					
					// Each offset is turned into angle and length, turned by the line bearing, and
					// its length scaled by cscale before being moved to the current repeat start.
					SurveyMaths.polar(pts[0], pts[1], out lx, out ly);
					SurveyMaths.coord(bearing + lx, ly * cscale, out ex, out ey);
					SurveyMaths.polar(pts[2], pts[3], out lx, out ly);
					SurveyMaths.coord(bearing + lx, ly * cscale, out tx, out ty);
					
					ex += ef;
					ey += nf;
					tx += ef;
					ty += nf;
					
					if (i == ci)
					{
						// On the last repeat, a piece that starts beyond the end is skipped. A
						// piece that crosses the end is clipped to the end point along the
						// bearing, and drawing then stops.
						if (SurveyMaths.distance(ex, ey, lef, lnf) < dist)
						{
							if (SurveyMaths.distance(tx, ty, lef, lnf) > dist)
							{
								double remain = dist - SurveyMaths.distance(tx, ty, lef, lnf);
								SurveyMaths.coord(bearing, dist, out tx, out ty);
								tx += lef;
								ty += lnf;
								breaked = true;
							}
							DrawingToolsEx.DrawSymbolComponent(dxf, e, dcm, pen, ex, ey, tx, ty, fromPoint, BitmapNotScreen);
						}
					}
					else
					{
						DrawingToolsEx.DrawSymbolComponent(dxf, e, dcm, pen, ex, ey, tx, ty, fromPoint, BitmapNotScreen);
					}
					if (breaked)
					{
						break;
					}
				}
				if (breaked)
				{
					break;
				}
				ex = 0;
				ey = 0;
				tx = 0;
				ty = 0;
				lx = 0;
				ly = 0;
				ax = 0;
				ay = 0;
				foreach (MCarcsym a in sym.arcs)
				{
					a.GetPointsFArray(pts);
					
					SurveyMaths.polar(pts[0], pts[1], out lx, out ly);
					SurveyMaths.coord(bearing + lx, ly * cscale, out ex, out ey);
					SurveyMaths.polar(pts[2], pts[3], out lx, out ly);
					SurveyMaths.coord(bearing + lx, ly * cscale, out tx, out ty);
					SurveyMaths.polar(pts[4], pts[5], out lx, out ly);
					SurveyMaths.coord(bearing + lx, ly * cscale, out ax, out ay);
					
					ex += ef;
					ey += nf;
					tx += ef;
					ty += nf;
					ax += ef;
					ay += nf;

					DrawingToolsEx.DrawSymbolComponent(dxf, e, dcm, pen, ex, ey, tx, ty, ax, ay, fromPoint, BitmapNotScreen);
					if (breaked)
					{
						break;
					}
				}
				// et and nt are reused as the step of one increment along the bearing, moving
				// (ef,nf) to the next repeat.
				SurveyMaths.coord(bearing, increment, out et, out nt);
				
				// Move cordinate to next symbol point
				ef += et;
				nf += nt;

				if (breaked || (i > FOR_LIMIT))
				{
					break;
				}
			}
			return true;
		}
		
		// Add extra linetype points when drawing an arc
		public void DrawArcLinetype(DXFManager dxf, GraphicsObject e, DrawControlManager dcm, int pen, PointD fpt, PointD tpt, PointD cpt, bool fromPoint, int symix, bool BitmapNotScreen)
		{
			MCsymbol sym = GetSymbol(symix-1, true, true);
			if (sym == null)
			{
				return;
			}
			
			double radFrom = 0;
			double radTo = 0;
			double rad = 0;
			double dist = 0;
			double noneed = 0;
			SurveyMaths.polar(fpt, cpt, out radFrom, out rad);
			SurveyMaths.polar(tpt, cpt, out radTo, out rad);
			SurveyMaths.polar(tpt, fpt, out noneed, out dist);
			double degree = SurveyMaths.degrees(radFrom-radTo);
			double arcDist = 0; 
			// Zero chord length means the ends meet, so the whole circumference is used, and the
			// zero sweep angle below becomes 360. Example: radius 10 gives 62.83; with scale 500
			// and break radius 0.002 that is 63 repeats, each about 5.71 degrees apart.
			if (SurveyMaths.iszero(dist))
			{
				arcDist = rad * 2 * Math.PI;
			}
			else
			{
				arcDist = (degree*2*Math.PI*rad)/360.0;
			}
			if (SurveyMaths.iszero(degree))
			{
				degree = 360;
			}
			double xinc = (float)sym.drawing_break_rad();
			double scale = dcm.PlotOrDrawTextScale;
			double count = (uint)Math.Ceiling(arcDist/scale/xinc);
			double cscale = scale/1000.0f;
			
			while (count > 500)
			{
				count /= 2;
				cscale *= 2;
			}
			
			float[] pts = new float[6]; // dx,dy,tx,ty,ax,ay
			double dx = 0;
			double dn = 0;
			double ex = 0;
			double ey = 0;
			double tx = 0;
			double ty = 0;
			double ax = 0;
			double ay = 0;
			double lx = 0;
			double ly = 0;

			for(uint i=0; i<(uint)count; i++)
			{
				foreach (MClinesym l in sym.lines)
				{
					l.GetPointsF(pts);	// ef,nf,et,nt
					dx = 0;
					dn = 0;
					ex = 0;
					ey = 0;
					tx = 0;
					ty = 0;
					lx = 0;
					ly = 0;
					ax = 0;
					ay = 0;
					
					double bearing;
					// perpoffs gives the distance along the pattern and the side offset. The
					// distance becomes an angle by dividing by the radius and multiplying by
					// 180/π, and the offset shrinks the radius.
					double offset = SurveyMaths.perpoffs(pts[0],pts[1],0,0,0,xinc,out dx,out dn,out bearing);
					double use = dx * cscale/rad*57.29577951308232;
					
					SurveyMaths.coord(radFrom-use, rad-offset*cscale, out ex, out ey);
					offset = SurveyMaths.perpoffs(pts[2],pts[3],0,0,0,xinc,out dx,out dn,out bearing);
					use = dx * cscale/rad*57.29577951308232;
					SurveyMaths.coord(radFrom-use, rad-offset*cscale, out tx, out ty);

					ex += cpt.X;
					ey += cpt.Y;
					tx += cpt.X;
					ty += cpt.Y;

					DrawingToolsEx.DrawSymbolComponent(dxf, e, dcm, pen, ex, ey, tx, ty, fromPoint, BitmapNotScreen);
				}
				foreach (MCarcsym a in sym.arcs)
				{
					a.GetPointsFArray(pts);
					
					dx = 0;
					dn = 0;
					ex = 0;
					ey = 0;
					tx = 0;
					ty = 0;
					lx = 0;
					ly = 0;
					ax = 0;
					ay = 0;
					
					double bearing;
					double offset = SurveyMaths.perpoffs(pts[0],pts[1],0,0,0,xinc,out dx,out dn,out bearing);
					double use = dx * cscale/rad*57.29577951308232;
					
					SurveyMaths.coord(radFrom-use, rad-offset*cscale, out ex, out ey);
					offset = SurveyMaths.perpoffs(pts[2],pts[3],0,0,0,xinc,out dx,out dn,out bearing);
					use = dx * cscale/rad*57.29577951308232;
					SurveyMaths.coord(radFrom-use, rad-offset*cscale, out tx, out ty);
					offset = SurveyMaths.perpoffs(pts[4],pts[5],0,0,0,xinc,out dx,out dn,out bearing);
					use = dx * cscale/rad*57.29577951308232;
					SurveyMaths.coord(radFrom-use, rad-offset*cscale, out ax, out ay);

					ex += cpt.X;
					ey += cpt.Y;
					tx += cpt.X;
					ty += cpt.Y;
					ax += cpt.X;
					ay += cpt.Y;

					DrawingToolsEx.DrawSymbolComponent(dxf, e, dcm, pen, ex, ey, tx, ty, ax, ay, fromPoint, BitmapNotScreen);
				}
				// Each repeat moves the starting bearing back by the sweep divided by the count.
				radFrom -= (float)degree/count;
				if (i > FOR_LIMIT)
				{
					break;
				}
			}
		}

		// Get the scale factor used to draw a symbol.
		public static float GetSymbolScaleFactor(DrawControlManager dcm, bool scale, string code)
		{
			string classId = "";
			float textScale = 1;
			if (!scale)	// If it's not setup to scale, then use the actual drawing scale 
			{
				textScale = dcm.PlotOrDrawTextScale / 1000.0f;
			}
			else
			{
				textScale = MCDtools.SymbolCodeScale(code, out classId);
			}

			if (dcm.DGS != null && dcm.DGS.active && ! dcm.PlotActive)
			{
				textScale = dcm.GetFixedSymbolHeight();
				if (scale)
				{
					textScale *= MCDtools.SymbolCodeScale(code, out classId);
				}
			}
			return textScale;
		}
	    #endregion Draw Symbols/Linestyles
		
		/// <summary>
		/// False when no draw area has been set; otherwise it reports the draw area's DGS state.
		/// </summary>
		public bool IsDgs
		{
			get
			{
				if (dac == null)
				{
					return false;
				}
				return dac.IsDgs;
			}
		}
	}
}
