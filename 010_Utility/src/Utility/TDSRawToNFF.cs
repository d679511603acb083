using Microsoft.Win32;
using SurveyFunctions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Utility
{
    internal class TDSRawToNFF
    {
        /// <summary>
        /// This is never set to false anywhere here, so the non-magnet branches never run and
        /// ArrangeCode always rearranges.
        /// </summary>
        static bool magnet = true;
        static string suffix = "";
        static int stringLength = 0;
        static char commentDelimiter;
        static char offsetDelimiter;
        static char controlDelimiter;

        /// <summary>
        /// Converts the specified raw file to an .nff file
        /// </summary>
        /// <param name="path">File path of the raw file</param>
        /// <param name="tb">Text box to show the file</param>
        public static void ConvertRawFile(string path, TextBox tb)
        {
            try
            {
                // When the key is missing, the previous static values stay in place: an empty
                // suffix, length 0 and '\0' delimiters on the first run.
                using (RegistryKey resgistryKey = Registry.CurrentUser.OpenSubKey(@"Software\Bravaza\valronia.50\Settings\FieldData"))
                {
                    if (resgistryKey != null)
                    {
                        suffix = Convert.ToString(resgistryKey.GetValue(@"Code Suffix"));
                        stringLength = Convert.ToInt32(resgistryKey.GetValue(@"String Length"));
                        commentDelimiter = Convert.ToChar(resgistryKey.GetValue("Comment Delimiter"));
                        controlDelimiter = Convert.ToChar(resgistryKey.GetValue("Code Delimiter"));
                        offsetDelimiter = Convert.ToChar(resgistryKey.GetValue("Point Delimiter"));
                    }
                }

                if (File.Exists(path))
                {
                    string[] customnetText = System.IO.File.ReadAllLines(@path);
                    // Convert file
                    string newfilepath = path.Substring(0, path.Length - 3);
                    newfilepath = newfilepath + "nff";
                    List<string> lines = new List<string>();
                    List<string> linestowrite = new List<string>();
                    string newlinevar = System.Environment.NewLine;
                    tb.Text = String.Empty;
                    tb.AppendText("TDS RAW FILE" + newlinevar);

                    bool onCurve = false;
                    string curveCords = "";
                    string line1 = "";
                    string line2 = "";
                    string curvecode = "";
                    string rc = "";
                    string curveradius = "";
                    double tNewBearing = 0;

                    foreach (string line in customnetText)
                    {
                        // Copy to text box here
                        tb.AppendText(line + newlinevar);
                        // Each field keeps a two-character tag before its value, which is why
                        // every value below is read with Substring(2). A missing field throws and
                        // ends the whole conversion through the catch below.
                        string[] eachline = line.Split(',');

                        //JB,
                        //OC,N,E
                        //BK,
                        //GS,
                        //LS,

                        // Joining - get the join point name
                        if (eachline[0] == "JB")
                        {
                            curveCords = "J " + eachline[1].Substring(2);
                            linestowrite.Add(curveCords);
                        }

                            //Start point of curve 
                        else if (eachline[0] == "OC")
                        {
                            onCurve = true;
                            // Uses "NOMK" when the code field on the OC line is empty after its
                            // two-character tag, so the curve line written at BK always carries a
                            // code.
                            if (eachline[5].Substring(2) == "") { curvecode = "NOMK"; }
                            else { curvecode = eachline[5].Substring(2); }
                            curveCords = "S " + eachline[1].Substring(2) + " " + eachline[3].Substring(2) + " " + eachline[2].Substring(2) + " " + eachline[4].Substring(2) + " ";
                        }

                            // End point of a curve that has the back bearing
                        else if (eachline[0] == "BK")
                        {
                            if (onCurve)
                            {
                                rc = eachline[2].Substring(2) + " " + eachline[3].Substring(2); // radius
                                // Stored for the RB and SS lines that follow, which add their own
                                // angle to it in Addbearingsd. It stays 0 until a BK line arrives
                                // while a curve is open.
                                tNewBearing = SurveyFunctions.Survey.DecDeg(Convert.ToDouble(eachline[3].Substring(2))) - SurveyFunctions.Survey.DecDeg(Convert.ToDouble(eachline[4].Substring(2)));
                                // The curve line is only written here, at BK, because it also
                                // needs line1 from the LS line read between OC and BK. A BK with
                                // no open curve writes nothing.
                                curveCords = curveCords + line1 + " " + curvecode + " " + rc;
                                linestowrite.Add(curveCords);
                                // Writes the radius recorded from the LS line inside the curve,
                                // then closes the curve so that later LS lines write their own P
                                // lines again.
                                curveCords = "P " + curveradius;
                                linestowrite.Add(curveCords);
                                onCurve = false;
                            }
                        }

                            //Regular Point
                        else if (eachline[0] == "GS")
                        {
                            // get code from g line also
                            line2 = ArrangeCode(eachline[5].Substring(2));
                            curveCords = "C " + eachline[1].Substring(2) + " " + eachline[3].Substring(2) + " " + eachline[2].Substring(2) + " " + eachline[4].Substring(2) + " " + line2;
                            linestowrite.Add(curveCords);
                            onCurve = false;
                        }

                            // Reverse line info
                        else if (eachline[0] == "RB")
                        {
                            double oBearing = Addbearingsd(tNewBearing, eachline);
                            // Uses field 7 as the code only when the line has exactly 8 fields,
                            // and falls back to field 2 otherwise.
                            if (eachline.Count() != 8) { line2 = eachline[2].Substring(2); }
                            else { line2 = eachline[7].Substring(2); }
                            line2 = ArrangeCode(line2);
                            if (magnet)
                            {
                                // reverse line info, straight. V command.
                                curveCords = "V " + eachline[2].Substring(2) + " " + oBearing.ToString() + " " + eachline[4].Substring(2) + " " + eachline[5].Substring(2) + " " + line2;
                                linestowrite.Add(curveCords);
                            }
                            else
                            {
                                curveCords = "V " + eachline[2].Substring(2) + " " + oBearing.ToString() + " " + eachline[4].Substring(2) + " " + eachline[5].Substring(2) + " " + eachline[2].Substring(2) + " ";
                            }
                        }

                            // Start point of chain/line
                        else if (eachline[0] == "LS")
                        {
                            // carry on the string progressively
                            if (onCurve)
                            {
                                // Line signals the start of a curve, get the important bits of info to record the start of curve
                                line1 = eachline[1].Substring(2);
                                curveradius = eachline[2].Substring(2);
                            }
                            else
                            {
                                curveCords = "P " + eachline[2].Substring(2);
                                linestowrite.Add(curveCords);
                            }
                        }

                          //Reverse Line
                        else if (eachline[0] == "SS")
                        {
                            double nBearing = Addbearingsd(tNewBearing, eachline);
                            line2 = ArrangeCode(eachline[6].Substring(2));
                            if (magnet)
                            {
                                //To the new station stakeout line, V for reverse line.
                                curveCords = "V " + eachline[2].Substring(2) + " " + nBearing.ToString() + " " + eachline[4].Substring(2) + " " + eachline[5].Substring(2) + " " + line2;
                                linestowrite.Add(curveCords);
                            }
                            else
                            {
                                curveCords = "V " + eachline[2].Substring(2) + " " + nBearing.ToString() + " " + eachline[4].Substring(2) + " " + eachline[5].Substring(2) + " ";
                            }
                            
                        }
                        //Facade
                        else if (eachline[0] == "FC")
                        {
                            string[] code_string = eachline[2].Split(' ');
                            // The curve code is replaced only while a curve is open, and only if
                            // the FC line follows OC and comes before BK.
                            if (onCurve) { curvecode = eachline[2].Substring(2); }
                        }
                    }

                    // All converted
                    if (FileExist.CheckForFileExist(newfilepath, linestowrite)) { NFFtoMCD.ConvertNFFtoMCD.ConvertToMCD(newfilepath, tb); }
                }
            }
            catch (Exception ex) { MessageBox.Show(ex.Message); }
        }

        /// <summary>
        /// Rearranges feature codes for the setting in valronia
        /// </summary>
        /// <param name="code">code to be rearranged</param>
        /// <returns>new string with updated feature code</returns>
        static string ArrangeCode(string code)
        {
            string newTdsCode = code;

            if (magnet)
            {
                // Splits on '&', '|' and the three registry delimiters. Before the registry is
                // read these delimiters are '\0', so only '&' and '|' split the code in practice.
                string[] codesplit = code.Split(new char[] { '&', '|', commentDelimiter, offsetDelimiter, controlDelimiter });
                int firstpartLength = codesplit[0].Length;
                int suffixLength = 0;
                newTdsCode = codesplit[0];

                if (codesplit.Count() > 1)
                {
                    if (code.Contains('&'))    // variable codes
                    {
                        // suffix
                        suffixLength = codesplit[1].Length;
                        // Left-pads the variable number with zeros to the registry string length.
                        // With stringLength 3, "7" becomes "007"; a value already that long or
                        // longer is left as it is.
                        while (codesplit[1].Length < stringLength)  // incorrect width
                        {
                            codesplit[1] = "0" + codesplit[1];
                        }

                        if (suffix == "Suffix")
                        {
                            newTdsCode = codesplit[0] + codesplit[1];
                        }
                        else
                        {
                            //Prefix
                            newTdsCode = codesplit[1] + codesplit[0];
                        }
                    }
                    // Decides whether text follows the first two parts of the code; anything left
                    // over is kept as attributes after the comment delimiter. For "TREE&7#OAK"
                    // with '#' as a delimiter: 4 + 1 + 1 (the code, "&" and "7" as written) is
                    // less than 10, so "#OAK" is appended; "TREE&7" has nothing left over.
                    if (code.Length > firstpartLength + suffixLength + 1)        // attributes
                    {
                        //comment
                        newTdsCode = newTdsCode + commentDelimiter + code.Substring(firstpartLength + suffixLength + 1);
                    }
                }
            }
            return newTdsCode;
        }

        /// <summary>
        /// Required to may sure the bearing calculated is within a 360deg range
        /// </summary>
        private static double Addbearingsd(double bs, string[] eachline)
        {
            double ReverseBearing = bs + SurveyFunctions.Survey.DecDeg(Convert.ToDouble(eachline[3].Substring(2)));
            // Brings sums over 360, and negative sums (a backsight circle reading greater than its
            // bearing), back into range with a single step. Values of 720 or more are not corrected.
            if (ReverseBearing > 360)
            {
                ReverseBearing = ReverseBearing - 360;
            }
            else if (ReverseBearing < 0)
            {
                ReverseBearing = ReverseBearing + 360;
            }
            // Returns the bearing in the form produced by Survey.dms, while tNewBearing is kept in
            // decimal degrees.
            return SurveyFunctions.Survey.dms(ReverseBearing);
        }
    }
}
