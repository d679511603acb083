/*
 * Translates a fixed-width SDR survey text file into NFF lines and converts them to MCD. Each
 * input line is echoed into the text box, and its two-digit type selects a case: 00 sets the field
 * widths the other cases slice with, 02 and 07 produce S station lines, 08 a C line, 03 a P line
 * and 09 a V observation. State carries across lines: the widths, the last station and code, the
 * stored S and C lines replayed when observations switch station, and a V line held back until it
 * cannot be superseded. Output goes through FileExist.CheckForFileExist to a .nff path, and errors
 * are reported with the failing line's number and text.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using NFFtoMCD;
using SurveyFunctions;
using Microsoft.Win32;

namespace Utility {
    class SokkiaSDR
    {

        public static void ConvertfromSDR(string path, TextBox tb)
        {
            // writeMs marks a V line that is waiting in nffline.
            bool writeMs = false;
            char delimiter = '/';
            // The delimiter that replaces spaces inside codes defaults to '/' and may come from a
            // current-user registry value. Convert.ToChar needs that value as a one-character
            // string.
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Bravaza\valronia.50\Settings\FieldData"))
            {
                if (key != null)
                {
                    object o = key.GetValue("Comment Delimiter");
                    int returnValue = (o as string).Length;
                    delimiter = Convert.ToChar(o);
                }
            }
            string fLine = null;
            uint lineNum = 0;

            try

            {

                if (File.Exists(path))

                {
                    string[] rawfile = File.ReadAllLines(path);
                    // A path ending in a three-letter extension gets nff in its place.
                    string newPath = path.Substring(0, path.Length - 3);
                    newPath += "nff";

                    List<string> Convertinfo = new List<string>();

                    string delimiter1 = Environment.NewLine;

                    tb.Text = string.Empty;
                    tb.AppendText("SOKKIA SDR FILE" + delimiter1);

                    double height = 0.0;
                    double ztilt = 0.0;
                    double sd = 0.0;
                    uint lastType = 0;
                    uint msnr = 0;
                    uint oldMsnr = 0;
                    uint prevNR = 0;
                    uint prevStnr = 0;
                    uint prevBSnr = 0;
                    uint prevPTNR = 0;
                    uint prevMsnr = 0;
                    uint ptnr = 0;
                    uint type;
                    // l3s is the width of point-number fields and r3s the width of value fields;
                    // both are 0 until a 00 record sets them.
                    int r3s = 0;
                    int l3s = 0;
                    string prevSCLine = null;
                    string prevTPLine = null;
                    string prevPLLine = null;
                    int targetNo;
                    double ptE = 0;
                    double ptN = 0;
                    double ptZ = 0;
                    double dE, dN, dZ = 0;
                    string prismCode = "";
                    string nffline = null;
                    nffline = "J " + path;
                    Convertinfo.Add(nffline);
                    uint row = 0;
                    foreach (string line in rawfile) {
                        tb.AppendText(line + delimiter1);
                        fLine = line;
                        lineNum++;
                        // The first two characters give the record type. A line shorter than two
                        // characters, or not numeric there, throws and is reported with its
                        // number.
                        type = Convert.ToUInt32(line.Substring(0, 2));
                        // For a 09 record, its target number is read first into oldMsnr, so the
                        // pending V line can be compared against it before the switch replaces
                        // nffline.
                        if (type == 9) {
                            int.TryParse(line.Substring(4 + l3s, l3s), out targetNo);
                            oldMsnr = Convert.ToUInt32(targetNo);
                        }
                        if (writeMs) {
                            // The pending V line is written when any type other than 09 arrives,
                            // or when the next 09 has a different target. Repeated 09s for one
                            // target overwrite it, so only the last is kept. Example: targets 4,
                            // 4, 7 write the second line for 4 when the 7 arrives.
                            if (type != 9 || msnr != oldMsnr) {
                                Convertinfo.Add(nffline);  // this writes PO - which means MS code is last (no valid code was found)
                                writeMs = false;
                            }
                        }
                        switch (type) {
                            case 0: //Horizontsl angle measurement and vertical angle-2D distance measurement
                                // Character 44 sets row, and a value of 1 swaps the two
                                // coordinates read by 02 and 08 records. Character 7 picks the
                                // widths.
                                row = Convert.ToUInt32(line.Substring(44, 1));
                                uint typeCode = Convert.ToUInt32(line.Substring(7, 1));
                                if (typeCode == 2 || typeCode == 5) {   //Minute so lengths are 10 and 4
                                    l3s = 4;
                                    r3s = 10;
                                } else                                  //Not minute, so lengths are 16 and 16
                                {
                                    l3s = 16;
                                    r3s = 16;
                                }
                                break;
                            case 2: //Coordinate
                                // Example with l3s 4 and r3s 10: the point number is at 4-7, the
                                // first coordinate at 8-17, the second at 18-27, dZ at 28-37, ptZ
                                // at 38-47 and the code at 48-57.
                                ptnr = Convert.ToUInt32(line.Substring(4, l3s));
                                dE = Convert.ToDouble(line.Substring(4 + l3s, r3s));
                                dN = Convert.ToDouble(line.Substring(4 + l3s + r3s, r3s));
                                if (row == 1) {
                                    ptN = dE;
                                    ptE = dN;
                                } else {
                                    ptN = dN;
                                    ptE = dE;
                                }
                                Survey.IsNumber(line.Substring(4 + l3s + 2 * r3s, r3s), out dZ);
                                // The code is read only when ptZ parses as a number by
                                // Survey.IsNumber; otherwise prismCode keeps the previous record's
                                // code before trimming.
                                if (Survey.IsNumber(line.Substring(4 + l3s + 3 * r3s, r3s), out ptZ))
                                    prismCode = (line.Substring(4 + l3s + 4 * r3s, r3s));
                                prismCode = prismCode.TrimEnd(' ');
                                prismCode = prismCode.TrimStart(' ');
                                // Inner spaces become the delimiter, so "TREE OAK" is written as
                                // "TREE/OAK" with the default '/'. An empty code becomes NOMK.
                                prismCode = prismCode.Replace(' ', delimiter);
                                if (prismCode.Length == 0)
                                    prismCode = "NOMK";
                                // lineNum is already one past this line's index, so this looks at
                                // the next line, and on the last line it throws and is reported.
                                // If a 07 follows, the S line is left to that record so it can
                                // carry the backsight values.
                                lastType = Convert.ToUInt32((rawfile[lineNum]).Substring(0, 2));
                                if (lastType != 7) {
                                    // Without a following 07, the S line ends in 0 0.0 and is
                                    // stored in prevSCLine for replay. Setting lastType to 2 tells
                                    // a 07 that it directly follows a coordinate record.
                                    nffline = "S " + ptnr.ToString() + " " + ptE.ToString() + " " + ptN.ToString() + " " + dZ.ToString() + " " + ptZ.ToString() + " " + prismCode + " 0 0.0";
                                    Convertinfo.Add(nffline);
                                    prevStnr = ptnr;
                                    prevBSnr = ptnr;
                                    prevSCLine = nffline;
                                }
                                lastType = 2;
                                break;
                            case 3: //Coordinate of MPdescription
                                Survey.IsNumber(line.Substring(4, r3s), out height);
                                // The P line carries the first value field after the type.
                                nffline = "P " + height.ToString();
                                Convertinfo.Add(nffline);
                                lastType = 0;
                                break;
                            case 7: //BS Type2 : Back station data
                                ptnr = Convert.ToUInt32(line.Substring(4, l3s));
                                int.TryParse(line.Substring(4 + l3s, l3s), out targetNo);
                                msnr = Convert.ToUInt32(targetNo);
                                dE = Survey.dms(Convert.ToDouble(line.Substring(4 + 2 * l3s, r3s)));
                                dN = Survey.dms(Convert.ToDouble(line.Substring(4 + 2 * l3s + r3s, r3s)));
                                // Only a 07 that comes right after a 02 writes an S line, adding
                                // the target number and the second angle converted by Survey.dms.
                                // That line is stored in prevTPLine for replay.
                                if (lastType == 2) {
                                    nffline = "S " + ptnr.ToString() + " " + ptE.ToString() + " " + ptN.ToString() + " " + dZ.ToString() + " " + ptZ.ToString() + " " + prismCode + " " + msnr.ToString() + " " + dN.ToString();
                                    Convertinfo.Add(nffline);
                                    prevStnr = ptnr;
                                    prevMsnr = ptnr;
                                    prevTPLine = nffline;
                                }
                                lastType = 0;
                                break;
                            case 8: //Coordinate of setting converting point
                                // An 08 writes a C line for point prevNR at its coordinates and
                                // stores it in prevPLLine for replay. Codes here are trimmed only
                                // on the right.
                                prevNR = Convert.ToUInt32(line.Substring(4, l3s));
                                dE = Convert.ToDouble(line.Substring(4 + l3s, r3s));
                                dN = Convert.ToDouble(line.Substring(4 + l3s + r3s, r3s));
                                if (row == 1) {
                                    ptN = dE;
                                    ptE = dN;
                                } else {
                                    ptN = dN;
                                    ptE = dE;
                                }
                                Survey.IsNumber(line.Substring(4 + l3s + 2 * r3s, r3s), out dZ);
                                prismCode = (line.Substring(4 + l3s + 3 * r3s, r3s));
                                prismCode = prismCode.TrimEnd(' ');
                                prismCode = prismCode.Replace(' ', delimiter);
                                if (prismCode == "")
                                    prismCode = "NOMK";
                                nffline = "C " + prevNR.ToString() + " " + ptE.ToString() + " " + ptN.ToString() + " " + dZ.ToString() + " " + prismCode;
                                Convertinfo.Add(nffline);
                                prevPTNR = prevNR;
                                prevStnr = prevNR;
                                prevPLLine = nffline;
                                lastType = 0;
                                break;
                            case 9: //PointNR to MSNR distance, Zenith angle and MS description
                                // 09 records with M as the third character build nothing.
                                if (line[2] != 'M') {
                                    ptnr = Convert.ToUInt32(line.Substring(4, l3s));
                                    // When observations come from a different station than the
                                    // last one, the stored line for that station is replayed
                                    // first: prevSCLine for the 02 station, prevPLLine for the 08
                                    // point and prevTPLine for the 07 station. Example: after a C
                                    // line for 5, a 09 from station 1, which was the 02 station,
                                    // re-adds its S line.
                                    if (ptnr != prevStnr) {
                                        if (ptnr == prevBSnr)
                                            Convertinfo.Add(prevSCLine);
                                        else if (ptnr == prevPTNR)
                                            Convertinfo.Add(prevPLLine);
                                        else if (ptnr == prevMsnr)
                                            Convertinfo.Add(prevTPLine);
                                    }
                                    prevStnr = ptnr;
                                    int.TryParse(line.Substring(4 + l3s, l3s), out targetNo);
                                    msnr = Convert.ToUInt32(targetNo);

                                    dN = ztilt = 0;

                                    string slen = line.Substring(4 + 2 * l3s, r3s);
                                    string sZen = line.Substring(4 + 2 * l3s + r3s, r3s);
                                    double.TryParse(slen, out dN);
                                    double.TryParse(sZen, out ztilt);

                                    sd = Survey.dms(Convert.ToDouble(line.Substring(4 + 2 * l3s + 2 * r3s, r3s)));

                                    // Lines of 84 characters or fewer have no code field.
                                    if (line.Length <= 84)
                                        prismCode = "NOMK";
                                    else
                                        prismCode = line.Substring(4 + 2 * l3s + 3 * r3s, r3s);
                                    prismCode = prismCode.TrimEnd(' ');
                                    prismCode = prismCode.TrimStart(' ');
                                    prismCode = prismCode.Replace(' ', delimiter);
                                    if (prismCode == "")
                                        prismCode = "NOMK";
                                    // The V line is held rather than added; the check at the top
                                    // of the next line, or the one after the loop, writes it.
                                    nffline = "V " + msnr.ToString() + " " + sd.ToString() + " " + Survey.dms(ztilt).ToString() + " " + dN.ToString() + " " + prismCode;
                                    writeMs = true;
                                }
                                lastType = 0;
                                break;
                        }
                    }
                    // A V line still waiting at the end of the file is written too.
                    if (writeMs)
                        Convertinfo.Add(nffline);
                    if (FileExist.CheckForFileExist(newPath, Convertinfo)) {
                        ConvertNFFtoMCD.ConvertToMCD(newPath, tb);
                    }
                }

            } catch (Exception ex) {
                // lineNum counts from 1, and fLine is the text of the line being read when the
                // exception occurred.
                string sMsg = ex.Message + "\nLine " + lineNum + " - " + fLine;
                string sCaption = "Input File Error";
                MessageBox.Show(sMsg, sCaption);
            }
        }
    }
}
