/*
 * Reads a plain-text symbol definition into lists of line segments and arcs, a break radius, a
 * scale flag and optional control data. The constructors and UpdateFromFile pass the text to
 * Update, which calls Reset first. Update then walks the text line by line, and keyword lines
 * choose the group that the comma-separated data lines after them belong to. Copy fills the same
 * state from an MCsymbol instead, and IsValid and GetDisplayScale read the lists afterwards.
 * Deleted records the outcome: Reset sets it, a complete parse clears it and an exception sets it
 * again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace File_MCD
{
    public class MCsymbolfile
    {
        /// <summary>
        /// Set to -1 by Reset; neither Update nor UpdateFromFile assigns it.
        /// </summary>
        private long _ID;
        public bool Deleted;
        private bool _scale;
        private float _breakradius;
        /// <summary>
        /// _nlins and _narcs are kept equal to lines.Count and arcs.Count by Update and Copy.
        /// </summary>
        private uint _nlins;//Number of lines
        private uint _narcs;//Number of arcs
        private string _name = "";

        public MCsymbolfile()
        {
            
        }

        /// <summary>
        /// A null, empty or missing path leaves the instance at its field initialisers, with
        /// Deleted false, because Reset is only reached through Update.
        /// </summary>
        public MCsymbolfile(string FilePath)
        {
            UpdateFromFile(FilePath, null);
        }

        /// <summary>
        /// When geometry is not null, it receives every non-empty raw line up to and including the
        /// end keyword line.
        /// </summary>
        public MCsymbolfile(string FilePath, ArrayList geometry)
        {
            UpdateFromFile(FilePath, geometry);
        }

        /// <summary>
        /// A symbol needs at least one line or arc, must not be Deleted and must have a name.
        /// Update never sets the name, so a symbol loaded from text stays invalid until a caller
        /// assigns one.
        /// </summary>
        public bool IsValid()
        {
            if (lines.Count == 0 && arcs.Count == 0) { return false; }
            if (Deleted || string.IsNullOrEmpty(name)) { return false; }
            return true;
        }

        public bool HasControlData()
        {
            if (_ControlData == null) { return false; }
            return true;
        }

        /// <summary>
        /// Replaces all state from an MCsymbol. The line and arc coordinates are copied into new
        /// file objects, and the counts are recomputed from the lists rather than taken from the
        /// source.
        /// </summary>
        public void Copy(MCsymbol data)
        {
            Reset();
            foreach (MClinesym sourceLine in data.lines)
            {
                lines.Add(new MClinesymfile(sourceLine.ef, sourceLine.nf, sourceLine.et, sourceLine.nt));
            }
            foreach (MCarcsym sourceArc in data.arcs)
            {
                arcs.Add(new MCarcsymfile(sourceArc.ef, sourceArc.nf, sourceArc.et, sourceArc.nt, sourceArc.ec, sourceArc.nc));
            }
            nlins = (uint)lines.Count;
            narcs = (uint)arcs.Count;
            break_rad = data.break_rad;
            ID = data.ID;
            name = data.name;
            Deleted = data.Deleted;
            ControlData = data.ControlData;
        }

        /// <summary>
        /// Scales the symbol to fit the smaller of the two bounds. DimMax is the largest absolute
        /// end coordinate over all lines and arcs, and the factor puts that extent at 80% of half
        /// the smaller bound, or 150% for a line style. For width 200, height 100 and DimMax 5: 0.8
        /// / (5 / 50) = 8, so the extent draws at 40. Equal bounds use the width.
        /// </summary>
        public float GetDisplayScale(float boundsWidth, float boundsHeight, bool linestyle)
        {
            // With no lines or arcs, DimMax keeps this start value and the result is a tiny
            // negative scale; a DimMax of 0 gives an infinite scale.
            double DimMax = -999999.99; float Scale;
            float tempScale;
            foreach (MClinesymfile line in lines)
            {
                if (Math.Abs(line.ef) > DimMax) { DimMax = Math.Abs(line.ef); }
                if (Math.Abs(line.et) > DimMax) { DimMax = Math.Abs(line.et); }
                if (Math.Abs(line.nf) > DimMax) { DimMax = Math.Abs(line.nf); }
                if (Math.Abs(line.nt) > DimMax) { DimMax = Math.Abs(line.nt); }
            }
            foreach (MCarcsymfile arc in arcs)
            {
                if (Math.Abs(arc.ef) > DimMax) { DimMax = Math.Abs(arc.ef); }
                if (Math.Abs(arc.et) > DimMax) { DimMax = Math.Abs(arc.et); }
                if (Math.Abs(arc.nf) > DimMax) { DimMax = Math.Abs(arc.nf); }
                if (Math.Abs(arc.nt) > DimMax) { DimMax = Math.Abs(arc.nt); }
            }
            tempScale = linestyle ? 1.50f : 0.80f;

            if (boundsWidth > boundsHeight)
            {
                Scale = (tempScale) / ((float)DimMax / (boundsHeight / 2));
            }
            else
            {
                Scale = (tempScale) / ((float)DimMax / (boundsWidth / 2));
            }
            return Scale;

        }

        public float drawing_break_rad()
        {
            return (break_rad);
        }


        /// <summary>
        /// Does nothing, not even Reset, when the path is null, empty or not an existing file, so
        /// the earlier state is kept.
        /// </summary>
        public void UpdateFromFile(string symbolFilePath, ArrayList geometry)
        {
            if ((!string.IsNullOrEmpty(symbolFilePath)) && (File.Exists(symbolFilePath)))
            {
                using (StreamReader sr = new StreamReader(symbolFilePath))
                {
                    Update(sr.ReadToEnd(), geometry);
                }
            }
        }

        public void Update(string symbolFileTextData)
        {
            Update(symbolFileTextData, null);
        }

        public void Update(string symbolFileTextData, ArrayList geometry)
        {
            // Reset runs first, so every parse starts with empty lists, null ControlData and
            // Deleted true; empty text returns with Deleted still true.
            Reset();

            if (string.IsNullOrEmpty(symbolFileTextData))
            {
                return;
            }

            string CD = "";

            try
            {
                using (TextReader r = new StringReader(symbolFileTextData))
                {
                    int linecount = 0;
                    string line = "";
                    string currentGroup = "";
                    int booleanCount = 0;
                    int check = 0;
                    // Unit of the current values, passed to MC_Convert.ParseDistanceUS. Only lines
                    // that contain radius or length set it, and it applies to every later data
                    // line until the next such line.
                    int metre = 0;// 0 = default, 1 = metre, 2 = mm, 3 = inch, 4 = foot
                    while ((line = r.ReadLine()) != null)
                    {
                        linecount++;

                        if (!string.IsNullOrEmpty(line))
                        {
                            string value = line.Trim().ToLower();

                            // After the end keyword has been read, later lines skip unit detection
                            // and geometry capture and go to the control data branch below.
                            if (currentGroup != "end")
                            {
                                if (geometry != null)
                                {
                                    geometry.Add(line);
                                }
                                // A line that contains radius or length also names the unit. The
                                // words are tested in the order inch, feet, millimetre, metre, and
                                // the first match wins; with no match the previous unit is kept.
                                // The line is then reduced to its keyword so that the switch
                                // treats it as a group heading.
                                if ((value.Contains("radius")) || (value.Contains("length")))
                                {
                                    if (value.Contains(" inch") || value.Contains(" in") || (value.Contains(" inches")))
                                    {
                                        metre = 3;
                                    }
                                    else if (value.Contains(" feet") || value.Contains(" foot"))
                                    {
                                        metre = 4;
                                    }
                                    else if (value.Contains(" mm") || value.Contains(" millimetre") || value.Contains(" millimeter"))
                                    {
                                        metre = 2;
                                    }
                                    else if (value.Contains(" metre") || value.Contains("meter"))
                                    {
                                        metre = 1;
                                    }
                                    if (value.Contains("radius")) { value = "radius"; }
                                    else if (value.Contains("length")) { value = "length"; }
                                }
                            }
                            switch (value)
                            {
                                case "scale":
                                case "radius":
                                case "length":
                                case "lines":
                                case "arcs":
                                case "text":
                                case "end":
                                case "true":
                                case "false":
                                    // A keyword line switches the group for the data lines after
                                    // it. booleanCount counts keyword lines since the last data
                                    // line, so true or false sets scale only when it is the first
                                    // keyword at the start or after a data line. A scale line
                                    // followed by true reaches true with booleanCount 2 and leaves
                                    // scale unchanged. Data lines under the true or false groups
                                    // match no branch below and are ignored.
                                    currentGroup = value;
                                    booleanCount++;
                                    if ((booleanCount < 2) && (currentGroup == "true")) { scale = true; }
                                    else if ((booleanCount < 2) && (currentGroup == "false")) { scale = false; }

                                    break;
                                default:
                                    if (currentGroup == "end")
                                    {
                                        // Collecting starts at the first line after end that
                                        // contains an angle bracket and then takes every later
                                        // line, joined with no line breaks.
                                        if ((line.Contains("<")) || (line.Contains(">")) || (CD.Length > 0))
                                        {
                                            CD += line;
                                        }
                                    }
                                    else
                                    {
                                        string[] Value = line.Split(',');
                                        // check and the six coordinates restart on each data line,
                                        // so each line holds one segment and any fields past the
                                        // needed count are ignored; a line with too few fields
                                        // adds nothing.
                                        check = 0; booleanCount = 0;
                                        float ef = 0; float nf = 0; float ec = 0; float nc = 0;
                                        float et = 0; float nt = 0;
                                        foreach (string valueStr in Value)
                                        {
                                            string field = valueStr;
                                            if (!string.IsNullOrEmpty(field))
                                            {
                                                field = field.Trim();
                                                if (!string.IsNullOrEmpty(field))
                                                {
                                                    if ((currentGroup == "length") || (currentGroup == "radius"))
                                                    {
                                                        // Every field overwrites break_rad, so the last
                                                        // value on the last radius or length line wins.
                                                        break_rad = MC_Convert.ParseDistanceUSToFloat(field, metre);
                                                        // Call MC_Constants.MCD_MILLIMETRE_CONVERT C.
                                                        // ParseDistanceUS already divides mm, inch and foot
                                                        // values by C, and this line divides once more for
                                                        // any unit other than 0. With unit 1 a value v
                                                        // becomes v / C, with unit 2 it becomes v / C / C,
                                                        // and with unit 0 it stays v. Line and arc
                                                        // coordinates follow the same rule.
                                                        if (metre != 0) { break_rad = break_rad / (float)MC_Constants.MCD_MILLIMETRE_CONVERT; }
                                                    }
                                                    else if (currentGroup == "text")
                                                    {
                                                        // Do not import Text
                                                    }
                                                    else if (currentGroup == "lines")
                                                    {
                                                        switch (check++)
                                                        {
                                                            case 0:
                                                                // Line fields are read in the order ef, nf, et, nt;
                                                                // the segment is built only when the fourth field
                                                                // arrives.
                                                                ef = MC_Convert.ParseDistanceUSToFloat(field, metre);
                                                                break;
                                                            case 1:
                                                                nf = MC_Convert.ParseDistanceUSToFloat(field, metre);
                                                                break;
                                                            case 2:
                                                                et = MC_Convert.ParseDistanceUSToFloat(field, metre);
                                                                break;
                                                            case 3:
                                                                nt = MC_Convert.ParseDistanceUSToFloat(field, metre);
                                                                if (metre != 0) 
                                                                { ef = ef / (float)MC_Constants.MCD_MILLIMETRE_CONVERT; nf = nf / (float)MC_Constants.MCD_MILLIMETRE_CONVERT; et = et / (float)MC_Constants.MCD_MILLIMETRE_CONVERT; nt = nt / (float)MC_Constants.MCD_MILLIMETRE_CONVERT; }
                                                                MClinesymfile MCList = new MClinesymfile(ef, nf, et, nt);
                                                                lines.Add(MCList);
                                                                nlins++;
                                                                break;
                                                            default:
                                                                break;
                                                        }
                                                    }
                                                    else if (currentGroup == "arcs")
                                                    {
                                                        switch (check++)
                                                        {
                                                            case 0:
                                                                ef = MC_Convert.ParseDistanceUSToFloat(field, metre);
                                                                break;
                                                            case 1:
                                                                nf = MC_Convert.ParseDistanceUSToFloat(field, metre);
                                                                break;
                                                            case 2:
                                                                et = MC_Convert.ParseDistanceUSToFloat(field, metre);
                                                                break;
                                                            case 3:
                                                                nt = MC_Convert.ParseDistanceUSToFloat(field, metre);
                                                                break;
                                                            case 4:
                                                                // Arc fields run ef, nf, et, nt, then nc before ec;
                                                                // the arc is built on the sixth field, with nc and
                                                                // ec passed in that order.
                                                                nc = MC_Convert.ParseDistanceUSToFloat(field, metre);
                                                                break;
                                                            case 5:
                                                                ec = MC_Convert.ParseDistanceUSToFloat(field, metre);
                                                                if (metre != 0)
                                                                { ef = ef / (float)MC_Constants.MCD_MILLIMETRE_CONVERT; nf = nf / (float)MC_Constants.MCD_MILLIMETRE_CONVERT; et = et / (float)MC_Constants.MCD_MILLIMETRE_CONVERT; nt = nt / (float)MC_Constants.MCD_MILLIMETRE_CONVERT; nc = nc / (float)MC_Constants.MCD_MILLIMETRE_CONVERT; ec = ec / (float)MC_Constants.MCD_MILLIMETRE_CONVERT; }
                                                                MCarcsymfile MCArcList = new MCarcsymfile(ef, nf, et, nt, nc, ec);
                                                                arcs.Add(MCArcList);
                                                                narcs++;
                                                                break;
                                                            default:
                                                                break;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    break;
                            }
                        }
                    }
                }
                // Reached only when the whole text parses. A malformed number makes Double.Parse
                // inside ParseDistanceUS throw, and the catch marks the symbol Deleted but keeps
                // the lines and arcs already added.
                Deleted = false;
            }
            catch
            {
                Deleted = true;
            }

            // Control data is still read after a failed parse. The collected text goes to
            // SymbolLathe when it contains a SymbolLathe tag, which is checked first, and
            // otherwise to SymbolInsert for a SymbolInsert tag; with neither, ControlData stays
            // null from Reset.
            if (CD.Length > 0)
            {
                if (CD.Contains("<SymbolLathe"))
                {
                    ControlData = CommonSettings.SymbolLathe.GetSymbol(CD);
                }
                else if (CD.Contains("<SymbolInsert"))
                {
                    ControlData = CommonSettings.SymbolInsert.GetSymbol(CD);
                }
            }
        }

        /// <summary>
        /// Deleted true and ID -1 mark an empty symbol until Update or Copy fills it.
        /// </summary>
        public void Reset()
        {
            break_rad = 0f;
			lines.Clear(); arcs.Clear();
            ID = -1L;
            name = "";
            nlins = 0;
            narcs = 0;
            Deleted = true;
            ControlData = null;
        }

        public long ID { get { return _ID; } set { _ID = value; } }
        public string name { get { return _name; } set { _name = value; } }
        public bool scale { get { return _scale; } set { _scale = value; } }
        public float break_rad { get { return _breakradius; } set { _breakradius = value; } }
        public uint nlins { get { return _nlins; } set { _nlins = value; } }
        public uint narcs { get { return _narcs; } set { _narcs = value; } }

        private CommonSettings.SymbolBase _ControlData;
        public CommonSettings.SymbolBase ControlData
        {
            get { return _ControlData; }
            set { _ControlData = value; }
        }
        public List<MClinesymfile> lines = new List<MClinesymfile>();
        public List<MCarcsymfile> arcs = new List<MCarcsymfile>();

        public Int32 CurrentIndex = -1;
        public Int32 PreviousIndex = -1;
    }
}
