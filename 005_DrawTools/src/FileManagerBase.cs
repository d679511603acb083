/*
 * Writes drawing and survey data out as plain text through one StreamWriter, which OpenDocument
 * creates from an explicit file name or from a path built from the document manager and the
 * program settings. The writing methods produce setout listings, the sectioned AS5Save export, and
 * linestyle, symbol and title block files, and they emit their text through fprintf, which turns
 * each '\n' into "\r\n". LoadSetoutEntitiesSelected, AS5Save and LoadLayers rebuild the shared
 * ids, points, setoutdata and layerIDNames collections, and GetSortedLayerNamesList and
 * GetLayerName then read them. An open must succeed before any write, and Close releases the
 * writer and clears the collections.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using Base;
using CommonSettings;
using CommonSettings.Files;
using File_MCD;
using JaltaRa;
using ResourcesBase;

namespace DrawTools
{
	/// <summary>
	/// Holds at most one writer at a time. Close, which Dispose and OpenPrintFile call, releases
	/// the writer and empties the collected lists, so the same object can be opened again through
	/// OpenDocument.
	/// </summary>
	public class FileManagerBase: IDisposable
	{
		/// <summary>
		/// The values are powers of two starting at 2, so they combine with | and None is 0.
		/// </summary>
		[Flags]
		public enum DatumShift { None=0, ToPaperUnits=2, ShiftOrigin=4, InvertYAxis=8 }
		/// <summary>
		/// GetFileMode and GetFileAccess compare CurrentOpenType with ==, so only Write, Read and
		/// Append map to their own modes. ReadWrite, and any combination of flags, falls through to
		/// OpenOrCreate with ReadWrite access.
		/// </summary>
		[Flags]
		public enum OpenType { None =0, Read =0x0002, ReadWrite=0x0004, Write=0x00008, Append=0x00010 }

		public DatumShift CurrentDatumShift = DatumShift.None;

		/// <summary>
		/// Supplies the data files directory used for default paths and the bearing and distance
		/// text formatting used by the report writers.
		/// </summary>
		protected CurrentSettings PgmSet;
		/// <summary>
		/// Gives the default file name when OpenDocument receives no name.
		/// </summary>
		protected DocManagerBase DocMng;

		/// <summary>
		/// OpenDocument resets this to "" and then sets it to the full resolved path, even when the
		/// open fails. OpenPrintFile reads it.
		/// </summary>
		public string CurrentFileName="";
		/// <summary>
		/// Stored without the dot. SymbolLinestyleSave compares it with "sym" and "lin" exactly, so
		/// the comparison is case-sensitive.
		/// </summary>
		public string CurrentExtension="";
		/// <summary>
		/// Write maps to FileMode.Create, so an existing file is replaced.
		/// </summary>
		public OpenType CurrentOpenType = OpenType.Write;

		/// <summary>
		/// isfs is the raw stream from DocManagerBase.GetFileStream, and fs wraps it. Close nulls
		/// both, and the writers test fs for null.
		/// </summary>
		protected Stream isfs;
		protected StreamWriter fs;
		// Why the last open failed. The first write without a writer throws it, so the caller
		// reports the real reason.
		protected Exception openError;
	
		protected int fileDistanceUnit;
		protected int mcdDistanceUnit;

		/// <summary>
		/// These three are rebuilt by each LoadSetoutEntitiesSelected call. ids holds the IDs of
		/// the chosen point entities, points holds the point numbers inside the radius, and
		/// setoutdata holds one SetoutData per such point, in the order of its own sort.
		/// </summary>
		protected ArrayList ids;
		protected ArrayList points;
		protected ArrayList setoutdata;

		// use sorted lists as these are easier to find items
		protected SortedList<long,string> layerIDNames;
		/// <summary>
		/// Keyed by point number, and AddPointLayer keeps the first layer name given for a point.
		/// It must be assigned before AddPointLayer is called.
		/// </summary>
		protected SortedList<uint,string> pointsLayerNames;

		#region Constructors
		
		/// <summary>
		/// Opens nothing. OpenDocument must be called before any fprintf.
		/// </summary>
		public FileManagerBase(CurrentSettings pgmset, DocManagerBase docMng)
		{
			PgmSet		=pgmset;
			DocMng		=docMng;
		}
		
		//convenience constructor when the current settings don't need to be used
		public FileManagerBase(string fileName, string ext )
		{
			// With PgmSet null, OpenDocument uses fileName as given, even an empty one. The
			// writers that format through PgmSet need one of the other constructors.
			PgmSet 		= null;
			DocMng		= null;
			CurrentOpenType = OpenType.Write;
			// open either from the document manager or the string filename
			OpenDocument(fileName, ext);
		}
		
		/// <summary>
		/// CurrentOpenType is set before OpenDocument because GetFileMode and GetFileAccess read it
		/// during the open. The bool result is dropped, so a failed open shows up only when the
		/// first fprintf throws openError.
		/// </summary>
		public FileManagerBase(CurrentSettings pgmset, DocManagerBase docMng, string fileName, string ext, OpenType type)
		{
			PgmSet = pgmset;
			CurrentOpenType = type;
			DocMng = docMng;
			// open either from the document manager or the string filename
			OpenDocument(fileName, ext);
		}
		/// <summary>
		/// Same as the previous constructor, but fixed to Write, so any existing file at the path
		/// is replaced.
		/// </summary>
		public FileManagerBase(CurrentSettings pgmset, DocManagerBase docMng, string fileName, string ext)
		{
			PgmSet = pgmset;
			CurrentOpenType = OpenType.Write;
			DocMng = docMng;
			// open either from the document manager or the string filename
			OpenDocument(fileName, ext);
		}
		#endregion

		#region IDisposable Members
		/// <summary>
		/// Closes first and then blocks the calling thread for 100 ms.
		/// </summary>
		public void Dispose()
		{
			Close();
			Thread.Sleep(100);
		}
		/// <summary>
		/// Can be called repeatedly, because each field is null-checked and the streams are nulled
		/// afterwards. The writer is closed before the raw stream so that its buffered text is
		/// flushed into the stream first.
		/// </summary>
		public void Close()
		{
			if(fs != null)
				fs.Close();
			if (isfs != null)
				isfs.Close();
			fs = null;
			isfs = null;
			if(ids != null)
			ids.Clear();
			if(points != null)
			points.Clear();
			if(setoutdata != null)
			setoutdata.Clear();
			if(layerIDNames != null)
			layerIDNames.Clear();
			if(pointsLayerNames != null)
			pointsLayerNames.Clear();
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Resolves the path, opens it and reports success. For example, with no fileName,
		/// DocMng.FileName "Site.MCD" and ext "txt", the name is lowercased to "site.mcd", cut
		/// before ".mcd" to "site" and extended to "site.txt". If the open fails, the exception is
		/// kept in openError and false is returned.
		/// </summary>
		public virtual bool OpenDocument(string fileName, string ext)
		{
			StringBuilder path = new StringBuilder();
			string mcdPath;
			bool result = true;
			CurrentFileName = "";
			CurrentExtension = ext;
			// The generated name is built only when fileName is empty and settings exist. An empty
			// fileName with no settings goes to the else branch and leaves only "." plus ext.
			if(string.IsNullOrEmpty(fileName) && (PgmSet != null))
			{
				string mcd = "";
				// works out the path from the document manager or the current settings
				if(DocMng != null)
					mcd = DocMng.FileName;

				// if document manager did not have a name, create a path from current settings
				if(string.IsNullOrEmpty(mcd))
				{
					// No name, so let's use the data files directory or the program directory
					if (Directory.Exists(PgmSet.GetGeneralSettings.DataFiles))
						path.Append(PgmSet.GetGeneralSettings.DataFiles);
					else
						path.Append(Platform.Execute(Task.GetAppPath));
					path.Append(Path.DirectorySeparatorChar);
					// and maybe a supplied filename
					if(DocMng != null)
						path.Append(DocMng.FileNameNotNull);
					mcd = path.ToString();
					// The builder is emptied so that it can be reused to hold the name without
					// ".mcd".
					path.Length = 0;
				}						
				// remove .mcd should it be there
				string upr = mcd.ToLower();
				if(upr.Contains(".mcd"))
				{
					int index = upr.IndexOf(".mcd", 0);
					path.Append(upr.Substring(0, index));
				}
				else
					path.Append(mcd);
			}
			else
			{
				path.Append(fileName);
			}
			// This is a substring test on the lowercased path. A name such as "a.txt.bak" already
			// contains ".txt", so no extension is added. An ext with capitals never matches and is
			// always appended.
			if(!path.ToString().ToLower().Contains("." + ext))
				path.Append("." + ext);

			mcdPath = path.ToString();
			try
			{
				isfs = Files.DocManagerBase.GetFileStream(mcdPath, GetFileMode(), GetFileAccess());
				// OpenOrCreate, which comes from ReadWrite or from combined flags, keeps an
				// existing file, so the file is truncated to avoid leaving old bytes after the new
				// text.
				if(GetFileMode() == FileMode.OpenOrCreate)
					isfs.SetLength(0);
				fs	= new StreamWriter(isfs);
			}
			catch (Exception ex)
			{
				openError = ex;
				result = false;
			}
			// Set after the try block, so a failed open still records the path it tried.
			CurrentFileName = mcdPath;
			return result;
		}
		/// <summary>
		/// Closes first so that all text is flushed and the file is released, then passes an
		/// executable name with the file name and its folder to Platform.GetProcessManager. No
		/// writer is open afterwards.
		/// </summary>
		public virtual void OpenPrintFile()
		{
			Close();
			Platform.GetProcessManager("notepad.exe", Path.GetFileName(CurrentFileName), Path.GetDirectoryName(CurrentFileName));
		}		
		/// <summary>
		/// Gives Write for Write and Append, Read for Read, and ReadWrite for anything else. It
		/// pairs with GetFileMode.
		/// </summary>
		private FileAccess GetFileAccess()
		{
			if(CurrentOpenType == OpenType.Write)
				return FileAccess.Write;
			else if(CurrentOpenType == OpenType.Read)
				return FileAccess.Read;
			else if (CurrentOpenType == OpenType.Append)
				return FileAccess.Write;
			else
				return FileAccess.ReadWrite;
		}
		/// <summary>
		/// Gives Create for Write, Open for Read, Append for Append, and OpenOrCreate for anything
		/// else. OpenDocument truncates in the last case.
		/// </summary>
		private FileMode GetFileMode()
		{
			if(CurrentOpenType == OpenType.Write)
				return FileMode.Create;
			else if(CurrentOpenType == OpenType.Read)
				return FileMode.Open;
			else if (CurrentOpenType == OpenType.Append)
				return FileMode.Append;
			else
				return FileMode.OpenOrCreate;
		}
		/// <summary>
		/// Writes the text without adding a line end. Each '\n' inside it becomes "\r\n".
		/// </summary>
		public virtual void SaveText(string data)
		{
			fprintf(data);
		}
		/// <summary>
		/// Lists the selected points around station pt. func "set" writes a titled, column-aligned
		/// report and func "csv" writes tab-separated rows only. Any other func writes no rows but
		/// still reloads the setout collections. optionFlags[0] lists the rows in setoutdata order,
		/// and optionFlags[1] groups them by layer name. Indexes 2 and 3 choose the sort key inside
		/// LoadSetoutEntitiesSelected.
		/// </summary>
		public virtual void SetoutSave(LayerManager LayerMng, MCDManager MCDMng, string func, uint pt, 
			uint bspt, double radius, bool[] optionFlags)
		{
			double	backBearing=0.0;
			double	brg=0.0;
			double	dist=0.0;
			// Head10 is used unless a station exists and a backsight is given, in which case
			// Head12 replaces it.
			string	head = PDN_Resources.GetString("Print.Setout.Head10.Text");
			PDN_Resources.GetString("Print.Setout.Head20.Text");

			MCfilept refpt = MCDMng.GetFilePoint(pt);

			// backBearing is the bearing from the station to the backsight. Each listed bearing is
			// reduced by it, so the rows read relative to the backsight. A missing station leaves
			// it at 0, and no rows are listed later.
			if (refpt != null && bspt != 0)
			{
				head = PDN_Resources.GetString("Print.Setout.Head12.Text");
				MCfilept backpt = MCDMng.GetFilePoint(bspt);
				// A backsight point number not in the file leaves the bearing at 0, north.
				if (backpt != null)
					SurveyMaths.polar(backpt.east-refpt.east, backpt.north-refpt.north, ref backBearing, ref dist);
			}

			if (func == "set")
			{
				fprintf();
				// The heading is followed by padding and the current local date and time.
				fprintf(head + String.Format("                                 {0}\n",DateTime.Now));
				fprintf();
				fprintf(string.Format("{0,-12} . . : {1}\n", PDN_Resources.GetStringCommon("Station"), pt));
				if (bspt != 0)
				{
					fprintf(string.Format("{0,-12} . . : {1}\n", PDN_Resources.GetStringCommon("Backsight"), bspt));
					fprintf(string.Format("{0,-12} . . : {1}\n", PDN_Resources.GetStringCommon("BearingFrom"), PgmSet.BearingText(backBearing)));
				}
				fprintf(string.Format("{0,-12} . . : {1}\n", PDN_Resources.GetStringCommon("Radius"), PgmSet.DistanceText(radius)));
				fprintf();
			}

			// Reloads the setout data with allPoints false, so only selected DrawPoint entities
			// count. It also replaces layerIDNames, which the layer-grouped branch reads below.
			LoadSetoutEntitiesSelected(LayerMng, MCDMng, false, pt, radius, optionFlags, backBearing);


			if (func == "set")
			{
				fprintf(string.Format(" {0,-11}{1,-12}{2,-12}{3,-21}{4,-12}",
					PDN_Resources.GetStringCommon("Point"),
					PDN_Resources.GetStringCommon("BearingFrom"),
					PDN_Resources.GetStringCommon("Distance"),
					PDN_Resources.GetStringCommon("Code"),
					PDN_Resources.GetStringCommon("Layer")
					));
				fprintf();
				fprintf("=====================================================================================\n");

			}

			if (refpt != null)
			{
				// Skips the station itself and any point equal to the one just listed. A repeat is
				// dropped only when the sort puts the copies next to each other.
				if (optionFlags[0])
				{
					uint prvpt = 0;
					for (int ct=0; ct < setoutdata.Count; ct++)
					{
						uint pno = ((SetoutData)setoutdata[ct]).Point;
						// ignore duplicates and startpoint
						if (pno != prvpt && pno != pt)
						{
							prvpt = pno;
							MCfilept pentry = MCDMng.GetFilePoint(pno);
							if (pentry != null)
							{
								SurveyMaths.polar(pentry.east-refpt.east, pentry.north-refpt.north, ref brg, ref dist);
								// The raw bearing from the station minus the backsight bearing,
								// passed through SurveyMaths.degrees.
								brg = SurveyMaths.degrees(brg - backBearing);
								if (dist <= radius)
								{
									// The layer name shown is found from the point number through
									// LayerManager, not from the entity that held the point.
									long lay = LayerMng.FindLayer(pno);
									string layname = LayerMng.GetLayerName(lay);
									if (func == "set")
										fprintf(String.Format("{0,6} {1,12} {2,12}    {3,-20} {4}\n", pno,
											PgmSet.BearingText(brg), PgmSet.DistanceText(dist),  pentry.code, layname));
									else if (func == "csv")
										fprintf(String.Format("{0}\t{1}\t{2}\t{3}\t{4}\n", pno,
											PgmSet.BearingText(brg), PgmSet.DistanceText(dist),  pentry.code, layname));
								}
							}
						}
					}
				}
				else if (optionFlags[1])
				{
					//sort layer name list
					string[] sortedLayerNames = GetSortedLayerNamesList();
					// GetSortedLayerNamesList returns null when no layer was collected, and ts is
					// 0 in that case, so the loop does nothing.
					int ts = sortedLayerNames != null ? sortedLayerNames.Length : 0;
					int cnt=0;
					bool first=false;
					while (cnt < ts && ts > 0)
					{
						string paynam = sortedLayerNames[cnt];
						cnt++;
						// The name is resolved in MCDManager, and rows are matched by comparing
						// LayerManager.FindLayer(pno) with the MClayer ID, so the two managers
						// must share layer IDs.
						MClayer mclay =  MCDMng.GetMCLayerByName(paynam);
						if (mclay != null)
						{
							first = false;
							uint prvpt = 0;
							for (int ct=0; ct < setoutdata.Count; ct++)
							{
								uint pno = ((SetoutData)setoutdata[ct]).Point;
								// Unlike the first branch, the station point is not skipped here.
								// Within its radius it would be listed with distance 0.
								if (pno != prvpt)
								{
									prvpt = pno;
									MCfilept pentry = MCDMng.GetFilePoint(pno);
									if (pentry != null)
									{
										long lay = LayerMng.FindLayer(pno);
										SurveyMaths.polar(pentry.east - refpt.east, pentry.north - refpt.north, ref brg, ref dist);
										brg = SurveyMaths.degrees(brg - backBearing);
										if (dist <= radius && lay == mclay.ID)
										{
											// first is reset for each layer, so one empty line
											// precedes each layer group that has at least one row.
											if (!first)
											{
												first = true;
												fprintf();
											}
											if (func == "set")
												fprintf(String.Format("{0,6} {1,12} {2,12}    {3,-20} {4}\n", pno,
													PgmSet.BearingText(brg), PgmSet.DistanceText(dist),  pentry.code, paynam));
											else if (func == "csv")
												fprintf(String.Format("{0}\t{1}\t{2}\t{3}\t{4}\n", pno,
													PgmSet.BearingText(brg), PgmSet.DistanceText(dist),  pentry.code, paynam));
										}
									}
								}
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Load setout data for selected entities into a list and sort appropriately
		/// Always save layer names and count to array;
		/// </summary>
		public virtual void LoadSetoutEntitiesSelected(LayerManager LayerMng, MCDManager MCDMng, bool allPoints, uint stnpt, double radius, bool[] flags, double backBearing)
		{
			// Each call replaces all four collections, discarding what an earlier call, AS5Save or
			// LoadLayers collected.
			points		=new ArrayList(1024);
			layerIDNames	=new SortedList<long,string>(100);
			setoutdata	=new ArrayList(100);
			ids			=new ArrayList();

			double brg=0.0;
			double dist=0.0;

			MCfilept stnPt = MCDMng.GetFilePoint(stnpt);
			// A station number not in the file leaves every list empty, and SetoutSave then lists
			// nothing.
			if(stnPt != null && LayerMng.TheLayers != null)
			{
				foreach(Layer lay in LayerMng.TheLayers)
				{ 
					bool addLayername=false;
					// System layers and deleted layers are skipped.
					if(!lay.SystemFlag && !lay.Deleted)
					{
						foreach(Entity e in lay.Items)
						{
							// The test compares exact runtime types, so a class derived from
							// DrawPoint is not included. allPoints true ignores the selection.
							if(!e.Deleted && e != null && e.GetType() == typeof(DrawPoint) && (e.Selected || allPoints))
							{
								ids.Add(e.ID);
								// The name of each layer is added once per call, when its first
								// matching point is met. It is stored untrimmed, unlike the names
								// that AddLayerName stores.
								if(!addLayername)
									layerIDNames.Add(lay.ID, lay.LayerName);
								addLayername = true;
								uint[] nos = e.GetAllPointNos();
								foreach(uint thePoint in nos)
								{
									MCfilept entry = MCDMng.GetFilePoint(thePoint);
									if(entry != null)
									{
										// The radius test here uses the same station-to-point
										// distance as SetoutSave, so setoutdata holds only points
										// inside the radius.
										SurveyMaths.polar(entry.east-stnPt.east, entry.north-stnPt.north, ref brg, ref dist);
										if(dist <= radius)
										{
											SetoutData setptdata = new SetoutData();
											setptdata.Point = thePoint;
											// The backsight bearing is subtracted, as in SetoutSave,
											// so the bearing sort key matches the reported bearing.
											// The value in brg is also overwritten by the next
											// polar call.
											brg = SurveyMaths.degrees(brg - backBearing);
											// flags[2] sorts by point number. flags[3] sorts by
											// relative bearing times 1000, truncated, so 45.1234
											// gives 45123. If neither flag is set, SortKey keeps
											// its default.
											if(flags[2])
											{
												setptdata.SortKey = thePoint;
											}
											else if(flags[3])
											{
												setptdata.SortKey = (long)(brg*1000);
											}
											setoutdata.Add(setptdata);
											points.Add(thePoint);
										}
									}
								}
							}
						}
					}
				}
			}
			// The ArrayLists sort by their elements' own comparison. setoutdata therefore depends
			// on SetoutData's comparer.
			if(points.Count > 0)
				points.Sort();
			if(ids.Count > 0)
				ids.Sort();
			if(setoutdata.Count > 0)
				setoutdata.Sort();
		}
		/// <summary>
		/// Writes the heading returned by GetUnitHead on its own line and returns its metric flag.
		/// Every caller in this class passes 0, so the heading is just the command word and metric
		/// is true.
		/// </summary>
		public virtual bool PrintUnitHeader(int units, string command)
		{
			bool metric = true;
			fprintf(GetUnitHead(units, command, ref metric) + "\n");
			return metric;
		}
		/// <summary>
		/// Units 1 to 4 append a unit word to the command, and 3 or 4 also clear metric. Any other
		/// value leaves the command unchanged and metric as the caller passed it.
		/// </summary>
		private string	GetUnitHead(int units, string command, ref bool metric)
		{
			string head=command;
			switch(units)
			{
				case 0:
					head = command;
					break;
				case 1:
					head = command + " metre";
					break;
				case 2:
					head = command + " millimetre";
					break;
				case 3:
					head = command + " inch";
					metric = false;
					break;
				case 4:
					head = command + " foot";
					metric = false;
					break;
			}
			return head;
		}
		/// <summary>
		/// Multiplies drawing coordinates. Units 2 gives 0.001, so 2500 becomes 2.5, and units 3
		/// gives 0.08333. Units 0, 1 and 4, and any unknown value, give 1.
		/// </summary>
		public virtual double GetUnitsConvertFactor(int units)
		{
			double factor=1.0;
			switch(units)
			{
				case 0:
					factor = 1;
					break;
				case 1:
					factor = 1;
					break;
				case 2:
					factor = 0.001;
					break;
				case 3:
					factor = 0.08333;
					break;
				case 4:
					factor = 1;
					break;
			}
			return factor;
		}
		/// <summary>
		/// Scales only the single length or radius value in the linestyle and symbol outputs, while
		/// their coordinates use GetUnitsConvertFactor. With units 0, a radius of 5000 is written
		/// as 5 but the coordinates are left unscaled.
		/// </summary>
		public virtual double GetPaperUnitsConvertFactor(int units)
		{
			double factor=1;
			switch(units)
			{
				case 0:
					factor = 0.001;
					break;
				case 1:
					factor = 0.001;
					break;
				case 2:
					factor = 0.001;
					break;
				case 3:
					factor = 0.08333;
					break;
				case 4:
					factor = 0.08333;
					break;
			}
			return factor;
		}
		/// <summary>
		/// Writes the VERSION, LAYERS, POINTS, LINES, ARCS and TEXT sections in that order. Entity
		/// rows carry the validated name of their layer's parent.
		/// </summary>
		public virtual void AS5Save(LayerManager LayerMng, MCDManager MCDMng)
		{			
			// Replaced here, so layer names from an earlier load do not leak into the LAYERS
			// section.
			layerIDNames		= new SortedList<long,string>(100);
			// The line IDs count up from 1. The arc IDs restart at the last line ID plus 100, so
			// three lines give arc IDs from 104.
			int arcs=1, lines=1;

			// Cad file header
			fprintf( "[VERSION]\n");
			fprintf( "1.0\n");
			fprintf( "\n");

			// Save layers
			fprintf( "[LAYERS]\n");
			if(LayerMng.TheLayers != null)
			{
				for(int i=0; i < LayerMng.TheLayers.Count; i++)
				{
					Layer lay = (Layer)LayerMng.TheLayers[i];
					// Internal layers are recorded under their parent's ID. AddLayerName keeps the
					// first name given for a key, so whichever of a parent or its internal layer
					// comes first names that key.
					if(lay.IsValidInternalLayer())
						AddLayerName(lay.ParentID, lay.LayerName);
					else
						AddLayerName(lay.ID, lay.LayerName);
				}
			}
			// GetSortedLayerNamesList drops duplicate names, so each distinct name gets one L=
			// row.
			string [] sortedLayerNames = GetSortedLayerNamesList();
			for (int cnt=0; sortedLayerNames != null && cnt < sortedLayerNames.Length; cnt++)
			{
				fprintf( string.Format("L={0},SC=0.000,P1=-1,P2=-1,T=0", sortedLayerNames[cnt]));
				fprintf("\n");
			}

			fprintf( "\n");
			fprintf( "[POINTS]\n");
			// Point section
			if(LayerMng.TheLayers != null)
			{
				foreach(Layer lay in LayerMng.TheLayers)
				{
					string parentLayerName = CStools.GetValidName(LayerMng.GetLayerByID(lay.ParentID).LayerName);
					foreach(Entity e in lay.Items)
					{
						if(!e.Deleted && e != null && e.GetType() == typeof(DrawPoint))
						{
							// Only point number 0 of a DrawPoint is exported. T gets bit 0x10 when
							// the file point reports Contourable.
							MCfilept entry = MCDMng.GetFilePoint(e.GetPointNo(0));
							if(entry != null)
							{
								uint tog = 0;
								if(entry.Contourable())
									tog |= 0x10;
								// The custom format "#.0000000" gives seven decimals and no
								// leading zero, so 0.5 is written as ".5000000".
								fprintf( string.Format("ID={0},X={1:#.0000000},Y={2:#.0000000},Z={3:#.0000000},C={4}", entry.ptno,
									entry.east, entry.north, entry.height, entry.code));
								fprintf("\n");
								// Point rows take their colour from their own layer, while line
								// and arc rows take it from the parent layer.
								fprintf( string.Format("L={0},P={1},S=0,XS=1.000,YS=1.000,R=0.000,T={2}", parentLayerName, lay.MCColour, tog));
								fprintf("\n");
							}
						}
					}
				}
			}

			fprintf( "\n");
			fprintf( "[LINES]\n");
			// line section
			if(LayerMng.TheLayers != null)
			{
				foreach(Layer lay in LayerMng.TheLayers)
				{
					Layer parentLayer = LayerMng.GetLayerByID(lay.ParentID);
					string parentLayerName = CStools.GetValidName(parentLayer.LayerName);
					foreach(Entity e in lay.Items)
					{
						if(!e.Deleted && e != null && e.GetType() == typeof(DrawLine))
						{
							uint toggle = 0;
							// Bit 0x10 in T marks lines and arcs on parent layers flagged
							// MCBreakline.
							if(parentLayer.MCBreakline)
								toggle |= 0x10; // line strings are always breaklines		
							fprintf( string.Format("ID={0},STR=0,P1={1},P2={2}", lines++, 
								e.GetPointNo(0), e.GetPointNo(1)));
							fprintf("\n");
							fprintf( string.Format("L={0},P={1},S=0,XS=1.000,YS=1.000,T={2}", parentLayerName, parentLayer.MCColour, toggle));
							fprintf("\n");
						}
					}
				}
			}
			fprintf( "\n");
			fprintf( "[ARCS]\n");
			// arc section
			if(LayerMng.TheLayers != null)
			{
				arcs = lines + 100;
				foreach(Layer lay in LayerMng.TheLayers)
				{
					Layer parentLayer = LayerMng.GetLayerByID(lay.ParentID);
					string parentLayerName = CStools.GetValidName(parentLayer.LayerName);
					foreach(Entity e in lay.Items)
					{
						if(e == null || e.Deleted || e.GetType() != typeof(Draw2PointArc))
							continue;
						Draw2PointArc arc = (Draw2PointArc) e;
				
						double midbrg=0;
						double middist=0;
						double mid2brg=0;
						double mid2dist=0;
						double topbrg=0;
						double harc = 0;
								
						int nopoints=0;
								
						// Arc point index 0 is the start, 2 is the middle and 1 is the end. BRG
						// and RAD are computed only when all three file points exist and are
						// valid. Otherwise both are written as 0.
						MCfilept frompt = MCDMng.GetFilePoint(arc.GetPointNo(0));
						if(frompt != null && frompt.IsValid())
							++nopoints;
						MCfilept midpt = MCDMng.GetFilePoint(arc.GetPointNo(2));
						if(midpt != null && midpt.IsValid())
							++nopoints;
						MCfilept topt = MCDMng.GetFilePoint(arc.GetPointNo(1));
						if(topt != null && topt.IsValid())
							++nopoints;
						uint toggle = 0;
						if(parentLayer.MCBreakline)
							toggle |= 0x10; // line strings are always breaklines		
						if(nopoints == 3)
						{
							// mid2brg is the bearing from the start to the middle point. If those
							// two points coincide, the arc is treated as straight.
							SurveyMaths.polar(midpt.east-frompt.east, midpt.north-frompt.north, ref mid2brg, ref mid2dist);
							bool straight = SurveyMaths.iszero(mid2dist);
							SurveyMaths.polar(frompt.east-topt.east, frompt.north-topt.north, ref midbrg, ref middist);
							// mid2dist is reused here for the distance from the end to the middle
							// point. harc is the mean of that and the end-to-start distance. For a
							// start at (0,0), a middle at (10,0) and an end at (10,10), harc is
							// (14.142+10)/2 = 12.071.
							SurveyMaths.polar(midpt.east-topt.east, midpt.north-topt.north, ref topbrg,  ref mid2dist);
							harc = (middist+mid2dist)/2;
							if(straight)
							{
								harc = middist;
							}
						}
						// The point order is changed on output: P1 is the middle point, P2 the
						// start, and P3 the end. RAD is written negated.
						fprintf( string.Format("ID={0},P1={1},P2={2}", arcs++, 
							e.GetPointNo(2), e.GetPointNo(0)));
						fprintf("\n");
						fprintf( string.Format("P3={0},BRG={1},RAD={2}", e.GetPointNo(1), mid2brg,-harc));
						fprintf("\n");
						fprintf( string.Format("L={0},P={1},S=0,XS=1.000,YS=1.000,T={2}", parentLayerName, parentLayer.MCColour, toggle));
						fprintf("\n");
					}
				}
			}

			fprintf( "\n");
			fprintf( "[TEXT]\n");
			// text section
			if(LayerMng.TheLayers != null)
			{
				foreach(Layer lay in LayerMng.TheLayers)
				{
					string parentLayerName = CStools.GetValidName(LayerMng.GetLayerByID(lay.ParentID).LayerName);
					foreach(Entity e in lay.Items)
					{
						if(e == null || e.Deleted || e.GetType() != typeof(DrawText))
							continue;
						DrawText dt = (DrawText) e;
						// Texts that MC_Constants recognises as polyline control text are left
						// out.
						if(File_MCD.MC_Constants.IsPolylineControlText(dt.TheText))
							continue;
						string s = dt.TheDisplayText;
						fprintf( string.Format("TX={0}", s));
						fprintf("\n");
						fprintf( string.Format("P={0},F=1,ST=1,TY=1", lay.MCColour));
						fprintf("\n");
						PointW pt = new PointW(dt.InsertEast, dt.InsertNorth);
						// The format "#.000" writes three decimals for the position, and the
						// rotation gets four.
						fprintf( string.Format("X={0:#.000},Y={1:#.000},R={2:#.0000}", pt.e, pt.n, dt.Rotation));
						fprintf("\n");
						fprintf( string.Format("L={0}\n", parentLayerName));
					}
				}
			}
		}		
		/// <summary>
		/// Writes a "length" heading, the length scaled by the paper factor, then the lines and
		/// arcs of every non-deleted MC layer, an empty "text" section and "end".
		/// </summary>
		public virtual void LinestyleSave(LayerManager LayerMng, MCDManager MCDMng,  double length, int units)
		{
			bool metric = PrintUnitHeader(0, "length");
			double factor=GetPaperUnitsConvertFactor(units);
			//Ascii save the file
			fprintf(String.Format("{0,12}\n", PgmSet.DistanceTextSpecial_US(length*factor,metric)));
			ArrayList lineslist = GetLinesList(MCDMng, null, units, metric);
			foreach (string item in lineslist)
				fprintf(item + "\n");
			ArrayList arcslist = GetArcsList(MCDMng, null, units, metric);
			foreach (string item in arcslist)
				fprintf(item + "\n");
			fprintf("text\n");
			fprintf("end\n");
		}

		/// <summary>
		/// The extension determines the save type
		/// </summary>
		/// <param name="LayerMng"></param>
		/// <param name="MCDMng"></param>
		/// <param name="length">Length includes offset and scaling factors</param>
		/// <param name="scaleable"></param>
		/// <param name="units"></param>
		/// <param name="xmlconfigdata"></param>
		public virtual void SymbolLinestyleSave(LayerManager LayerMng, MCDManager MCDMng,  double length, bool scaleable, int units, string xmlconfigdata)
		{
			// Any extension other than exactly "sym" or "lin" writes nothing.
			if (CurrentExtension == "sym")
			{
				SymbolSave(MCDMng, length, scaleable, units, xmlconfigdata);
			}
			else if(CurrentExtension == "lin")
			{
				LinestyleSave(LayerMng, MCDMng, length,  units);
			}
		}

		/// <summary>
		/// Writes each geometry string followed by '\n', then the config text with its brackets
		/// converted. The config line is written even when it is empty.
		/// </summary>
		public virtual void SymbolSave(System.Collections.ArrayList geometry,  string xmlconfigdata)
		{
			foreach (string item in geometry)
				fprintf(item + "\n");
			fprintf(GetCleanSymbolConfigData(xmlconfigdata) + "\n");
		}		

		/// <summary>
		/// The order is: scaleable flag, "radius" heading, scaled radius, lines, arcs, "text",
		/// "end", config. The config line is written even when the config is empty or null, as a
		/// bare line end.
		/// </summary>
		public virtual void SymbolSave(MCDManager MCDMng,  double radius, bool scaleable, int units, string xmlconfigdata)
		{
			// save flag as true or false			
			fprintf(string.Format("{0}\n", (scaleable ? "true": "false")));

			bool metric = PrintUnitHeader(0, "radius");

			double factor=GetPaperUnitsConvertFactor(units);
			fprintf(String.Format("{0,12}\n", PgmSet.DistanceTextSpecial_US(radius*factor,metric)));
			ArrayList lineslist = GetLinesList(MCDMng, null, units, metric);
			foreach (string item in lineslist)
				fprintf(item + "\n");
			ArrayList arcslist = GetArcsList(MCDMng, null, units, metric);
			foreach (string item in arcslist)
				fprintf(item + "\n");
			fprintf("text\n");
			fprintf("end\n");
			fprintf(GetCleanSymbolConfigData(xmlconfigdata) + "\n");
		}
		/// <summary>
		/// Builds the same content as SymbolSave into a list instead of the stream, so it needs no
		/// open file, but it does need PgmSet. Here the unit heading and the config carry no line
		/// end, and the config is added only when it is non-empty.
		/// </summary>
		public virtual System.Collections.ArrayList GetSymbolGeometry(MCDManager MCDMng,  double radius, bool scaleable, int units, string xmlconfigdata)
		{

			ArrayList symboldata = new ArrayList();

			bool metric = true;
			// save flag as true or false			
			symboldata.Add(string.Format("{0}\n", (scaleable ? "true" : "false")));

			symboldata.Add(GetUnitHead(0, "radius", ref metric));

			double factor=GetPaperUnitsConvertFactor(units);
			symboldata.Add(String.Format("{0,12}\n", PgmSet.DistanceTextSpecial_US(radius*factor,metric)));
			ArrayList lineslist = GetLinesList(MCDMng, null, units, metric);
			foreach (string item in lineslist)
				symboldata.Add(item + "\n");
			ArrayList arcslist = GetArcsList(MCDMng, null, units, metric);
			foreach (string item in arcslist)
				symboldata.Add(item + "\n");
			symboldata.Add("text\n");
			symboldata.Add("end\n");
			if(!string.IsNullOrEmpty(xmlconfigdata))
				symboldata.Add(GetCleanSymbolConfigData(xmlconfigdata));

			return symboldata;
		}

		/// <summary>
		/// Every '(' becomes '&lt;' and every ')' becomes '&gt;', so "(font)" is written as
		/// "&lt;font&gt;". An empty line follows. Nothing is written when the text is null or
		/// empty.
		/// </summary>
		public virtual void SaveSymbolXML(string xmlconfigdata)
		{			
			//.sym file header not included so metric =true
			// ExtractibleFontTable contains a ( and needs to be fixed
			if (!String.IsNullOrEmpty(xmlconfigdata))
			{
				if (xmlconfigdata.Contains("("))
					xmlconfigdata=xmlconfigdata.Replace('(', '<');
				if (xmlconfigdata.Contains(")"))
					xmlconfigdata=xmlconfigdata.Replace(')', '>');
				fprintf(xmlconfigdata + "\n");
				fprintf();
			}
		}

		/// <summary>
		/// Applies the same bracket conversion as SaveSymbolXML and returns null or empty input
		/// unchanged. The Contains tests only skip a Replace that would change nothing.
		/// </summary>
		private string GetCleanSymbolConfigData(string xmlconfigdata)
		{
			if (!String.IsNullOrEmpty(xmlconfigdata))
			{
				if (xmlconfigdata.Contains("("))
					xmlconfigdata=xmlconfigdata.Replace('(', '<');
				if (xmlconfigdata.Contains(")"))
					xmlconfigdata=xmlconfigdata.Replace(')', '>');
			}
			return xmlconfigdata;
		}
		/// <summary>
		/// data holds four entries, read as the window layer name, the origin point code, the
		/// border layer name and the north arrow code. The return is 0 when all checks pass, 1 when
		/// no window line touches the origin, 2 when the trace fails the direction check, and 3
		/// when the minimum corner is not at zero.
		/// </summary>
		public virtual int TitleBlockSave(LayerManager LayerMng, MCDManager MCDMng, string[] data, int units, PointD minPoint) 
		{
			int result = 0;
			double bordersouth=0, borderwest=0, bordereast=0, bordernorth=0;
			int windowLayer=0;
			int areaLayer=1, borderLayer=2, northarrowLayer=3;
			bool metric = PrintUnitHeader(0, "origin");
			double factor=GetUnitsConvertFactor(units);
			string boxborder="", boxorigin="";

			// origin
			MCfilept entry = MCDMng.GetMCPointByCode(data[(int)areaLayer]);
			if(entry != null)
			{
				boxborder = string.Format("{0,12},{1,12}",
					PgmSet.DistanceTextSpecial_US(entry.east*factor, metric), PgmSet.DistanceTextSpecial_US(entry.north*factor,metric));
				bordereast=bordersouth=entry.east;
				bordernorth=borderwest=entry.north;
			}

			entry = MCDMng.GetMCPointByCode(data[(int)northarrowLayer]);
			if(entry != null)
			{
				boxorigin= string.Format("{0,12},{1,12}",
					PgmSet.DistanceTextSpecial_US(entry.east*factor, metric), PgmSet.DistanceTextSpecial_US(entry.north*factor,metric));
			}

			//print box border
			fprintf(String.Format("{0}\n", boxborder));
			//calculate box area
			double wx=0, wy=0, x_min=0, y_min=0, x_max=0, y_max=0;
			bool firstx=true;
			fprintf("window\n");
			SortedList sl = new SortedList(512);
			// The trace and the extents start at the origin point, so x_min to y_max always
			// include it.
			wx = x_min = x_max = bordereast;
			wy = y_min = y_max = borderwest;
			bool areafound=false;
			bool unidirectional=true;
			// The window layer name must match exactly, including case. sl records the ID of each
			// line already followed, so no line is used twice.
			foreach(Layer lay in LayerMng.TheLayers)
			{ 
				if(!lay.Deleted && lay.LayerName == data[(int)windowLayer])
				{
					bool found=true;
					// Each pass follows any unused line with an end at the current point to its
					// other end. The loop stops after a pass finds no such line. For an origin at
					// (0,0), lines (0,0)-(10,0) and (10,0)-(10,5) write (10,0) and then (10,5).
					while(found)
					{
						found = false;
						foreach(Entity e in lay.Items)
						{
							if(!e.Deleted && e.GetType() == typeof(DrawLine) && !sl.ContainsKey(e.ID))
							{
								File_MCD.MCfilept entries = MCDMng.GetFilePoint(((DrawLine)e).GetPointNo(0));
								File_MCD.MCfilept entriesNext = MCDMng.GetFilePoint(((DrawLine)e).GetPointNo(1));
								if(entries != null && entriesNext != null)
								{
									if(  (SurveyMaths.isequal(entries.east, wx) && SurveyMaths.isequal(entries.north, wy)) || (SurveyMaths.isequal(entriesNext.east, wx) && SurveyMaths.isequal(entriesNext.north, wy)))
									{
										if(SurveyMaths.isequal(entries.east, wx) && SurveyMaths.isequal(entries.north, wy))
										{
											wx=entriesNext.east;
											wy=entriesNext.north;
										}
										else
										{
											wx=entries.east;
											wy=entries.north;
										}
										found=true;
										sl.Add(e.ID, true);
										// The origin is written once, before the first traced
										// point.
										if(firstx)
										{
											fprintf(String.Format("{0,12},{1,12}\n", 
												PgmSet.DistanceTextSpecial_US(bordereast*factor,metric),
												PgmSet.DistanceTextSpecial_US(bordernorth*factor,metric)));
											firstx = false;
											areafound = true;
										}
										fprintf(String.Format("{0,12},{1,12}\n", 
											PgmSet.DistanceTextSpecial_US(wx*factor,metric),
											PgmSet.DistanceTextSpecial_US(wy*factor,metric)));
										// A traced point at or below the origin's north makes the
										// trace fail the direction check in two cases: when it
										// lies at the origin's east with a different north, or
										// when it lies west of the origin. For example, (-5,-2)
										// from an origin at (0,0) fails.
										if(wy < bordernorth || SurveyMaths.isequal(wy, bordernorth))
										{
											if(SurveyMaths.isequal(wx,bordereast))
											{
												if(!SurveyMaths.isequal(wy,bordernorth))
													unidirectional=false;
											}
											else if(wx < bordereast)
												unidirectional=false;
										}
										if(wx<x_min)
											x_min=wx;
										else if(wx>x_max)
											x_max=wx;
										if(wy<y_min)
											y_min=wy;
										else if(wy > y_max)
											y_max=wy;
									}
								}
							}
						}
					}
				}
			}
			bool borderfound=false;
			fprintf("border\n");

			// The first non-deleted layer with exactly the border name supplies colour, linetype
			// and width for the extents row. Without one, the default style 1, 0, 0.5 is used.
			for(int matchLayer=0; matchLayer<LayerMng.TheLayers.Count; matchLayer++)
			{
				Layer lay = (Layer)LayerMng.TheLayers[matchLayer];
				if(!lay.Deleted && lay.LayerName == data[(int)borderLayer])
				{
					borderfound=true;
					fprintf(String.Format("{0},{1},{2},{3,12},{4,12},{5,12},{6,12}\n", 
						lay.MCColour, lay.MCLinetype, lay.MCLinewidth,
						PgmSet.DistanceTextSpecial_US(x_min*factor,metric), PgmSet.DistanceTextSpecial_US(y_min*factor,metric), 
						PgmSet.DistanceTextSpecial_US(x_max*factor,metric), PgmSet.DistanceTextSpecial_US(y_max*factor,metric)));
					break;
				}
			}
			if(borderfound)
			{
				// Lines are listed only when the border layer was found. Arcs and texts are always
				// requested, and an empty border name selects every layer.
				ArrayList lineslist = GetLinesList(MCDMng, data[(int)borderLayer], units, metric);
				foreach (string item in lineslist)
					fprintf(item + "\n");			
			}
			else
				fprintf(String.Format("{0},{1},{2},{3,12},{4,12},{5,12},{6,12}\n", 
					1, 0, 0.5,
					PgmSet.DistanceTextSpecial_US(x_min*factor,metric), PgmSet.DistanceTextSpecial_US(y_min*factor,metric), 
					PgmSet.DistanceTextSpecial_US(x_max*factor,metric), PgmSet.DistanceTextSpecial_US(y_max*factor,metric)));

			// save arcs to this border layer!
			ArrayList arcslist = GetArcsList(MCDMng, data[(int)borderLayer], units, metric);
			foreach (string item in arcslist)
				fprintf(item + "\n");

			fprintf("text\n");
			SaveTexts(LayerMng, MCDMng,data[(int)borderLayer], units, metric);

			fprintf("north\n");
			// north arrow object match
			if(!string.IsNullOrEmpty(data[(int)northarrowLayer]))
			{
				if(!string.IsNullOrEmpty(boxorigin))
					fprintf(String.Format("{0},{1}\n", data[(int)northarrowLayer], boxorigin));
				else
					fprintf(String.Format("{0},0.0 ,0.0\n", data[(int)northarrowLayer]));
			}

			fprintf("end\n");
			sl.Clear();
			// set the offset origin
			minPoint.X = x_min*-1;
			minPoint.Y = y_min*-1;
			if(!areafound)
				result = 1;
			else if(!unidirectional)
				result = 2;
			else if(!SurveyMaths.iszero(minPoint.X) || !SurveyMaths.iszero(minPoint.Y))
				result = 3;
			return result;
		}
		/// <summary>
		/// Lists the lines of one layer, matched without regard to case, or of all non-deleted
		/// layers when layer is empty. Rows are ordered by the distance of their nearer end from
		/// the origin.
		/// </summary>
		private ArrayList GetLinesList(MCDManager MCDMng, string layer, int units, bool metric)
		{
			ArrayList list = new ArrayList();
			list.Add("lines");
			double factor=GetUnitsConvertFactor(units);
			// order the lines by the distance of their nearest end from the origin
			SortedList<uint, MCline> sortedLines = new SortedList<uint, MCline>();
			foreach( MClayer lay in MCDMng.GetMcd().MClayerlist.Values)
			{
				if(!lay.Deleted)
				{
					if(string.IsNullOrEmpty(layer) || string.Compare(layer, lay.name, StringComparison.OrdinalIgnoreCase) == 0)
					{
						foreach(MCline line in lay.lines)
						{
							MCfilept entries = MCDMng.GetFilePoint(line.from);
							MCfilept entriesNext = MCDMng.GetFilePoint(line.topt);
							if(entries == null || entriesNext == null)
								continue;
							double fromDist = SurveyMaths.distance(entries.east, entries.north);
							double toDist = SurveyMaths.distance(entriesNext.east, entriesNext.north);
							// The key is the nearer distance times 1000, truncated, so 3.0004
							// gives 3000. A clash with an existing key moves up one step at a
							// time, so a second 3000 becomes 3001.
							uint key = (uint)(fromDist*1000);
							if(fromDist > toDist)
								key = (uint)(toDist*1000);
							while(sortedLines.ContainsKey(key))
								key++;
							sortedLines.Add(key, line);
						}
					}
				}
			}
			string format = "{0,12},{1,12},{2,12},{3,12}";
			// The keys come out in ascending order, and each row's ends are recomputed to decide
			// which end is written first.
			foreach(uint key in sortedLines.Keys)
			{
				MCline line = sortedLines[key];
				MCfilept entries = MCDMng.GetFilePoint(line.from);
				MCfilept entriesNext = MCDMng.GetFilePoint(line.topt);
				if(entries == null || entriesNext == null)
					continue;
				double fromDist = SurveyMaths.distance(entries.east, entries.north);
				double toDist = SurveyMaths.distance(entriesNext.east, entriesNext.north);
				// the end nearest the origin is written first
				if(fromDist > toDist)
					list.Add(String.Format(format, 
						PgmSet.DistanceTextSpecial_US(entriesNext.east*factor,metric), PgmSet.DistanceTextSpecial_US(entriesNext.north*factor,metric),
						PgmSet.DistanceTextSpecial_US(entries.east*factor,metric), PgmSet.DistanceTextSpecial_US(entries.north*factor,metric)));
				else
					list.Add(String.Format(format, 
						PgmSet.DistanceTextSpecial_US(entries.east*factor,metric), PgmSet.DistanceTextSpecial_US(entries.north*factor,metric),
						PgmSet.DistanceTextSpecial_US(entriesNext.east*factor,metric), PgmSet.DistanceTextSpecial_US(entriesNext.north*factor,metric)));
			}
			return list;
		}
		/// <summary>
		/// Lists arcs without sorting, with start, end and centre per row. An arc is skipped if any
		/// of its three points is missing. The :f6 specifier has no effect on the string arguments,
		/// so only the width of 2 applies.
		/// </summary>
		private ArrayList GetArcsList(MCDManager MCDMng, string layer, int units, bool metric)
		{
			ArrayList list = new ArrayList();
			list.Add("arcs");
			double factor=GetUnitsConvertFactor(units);
			foreach( MClayer lay in MCDMng.GetMcd().MClayerlist.Values)
			{
				if(!lay.Deleted)
				{
					if(string.IsNullOrEmpty(layer) || string.Compare(layer, lay.name, StringComparison.OrdinalIgnoreCase) == 0)
					{
						foreach(MCarc arc in lay.arcs)
						{
							MCfilept entries = MCDMng.GetFilePoint(arc.from);
							MCfilept entriesCentre = MCDMng.GetFilePoint(arc.centre);
							MCfilept entriesNext = MCDMng.GetFilePoint(arc.topt);
							if(entries == null || entriesNext == null || entriesCentre == null)
								continue;
							list.Add(String.Format("  {0,2:f6},{1,2:f6},{2,2:f6},{3,2:f6},{4,2:f6},{5,2:f6}", 
								PgmSet.DistanceTextSpecial_US(entries.east*factor,metric), PgmSet.DistanceTextSpecial_US(entries.north*factor,metric),
								PgmSet.DistanceTextSpecial_US(entriesNext.east*factor,metric), PgmSet.DistanceTextSpecial_US(entriesNext.north*factor,metric),
								PgmSet.DistanceTextSpecial_US(entriesCentre.east*factor,metric), PgmSet.DistanceTextSpecial_US(entriesCentre.north*factor,metric)));
						}
					}
				}
			}
			return list;
		}
		/// <summary>
		/// Writes one row per DrawText or DrawImage on the matching layers, with layer names
		/// compared without regard to case. The position is scaled by the unit factor, but height
		/// and rotation are not. Images get an empty font and false styles.
		/// </summary>
		private void SaveTexts(LayerManager LayerMng, MCDManager MCDMng, string layer, int units, bool metric)
		{
			double factor=GetUnitsConvertFactor(units);
			string format = "\"{0}\",{1,12},{2,12},{3},{4},\"{5}\",{6},{7},{8},\"{9}\"\n";
			
			foreach(Layer lay in LayerMng.TheLayers)
			{ 
				if(!lay.Deleted)
				{
					if(string.IsNullOrEmpty(layer) || string.Compare(layer, lay.LayerName, StringComparison.OrdinalIgnoreCase) == 0)
					{
						foreach(Entity e in lay.Items)
						{
							string bold="false";
							string italic="false";
							string underline="false";
							PointW temptext = new PointW();
							if(!e.Deleted)
							{
								if(e.GetType() == typeof(DrawText))
								{
									DrawText dt = (DrawText) e;
									bold = dt.Bold?"true":"false";
									italic = dt.Italic?"true":"false";
									underline = dt.Underline?"true":"false";
									temptext.Copy(dt.InsertEast, dt.InsertNorth);
									fprintf(String.Format(format, 
										dt.TheText,
										PgmSet.DistanceTextSpecial_US(temptext.e*factor, metric), PgmSet.DistanceTextSpecial_US(temptext.n*factor,metric),
										PgmSet.DistanceTextSpecial_US(dt.Height, metric),PgmSet.DistanceTextSpecial_US(dt.Rotation,metric), dt.FontName, bold, italic, underline, dt.Justify));

								}
								else if(e.GetType() == typeof(DrawImage))
								{
									DrawImage img = (DrawImage) e;
									temptext.Copy(img.InsertEast, img.InsertNorth);
									fprintf(String.Format(format, 
										img.TheText,
										PgmSet.DistanceTextSpecial_US(temptext.e*factor, metric), PgmSet.DistanceTextSpecial_US(temptext.n*factor,metric),
										PgmSet.DistanceTextSpecial_US(img.Height, metric),PgmSet.DistanceTextSpecial_US(img.Rotation,metric), "" , bold, italic, underline, img.Justify));

								}
							}
						}
					}
				}
			}
			return;
		}		
		/// <summary>
		/// Trims the name and passes it through CStools.GetValidName, then keeps it only if the key
		/// is new. Null or empty names are ignored. layerIDNames must already exist.
		/// </summary>
		public virtual void AddLayerName(long key, string name)
		{
			if(!string.IsNullOrEmpty(name))
			{
				string upr = name.Trim();
				upr = CStools.GetValidName(upr);
				if(!layerIDNames.ContainsKey(key))
					layerIDNames.Add(key, upr);
			}
		}
		public void AddPointLayer(uint pt, string lay)
		{
			if(!pointsLayerNames.ContainsKey(pt))
				pointsLayerNames.Add(pt, lay);
		}
		/// <summary>
		/// Returns "NA" for an ID that no load added.
		/// </summary>
		public string GetLayerName(long id)
		{
			if(!layerIDNames.ContainsKey(id))
				return "NA";
			else
				return layerIDNames[id];
		}
		// Although this function could be named GetSortedLayerNamesArray(), it would be more confusing that the
		// LayerManager.GetSortedLayerNamesArray, whereas this one removes duplicates whereas LayerManager.GetSortedLayerNamesArray
		// does not!
		public string[] GetSortedLayerNamesList()
		{
			// Copies the names, sorts them, then makes two passes over adjacent names: one counts
			// the distinct names and the other fills the array. For example, {"B","A","B"} gives
			// ["A","B"]. It returns null when no names exist.
			ArrayList names = new ArrayList();
			
			foreach(long key in layerIDNames.Keys)
				names.Add(layerIDNames[key]);

			if(names.Count > 0)
			{
				names.Sort();
				int cnt=0;
				string prev = "";
				foreach(string s in names)
				{
					if(s != prev)
						cnt++;
					prev = s;
				}
				string[] arr = new string[cnt];
				cnt=0;
				prev = "";
				foreach(string s in names)
				{
					if(s != prev)
						arr[cnt++] = s;
					prev = s;
				}

				return arr;
			}
			return null;
		}
		/// <summary>
		/// Rebuilds layerIDNames from the layers of the given entities. Entities whose layer ID is
		/// unknown are skipped, and repeated IDs keep their first name.
		/// </summary>
		public virtual void LoadLayers(LayerManager LayerMng, ArrayList Entities)
		{
			layerIDNames = new SortedList<long,string>(100);
			// get all the unique layer names in the selected entities
			for (int cnt=0; cnt < Entities.Count; cnt++)
			{
				Entity ent = (Entity)Entities[cnt];
				Layer lay = LayerMng.GetLayerByID(ent.LayerID);
				if(lay != null)
					AddLayerName(ent.LayerID, lay.LayerName);
			}
		}
		// Wrappers for FileStream Write functions
		public void fprintf()
		{
			// Throws if no stream is open, with the open error when OpenDocument failed.
			if (fs == null && openError != null)
				throw openError;
			// Writes only a line end, using the writer's newline.
			fs.WriteLine("");
		}
		public void fprintf(string data)
		{
			if (fs == null && openError != null)
				throw openError;
			// Null or empty text produces just a line end.
			if(string.IsNullOrEmpty(data))
			{
				fs.WriteLine("");
				return;
			}
			StringBuilder sb = new StringBuilder();
			// We need to convert new line characters from linux to windows style
			for(int cnt=0; cnt < data.Length; cnt++)
			{
				// Each '\n' is expanded to "\r\n", so "a\nb" is written as "a\r\nb".
				if(data[cnt] == '\n')
					sb.Append("\r\n");
				else
					sb.Append(data[cnt]);
			}
			fs.Write(sb.ToString());
		}
		#endregion

	}
}
