/*
 * Converts an MCD file into a Leica GSI setout file. It visits each layer that is on and passes
 * the system-layer and polyline-control-text checks, and matches that layer's points to file
 * points by number. trimNumber and then sixteen turn each coordinate into a signed field of
 * sixteen digits. Each match adds one output line and echoes its point number to the text box, and
 * the lines go to FileExist.CheckForFileExist with a "gsi" extension.
 */
using System;
using System.Collections.Generic;
using File_MCD;

namespace Utility
{
    class MCDtoGSI
    {
        public static void ConverttoGSI(string path, System.Windows.Forms.TextBox tb)
        {
            MCD_Data data = new MCD_Data();
            data.fileName = path;
            data.ReadMCDFile();
            
            string crlf = Environment.NewLine;
            tb.Text = string.Empty;                
            tb.AppendText("LEICA Setout FILE" + crlf);
            List<string> outfile = new List<string>();

            string line;
            string ptNo;
            string east;
            string north;
            string height;

            foreach (MClayer layer in data.MClayerlist)
            {
                if (layer.on == 'y')
                {
                    if (!MC_Constants.TestSystemLayerName(layer.name))
                    {
                        if (!MC_Constants.IsPolylineControlText(layer.name))
                        {
                            tb.AppendText(crlf + "Points in Layer " + layer.name + crlf);
                            foreach (MCpoint pt in layer.points)
                            {
                                // Without a break, a point number listed more than once in
                                // MCfileptlist gives one line per copy.
                                foreach (MCfilept filept in data.MCfileptlist)
                                {
                                    if (filept.ptno == pt.ptno)
                                    {
                                        tb.AppendText($"{filept.ptno} ");

                                        ptNo = Convert.ToString(filept.ptno);

                                        // Coordinates become whole thousandths, so the written
                                        // fields carry no decimal point.
                                        east = trimNumber(filept.east);
                                        north = trimNumber(filept.north);
                                        height = trimNumber(filept.height);

                                        ptNo = sixteen(ptNo);
                                        east = sixteen(east);
                                        north = sixteen(north);
                                        height = sixteen(height);

                                        // Point 12 at east 100.5 gives "*11....+0000000000000012
                                        // 81..10+0000000000100500" followed by the north and
                                        // height words.
                                        line = "*11...." + ptNo + " 81..10" + east + " 82..10" + north + " 83..10" + height;
                                        outfile.Add(line);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            FileExist.CheckForFileExist(path.Substring(0, (path.Length - 3)) + "gsi", outfile);
        }

        /// <summary>
        /// Multiplies by 1000 and truncates toward zero, dropping digits past the third decimal
        /// instead of rounding: 123.4567 gives "123456" and -2.0009 gives "-2000".
        /// </summary>
        public static string trimNumber(double num)
        {
            num *= 1000;
            num = Math.Truncate(num);
            return Convert.ToString(num);
        }

        /// <summary>
        /// A leading minus is removed before counting, the digits are left-padded with zeros to
        /// sixteen, and an explicit sign goes in front. "-2000" becomes "-0000000000002000"; digits
        /// already sixteen or longer get no padding.
        /// </summary>
        public static string sixteen(string data)
        {
            bool negSpot = false;
            if (data[0] == '-')
            {
                negSpot = true;
                data = data.Substring(1, data.Length - 1);
            }
            string outString = "";
            int charPlace;
            for (charPlace = 0; charPlace < (16 - data.Length); charPlace++)
            {
                outString += "0";
            }
            if (negSpot)
                outString = "-" + outString;
            else
                outString = "+" + outString;
            return outString + data;
        }
    }
}
