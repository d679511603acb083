/*
 * Reads a text drawing file laid out in bracketed sections into layers and shapes. ReadFromFile
 * loops over GetLineCouple, which skips blank lines and section headers and returns the current
 * section name in line1 and the next data line in line2. The section then picks the parser: LAYERS
 * lines go to GetHeaderSection, which builds a TableLayer, and other sections go to
 * GetEntitiesSection, which builds a point, line, arc or text. Records are comma-separated
 * KEY=VALUE pairs that GetLineCoupleDetail splits into the shared lineKeys/lineData arrays, which
 * every parser reads straight afterwards. The current section carries between calls through
 * previousLine1. Once the stream ends, layers without a colour take one from their entities.
 */
using CommonSettings;
using System;
using System.Linq;
using System.Collections.Generic;
using JaltaRa;
using System.IO;

namespace File_MCD
{
    public class AS5Reader : DxfReader
    {
        /// <summary>
        /// Contour and ReverseArc have the same values as the 0x10 and 0x40 masks that
        /// GetEntitiesSection applies to a record's Flags, so changing one side alone changes how
        /// points and arcs are read.
        /// </summary>
        [Flags]
        public enum flagtype
        {
            None = 0x0,
            Contour = 0x10,
            ReverseArc = 0x40
        }

        /// <summary>
        /// Declared with new, this array hides the base one, so MatchSection recognises only these
        /// seven names as headers here.
        /// </summary>
        private new string[] sections = new string[] { "VERSION", "LAYERS", "POINTS", "LINES", "ARCS", "TEXT", "SPIRALS" };

        /// <summary>
        /// Caps how many KEY=VALUE pairs of one record are kept: GetLineCoupleDetail stops filling
        /// at this count and every parser loop walks at most this many slots. It must not exceed
        /// the array sizes below or indexing throws.
        /// </summary>
        private int limit = 16;
        /// <summary>
        /// Parallel arrays: slot i holds the key and value of the i-th non-empty pair of the latest
        /// record, with "" in unused slots. Each GetLineCoupleDetail call overwrites them, so read
        /// them before the next call.
        /// </summary>
        private string[] lineKeys = new string[16];
        private string[] lineData = new string[16];

        public AS5Reader(CurrentSettings ps)
            : base(ps, false, true)
        {
            // Marks the drawing read by this reader as metric on the base reader.
            this.Metric = true;
        }

        /// <summary>
        /// Opens the file itself only when no reader is passed, and closes the reader it used at
        /// the end, including one supplied by the caller.
        /// </summary>
        public override void ReadFromFile(string textFile, BinaryReader reader)
        {
            // Starting with line1 set to VERSION makes the first pass fall through both branches,
            // so nothing is parsed until GetLineCouple has read the first real data line.
            string line1 = sections[0];
            string line2 = "0";
            if (reader == null)
            {
                FileInfo fi = new FileInfo(textFile);
                reader = new BinaryReader(fi.OpenRead());
            }

            if (line1 != "EOF")
            {
                do
                {
                    // Each data line under a LAYERS header becomes one layer. VERSION lines are
                    // skipped, and any other section goes to GetEntitiesSection, which reads
                    // whatever extra lines its record needs.
                    if (line1.Contains("LAYERS"))
                    {
                        GetHeaderSection(reader, ref line1, ref line2);
                    }
                    else if (!line1.Contains("VERSION"))
                    {
                        //entities section
                        GetEntitiesSection(reader, ref line1, ref line2, MasterDrawingList);
                    }
                    // line1 keeps the section of the line just fetched, so consecutive records
                    // under one header all reach the same parser. The loop ends when GetLineCouple
                    // reports EOF in line2.
                    GetLineCouple(reader, out line1, out line2);

                } while (line2 != "EOF");
            }
            reader.Close();
            //dxf layer can have 0 colour which means get from its entities. This code gets the first entity colour irrespective of the type of entity and returns.
            for (int i = 0; i < LayerList.Count; i++)
            {
                // A layer whose colour is still empty takes the Colour of the first entity in
                // MasterDrawingList on that layer that has one. For example, layer ROAD with
                // entities coloured "" and then "3" gets "3". A layer with no coloured entity
                // stays empty.
                TableLayer tl = LayerList[i];
                if (string.IsNullOrEmpty(tl.colour))
                {
                    foreach (AnaliticalShape a in MasterDrawingList)
                    {
                        if (a.CommonData != null)
                        {
                            if (!string.IsNullOrEmpty(a.CommonData.Layer) && a.CommonData.Layer == tl.layer)
                            {
                                if (!string.IsNullOrEmpty(a.CommonData.Colour))
                                {
                                    tl.colour = a.CommonData.Colour;
                                    break;
                                }
                            }
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Builds one layer from the current data line. The colour starts as "" so ReadFromFile can
        /// later fill it from entities, and the layer is added only if LayerModuleAS5 gave it a
        /// name.
        /// </summary>
        protected override void GetHeaderSection(BinaryReader reader, ref string line1, ref string line2)
        {
            TableLayer tl = new TableLayer();
            GetLineCoupleDetail(line1, line2);
            tl.colour = "";
            for (int i = 0; i < limit; i++)
            {
                if (lineKeys == null || lineKeys.Length == 0)
                    break;
                // Pairs are fed in order, and parsing stops at the first one LayerModuleAS5
                // rejects, so later pairs are ignored even when valid.
                if (!tl.LayerModuleAS5(lineKeys[i].Trim(), lineData[i]))
                    break;
                if (i >= lineKeys.Length)
                    break;
            }
            if (!string.IsNullOrEmpty(tl.layer))
                LayerList.Add(tl);
        }

        /// <summary>
        /// One entity record spans several lines: the line already in line2 plus one more for a
        /// point or line, two more for an arc, and three more for text. The lines are joined with
        /// commas into one pair list, so "X=1,Y=2" followed by "Z=3,C=TREE" gives X, Y, Z and C.
        /// line1 and line2 are ref so ReadFromFile carries on after the last line consumed, and a
        /// section none of the branches names, such as SPIRALS, adds nothing.
        /// </summary>
        protected override void GetEntitiesSection(BinaryReader reader, ref string line1, ref string line2, List<AnaliticalShape> drawingList)
        {
            string vertLine = line2;
            string key = "";

            //points
            if (line1.Contains("POINTS"))
            {
                double x = 0;
                double y = 0;
                double z = 0;
                string code = "";
                bool show = true;
                EntityCommon ecom = new EntityCommon();
                GetLineCouple(reader, out line1, out line2);
                key = vertLine + "," + line2;
                GetLineCoupleDetail(line1, key);
                for (int i = 0; i < limit; i++)
                {
                    if (lineKeys == null || lineKeys.Length == 0)
                        break;
                    // Pairs for which CommonModuleOrEmptyLine2 returns true never reach the
                    // switch. Unknown keys are ignored, and a repeated key keeps its last value.
                    if (!ecom.CommonModuleOrEmptyLine2(ref lineKeys[i], ref lineData[i]))
                    {
                        switch (lineKeys[i])
                        {
                            case "X":
                                if (!string.IsNullOrEmpty(lineData[i]))
                                    x = Convert.ToDouble(lineData[i], nfi);
                                break;
                            case "Y":
                                if (!string.IsNullOrEmpty(lineData[i]))
                                    y = Convert.ToDouble(lineData[i], nfi);
                                break;
                            case "Z":
                                if (!string.IsNullOrEmpty(lineData[i]))
                                    z = Convert.ToDouble(lineData[i], nfi);
                                break;
                            case "C":
                                code = lineData[i];
                                break;
                            default:
                                break;
                        }
                    }
                    if (i >= lineKeys.Length)
                        break;
                }
                // The point is shown only when bit 0x10 of Flags is set: "18" gives 18 & 16 = 16,
                // so show is true, while "2" gives false. Flags goes through double and is then
                // truncated, so "16.9" counts as 16.
                show = (((int)Convert.ToDouble(ecom.Flags, nfi) & 0x10) == 0x10);
                AddToList(new AnaliticalPoint(x, y, z, code, show), drawingList, ecom);

            }
            //lines
            else if (line1.Contains("LINES"))
            {
                uint p1 = 0;
                uint p2 = 0;
                EntityCommon ecom = new EntityCommon();
                GetLineCouple(reader, out line1, out line2);
                key = vertLine + "," + line2;
                GetLineCoupleDetail(line1, key);
                for (int i = 0; i < limit; i++)
                {
                    if (lineKeys == null || lineKeys.Length == 0)
                        break;
                    if (!ecom.CommonModuleOrEmptyLine2(ref lineKeys[i], ref lineData[i]))
                    {
                        switch (lineKeys[i])
                        {
                            case "P1":
                                if (!string.IsNullOrEmpty(lineData[i]))
                                    p1 = (uint)Convert.ToDouble(lineData[i], nfi);
                                break;
                            case "P2":
                                if (!string.IsNullOrEmpty(lineData[i]))
                                    p2 = (uint)Convert.ToDouble(lineData[i], nfi);
                                break;
                            default:
                                break;
                        }
                    }
                    if (i >= lineKeys.Length)
                        break;
                }
                AddToList(new AnaliticalLine(p1, p2), drawingList, ecom);
            }
            //arcs
            else if (line1.Contains("ARCS"))
            {
                uint p1 = 0;
                uint p2 = 0;
                uint p3 = 0;
                double rad = 0;
                EntityCommon ecom = new EntityCommon();
                GetLineCouple(reader, out line1, out line2);
                // vertLine accumulates the first extra line, so all three arc lines end up in one
                // key string.
                vertLine += "," + line2;
                GetLineCouple(reader, out line1, out line2);
                key = vertLine + "," + line2;
                GetLineCoupleDetail(line1, key);
                for (int i = 0; i < limit; i++)
                {
                    if (lineKeys == null || lineKeys.Length == 0)
                        break;
                    if (!ecom.CommonModuleOrEmptyLine2(ref lineKeys[i], ref lineData[i]))
                    {
                        switch (lineKeys[i])
                        {
                            case "P1":
                                if (!string.IsNullOrEmpty(lineData[i]))
                                    p1 = (uint)Convert.ToDouble(lineData[i], nfi);
                                break;
                            case "P2":
                                if (!string.IsNullOrEmpty(lineData[i]))
                                    p2 = (uint)Convert.ToDouble(lineData[i], nfi);
                                break;
                            case "P3":
                                if (!string.IsNullOrEmpty(lineData[i]))
                                    p3 = (uint)Convert.ToDouble(lineData[i], nfi);
                                break;
                            case "RAD":
                                if (!string.IsNullOrEmpty(lineData[i]))
                                    rad = Convert.ToDouble(lineData[i], nfi);
                                break;
                            default:
                                break;
                        }
                    }
                    if (i >= lineKeys.Length)
                        break;
                }
                // Start and end are swapped when bit 0x40 of Flags is set or RAD is negative.
                // Flags "64" and RAD=-5 both give AnaliticalArc(p2, p1, p3); p3 stays third either
                // way.
                bool reverse = (((int)Convert.ToDouble(ecom.Flags, nfi) & 0x40) == 0x40);
                if (rad < 0 || reverse)
                    AddToList(new AnaliticalArc(p2, p1, p3), drawingList, ecom);
                else
                    AddToList(new AnaliticalArc(p1, p2, p3), drawingList, ecom);
            }
            //text
            else if (line1.Contains("TEXT"))
            {
                string text = "";
                double x = 0;
                double y = 0;
                double rot = 0;
                EntityCommon ecom = new EntityCommon();
                GetLineCouple(reader, out line1, out line2);
                // Text records take three extra lines, each appended to vertLine before the last
                // is joined into key.
                vertLine = vertLine + "," + line2;
                GetLineCouple(reader, out line1, out line2);
                vertLine = vertLine + "," + line2;
                GetLineCouple(reader, out line1, out line2);
                key = vertLine + "," + line2;
                GetLineCoupleDetail(line1, key);
                for (int i = 0; i < limit; i++)
                {
                    if (lineKeys == null || lineKeys.Length == 0)
                        break;
                    if (!ecom.CommonModuleOrEmptyLine2(ref lineKeys[i], ref lineData[i]))
                    {
                        switch (lineKeys[i])
                        {
                            case "TX":
                                text = lineData[i];
                                break;
                            case "X":
                                if (!string.IsNullOrEmpty(lineData[i]))
                                    x = Convert.ToDouble(lineData[i], nfi);
                                break;
                            case "Y":
                                if (!string.IsNullOrEmpty(lineData[i]))
                                    y = Convert.ToDouble(lineData[i], nfi);
                                break;
                            case "R":
                                if (!string.IsNullOrEmpty(lineData[i]))
                                    rot = Convert.ToDouble(lineData[i], nfi);
                                break;
                            default:
                                break;
                        }
                    }
                    if (i >= lineKeys.Length)
                        break;
                }
                // Only TX, X, Y and R come from the file; the font, "Top Left" justification and
                // height 2.5 are fixed. A TX value ends at its first comma or '=' because the
                // record is split on those characters first.
                AddToList(new AnaliticalText(text, "Arial", "Top Left", x, y, rot, 2.5), drawingList, ecom);
            }
        }

        /// <summary>
        /// Blanks every slot, then fills one slot per non-empty comma-separated pair, so ",," takes
        /// no slot. The first non-empty part of a pair is the key and the second is the value: "A="
        /// gives key A with value "", "=5" gives key 5 with no value, and "TX=a=b" keeps only a.
        /// Filling stops at limit slots.
        /// </summary>
        protected void GetLineCoupleDetail(string line1, string line2)
        {
            string[] pairs = line2.Split(',');
            for (int i = 0; i < lineKeys.Length; i++)
            {
                lineKeys[i] = "";
                lineData[i] = "";
            }
            int p = 0;
            foreach (string pair in pairs)
            {
                if (!string.IsNullOrEmpty(pair))
                {
                    string[] keyData = pair.Split('=');
                    bool nextIsKey = true;
                    foreach (string keyDatad in keyData)
                    {
                        if (!string.IsNullOrEmpty(keyDatad))
                        {
                            if (nextIsKey)
                            {
                                lineKeys[p] = keyDatad;
                                nextIsKey = false;
                            }
                            else
                            {
                                lineData[p] = keyDatad;
                                break;
                            }
                        }
                    }
                    p++;
                }
                if (p >= limit)
                    break;
            }
        }

        /// <summary>
        /// Reads one byte at a time, taking each byte as one char and treating any control
        /// character except '\r' as a line end. Blank lines are skipped, a line MatchSection
        /// accepts becomes the new line1 (upper-cased) and reading goes on, and the first other
        /// line is returned in line2. For example, "[POINTS]\nX=1,Y=2\n" gives "[POINTS]" and
        /// "X=1,Y=2". If the stream is already at its end, line2 is "EOF".
        /// </summary>
        protected override void GetLineCouple(BinaryReader theReader, out string line1, out string line2)
        {
            line1 = line2 = "";
            bool line2Flag = true;
            var sb = new System.Text.StringBuilder();
            //first couple
            line1 = previousLine1;
            if (theReader.BaseStream.Position < theReader.BaseStream.Length)
            {
                for (long i = theReader.BaseStream.Position; i < theReader.BaseStream.Length; i++)
                {
                    var c = (char)theReader.ReadByte();
                    if (Char.IsControl(c))
                    {
                        // '\r' is neither appended nor treated as a line end, so "\r\n" ends a
                        // line only once.
                        if (c != '\r')
                        {
                            if (line2Flag)
                            {
                                line2 = sb.ToString().Trim();
                                line2Flag = false;
                            }
                            sb.Length = 0;
                            if (string.IsNullOrEmpty(line2))
                            {
                                // After a blank line the flag is set again so the next line is
                                // captured rather than returning an empty record.
                                line2Flag = true;
                            }
                            else
                            {
                                if (!MatchSection(line2.Trim().ToUpper()))
                                    break;
                                line1 = line2.Trim().ToUpper();
                                line2Flag = true;
                            }
                        }
                    }
                    else
                    {
                        sb.Append(c);
                    }
                }
                // A final line with no trailing line end is still returned.
                if (line2Flag && sb.Length > 0)
                    line2 = sb.ToString().Trim();
            }
            else
            {
                line2 = "EOF";
            }
            // Saved so the next call starts in the same section.
            previousLine1 = line1;
            previousLine2 = line2;
        }

        /// <summary>
        /// A line counts as a header only if it contains both '[' and ']' and any of the names in
        /// sections somewhere in it. The caller upper-cases first, so "[points]" matches, but
        /// "POINTS" and "[OTHER]" do not.
        /// </summary>
        private bool MatchSection(string data)
        {
            if (data.Contains("[") && data.Contains("]"))
            {
                for (int i = 0; i < sections.Length; i++)
                {
                    if (data.Contains(sections[i]))
                        return true;
                }
            }
            return false;
        }
    }
}
