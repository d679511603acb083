/*
 * Turns title-block definition files, layer contents and code settings into list entries for a
 * drawing tool, and supplies comparers and path-point holders used when sorting and tracing
 * drawing entities. ListTitleBlock reads a sectioned text file line by line, collects border and
 * window outlines as flat coordinate lists, builds text, image and arc entities, and then picks a
 * paper size and orientation from the outline extents. ListPointSelection gathers point numbers
 * and layer ids from a layer's lines, arcs and texts, and can also pull in linked internal layers.
 * Its point list holds either sorted single numbers or start/end range pairs, depending on a flag
 * set at construction. The other classes are small list entries, IComparer implementations and
 * point/coordinate holders.
 */
using ControlBase;
using ControlManager;
using CommonSettings;
using DrawTools.App;
using File_MCD;
using ResourcesBase;
using JaltaRa;
using System;
using System.Collections;
using Utility = ControlBase.Utility;
using CommonSettings.Annotation;
using System.Collections.Generic;
using System.Data;
using Base.Drawing;

namespace DrawTools
{
    /// <summary>
    /// A title block loaded from a definition file: outline coordinates, entities to draw and
    /// north-point settings, plus the paper size derived from the outline.
    /// </summary>
    public class ListTitleBlock : ListEntityBase
    {
        /// <summary>
        /// Flat list of values read from the border section in file order; GetBorderSize ignores
        /// the first six entries.
        /// </summary>
        public List<double> BorderPoints = new List<double>();
        /// <summary>
        /// Flat list of alternating X, Y values read from the window section; each consecutive pair
        /// is one vertex.
        /// </summary>
        public List<double> WindowPoints = new List<double>();
        /// <summary>
        /// Holds DrawText, DrawImage and Draw2PointArc objects built while reading the file, plus
        /// the licence messages when no licence is found.
        /// </summary>
        public ArrayList DrawEntities = new ArrayList();
        public JaltaRa.PointF OriginPoint = new JaltaRa.PointF();
        public bool Portrait = true;
        public string Papersize = "";
        public bool GreyScale;
        public bool BlackWhite;
        public bool WholeArea;
        public bool DXF_Extents;
        public string NorthPoint = "";
        /// <summary>
        /// Set only after reading, and only when a north-point name was given in the file;
        /// otherwise it stays null.
        /// </summary>
        public MCsymbolfile NorthPointSymbol;
        public JaltaRa.PointD NorthPointLocation = new JaltaRa.PointD();
        public bool NorthPointAddToJob = false;

        /// <summary>
        /// Reads the file at path into this title block and then sets Papersize and Portrait from
        /// the loaded outline.
        /// </summary>
        public ListTitleBlock(DrawAreaControl dac, AppManager appin, Int32 key, string strShortName, string path)
        {
            Key = key;
            ShortName = strShortName;
            LongName = path;
            
            Initial(dac, appin);
            // Must come after Initial, because the paper size is measured from BorderPoints and
            // WindowPoints, which only Initial fills.
            SetPaperSize(appin.PgmSet.GetPlotSettings.PaperSizeA4OrLetter);
        }

        /// <summary>
        /// Builds a title block with no file: LongName is empty, so Initial adds only the licence
        /// messages, and the given orientation is kept because SetPaperSize is not called.
        /// </summary>
        public ListTitleBlock(DrawAreaControl dac, AppManager appin, Int32 key, string strShortName, bool portrait)
        {
            Key = key;
            ShortName = strShortName;
            LongName = "";
            Portrait = portrait;
            Papersize = "";
            Initial(dac, appin);
        }

        public ListTitleBlock(long key)
        {
            Key = key;
        }

        /// <summary>
        /// Measures the extent of the border values as max minus min on each axis. Because min and
        /// max start at 0, the range always includes zero: a border whose X values are 5 and 8
        /// reports a width of 8, not 3.
        /// </summary>
        public Base.Drawing.SizeF GetBorderSize(bool metres)
        {
            double maxX = 0;
            double maxY = 0;
            double minX = 0;
            double minY = 0;
            int i = 1;
            foreach (Double val in BorderPoints)
            {
                // Positions are counted from 1, so only the seventh value onward is measured.
                if (i > 6)
                {
                    // Even positions go into the X range and odd positions into the Y range, so
                    // the seventh value counts as Y and the eighth as X.
                    if ((i % 2) == 0)
                    {
                        if (val > maxX) maxX = val;
                        if (val < minX) minX = val;
                    }
                    else
                    {
                        if (val > maxY) maxY = val;
                        if (val < minY) minY = val;
                    }
                }
                i++;
            }

            // When metres is false, the extents are scaled by 1000: a width of 0.297 is returned
            // as 297.
            if (metres)
            {
                return new Base.Drawing.SizeF((float)Math.Abs(maxX - minX), (float)Math.Abs(maxY - minY));
            }

            return new Base.Drawing.SizeF((float)(Math.Abs(maxX - minX) * 1000.0), (float)(Math.Abs(maxY - minY) * 1000.0));
        }

        /// <summary>
        /// Measures the window vertices the same way as the border, reading each X, Y pair in turn;
        /// a trailing odd value is ignored, and with no vertices the size is 0 by 0.
        /// </summary>
        public Base.Drawing.SizeF GetWindowSize(bool metres)
        {
            double maxX = 0;
            double maxY = 0;
            double minX = 0;
            double minY = 0;
            for (int i = 1; i < WindowPoints.Count; i += 2)
            {
                double xVal = (double)WindowPoints[i - 1];
                double yVal = (double)WindowPoints[i];
                if (xVal > maxX) maxX = xVal;
                if (xVal < minX) minX = xVal;
                if (yVal > maxY) maxY = yVal;
                if (yVal < minY) minY = yVal;
            }

            if (metres)
            {
                return new Base.Drawing.SizeF((float)Math.Abs(maxX - minX), (float)Math.Abs(maxY - minY));
            }

            return new Base.Drawing.SizeF((float)(Math.Abs(maxX - minX) * 1000.0), (float)(Math.Abs(maxY - minY) * 1000.0));
        }

        /// <summary>
        /// Uses the border extent (scaled by 1000), falls back to the window extent when the border
        /// has no width or height, and then asks CStools for the paper name.
        /// </summary>
        private void SetPaperSize(bool A4orLetter)
        {
            Papersize = "";
            Base.Drawing.SizeF s = GetBorderSize(false);
            if (SurveyMaths.iszero((double)s.Width) || SurveyMaths.iszero((double)s.Height))
            {
                s = GetWindowSize(false);
            }
            // A square outline counts as portrait, because equal height and width pass the >=
            // test.
            Portrait = (s.Height >= s.Width);
            Papersize = CStools.GetPaperType(s, Portrait, ShortName, A4orLetter);
        }

        /// <summary>
        /// Adds the licence messages when needed, then reads the definition file into outlines, the
        /// origin, entities and north-point settings, and finally looks up the north-point symbol.
        /// </summary>
        private void Initial(DrawAreaControl dac, AppManager appin)
        {
            string strType = "";
            DrawText obj1 = null;
            DrawImage obj2 = null;
            Draw2PointArc obj3 = null;
            int lineno = 0;
            bool img_found = false;

            // Without a licence, two message texts are placed near the origin ahead of any file
            // content; the second is drawn transparent.
            if (!appin.PgmSet.LicenceFound)
            {
                obj1 = new DrawText(dac, -0.002, -0.002,
                        PDN_Resources.GetString("mc.Names.Plot.Message01.Text"),
                        2.5F, 90F, "");
                obj1.Invalidate(dac);
                DrawEntities.Add(obj1);

                obj1 = new DrawText(dac, 0.0, 0.05,
                        PDN_Resources.GetString("mc.Names.Plot.Message02.Text"),
                        50F, 40F, "");
                obj1.TextType |= MC_Constants.TextImageAttributeEnum.Transparent;
                obj1.Invalidate(dac);
                DrawEntities.Add(obj1);
            }

            // The file has header lines (window, border, origin, text, arcs, north, end) that
            // switch the current section; each following line is split on commas and read by the
            // section's rules until another header appears.
            if (!string.IsNullOrEmpty(LongName))
            {
                try
                {
                    using (System.IO.StreamReader sr = new System.IO.StreamReader(LongName))
                    {
                        // Unit code handed to every distance parse. It starts at 1 and changes
                        // only when an origin header names a unit, and it then applies to every
                        // line after it, in every section.
                        int type = 1;
                        string line;
                        System.Text.StringBuilder textBuilder = new System.Text.StringBuilder();
                        while ((line = sr.ReadLine()) != null)
                        {
                            double val;
                            int ixfield = -1;
                            // Counted before blank lines are skipped, so the number reported on
                            // error matches the physical line in the file.
                            lineno++;
                            if (string.IsNullOrEmpty(line)) continue;
                            // The trimmed lower-case copy is used only to spot headers; field
                            // values are still taken from the original line.
                            string strLine = line.Trim().ToLower();

                            // The origin header may carry a unit word. " in" also matches " inch"
                            // and " inches", so all three give type 3. Inches are checked before
                            // feet and millimetres. The line is then reduced to the plain header
                            // so the switch below picks it up.
                            // Inside the text section only a line that starts with the word and has
                            // no comma counts as the origin header.
                            if (strLine.Contains("origin") && (strType != "text" || (strLine.StartsWith("origin") && !strLine.Contains(","))))
                            {
                                if (strLine.Contains(" inch") || strLine.Contains(" in") || strLine.Contains(" inches")) type = 3;
                                else if (strLine.Contains(" feet") || strLine.Contains(" foot")) type = 4;
                                else if (strLine.Contains(" mm") || strLine.Contains(" millimetre") || strLine.Contains(" millimeter")) type = 2;
                                if (strLine.Contains("origin")) strLine = "origin";
                            }

                            // A line that matches a header exactly changes the section and carries
                            // no data. "end" is also a header, so lines after it are split but
                            // match no section branch and are ignored.
                            switch (strLine)
                            {
                                case "window":
                                case "border":
                                case "origin":
                                case "text":
                                case "arcs":
                                case "north":
                                case "end":
                                    strType = strLine;
                                    continue;
                            }

                            // A text line is given a leading quote when it lacks one, so that the
                            // first field is treated as a quoted string before commas are handled.
                            if (strType == "text")
                            {
                                if (line[0] != '\"') line = "\"" + line;
                                line = JaltaRa.StringTools.CleanCommasInText(line, new char[] { ',' });
                            }
                            string[] words = line.Split(',');
                            ixfield = 0;
                            // These holders are reset on every line, so a text, image or arc must
                            // have all its fields on one line.
                            float M_EAST = 0;
                            float M_X1 = 0;
                            float M_X2 = 0;
                            float M_X3 = 0;
                            float M_X4 = 0;
                            float M_X5 = 0;
                            float M_X6 = 0;
                            float M_ANG = 0;
                            string strText = "";
                            // Image detection is also per line; it is set again from the
                            // accumulated text when field 0 is read.
                            img_found = false;
                            foreach (string word in words)
                            {
                                // Empty and blank fields are skipped before ixfield is
                                // incremented, so they do not take a position; "a,,b" gives b as
                                // the second field.
                                if (string.IsNullOrEmpty(word)) continue;
                                string item = word.Trim();
                                if (item.Length < 1) continue;

                                // Every value on an origin, window or border line is parsed as a
                                // distance in the current unit, whatever its position.
                                if (strType == "origin" || strType == "window" || strType == "border")
                                {
                                    val = MC_Convert.ParseDistanceUS(item, type);
                                    if (strType == "window")
                                    {
                                        WindowPoints.Add(val);
                                    }
                                    else if (strType == "border")
                                    {
                                        BorderPoints.Add(val);
                                    }
                                    else if (strType == "origin")
                                    {
                                        // Only the first two origin values are used; any further
                                        // values only move ixfield on.
                                        if (ixfield == 0) OriginPoint.X = (float)val;
                                        else if (ixfield == 1) OriginPoint.Y = (float)val;
                                    }
                                    ixfield++;
                                }
                                else if (strType == "text")
                                {
                                    // Text fields in order: text, east, north, size, rotation,
                                    // font, bold, italic, underline, then justification (or scale
                                    // for an image). Fields after the tenth are ignored.
                                    switch (ixfield++)
                                    {
                                        case 0: //text string
                                            strText = item.Trim(new char[] { '\"' });
                                            textBuilder.Append(strText);
                                            // A line with fewer than five fields ends its text
                                            // with a line break. textBuilder is cleared only after
                                            // the tenth field, so text from such lines is carried
                                            // into the next text entry, which gives multi-line
                                            // text.
                                            if (words.Length < 5) textBuilder.Append("\r\n");
                                            // A text that starts with the __IMG__ marker turns the
                                            // line into an image: no DrawText is made and the
                                            // later fields fill the image settings.
                                            if (textBuilder.ToString().StartsWith("__IMG__"))
                                            {
                                                img_found = true;
                                            }
                                            continue;
                                        case 1: //offset east
                                            M_EAST = MC_Convert.ParseDistanceUSToFloat(item, type);
                                            continue;
                                        case 2: //offset north
                                            M_X6 = MC_Convert.ParseDistanceUSToFloat(item, type);
                                            // The DrawText is created as soon as the north offset
                                            // is read, with a default height and rotation that the
                                            // later fields overwrite.
                                            if (!img_found)
                                            {
                                                obj1 = new DrawText(dac, M_EAST, M_X6, textBuilder.ToString(), 10F, 90F, "");
                                                DrawEntities.Add(obj1);
                                            }
                                            continue;
                                        case 3: //size (pts)
                                            if (img_found)
                                            {
                                                M_X3 = MC_Convert.ParsePaperDistanceToFloat(item, type);
                                            }
                                            else
                                            {
                                                // Fields 3 to 9 for plain text change obj1, the
                                                // DrawText created at field 2 of this line.
                                                obj1.Height = MC_Convert.ParsePaperDistanceToFloat(item, type);
                                            }
                                            continue;
                                        case 4: //rotation
                                            if (img_found)
                                            {
                                                M_ANG = (float)appin.PgmSet.BearingValueUS(item);
                                            }
                                            else
                                            {
                                                obj1.Rotation = (float)appin.PgmSet.BearingValueUS(item);
                                            }
                                            continue;
                                        case 5: //font name
                                            if (img_found) continue;
                                            obj1.FontName = item.Trim(new char[] { '\"' });
                                            continue;
                                        case 6:
                                            if (img_found) continue;
                                            obj1.Bold = (item.ToLower().Contains("true"));
                                            continue;
                                        case 7:
                                            if (img_found) continue;
                                            obj1.Italic = (item.ToLower().Contains("true"));
                                            continue;
                                        case 8:
                                            if (img_found) continue;
                                            obj1.Underline = (item.ToLower().Contains("true"));
                                            continue;
                                        case 9:
                                            strText = item.Trim(new char[] { '\"' });
                                            if (img_found)
                                            {
                                                bool fnd = false;
                                                // The image is added only when the tenth field
                                                // parses as a distance; otherwise the image line
                                                // adds nothing, although the text buffer is still
                                                // cleared.
                                                double M_PERC = MC_Convert.TryParseDistanceUS(strText, type, ref fnd);
                                                if (fnd)
                                                {
                                                    obj2 = new DrawImage(dac, M_EAST, M_X6, M_PERC, M_X3, M_ANG);
                                                    obj2.TheText = textBuilder.ToString();
                                                    DrawEntities.Add(obj2);
                                                    string fName = MCDtools.GetImageFileName(obj2.TheText);
                                                    obj2.SetPrimaryImage(appin.Images.Items(), fName, fName);
                                                }
                                            }
                                            else
                                            {
                                                obj1.Justify = strText;
                                                obj1.SetFont(dac.DcmMng);
                                                obj1.Invalidate(dac);
                                            }
                                            // Clears the accumulated text so the next entry starts
                                            // empty.
                                            textBuilder.Length = 0;
                                            continue;
                                    }
                                }
                                else if (strType == "arcs")
                                {
                                    // An arc line holds six distances, and they are passed to
                                    // Draw2PointArc in the order they are read. The arc is added
                                    // only when the sixth value is reached.
                                    switch (ixfield++)
                                    {
                                        case 0:
                                            M_EAST = MC_Convert.ParseDistanceUSToFloat(item, type);
                                            continue;
                                        case 1:
                                            M_X6 = MC_Convert.ParseDistanceUSToFloat(item, type);
                                            continue;
                                        case 2:
                                            M_X1 = MC_Convert.ParseDistanceUSToFloat(item, type);
                                            continue;
                                        case 3:
                                            M_X4 = MC_Convert.ParseDistanceUSToFloat(item, type);
                                            continue;
                                        case 4:
                                            M_X2 = MC_Convert.ParseDistanceUSToFloat(item, type);
                                            continue;
                                        case 5:
                                            M_X5 = MC_Convert.ParseDistanceUSToFloat(item, type);
                                            obj3 = new Draw2PointArc(dac, (double)M_EAST,
                                                                                (double)M_X6,
                                                                                (double)M_X1,
                                                                                (double)M_X4,
                                                                                (double)M_X2,
                                                                                (double)M_X5);
                                            DrawEntities.Add(obj3);
                                            continue;
                                    }
                                }
                                else if (strType == "north")
                                {
                                    // North fields: the symbol name (stored in upper case), east
                                    // and north position, and a true/false flag for adding the
                                    // symbol to the job.
                                    switch (ixfield++)
                                    {
                                        case 0:
                                            strText = item.Trim(new char[] { '\"' });
                                            if (string.IsNullOrEmpty(strText)) continue;
                                            NorthPoint = (strText).ToUpper();
                                            continue;
                                        case 1:
                                            NorthPointLocation.X = MC_Convert.ParseDistanceUSToFloat(item, type);
                                            continue;
                                        case 2:
                                            NorthPointLocation.Y = MC_Convert.ParseDistanceUSToFloat(item, type);
                                            continue;
                                        case 3:
                                            strText = item.Trim(new char[] { '\"', ' ' });
                                            NorthPointAddToJob = (MC_Convert.ParseTrueFalse(strText));
                                            continue;
                                    }
                                }
                            }
                        }
                    }
                }
                catch
                {
                    ShortName += string.Format(" ERROR Line: {0}", lineno);
                }
            }

            // The symbol is looked up only after the whole file is read, so the last north line in
            // the file decides which symbol is used.
            if (!string.IsNullOrEmpty(NorthPoint))
            {
                NorthPointSymbol = dac.SymMng.GetSymbol(MC_Constants.SymbolType.POINT_OBJECTS_SYMBOL, NorthPoint);
            }
        }

        /// <summary>
        /// Paper type and orientation here are worked out from ShortName alone, not from the loaded
        /// outline.
        /// </summary>
        public string GetPaperType()
        {
            return CStools.GetPaperType(ShortName);
        }

        public bool GetPaperOrientation()
        {
            return Utility.IsTrue(CStools.GetPaperOrientation(ShortName));
        }

        /// <summary>
        /// Moves the window so that one chosen vertex lands on 0,0. A vertex replaces the current
        /// pick only when it is no further north and either at the same east or further west. So
        /// for (0,5) followed by (2,1), the pick stays (0,5), because (2,1) lies further east.
        /// </summary>
        public void ShiftToZeroOrigin()
        {
            double dnewEast = 99999999;
            double dnewNorth = 99999999;
            for (int i = 1; i < WindowPoints.Count; i += 2)
            {
                double xVal = (double)WindowPoints[i - 1];
                double yVal = (double)WindowPoints[i];
                // The first vertex is always taken, because the pick starts at very large values.
                if ((yVal < dnewNorth) || SurveyMaths.isequal(yVal, dnewNorth))
                {
                    if (SurveyMaths.isequal(xVal, dnewEast))
                    {
                        dnewEast = xVal;
                        dnewNorth = yVal;
                    }
                    else if (xVal < dnewEast)
                    {
                        dnewEast = xVal;
                        dnewNorth = yVal;
                    }
                }
            }

            // Nothing moves when there are no vertices or when the pick's east plus north is zero.
            // Otherwise, with a pick of (10,20), the vertex (15,25) becomes (5,5). Border points
            // and the origin are left as they are.
            if (dnewEast < 9999999 && dnewNorth < 9999999 && !SurveyMaths.iszero(dnewEast + dnewNorth))
            {
                for (int i = 1; i < WindowPoints.Count; i += 2)
                {
                    double xVal = (double)WindowPoints[i - 1];
                    double yVal = (double)WindowPoints[i];
                    WindowPoints[i - 1] = xVal - dnewEast;
                    WindowPoints[i] = yVal - dnewNorth;
                }
            }
        }

        /// <summary>
        /// Returns the name of the member to display for this entry.
        /// </summary>
        public override string DisplayMember()
        {
            return "ShortName";
        }
    }

    /// <summary>
    /// A named set of layers and point numbers built from a layer, a special key or a name, with a
    /// flag for AND or OR combination.
    /// </summary>
    public class ListPointSelection : ListEntityBase
    {
        private long _LayerID = -1;
        /// <summary>
        /// Layer ids are used as keys, so duplicates are ignored and the ids come back in ascending
        /// order.
        /// </summary>
        private SortedList _layers = new SortedList();
        /// <summary>
        /// Holds uint point numbers. In unique mode it is a sorted list of distinct numbers;
        /// otherwise it is read as start/end range pairs.
        /// </summary>
        private ArrayList _points = new ArrayList();
        /// <summary>
        /// True means AND; the special visible, all and current-selection keys switch it to OR.
        /// </summary>
        private bool _PointsAnd = true;
        private bool _LayerInternal = false;
        /// <summary>
        /// Set only for internal layers; it decides how AddPoint and ContainsPoint treat the point
        /// list.
        /// </summary>
        private bool _uniquePoints = false;
        private string _PointsText = "";
        private DrawAreaControl dac;
        public string OldEntityName = "";
        public bool IsNew = false;

        /// <summary>
        /// An internal layer gives a unique, sorted, AND selection that holds its own layer and is
        /// named after the layer. Any other layer gets a range name, made distinct by count when
        /// count is above 1, and its AND flag comes from the layer colour for system layers.
        /// </summary>
        public ListPointSelection(Layer lay, DrawAreaControl da, int count, bool loadRelatedLayers, bool unique)
        {
            dac = da;
            if (lay != null)
            {
                _LayerID = Key = lay.ID;
                if (lay.LayerInternal)
                {
                    _LayerInternal = true;
                    _PointsAnd = true;
                    _uniquePoints = true;
                    AddLayer(lay.ID);
                    if (unique)
                    {
                        ShortName = lay.GetUniqueFullStringName();
                    }
                    else
                    {
                        ShortName = lay.GetFullStringName();
                    }
                }
                else
                {
                    ShortName = MC_Convert.ShortLayerRangeName(lay.LayerName);
                    if (count > 1)
                    {
                        do
                        {
                            // The name helper is retried with a higher count while it returns the
                            // unchanged name; the loop stops at the first different name or once
                            // count passes 100.
                            string val = Utility.GetPointSelectionName(ShortName, count);
                            if (val == ShortName)
                            {
                                count++;
                                continue;
                            }
                            ShortName = val;
                            break;
                        } while (count <= 100);
                    }

                    if (lay.IsSystemLayer)
                    {
                        _PointsAnd = ((LayerTypeSystem)lay).GetPointsAndFromColour();
                    }
                }
                OldEntityName = ShortName;
                // Deleted entities are skipped; each line adds two point numbers and each arc adds
                // three.
                foreach (Entity obj in lay.Items)
                {
                    if (obj.Deleted == true) continue;
                    AddEntities(obj);
                }

                // When related layers are loaded, the point text is not built here, so
                // GetPointsText stays empty until SetPointsText is called.
                if (lay.LayerInternal && loadRelatedLayers)
                {
                    LoadRelatedLayers();
                }
                else
                {
                    _PointsText = PointStringCreate(_points);
                }
            }

            Initial();
        }

        /// <summary>
        /// Any key other than the three special ones keeps AND and an empty name, so Initial
        /// assigns the default new-entry name.
        /// </summary>
        public ListPointSelection(long key, DrawAreaControl da)
        {
            dac = da;
            _LayerID = Key = key;
            if (key == MC_Constants.LayerVisibleKey)
            {
                ShortName = PDN_Resources.GetString("Combo.Selection.Visible.Text");
                _PointsAnd = false;// use or for visible layers
            }
            else if (key == MC_Constants.LayerAllKey)
            {
                ShortName = PDN_Resources.GetString("Combo.Selection.All.Text");
                _PointsAnd = false;
            }
            else if (key == MC_Constants.LayerCurrentSelectionKey)
            {
                ShortName = PDN_Resources.GetString("Combo.Selection.Current.Text");
                _PointsAnd = false;
            }

            Initial();
        }
        /// <summary>
        /// A named selection with no layers or points yet and the AND default.
        /// </summary>
        public ListPointSelection(long key, string name, DrawAreaControl da)
        {
            dac = da;
            _LayerID = Key = key;
            ShortName = name;

            Initial();
        }

        /// <summary>
        /// An empty name is replaced by the upper-cased default resource name, and LongName then
        /// copies ShortName.
        /// </summary>
        private void Initial()
        {
            if (string.IsNullOrEmpty(ShortName))
            {
                ShortName = PDN_Resources.GetString("Names.New.Text").ToUpper();
            }
            LongName = string.Format("{0}", ShortName);
        }
        public long ID
        {
            get { return _LayerID; }
        }
        public string GetPointsText()
        {
            return _PointsText;
        }

        /// <summary>
        /// Replaces the point list by parsing data. If parsing throws, the text becomes "ERROR" and
        /// the list is emptied.
        /// </summary>
        public void SetPointsText(string data)
        {
            _PointsText = data;

            try
            {
                PointStringStore(_PointsText);
            }
            catch
            {
                _PointsText = "ERROR";
                _points.Clear();
            }
        }

        public bool GetPointsAnd()
        {
            return _PointsAnd;
        }

        /// <summary>
        /// Index 0 selects AND; any other index selects OR.
        /// </summary>
        public void SetPointsAnd(int ix)
        {
            _PointsAnd = (ix == 0 ? true : false);
        }

        /// <summary>
        /// Returns a new list of the layer ids, so changes to it do not affect this selection.
        /// </summary>
        public ArrayList GetLayers()
        {
            return new ArrayList((ICollection)_layers.Keys);
        }

        public void ClearLayers()
        {
            _layers.Clear();
        }

        public void AddLayer(long ix)
        {
            if (_layers.ContainsKey(ix) == (bool)false)
                _layers.Add(ix, true);
        }

        /// <summary>
        /// Exact type checks are used, so subclasses of DrawText, DrawLine or Draw2PointArc are not
        /// counted.
        /// </summary>
        private void AddEntities(Entity obj)
        {
            // On a non-internal layer, a text's InsertEast value is taken as a layer id and added
            // to the layer set.
            if ((_LayerInternal == false) && (obj.GetType() == typeof(DrawText)))
            {
                AddLayer((long)((DrawText)obj).InsertEast);
            }

            if ((obj.GetType() == typeof(DrawLine)))
            {
                AddPoint((uint)obj.GetPointNo(0));
                AddPoint((uint)obj.GetPointNo(1));
            }
            else if ((obj.GetType() == typeof(Draw2PointArc)))
            {
                AddPoint((uint)obj.GetPointNo(0));
                AddPoint((uint)obj.GetPointNo(1));
                AddPoint((uint)obj.GetPointNo(2));
            }
        }

        public ArrayList GetPoints()
        {
            return _points;
        }

        /// <summary>
        /// Adds every non-deleted internal layer whose __PN__ attribute matches this layer's,
        /// ignoring case, together with its entities' points. The own layer matches as well, so its
        /// points are offered again; in unique mode AddPoint drops the repeats.
        /// </summary>
        public void LoadRelatedLayers()
        {
            Layer lay = dac.LayerMng.GetLayerByID(_LayerID);
            if (lay == null) return;

            string text = lay.GetAttribute("__PN__");
            if (string.IsNullOrEmpty(text) == false)
            {
                for (Int32 i = 0; i < dac.TheLayers.Count; i++)
                {
                    Layer obj = dac.TheLayers[i];
                    if (obj.Deleted || (obj.LayerInternal == false)) continue;

                    string text2 = obj.GetAttribute("__PN__");
                    if (string.IsNullOrEmpty(text2) == false)
                    {
                        if (text.ToLower() == text2.ToLower())
                        {
                            AddLayer(obj.ID);
                            foreach (Entity drawEntity in obj.Items)
                            {
                                if (drawEntity.Deleted == true) continue;
                                AddEntities(drawEntity);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Clears the points and, when pdata is not empty, fills them through the utility parser;
        /// it returns true whenever it returns.
        /// </summary>
        public bool PointStringStore(string pdata)
        {
            bool retVal = true;
            _points.Clear();
            if (!string.IsNullOrEmpty(pdata))
            {
                Utility.UpdatePointSelectionPointsArray(dac.GetApp().PgmSet, pdata, _points);
            }
            return retVal;
        }

        /// <summary>
        /// Reads the list as start/end pairs and writes equal pairs as a single number. For
        /// example, [1,1,4,9] gives "1, 4-9"; a trailing unpaired value is left out.
        /// </summary>
        public string PointStringCreate(ArrayList pointlist)
        {
            System.Text.StringBuilder theString = new System.Text.StringBuilder();
            bool last = false;
            for (int i = 0; i < pointlist.Count - 1; i += 2)
            {
                if (last) theString.Append(", ");
                uint val1 = (uint)pointlist[i];
                uint val2 = (uint)pointlist[i + 1];
                if (val1 == val2)
                {
                    theString.Append(val1.ToString());
                }
                else
                {
                    theString.Append(val1.ToString());
                    theString.Append("-");
                    theString.Append(val2.ToString());
                }
                last = true;
            }
            return theString.ToString();
        }
        public bool ContainsLayer(long id)
        {
            return _layers.ContainsKey(id);
        }
        /// <summary>
        /// In unique mode a number is added only when it is absent, and the list is sorted again so
        /// that BinarySearch stays valid. Otherwise values are appended in call order, so callers
        /// must add start and end values in pairs.
        /// </summary>
        public void AddPoint(uint data)
        {
            if (_uniquePoints)
            {
                if (_points.BinarySearch(data) < 0)
                {
                    _points.Add(data);
                    _points.Sort();
                }
            }
            else
            {
                _points.Add(data);
            }
        }
        /// <summary>
        /// Unique mode uses a binary search on the sorted list; otherwise each pair is an inclusive
        /// range.
        /// </summary>
        public bool ContainsPoint(uint pnt)
        {
            bool retVal = false;
            if (_uniquePoints)
            {
                if (_points.BinarySearch(pnt) > -1)
                {
                    retVal = true;
                }
            }
            else
            {
                // With pairs [10,20,30,30], 15 and 30 are found, but 25 is not.
                for (int i = 0; i < _points.Count - 1; i += 2)
                {
                    uint val1 = (uint)_points[i];
                    uint val2 = (uint)_points[i + 1];
                    if (val1 == val2)
                    {
                        if (val1 == pnt)
                        {
                            retVal = true;
                            break;
                        }
                    }
                    else if (val1 <= pnt && val2 >= pnt)
                    {
                        retVal = true;
                        break;
                    }
                }
            }
            return retVal;
        }
    }


    /// <summary>
    /// Font list entry keyed by number.
    /// </summary>
    public class ListFont : ListEntityBase
    {
        public ListFont(Int64 key, string strShortName)
        {
            Key = key;
            // Initial runs before strShortName is assigned, so LongName is copied from ShortName
            // as it stood before this constructor set it.
            Initial();
            ShortName = strShortName;
        }
        public ListFont(Int64 key)
        {
            Key = key;
            Initial();
        }

        private void Initial()
        {
            LongName = ShortName;
        }
    }

    /// <summary>
    /// Code entry holding colour, line style and contour/breakline flags, written out as text lines
    /// by GetLayerLine and GetCodeLine.
    /// </summary>
    public class ListCodeEntity : ListEntityBase
    {
        public int colourKey;
        public bool contour = false;
        public bool breakline = false;
        public string LinestyleName = "";
        public bool DefaultEntry = false;
        public bool ValidLinestyleName = true;
        public string layername = "";
        public ListCodeEntity(long key, string strShortName)
        {
            Key = key;
            Initial();
            ShortName = strShortName;
        }
        /// <summary>
        /// This constructor sets LongName from detail and does not call Initial.
        /// </summary>
        public ListCodeEntity(int key, string strShortName, string detail, int colkey, string linestyle, bool con, bool brk)
        {
            Key = key;
            ShortName = strShortName;
            LongName = detail;

            colourKey = colkey;
            LinestyleName = linestyle;
            contour = con;
            breakline = brk;
        }

        public ListCodeEntity(long key)
        {
            Key = key;
            Initial();
        }

        private void Initial()
        {
            LongName = ShortName;
        }

        /// <summary>
        /// Builds a space-separated line: the code in upper case, the colour key, the quoted
        /// upper-case line style (or 0 when it is empty or marked invalid), and Y/N for breakline.
        /// For example, "fence" with colour 3 and style "dash" gives FENCE 3 "DASH" N.
        /// </summary>
        public string GetLayerLine()
        {
            string strTempCode = ShortName;
            if (!string.IsNullOrEmpty(strTempCode))
            {
                strTempCode = ShortName.ToUpper();
            }
            string tab = " ";
            return strTempCode + tab
                + colourKey.ToString() + tab
                + (string.IsNullOrEmpty(LinestyleName) || !ValidLinestyleName ? "0" : "\"" + LinestyleName.ToUpper() + "\"") + tab
                + (breakline ? "Y" : "N");
        }

        /// <summary>
        /// Builds a line with a leading space: the upper-case code, Y/N for contour, and a fixed 1,
        /// e.g. " FENCE Y 1".
        /// </summary>
        public string GetCodeLine()
        {
            string strTempCode = ShortName;
            if (!string.IsNullOrEmpty(strTempCode))
            {
                strTempCode = ShortName.ToUpper();
            }
            return " " + strTempCode + " "
               + (contour ? "Y" : "N") + " 1";
        }
    }
    /// <summary>
    /// Orders items by their ToString text through the shared string comparison.
    /// </summary>
    public class duplicateCompare : IComparer
    {
        int IComparer.Compare(Object x, Object y)
        {
            return Utility.StringCompare(x.ToString(), y.ToString());
        }
    }

    /// <summary>
    /// Orders PointListValue items by val, smallest first.
    /// </summary>
    public class CompareArc : IComparer
    {
        int IComparer.Compare(Object a, Object b)
        {
            if (((PointListValue)a).val < ((PointListValue)b).val) return -1;
            if (((PointListValue)a).val > ((PointListValue)b).val) return 1;
            return 0;
        }
    }

    public class SortCompare : IComparer
    {
        int IComparer.Compare(Object x, Object y)
        {
            // Groups are ordered by distance, smallest first.
            return ((LineGroup)x).distance.CompareTo(((LineGroup)y).distance);
        }
    }

    /// <summary>
    /// Orders DrawText and DrawImage entities by chain number, puts the parent first within a
    /// chain, and then sorts by rotation. Any pair where either item is another type compares as
    /// equal.
    /// </summary>
    public class ChainedEntitiesSort : IComparer
    {
        int IComparer.Compare(Object x, Object y)
        {
            if (x.GetType() == typeof(DrawText) || x.GetType() == typeof(DrawImage))
            {
                if (y.GetType() == typeof(DrawText) || y.GetType() == typeof(DrawImage))
                {
                    DrawTextBase first = (DrawTextBase)x;
                    DrawTextBase second = (DrawTextBase)y;
                    if (first != null && second != null)
                    {
                        if (first.Chain == second.Chain)
                        {
                            // Two parents in the same chain compare equal, so their order is left
                            // to the sort.
                            if (first.IsParent && second.IsParent) return 0;
                            if (first.IsParent) return -1;
                            if (second.IsParent) return 1;
                            return first.Rotation.CompareTo(second.Rotation);
                        }
                        return first.Chain.CompareTo(second.Chain);
                    }
                }
            }
            return 0;
        }
    }

    /// <summary>
    /// A point number with its east and north coordinates.
    /// </summary>
    public class MCpathEntityPoint
    {
        public uint ptno;
        public double east;
        public double north;

        /// <summary>
        /// Each access builds a new point from east and north, so changing the result does not
        /// change this object.
        /// </summary>
        public JaltaRa.PointW PointW
        {
            get { return new JaltaRa.PointW(east, north); }
        }

        public JaltaRa.PointD ToPointD()
        {
            return new JaltaRa.PointD(east, north);
        }

        public JaltaRa.PointD PointD
        {
            get { return new JaltaRa.PointD(east, north); }
        }
    }

    /// <summary>
    /// One segment of a path, defined by three point numbers and a type character from Tool.
    /// </summary>
    public class MCpathEntity
    {
        public bool IsLine
        {
            get { return entityType == Tool.LINE; }
        }

        public bool IsCCW
        {
            get { return entityType == Tool.CCW; }
        }

        public MCpathEntityPoint apt = new MCpathEntityPoint();
        public MCpathEntityPoint bpt = new MCpathEntityPoint();
        public MCpathEntityPoint cpt = new MCpathEntityPoint();
        /// <summary>
        /// Starts as a line; IsLine and IsCCW compare against this value.
        /// </summary>
        private char entityType = Tool.LINE;

        /// <summary>
        /// The point numbers must be set before the coordinates are looked up, because
        /// GetPointCoords is given each point holder with its ptno already filled in.
        /// </summary>
        public MCpathEntity(MCDManager mcdMng, uint[] pointNos, char enType)
        {
            Clear();
            entityType = enType;
            SetPointNos(pointNos);
            mcdMng.GetPointCoords(apt);
            mcdMng.GetPointCoords(bpt);
            mcdMng.GetPointCoords(cpt);
        }

        private void Clear()
        {
        }

        /// <summary>
        /// Fewer than three numbers, or null, leaves all three point numbers at 0.
        /// </summary>
        private void SetPointNos(uint[] pointNos)
        {
            if (pointNos != null && pointNos.Length > 2)
            {
                apt.ptno = pointNos[0];
                bpt.ptno = pointNos[1];
                cpt.ptno = pointNos[2];
            }
        }
    }
}
