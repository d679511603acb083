/*
 * Converts a GSI survey text file into NFF records and passes the result on for MCD conversion.
 * ConvertGSIFile echoes each input line into the text box and splits the line on spaces. It
 * dispatches each word on its first two characters, storing values in locals and setting 0/1
 * flags. After each line, the flag sums decide whether a station (S), layer (P) or observation (V)
 * record is complete, and a *4 word rewrites the point name of the last record. Two registry
 * settings, read first, control how point names are padded and combined, and any exception is
 * shown with the failing input line.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using netDxf;
using Utility;

namespace Utility
{
    internal class GSItoNFF
    {
        /// <summary>
        /// Reads path, writes the NFF lines beside it with the extension swapped to .nff, and
        /// clears tb before refilling it with a title and every line read; nothing is returned, and
        /// failures surface only in the message box.
        /// </summary>
        public static void ConvertGSIFile(string path, TextBox tb)
        {
            
            // Declared outside the try so the catch block can name the input line being parsed
            // when the exception was thrown; Read_Line_No counts from 1.
            string Input_Data = null;
            uint Read_Line_No = 0;
            
            try
            {
                
                // Defaults used when the registry key is absent: an empty suffix setting selects
                // the prefix branch of the point-name combination, and zero characters means no
                // zero padding.
                string key_suffix = "";
                int Pt_Chars = 0;
                bool read_coordinates = false;

                RegistryKey root = Registry.CurrentUser;
                using (RegistryKey fielddata_Key = root.OpenSubKey("Software\\Bravaza\\valronia.50\\Settings\\FieldData"))
                {
                    if (fielddata_Key != null)
                    {
                        // Convert.ToString of a missing value gives an empty string and
                        // Convert.ToInt32 gives 0, so a key with absent values also falls back to
                        // the defaults; a non-numeric "String Length" throws and is reported by
                        // the catch.
                        key_suffix = Convert.ToString(fielddata_Key.GetValue("Code Suffix"));
                        Pt_Chars = Convert.ToInt32(fielddata_Key.GetValue("String Length"));
                    }
                }

                // A missing file makes the method return silently with the text box unchanged.
                if (File.Exists(path))
                {
                    string[] lines = File.ReadAllLines(path);
                    // Replaces the last three characters, so "job1.gsi" becomes "job1.nff"; this
                    // relies on a three-letter extension.
                    string nff_path = path.Substring(0, path.Length - 3);
                    nff_path += "nff";
                    List<String> nff_lines = new List<string>();
                    List<String> nff_input_lines = new List<string>();
                    string new_line = Environment.NewLine;
                    tb.Text = string.Empty;
                    tb.AppendText("LEICA GSI FILE" + new_line);

                    double Easting = 0;
                    double Northing = 0;
                    double PtHi = 0;
                    double Ins_Hi = 0;
                    double Refl_Hi = 0;
                    double XShift = 0;
                    double YShift = 0;
                    double LayerName = 0;
                    // https holds the last layer value written as a P record; starting at -20
                    // makes the first layer value emit a P record unless that value is itself -20.
                    double https = -20;

                    int Line_No = 0;
                    int Pt = 0;
                    int PtDesc = 0;
                    string strPt = "NIL";
                    // Each L flag is 0 or 1 and marks that one field of the current record has
                    // been read; the sums after the word loop test for complete records.
                    int L1 = 0;
                    int L2 = 0;
                    int L3 = 0;
                    int L4 = 0;
                    int L42 = 0;
                    int L5 = 0;
                    int L84 = 0;
                    int L85 = 0;
                    int L86 = 0;
                    int L87 = 0;
                    int L88 = 0;
                    int L1R = 0;
                    int L4D = 0;

                    // The J record carrying the input path is always the first NFF line.
                    string nff_line = "J " + path;
                    nff_input_lines.Add(nff_line);

                    foreach (string line in lines)
                    {
                        Read_Line_No++;
                        Input_Data = line;
                        tb.AppendText(line + new_line);
                        string[] words = line.Split(' ');
                        // The bound stops one short of the word count, so the last space-separated
                        // word of a line is never dispatched, and a one-word line dispatches
                        // nothing.
                        for (int i = 0; i < words.Count() - 1; i++)
                        {
                            // A word shorter than two characters throws here, as does any field
                            // read below from a word shorter than its offset plus length (24
                            // characters for Substring(8, 16)); the catch reports it.
                            string subsStr = words[i].Substring(0, 2);
                            switch (subsStr)
                            {
                                case "*1":
                                    // The test looks at the line's second word, not the current
                                    // one: when that word starts with 84, the *1 value is taken as
                                    // the station line number; otherwise it is taken as a point
                                    // number.
                                    if (words[1].Substring(0, 2) == "84")
                                    {
                                        Line_No = Convert.ToInt32(words[i].Substring(8, 16));
                                        L1 = 1;
                                    }
                                    else
                                    {
                                        Pt = Convert.ToInt32(words[i].Substring(8, 16));
                                        L2 = 1;
                                        // read_coordinates is set by an earlier 84 word, so inside
                                        // a station block a *1 word also supplies the reflector
                                        // height, read from the second word and divided by 100000.
                                        if (read_coordinates)
                                        {
                                            Refl_Hi = Convert.ToDouble(words[1].Substring(7, 16)) / 100000;
                                            L1R = 1;
                                        }
                                    }
                                    break;
                                case "*4":
                                    strPt = words[i].Substring(8, 16);
                                    // Strips the leading zeros that pad the field, keeping any
                                    // zero inside or at the end of the value.
                                    strPt = strPt.TrimStart('0');
                                    L5 = 1;
                                    // The description is read from the second word only inside a
                                    // station block; L4D is set either way, so a missing
                                    // description never holds back the station record.
                                    if (read_coordinates && words[1].Length > 0)
                                    {
                                        PtDesc = Convert.ToInt32(words[1].Substring(8, 15));
                                        L4D = 1;
                                    }
                                    else
                                    {
                                        L4D = 1;
                                    }
                                    break;
                                case "21":
                                    // These fields take 16 characters after a 7-character header;
                                    // 21 and 22 are divided by 100000, so 0000000012345000 becomes
                                    // 123.45, while 31 and the 8x fields use 1000.
                                    Refl_Hi = Convert.ToDouble(words[i].Substring(7, 16)) / 100000;
                                    L3 = 1;
                                    break;
                                case "22":
                                    XShift = Convert.ToDouble(words[i].Substring(7, 16)) / 100000;
                                    L4 = 1;
                                    break;
                                case "31":
                                    YShift = Convert.ToDouble(words[i].Substring(7, 16)) / 1000;
                                    L42 = 1;
                                    break;
                                case "42":
                                    string sPt = words[i].Substring(7, 16);
                                    // nonDigits1 is the first run of digits after any leading
                                    // non-digits, and nonDigits2 is the rest of the field after
                                    // that many characters; for 00000000000012AB they are
                                    // 00000000000012 and AB.
                                    string nonDigits1 = new string(sPt.SkipWhile(c => !char.IsDigit(c)).TakeWhile(c => char.IsDigit(c)).ToArray());
                                    string nonDigits2 = sPt.Substring(nonDigits1.Length, 16 - nonDigits1.Length);
                                    // Parsing the digit run as an integer drops its leading zeros,
                                    // so 00000000000012 gives sPt 12; a field with no digits gives
                                    // an empty string, which throws here.
                                    int RemoveLeadingZeros = Convert.ToInt32(nonDigits1);
                                    sPt = RemoveLeadingZeros.ToString();
                                    // A name still set to STN is replaced outright by the numeric
                                    // part, with no padding and no trailing text.
                                    if (strPt == "STN")
                                    {
                                        strPt = sPt;
                                    }
                                    else
                                    {
                                        string padZeros = "";

                                        // A zero numeric part leaves the name unchanged, apart
                                        // from any trailing text.
                                        if (sPt != "0")
                                        {
                                            int len = sPt.Length;

                                            // Pads with zeros up to Pt_Chars characters; with
                                            // Pt_Chars 4 and sPt 12 the padding is 00, and a
                                            // number already that long or longer gets none.
                                            while (len < Pt_Chars)
                                            {
                                                padZeros += "0";
                                                len += 1;
                                            }

                                            // Only the exact setting value Suffix puts the number
                                            // after the existing name: name A and number 12 give
                                            // A0012 here and 0012A otherwise, and trailing text AB
                                            // then yields A0012AB.
                                            if (key_suffix == "Suffix")
                                            {
                                                strPt = strPt + padZeros + sPt;
                                            }
                                            else
                                            {
                                                strPt = padZeros + sPt + strPt;
                                            }
                                        }

                                        if (nonDigits2.Length > 0)
                                        {
                                            strPt = strPt + nonDigits2;
                                        }
                                    }
                                    break;
                                case "84":
                                    // An 84 word opens a station block; read_coordinates stays
                                    // true until a full station record is written, and V records
                                    // are held back meanwhile.
                                    Easting = Convert.ToDouble(words[i].Substring(7, 16)) / 1000;
                                    L84 = 1;
                                    read_coordinates = true;
                                    break;
                                case "85":
                                    Northing = Convert.ToDouble(words[i].Substring(7, 16)) / 1000;
                                    L85 = 1;
                                    break;
                                case "86":
                                    PtHi = Convert.ToDouble(words[i].Substring(7, 16)) / 1000;
                                    L86 = 1;
                                    break;
                                case "87":
                                    LayerName = Convert.ToDouble(words[i].Substring(7, 16)) / 1000;
                                    L87 = 1;
                                    break;
                                case "88":
                                    Ins_Hi = Convert.ToDouble(words[i].Substring(7, 16)) / 1000;
                                    L88 = 1;
                                    break;
                            }
                        }

                        // There are seven station flags and four observation flags, and each sum
                        // equals its count only when every flag in it is set, however the fields
                        // were spread over lines.
                        int LS_Check = L1 + L84 + L85 + L86 + L88 + L4D + L1R;
                        int Pt_Data = L2 + L3 + L4 + L42;

                        if (LS_Check == 7)
                        {
                            // Station record fields in order: line number, easting, northing, 86
                            // height, 88 height, the literal STN, description code and reflector
                            // height.
                            nff_line = "S " + Line_No.ToString() + " " + Easting.ToString() + " " + Northing.ToString() + " " + PtHi.ToString() + " " + Ins_Hi.ToString() + " " + "STN" + " " + PtDesc.ToString() + " " + Refl_Hi.ToString();
                            nff_input_lines.Add(nff_line);
                            // L1 is not cleared, so one line number read earlier satisfies every
                            // later station check; clearing read_coordinates lets V records
                            // through again.
                            L84 = 0;
                            L85 = 0;
                            L86 = 0;
                            L88 = 0;
                            L4D = 0;
                            L1R = 0;
                            read_coordinates = false;
                        }

                        // A P record is written only when the 87 value differs from the last one
                        // written, so a repeated layer value produces one record.
                        if (L87 == 1 && LayerName != https)
                        {
                            nff_line = "P" + " " + LayerName.ToString();
                            nff_input_lines.Add(nff_line);
                            https = LayerName;
                            L87 = 0;
                        }

                        // An observation record needs the point number (*1), the reflector height
                        // (21) and both shift fields (22 and 31), and it is held back while a
                        // station block is open.
                        if (read_coordinates == false && Pt_Data == 4)
                        {
                            nff_line = "V " + Pt.ToString() + " " + Refl_Hi.ToString() + " " + XShift.ToString() + " " + YShift.ToString() + " " + strPt;
                            nff_input_lines.Add(nff_line);
                            Pt_Data = 0;
                            L3 = 0;
                            L4 = 0;
                            L42 = 0;
                            L2 = 0;
                        }

                        // A *4 word rewrites the most recent record: its first five
                        // space-separated words are kept and everything after them is replaced by
                        // the point name, so "V 12 1.5 0.1 0.2 X" ends in the new name; if the
                        // last record has fewer than five words, this throws.
                        if (L5 == 1)
                        {
                            string nff_line2 = nff_input_lines[nff_input_lines.Count - 1];
                            string[] words2 = nff_line2.Split(' ');
                            nff_line2 = words2[0] + " " + words2[1] + " " + words2[2] + " " + words2[3] + " " + words2[4] + " " + strPt;
                            nff_input_lines.RemoveAt(nff_input_lines.Count - 1);
                            nff_input_lines.Add(nff_line2);
                            L5 = 0;
                        }
                    }
                    {
                        // The NFF lines go to FileExist.CheckForFileExist with the .nff path, and
                        // the MCD conversion runs on that path only when the check returns true.
                        if (FileExist.CheckForFileExist(nff_path, nff_input_lines))
                        {
                            NFFtoMCD.ConvertNFFtoMCD.ConvertToMCD(nff_path, tb);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A stack trace built with file information gives the source line of the frame
                // where the exception was thrown; without debug symbols that number is 0.
                StackTrace st = new StackTrace(ex, true);
                string message = ex.Message + "\nFile Line " + Read_Line_No + " - " + Input_Data + "\nCode Line: " + st.GetFrame(0).GetFileLineNumber();
                string caption = "Input File Error";
                MessageBox.Show(message, caption);
            }
        }
    }
}
