/*
 * Writes an SDR text file from an MCD file. It derives a fixed-width job name from the path, then
 * adds header records stamped with the current time, using GetMonth for the month. Next comes one
 * coordinate record per point in each layer that is on and passes the system-layer and
 * polyline-control-text checks. The list opens with a start-of-text character, closes with an
 * end-of-text character plus "00000", and goes to FileExist.CheckForFileExist with an "sdr"
 * extension.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using File_MCD;

namespace Utility
{
    class MCDtoSDR
    {
        /// <summary>
        /// Maps 1 to 12 onto upper-case three-letter month abbreviations; any other value gives
        /// "NIL".
        /// </summary>
        internal static string GetMonth(int month)
        {
            switch (month)
            {
                case 1: return "JAN";
                case 2: return "FEB";
                case 3: return "MAR";
                case 4: return "APR";
                case 5: return "MAY";
                case 6: return "JUN";
                case 7: return "JUL";
                case 8: return "AUG";
                case 9: return "SEP";
                case 10: return "OCT";
                case 11: return "NOV";
                case 12: return "DEC";
                default: return "NIL";
            }
        }

        public static void ConverttoSDR(string path)
        {
            // Keeps the path up to the dot before a three-letter extension: "C:\jobs\site.mcd"
            // becomes "C:\jobs\site.", and "sdr" is appended later.
            string outpath = path.Substring(0, (path.Length - 3));
            // Dropping that dot and then the folders leaves the bare name, "site" in the example.
            string filename = outpath.Substring(0, outpath.Length - 1);
            string[] splitname = filename.Split('\\', '/');

            filename = splitname[splitname.Count() - 1];
            // The name field is 16 characters wide: short names are right-padded with spaces,
            // namelen is negative for long ones so the loop does not run, and the Substring cuts
            // those to 16.
            int namelen = 16 - filename.Length;
            for (int count = 0; count < namelen; count++)
            {
                filename += " ";
            }
            filename = filename.Substring(0, 16);
            outpath = outpath + "sdr";

            MCD_Data data = new MCD_Data();
            data.fileName = path;
            data.ReadMCDFile();

            List<string> outfile = new List<string>();
            DateTime timestamp = DateTime.Now;
            outfile.Add("\x02");
            outfile.Add(string.Format("00NMSDR33 V04-04.0000{0:00}-{1}-{2:00} {3:00}:{4:00} 111111", timestamp.Day, GetMonth(timestamp.Month), timestamp.Year % 100, timestamp.Hour, timestamp.Minute));
            outfile.Add(string.Format("10NM{0}121111", filename));
            // These strings have no placeholders, so formatting with an empty argument array
            // leaves them unchanged.
            outfile.Add(string.Format("13CCPlane Curv Crn: Yes", Array.Empty<object>()));
            outfile.Add(string.Format("06NM1.00000000", Array.Empty<object>()));
            foreach (MClayer layer in data.MClayerlist)
            {
                if (layer.on == 'y')
                {
                    if (!MC_Constants.TestSystemLayerName(layer.name))
                    {
                        if (!MC_Constants.IsPolylineControlText(layer.name))
                        {
                            foreach (MCpoint pt in layer.points)
                            {
                                foreach (MCfilept filept in data.MCfileptlist)
                                {
                                    if (filept.ptno == pt.ptno)
                                    {
                                        uint pointNo = filept.ptno;
                                        double east = filept.east;
                                        double north = filept.north;
                                        double height = filept.height;
                                        // A height of exactly -10000.0 is written as 0.0.
                                        if (height == -10000.0)
                                        {
                                            height = 0.0;
                                        }
                                        // Short codes are left-padded with spaces to 16 and long
                                        // ones keep their first 16 characters. The result is
                                        // stored back into the file point, so the MCD_Data entry
                                        // itself changes.
                                        namelen = 16 - filept.code.Length;
                                        if (namelen > 0)
                                        {
                                            for (int count = 0; count < namelen; count++)
                                            {
                                                filept.code = " " + filept.code;
                                            }
                                        }
                                        filept.code = filept.code.Substring(0, 16);
                                        // Point numbers get at least four digits and coordinates
                                        // seven integer and three decimal digits, so point 7 at
                                        // east 1234.5 gives "0007" and "0001234.500".
                                        outfile.Add(string.Format("08CO{0:0000}{1:0000000.000}{2:0000000.000}{3:0000000.000}{4}", pointNo, east, north, height, filept.code));
                                        // Only the first matching file point is written for each
                                        // layer point.
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            outfile.Add(string.Format("\u0003{0}", "00000"));
            FileExist.CheckForFileExist(outpath, outfile);
        }
    }
}
