/*
 * Converts a text survey file of code=value lines into NFF records and passes them on for MCD
 * conversion. ConvertJOBFile echoes each line into the text box, splits it at '=' and switches on
 * the code, storing values in locals. Some codes emit a record at once from whatever was stored
 * earlier: 50 a J record, 21 an S record, 6 a P record when the value changes, and 4 a V record.
 * The input must therefore give the other fields before these codes. The lines are then written to
 * a .nff file beside the input and converted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NFFtoMCD;
using static NFFtoMCD.ConvertNFFtoMCD;

namespace Utility
{
    internal class JOBtoNFF
    {
        /// <summary>
        /// Refills tb with a title and every input line; a missing file returns silently, and any
        /// exception is shown as a bare message with no line number.
        /// </summary>
        public static void ConvertJOBFile(string path, TextBox tb)
        {
            try
            {
                if (File.Exists(path))
                {
                    string[] lines = File.ReadAllLines(path);
                    // Swaps the last three characters for nff, so "site.job" gives "site.nff".
                    string nff_path = path.Substring(0, path.Length - 3);
                    nff_path += "nff";
                    List<string> nff_lines = new List<string>();
                    List<string> nff_input_lines = new List<string>();
                    string new_line = Environment.NewLine;

                    tb.Text = string.Empty;
                    tb.AppendText("Geodimeter / Trimble JOB FILE" + new_line);

                    double Easting = 0;
                    double Northing = 0;
                    double Elevation = 0;
                    double Ins_Hi = 0;
                    double Refl_Hi = 0;
                    double XShift = 0;
                    double YShift = 0;
                    double LayerName = 0;
                    // Last layer value written as a P record; starting at -20 makes the first code
                    // 6 emit a P record unless its value is -20.
                    double https = -20;
                    int Line_No = 0;
                    int Pt = 0;
                    // A J record is added only when code 50 appears; this initial value is never
                    // added itself.
                    string sPath = "J " + path;
                    foreach (string line in lines)
                    {
                        tb.AppendText(line + new_line);
                        string[] words = line.Split('=');

                        // A line without '=' runs no case; for code=value the body runs once, and
                        // each extra '=' adds another pass of the same case on words[1], repeating
                        // any record it emits.
                        for (int i = 0; i < words.Count() - 1; i++)
                        {
                            switch (words[0])
                            {
                                case "50":
                                    sPath = "J " + words[1];
                                    nff_input_lines.Add(sPath);
                                    break;
                                case "2":
                                    Pt = Convert.ToInt32(words[1]);
                                    break;
                                case "38":
                                    Easting = Convert.ToDouble(words[1]);
                                    break;
                                case "37":
                                    Northing = Convert.ToDouble(words[1]);
                                    break;
                                case "39":
                                    Elevation = Convert.ToDouble(words[1]);
                                    break;
                                case "3":
                                    Refl_Hi = Convert.ToDouble(words[1]);
                                    break;
                                case "21":
                                    // Station record built from the last point number, easting,
                                    // northing, elevation and code 3 height, then the literal STN,
                                    // description 0 and this line's value.
                                    sPath = "S " + Pt.ToString() + " " + Easting.ToString() + " " + Northing.ToString() + " " + Elevation.ToString() + " " + Refl_Hi.ToString() + " STN 0 " + words[1];
                                    nff_input_lines.Add(sPath);
                                    break;
                                case "5":
                                    Line_No = Convert.ToInt32(words[1]);
                                    break;
                                case "7":
                                    XShift = Convert.ToDouble(words[1]);
                                    break;
                                case "8":
                                    YShift = Convert.ToDouble(words[1]);
                                    break;
                                case "9":
                                    Ins_Hi = Convert.ToDouble(words[1]);
                                    break;
                                case "6":
                                    LayerName = Convert.ToDouble(words[1]);
                                    if (LayerName != https)
                                    {
                                        https = LayerName;
                                        sPath = "P" + " " + LayerName.ToString();
                                        nff_input_lines.Add(sPath);
                                    }
                                    break;
                                case "4":
                                    // Observation record built from the last code 5, 7, 8 and 9
                                    // values plus this line's value; stored values persist, so an
                                    // omitted code repeats its previous value.
                                    sPath = "V " + Line_No.ToString() + " " + XShift.ToString() + " " + YShift.ToString() + " " + Ins_Hi.ToString() + " " + words[1];
                                    nff_input_lines.Add(sPath);
                                    break;
                            }
                        }
                    }

                    {
                        // The MCD conversion runs only when FileExist.CheckForFileExist returns
                        // true for the .nff path.
                        if (FileExist.CheckForFileExist(nff_path, nff_input_lines))
                        {
                            ConvertNFFtoMCD.ConvertToMCD(nff_path, tb);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
