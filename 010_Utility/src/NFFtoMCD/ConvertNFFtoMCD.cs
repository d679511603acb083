using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using File_MCD;
using Microsoft.Win32;
using SurveyFunctions;

namespace NFFtoMCD
{
    /// <summary>
    /// Makes the .mcd job from an .nff file, the neutral file that the data recorder readers
    /// write. Its lines, fields separated by spaces, angles as ddd.mmss:
    ///   J name                       job (source file)
    ///   N text                       note
    ///   S stn E N Z hi code bs bsHz  station set up: its point, instrument height, backsight
    ///   C pt E N Z code              point by coordinates
    ///   P height                     target height for the observations that follow
    ///   V pt Hz Zenith SD code       observation from the last station; Hz is the bearing
    /// Each point goes on the layer named by its code without the string number; points that
    /// share a code with a string number are joined by lines in file order.
    /// </summary>
    public class ConvertNFFtoMCD
    {
        public static void ConvertToMCD(string path, TextBox tb)
        {
            string Input_Data = null;
            uint Read_Line_No = 0;

            try
            {
                // The same field-data settings the readers use: where the string number stands in
                // a code, and the delimiter before a comment.
                string key_suffix = "";
                char comment_delimiter = '/';
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Bravaza\valronia.50\Settings\FieldData"))
                {
                    if (key != null)
                    {
                        key_suffix = Convert.ToString(key.GetValue("Code Suffix"));
                        string delimiter = Convert.ToString(key.GetValue("Comment Delimiter"));
                        if (delimiter.Length > 0)
                        {
                            comment_delimiter = delimiter[0];
                        }
                    }
                }

                MCD_Data mcd;
                string merge_file = Utility.NFFtoMCD.MergeFile;
                if (!string.IsNullOrEmpty(merge_file))
                {
                    mcd = new MCD_Data(merge_file);
                    mcd.ReadMCDFile();
                }
                else
                {
                    // "job.nff" becomes "job.mcd", as the readers name the .nff.
                    mcd = new MCD_Data(path.Substring(0, path.Length - 3) + "mcd")
                    {
                        release = 3,
                        MChead = new MCheader(),
                        MCfileptlist = new ArrayList(),
                        MCsymbollist = new ArrayList(),
                        MClinestylelist = new ArrayList(),
                        MClayerlist = new ArrayList()
                    };
                }

                string new_line = Environment.NewLine;
                tb.AppendText(new_line + "NFF TO MCD " + path + new_line);

                bool have_station = false;
                double stn_E = 0, stn_N = 0, stn_Z = 0, stn_HI = 0;
                double target_height = 0;
                int added = 0;
                // The last point of each string, by layer and string number.
                Dictionary<string, uint> string_ends = new Dictionary<string, uint>();

                foreach (string line in File.ReadAllLines(path))
                {
                    Read_Line_No++;
                    Input_Data = line;
                    string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    if (words.Length == 0)
                    {
                        continue;
                    }

                    uint pt;
                    double E, N, Z;
                    string code;
                    switch (words[0])
                    {
                        case "J":
                        case "N":
                            tb.AppendText(line + new_line);
                            continue;
                        case "P":
                            target_height = Convert.ToDouble(words[1]);
                            continue;
                        case "S":
                            pt = Convert.ToUInt32(words[1]);
                            stn_E = E = Convert.ToDouble(words[2]);
                            stn_N = N = Convert.ToDouble(words[3]);
                            stn_Z = Z = Convert.ToDouble(words[4]);
                            stn_HI = words.Length > 5 ? Convert.ToDouble(words[5]) : 0;
                            code = words.Length > 6 ? words[6] : "STN";
                            have_station = true;
                            break;
                        case "C":
                            pt = Convert.ToUInt32(words[1]);
                            E = Convert.ToDouble(words[2]);
                            N = Convert.ToDouble(words[3]);
                            Z = Convert.ToDouble(words[4]);
                            code = string.Join(" ", words.Skip(5));
                            break;
                        case "V":
                            if (!have_station)
                            {
                                tb.AppendText("No station before " + line + new_line);
                                continue;
                            }

                            pt = Convert.ToUInt32(words[1]);
                            double bearing = Survey.DecDeg(Convert.ToDouble(words[2]));
                            double zenith = Survey.DecDeg(Convert.ToDouble(words[3])) * Math.PI / 180.0;
                            double slope = Convert.ToDouble(words[4]);
                            double dE, dN;
                            Survey.coord(bearing, slope * Math.Sin(zenith), out dE, out dN);
                            E = stn_E + dE;
                            N = stn_N + dN;
                            Z = stn_Z + stn_HI + slope * Math.Cos(zenith) - target_height;
                            code = string.Join(" ", words.Skip(5));
                            break;
                        default:
                            continue;
                    }

                    if (AddPoint(mcd, pt, E, N, Z, code, key_suffix == "Suffix", comment_delimiter, string_ends))
                    {
                        added++;
                        tb.AppendText(pt + " " + E.ToString("0.000") + " " + N.ToString("0.000") + " " + Z.ToString("0.000") + " " + code + new_line);
                    }
                    else
                    {
                        tb.AppendText("Point " + pt + " exists - kept" + new_line);
                    }
                }

                // The extents of all points, as the DXF reader sets them.
                bool start = true;
                foreach (MCfilept p in mcd.MCfileptlist)
                {
                    if (start)
                    {
                        mcd.MChead.mine = mcd.MChead.maxe = p.east;
                        mcd.MChead.minn = mcd.MChead.maxn = p.north;
                        start = false;
                    }

                    mcd.MChead.mine = Math.Min(mcd.MChead.mine, p.east);
                    mcd.MChead.maxe = Math.Max(mcd.MChead.maxe, p.east);
                    mcd.MChead.minn = Math.Min(mcd.MChead.minn, p.north);
                    mcd.MChead.maxn = Math.Max(mcd.MChead.maxn, p.north);
                }

                mcd.MChead.smine = mcd.MChead.mine;
                mcd.MChead.smaxe = mcd.MChead.maxe;
                mcd.MChead.sminn = mcd.MChead.minn;
                mcd.MChead.smaxn = mcd.MChead.maxn;
                mcd.ptno = (uint)mcd.MCfileptlist.Count;
                if (mcd.currentlayer == null && mcd.MClayerlist.Count > 0)
                {
                    mcd.currentlayer = ((MClayer)mcd.MClayerlist[0]).name;
                }

                bool written;
                if (!string.IsNullOrEmpty(merge_file))
                {
                    mcd.WriteMCDFile();
                    written = true;
                }
                else
                {
                    written = Utility.FileExist.CheckForFileExist(mcd.fileName, mcd);
                }

                if (written)
                {
                    tb.AppendText(added + " points written to " + mcd.fileName + new_line);
                }
            }
            catch (Exception ex)
            {
                string message = ex.Message + "\nFile Line " + Read_Line_No + " - " + Input_Data;
                MessageBox.Show(message, "Input File Error");
            }
        }

        /// <summary>
        /// Adds the point to the job and to the layer of its code, and joins it to the last point
        /// of its string. A point number the job holds already is kept as it is: false.
        /// </summary>
        private static bool AddPoint(MCD_Data mcd, uint pt, double E, double N, double Z, string code, bool suffix, char comment_delimiter, Dictionary<string, uint> string_ends)
        {
            foreach (MCfilept p in mcd.MCfileptlist)
            {
                if (p.ptno == pt)
                {
                    return false;
                }
            }

            mcd.MCfileptlist.Add(new MCfilept { ptno = pt, east = E, north = N, height = (float)Z, code = code, circle = 1, cont = 'N' });

            // "FENCE12/OLD" with the number as suffix gives layer FENCE and string 12; a prefix
            // number stands in front ("12FENCE").
            string feature = code.Split(comment_delimiter)[0];
            string digits = suffix
                ? new string(feature.Reverse().TakeWhile(char.IsDigit).Reverse().ToArray())
                : new string(feature.TakeWhile(char.IsDigit).ToArray());
            string layer_name = suffix ? feature.Substring(0, feature.Length - digits.Length) : feature.Substring(digits.Length);
            if (layer_name.Length == 0)
            {
                layer_name = feature.Length > 0 ? feature : "NOMK";
                digits = "";
            }

            MClayer layer = null;
            foreach (MClayer l in mcd.MClayerlist)
            {
                if (l.name == layer_name)
                {
                    layer = l;
                }
            }

            if (layer == null)
            {
                layer = new MClayer
                {
                    name = layer_name, on = 'Y', breakline = 'N', plot = 'Y', colour = 0, lwidth = 0.25, IsUndoRedo = false
                };
                layer.CreateLists();
                mcd.MClayerlist.Add(layer);
            }

            layer.points.Add(new MCpoint { ptno = pt });
            layer.npts++;

            if (digits.Length > 0)
            {
                uint last;
                string key = layer_name + " " + digits;
                if (string_ends.TryGetValue(key, out last))
                {
                    layer.lines.Add(new MCline { from = last, topt = pt });
                    layer.nlins++;
                }

                string_ends[key] = pt;
            }

            return true;
        }
    }
}
