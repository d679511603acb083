/*
 * Writes drawing and survey data as text files: a setout listing, a sectioned exchange file with
 * [LAYERS], [POINTS], [LINES], [ARCS] and [TEXT], line-style and symbol definitions, and a title
 * block. A constructor or OpenDocument builds a path, opens a stream whose mode and access come
 * from CurrentOpenType, and wraps it in a StreamWriter. Every export then writes through fprintf,
 * which turns each '\n' into "\r\n". Exports read entities from LayerManager layers and
 * coordinates from MCDManager file points and layers, and format distances and bearings through
 * CurrentSettings. The shared lists (ids, points, setoutdata, layerIDNames) are rebuilt by the
 * loading methods and emptied by Close. If the open failed, its exception is rethrown at the first
 * write.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using CommonSettings;
using ResourcesBase;
using JaltaRa;
using File_MCD;
using Base;
namespace DrawTools
{
    [ComVisible(false)]
    public class FileManagerBase : IDisposable
    {
        /// <summary>
        /// The values are only compared for equality in GetFileAccess and GetFileMode. A combined
        /// value such as Read | Write, or ReadWrite itself, falls through to the
        /// FileAccess.ReadWrite and FileMode.OpenOrCreate case.
        /// </summary>
        [Flags]
        public enum OpenType
        {
            None = 0,
            Read = 2,
            ReadWrite = 4,
            Write = 8,
            Append = 16
        }
        /// <summary>
        /// The values are powers of two so that they can be combined in CurrentDatumShift.
        /// </summary>
        [Flags]
        public enum DatumShift
        {
            None = 0,
            ToPaperUnits = 2,
            ShiftOrigin = 4,
            InvertYAxis = 8
        }
        public FileManagerBase.DatumShift CurrentDatumShift;
        /// <summary>
        /// Holds the full path that OpenDocument built. It is set even when the open failed, and
        /// OpenPrintFile hands it on.
        /// </summary>
        public string CurrentFileName = "";
        /// <summary>
        /// SymbolLinestyleSave compares this exactly against "sym" and "lin" to choose the output
        /// layout.
        /// </summary>
        public string CurrentExtension = "";
        /// <summary>
        /// The default Write maps to FileMode.Create, which empties an existing file.
        /// </summary>
        public FileManagerBase.OpenType CurrentOpenType = FileManagerBase.OpenType.Write;
        /// <summary>
        /// This is null when the file-name-only constructor is used. OpenDocument then takes
        /// fileName as given, but every method that formats distances or bearings dereferences it.
        /// </summary>
        protected CurrentSettings PgmSet;
        protected CommonSettings.Files.DocManagerBase DocMng;
        /// <summary>
        /// The raw stream from DocManagerBase.GetFileStream. The writer fs sits on top of it, and
        /// output goes only through fs.
        /// </summary>
        protected Stream isfs;
        protected StreamWriter fs;
        // Why the last open failed. The first write without a writer throws it, so the caller
        // reports the real reason.
        protected Exception openError;
        protected int fileDistanceUnit;
        protected int mcdDistanceUnit;
        /// <summary>
        /// Entity IDs of the point entities picked up by LoadSetoutEntitiesSelected, sorted
        /// ascending after loading.
        /// </summary>
        protected ArrayList ids;
        /// <summary>
        /// Point numbers found within the setout radius, sorted ascending after loading.
        /// </summary>
        protected ArrayList points;
        /// <summary>
        /// SetoutData records for each point within the radius. It is sorted with ArrayList.Sort,
        /// so the order comes from SetoutData's own comparison of its keys.
        /// </summary>
        protected ArrayList setoutdata;
        /// <summary>
        /// Maps layer ID to layer name. LoadSetoutEntitiesSelected, AS5Save and LoadLayers each
        /// replace it with a new list, and GetSortedLayerNamesList and GetLayerName read it.
        /// </summary>
        protected SortedList<long, string> layerIDNames;
        /// <summary>
        /// Point number to layer name, filled through AddPointLayer, where the first name given for
        /// a point is kept.
        /// </summary>
        protected SortedList<uint, string> pointsLayerNames;
        /// <summary>
        /// Opens nothing. OpenDocument has to run before any export writes, because fs stays null
        /// until then.
        /// </summary>
        public FileManagerBase(CurrentSettings pgmset, CommonSettings.Files.DocManagerBase docMng)
        {
            this.PgmSet = pgmset;
            this.DocMng = docMng;
        }
        /// <summary>
        /// With no settings or document manager, OpenDocument uses fileName plus the extension as
        /// the path. The file is opened in Write mode, which creates it or empties an existing one.
        /// </summary>
        public FileManagerBase(string fileName, string ext)
        {
            this.PgmSet = null;
            this.DocMng = null;
            this.CurrentOpenType = FileManagerBase.OpenType.Write;
            this.OpenDocument(fileName, ext);
        }
        /// <summary>
        /// The caller picks the open type here. GetFileMode and GetFileAccess turn it into the
        /// FileMode and FileAccess passed to the stream.
        /// </summary>
        public FileManagerBase(CurrentSettings pgmset, CommonSettings.Files.DocManagerBase docMng, string fileName, string ext, FileManagerBase.OpenType type)
        {
            this.PgmSet = pgmset;
            this.CurrentOpenType = type;
            this.DocMng = docMng;
            this.OpenDocument(fileName, ext);
        }
        /// <summary>
        /// Same as the previous constructor, but always in Write mode.
        /// </summary>
        public FileManagerBase(CurrentSettings pgmset, CommonSettings.Files.DocManagerBase docMng, string fileName, string ext)
        {
            this.PgmSet = pgmset;
            this.CurrentOpenType = FileManagerBase.OpenType.Write;
            this.DocMng = docMng;
            this.OpenDocument(fileName, ext);
        }
        /// <summary>
        /// Closes the file and lists, then blocks the calling thread for 100 ms before returning.
        /// </summary>
        public void Dispose()
        {
            this.Close();
            System.Threading.Thread.Sleep(100);
        }
        /// <summary>
        /// Closing the writer first flushes its buffered text to the stream, and the stream is
        /// closed after it. The fields are set to null, so calling this again does nothing to the
        /// file. The lists are cleared but kept, so later reads see them empty.
        /// </summary>
        public void Close()
        {
            if (this.fs != null)
            {
                this.fs.Close();
            }
            if (this.isfs != null)
            {
                this.isfs.Close();
            }
            this.fs = null;
            this.isfs = null;
            if (this.ids != null)
            {
                this.ids.Clear();
            }
            if (this.points != null)
            {
                this.points.Clear();
            }
            if (this.setoutdata != null)
            {
                this.setoutdata.Clear();
            }
            if (this.layerIDNames != null)
            {
                this.layerIDNames.Clear();
            }
            if (this.pointsLayerNames != null)
            {
                this.pointsLayerNames.Clear();
            }
        }
        /// <summary>
        /// Builds the target path, opens it, and returns false instead of throwing when the open
        /// fails. For example, with an empty fileName and DocMng.FileName "C:\Jobs\Site.MCD", the
        /// path is lowered to "c:\jobs\site.mcd" and cut at ".mcd" to give "c:\jobs\site". With ext
        /// "csv" it becomes "c:\jobs\site.csv".
        /// </summary>
        public virtual bool OpenDocument(string fileName, string ext)
        {
            StringBuilder stringBuilder = new StringBuilder();
            this.CurrentFileName = "";
            this.CurrentExtension = ext;
            // The document-derived name is used only when no fileName is passed and settings
            // exist. Without settings, an empty fileName yields a path made of just the extension.
            if (string.IsNullOrEmpty(fileName) && this.PgmSet != null)
            {
                string documentName = "";
                if (this.DocMng != null)
                {
                    documentName = this.DocMng.FileName;
                }
                // When the document has no name yet, the folder is the configured DataFiles
                // directory if it exists, or else the platform startup path.
                // DocMng.FileNameNotNull is joined to it.
                if (string.IsNullOrEmpty(documentName))
                {
                    if (Directory.Exists(this.PgmSet.GetGeneralSettings.DataFiles))
                    {
                        stringBuilder.Append(this.PgmSet.GetGeneralSettings.DataFiles);
                    }
                    else
                    {
                        stringBuilder.Append(Platform.Execute(Task.StartupPath));
                    }
                    stringBuilder.Append(Path.DirectorySeparatorChar);
                    if (this.DocMng != null)
                    {
                        stringBuilder.Append(this.DocMng.FileNameNotNull);
                    }
                    documentName = stringBuilder.ToString();
                    stringBuilder.Length = 0;
                }
                // Only when ".mcd" is present is the lowered copy used for the prefix, so such a
                // path loses its capital letters. Any other path keeps its original case.
                string lowerFileName = documentName.ToLower();
                if (lowerFileName.Contains(".mcd"))
                {
                    int mcdIndex = lowerFileName.IndexOf(".mcd", 0);
                    stringBuilder.Append(lowerFileName.Substring(0, mcdIndex));
                }
                else
                {
                    stringBuilder.Append(documentName);
                }
            }
            else
            {
                stringBuilder.Append(fileName);
            }
            // The test is "contains anywhere" on a lowered copy. For example, "report.csv.bak"
            // with ext "csv" already contains ".csv", so nothing is appended.
            if (!stringBuilder.ToString().ToLower().Contains("." + ext))
            {
                stringBuilder.Append("." + ext);
            }
            bool result = true;
            try
            {
                // The mode and access both come from CurrentOpenType, and they must agree. For
                // example, FileMode.Append is accepted only together with FileAccess.Write.
                this.isfs = CommonSettings.Files.DocManagerBase.GetFileStream(stringBuilder.ToString(), this.GetFileMode(), this.GetFileAccess());
                // OpenOrCreate keeps existing content, so the length is set to 0 to start from an
                // empty file. Append mode is not touched and writes after the existing text.
                if (this.GetFileMode() == FileMode.OpenOrCreate)
                {
                    this.isfs.SetLength(0L);
                }
                this.fs = new StreamWriter(this.isfs);
            }
            catch (Exception ex)
            {
                this.openError = ex;
                result = false;
            }
            // The path is recorded whether or not the open worked.
            this.CurrentFileName = stringBuilder.ToString();
            return result;
        }
        /// <summary>
        /// Closing first flushes the text and releases the file. Only then are the file's name and
        /// directory passed to Platform.GetProcessManager along with "notepad.exe".
        /// </summary>
        public virtual void OpenPrintFile()
        {
            this.Close();
            Platform.GetProcessManager("notepad.exe", Path.GetFileName(this.CurrentFileName), Path.GetDirectoryName(this.CurrentFileName));
        }
        /// <summary>
        /// Write and Append both give write-only access, Read gives read-only access, and any other
        /// value, including combined flags, gives ReadWrite.
        /// </summary>
        private FileAccess GetFileAccess()
        {
            if (this.CurrentOpenType == FileManagerBase.OpenType.Write)
            {
                return FileAccess.Write;
            }
            if (this.CurrentOpenType == FileManagerBase.OpenType.Read)
            {
                return FileAccess.Read;
            }
            if (this.CurrentOpenType == FileManagerBase.OpenType.Append)
            {
                return FileAccess.Write;
            }
            return FileAccess.ReadWrite;
        }
        /// <summary>
        /// Write creates or truncates the file, Read requires an existing file, Append opens at the
        /// end, and anything else uses OpenOrCreate, which OpenDocument then truncates.
        /// </summary>
        private FileMode GetFileMode()
        {
            if (this.CurrentOpenType == FileManagerBase.OpenType.Write)
            {
                return FileMode.Create;
            }
            if (this.CurrentOpenType == FileManagerBase.OpenType.Read)
            {
                return FileMode.Open;
            }
            if (this.CurrentOpenType == FileManagerBase.OpenType.Append)
            {
                return FileMode.Append;
            }
            return FileMode.OpenOrCreate;
        }
        /// <summary>
        /// The text goes through fprintf, so each '\n' in data becomes "\r\n", and an empty or null
        /// string still writes a blank line.
        /// </summary>
        public virtual void SaveText(string data)
        {
            this.fprintf(data);
        }
        /// <summary>
        /// Lists setout bearings and distances from station pt to the selected points within
        /// radius. func "set" writes a headed report with fixed columns, and "csv" writes
        /// tab-separated rows. Any other func writes no rows, though the point data is still
        /// loaded. optionFlags[0] lists points in setoutdata order, optionFlags[1] groups them by
        /// layer name, and with neither set nothing is listed. optionFlags needs at least four
        /// entries, since the loader reads indexes 2 and 3.
        /// </summary>
        public virtual void SetoutSave(LayerManager LayerMng, MCDManager MCDMng, string func, uint pt, uint bspt, double radius, bool[] optionFlags)
        {
            double backsightBearing = 0.0;
            double bearing = 0.0;
            double distance = 0.0;
            // The heading starts as the plain setout title. It switches to the backsight title
            // only when the station exists in the file and a backsight number was given.
            string heading = PDN_Resources.GetString("Print.Setout.Head10.Text");
            PDN_Resources.GetString("Print.Setout.Head20.Text");
            // If the station point is not in the file, the headers are still written but no rows
            // follow.
            MCfilept stationPoint = MCDMng.GetFilePoint(pt);
            if (stationPoint != null && bspt != 0u)
            {
                heading = PDN_Resources.GetString("Print.Setout.Head12.Text");
                MCfilept backsightPoint = MCDMng.GetFilePoint(bspt);
                // The backsight bearing is taken from the station to the backsight point. Listed
                // bearings are measured from it. Without a backsight it stays 0, so bearings are
                // plain grid bearings, as they are when the backsight point is not in the file.
                if (backsightPoint != null)
                    SurveyMaths.polar(backsightPoint.east - stationPoint.east, backsightPoint.north - stationPoint.north, ref backsightBearing, ref distance);
            }
            if (func == "set")
            {
                this.fprintf();
                // The heading is followed on the same line by the current local date and time.
                this.fprintf(heading + string.Format("                                 {0}\n", DateTime.Now));
                this.fprintf();
                this.fprintf(string.Format("{0,-12} . . : {1}\n", PDN_Resources.GetStringCommon("Station"), pt));
                if (bspt != 0u)
                {
                    this.fprintf(string.Format("{0,-12} . . : {1}\n", PDN_Resources.GetStringCommon("Backsight"), bspt));
                    // The backsight bearing is shown through the settings' bearing formatter. It
                    // stays 0 if the backsight point was not found.
                    this.fprintf(string.Format("{0,-12} . . : {1}\n", PDN_Resources.GetStringCommon("BearingFrom"), this.PgmSet.BearingText(backsightBearing)));
                }
                this.fprintf(string.Format("{0,-12} . . : {1}\n", PDN_Resources.GetStringCommon("Radius"), this.PgmSet.DistanceText(radius)));
                this.fprintf();
            }
            // Rebuilds setoutdata and layerIDNames from the selected point entities only
            // (allPoints is false). Both loops below read what this leaves behind, so it must run
            // first.
            this.LoadSetoutEntitiesSelected(LayerMng, MCDMng, false, pt, radius, optionFlags, backsightBearing);
            int i = 0;
            int index = 0;
            if (func == "set")
            {
                // Column headings for the "set" report are padded to widths 11, 12, 12, 21 and 12,
                // roughly matching the row format used below.
                this.fprintf(string.Format(" {0,-11}{1,-12}{2,-12}{3,-21}{4,-12}", new object[]
				{
					PDN_Resources.GetStringCommon("Point"),
					PDN_Resources.GetStringCommon("BearingFrom"),
					PDN_Resources.GetStringCommon("Distance"),
					PDN_Resources.GetStringCommon("Code"),
					PDN_Resources.GetStringCommon("Layer")
				}));
                this.fprintf();
                this.fprintf("=====================================================================================\n");
            }
            if (stationPoint != null)
            {
                if (optionFlags[0])
                {
                    // previousPoint starts at 0, so point number 0 is never listed. A point equal
                    // to the one just listed is skipped, and so is the station itself.
                    uint previousPoint = 0u;
                    for (i = 0; i < this.setoutdata.Count; i++)
                    {
                        uint point = ((SetoutData)this.setoutdata[i]).Point;
                        if (point != previousPoint && point != pt)
                        {
                            previousPoint = point;
                            MCfilept setoutPoint = MCDMng.GetFilePoint(point);
                            if (setoutPoint != null)
                            {
                                // The bearing and distance are worked out again from the
                                // coordinates instead of being read from SetoutData. The bearing
                                // is then turned relative to the backsight and normalised by
                                // SurveyMaths.degrees.
                                SurveyMaths.polar(setoutPoint.east - stationPoint.east, setoutPoint.north - stationPoint.north, ref bearing, ref distance);
                                bearing = SurveyMaths.degrees(bearing - backsightBearing);
                                // The radius is inclusive. Points were already filtered against it
                                // while loading, so this check repeats the same test.
                                if (distance <= radius)
                                {
                                    // The layer name for each row comes from LayerMng.FindLayer
                                    // and GetLayerName, not from layerIDNames.
                                    long id = LayerMng.FindLayer(point);
                                    string layerName = LayerMng.GetLayerName(id);
                                    if (func == "set")
                                    {
                                        this.fprintf(string.Format("{0,6} {1,12} {2,12}    {3,-20} {4}\n", new object[]
										{
											point,
											this.PgmSet.BearingText(bearing),
											this.PgmSet.DistanceText(distance),
											setoutPoint.code,
											layerName
										}));
                                    }
                                    else
                                    {
                                        if (func == "csv")
                                        {
                                            this.fprintf(string.Format("{0}\t{1}\t{2}\t{3}\t{4}\n", new object[]
											{
												point,
												this.PgmSet.BearingText(bearing),
												this.PgmSet.DistanceText(distance),
												setoutPoint.code,
												layerName
											}));
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Returning here means optionFlags[1] is looked at only when optionFlags[0] is
                    // false.
                    return;
                }
                if (optionFlags[1])
                {
                    // The names come sorted and without repeats, or null when no layer was
                    // recorded, in which case layerCount is 0 and the loop is skipped.
                    string[] sortedLayerNamesList = this.GetSortedLayerNamesList();
                    int layerCount = sortedLayerNamesList != null ? sortedLayerNamesList.Length : 0;
                    index = 0;
                    bool layerHasRows = false;
                    // Each layer name scans the whole of setoutdata, so the work grows with the
                    // number of names times the number of records.
                    while (index < layerCount && layerCount > 0)
                    {
                        string layerName = sortedLayerNamesList[index];
                        index++;
                        // A name with no matching layer in the MCD data is skipped entirely, even
                        // if points were loaded from it.
                        MClayer mCLayerByName = MCDMng.GetMCLayerByName(layerName);
                        if (mCLayerByName != null)
                        {
                            layerHasRows = false;
                            uint previousPoint = 0u;
                            for (i = 0; i < this.setoutdata.Count; i++)
                            {
                                uint point = ((SetoutData)this.setoutdata[i]).Point;
                                // Unlike the ungrouped branch, the station point is not excluded
                                // here. It can be listed with distance 0 if it was selected.
                                if (point != previousPoint)
                                {
                                    previousPoint = point;
                                    MCfilept setoutPoint = MCDMng.GetFilePoint(point);
                                    if (setoutPoint != null)
                                    {
                                        long pointLayerId = LayerMng.FindLayer(point);
                                        SurveyMaths.polar(setoutPoint.east - stationPoint.east, setoutPoint.north - stationPoint.north, ref bearing, ref distance);
                                        bearing = SurveyMaths.degrees(bearing - backsightBearing);
                                        // A point is listed under this layer only when the
                                        // LayerManager layer ID for the point equals the MCD
                                        // layer's ID.
                                        if (distance <= radius && pointLayerId == mCLayerByName.ID)
                                        {
                                            // A blank line is written before the first row of each
                                            // layer that has rows. Layers with no rows write
                                            // nothing.
                                            if (!layerHasRows)
                                            {
                                                layerHasRows = true;
                                                this.fprintf();
                                            }
                                            if (func == "set")
                                            {
                                                this.fprintf(string.Format("{0,6} {1,12} {2,12}    {3,-20} {4}\n", new object[]
												{
													point,
													this.PgmSet.BearingText(bearing),
													this.PgmSet.DistanceText(distance),
													setoutPoint.code,
													layerName
												}));
                                            }
                                            else
                                            {
                                                if (func == "csv")
                                                {
                                                    this.fprintf(string.Format("{0}\t{1}\t{2}\t{3}\t{4}\n", new object[]
													{
														point,
														this.PgmSet.BearingText(bearing),
														this.PgmSet.DistanceText(distance),
														setoutPoint.code,
														layerName
													}));
                                                }
                                            }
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
        /// Replaces points, layerIDNames, setoutdata and ids with new lists, then walks every layer
        /// that is neither a system layer nor deleted. Each live DrawPoint entity that is selected,
        /// or every one when allPoints is true, adds its ID, and its layer name once per layer.
        /// Each of its point numbers found in the file and within radius of stnpt adds a SetoutData
        /// record and its number. Everything is sorted at the end. If stnpt is not in the file, all
        /// four lists stay empty.
        /// </summary>
        public virtual void LoadSetoutEntitiesSelected(LayerManager LayerMng, MCDManager MCDMng, bool allPoints, uint stnpt, double radius, bool[] flags, double backBearing)
        {
            this.points = new ArrayList(1024);
            this.layerIDNames = new SortedList<long, string>(100);
            this.setoutdata = new ArrayList(100);
            this.ids = new ArrayList();
            double bearing = 0.0;
            double r = 0.0;
            MCfilept stationPoint = MCDMng.GetFilePoint(stnpt);
            if (stationPoint != null && LayerMng.TheLayers != null)
            {
                foreach (Layer layer in LayerMng.TheLayers)
                {
                    bool layerNameAdded = false;
                    if (!layer.SystemFlag && !layer.Deleted)
                    {
                        foreach (Entity entity in layer.Items)
                        {
                            // The type test is exact, so classes derived from DrawPoint are not
                            // picked up. The non-short-circuit | still only ORs the two flags.
                            if (!entity.Deleted && entity != null && entity.GetType() == typeof(DrawPoint) && (entity.Selected | allPoints))
                            {
                                this.ids.Add(entity.ID);
                                // SortedList.Add throws on a key already present. The flag stops
                                // the same layer being added twice, but it also means the layer
                                // IDs walked must all differ.
                                if (!layerNameAdded)
                                {
                                    this.layerIDNames.Add(layer.ID, layer.LayerName);
                                }
                                // The layer name is recorded as soon as a qualifying entity is
                                // found, even if none of its points falls within the radius.
                                layerNameAdded = true;
                                foreach (uint pointNo in entity.GetAllPointNos())
                                {
                                    MCfilept setoutPoint = MCDMng.GetFilePoint(pointNo);
                                    if (setoutPoint != null)
                                    {
                                        SurveyMaths.polar(setoutPoint.east - stationPoint.east, setoutPoint.north - stationPoint.north, ref bearing, ref r);
                                        // The test is inclusive. With radius 0, only points that
                                        // sit exactly on the station pass.
                                        if (r <= radius)
                                        {
                                            SetoutData setoutData = new SetoutData();
                                            setoutData.Point = pointNo;
                                            // The stored angle is the point's bearing less
                                            // backBearing, in degrees, as in SetoutSave. It becomes
                                            // the sort key only when flags[3] is set and flags[2]
                                            // is not.
                                            bearing = SurveyMaths.degrees(bearing - backBearing);
                                            // flags[2] sorts by point number, so point 57 gets key
                                            // 57. Otherwise, flags[3] sorts by relative bearing
                                            // times 1000, truncated, so 123.4567 degrees gives
                                            // 123456. With neither set, SortKey keeps whatever
                                            // SetoutData starts with.
                                            if (flags[2])
                                            {
                                                setoutData.SortKey = (long)((ulong)pointNo);
                                            }
                                            else
                                            {
                                                if (flags[3])
                                                {
                                                    setoutData.SortKey = (long)(bearing * 1000.0);
                                                }
                                            }
                                            this.setoutdata.Add(setoutData);
                                            this.points.Add(pointNo);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // The point numbers sort numerically, and ids sort by the natural ordering of the
            // entity ID type.
            if (this.points.Count > 0)
            {
                this.points.Sort();
            }
            if (this.ids.Count > 0)
            {
                this.ids.Sort();
            }
            if (this.setoutdata.Count > 0)
            {
                this.setoutdata.Sort();
            }
        }
        /// <summary>
        /// Writes the command word with its unit name on one line. Returns false for units 3 and 4
        /// and true for any other value. Every caller here passes 0, so only the bare command is
        /// written and the result is true.
        /// </summary>
        public virtual bool PrintUnitHeader(int units, string command)
        {
            bool result = true;
            this.fprintf(this.GetUnitHead(units, command, ref result) + "\n");
            return result;
        }
        /// <summary>
        /// metric is only ever cleared, for units 3 and 4, and never set, so the caller must start
        /// it at true. An unlisted unit leaves just the command.
        /// </summary>
        private string GetUnitHead(int units, string command, ref bool metric)
        {
            string result = command;
            switch (units)
            {
                case 0:
                    result = command;
                    break;
                case 1:
                    result = command + " metre";
                    break;
                case 2:
                    result = command + " millimetre";
                    break;
                case 3:
                    result = command + " inch";
                    metric = false;
                    break;
                case 4:
                    result = command + " foot";
                    metric = false;
                    break;
            }
            return result;
        }
        /// <summary>
        /// The multiplier applied to coordinates before formatting. For example, unit 2 turns 2500
        /// into 2500 × 0.001 = 2.5. Unit 3 uses 0.08333, and units 0, 1, 4 and any unlisted value
        /// leave values unchanged.
        /// </summary>
        public virtual double GetUnitsConvertFactor(int units)
        {
            double result = 1.0;
            switch (units)
            {
                case 0:
                    result = 1.0;
                    break;
                case 1:
                    result = 1.0;
                    break;
                case 2:
                    result = 0.001;
                    break;
                case 3:
                    result = 0.08333;
                    break;
                case 4:
                    result = 1.0;
                    break;
            }
            return result;
        }
        /// <summary>
        /// The multiplier for the length or radius written by the line-style and symbol exports.
        /// Units 0 to 2 use 0.001, so a length of 5000 prints as 5. Units 3 and 4 use 0.08333, and
        /// any other value uses 1.0.
        /// </summary>
        public virtual double GetPaperUnitsConvertFactor(int units)
        {
            double result = 1.0;
            switch (units)
            {
                case 0:
                    result = 0.001;
                    break;
                case 1:
                    result = 0.001;
                    break;
                case 2:
                    result = 0.001;
                    break;
                case 3:
                    result = 0.08333;
                    break;
                case 4:
                    result = 0.08333;
                    break;
            }
            return result;
        }
        /// <summary>
        /// Writes one sectioned file in a fixed order: [VERSION], [LAYERS], then [POINTS], [LINES],
        /// [ARCS] and [TEXT], each from its own full pass over every layer. Only entities are
        /// tested for Deleted, not layers. Entities are matched by exact type, and each entity is
        /// labelled with its parent layer's name as cleaned by CStools.GetValidName. layerIDNames
        /// is replaced here, so names left by an earlier load are lost.
        /// </summary>
        public virtual void AS5Save(LayerManager LayerMng, MCDManager MCDMng)
        {
            this.layerIDNames = new SortedList<long, string>(100);
            int nextLineId = 1;
            int nextArcId = 1;
            this.fprintf("[VERSION]\n");
            this.fprintf("1.0\n");
            this.fprintf("\n");
            this.fprintf("[LAYERS]\n");
            if (LayerMng.TheLayers != null)
            {
                for (int i = 0; i < LayerMng.TheLayers.Count; i++)
                {
                    Layer layer = LayerMng.TheLayers[i];
                    // Internal layers are registered under their parent's ID. Since AddLayerName
                    // keeps the first name given for a key, a parent's own name wins only if it is
                    // added first.
                    if (layer.IsValidInternalLayer())
                    {
                        this.AddLayerName(layer.ParentID, layer.LayerName);
                    }
                    else
                    {
                        this.AddLayerName(layer.ID, layer.LayerName);
                    }
                }
            }
            // The layer list is written from the sorted, de-duplicated names, not in layer order,
            // and is written nothing when there are none.
            string[] sortedLayerNamesList = this.GetSortedLayerNamesList();
            for (int j = 0; sortedLayerNamesList != null && j < sortedLayerNamesList.Length; j++)
            {
                this.fprintf(string.Format("L={0},SC=0.000,P1=-1,P2=-1,T=0", sortedLayerNamesList[j]));
                this.fprintf("\n");
            }
            this.fprintf("\n");
            this.fprintf("[POINTS]\n");
            if (LayerMng.TheLayers != null)
            {
                foreach (Layer layer in LayerMng.TheLayers)
                {
                    string layerName = CStools.GetValidName(LayerMng.GetLayerByID(layer.ParentID).LayerName);
                    foreach (Entity entity in layer.Items)
                    {
                        if (!entity.Deleted && entity != null && entity.GetType() == typeof(DrawPoint))
                        {
                            // Only the first point number of each point entity is exported.
                            // Entities whose point is not in the file are skipped without output.
                            MCfilept filePoint = MCDMng.GetFilePoint(entity.GetPointNo(0));
                            if (filePoint != null)
                            {
                                // Bit 16 of T marks a point as contourable. It is the only bit set
                                // here.
                                uint typeFlags = 0u;
                                if (filePoint.Contourable())
                                {
                                    typeFlags |= 16u;
                                }
                                // With the "#.0000000" pattern, a zero integer part is dropped.
                                // For example, an easting of 0.5 is written as ".5000000", and 0
                                // as ".0000000".
                                this.fprintf(string.Format("ID={0},X={1:#.0000000},Y={2:#.0000000},Z={3:#.0000000},C={4}", new object[]
								{
									filePoint.ptno,
									filePoint.east,
									filePoint.north,
									filePoint.height,
									filePoint.code
								}));
                                this.fprintf("\n");
                                // P carries the colour of the entity's own layer, while L carries
                                // the parent layer's name.
                                this.fprintf(string.Format("L={0},P={1},S=0,XS=1.000,YS=1.000,R=0.000,T={2}", layerName, layer.MCColour, typeFlags));
                                this.fprintf("\n");
                            }
                        }
                    }
                }
            }
            this.fprintf("\n");
            this.fprintf("[LINES]\n");
            if (LayerMng.TheLayers != null)
            {
                foreach (Layer layer in LayerMng.TheLayers)
                {
                    Layer parentLayer = LayerMng.GetLayerByID(layer.ParentID);
                    string layerName = CStools.GetValidName(parentLayer.LayerName);
                    foreach (Entity entity in layer.Items)
                    {
                        if (!entity.Deleted && entity != null && entity.GetType() == typeof(DrawLine))
                        {
                            // For lines, bit 16 comes from the parent layer's breakline setting,
                            // not from the points.
                            uint typeFlags = 0u;
                            if (parentLayer.MCBreakline)
                            {
                                typeFlags |= 16u;
                            }
                            // Line IDs run 1, 2, 3 and so on, in the order layers and items are
                            // walked. P1 and P2 are the entity's first two point numbers.
                            this.fprintf(string.Format("ID={0},STR=0,P1={1},P2={2}", nextLineId++, entity.GetPointNo(0), entity.GetPointNo(1)));
                            this.fprintf("\n");
                            this.fprintf(string.Format("L={0},P={1},S=0,XS=1.000,YS=1.000,T={2}", layerName, parentLayer.MCColour, typeFlags));
                            this.fprintf("\n");
                        }
                    }
                }
            }
            this.fprintf("\n");
            this.fprintf("[ARCS]\n");
            if (LayerMng.TheLayers != null)
            {
                // Arc IDs continue from the next free line ID plus 100. For example, after 5 lines
                // (nextLineId is 6), arcs start at 106.
                nextArcId = nextLineId + 100;
                foreach (Layer layer in LayerMng.TheLayers)
                {
                    Layer parentLayer = LayerMng.GetLayerByID(layer.ParentID);
                    string layerName = CStools.GetValidName(parentLayer.LayerName);
                    foreach (Entity entity in layer.Items)
                    {
                        // Point index 0 is taken as the arc start, 1 as the centre and 2 as the
                        // end.
                        if (entity != null && !entity.Deleted && entity.GetType() == typeof(Draw2PointArc))
                        {
                            Draw2PointArc draw2PointArc = (Draw2PointArc)entity;
                            double startRadius = 0.0;
                            double arcRadius = 0.0;
                            double bng = 0.0;
                            double endBearing = 0.0;
                            double chordBearing = 0.0;
                            double distance = 0.0;
                            int validPointCount = 0;
                            MCfilept startPoint = MCDMng.GetFilePoint(draw2PointArc.GetPointNo(0));
                            if (startPoint != null && startPoint.IsValid())
                            {
                                validPointCount++;
                            }
                            MCfilept endPoint = MCDMng.GetFilePoint(draw2PointArc.GetPointNo(2));
                            if (endPoint != null && endPoint.IsValid())
                            {
                                validPointCount++;
                            }
                            MCfilept centrePoint = MCDMng.GetFilePoint(draw2PointArc.GetPointNo(1));
                            if (centrePoint != null && centrePoint.IsValid())
                            {
                                validPointCount++;
                            }
                            uint typeFlags = 0u;
                            if (parentLayer.MCBreakline)
                            {
                                typeFlags |= 16u;
                            }
                            // Bearing and radius are worked out only when all three points exist
                            // and are valid. Otherwise the arc is still written, with bearing and
                            // radius left at zero.
                            if (validPointCount == 3)
                            {
                                // The chord bearing runs from start to end. The distance variable
                                // is reused right after for the end radius.
                                SurveyMaths.polar(endPoint.east - startPoint.east, endPoint.north - startPoint.north, ref chordBearing, ref distance);
                                bool chordIsZero = SurveyMaths.iszero(distance);
                                SurveyMaths.polar(startPoint.east - centrePoint.east, startPoint.north - centrePoint.north, ref bng, ref startRadius);
                                SurveyMaths.polar(endPoint.east - centrePoint.east, endPoint.north - centrePoint.north, ref endBearing, ref distance);
                                // The radius is the mean of the start and end radii, so 10.02 and
                                // 9.98 give 10.0. When start and end coincide, the chord is zero
                                // and the start radius alone is used.
                                arcRadius = (startRadius + distance) / 2.0;
                                if (chordIsZero)
                                {
                                    arcRadius = startRadius;
                                }
                            }
                            // P1 is written from point index 2 and P2 from index 0, so the arc's
                            // points appear end first. RAD is written as the negated radius.
                            this.fprintf(string.Format("ID={0},P1={1},P2={2}", nextArcId++, draw2PointArc.GetPointNo(2), draw2PointArc.GetPointNo(0)));
                            this.fprintf("\n");
                            this.fprintf(string.Format("P3={0},BRG={1},RAD={2}", draw2PointArc.GetPointNo(1), chordBearing, -arcRadius));
                            this.fprintf("\n");
                            this.fprintf(string.Format("L={0},P={1},S=0,XS=1.000,YS=1.000,T={2}", layerName, parentLayer.MCColour, typeFlags));
                            this.fprintf("\n");
                        }
                    }
                }
            }
            this.fprintf("\n");
            this.fprintf("[TEXT]\n");
            if (LayerMng.TheLayers != null)
            {
                foreach (Layer layer in LayerMng.TheLayers)
                {
                    string layerName = CStools.GetValidName(LayerMng.GetLayerByID(layer.ParentID).LayerName);
                    foreach (Entity entity in layer.Items)
                    {
                        if (entity != null && !entity.Deleted && entity.GetType() == typeof(DrawText))
                        {
                            DrawText drawText = (DrawText)entity;
                            // Texts that MC_Constants marks as polyline control text are left out.
                            // The displayed form of the text is written, not the stored one.
                            if (!MC_Constants.IsPolylineControlText(drawText.TheText))
                            {
                                string data = drawText.TheDisplayText;
                                this.fprintf(string.Format("TX={0}", data));
                                this.fprintf("\n");
                                this.fprintf(string.Format("P={0},F=1,ST=1,TY=1", layer.MCColour));
                                this.fprintf("\n");
                                PointW pointW = new PointW(drawText.InsertEast, drawText.InsertNorth);
                                // The insert point is written to three decimals and the rotation
                                // to four, with the same zero-dropping "#" pattern as the points.
                                this.fprintf(string.Format("X={0:#.000},Y={1:#.000},R={2:#.0000}", pointW.e, pointW.n, drawText.Rotation));
                                this.fprintf("\n");
                                this.fprintf(string.Format("L={0}\n", layerName));
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Writes a "length" header, then the length scaled by the paper factor for units. For
        /// example, 10000 with units 2 gives 10. Then come every MCD line and arc (no layer
        /// filter), and closing "text" and "end" lines. LayerMng is not read.
        /// </summary>
        public virtual void LinestyleSave(LayerManager LayerMng, MCDManager MCDMng, double length, int units)
        {
            bool metric = this.PrintUnitHeader(0, "length");
            double paperUnitsConvertFactor = this.GetPaperUnitsConvertFactor(units);
            this.fprintf(string.Format("{0,12}\n", this.PgmSet.DistanceTextSpecial_US(length * paperUnitsConvertFactor, metric)));
            foreach (string lineText in this.GetLinesList(MCDMng, null, units, metric))
            {
                this.fprintf(lineText + "\n");
            }
            foreach (string arcText in this.GetArcsList(MCDMng, null, units, metric))
            {
                this.fprintf(arcText + "\n");
            }
            this.fprintf("text\n");
            this.fprintf("end\n");
        }
        /// <summary>
        /// Chooses the layout from the extension given at open time. The compare is exact and
        /// case-sensitive, so any other extension writes nothing.
        /// </summary>
        public virtual void SymbolLinestyleSave(LayerManager LayerMng, MCDManager MCDMng, double length, bool scaleable, int units, string xmlconfigdata)
        {
            if (this.CurrentExtension == "sym")
            {
                this.SymbolSave(MCDMng, length, scaleable, units, xmlconfigdata);
                return;
            }
            if (this.CurrentExtension == "lin")
            {
                this.LinestyleSave(LayerMng, MCDMng, length, units);
            }
        }
        /// <summary>
        /// Writes a list already built by GetSymbolGeometry, adding "\n" after each entry, then the
        /// config data with its brackets converted.
        /// </summary>
        public virtual void SymbolSave(ArrayList geometry, string xmlconfigdata)
        {
            foreach (string geometryLine in geometry)
            {
                this.fprintf(geometryLine + "\n");
            }
            this.fprintf(this.GetCleanSymbolConfigData(xmlconfigdata) + "\n");
        }
        /// <summary>
        /// Same layout as LinestyleSave, but opens with a "true"/"false" scaleable line and a
        /// "radius" header. It ends with the config data after "end".
        /// </summary>
        public virtual void SymbolSave(MCDManager MCDMng, double radius, bool scaleable, int units, string xmlconfigdata)
        {
            this.fprintf(string.Format("{0}\n", scaleable ? "true" : "false"));
            bool metric = this.PrintUnitHeader(0, "radius");
            double paperUnitsConvertFactor = this.GetPaperUnitsConvertFactor(units);
            this.fprintf(string.Format("{0,12}\n", this.PgmSet.DistanceTextSpecial_US(radius * paperUnitsConvertFactor, metric)));
            foreach (string lineText in this.GetLinesList(MCDMng, null, units, metric))
            {
                this.fprintf(lineText + "\n");
            }
            foreach (string arcText in this.GetArcsList(MCDMng, null, units, metric))
            {
                this.fprintf(arcText + "\n");
            }
            this.fprintf("text\n");
            this.fprintf("end\n");
            this.fprintf(this.GetCleanSymbolConfigData(xmlconfigdata) + "\n");
        }
        /// <summary>
        /// Builds the same content as the symbol file in memory, without needing an open file. The
        /// unit header entry has no trailing "\n", unlike its written form. Config data is added
        /// only when it is non-empty.
        /// </summary>
        public virtual ArrayList GetSymbolGeometry(MCDManager MCDMng, double radius, bool scaleable, int units, string xmlconfigdata)
        {
            ArrayList arrayList = new ArrayList();
            bool metric = true;
            arrayList.Add(string.Format("{0}\n", scaleable ? "true" : "false"));
            arrayList.Add(this.GetUnitHead(0, "radius", ref metric));
            double paperUnitsConvertFactor = this.GetPaperUnitsConvertFactor(units);
            arrayList.Add(string.Format("{0,12}\n", this.PgmSet.DistanceTextSpecial_US(radius * paperUnitsConvertFactor, metric)));
            foreach (string lineText in this.GetLinesList(MCDMng, null, units, metric))
            {
                arrayList.Add(lineText + "\n");
            }
            foreach (string arcText in this.GetArcsList(MCDMng, null, units, metric))
            {
                arrayList.Add(arcText + "\n");
            }
            arrayList.Add("text\n");
            arrayList.Add("end\n");
            if (!string.IsNullOrEmpty(xmlconfigdata))
            {
                arrayList.Add(this.GetCleanSymbolConfigData(xmlconfigdata));
            }
            return arrayList;
        }
        /// <summary>
        /// Writes the config with each '(' turned into '&lt;' and each ')' into '&gt;', then a
        /// blank line. For example, "(sym)" becomes "&lt;sym&gt;". A null or empty value writes
        /// nothing.
        /// </summary>
        public virtual void SaveSymbolXML(string xmlconfigdata)
        {
            if (!string.IsNullOrEmpty(xmlconfigdata))
            {
                if (xmlconfigdata.Contains("("))
                {
                    xmlconfigdata = xmlconfigdata.Replace('(', '<');
                }
                if (xmlconfigdata.Contains(")"))
                {
                    xmlconfigdata = xmlconfigdata.Replace(')', '>');
                }
                this.fprintf(xmlconfigdata + "\n");
                this.fprintf();
            }
        }
        /// <summary>
        /// Applies the same bracket conversion as SaveSymbolXML and returns the result. Null or
        /// empty input comes back unchanged.
        /// </summary>
        private string GetCleanSymbolConfigData(string xmlconfigdata)
        {
            if (!string.IsNullOrEmpty(xmlconfigdata))
            {
                if (xmlconfigdata.Contains("("))
                {
                    xmlconfigdata = xmlconfigdata.Replace('(', '<');
                }
                if (xmlconfigdata.Contains(")"))
                {
                    xmlconfigdata = xmlconfigdata.Replace(')', '>');
                }
            }
            return xmlconfigdata;
        }
        /// <summary>
        /// Writes a title block from data: index 0 is the window layer name, 1 the origin point
        /// code, 2 the border layer name and 3 the north point code. It returns 0 when all checks
        /// pass, 1 when no window line connects to the origin, 2 when a chain vertex lies below or
        /// left of the origin, and 3 otherwise when the minimum extents are not zero. minPoint is
        /// set to the negated minimum easting and northing.
        /// </summary>
        public virtual int TitleBlockSave(LayerManager LayerMng, MCDManager MCDMng, string[] data, int units, PointD minPoint)
        {
            int result = 0;
            double originEast = 0.0;
            double originNorth = 0.0;
            double chainEast = 0.0;
            double chainNorth = 0.0;
            int windowLayerIndex = 0;
            int originCodeIndex = 1;
            int borderLayerIndex = 2;
            int northCodeIndex = 3;
            // Unit 0 is passed, so the header is just "origin" and metric is true.
            bool metric = this.PrintUnitHeader(0, "origin");
            // All coordinates in the title block are scaled by this factor for units, unlike the
            // paper factor used by the symbol exports.
            double unitsConvertFactor = this.GetUnitsConvertFactor(units);
            string originText = "";
            string northText = "";
            MCfilept mCPointByCode = MCDMng.GetMCPointByCode(data[originCodeIndex]);
            if (mCPointByCode != null)
            {
                originText = string.Format("{0,12},{1,12}", this.PgmSet.DistanceTextSpecial_US(mCPointByCode.east * unitsConvertFactor, metric), this.PgmSet.DistanceTextSpecial_US(mCPointByCode.north * unitsConvertFactor, metric));
                // The origin seeds both the fixed reference (originEast, originNorth) and the moving chain end
                // (chainEast, chainNorth). If no point has that code, all of these stay at 0,0.
                chainEast = (originEast = mCPointByCode.east);
                chainNorth = (originNorth = mCPointByCode.north);
            }
            // The north point only supplies text. It takes no part in the window chain or the
            // extents.
            mCPointByCode = MCDMng.GetMCPointByCode(data[northCodeIndex]);
            if (mCPointByCode != null)
            {
                northText = string.Format("{0,12},{1,12}", this.PgmSet.DistanceTextSpecial_US(mCPointByCode.east * unitsConvertFactor, metric), this.PgmSet.DistanceTextSpecial_US(mCPointByCode.north * unitsConvertFactor, metric));
            }
            // An empty originText, when no point has the origin code, writes a blank line.
            this.fprintf(string.Format("{0}\n", originText));
            double minEast = 0.0;
            double minNorth = 0.0;
            double maxEast = 0.0;
            double maxNorth = 0.0;
            bool originPending = true;
            this.fprintf("window\n");
            // Keys are the IDs of window lines already joined to the chain, so no line is used
            // twice.
            SortedList sortedList = new SortedList(512);
            // The extents start at the origin, or at 0,0 when there is no origin, so that point
            // always lies inside them.
            minEast = (maxEast = chainEast);
            minNorth = (maxNorth = chainNorth);
            bool windowTraced = false;
            bool originIsLowestVertex = true;
            foreach (Layer layer in LayerMng.TheLayers)
            {
                if (!layer.Deleted && layer.LayerName == data[windowLayerIndex])
                {
                    bool lineAdded = true;
                    // Passes over the layer repeat until one adds no line, so lines can be stored
                    // in any order. For example, with origin A and items B-C then A-B: pass one
                    // skips B-C and takes A-B, leaving the end at B. Pass two takes B-C, and pass
                    // three adds nothing.
                    while (lineAdded)
                    {
                        lineAdded = false;
                        foreach (Entity entity in layer.Items)
                        {
                            if (!entity.Deleted && entity.GetType() == typeof(DrawLine))
                            {
                                if (!sortedList.ContainsKey(entity.ID))
                                {
                                    DrawLine drawLine = (DrawLine)entity;
                                    MCfilept fromPoint = MCDMng.GetFilePoint(drawLine.GetPointNo(0));
                                    MCfilept toPoint = MCDMng.GetFilePoint(drawLine.GetPointNo(1));
                                    // A line joins the chain only if one of its ends matches the
                                    // current chain end (chainEast, chainNorth) within SurveyMaths.isequal.
                                    // The chain is followed without regard to the direction each
                                    // line was drawn in.
                                    if (fromPoint != null && toPoint != null && ((SurveyMaths.isequal(fromPoint.east, chainEast) && SurveyMaths.isequal(fromPoint.north, chainNorth)) || (SurveyMaths.isequal(toPoint.east, chainEast) && SurveyMaths.isequal(toPoint.north, chainNorth))))
                                    {
                                        if (SurveyMaths.isequal(fromPoint.east, chainEast) && SurveyMaths.isequal(fromPoint.north, chainNorth))
                                        {
                                            chainEast = toPoint.east;
                                            chainNorth = toPoint.north;
                                        }
                                        else
                                        {
                                            chainEast = fromPoint.east;
                                            chainNorth = fromPoint.north;
                                        }
                                        lineAdded = true;
                                        sortedList.Add(entity.ID, true);
                                        // The origin is written once, just before the first joined
                                        // vertex. That is also what sets windowTraced.
                                        if (originPending)
                                        {
                                            this.fprintf(string.Format("{0,12},{1,12}\n", this.PgmSet.DistanceTextSpecial_US(originEast * unitsConvertFactor, metric), this.PgmSet.DistanceTextSpecial_US(originNorth * unitsConvertFactor, metric)));
                                            originPending = false;
                                            windowTraced = true;
                                        }
                                        this.fprintf(string.Format("{0,12},{1,12}\n", this.PgmSet.DistanceTextSpecial_US(chainEast * unitsConvertFactor, metric), this.PgmSet.DistanceTextSpecial_US(chainNorth * unitsConvertFactor, metric)));
                                        // originIsLowestVertex is cleared when a chain vertex lies below the
                                        // origin, or level with it and to its left. Directly below
                                        // the origin also counts. That result drives return code
                                        // 2.
                                        if (chainNorth < originNorth || SurveyMaths.isequal(chainNorth, originNorth))
                                        {
                                            if (SurveyMaths.isequal(chainEast, originEast))
                                            {
                                                if (!SurveyMaths.isequal(chainNorth, originNorth))
                                                {
                                                    originIsLowestVertex = false;
                                                }
                                            }
                                            else
                                            {
                                                if (chainEast < originEast)
                                                {
                                                    originIsLowestVertex = false;
                                                }
                                            }
                                        }
                                        if (chainEast < minEast)
                                        {
                                            minEast = chainEast;
                                        }
                                        else
                                        {
                                            if (chainEast > maxEast)
                                            {
                                                maxEast = chainEast;
                                            }
                                        }
                                        if (chainNorth < minNorth)
                                        {
                                            minNorth = chainNorth;
                                        }
                                        else
                                        {
                                            if (chainNorth > maxNorth)
                                            {
                                                maxNorth = chainNorth;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            bool borderLayerFound = false;
            this.fprintf("border\n");
            // Only the first live layer whose name matches exactly is used. Its colour, line type
            // and width go in front of the four extents.
            for (int layerIndex = 0; layerIndex < LayerMng.TheLayers.Count; layerIndex++)
            {
                Layer borderLayer = LayerMng.TheLayers[layerIndex];
                if (!borderLayer.Deleted && borderLayer.LayerName == data[borderLayerIndex])
                {
                    borderLayerFound = true;
                    this.fprintf(string.Format("{0},{1},{2},{3,12},{4,12},{5,12},{6,12}\n", new object[]
					{
						borderLayer.MCColour,
						borderLayer.MCLinetype,
						borderLayer.MCLinewidth,
						this.PgmSet.DistanceTextSpecial_US(minEast * unitsConvertFactor, metric),
						this.PgmSet.DistanceTextSpecial_US(minNorth * unitsConvertFactor, metric),
						this.PgmSet.DistanceTextSpecial_US(maxEast * unitsConvertFactor, metric),
						this.PgmSet.DistanceTextSpecial_US(maxNorth * unitsConvertFactor, metric)
					}));
                    break;
                }
            }
            // The border lines are fetched by matching MCD layer names case-insensitively, while
            // the layer test above is case-sensitive.
            if (borderLayerFound)
            {
                foreach (string lineText in this.GetLinesList(MCDMng, data[borderLayerIndex], units, metric))
                {
                    this.fprintf(lineText + "\n");
                }
            }
            else
            {
                // With no border layer, fixed values 1, 0 and 0.5 stand in front of the extents.
                this.fprintf(string.Format("{0},{1},{2},{3,12},{4,12},{5,12},{6,12}\n", new object[]
				{
					1,
					0,
					0.5,
					this.PgmSet.DistanceTextSpecial_US(minEast * unitsConvertFactor, metric),
					this.PgmSet.DistanceTextSpecial_US(minNorth * unitsConvertFactor, metric),
					this.PgmSet.DistanceTextSpecial_US(maxEast * unitsConvertFactor, metric),
					this.PgmSet.DistanceTextSpecial_US(maxNorth * unitsConvertFactor, metric)
				}));
            }
            // Arcs from the border layer name are written whether or not the layer was found
            // above.
            foreach (string arcText in this.GetArcsList(MCDMng, data[borderLayerIndex], units, metric))
            {
                this.fprintf(arcText + "\n");
            }
            this.fprintf("text\n");
            // SaveTexts writes the text and image entries of the border layer, with coordinates
            // scaled like the rest.
            this.SaveTexts(LayerMng, MCDMng, data[borderLayerIndex], units, metric);
            this.fprintf("north\n");
            // The north line is written only when a north code was given. If no point has that
            // code, its coordinates are written as 0.0.
            if (!string.IsNullOrEmpty(data[northCodeIndex]))
            {
                if (!string.IsNullOrEmpty(northText))
                {
                    this.fprintf(string.Format("{0},{1}\n", data[northCodeIndex], northText));
                }
                else
                {
                    this.fprintf(string.Format("{0},0.0 ,0.0\n", data[northCodeIndex]));
                }
            }
            this.fprintf("end\n");
            sortedList.Clear();
            // The mins are negated, so minEast 12.5 gives X = -12.5.
            minPoint.X = minEast * -1.0;
            minPoint.Y = minNorth * -1.0;
            if (!windowTraced)
            {
                result = 1;
            }
            else
            {
                if (!originIsLowestVertex)
                {
                    result = 2;
                }
                else
                {
                    // Reached only when the chain exists and the origin is lowest-left. Result 3
                    // then flags that the lowest-left corner of the extents is not at 0,0.
                    if (!SurveyMaths.iszero(minPoint.X) || !SurveyMaths.iszero(minPoint.Y))
                    {
                        result = 3;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Returns "lines" followed by one text line per MCD line in non-deleted layers. A null or
        /// empty layer means all layers; otherwise names are matched ignoring case. Lines whose end
        /// points are missing are dropped. Lines are ordered by the smaller SurveyMaths.distance
        /// value of their two ends, and each is written with that nearer end first.
        /// </summary>
        private ArrayList GetLinesList(MCDManager MCDMng, string layer, int units, bool metric)
        {
            ArrayList arrayList = new ArrayList();
            arrayList.Add("lines");
            double unitsConvertFactor = this.GetUnitsConvertFactor(units);
            SortedList<uint, MCline> sortedList = new SortedList<uint, MCline>();
            foreach (MClayer mcLayer in MCDMng.GetMcd().MClayerlist.Values)
            {
                if (!mcLayer.Deleted)
                {
                    if (string.IsNullOrEmpty(layer) || string.Compare(layer, mcLayer.name, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        foreach (MCline line in mcLayer.lines)
                        {
                            MCfilept fromPoint = MCDMng.GetFilePoint(line.from);
                            MCfilept toPoint = MCDMng.GetFilePoint(line.topt);
                            if (fromPoint != null && toPoint != null)
                            {
                                double fromDistance = SurveyMaths.distance(fromPoint.east, fromPoint.north);
                                double toDistance = SurveyMaths.distance(toPoint.east, toPoint.north);
                                // The key is that distance times 1000, truncated, so 5.1234 gives
                                // 5123.
                                uint sortKey = (uint)(fromDistance * 1000.0);
                                if (fromDistance > toDistance)
                                {
                                    sortKey = (uint)(toDistance * 1000.0);
                                }
                                // Equal keys are bumped by one until free. If 5123 is taken, the
                                // next line with that distance gets 5124, so ties keep the order
                                // they were found in.
                                while (sortedList.ContainsKey(sortKey))
                                {
                                    sortKey += 1u;
                                }
                                sortedList.Add(sortKey, line);
                            }
                        }
                    }
                }
            }
            string format = "{0,12},{1,12},{2,12},{3,12}";
            // The end points are looked up again by number to work out which end goes first. This
            // uses the same comparison as when the key was built.
            foreach (uint sortKey in sortedList.Keys)
            {
                MCline line = sortedList[sortKey];
                MCfilept fromPoint = MCDMng.GetFilePoint(line.from);
                MCfilept toPoint = MCDMng.GetFilePoint(line.topt);
                if (fromPoint != null && toPoint != null)
                {
                    double fromDistance = SurveyMaths.distance(fromPoint.east, fromPoint.north);
                    double toDistance = SurveyMaths.distance(toPoint.east, toPoint.north);
                    if (fromDistance > toDistance)
                    {
                        arrayList.Add(string.Format(format, new object[]
						{
							this.PgmSet.DistanceTextSpecial_US(toPoint.east * unitsConvertFactor, metric),
							this.PgmSet.DistanceTextSpecial_US(toPoint.north * unitsConvertFactor, metric),
							this.PgmSet.DistanceTextSpecial_US(fromPoint.east * unitsConvertFactor, metric),
							this.PgmSet.DistanceTextSpecial_US(fromPoint.north * unitsConvertFactor, metric)
						}));
                    }
                    else
                    {
                        arrayList.Add(string.Format(format, new object[]
						{
							this.PgmSet.DistanceTextSpecial_US(fromPoint.east * unitsConvertFactor, metric),
							this.PgmSet.DistanceTextSpecial_US(fromPoint.north * unitsConvertFactor, metric),
							this.PgmSet.DistanceTextSpecial_US(toPoint.east * unitsConvertFactor, metric),
							this.PgmSet.DistanceTextSpecial_US(toPoint.north * unitsConvertFactor, metric)
						}));
                    }
                }
            }
            return arrayList;
        }
        /// <summary>
        /// Returns "arcs" followed by one entry per MCD arc in the chosen layers, in stored order
        /// without sorting. Each entry lists start, end and centre coordinates, scaled and
        /// formatted as text. Arcs with any point missing are dropped.
        /// </summary>
        private ArrayList GetArcsList(MCDManager MCDMng, string layer, int units, bool metric)
        {
            ArrayList arrayList = new ArrayList();
            arrayList.Add("arcs");
            double unitsConvertFactor = this.GetUnitsConvertFactor(units);
            foreach (MClayer mcLayer in MCDMng.GetMcd().MClayerlist.Values)
            {
                if (!mcLayer.Deleted)
                {
                    if (string.IsNullOrEmpty(layer) || string.Compare(layer, mcLayer.name, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        foreach (MCarc arc in mcLayer.arcs)
                        {
                            MCfilept fromPoint = MCDMng.GetFilePoint(arc.from);
                            MCfilept centrePoint = MCDMng.GetFilePoint(arc.centre);
                            MCfilept toPoint = MCDMng.GetFilePoint(arc.topt);
                            if (fromPoint != null && toPoint != null && centrePoint != null)
                            {
                                arrayList.Add(string.Format("  {0,2:f6},{1,2:f6},{2,2:f6},{3,2:f6},{4,2:f6},{5,2:f6}", new object[]
								{
									this.PgmSet.DistanceTextSpecial_US(fromPoint.east * unitsConvertFactor, metric),
									this.PgmSet.DistanceTextSpecial_US(fromPoint.north * unitsConvertFactor, metric),
									this.PgmSet.DistanceTextSpecial_US(toPoint.east * unitsConvertFactor, metric),
									this.PgmSet.DistanceTextSpecial_US(toPoint.north * unitsConvertFactor, metric),
									this.PgmSet.DistanceTextSpecial_US(centrePoint.east * unitsConvertFactor, metric),
									this.PgmSet.DistanceTextSpecial_US(centrePoint.north * unitsConvertFactor, metric)
								}));
                            }
                        }
                    }
                }
            }
            return arrayList;
        }
        /// <summary>
        /// Writes one quoted, comma-separated row for each live DrawText or DrawImage in the
        /// matching layers. A null or empty layer means all layers, and names are matched ignoring
        /// case. Insert coordinates are scaled by the units factor, while height and rotation are
        /// formatted as they are. Image rows have an empty font and "false" for bold, italic and
        /// underline.
        /// </summary>
        private void SaveTexts(LayerManager LayerMng, MCDManager MCDMng, string layer, int units, bool metric)
        {
            double unitsConvertFactor = this.GetUnitsConvertFactor(units);
            string format = "\"{0}\",{1,12},{2,12},{3},{4},\"{5}\",{6},{7},{8},\"{9}\"\n";
            foreach (Layer drawingLayer in LayerMng.TheLayers)
            {
                if (!drawingLayer.Deleted)
                {
                    if (string.IsNullOrEmpty(layer) || string.Compare(layer, drawingLayer.LayerName, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        foreach (Entity entity in drawingLayer.Items)
                        {
                            string boldText = "false";
                            string italicText = "false";
                            string underlineText = "false";
                            PointW pointW = new PointW();
                            if (!entity.Deleted)
                            {
                                if (entity.GetType() == typeof(DrawText))
                                {
                                    DrawText drawText = (DrawText)entity;
                                    boldText = (drawText.Bold ? "true" : "false");
                                    italicText = (drawText.Italic ? "true" : "false");
                                    underlineText = (drawText.Underline ? "true" : "false");
                                    pointW.Copy(drawText.InsertEast, drawText.InsertNorth);
                                    this.fprintf(string.Format(format, new object[]
									{
										drawText.TheText,
										this.PgmSet.DistanceTextSpecial_US(pointW.e * unitsConvertFactor, metric),
										this.PgmSet.DistanceTextSpecial_US(pointW.n * unitsConvertFactor, metric),
										this.PgmSet.DistanceTextSpecial_US(drawText.Height, metric),
										this.PgmSet.DistanceTextSpecial_US(drawText.Rotation, metric),
										drawText.FontName,
										boldText,
										italicText,
										underlineText,
										drawText.Justify
									}));
                                }
                                else
                                {
                                    if (entity.GetType() == typeof(DrawImage))
                                    {
                                        DrawImage drawImage = (DrawImage)entity;
                                        pointW.Copy(drawImage.InsertEast, drawImage.InsertNorth);
                                        this.fprintf(string.Format(format, new object[]
										{
											drawImage.TheText,
											this.PgmSet.DistanceTextSpecial_US(pointW.e * unitsConvertFactor, metric),
											this.PgmSet.DistanceTextSpecial_US(pointW.n * unitsConvertFactor, metric),
											this.PgmSet.DistanceTextSpecial_US(drawImage.Height, metric),
											this.PgmSet.DistanceTextSpecial_US(drawImage.Rotation, metric),
											"",
											boldText,
											italicText,
											underlineText,
											drawImage.Justify
										}));
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Trims the name and cleans it with CStools.GetValidName. A null or empty name is ignored,
        /// and the first name stored for a key is kept.
        /// </summary>
        public virtual void AddLayerName(long key, string name)
        {
            if (!string.IsNullOrEmpty(name))
            {
                string layerName = name.Trim();
                layerName = CStools.GetValidName(layerName);
                if (!this.layerIDNames.ContainsKey(key))
                {
                    this.layerIDNames.Add(key, layerName);
                }
            }
        }
        /// <summary>
        /// The first layer name recorded for a point is kept, and later ones are ignored.
        /// </summary>
        public void AddPointLayer(uint pt, string lay)
        {
            if (!this.pointsLayerNames.ContainsKey(pt))
            {
                this.pointsLayerNames.Add(pt, lay);
            }
        }
        /// <summary>
        /// Unknown IDs return "NA" instead of throwing.
        /// </summary>
        public string GetLayerName(long id)
        {
            string result;
            if (!this.layerIDNames.ContainsKey(id))
            {
                result = "NA";
            }
            else
            {
                result = this.layerIDNames[id];
            }
            return result;
        }
        /// <summary>
        /// Sorts the stored names and drops repeats in two passes: one counts the distinct names
        /// and the other fills an array of that size. For example, {3:"Road", 7:"Kerb", 9:"Road"}
        /// gives ["Kerb", "Road"]. With no names it returns null. An empty name equals the starting
        /// previous value, so it is left out.
        /// </summary>
        public string[] GetSortedLayerNamesList()
        {
            ArrayList arrayList = new ArrayList();
            foreach (long id in this.layerIDNames.Keys)
            {
                arrayList.Add(this.layerIDNames[id]);
            }
            if (arrayList.Count > 0)
            {
                arrayList.Sort();
                int nameCount = 0;
                string previousName = "";
                foreach (string name in arrayList)
                {
                    if (name != previousName)
                    {
                        nameCount++;
                    }
                    previousName = name;
                }
                string[] sortedNames = new string[nameCount];
                nameCount = 0;
                previousName = "";
                foreach (string name in arrayList)
                {
                    if (name != previousName)
                    {
                        sortedNames[nameCount++] = name;
                    }
                    previousName = name;
                }
                return sortedNames;
            }
            return null;
        }
        /// <summary>
        /// Replaces layerIDNames with the names of the layers the given entities belong to.
        /// Entities whose layer is not found are skipped.
        /// </summary>
        public virtual void LoadLayers(LayerManager LayerMng, ArrayList Entities)
        {
            this.layerIDNames = new SortedList<long, string>(100);
            for (int i = 0; i < Entities.Count; i++)
            {
                Entity entity = (Entity)Entities[i];
                Layer layerByID = LayerMng.GetLayerByID(entity.LayerID);
                if (layerByID != null)
                {
                    this.AddLayerName(entity.LayerID, layerByID.LayerName);
                }
            }
        }
        /// <summary>
        /// Writes an empty line using the writer's own line ending.
        /// </summary>
        public void fprintf()
        {
            if (this.fs == null && this.openError != null)
            {
                // This rethrows the failure kept by OpenDocument, so the caller sees why the file
                // could not be opened.
                throw this.openError;
            }
            this.fs.WriteLine("");
        }
        /// <summary>
        /// Copies data one character at a time, replacing each '\n' with "\r\n". For example,
        /// "a\nb\n" becomes "a\r\nb\r\n", and an existing "\r\n" becomes "\r\r\n". Null or empty
        /// input writes a blank line instead of nothing.
        /// </summary>
        public void fprintf(string data)
        {
            if (this.fs == null && this.openError != null)
            {
                throw this.openError;
            }
            if (string.IsNullOrEmpty(data))
            {
                this.fs.WriteLine("");
                return;
            }
            StringBuilder stringBuilder = new StringBuilder();
            for (int i = 0; i < data.Length; i++)
            {
                if (data[i] == '\n')
                {
                    stringBuilder.Append("\r\n");
                }
                else
                {
                    stringBuilder.Append(data[i]);
                }
            }
            this.fs.Write(stringBuilder.ToString());
        }
    }
}
