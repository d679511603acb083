/*
 * Translates a comma-separated raw survey file into lines of an NFF text format, echoing each
 * input line into the given text box. The record type in the first field picks the output: CO
 * gives an N line, the measured-point types give C lines, ST gives an S line, and SS gives a V
 * line, preceded by a P line whenever its pressure value changes. The collected lines go to
 * FileExist.CheckForFileExist with a .nff path, and ConvertNFFtoMCD.ConvertToMCD runs on that path
 * only when the check returns true. Any exception is shown in a message box and stops the
 * conversion.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Globalization;
using NFFtoMCD;

namespace Utility
{
    class NikonRaw
    {
        public static void ConvertfromNikonRaw(string path, TextBox tb)
        {
            try
            {
                if (File.Exists(path))
                {
                    string[] rawfile = File.ReadAllLines(path);
                    // Replaces the last three characters of the path with nff, so job.raw becomes
                    // job.nff. The path is expected to end in a three-letter extension.
                    string newPath = path.Substring(0, path.Length - 3);
                    newPath += "nff";

                    List<string> Convertinfo = new List<string>();

                    string delimiter = Environment.NewLine;
                    tb.Text = string.Empty;
                    tb.AppendText("NIKON RAW FILE" + delimiter);
                    double bearing = 0.0;
                    double ztilt = 0.0;
                    double slope = 0.0;
                    double vslope = 0.0;
                    double sd = 0.0;
                    double zd = 0.0;
                    double hc = 0.0;
                    double muldist = 0.0;
                    double pressure = 0.0;
                    // Starts at -20 so the first SS record emits a P line unless its value is
                    // exactly -20.
                    double oldpressure = -20;
                    int ptnr = 0;
                    int stnr = 0;
                    int bsnr = 0;
                    string prismcode = "";
                    string nffline = "";


                    // The first output line is J followed by the source path.
                    nffline = "J " + path;
                    Convertinfo.Add(nffline);
                    foreach (string line in rawfile)
                    {
                        tb.AppendText(line + delimiter);
                        // Fields are split on commas with no quoting. A record with too few fields
                        // for its type throws, and the exception is caught below.
                        string[] cleanrawline = line.Split(',');

                        switch (cleanrawline[0])
                        {
                            case "F1":
                            case "F2":
                                break;
                            case "CO":
                                nffline = "N " + cleanrawline[1];
                                Convertinfo.Add(nffline);
                                break;
                            case "UC":
                            case "MC":
                            case "CC":
                            case "UP":
                            case "MP":
                            case "RE":
                                // Field 1 is the point number, fields 3 to 5 are the bearing,
                                // ztilt and slope values, and field 6 is the code; field 2 is not
                                // read. The numbers are parsed with the invariant culture.
                                ptnr = Convert.ToInt32(cleanrawline[1]);
                                bearing = Convert.ToDouble(cleanrawline[3], CultureInfo.InvariantCulture);
                                ztilt = Convert.ToDouble(cleanrawline[4], CultureInfo.InvariantCulture);
                                slope = Convert.ToDouble(cleanrawline[5], CultureInfo.InvariantCulture);
                                prismcode = cleanrawline[6];
                                nffline = "C " + ptnr.ToString() + " " + bearing.ToString() + " " + ztilt.ToString() + " " + slope.ToString() + " " + prismcode;
                                Convertinfo.Add(nffline);
                                break;
                            // The S line carries the bearing, ztilt, slope and code left by the
                            // last measured-point record. It then clears the three numbers, so a
                            // following station with no measurement in between writes zeros.
                            case "ST":
                                stnr = Convert.ToInt32(cleanrawline[1]);
                                bsnr = Convert.ToInt32(cleanrawline[3]);
                                hc = Convert.ToDouble(cleanrawline[5], CultureInfo.InvariantCulture);
                                muldist = Convert.ToDouble(cleanrawline[6], CultureInfo.InvariantCulture);
                                nffline = "S " + stnr.ToString() + " " + bearing.ToString() + " " + ztilt.ToString() + " " + slope.ToString() + " " + hc.ToString() + " " + prismcode + " " + bsnr.ToString() + " " + muldist.ToString();
                                bearing = ztilt = slope = 0;
                                Convertinfo.Add(nffline);
                                break;
                            case "SS":
                                ptnr = Convert.ToInt32(cleanrawline[1]);
                                pressure = Convert.ToDouble(cleanrawline[2], CultureInfo.InvariantCulture);
                                // A P line is written only when the value differs from the last
                                // one written.
                                if (pressure != oldpressure)
                                {
                                    oldpressure = pressure;
                                    nffline = "P " + pressure.ToString();
                                    Convertinfo.Add(nffline);
                                }
                                zd = Convert.ToDouble(cleanrawline[3], CultureInfo.InvariantCulture);
                                sd = Convert.ToDouble(cleanrawline[4], CultureInfo.InvariantCulture);
                                vslope = Convert.ToDouble(cleanrawline[5], CultureInfo.InvariantCulture);
                                // SS takes the code from field 7 and skips field 6, so the record
                                // needs at least eight fields.
                                prismcode = cleanrawline[7];

                                // The V line lists sd before vslope and zd, while the fields are
                                // read as zd (3), sd (4) and vslope (5).
                                nffline = "V " + ptnr.ToString() + " " + sd.ToString() + " " + vslope.ToString() + " " + zd.ToString() + " " + prismcode;
                                Convertinfo.Add(nffline);
                                break;
                            default:
                                break;
                        }

                    }

                    if (FileExist.CheckForFileExist(newPath, Convertinfo))
                    {
                        NFFtoMCD.ConvertNFFtoMCD.ConvertToMCD(newPath, tb);
                    }
                }

            }

            catch (Exception ex)
            {
                // Any failure, from a missing field to an unparsable number, lands here, and the
                // conversion stops at the failing record.
                MessageBox.Show(ex.Message);
            }
        }
    }
}
