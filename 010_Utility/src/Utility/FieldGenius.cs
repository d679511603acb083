/*
 * Converts a set of survey shapefiles into a CSV of points. FGShape reads a point shapefile (type
 * 11) and its dBase table, then a line shapefile (type 13) and its table, all from fixed names in
 * the working directory. SurvData appends geometry to a shared point list and a shared line-vertex
 * list, and Database writes codes, numbers and comments into those same entries by record
 * position. The line-table pass then finds each line vertex among the points by exact coordinates,
 * adds the line's string number to that point's code, and writes each point to FieldGenius.csv.
 * The order of the four reads matters, because each table indexes the entries built by the
 * shapefile read before it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.IO;
using Microsoft.Win32;
using System.Linq.Expressions;

namespace Utility {
    /// <summary>
    /// One surveyed point. Identity is PointId alone, so two instances with different coordinates
    /// or codes compare equal and hash alike when their ids match. SurvData numbers the ids from 0
    /// in file order.
    /// </summary>
    public class PointInfo : IEquatable<PointInfo>
    {
        public int PointId { get; set; }
        public int PointNum { get; set; }
        public double PointE { get; set; }
        public double PointN { get; set; }
        public double PointH { get; set; }
        public string PointCode { get; set; }
        public string PointComment { get; set; }

        /// <summary>
        /// Shows the point number from the table, not the id used for equality.
        /// </summary>
        public override string ToString()
        {
            return "Name: " + PointNum;
        }
        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            PointInfo objAsPart = obj as PointInfo;
            if (objAsPart == null) return false;
            else return Equals(objAsPart);
        }
        public override int GetHashCode()
        {
            return PointId;
        }
        public bool Equals(PointInfo other)
        {
            if (other == null) return false;
            return (this.PointId.Equals(other.PointId));
        }
    }
    /// <summary>
    /// One vertex of a line shape. LineId is the number of the line part the vertex belongs to,
    /// counted from 1 within a file, so all vertices of one part share it and therefore compare
    /// equal to each other.
    /// </summary>
    public class LineInfo : IEquatable<LineInfo>
    {
        public int LineId { get; set; }
        public string LineNum { get; set; }
        public double LineE { get; set; }
        public double LineN { get; set; }
        public double LineH { get; set; }
        public string LineCode { get; set; }
        public string LineComment { get; set; }

        /// <summary>
        /// Set from the line table's comment field; the CSV pass reads the string number out of
        /// this text.
        /// </summary>
        public string LineStringNum { get; set; }

        public override string ToString()
        {
            return "ID: " + LineId + "   Name: " + LineNum;
        }
        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            LineInfo objAsPart = obj as LineInfo;
            if (objAsPart == null) return false;
            else return Equals(objAsPart);
        }
        public override int GetHashCode()
        {
            return LineId;
        }
        public bool Equals(LineInfo other)
        {
            if (other == null) return false;
            return (this.LineId.Equals(other.LineId));
        }
    }

    class FieldGenius {
        /// <summary>
        /// Runs the four reads in a fixed order against names in the working directory, replacing
        /// whatever fileName holds. A file that does not exist is skipped by the reader it is
        /// passed to.
        /// </summary>
        public static void FGShape(string fileName)
        {
            List<PointInfo> Pparts = new List<PointInfo>();
            List<LineInfo> parts = new List<LineInfo>();
            //now split into Points and Lines
            fileName = "SurvPnt.shp";
            // Points must be read before SurvPnt.dbf, because record i of that table is stored
            // into Pparts[i].
            SurvData(Pparts, parts, fileName);

            fileName = "SurvPnt.dbf";
            Database(Pparts, parts, fileName);


            // Line vertices are read before SurvLine.dbf walks them by LineId. That last pass also
            // writes the CSV, by which time every point already has its table data.
            fileName = "SurvLine.shp";
            SurvData(Pparts, parts, fileName);
            fileName = "SurvLine.dbf";
            Database(Pparts, parts, fileName);
        }
        /// <summary>
        /// Reads a shapefile record by record and appends its geometry: type 11 records go to
        /// Pparts and type 13 records go to parts. Positions are tracked in 16-bit words, because
        /// the file and record headers give lengths in that unit.
        /// </summary>
        private static void SurvData(List<PointInfo> Pparts, List<LineInfo> parts, string fileName) {
            if (File.Exists(fileName)) {
                using (BinaryReader reader = new BinaryReader(File.Open(fileName, FileMode.Open))) {
                    int bptr = 0;
                    int count = 0;
                    int pcount = 0;

                    // read full header then contents
                    uint fileCode = reader.ReadUInt32(); // offset 0
                    byte[] unused = reader.ReadBytes(20); // offset 4
                    // The header stores the total file length big-endian, in 16-bit words, so it
                    // is byte-swapped. The fields read after it are little-endian.
                    int filesize = ConvertBigEndian((int)reader.ReadUInt32()); //offset 24
                    uint version = reader.ReadUInt32(); //offset 28
                    uint shapetype = reader.ReadUInt32();  // offset 32
                    double Xmin = reader.ReadDouble();  // offset 36
                    double Ymin = reader.ReadDouble();  // offset 44
                    double Xmax = reader.ReadDouble();  // offset 52
                    double Ymax = reader.ReadDouble();  // offset 60
                    double Zmin = reader.ReadDouble();  // offset 68
                    double Zmax = reader.ReadDouble();  // offset 76
                    double Mmin = reader.ReadDouble();  // offset 84
                    double Mmax = reader.ReadDouble();  // offset 92
                                                        // end header read

                    for (long i = 50; i < filesize;) // offset = 100
                    {
                        // i starts at 50 words, which is the 100-byte header. Each record adds its
                        // 4-word header plus contentLength words, and the loop ends once i reaches
                        // filesize. The record number and content length are stored big-endian.
                        int shapeNum = ConvertBigEndian(reader.ReadInt32());
                        int contentLength = ConvertBigEndian(reader.ReadInt32());

                        // read shape contents
                        switch (shapetype) {

                            // The type is read again from each record into shapetype, and that
                            // value also drives the next pass through the switch. A type 11 record
                            // holds X, Y, Z and M after the type; M is read and then dropped.
                            case 11:   // point file
                                shapetype = reader.ReadUInt32();  // shapetype = 11;
                                double x = reader.ReadDouble();
                                double y = reader.ReadDouble();
                                double z = reader.ReadDouble();
                                double m = reader.ReadDouble();
                                Pparts.Add(new PointInfo {
                                    PointId = pcount,
                                    PointE = x,
                                    PointN = y,
                                    PointH = z,
                                });
                                // Example: a type 11 record has a content length of 18 words (a
                                // 4-byte type plus four doubles), so i advances by 22 words, which
                                // is 44 bytes.
                                i += 4 + contentLength;
                                pcount++;
                                break;
                            // After the type and the bounding box come the part count, the point
                            // count and a single part index, read into numParts, numPoints and
                            // numparts.
                            case 13: //line file
                                shapetype = reader.ReadUInt32();  // shapetype = 13;
                                double xMin = reader.ReadDouble();
                                double yMin = reader.ReadDouble();
                                double xMax = reader.ReadDouble();
                                double yMax = reader.ReadDouble();
                                int numParts = reader.ReadInt32();
                                int numPoints = reader.ReadInt32();
                                int numparts = reader.ReadInt32();
                                for (int part = 0; part < numParts; ++part) {
                                    // count goes up once per part before its vertices are added,
                                    // so LineIds start at 1 and keep rising across the records of
                                    // the file. bptr counts the vertices added so far.
                                    count++;
                                    // Each part reads numPoints X,Y pairs, then the Z range, then
                                    // numPoints Z values.
                                    for (int point = 0; point < numPoints; ++point) {
                                        x = reader.ReadDouble();
                                        y = reader.ReadDouble();
                                        parts.Add(new LineInfo {
                                            LineId = count,
                                            LineE = x,
                                            LineN = y
                                        });
                                        bptr++;
                                    }
                                    double Zmin1 = reader.ReadDouble();
                                    double Zmax1 = reader.ReadDouble();
                                    // Moving bptr back by numPoints points it at the first vertex
                                    // just added, so the Z values land on those same entries in
                                    // order.
                                    bptr -= numPoints;
                                    for (int point = 0; point < numPoints; ++point) {
                                        z = reader.ReadDouble();
                                        parts[bptr].LineH = z;
                                        bptr++;
                                    }
                                    // Bytes left in the record after what was read. contentLength
                                    // is in words, so it is doubled to get bytes. The 64 counts
                                    // the type (4), the box (32), the two counts (8), one part
                                    // index (4) and the Z range (16), and each point took 24 bytes
                                    // (X, Y, Z). Example: one part of 3 points with M data is 88
                                    // words, or 176 bytes, so 176 - (64 + 72) = 40 bytes are
                                    // skipped, which are the M range and three M values.
                                    int leftover = contentLength * 2 - (64 + numParts * numPoints * 24);

                                    byte[] discard = reader.ReadBytes(leftover);
                                }
                                i += 4 + contentLength;
                                break;

                            default:
                                i += 4 + contentLength;
                                break;

                        }  // end switch


                    } // end for 

                }
            }
        }
        /// <summary>
        /// Reads a dBase table whose records line up by position with the shapes just read. It
        /// first walks the field descriptors to learn where the Code field sits in a record and how
        /// wide the Code, Note and Number or Name fields are, then reads each record at those
        /// offsets. For SurvPnt.dbf it stores the number, code and comment into Pparts. For
        /// SurvLine.dbf it stores the code and string number into each line's vertices and
        /// afterwards writes the CSV.
        /// </summary>
        private static void Database(List<PointInfo> Pparts, List<LineInfo> parts, string fileName) {
            if (File.Exists(fileName)) {
                using (BinaryReader reader = new BinaryReader(File.Open(fileName, FileMode.Open))) {
                    int bptr = 0; int iter = 1;

                    int count = parts.Count;

                    // The 32-byte table header holds four leading bytes, the record count, the
                    // header length (used as the offset of the first record) and the record
                    // length, followed by 20 bytes not used here.
                    byte[] sig = reader.ReadBytes(4);
                    uint numRecords = reader.ReadUInt32();
                    ushort offsetRecords = reader.ReadUInt16();
                    ushort recSize = reader.ReadUInt16();

                    byte[] unused = reader.ReadBytes(20);

                    // notehxAddr adds up the widths of the descriptors seen so far, so it is the
                    // running offset of the next field within a record. codehxAddr and tempAddr
                    // take snapshots of it.
                    ushort codehxAddr = 0; ushort codelen = 0; ushort notehxAddr = 0;
                    ushort notelen = 0; ushort numhxAddr = 0; ushort numlen = 0;
                    byte tbyte = 0; int col = 1;

                    ushort tempAddr = 0;

                    // read header
                    while (tbyte != 0x0d) {


                        // Each 32-byte field descriptor is read as a 10-byte name, 6 skipped
                        // bytes, a 2-byte length and 14 skipped bytes. Names are compared together
                        // with their zero padding.
                        byte[] hxString = reader.ReadBytes(10);
                        string stringNow = Encoding.UTF8.GetString(hxString, 0, hxString.Length);
                        if (stringNow == "Code\0\0\0\0\0\0") {
                            // The offset of the Code field is the total width of the fields before
                            // it.
                            codehxAddr = notehxAddr;
                            unused = reader.ReadBytes(6);
                            codelen = reader.ReadUInt16();
                            notehxAddr += codelen;
                            unused = reader.ReadBytes(14);
                            col++;
                        } else if (stringNow == "Number\0\0\0\0") {
                            unused = reader.ReadBytes(6);
                            numlen = reader.ReadUInt16();
                            notehxAddr += numlen;
                            unused = reader.ReadBytes(14);
                            // The header loop ends only when a byte read here, or in the
                            // SurvPnt.dbf case below, is 0x0D, the dBase end-of-descriptors
                            // marker.
                            tbyte = reader.ReadByte();
                        } else if (stringNow == "Note\0\0\0\0\0\0") {
                            unused = reader.ReadBytes(6);
                            notelen = reader.ReadUInt16();
                            notehxAddr += notelen;
                            // tempAddr is the offset just past Note; the number or comment is read
                            // relative to it below.
                            tempAddr = notehxAddr;
                            unused = reader.ReadBytes(14);
                            col++;
                        } else if (stringNow == "Name\0\0\0\0\0\0") {
                            unused = reader.ReadBytes(6);
                            // Name shares numlen with Number, so whichever of the two comes last
                            // sets the width that is read below.
                            numlen = reader.ReadUInt16();
                            notehxAddr += numlen;
                            unused = reader.ReadBytes(14);
                            col++;
                        } else {
                            unused = reader.ReadBytes(6);
                            notehxAddr += reader.ReadUInt16();
                            unused = reader.ReadBytes(14);
                            col++;
                            if (fileName == "SurvPnt.dbf" && notehxAddr == 835)
                                tbyte = reader.ReadByte();
                        }
                    }

                    // read records
                    string pointCode = "";
                    string comment = "";
                    int pointNum = 0;
                    for (int i = 0; i < numRecords; ++i) {
                        // Records are fixed-size, so record i starts at offsetRecords + i *
                        // recSize.
                        reader.BaseStream.Seek(offsetRecords + (i * recSize), SeekOrigin.Begin);

                        byte[] unused1 = reader.ReadBytes(codehxAddr);

                        // Reads codelen + 1 bytes starting one byte before the Code field, because
                        // each record begins with a one-byte deletion flag; the Substring below
                        // drops that leading byte.
                        byte[] info = reader.ReadBytes(codelen + 1);
                        string code = Encoding.UTF8.GetString(info, 0, info.Length);
                        // Code is space-padded and ends at the first double space, or at the end
                        // of a field it fills: " FENCE    " gives stop 6 and "FENCE".
                        int stop = (code + "  ").IndexOf("  ");
                        if (stop == 0)
                            stop = 3;    //When there is no point Code, this changes stop from 0 to 3, avoiding a crash
                        pointCode = code.Substring(1, stop - 1);

                        if (fileName == "SurvPnt.dbf") {
                            // For points, the comment is the first 20 characters read from
                            // codehxAddr + notelen + 1 into the record. GetString throws if fewer
                            // than 20 bytes come back, and the exception propagates to the caller.
                            reader.BaseStream.Seek(offsetRecords + ((i * recSize) + codehxAddr + notelen + 1), SeekOrigin.Begin);
                            info = reader.ReadBytes(codelen);
                            code = Encoding.UTF8.GetString(info, 0, 20);
                            comment = code;
                        }

                        reader.BaseStream.Seek(offsetRecords + (recSize * i + tempAddr - 1), SeekOrigin.Begin);
                        info = reader.ReadBytes(numlen);
                        // Only the first 10 bytes are decoded, so numlen must be at least 10.
                        // Points parse them as the point number, which Convert.ToInt32 accepts
                        // with surrounding spaces. Lines keep everything after the first two
                        // characters as the string number text.
                        code = Encoding.UTF8.GetString(info, 0, 10);
                        if (fileName == "SurvPnt.dbf")
                            pointNum = Convert.ToInt32(code);
                        else
                            comment = code.Substring(2, code.Length - 2);

                        if (fileName == "SurvPnt.dbf") {
                            // Record i belongs to the i-th point shape, so Pparts must hold an
                            // entry for every record reached.
                            Pparts[i].PointNum = pointNum;
                            Pparts[i].PointCode = pointCode;
                            Pparts[i].PointComment = comment;
                        }


                        // For SurvPnt.dbf the method returns here after the last point, so the CSV
                        // part below runs on the SurvLine.dbf pass.
                        if (fileName == "SurvPnt.dbf")
                            if (i == (Pparts.Count) - 1)
                                return;       // end of table

                        if (fileName == "SurvLine.dbf") {
                            // Gives this record's code and comment to every vertex of line iter,
                            // which starts at 1 like the LineIds from SurvData. The loop leaves
                            // bptr on the first vertex of the next line. That vertex is also
                            // assigned here and then overwritten by the next record, and this
                            // trailing assignment is what covers the final vertex. Example:
                            // LineIds 1,1,2,2 give record 0 to vertices 0 and 1 (and 2 for now),
                            // and record 1 to vertices 2 and 3.
                            do {
                                parts[bptr].LineCode = pointCode;
                                parts[bptr].LineStringNum = comment;
                                bptr++;
                            } while (iter == parts[bptr].LineId && bptr < (parts.Count - 1));
                            iter++;
                            parts[bptr].LineCode = pointCode;
                            parts[bptr].LineStringNum = comment;
                        }
                    }

                    //Use stations to generate suffix
                    string csvLine;
                    string suffix = "";
                    int sLength = 0;
                    // Settings come from a current-user registry key. Without the key, suffix
                    // stays empty and sLength stays 0, so string numbers are put in front of the
                    // code with no padding.
                    using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Bravaza\valronia.50\Settings\FieldData")) {
                        if (key != null) {
                            suffix = Convert.ToString(key.GetValue("Code Suffix"));
                            sLength = Convert.ToInt32(key.GetValue("String Length"));
                            char delimiter = Convert.ToChar(key.GetValue("Comment Delimiter"));
                        }
                    }
                    // FieldGenius.csv in the working directory is created or overwritten.
                    using (StreamWriter outputFile = new StreamWriter("FieldGenius.csv")) {

                        // For each line vertex, the first point with exactly equal E, N and H gets
                        // the string number added to its code, and then the search stops. A point
                        // matched by several vertices gets a number for each one.
                        for (int j = 0; j < parts.Count; j++) {
                            for (int k = 0; k < Pparts.Count; k++) {
                                string stringNumber = "";
                                if (parts[j].LineE == Pparts[k].PointE && parts[j].LineN == Pparts[k].PointN && parts[j].LineH == Pparts[k].PointH) {
                                    // The string number is the text after the first '-' up to the
                                    // first space. "L-12" has no space, so spaceIndex is 4 and the result
                                    // is "12"; "L-1   " gives "1".
                                    int spaceIndex = parts[j].LineStringNum.IndexOf(" ");
                                    if (spaceIndex == -1)
                                        spaceIndex = parts[j].LineStringNum.Length;
                                    // Without a dash, IndexOf gives -1 and the text is taken from
                                    // the start, so "12 " gives "12".
                                    int dashIndex = parts[j].LineStringNum.IndexOf("-");
                                    stringNumber = parts[j].LineStringNum.Substring(dashIndex + 1, spaceIndex - dashIndex - 1);
                                    // Pads with zeros up to sLength: an sLength of 3 turns "12" into
                                    // "012".
                                    for (int i = stringNumber.Length; i < sLength; i++)
                                        stringNumber = "0" + stringNumber;
                                    // Only the exact setting "Suffix" appends the number. Any
                                    // other value, including an empty one, puts it in front.
                                    if (suffix == "Suffix") {
                                        Pparts[k].PointCode = Pparts[k].PointCode + stringNumber;
                                        break;
                                    } else {
                                        Pparts[k].PointCode = stringNumber + Pparts[k].PointCode;
                                        break;
                                    }
                                }
                            }
                        }


                        for (int i = 0; i < Pparts.Count; i++) {    // this is a kluege based on poorly or undocumented file formats

                            // A comment is appended to the code unless it is exactly the 30-space
                            // literal.
                            if (Pparts[i].PointComment != "                              ")
                                Pparts[i].PointCode = Pparts[i].PointCode + Pparts[i].PointComment;
                            // Numbers take a dot for decimals whatever the culture, since commas
                            // separate the fields.
                            csvLine = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3},{4}", Pparts[i].PointNum, Pparts[i].PointE, Pparts[i].PointN, Pparts[i].PointH, Pparts[i].PointCode);
                            // Each row is point number, easting, northing, height and code,
                            // written for every point whether or not it matched a line.
                            outputFile.WriteLine(csvLine);

                        }

                    } // end file IO
                } // end using
            }
        }

        /// <summary>
        /// Reverses the byte order of an int that was read little-endian, which yields the
        /// big-endian value. Example on a little-endian machine: file bytes 00 00 00 32 are read as
        /// 0x32000000, GetBytes returns them in file order, and the weighted sum gives 0x32, which
        /// is 50.
        /// </summary>
        private static int ConvertBigEndian(int value) {
            byte[] b = BitConverter.GetBytes(value);
            return b[3] + b[2] * 0x100 + b[1] * 0x10000 + b[0] * 0x1000000;
        }

    }
}
