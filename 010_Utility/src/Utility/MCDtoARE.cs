/*
 * Converts an MCD file into a Geodimeter/Trimble area setout list. It loads the data, then walks
 * every layer that is switched on, fails MC_Constants.TestSystemLayerName and is not polyline
 * control text. For each of that layer's points it looks up file points with the same number. Each
 * match adds a block of numbered key=value lines to the list and an echo line to the text box, and
 * the finished list goes to FileExist.CheckForFileExist under a path ending in "are".
 */
using System;
using System.Collections.Generic;
using File_MCD;

namespace Utility
{
    class MCDtoARE
    {
        public static void ConverttoARE(string path, System.Windows.Forms.TextBox tb)
        {
            MCD_Data data = new MCD_Data();
            data.fileName = path;
            data.ReadMCDFile();

            string crlf = Environment.NewLine;
            // Clearing first means the box shows only this conversion's listing.
            tb.Text = string.Empty;                
            tb.AppendText("GEODIMETER/TRIMBLE AREA Setout FILE" + crlf);
            List<string> outfile = new List<string>();

            string line;
            // Backslash and slash separate the folders, so the file name field holds just the last
            // path segment.
            string[] textSplit = path.Split('\\', '/');
            // For "C:\jobs\site.mcd" this gives "15=site.mcd", which is always the first line of
            // the list.
            line = "15=" + textSplit[textSplit.Length - 1];
            outfile.Add(line);

            string ptNo;
            string east;
            string north;
            string height;

            foreach (MClayer layer in data.MClayerlist)
            {
                if(layer.on == 'y')
                {
                    if (!MC_Constants.TestSystemLayerName(layer.name))
                    {
                        if (!MC_Constants.IsPolylineControlText(layer.name))
                        {
                            tb.AppendText(crlf + "Points in Layer " + layer.name + crlf);
                            foreach (MCpoint pt in layer.points)
                            {
                                // There is no break, so a point number present more than once in
                                // MCfileptlist yields one block per copy.
                                foreach (MCfilept filept in data.MCfileptlist)
                                {
                                    if (filept.ptno == pt.ptno)
                                    {
                                        ptNo = Convert.ToString(filept.ptno);
                                        line = "5=" + ptNo;
                                        outfile.Add(line);
                                        line = "4= " + filept.code;
                                        outfile.Add(line);
                                        // Math.Round to four places rounds halves to even by
                                        // default; 1.23456 gives "38= 1.2346", with the space
                                        // coming from the prefix.
                                        double dRounded = Math.Round(filept.east, 4);
                                        east = " " + Convert.ToString(dRounded);
                                        line = "38=" + east;
                                        outfile.Add(line);

                                        dRounded = Math.Round(filept.north, 4);
                                        north = " " + Convert.ToString(dRounded);
                                        line = "37=" + north;
                                        outfile.Add(line);

                                        dRounded = Math.Round(filept.height, 4);
                                        height = " " + Convert.ToString(dRounded);
                                        line = "39=" + height;
                                        outfile.Add(line);

                                        tb.AppendText(ptNo + east + north + height + " " + filept.code + crlf);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Cutting the last three characters swaps the extension, so "C:\jobs\site.mcd" becomes
            // "C:\jobs\site.are".
            FileExist.CheckForFileExist(path.Substring(0, (path.Length - 3)) + "are", outfile);
        }
    }
}
