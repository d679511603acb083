/*
 * Writes drawing data as DXF text. The output is a HEADER section, then a TABLES section holding a
 * viewport, text styles and layers, then an optional BLOCKS section of symbols, then an ENTITIES
 * section of lines, arcs, points, 3D faces, text and polylines, ended by Final. The caller opens a
 * stream, then calls Header, StartExport, emits entities and calls Final; SaveAsDXF runs that
 * whole sequence itself. Every entity's coordinates pass through AdjustCoordinates, which applies
 * the DatumShift flags in CurrentDatumShift. Unless export-to-file is set, a clip polygon kept in
 * polygonSides decides through ptinpoly and linecutspoly which geometry is kept. Polylines are
 * built across several calls through StartPolylineNow, CurrentTarget, VertexCount and the
 * last-point fields, and DXFCompletePolyline closes them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text; 

using CommonSettings;
using CommonSettings.Annotation;
using CommonSettings.Files;
using Base;
using Base.Drawing;
using DrawTools.App;
using File_MCD;
using JaltaRa; 

using PointF = JaltaRa.PointF;
using RectangleF = Base.Drawing.RectangleF;

namespace DrawTools
{
    /// <summary>
    /// Dispose releases only the three name converters. Close separately drops the references to
    /// the draw area, settings and annotation data, and neither method closes the output stream,
    /// which Final does.
    /// </summary>
    public class DXFManager : IDisposable
    {
        #region "Enum classes"
        /// <summary>
        /// Each member is a distinct bit, so members combine with |. AdjustCoordinates tests every
        /// bit on its own, and DxfWindowDatumAndPlot sets ToDxfUnits | ShiftOrigin | InvertYAxis,
        /// which is 2 + 4 + 8 = 14.
        /// </summary>
        [FlagsAttribute]
        public enum DatumShift
        {
            None = 0,
            ToDxfUnits = 2,
            ShiftOrigin = 4,
            InvertYAxis = 8,
        }

        /// <summary>
        /// Only DxfPolyline is tested here. While it is set, DxfLine and DxfArc write VERTEX
        /// records into the open polyline instead of standalone LINE or ARC entities.
        /// </summary>
        public enum EntityTarget
        {
            None = 0,
            DxfLine = 1,
            DxfArc = 2,
            DxfPolyline = 3
        }

        /// <summary>
        /// Each value indexes both names and nameKeys, so the order here must match the order of
        /// those two arrays.
        /// </summary>
        private enum NameKeys
        {
            PlotSuffix = 0,
            TextSPOTHT = 1,
            TextPOINT = 2,
            TextCONTOUR = 3,

            LayerMAJOR = 4,
            LayerMINOR = 5,
            LayerDTM = 6,
            LayerWINDOW = 7,

            LayerPrefixPT = 8,
            LayerPrefixSPOT = 9,
            LayerPrefixCODE = 10,
            LayerPrefixPTNO = 11,
        }
        #endregion

        #region "class declarations"
        /// <summary>
        /// Holds the rectangle from SetBounds after it has halved the width and height and moved Y.
        /// </summary>
        private Base.Drawing.RectangleF _Bounds;
        private DrawAreaControl _Dac;
        private DrawControlManager _Dcm;
        /// <summary>
        /// A closed ring of WorldPoint whose first point is repeated at the end, so consecutive
        /// pairs give every edge. ptinpoly, linecutspoly and arccutspoly read it.
        /// </summary>
        private ArrayList polygonSides;
        /// <summary>
        /// Holds the smallest easting of polygonSides minus one, which is where the horizontal test
        /// ray of ptinpoly starts. It must be recomputed whenever polygonSides changes.
        /// </summary>
        private double polymine;
        /// <summary>
        /// Holds the file stream opened by OpenDocument. It stays null when a serialization stream
        /// supplies the writer, and in that case Final closes only fs.
        /// </summary>
        private Stream isfs;
        private StreamWriter fs;
        /// <summary>
        /// These origin shifts are computed by DxfWindowDatumAndPlot in DXF distance units and
        /// added only while ShiftOrigin is set.
        /// </summary>
        private double OrgShiftx, OrgShifty;
        /// <summary>
        /// Receives the unused second result when AdjustCoordinates converts only a height through
        /// the pairwise UnitConvert.
        /// </summary>
        private double dumm;
        private string _CurrentLayerName;
        private string _CurrentLayerNamePrefix;
        /// <summary>
        /// Holds the end point of the latest polyline segment that has not been written yet. The
        /// next segment starts there, and DXFCompletePolyline writes it as the final vertex of an
        /// open polyline.
        /// </summary>
        private double lastX1;
        private double lastY1;
        private float lastZ1;

        public EntityTarget CurrentTarget;
        public DatumShift CurrentDatumShift;
        public string CurrentFileName;
        /// <summary>
        /// CentreX, CentreY and ViewPortHeight feed the VPORT table that Header writes; a zero
        /// height is replaced there with defaults.
        /// </summary>
        public double CentreX;
        public double CentreY;
        public double ViewPortHeight;
        /// <summary>
        /// Holds the vertex last written by DXFCommandVERTEXDelay; StartPolyline and
        /// DXFCompletePolyline clear it.
        /// </summary>
        DXF_VertexData currentVertex;

        #endregion

        #region "Class Members DXF Output"

        /// <summary>
        /// When true, the next DxfLine or DxfArc first writes a POLYLINE header through
        /// StartPolyline, and DXFCommandPOLYLINE then resets this flag.
        /// </summary>
        public bool StartPolylineNow = false;
        /// <summary>
        /// Selects the closed polyline flag in StartPolyline, and stops DXFCompletePolyline from
        /// writing the stored end point as a last vertex.
        /// </summary>
        public bool PolylineClosed = false;
        public bool ReverseVertex = false;
        /// <summary>
        /// Counts the vertices written into the current polyline. DxfArc uses it to index
        /// VertexTypes.
        /// </summary>
        public int VertexCount = 0;

        public CurrentSettingsPlot PlotSettings;
        public CurrentSettingsACADColour ACADColoursettings;
        public CurrentSettings PgmSet;

        /// <summary>
        /// Each converter maps one kind of name (layer, colour index or text style) and is
        /// consulted only when the matching DXF_Translate setting is on.
        /// </summary>
        private DXFConverter layerConverter;
        private DXFConverter colourConverter;
        private DXFConverter textStyleConverter;

        public AnnotationData anno;

        /// <summary>
        /// Holds the default names. The constructor replaces each entry with the configured value
        /// for the key at the same index in nameKeys.
        /// </summary>
        string[] names = {"_Plot", "SPOTHT", "POINT", "CONTOUR", "MAJOR", "MINOR", "DTM", "WINDOW", "PT_", "SPOT_", "CODE_", "PTNO_"};
        /// <summary>
        /// Besides serving as lookup keys, these strings are recognised as layer names:
        /// CheckLayerAttributes swaps a layer equal to a key for the matching entry of names.
        /// </summary>
        string[] nameKeys = {"DXF.Plot.Suffix", "DXF.Text.SPOTHT", "DXF.Text.POINT", "DXF.Text.CONTOUR", "DXF.Layer.MAJOR", "DXF.Layer.MINOR",
                    "DXF.Layer.DTM", "DXF.Layer.WINDOW", "DXF.Layer.Prefix.PT", "DXF.Layer.Prefix.SPOT", "DXF.Layer.Prefix.CODE", "DXF.Layer.Prefix.PTNO" };

        string annotateFileName = "";

        /// <summary>
        /// These units drive the conversions in AdjustCoordinates and DxfWindowDatumAndPlot.
        /// SaveAsDXF changes plotGraphicsUnit to metric for DGS saves.
        /// </summary>
        UnitConversions.unit plotGraphicsUnit = UnitConversions.unit.photo;
        UnitConversions.unit titleBlockUnit = UnitConversions.unit.meter;
        UnitConversions.unit mcdDistanceUnit = UnitConversions.unit.metric;
        UnitConversions.unit dxfDistanceUnit = UnitConversions.unit.metric;

        /// <summary>
        /// Holds the plot scale set by Header. SymbolInsert multiplies symbol scales by 1000 /
        /// Pscale, so a Pscale of 500 doubles them and 1000 leaves them unchanged.
        /// </summary>
        float Pscale = 100f;

        #endregion

        /// <summary>
        /// Returns the prefix joined to the name; for example, prefix "PT_" and name "ROADS" give
        /// "PT_ROADS". The setter stores the value as given, whereas SetCurrentLayerName translates
        /// and validates it first.
        /// </summary>
        public string CurrentLayerName
        {
            get
            {
                if (string.IsNullOrEmpty(_CurrentLayerNamePrefix))
                {
                    return _CurrentLayerName;
                }

                return _CurrentLayerNamePrefix + _CurrentLayerName;
            }
            set { _CurrentLayerName = value; }
        }

        /// <summary>
        /// When true, Header adds a VPORT table sized from CentreX, CentreY and ViewPortHeight.
        /// </summary>
        public bool ViewPort = true;
        /// <summary>
        /// Holds one character per polyline vertex. DxfArc compares the character at VertexCount
        /// with Tool.CW to decide whether the bulge is negated.
        /// </summary>
        public string VertexTypes = "";
        public bool Preview = true;
        /// <summary>
        /// SaveAsDXF sets this, and it selects cross points with no symbol blocks for DGS saves.
        /// </summary>
        public bool IsDGS = true;

        /// <summary>
        /// The converters and the names table are ready once the constructor ends, so name lookups
        /// work before any output is opened.
        /// </summary>
        public DXFManager(DrawAreaControl dac, DrawControlManager dcmInput)
        {
            _Dac = dac;
            _Dcm = dcmInput;
            PgmSet = _Dac.GetApp().PgmSet;
            polygonSides = new ArrayList();
            anno = new AnnotationData();
            layerConverter = new DXFConverter(_Dac, DXFConverter.ConverterType.LayerName);
            colourConverter = new DXFConverter(_Dac, DXFConverter.ConverterType.ColourIndex);
            textStyleConverter = new DXFConverter(_Dac, DXFConverter.ConverterType.TextStyle);

            // Looks up each key in nameKeys and keeps the built-in default when the name manager
            // returns it unchanged.
            for (int a = 0; a < names.Length; a++)
            {
                names[a] = dac.NameMng.GetNameString(nameKeys[a], names[a]);
            }
        }

        public void Dispose()
        {
            layerConverter.Dispose();
            colourConverter.Dispose();
            textStyleConverter.Dispose();

            layerConverter = null;
            colourConverter = null;
            textStyleConverter = null;
        }

        /// <summary>
        /// After Close, any call that reads _Dac, PgmSet or PlotSettings fails, so Close comes only
        /// after Final.
        /// </summary>
        public void Close()
        {
            _Dac = null;
            _Dcm = null;
            PgmSet = null;
            polygonSides.Clear();
            anno = null;
            currentVertex = null;
            PlotSettings = null;
            ACADColoursettings = null;
        }

        /// <summary>
        /// Closes the ENTITIES section that Header3 opened and ends the file. Closing fs flushes
        /// its buffered text before the stream itself is closed.
        /// </summary>
        public void Final()
        {
            fprintf("  0\nENDSEC\n" + "  0\nEOF\n");
            if (fs != null)
            {
                fs.Close();
            }

            fs = null;

            if (isfs != null)
            {
                isfs.Close();
            }

            isfs = null;
        }

        /// <summary>
        /// An empty suffix falls back to the configured plot suffix before the export path is
        /// built.
        /// </summary>
        public bool OpenDocument(string fileFolderPath, string nameSuffix)
        {
            if (string.IsNullOrEmpty(nameSuffix))
            {
                nameSuffix = names[(int)NameKeys.PlotSuffix];
            }

            return OpenDocument(Utility.GetExportFilePathAndName(fileFolderPath, nameSuffix, PgmSet.GetGeneralSettings.DataFiles));
        }

        public bool OpenDocument(string fileName)
        {
            return OpenDocument(fileName, true);
        }

        /// <summary>
        /// Builds the path with a "dxf" extension and opens the writer. A failed open is reported
        /// only through the return value, and the annotation check still runs, so PlotSettings and
        /// _Dac must already be set.
        /// </summary>
        public bool OpenDocument(string fileName, bool addExt)
        {
            CurrentFileName = Utility.GetExportFilePathAndName(fileName, "dxf", addExt);

            bool retval = true;
            try
            {
                isfs = DocManagerBase.GetCreateWriteFileStream(CurrentFileName);
                // Truncates an existing file, so a shorter export does not leave the tail of an
                // older, longer file behind.
                isfs.SetLength(0);
                fs = new StreamWriter(isfs);
            }
            catch
            {
                retval = false;
            }

            // The annotation file is only located and logged here; Header2 loads it.
            annotateFileName = _Dac.GetMCFileName(File_MCD.MC_Constants.FileNameAnnotate);
            if (PlotSettings.DXF_Create_Annotations)
            {
                if (!File.Exists(annotateFileName))
                {
                    _Dac.JobLogMng.WriteLine("File Not Found: " + File_MCD.MC_Constants.FileNameAnnotate);
                }
                else
                {
                    _Dac.JobLogMng.WriteLine("Annotation File: " + annotateFileName);
                }
            }
            return retval;
        }

        /// <summary>
        /// Writes into a stream owned by the serialization caller. isfs stays null, so Final closes
        /// only the writer.
        /// </summary>
        public void OpenDocument(SerializationEventArgs e)
        {
            CurrentFileName = e.FileName;
            isfs = null;
            fs = new StreamWriter(e.SerializationStream);
        }

        public RectangleF GetBounds()
        {
            return _Bounds;
        }

        /// <summary>
        /// Saves the whole drawing as DXF by forcing a fixed set of plot options, then running
        /// Header, StartExport and MainLine, then contours and triangles, then every layer, and
        /// always ending with Final.
        /// </summary>
        public void SaveAsDXF(SerializationEventArgs e, bool isDGSSave)
        {
            PlotSettings = _Dcm.CurrentPlot;

            IsDGS = isDGSSave;
            // DGS saves draw points as crosses without blocks and treat plot graphics as metric.
            // Other saves write symbols as blocks.
            if (IsDGS)
            {
                PlotSettings.PointSymbol = false;
                PlotSettings.DXF_Symbol_As_Block = false;
                PlotSettings.DXF_Symbol_Rotate = false;
                PlotSettings.PointCross = true;
                plotGraphicsUnit = UnitConversions.unit.metric;
            }
            else
            {
                PlotSettings.PointSymbol = true;
                PlotSettings.DXF_Symbol_As_Block = true;
            }

            // Extents mode disables clipping output such as the window frame. The remaining
            // settings switch off annotations, labels, smoothing and line styling, and fix scales
            // at 1000 and rotation at 0.
            PlotSettings.DXF_Extents = true;
            PlotSettings.DXF_Extents_Zero_Base = true;
            PlotSettings.DXF_Save_As = true;
            PlotSettings.PlotText = true;
            PlotSettings.LineThickness = false;
            PlotSettings.LineStyle = false;
            PlotSettings.DXF_Create_Annotations = false;
            PlotSettings.DXF_Point_Code = false;
            PlotSettings.DXF_Contour_Labels = false;
            PlotSettings.DXF_Point_Number = false;
            PlotSettings.DXF_Point_Height = false;
            PlotSettings.DXF_Smooth_Contour_Lines = false;
            PlotSettings.DXF_ContourLines = false;
            PlotSettings.PlotScale = "1000";
            PlotSettings.TextScale = "1000";
            PlotSettings.PlotTextScale = 1000;
            PlotSettings.PlotTextScaleInput = 1000;
            PlotSettings.Rotation = "0";
            _Dcm.UseColour = true;

            // These two lines run after the false assignment above, so contours and triangles
            // follow the current view settings.
            PlotSettings.DXF_ContourLines = PgmSet.GetViewSettings.DrawContours;
            PlotSettings.DXF_WireFrame_Triangles = PgmSet.GetViewSettings.DrawTriangles;

            OpenDocument(e);

            // Only unit conversion is applied: coordinates are neither shifted nor Y-inverted.
            CurrentDatumShift = DatumShift.ToDxfUnits;

            // A scale of 1000 makes the symbol factor 1000 / Pscale equal to 1.
            if (Header(1000.0f))
            {
                StartExport(null);
                // Set again because PointSymbolAsBlock switches the shift to None while it writes
                // blocks.
                CurrentDatumShift = DatumShift.ToDxfUnits;
                MainLine();

                if (PlotSettings.DXF_WireFrame_Triangles || PlotSettings.DXF_ContourLines)
                {
                    // Clears the system layers and rebuilds contour and triangle entities, with
                    // this manager receiving their output, before PolyContour writes the
                    // polylines.
                    SmoothContours sc = new SmoothContours(_Dac, false);
                    sc.SetContourPlotSettings(PlotSettings);
                    _Dac.LayerMng.TheSystemLayers.Clear();
                    _Dac.ReBuildContourDisplayEntities(sc, this, PlotSettings.DXF_ContourLines,
                                                       PlotSettings.DXF_WireFrame_Triangles);
                    sc.PolyContour(this, null); //flag not null ie Running export process and not CAD IO
                }

                if (_Dac.LayerMng.TheLayers != null)
                {
                    // Each layer draws its entities back through this manager's Dxf methods.
                    _Dac.LayerMng.TheLayers.Draw(this, null, _Dcm, true);
                }
            }
            // Runs even when Header fails, so ENDSEC and EOF are still attempted.
            Final();
        }

        /// <summary>
        /// The order is fixed by the file layout. Header has already opened TABLES, the two style
        /// methods add STYLE tables, DXFLayers writes the LAYER table and closes TABLES,
        /// PointSymbolAsBlock adds BLOCKS, and Header3 opens ENTITIES.
        /// </summary>
        public void StartExport(MCsymbolfile northPointSym)
        {
            TextFonts(); // text fonts
            Header2(); // Header2
            DXFLayers(); // Layers AC1009
            PointSymbolAsBlock(northPointSym); // Blocks
            Header3();
        }

        /// <summary>
        /// Writes the HEADER section and opens the TABLES section with an optional VPORT table, and
        /// stores the scale for SymbolInsert. Any exception, such as one from a missing writer,
        /// turns into a false return.
        /// </summary>
        public bool Header(float scale)
        {
            bool retval = true;

            try
            {
                Pscale = scale;

                //          -------------------------------------------------
                fprintf("0\nSECTION\n2\nHEADER\n9\n");
                fprintf(
                    "$ACADVER\n1\nAC1009\n9\n$MIRRTEXT\n70\n0\n9\n$AUNITS\n70\n1\n9\n$AUPREC\n70\n2\n9\n$ANGBASE\n 50\n90\n  9\n$ANGDIR\n 70\n1\n9\n$LUNITS\n70\n2\n9\n$LUPREC\n70\n3\n9\n$HANDLING\n70\n0\n9\n$PDMODE\n70\n2\n9\n$PDSIZE\n40\n0.5\n");

                // $MEASUREMENT is written as 1 for metric distances and 0 otherwise.
                if (PgmSet.DistanceMetric)
                {
                    fprintf("9\n$MEASUREMENT\n70\n1\n");
                }
                else
                {
                    fprintf("9\n$MEASUREMENT\n70\n0\n");
                }

                fprintf("0\nENDSEC\n");
                //          -------------------------------------------------
                fprintf("0\nSECTION\n2\nTABLES\n");
                if (ViewPort)
                {
                    // A zero height falls back to a 300-unit view centred on (100, 160).
                    if (SurveyMaths.iszero(ViewPortHeight))
                    {
                        ViewPortHeight = 300.0;
                        CentreX = 100.0;
                        CentreY = 160.0;
                    }

                    // The stored field is enlarged by 10%, for example from 300 to 330; a second
                    // call to Header would enlarge it again to 363.
                    ViewPortHeight *= 1.1; // increase for safety;
                    fprintf(
                        "0\nTABLE\n2\nVPORT\n70\n1\n0\nVPORT\n2\n*ACTIVE\n70\n0\n10\n0.0\n20\n0.0\n11\n1.0\n21\n1.0\n");
                    fprintf(string.Format("12\n{0}\n22\n{1}\n", CentreX, CentreY));
                    fprintf(
                        "13\n0.0\n23\n0.0\n14\n1.0\n24\n1.0\n15\n0.0\n25\n0.0\n16\n0.0\n26\n0.0\n36\n1.0\n17\n0.0\n27\n0.0\n37\n0.0\n");
                    fprintf(string.Format("40\n{0}\n", ViewPortHeight));
                    fprintf(
                        "41\n2.0\n42\n50.0\n43\n0.0\n44\n0.0\n50\n0.0\n51\n0.0\n71\n0.0\n72\n100\n73\n1\n74\n1\n75\n0\n76\n0\n77\n0\n78\n0\n0\nENDTAB\n");
                }
            }
            catch (Exception)
            {
                retval = false;
            }

            return retval;
        }

        /// <summary>
        /// Gathers the font names of the "Plot" text font list, optionally translates them,
        /// validates them and removes duplicates. It then writes one STYLE table per font in sorted
        /// key order, using each name as both the style name and the font file.
        /// </summary>
        public void TextFonts()
        {
            ListTextFontSelectionManager textFontSelectionMgr = new ListTextFontSelectionManager(_Dac);
            textFontSelectionMgr.LoadList(_Dac.LayerMng, "Plot", "");

            // SortedList keys provide both the duplicate check and the alphabetical output order.
            SortedList fontList = new SortedList(64);
            List<ControlBase.ListEntityBase> entities = textFontSelectionMgr.TheList;
            for (int i = 0; i < entities.Count; i++)
            {
                ControlBase.ListEntityBase entity = entities[i];

                string lname = entity.LongName;
                if (PlotSettings.DXF_Translate_Font_Name)
                {
                    lname = textStyleConverter.GetName(lname);
                }

                lname = CommonSettings.CStools.GetValidName(lname, false);
                if (!fontList.ContainsKey(lname))
                {
                    fontList.Add(lname, true);
                }
            }

            foreach (string key in fontList.Keys)
            {
                fprintf(string.Format(
                    "0\nTABLE\n2\nSTYLE\n70\n2\n0\nSTYLE\n2\n{0}\n70\n64\n40\n0.0\n41\n1.0\n50\n0.0\n71\n0\n42\n2.5\n3\n{1}\n4\n\n0\nENDTAB\n",
                    key,
                    key));
            }
        }

        /// <summary>
        /// Adds STYLE tables for the spot height, point number and contour label text styles when
        /// those outputs are on; each uses the ROMANS font file. It also loads the annotation file
        /// and writes its style.
        /// </summary>
        public void Header2()
        {
            if (PlotSettings.DXF_Point_Height)
            {
                fprintf(string.Format(
                    "0\nTABLE\n2\nSTYLE\n70\n2\n0\nSTYLE\n2\n{0}\n70\n64\n40\n0.0\n41\n1.0\n50\n0.0\n71\n0\n42\n2.5\n3\nROMANS\n4\n\n0\nENDTAB\n",
                    names[1]));
            }

            if (PlotSettings.DXF_Point_Number)
            {
                fprintf(string.Format(
                    "0\nTABLE\n2\nSTYLE\n70\n2\n0\nSTYLE\n2\n{0}\n70\n64\n40\n0.0\n41\n1.0\n50\n0.0\n71\n0\n42\n2.5\n3\nROMANS\n4\n\n0\nENDTAB\n",
                    names[2]));
            }

            if (PlotSettings.DXF_ContourLines)
            {
                fprintf(string.Format(
                    "0\nTABLE\n2\nSTYLE\n70\n2\n0\nSTYLE\n2\n{0}\n70\n64\n40\n0.0\n41\n1.0\n50\n0.0\n71\n0\n42\n2.5\n3\nROMANS\n4\n\n0\nENDTAB\n",
                    names[3]));
            }

            // Because && short-circuits, the annotation file is loaded only when annotations are
            // enabled. MainLine later needs anno.FileOpened.
            if (PlotSettings.DXF_Create_Annotations && anno.LoadAnnotationFile(annotateFileName))
            {
                fprintf(string.Format(
                    "0\nTABLE\n2\nSTYLE\n70\n2\n0\nSTYLE\n2\n{0}\n70\n64\n40\n0.0\n41\n1.0\n50\n0.0\n71\n0\n42\n2.5\n3\n{1}\n4\n\n0\nENDTAB\n",
                    anno.CadStyle,
                    anno.CadShape));
            }
        }

        /// <summary>
        /// Collects "name:colour" entries in namelist through AddLayerName, which drops duplicates,
        /// then writes the LAYER table and closes the TABLES section. The entries come from contour
        /// layers, triangle layers, drawing layers and, when not saving as, per-layer point
        /// attribute layers.
        /// </summary>
        public void DXFLayers()
        {
            int a;

            ArrayList namelist = new ArrayList();
            fprintf("0\nTABLE\n2\nLAYER\n70\n2\n");

            // Holds the triangle colour. Grey-scale or black-and-white plots give contour layers
            // "15", which ConvertColour turns into "07" unless a colour translation maps it first.
            string vcolour = "07";
            if (Utility.IsTrue(PlotSettings.GreyScale) || Utility.IsTrue(PlotSettings.BlackWhite))
            {
                if (PlotSettings.DXF_ContourLines)
                {
                    AddLayerName(names[(int)NameKeys.LayerMAJOR], ConvertColour("15"), false, namelist);
                    AddLayerName(names[(int)NameKeys.LayerMINOR], ConvertColour("15"), false, namelist);
                }
            }
            else
            {
                if (PlotSettings.DXF_ContourLines)
                {
                    // The two-digit format pads the index, for example 3 becomes "03".
                    AddLayerName(names[(int)NameKeys.LayerMAJOR],
                        ConvertColour(PlotSettings.DXF_Contour_Major_Colour.ToString("00")), false, namelist);
                    AddLayerName(names[(int)NameKeys.LayerMINOR],
                        ConvertColour(PlotSettings.DXF_Contour_Minor_Colour.ToString("00")), false, namelist);
                }

                vcolour = PlotSettings.DXF_Triangle_Colour.ToString("00");
            }

            if (PlotSettings.DXF_WireFrame_Triangles)
            {
                // A single or merged surface gets one DTM layer. Otherwise each surface in use
                // gets "DTM_" plus its name: the natural surface takes vcolour through the
                // converting overload, and every other surface takes the index nearest to its
                // triangle colour.
                if (PlotSettings.PlotSingleSurface || PlotSettings.PlotMergeSurface)
                {
                    AddLayerName(names[(int)NameKeys.LayerDTM], ConvertColour(vcolour), false, namelist);
                }
                else
                {
                    string naturalSurfaceName = PgmSet.GetGeneralSettings.NaturalSurfaceName;
                    var jobSurfaces = _Dac.MCDMng.GetJobSurfaces();
                    foreach (MCSurface surface in jobSurfaces)
                    {
                        if (surface.InUse)
                        {
                            if (surface.Name == naturalSurfaceName)
                            {
                                AddLayerName(names[(int)NameKeys.LayerDTM] + "_" + surface.Name, vcolour, namelist);
                            }
                            else
                            {
                                AddLayerName(names[(int)NameKeys.LayerDTM] + "_" + surface.Name,
                                    ConvertToACADColour(surface.TriangleColour), false, namelist);
                            }
                        }
                    }
                }
            }

            // Drawing layers are included when plotted, or all of them when saving as, except
            // internal or deleted ones. Their colour is padded to three digits, for example 5
            // becomes "005", and then converted.
            for (a = 0; a < _Dac.TheLayers.Count; a++)
            {
                Layer layer = _Dac.TheLayers[a];

                if (!layer.Deleted)
                {
                    if (layer.MCPlot || PlotSettings.DXF_Save_As)
                    {
                        if (!layer.LayerInternal)
                        {
                            AddLayerName(layer.LayerName, layer.MCColour.ToString("000"), namelist);
                        }
                    }
                }
            }

            // When not saving as, each plotted layer gets PT_, SPOT_, CODE_ and PTNO_ layers, but
            // only if at least one undeleted DrawPoint lies inside the plot polygon after
            // transformation. The scan stops at the first such point.
            if (PlotSettings.DXF_Save_As == false)
            {
                foreach (Layer layer in _Dac.TheLayers)
                {
                    if (layer.MCPlot && (!layer.Deleted))
                    {
                        // see if any points in layer are in the plot area
                        bool insidePlotArea = false;
                        foreach (Entity item in layer.Items)
                        {
                            if (item.Deleted == false && item.GetType() == typeof(DrawPoint))
                            {
                                PointD pt = new PointD(item.GetPointD(0));
                                _Dcm.TransformPoint(ref pt.X, ref pt.Y);
                                if (ptinpoly(pt))
                                {
                                    insidePlotArea = true;
                                    break;
                                }
                            }
                        }

                        if (insidePlotArea)
                        {
                            string sLayer = layer.LayerName;
                            if (PlotSettings.DXF_Translate_Layer_Name)
                            {
                                sLayer = layerConverter.GetName(sLayer);
                            }

                            // AddLayerName translates and validates the prefixed name again before
                            // storing it.
                            sLayer = CStools.GetValidName(sLayer);

                            AddLayerName(names[(int)NameKeys.LayerPrefixPT] + sLayer, layer.MCColour.ToString("00"),
                                namelist);
                            if (PlotSettings.DXF_Point_Height)
                            {
                                AddLayerName(names[(int)NameKeys.LayerPrefixSPOT] + sLayer,
                                    layer.MCColour.ToString("00"),
                                    namelist);
                            }

                            if (PlotSettings.DXF_Point_Code)
                            {
                                AddLayerName(names[(int)NameKeys.LayerPrefixCODE] + sLayer,
                                    layer.MCColour.ToString("00"),
                                    namelist);
                            }

                            if (PlotSettings.DXF_Point_Number)
                            {
                                AddLayerName(names[(int)NameKeys.LayerPrefixPTNO] + sLayer,
                                    layer.MCColour.ToString("00"),
                                    namelist);
                            }
                        }
                    }
                }
            }

            // Each entry is split at its first ':'. Grey-scale and black-and-white plots write
            // every layer with colour 07 whatever was collected.
            for (a = 0; a < namelist.Count; a++)
            {
                string entry = (string) namelist[a];
                int index = entry.IndexOf(':');
                string layerName = entry.Substring(0, index);
                string layerColour = entry.Substring(index + 1);
                if (Utility.IsTrue(PlotSettings.GreyScale) || Utility.IsTrue(PlotSettings.BlackWhite))
                {
                    fprintf(string.Format(
                        "0\nLAYER\n2\n{0}\n70\n0\n62\n07\n6\nCONTINUOUS\n",
                        layerName));
                }
                else
                {
                    fprintf(string.Format(
                        "0\nLAYER\n2\n{0}\n70\n0\n62\n{1}\n6\nCONTINUOUS\n",
                        layerName,
                        layerColour));
                }
            }

            fprintf("0\nENDTAB\n0\nENDSEC\n");
        }

        /// <summary>
        /// Routes the colour through ConvertColour; the four-argument overload can store it
        /// unchanged instead.
        /// </summary>
        public void AddLayerName(string name, string col, ArrayList names)
        {
            AddLayerName(name, col, true, names);
        }

        /// <summary>
        /// Translates and validates the name, then adds it only when no entry already has the same
        /// name part. The first colour added for a name wins, so a later call for the same layer
        /// with another colour is ignored.
        /// </summary>
        public void AddLayerName(string name, string col, bool convertColour, ArrayList names)
        {
            bool found = false;
            string sLayer = name;
            if (PlotSettings.DXF_Translate_Layer_Name)
            {
                sLayer = layerConverter.GetName(sLayer);
            }

            sLayer = CStools.GetValidName(sLayer);

            foreach (string s in names)
            {
                int index = s.IndexOf(':');
                string f = s.Substring(0, index);

                if (f == sLayer)
                {
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                if (convertColour)
                {
                    names.Add(sLayer + ":" + ConvertColour(col));
                }
                else
                {
                    names.Add(sLayer + ":" + col);
                }
            }
        }

        /// <summary>
        /// Clears any prefix, so a name set here stands alone until SetCurrentLayerPrefix is called
        /// again.
        /// </summary>
        public void SetCurrentLayerName(string namein, float thick)
        {
            _CurrentLayerNamePrefix = "";
            string sLayer = namein;
            if (PlotSettings.DXF_Translate_Layer_Name)
            {
                sLayer = layerConverter.GetName(sLayer);
            }

            sLayer = CStools.GetValidName(sLayer);
            _CurrentLayerName = sLayer;
        }

        /// <summary>
        /// Point numbers ("PT") and codes ("CODE") share the POINT style; an unknown type keeps the
        /// style passed in.
        /// </summary>
        public string GetPointAttributeTextStyle(string type, string currentStyle)
        {
            switch (type)
            {
                case "PT":
                    return names[(int)NameKeys.TextPOINT];
                case "SPOT":
                    return names[(int)NameKeys.TextSPOTHT];
                case "CODE":
                    return names[(int)NameKeys.TextPOINT];
                case "CONT":
                    return names[(int)NameKeys.TextCONTOUR];
                default:
                    return currentStyle;
            }
        }

        /// <summary>
        /// Maps each built-in default prefix or suffix to its configured value. Any other string
        /// passes through unchanged, and the result is made a valid name either way.
        /// </summary>
        public string GetPrefixSuffix(string namein)
        {
            string retval = "";
            switch (namein)
            {
                case "_Plot":
                    retval = names[(int) NameKeys.PlotSuffix];
                    break;
                case "PT_":
                    retval = names[(int) NameKeys.LayerPrefixPT];
                    break;
                case "SPOT_":
                    retval = names[(int) NameKeys.LayerPrefixSPOT];
                    break;
                case "CODE_":
                    retval = names[(int) NameKeys.LayerPrefixCODE];
                    break;
                case "PTNO_":
                    retval = names[(int) NameKeys.LayerPrefixPTNO];
                    break;
                default:
                    retval = namein;
                    break;
            }

            return CommonSettings.CStools.GetValidName(retval);
        }

        public void SetCurrentLayerPrefix(string namein)
        {
            _CurrentLayerNamePrefix = GetPrefixSuffix(namein);
        }

        public void ClearCurrentLayerPrefix()
        {
            _CurrentLayerNamePrefix = "";
        }

        /// <summary>
        /// Writes a BLOCKS section only when symbols go out as blocks. The datum shift is switched
        /// to None so block geometry stays in the symbol's own coordinates. The north point symbol
        /// goes first, rotated by the negated text rotation; the drawing's symbols follow. Names
        /// are compared after validation, so a symbol whose name clashes with an earlier block is
        /// skipped.
        /// </summary>
        public void PointSymbolAsBlock(MCsymbolfile northPointSym)
        {
            if (PlotSettings.DXF_Symbol_As_Block)
            {
                SortedList symbolList = new SortedList();

                CurrentDatumShift = DatumShift.None;

                fprintf("0\nSECTION\n2\nBLOCKS\n");

                // north point symbol is not saved in MCD - see if it is there
                if (northPointSym != null)
                {
                    string name = CStools.GetValidName(northPointSym.name);
                    if (!symbolList.ContainsKey(name))
                    {
                        symbolList.Add(name, true);
                        // The matrix is created only when the rotation is non-zero, and both uses
                        // below sit behind the same test.
                        MatrixManager matrixManager = null;
                        if (!SurveyMaths.iszero(PlotSettings.PlotTextRotation))
                        {
                            matrixManager = Platform.GetMatrixManager();
                            matrixManager.SetRotation(0, 0, -PlotSettings.PlotTextRotation);
                        }

                        DxfStartBlock(name);

                        for (int q = 0; q < northPointSym.lines.Count; q++)
                        {
                            MClinesymfile line = northPointSym.lines[q];
                            if (!SurveyMaths.iszero(PlotSettings.PlotTextRotation))
                            {
                                // The points go in as a flat x,y sequence, and TransformPoints
                                // rotates them in place, pair by pair.
                                double[] xyOut = {line.ef, line.nf, line.et, line.nt};
                                matrixManager.TransformPoints(ref xyOut);
                                // Passing "<NONE>" omits the group 6 line; for arcs, the true flag
                                // selects the polar angle convention in DxfArc.
                                DxfLine("0", "<NONE>", xyOut[0], xyOut[1], xyOut[2], xyOut[3], 0, 0);
                            }
                            else
                            {
                                DxfLine("0", "<NONE>", line.ef, line.nf, line.et, line.nt, 0, 0);
                            }
                        }

                        for (int i = 0; i < northPointSym.arcs.Count; i++)
                        {
                            MCarcsymfile arc = northPointSym.arcs[i];
                            if (!SurveyMaths.iszero(PlotSettings.PlotTextRotation))
                            {
                                double[] xyOut = {arc.ef, arc.nf, arc.et, arc.nt, arc.ec, arc.nc};
                                matrixManager.TransformPoints(ref xyOut);
                                DxfArc("0", "<NONE>", xyOut[0], xyOut[1], xyOut[2], xyOut[3], xyOut[4], xyOut[5], 0, 0,
                                    true);
                            }
                            else
                            {
                                DxfArc("0", "<NONE>", arc.ef, arc.nf, arc.et, arc.nt, arc.ec, arc.nc, 0, 0, true);
                            }
                        }

                        DxfEndBlock();
                    }
                }

                for (int i = 0; i < _Dac.mcd.GetSymbolCount(); i++)
                {
                    MCsymbol sym = _Dac.mcd.GetSymbol(i);
                    if (sym != null)
                    {
                        string name = CommonSettings.CStools.GetValidName(sym.name);
                        if (!symbolList.ContainsKey(name))
                        {
                            symbolList.Add(name, true);
                            DxfStartBlock(name);

                            for (int q = 0; q < sym.lines.Count; q++)
                            {
                                MClinesym line = sym.lines[q];
                                DxfLine("0", "<NONE>", line.ef, line.nf, line.et, line.nt, 0, 0);
                            }

                            for (int q = 0; q < sym.arcs.Count; q++)
                            {
                                MCarcsym arc = sym.arcs[q];
                                DxfArc("0", "<NONE>", arc.ef, arc.nf, arc.et, arc.nt, arc.ec, arc.nc, 0, 0, true);
                            }

                            DxfEndBlock();
                        }
                    }
                }

                // Written only inside the branch that opened BLOCKS, so no empty BLOCKS section is
                // produced.
                fprintf("0\nENDSEC\n");
                symbolList.Clear();
            }
        }

        /// <summary>
        /// Opens the ENTITIES section; all entity writers below depend on it, and Final closes it.
        /// </summary>
        public void Header3()
        {
            fprintf("0\nSECTION\n2\nENTITIES\n");
        }

        /// <summary>
        /// Creates annotations only when they are enabled and the annotation file opened in
        /// Header2. Exceptions from creating them are caught here and passed to
        /// ProgramException.UnhandledException.
        /// </summary>
        public void MainLine()
        {
            if (PlotSettings.DXF_Create_Annotations && anno.FileOpened)
            {
                AnnotationTool dan = new AnnotationTool(_Dac, _Dac.LayerMng, anno, PlotSettings, this);
                dan.SetScaleAndRotationPlot();
                dan.LoadStartPositions(true);
                try
                {
                    PointRangeManager prm = new PointRangeManager(MC_Constants.LayerAllKey, _Dac, true);
                    dan.CreateAnnotations(prm);
                }
                catch (Exception ex)
                {
                    ProgramException.UnhandledException(ex, true);
                }
            }
        }

        /// <summary>
        /// Takes the smallest X and the smallest negated Y of the window points as the reference
        /// corner. For (10,-50) and (30,-20) the corner is x = 10 and y = min(50, 20) = 20. It
        /// converts the corner to title block units and subtracts it from the origin to get the
        /// shift, which is then converted to DXF units. An empty list leaves the 9999999 starting
        /// values.
        /// </summary>
        public void DxfWindowDatumAndPlot(PointF[] PrMList, PointF origin)
        {
            double x = 9999999;
            double y = 9999999;
            for (int i = 0; i < PrMList.Length; i++)
            {
                PointF p = PrMList[i];

                if (p.X < x)
                {
                    x = p.X;
                }

                if (p.Y * -1 < y)
                {
                    y = p.Y * -1;
                }
            }

            UnitConvert(plotGraphicsUnit, titleBlockUnit, ref x, ref y);

            OrgShiftx = origin.X - x;
            OrgShifty = origin.Y - y;

            UnitConvert(titleBlockUnit, dxfDistanceUnit, ref OrgShiftx, ref OrgShifty);

            // Exporting to a file uses raw coordinates: no shift and no datum flags. Otherwise Y
            // is inverted, converted and shifted.
            if (PlotSettings.DXF_Export_To_File)
            {
                OrgShiftx = 0.0;
                OrgShifty = 0.0;
                CurrentDatumShift = DatumShift.None;
            }
            else
            {
                CurrentDatumShift = DatumShift.ToDxfUnits | DatumShift.ShiftOrigin | DatumShift.InvertYAxis;
            }

            if (PlotSettings.DXF_Extents == false)
            {
                // Draws the window outline as one line for each consecutive pair of points, so n
                // points give n-1 lines, closed only if the last point repeats the first.
                for (int i = 1; i < PrMList.Length; i++)
                {
                    DxfLine(names[(int)NameKeys.LayerWINDOW], "BYLAYER", PrMList[i - 1], PrMList[i], 0f, 0f);
                }
            }
        }

        /// <summary>
        /// Inserts the drawing symbol at symix as a block. A scaling symbol takes its factor from
        /// the code times 1000 / Pscale; for example, a factor of 2 with Pscale 500 gives 4. The
        /// plot rotation is applied only when symbol rotation is on, and an index that returns no
        /// symbol writes nothing.
        /// </summary>
        public void SymbolInsert(int symix, string code, double x1, double y1)
        {
            MCsymbol sym = _Dac.mcd.GetSymbol(symix);
            if (sym != null)
            {
                string rot;

                float tscale = _Dcm.PlotOrDrawTextScale;
                float sscale = 1.0f;

                if (sym.scale)
                {
                    string add1 = "";
                    sscale = MCDtools.SymbolCodeScale(code, ref add1);
                    sscale *= 1000.0f / Pscale;
                }

                if (PlotSettings.DXF_Symbol_Rotate)
                {
                    rot = PlotSettings.Rotation;
                }
                else
                {
                    rot = "0";
                }

                DxfInsert(CurrentLayerName, sym.name, x1, y1, sscale, rot);
            }
        }

        /// <summary>
        /// Stores the rectangle with half its width and height and moves Y up by the original
        /// height minus the new one. For Y = 0 and height 200 the result is height 100 at Y = 100.
        /// The clip ring becomes that rectangle, closed by repeating its first corner.
        /// </summary>
        public void SetBounds(RectangleF re, float clipheight)
        {
            _Bounds = re;

            polygonSides.Clear();

            float cliptop = _Bounds.Height;
            _Bounds.Width /= 2;
            _Bounds.Height /= 2;
            float width = _Bounds.Width;
            float height = _Bounds.Height;
            _Bounds.Y += (cliptop - _Bounds.Height);

            float xl = _Bounds.Location.Y;

            polygonSides.Add(new WorldPoint(_Bounds.Location.X, xl));
            polygonSides.Add(new WorldPoint(_Bounds.Location.X + width, xl));
            polygonSides.Add(new WorldPoint(_Bounds.Location.X + width, xl + height));
            polygonSides.Add(new WorldPoint(_Bounds.Location.X, xl + height));
            polygonSides.Add(new WorldPoint(_Bounds.Location.X, xl));
            polymine = polymineast();
        }

        /// <summary>
        /// Uses the supplied path as the clip ring, or, in extents mode, a square of ±1,000,000
        /// closed by repeating its first corner. polymine is then recomputed for ptinpoly.
        /// </summary>
        public void SetPolygonBoundary(ArrayList pathSides, RectangleF bounds, float clipheight, bool extents)
        {
            polygonSides.Clear();
            if (extents == false)
            {
                for (int i = 0; i < pathSides.Count; i++)
                {
                    polygonSides.Add(pathSides[i]);
                }
            }
            else
            {
                polygonSides.Add(new WorldPoint(-1000000, 1000000));
                polygonSides.Add(new WorldPoint(1000000, 1000000));
                polygonSides.Add(new WorldPoint(1000000, -1000000));
                polygonSides.Add(new WorldPoint(-1000000, -1000000));
                polygonSides.Add(new WorldPoint(-1000000, 1000000));
            }

            polymine = polymineast();
        }

        /// <summary>
        /// Fills t with the segment's endpoints that lie inside the clip polygon. While fewer than
        /// two are inside, it adds every intersection with a polygon edge. It returns true when t
        /// holds at least two points, and the points are not ordered along the segment.
        /// </summary>
        public bool linecutspoly(ArrayList t, ref double ef, ref double nf, ref double et, ref double nt)
        {
            t.Clear();

            if (ptinpoly(ef, nf))
            {
                WorldPoint te = new WorldPoint(ef, nf);
                t.Add(te);
            }

            if (ptinpoly(et, nt))
            {
                WorldPoint te = new WorldPoint(et, nt);
                t.Add(te);
            }

            // When both endpoints are inside, the edge scan is skipped and t holds start then end.
            if (t.Count != 2)
            {
                double e1 = 0;
                double n1 = 0;
                for (int i = 0; i < polygonSides.Count; i++)
                {
                    WorldPoint p = (WorldPoint) polygonSides[i];
                    if (i == 0)
                    {
                        e1 = p.e;
                        n1 = p.n;
                    }
                    else
                    {
                        double xi = 0;
                        double yi = 0;

                        if (SurveyMaths.linesIntersect(ef, nf, et, nt, e1, n1, p.e, p.n, ref xi, ref yi, true, false, false))
                        {
                            WorldPoint e = new WorldPoint(xi, yi);
                            t.Add(e);
                        }

                        e1 = p.e;
                        n1 = p.n;
                    }
                }
            }

            return t.Count >= 2;
        }


        /// <summary>
        /// Has the same structure as linecutspoly, but intersects the infinite lines given by
        /// line_formula. It keeps an intersection only when that point lies within the extents of
        /// both the segment and the polygon edge.
        /// </summary>
        public bool linecutspoly_OLD_IAN(ArrayList t, ref double ef, ref double nf, ref double et, ref double nt)
        {
            bool linesit = false;
            t.Clear();

            if (ptinpoly(ef, nf))
            {
                WorldPoint te = new WorldPoint(ef, nf);
                t.Add(te);
            }

            if (ptinpoly(et, nt))
            {
                WorldPoint te = new WorldPoint(et, nt);
                t.Add(te);
            }

            if (t.Count != 2)
            {
                double f = 0;
                double g = 0;
                double h = 0;
                double j1 = 0;
                double k1 = 0;
                double l1 = 0;

                h = SurveyMaths.line_formula(ef, nf, et, nt, ref f, ref g);
                double p1 = 0;
                double q1 = 0;

                for (int i = 0; i < polygonSides.Count; i++)
                {
                    WorldPoint p = (WorldPoint) polygonSides[i];
                    if (i == 0)
                    {
                        p1 = p.e;
                        q1 = p.n;
                    }
                    else
                    {
                        j1 = SurveyMaths.line_formula(p1, q1, p.e, p.n, ref k1, ref l1);
                        double xi = 0;
                        double yi = 0;
                        if (SurveyMaths.intersection(f, g, h, k1, l1, j1, ref xi, ref yi) == 1)
                        {
                            // A value x lies between a and b exactly when |x-a| + |x-b| equals
                            // |a-b|. For a = 0, b = 10 and x = 12 the sum is 14, not 10, so the
                            // point is rejected; the tolerance is 1e-6.
                            if (Math.Abs(Math.Abs(xi - ef) + Math.Abs(xi - et) - Math.Abs(ef - et)) < 0.000001
                                && Math.Abs(Math.Abs(yi - nf) + Math.Abs(yi - nt) - Math.Abs(nf - nt)) < 0.000001)
                            {
                                if (Math.Abs(Math.Abs(xi - p1) + Math.Abs(xi - p.e) - Math.Abs(p.e - p1)) < 0.000001
                                    && Math.Abs(Math.Abs(yi - q1) + Math.Abs(yi - p.n) - Math.Abs(p.n - q1)) < 0.000001)
                                {
                                    WorldPoint e = new WorldPoint(xi, yi);
                                    t.Add(e);
                                }
                            }
                        }

                        p1 = p.e;
                        q1 = p.n;
                    }
                }
            }

            if (t.Count >= 2)
            {
                linesit = true;
            }

            return linesit;
        }

        /// <summary>
        /// Collects the points of an arc, given by centre (ec, nc), start and end, that lie inside
        /// or on the clip polygon. Each point gets an angle value, and the list is sorted by
        /// CompareArc in order of rotation; rad returns the radius. t is not cleared here, so the
        /// caller supplies an empty list.
        /// </summary>
        public void arccutspoly(ArrayList t, double ef, double nf, double et, double nt, double ec, double nc,
            ref double rad)
        {
            double ea = 0;
            double tb = 0;
            double ti = 0;
            double a5 = 0;

            SurveyMaths.polar(ef - ec, nf - nc, ref tb, ref rad);
            if (ptinpoly(ef, nf))
            {
                PointListValue te = new PointListValue(ef, nf, tb);
                t.Add(te);
            }

            SurveyMaths.polar(et - ec, nt - nc, ref ti, ref a5);
            if (ptinpoly(et, nt))
            {
                PointListValue te = new PointListValue(et, nt);
                // End angles at or after the start angle are moved back a full turn; for a start
                // of 30 and an end of 120 the stored value is -240, so the end sorts correctly
                // against the start.
                if (ti >= tb)
                {
                    te.val = ti - 360.0; // align for searching routine
                }
                else
                {
                    te.val = ti;
                }

                t.Add(te);
            }

            // Edge crossings are searched only outside extents mode; with extents on, only the
            // inside endpoints are kept.
            if (PlotSettings.DXF_Extents == false) // Otherwise add line in and out
            {
                double xl = 0;
                double xl1 = 0;
                double xj = 0;

                for (int i = 0; i < polygonSides.Count; i++)
                {
                    WorldPoint p = (WorldPoint) polygonSides[i];

                    if (i == 0)
                    {
                        xl = p.e;
                        xl1 = p.n;
                    }
                    else
                    {
                        // Gives arc_line_intersects the edge's bearing and start point, together
                        // with the arc's radius and centre. Each of the two results is kept only
                        // if it lies within the edge's extents and on the arc's sweep, and equal
                        // start and end angles count as a full circle.
                        SurveyMaths.polar(p.e - xl, p.n - xl1, ref ea, ref a5);

                        double e = 0;
                        double n = 0;
                        double e2 = 0;
                        double n2 = 0;
                        int i1 = SurveyMaths.arc_line_intersects(ea, rad, ec, nc, xl, xl1, ref e, ref n, ref e2,
                            ref n2);

                        if (i1 == 1)
                        {
                            if (Math.Abs(Math.Abs(e - xl) + Math.Abs(e - p.e) - Math.Abs(p.e - xl)) < 0.000001 &&
                                Math.Abs(Math.Abs(n - xl1) + Math.Abs(n - p.n) - Math.Abs(p.n - xl1)) < 0.000001)
                            {
                                SurveyMaths.polar(e - ec, n - nc, ref xj, ref a5);
                                if (SurveyMaths.included_angle(tb, ti, xj) == 1 || tb == ti) // could be a circle
                                {
                                    PointListValue te = new PointListValue(e, n);
                                    if (xj > tb)
                                    {
                                        te.val = xj - 360.0; // align for searching routine
                                    }
                                    else
                                    {
                                        te.val = xj;
                                    }

                                    t.Add(te);
                                }
                            }

                            if (Math.Abs(Math.Abs(e2 - xl) + Math.Abs(e2 - p.e) - Math.Abs(p.e - xl)) < 0.000001 &&
                                Math.Abs(Math.Abs(n2 - xl1) + Math.Abs(n2 - p.n) - Math.Abs(p.n - xl1)) < 0.000001)
                            {
                                SurveyMaths.polar(e2 - ec, n2 - nc, ref xj, ref a5);
                                if (SurveyMaths.included_angle(tb, ti, xj) == 1 || tb == ti) // could be a circle
                                {
                                    PointListValue te = new PointListValue(e2, n2);
                                    if (xj > tb)
                                    {
                                        te.val = xj - 360.0; //align for searching routine
                                    }
                                    else
                                    {
                                        te.val = xj;
                                    }

                                    t.Add(te);
                                }
                            }
                        }

                        xl = p.e;
                        xl1 = p.n;
                    }
                }
            }

            if (t.Count > 0)
            {
                IComparer comparer = new CompareArc();
                t.Sort(comparer); // sort in order of rotation
            }
        }

        /// <summary>
        /// The list argument is not used; only the point is tested.
        /// </summary>
        public bool ptinpoly(ArrayList t, double e, double n)
        {
            return ptinpoly(e, n);
        }

        public bool ptinpoly(PointD pointd)
        {
            return ptinpoly(pointd.X, pointd.Y);
        }

        /// <summary>
        /// Uses a ray-casting test. A horizontal ray runs from polymine to the point, and
        /// intersections that lie both on the ray and within an edge's extents are counted. An odd
        /// count means inside; for example, a point inside a rectangle crosses only its left edge,
        /// giving 1. Export to file treats every point as inside.
        /// </summary>
        public bool ptinpoly(double e, double n)
        {
            if (_Dcm.CurrentPlot.DXF_Export_To_File)
            {
                return true;
            }

            int hit = 0;
            double h = 0;
            double f = 0;

            double g = 0;
            double e1 = 0;
            double n1 = 0;

            double k = SurveyMaths.line_formula(polymine, n, e, n, ref h, ref f);

            WorldPoint p;
            double j1 = 0;
            double p1 = 0;

            for (int i = 0; i < polygonSides.Count; i++)
            {
                p = (WorldPoint) polygonSides[i];
                if (i == 0)
                {
                    j1 = p.e;
                    p1 = p.n;
                }
                else
                {
                    g = SurveyMaths.line_formula(j1, p1, p.e, p.n, ref e1, ref n1);
                    double xi = 0;
                    double yi = 0;
                    if (SurveyMaths.intersection(h, f, k, e1, n1, g, ref xi, ref yi) == 1)
                    {
                        // Test sum of lengths of line segments against distance of first draw
                        if (Math.Abs(Math.Abs(xi - polymine) + Math.Abs(xi - e) - Math.Abs(e - polymine)) < 0.000001 &&
                            Math.Abs(Math.Abs(xi - j1) + Math.Abs(xi - p.e) - Math.Abs(p.e - j1)) < 0.000001 &&
                            Math.Abs(Math.Abs(yi - p1) + Math.Abs(yi - p.n) - Math.Abs(p.n - p1)) < 0.000001)
                        {
                            hit++;
                        }
                    }

                    j1 = p.e;
                    p1 = p.n;
                }
            }

            // An even count, including zero, means the point is outside.
            if ((hit % 2) != 1)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the smallest easting in polygonSides minus one, so the test ray always starts
        /// left of the polygon; for the extents square this is -1000001. An empty ring returns
        /// 99999998.
        /// </summary>
        public double polymineast()
        {
            double xmin = 99999999.0;
            WorldPoint p;
            for (int i = 0; i < polygonSides.Count; i++)
            {
                p = (WorldPoint) polygonSides[i];
                if (i == 0)
                {
                    xmin = p.e;
                }
                else
                {
                    if (p.e <= xmin)
                    {
                        xmin = p.e;
                    }
                }
            }

            return xmin - 1;
        }

        /// <summary>
        /// Applies the drawing transform and then the full coordinate adjustment, including the
        /// final conversion to user units for non-metric jobs. WorldToDXF_Anno below differs only
        /// in skipping that final conversion.
        /// </summary>
        public void DrawingToDXF_Text(ref double x1, ref double y1, double lx, double ly)
        {
            x1 = lx;
            y1 = ly;
            _Dcm.TransformPoint(ref x1, ref y1);
            AdjustCoordinates(ref x1, ref y1, true);
        }

        public void WorldToDXF_Anno(ref double x1, ref double y1, double east, double north)
        {
            x1 = east;
            y1 = north;
            _Dcm.TransformPoint(ref x1, ref y1);
            AdjustCoordinates(ref x1, ref y1);
        }

        /// <summary>
        /// Writes a triangle as a 3D face. Exporting to a file writes the world coordinates
        /// directly. Otherwise the vertices are transformed, and the face is written only when all
        /// three fall inside the clip polygon; partly clipped triangles are dropped.
        /// </summary>
        public void DXFContWire(string layer, double ef, double nf, double et, double nt, double e3, double n3,
            float h1, float h2,
            float h3)
        {
            CheckLayerAttributes(ref layer);

            if (PlotSettings.DXF_Export_To_File)
            {
                Dxf3DFace(layer, ef, nf, et, nt, e3, n3, h1, h2, h3);
                return;
            }

            PointD[] xydin = {new PointD(ef, nf), new PointD(et, nt), new PointD(e3, n3)};

            _Dcm.TransformPoints(xydin);

            if (ptinpoly(xydin[0].X, xydin[0].Y) && ptinpoly(xydin[1].X, xydin[1].Y) &&
                ptinpoly(xydin[2].X, xydin[2].Y))
            {
                Dxf3DFace(layer, xydin[0].X, xydin[0].Y, xydin[1].X, xydin[1].Y, xydin[2].X, xydin[2].Y, h1, h2, h3);
            }
        }

        /// <summary>
        /// Passes a contour segment to the smoother. A zero-length segment is ignored. File exports
        /// pass world coordinates, and plots transform the segment and pass only the first two
        /// points that linecutspoly found.
        /// </summary>
        public void ContourLine(SmoothContours sc, bool major, double num, double ef, double nf, double et, double nt)
        {
            if (SurveyMaths.isequal(ef, et) && SurveyMaths.isequal(nf, nt))
            {
                return;
            }

            if (PlotSettings.DXF_Export_To_File)
            {
                sc.AddContourSegment(major, num, ef, nf, et, nt);
                return;
            }

            _Dcm.TransformPoint(ref ef, ref nf);
            _Dcm.TransformPoint(ref et, ref nt);
            ArrayList data = new ArrayList();

            if (linecutspoly(data, ref ef, ref nf, ref et, ref nt))
            {
                if (data.Count >= 2)
                {
                    WorldPoint xydin = (WorldPoint) data[0];
                    WorldPoint xydout = (WorldPoint) data[1];
                    sc.AddContourSegment(major, num, xydin.e, xydin.n, xydout.e, xydout.n);
                }
            }
        }

        /// <summary>
        /// Adjusts all three corners, chooses the layer "DTM" for single or merged surfaces,
        /// otherwise "DTM_" plus the given name, and scales the heights by the vertical
        /// exaggeration. The fourth corner repeats the third, which is how a triangle is written as
        /// a 3DFACE.
        /// </summary>
        public void Dxf3DFace(string layer, double x1, double y1, double x2, double y2, double x3, double y3,
            float h1, float h2,
            float h3)
        {
            AdjustCoordinates(ref x1, ref y1, ref h1);
            AdjustCoordinates(ref x2, ref y2, ref h2);
            AdjustCoordinates(ref x3, ref y3, ref h3);

            string sn = "";
            if (PlotSettings.PlotSingleSurface || PlotSettings.PlotMergeSurface)
            {
                sn = names[(int)NameKeys.LayerDTM];
            }
            else
            {
                sn = names[(int)NameKeys.LayerDTM] + "_" + layer;
            }

            fprintf(string.Format("0\n3DFACE\n8\n{0}\n10\n{1:0.000000}\n20\n{2:0.000000}\n30\n{3:0.000}\n",
                sn,
                x1,
                y1,
                h1 * PlotSettings.DXF_Wire_Vertical_Exageration));
            fprintf(string.Format("11\n{0:0.000000}\n21\n{1:0.000000}\n31\n{2:0.000000}\n",
                x2,
                y2,
                h2 * PlotSettings.DXF_Wire_Vertical_Exageration));
            fprintf(string.Format("12\n{0:0.000000}\n22\n{1:0.000000}\n32\n{2:0.000000}\n",
                x3,
                y3,
                h3 * PlotSettings.DXF_Wire_Vertical_Exageration));
            fprintf(string.Format("13\n{0:0.000000}\n23\n{1:0.000000}\n33\n{2:0.000000}\n",
                x3,
                y3,
                h3 * PlotSettings.DXF_Wire_Vertical_Exageration));
        }

        public void DxfPoint(double x1, double y1, float z1)
        {
            DxfPoint(CurrentLayerName, "BYLAYER", x1, y1, z1);
        }

        /// <summary>
        /// Group 6 is always written as BYLAYER here, whatever colour is passed; the colour only
        /// goes through the attribute checks.
        /// </summary>
        public void DxfPoint(string layer, string colour, double x1, double y1, float z1)
        {
            CheckLayerAttributes(ref layer, ref colour);
            AdjustCoordinates(ref x1, ref y1, ref z1);
            fprintf(string.Format("  0\nPOINT\n  8\n{0}\n  6\nBYLAYER\n", layer));
            fprintf(string.Format(" 10\n{0:0.000000}\n 20\n{1:0.000000}\n 30\n{2:0.000}\n", x1, y1, z1));
        }

        public void DxfLine(PointF from, PointF to, float z1, float z2)
        {
            DxfLine(CurrentLayerName, "BYLAYER", from, to, z1, z2);
        }

        public void DxfLine(double x1, double y1, double x2, double y2, float z1, float z2)
        {
            DxfLine(CurrentLayerName, "BYLAYER", x1, y1, x2, y2, z1, z2);
        }

        public void DxfLine(string layer, string colour, PointF from, PointF to, float z1, float z2)
        {
            double x1 = from.X;
            double y1 = from.Y;
            double x2 = to.X;
            double y2 = to.Y;
            DxfLine(layer, colour, x1, y1, x2, y2, z1, z2);
        }

        /// <summary>
        /// Adjusts both ends, including user-unit conversion. In polyline mode only the start point
        /// is written as a vertex, and the end is stored so the next segment or DXFCompletePolyline
        /// writes it. Vertex flag 32 marks 3D polyline vertices and 0 is used for 2D.
        /// </summary>
        public void DxfLine(string layer, string colour, double x1, double y1, double x2, double y2, float z1,
            float z2)
        {
            CheckLayerAttributes(ref layer, ref colour);
            AdjustCoordinates(ref x1, ref y1, ref z1, true);
            AdjustCoordinates(ref x2, ref y2, ref z2, true);

            if (StartPolylineNow)
            {
                int key70 = StartPolyline(PolylineClosed, PlotSettings.LineType2D);
                DXFCommandPOLYLINE(layer, z1, key70, 0, false);
            }

            if (CurrentTarget == EntityTarget.DxfPolyline)
            {
                int key7 = PlotSettings.LineType2D ? 0 : 32;
                DXFCommandVERTEXDelay(layer, x1, y1, z1, key7, 0, false);
                VertexCount++;
                lastX1 = x2;
                lastY1 = y2;
                lastZ1 = z2;
                return;
            }

            // 2D output and "<NONE>" give a flat LINE without heights; "<NONE>" also omits group
            // 6. Otherwise group 6 carries the colour string and both ends carry heights.
            if (colour == "<NONE>" || PlotSettings.LineType2D)
            {
                if (colour == "<NONE>")
                {
                    fprintf(string.Format("0\nLINE\n8\n{0}\n", layer));
                }
                else
                {
                    fprintf(string.Format("0\nLINE\n8\n{0}\n6\n{1}\n", layer, colour));
                }

                fprintf(string.Format("10\n{0:0.000000}\n20\n{1:0.000000}\n", x1, y1));
                fprintf(string.Format("11\n{0:0.000000}\n21\n{1:0.000000}\n", x2, y2));
            }
            else
            {
                fprintf(string.Format("0\nLINE\n8\n{0}\n6\n{1}\n", layer, colour));
                fprintf(string.Format("10\n{0:0.000000}\n20\n{1:0.000000}\n30\n{2:0.000}\n", x1, y1, z1));
                fprintf(string.Format("11\n{0:0.000000}\n21\n{1:0.000000}\n31\n{2:0.000}\n", x2, y2, z2));
            }
        }

        public void DxfArc(double x1, double y1, double x2, double y2, double x3, double y3,
            bool symbolFromPointOrExtents)
        {
            DxfArc(CurrentLayerName, "BYLAYER", x1, y1, x2, y2, x3, y3, 0f, 0f, symbolFromPointOrExtents);
        }

        public void DxfArc(double x1, double y1, double x2, double y2, double x3, double y3)
        {
            DxfArc(CurrentLayerName, "BYLAYER", x1, y1, x2, y2, x3, y3, 0, 0, false);
        }

        public void DxfArc(double x1, double y1, double x2, double y2, double x3, double y3, float z1, float z2)
        {
            DxfArc(CurrentLayerName, "BYLAYER", x1, y1, x2, y2, x3, y3, z1, z2, false);
        }

        /// <summary>
        /// Here (x1,y1) is the start, (x2,y2) the end and (x3,y3) the centre, and equal start and
        /// end give a CIRCLE. With "&lt;NONE&gt;" or the symbol flag, the angles are 450 minus the
        /// polar result, so a polar angle of 30 becomes 420. Otherwise polar is called with y and x
        /// swapped, and the start angle is taken from the end point.
        /// </summary>
        public void DxfArc(string layer, string colour, double x1, double y1, double x2, double y2, double x3, double y3,
            float z1, float z2, bool symbolFromPointOrExtents)
        {
            bool plinestarted = false;
            CheckLayerAttributes(ref layer, ref colour);

            AdjustCoordinates(ref x1, ref y1, ref z1, true);
            AdjustCoordinates(ref x2, ref y2, ref z2, true);
            AdjustCoordinates(ref x3, ref y3, true);

            if (StartPolylineNow)
            {
                int key70 = StartPolyline(PolylineClosed, PlotSettings.LineType2D);
                DXFCommandPOLYLINE(layer, 0f, key70, 0, false);
                plinestarted = true;
            }

            string s = "ARC";
            if (SurveyMaths.isequal(x1, x2) && SurveyMaths.isequal(y1, y2))
            {
                s = "CIRCLE";
            }

            double rad = 0;
            double angStart = 0;
            double angEnd = 0;

            if (colour == "<NONE>" || symbolFromPointOrExtents)
            {
                SurveyMaths.polar(x1 - x3, y1 - y3, ref angStart, ref rad);
                SurveyMaths.polar(x2 - x3, y2 - y3, ref angEnd, ref rad);

                angStart = 360.0 - angStart + 90;
                angEnd = 360.0 - angEnd + 90;
            }
            else
            {
                SurveyMaths.polar(y2 - y3, x2 - x3, ref angStart, ref rad);
                SurveyMaths.polar(y1 - y3, x1 - x3, ref angEnd, ref rad);
            }

            if (CurrentTarget == EntityTarget.DxfPolyline)
            {
                ReverseVertex = false;
                int key70 = 0;
                if (!PlotSettings.LineType2D)
                {
                    key70 = 32;
                }

                if (VertexCount < VertexTypes.Length)
                {
                    ReverseVertex = VertexTypes[VertexCount] == Tool.CW;
                }

                // The bulge is tan of a quarter of the normalised sweep; a 180 degree arc gives
                // tan 45° = 1, and a 90 degree arc gives about 0.414. Clockwise vertices flip its
                // sign.
                double bulge = Math.Tan(SurveyMaths.degtorad(SurveyMaths.degrees(angEnd - angStart)) / 4);

                if (ReverseVertex)
                {
                    bulge *= -1;
                }

                // A polyline started by this call writes both ends. Otherwise only one end is
                // written with the bulge: the start if reversed, else the end. The other end is
                // stored as the last point for the next segment.
                if (plinestarted)
                {
                    DXFCommandVERTEXDelay(layer, x1, y1, z1, key70, bulge, false);
                    DXFCommandVERTEXDelay(layer, x2, y2, z2, key70, 0, false);
                }
                else if (ReverseVertex)
                {
                    DXFCommandVERTEXDelay(layer, x1, y1, z1, key70, bulge, false);
                    lastX1 = x2;
                    lastY1 = y2;
                    lastZ1 = z2;
                }
                else
                {
                    DXFCommandVERTEXDelay(layer, x2, y2, z2, key70, bulge, false);
                    lastX1 = x1;
                    lastY1 = y1;
                    lastZ1 = z1;
                }

                VertexCount++;
                return;
            }

            // A standalone ARC or CIRCLE gets the centre at height 0 and the radius; start and end
            // angles are written only for ARC.
            if (colour == "<NONE>")
            {
                fprintf(string.Format("  0\n{0}\n  8\n{1}\n", s, layer));
            }
            else
            {
                fprintf(string.Format("  0\n{0}\n  8\n{1}\n  6\n{2}\n", s, layer, colour));
            }

            fprintf(string.Format(" 10\n{0:0.000000}\n 20\n{1:0.000000}\n 30\n0.0\n", x3, y3));
            fprintf(string.Format(" 40\n{0:0.000000}\n", rad));
            if (s == "ARC")
            {
                fprintf(string.Format(" 50\n{0:0.000000}\n 51\n{1:0.000000}\n", angStart, angEnd));
            }
        }

        public void DxfInsert(string dxfName, PointD pointAt)
        {
            DxfInsert(CurrentLayerName, dxfName, pointAt.X, pointAt.Y, 1, "0");
        }

        /// <summary>
        /// Writes the block insert with its insertion point, the same scale on all three axes, and
        /// the rotation string exactly as given.
        /// </summary>
        public void DxfInsert(string layer, string dxfName, double x1, double y1, double scale, string rotateString)
        {
            CheckLayerAttributes(ref layer);
            AdjustCoordinates(ref x1, ref y1, true);
            fprintf(string.Format("0\nINSERT\n2\n{0}\n8\n{1}\n10\n{2:0.000000}\n20\n{3:0.000000}\n",
                dxfName,
                layer,
                x1,
                y1));
            fprintf(string.Format("41\n{0:0.000000}\n42\n{1:0.000000}\n43\n{2:0.000000}\n50\n{3}\n",
                scale,
                scale,
                scale,
                rotateString));
        }

        /// <summary>
        /// Starts a block definition on layer 0, with its base point at the origin and the block
        /// name repeated in group 3.
        /// </summary>
        public void DxfStartBlock(string dxfName)
        {
            fprintf(string.Format(
                "0\nBLOCK\n8\n0\n2\n{0}\n70\n0\n10\n0.0\n20\n0.0\n30\n0.0\n3\n{0}\n1\n\n",
                dxfName));
        }

        public void DxfEndBlock()
        {
            fprintf("0\nENDBLK\n8\n0\n");
        }

        public void DXFCommandTEXT(double x1, double y1, double txtht, double brg, string layer, string txtfont,
            string text,
            int code72, int code73)
        {
            CheckLayerAttributes(ref layer);

            // format text style name
            string sName = txtfont;
            if (PlotSettings.DXF_Translate_Font_Name)
            {
                sName = textStyleConverter.GetName(sName);
            }

            sName = CStools.GetValidName(sName, false);

            txtht = PgmSet.ConvertDistanceToUser(txtht);

            // Splitting on both \r and \n turns "A\r\nB" into "A", "" and "B". The empty part is
            // skipped, so two TEXT entities are written.
            string[] lines = text.Split('\r', '\n');

            int q = 0;
            double x = x1;
            double y = y1;
            foreach (var line in lines)
            {

                if (!string.IsNullOrEmpty(line))
                {
                    if (q > 0)
                    {
                        // The step is computed once, at the second line, and then accumulated for
                        // each further line.
                        if (q == 1)
                        {
                            TextShiftValues(brg, txtht, ref x, ref y);
                        }

                        x1 += x;
                        y1 -= y;
                    }

                    fprintf(string.Format(
                        "0\nTEXT\n11\n{0:0.000000}\n21\n{1:0.000000}\n10\n{2:0.000000}\n20\n{3:0.000000}\n40\n{4}\n7\n{5}\n",
                        x1, y1, x1, y1, txtht, sName
                        ));

                    fprintf(string.Format("1\n{0}\n50\n{1}\n8\n{2}\n72\n{3}\n73\n{4}\n", line, brg, layer, code72, code73));

                    q++;
                }
            }
        }

        private void TextShiftValues(double brg, double hgt, ref double x, ref double y)
        {
            // Gives the x and y offsets of a point 1.25 × height along the bearing.
            SurveyMaths.coord(SurveyMaths.degrees(brg), hgt * 1.25, ref x, ref y);
        }

        /// <summary>
        /// Finishes a polyline only if its header was written. An open polyline first gets the
        /// stored end point as its last vertex, then SEQEND. All polyline state is reset even when
        /// nothing was written.
        /// </summary>
        public void DXFCompletePolyline()
        {
            if (CurrentTarget == EntityTarget.DxfPolyline && !StartPolylineNow)
            {
                if (!PolylineClosed)
                {
                    DXFCommandVERTEXDelay(CurrentLayerName, lastX1, lastY1, lastZ1, 0, 0, false);
                }

                DXFCommandSEQEND(CurrentLayerName);
            }

            StartPolylineNow = false;
            CurrentTarget = EntityTarget.None;
            PolylineClosed = false;
            ReverseVertex = false;
            VertexTypes = "";
            currentVertex = null;
        }

        public void DXFCommandTEXTAnno(string layer, string text, int code72, string txtfont, double txtht, double x1,
            double y1)
        {
            double rot = 0;
            DXFCommandTEXTAnno(layer, text, code72, txtfont, txtht, rot, x1, y1);
        }

        /// <summary>
        /// For non-metric jobs the position is converted to user units here, because DXFCommandTEXT
        /// does not adjust coordinates; the vertical alignment code is always 0.
        /// </summary>
        public void DXFCommandTEXTAnno(string layer, string text, int code72, string txtfont, double txtht, double brg,
            double x1,
            double y1)
        {
            if (PgmSet.DistanceMetric == false)
            {
                x1 = PgmSet.ConvertDistanceToUser(x1);
                y1 = PgmSet.ConvertDistanceToUser(y1);
            }

            int code73 = 0;
            DXFCommandTEXT(x1, y1, txtht, brg, layer, txtfont, text, code72, code73);
        }

        /// <summary>
        /// A grid line or tick on the sheet, placed like the other plotted lines.
        /// </summary>
        public void DxfGridLine(string layer, double x1, double y1, double x2, double y2)
        {
            // Going through DxfLine means the grid line also becomes a polyline vertex if a
            // polyline is open.
            DxfLine(layer, "BYLAYER", x1, y1, x2, y2, 0f, 0f);
        }

        /// <summary>
        /// A grid label on the sheet, placed like the grid lines; its end (72 = 2) or start
        /// (72 = 0) sits on the given point.
        /// </summary>
        public void DxfGridText(string layer, string text, double x1, double y1, double brg, double txtht,
            string txtfont, bool alignRight)
        {
            // Adjusted here with user-unit conversion, because DXFCommandTEXT writes positions as
            // given.
            AdjustCoordinates(ref x1, ref y1, true);
            DXFCommandTEXT(x1, y1, txtht, brg, layer, txtfont, text, alignRight ? 2 : 0, 0);
        }
        #region "Polylines"
        /// <summary>
        /// Returns the POLYLINE flags: 8 (3D polyline) or 9 (closed 3D polyline), and 0 or 1 for
        /// 2D. It also resets the vertex count so VertexTypes indexing restarts.
        /// </summary>
        private int StartPolyline(bool closed, bool Plot2dOnly)
        {
            int key70 = closed ? 9 : 8;
            if (Plot2dOnly)
            {
                key70 = closed ? 1 : 0;
            }

            VertexCount = 0;
            currentVertex = null;
            return key70;
        }

        public void DXFCommandPOLYLINE(string layer, float ht, int key70, int key75)
        {
            DXFCommandPOLYLINE(layer, ht, key70, key75, true);
        }

        /// <summary>
        /// Writes the POLYLINE header with a dummy point at 0,0, the elevation, and group 66 set to
        /// 1 to announce the vertices that follow. It clears StartPolylineNow so a header is
        /// written only once per polyline.
        /// </summary>
        public void DXFCommandPOLYLINE(string layer, float ht, int key70, int key75, bool adjust)
        {
            StartPolylineNow = false;

            double x1 = 0;
            double y1 = 0;
            float z1 = ht;

            if (adjust)
            {
                CheckLayerAttributes(ref layer);
                AdjustCoordinates(ref x1, ref y1, ref z1);
            }

            if (PlotSettings.LineType2D)
            {
                fprintf(string.Format("0\nPOLYLINE\n8\n{00}\n66\n1\n10\n0.0\n20\n0.0\n70\n{01}\n75\n{02}\n",
                    layer,
                    key70,
                    key75));
            }
            else
            {
                fprintf(string.Format("0\nPOLYLINE\n8\n{00}\n66\n1\n10\n0.0\n20\n0.0\n30\n{01:0.000}\n70\n{02}\n75\n{03}\n",
                    layer,
                    z1,
                    key70,
                    key75));
            }
        }

        /// <summary>
        /// Records the vertex in currentVertex and writes it at once; the writing itself is not
        /// delayed.
        /// </summary>
        public void DXFCommandVERTEXDelay(string layer, double x1, double y1, float ht, int key70, double bulge,
            bool adjust)
        {
            currentVertex = new DXF_VertexData(layer, x1, y1, ht, key70, bulge, adjust);
            DXFCommandVERTEX(currentVertex.layer, currentVertex.x1, currentVertex.y1, currentVertex.ht,
                currentVertex.key01, currentVertex.bulge, currentVertex.adjust);
        }

        public void DXFCommandVERTEX(string layer, double x1, double y1, float ht, int key01, double bulge)
        {
            DXFCommandVERTEX(layer, x1, y1, ht, key01, bulge, true);
        }

        /// <summary>
        /// Vertices from DxfLine and DxfArc arrive already adjusted with adjust set to false, so
        /// their coordinates are not converted twice.
        /// </summary>
        public void DXFCommandVERTEX(string layer, double x1, double y1, float ht, int key70, double bulge, bool adjust)
        {
            float z1 = ht;

            if (adjust)
            {
                CheckLayerAttributes(ref layer);
                AdjustCoordinates(ref x1, ref y1, ref z1);
            }

            if (PlotSettings.LineType2D)
            {
                fprintf(string.Format("0\nVERTEX\n8\n{00}\n10\n{01:0.000000}\n20\n{02:0.000000}\n70\n{03}\n42\n{04:0.000000}\n",
                    layer,
                    x1,
                    y1,
                    key70,
                    bulge));
            }
            else
            {
                fprintf(string.Format("0\nVERTEX\n8\n{00}\n10\n{01:0.000000}\n20\n{02:0.000000}\n30\n{03:0.000}\n70\n{04}\n42\n{05:0.000000}\n",
                    layer,
                    x1,
                    y1,
                    z1,
                    key70,
                    bulge));
            }
        }

        /// <summary>
        /// Ends the vertex sequence opened by DXFCommandPOLYLINE.
        /// </summary>
        public void DXFCommandSEQEND(string layerName)
        {
            CheckLayerAttributes(ref layerName);
            fprintf(string.Format("0\nSEQEND\n8\n{0}\n", layerName));
        }

        /// <summary>
        /// Bypasses AdjustCoordinates: there is no datum shift, inversion or unit change, only
        /// conversion to user units for non-metric jobs.
        /// </summary>
        public void DXFCommandLINE(string layer, double x1, double y1, double x2, double y2)
        {
            CheckLayerAttributes(ref layer);

            if (PgmSet.DistanceMetric == false)
            {
                x1 = PgmSet.ConvertDistanceToUser(x1);
                y1 = PgmSet.ConvertDistanceToUser(y1);
                x2 = PgmSet.ConvertDistanceToUser(x2);
                y2 = PgmSet.ConvertDistanceToUser(y2);
            }

            fprintf(string.Format("0\nLINE\n8\n{00}\n10\n{01:0.000000}\n20\n{02:0.000000}\n11\n{03:0.000000}\n21\n{04:0.000000}\n",
                layer,
                x1,
                y1,
                x2,
                y2));
        }

        /// <summary>
        /// hgt is written as the radius (group 40) and, like the centre, is converted only for
        /// non-metric jobs.
        /// </summary>
        public void DXFCommandCIRCLE(string layer, double x1, double y1, double hgt)
        {
            CheckLayerAttributes(ref layer);

            if (PgmSet.DistanceMetric == false)
            {
                x1 = PgmSet.ConvertDistanceToUser(x1);
                y1 = PgmSet.ConvertDistanceToUser(y1);
                hgt = PgmSet.ConvertDistanceToUser(hgt);
            }

            fprintf(string.Format("0\nCIRCLE\n8\n{00}\n10\n{01:0.000000}\n20\n{02:0.000000}\n40\n{03:0.000000}\n",
                layer,
                x1,
                y1,
                hgt));
        }

        #endregion
        #region "Layers"
        /// <summary>
        /// Loads the colour settings on first use, splits a Win32 colour into RGB, and returns the
        /// matching index from those settings as three digits.
        /// </summary>
        public string ConvertToACADColour(int colour)
        {
            if (ACADColoursettings == null)
            {
                ACADColoursettings = PgmSet.GetACADColourSettings;
            }

            Base.Drawing.Color col = Base.Drawing.Color.FromWin32(colour);
            int index = ACADColoursettings.GetACADIndexColour(col.R, col.G, col.B);
            return index.ToString("000");
        }

        /// <summary>
        /// Falls back to "07" for an empty colour, optionally translates the colour, and then maps
        /// "15" to "07". For example, "15" with translation off returns "07".
        /// </summary>
        public string ConvertColour(string colour)
        {
            string retval = "07";
            if (!string.IsNullOrEmpty(colour))
            {
                retval = colour;
            }

            if (PlotSettings.DXF_Translate_Colour_Code)
            {
                retval = colourConverter.GetName(retval);
            }

            if (retval == "15")
            {
                retval = "07";
            }

            return retval;
        }

        public void CheckLayerAttributes(ref string layer)
        {
            string s = "BYLAYER";
            CheckLayerAttributes(ref layer, ref s);
        }

        /// <summary>
        /// An empty layer becomes "BASE" and an empty colour "BYLAYER". A layer equal to one of the
        /// nameKeys strings, such as "DXF.Layer.MAJOR", is replaced by the configured name at the
        /// same index.
        /// </summary>
        public void CheckLayerAttributes(ref string layer, ref string colour)
        {
            if (string.IsNullOrEmpty(layer))
            {
                layer = "BASE";
            }

            if (string.IsNullOrEmpty(colour))
            {
                colour = "BYLAYER";
            }

            for (int i = 0; i < nameKeys.Length; i++)
            {
                if (nameKeys[i] == layer)
                {
                    layer = names[i];
                    break;
                }
            }
        }

        public void AdjustCoordinates(ref double x1, ref double y1, ref float z1)
        {
            AdjustCoordinates(ref x1, ref y1, ref z1, true);
        }

        /// <summary>
        /// With ToDxfUnits set, the height is converted from drawing units to DXF units and then to
        /// user units, whatever finalUnitConvert says. Otherwise it is converted only when
        /// finalUnitConvert is set and the job is not metric. A NaN height becomes 0.
        /// </summary>
        public void AdjustCoordinates(ref double x1, ref double y1, ref float z1, bool finalUnitConvert)
        {
            if ((CurrentDatumShift & DatumShift.ToDxfUnits) == DatumShift.ToDxfUnits)
            {
                double z = (double)z1;
                UnitConvert(mcdDistanceUnit, dxfDistanceUnit, ref z, ref dumm);
                z1 = (float) PgmSet.ConvertDistanceToUser(z);
            }
            else if (finalUnitConvert)
            {
                if (!PgmSet.DistanceMetric)
                {
                    z1 = (float) PgmSet.ConvertDistanceToUser(z1);
                }
            }

            if (float.IsNaN(z1))
            {
                z1 = 0f;
            }

            AdjustCoordinates(ref x1, ref y1, finalUnitConvert);
        }

        public void AdjustCoordinates(ref double x1, ref double y1)
        {
            AdjustCoordinates(ref x1, ref y1, false);
        }

        /// <summary>
        /// The steps run in order: invert Y, convert plot units to DXF units, add the origin shift,
        /// optionally convert to user units, and replace NaN with 0. The shift is already in DXF
        /// units, so it must be added after the conversion. With flags 14, y = -50 becomes 50, is
        /// converted, and then gains OrgShifty.
        /// </summary>
        public void AdjustCoordinates(ref double x1, ref double y1, bool finalUnitConvert)
        {
            if ((CurrentDatumShift & DatumShift.InvertYAxis) == DatumShift.InvertYAxis)
            {
                y1 = y1 * -1; // invert coordinates 
            }

            if ((CurrentDatumShift & DatumShift.ToDxfUnits) == DatumShift.ToDxfUnits)
            {
                UnitConvert(plotGraphicsUnit, dxfDistanceUnit, ref x1, ref y1);
            }

            if ((CurrentDatumShift & DatumShift.ShiftOrigin) == DatumShift.ShiftOrigin)
            {
                x1 = x1 + OrgShiftx;
                y1 = y1 + OrgShifty;
            }

            if (finalUnitConvert)
            {
                if (!PgmSet.DistanceMetric)
                {
                    x1 = PgmSet.ConvertDistanceToUser(x1);
                    y1 = PgmSet.ConvertDistanceToUser(y1);
                }
            }

            if (double.IsNaN(x1))
            {
                x1 = 0;
            }

            if (double.IsNaN(y1))
            {
                y1 = 0;
            }
        }

        /// <summary>
        /// Converts both values between the same pair of units; callers that need only one value
        /// pass a throwaway second.
        /// </summary>
        private void UnitConvert(UnitConversions.unit from, UnitConversions.unit to, ref double xx, ref double yy)
        {
            xx = PgmSet.UnitConvert(from, to, xx);
            yy = PgmSet.UnitConvert(from, to, yy);
        }
        #endregion
        #region "File Writing"
        /// <summary>
        /// Writes an empty line with the writer's own line ending.
        /// </summary>
        private void fprintf()
        {
            fs.WriteLine("");
        }

        /// <summary>
        /// Rewrites every \n as \r\n, so the strings above can use bare \n and the file still gets
        /// CR LF line endings. A null or empty string writes just a line ending.
        /// </summary>
        private void fprintf(string data)
        {
            if (String.IsNullOrEmpty(data))
            {
                fs.WriteLine(data);
                return;
            }

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < data.Length; i++)
            {
                if (data[i] == '\n')
                {
                    sb.Append("\r\n");
                }
                else
                {
                    sb.Append(data[i]);
                }
            }

            fs.Write(sb.ToString());
        }
        #endregion
    }
}
