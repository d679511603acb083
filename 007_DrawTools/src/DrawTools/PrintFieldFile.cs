/*
 * Formats the lines of a field file report from survey observations and instrument setups. The two
 * typed WriteLine overloads turn an Observation or an InstrumentSetup into an array of
 * preformatted strings, using the current settings for coordinate, height, distance and bearing
 * text. They pass that array to the string-array WriteLine, which picks a layout by key. The
 * position of each value in the array is the contract between the overloads, because each case
 * reads its values by fixed index. Heading cases write captions, data cases write one aligned row
 * and mostly add to LineCount, and unknown keys are handed on.
 */
using System;
using System.Windows.Forms;
using System.Text;
using System.Runtime.InteropServices;

using JaltaRa;


namespace DrawTools
{
    [ComVisible(false)]
    public class PrintFieldFile : PrintBase
    {
        public PrintFieldFile()
        {
        }

        /// <summary>
        /// Builds the array for one observation according to type. A type other than the four
        /// handled here writes nothing.
        /// </summary>
        public void WriteLine(string type,
                              CommonSettings.CurrentSettings PgmSet,
                              JaltaRa.DataRecorder.Observation obs)
        {
			int idx = 0;
			// Coord check values are GPS minus check coordinates, stored as east, north and height
			// at indices 2 to 4. For example, eastGPS 100.020 and eChk 100.000 give 0.020 in the
			// east slot.
			if (type == "coord check")
			{
				string[] strings = new string[5];
				strings[idx++] = obs.targetPointName;
				strings[idx++] = " ";
				strings[idx++] = PgmSet.DistanceText(obs.eastGPS - obs.eChk);
				strings[idx++] = PgmSet.DistanceText(obs.northGPS - obs.nChk);
				strings[idx++] = PgmSet.DistanceText(obs.heightGPS - obs.hChk);
				WriteLine(type, PgmSet, strings);
			}
			else if (type == "GPS")
			{
				// The code goes in slot 5, which the GPS case prints as its last column.
				string[] strings = new string[6];
				strings[idx++] = obs.targetPointName;
				strings[idx++] = " ";
				// The GPS line fills the same three columns as the coord check with the measured
				// coordinates, and adds the point code as a sixth entry.
				strings[idx++] = PgmSet.CoordinateText(obs.eastGPS);
				strings[idx++] = PgmSet.CoordinateText(obs.northGPS);
				strings[idx++] = PgmSet.HeightText(obs.heightGPS);
				strings[idx++] = obs.targetPointCode;
				WriteLine(type, PgmSet, strings);
			}
			else if (type == "sideshot")
			{
				string[] strings = new string[9];
				string ptno = PgmSet.IntegerText(obs.ptno);
				strings[idx++] = obs.targetPointName;
				// The second column stays blank when the point name already equals the formatted
				// point number, so the number isn't shown twice.
				if (obs.targetPointName == ptno)
					strings[idx++] = " ";
				else
					strings[idx++] = ptno;
				strings[idx++] = PgmSet.BearingText(obs.ha);
				strings[idx++] = PgmSet.BearingText(obs.va);
				strings[idx++] = PgmSet.DistanceText(obs.sd);
				strings[idx++] = PgmSet.DistanceText(obs.hd);
				strings[idx++] = PgmSet.DistanceText(obs.vd);
				strings[idx++] = PgmSet.DistanceText(obs.prismht);
				// Code and description share the last slot, which the sideshot case prints
				// left-aligned.
				strings[idx++] = obs.targetPointCode + " " + obs.targetPointDesc;
				WriteLine(type, PgmSet, strings);
			}
			else if (type == "offset")
			{
				// Each offset that iszero treats as zero prints as a blank, so only the offset
				// components actually used show.
				string[] strings = new string[3];
				if (SurveyMaths.iszero(obs.offsetLeftRight))
					strings[idx++] = " ";
				else
					strings[idx++] = PgmSet.DistanceText(obs.offsetLeftRight);
				if (SurveyMaths.iszero(obs.offsetInOut))
					strings[idx++] = " ";
				else
					strings[idx++] = PgmSet.DistanceText(obs.offsetInOut);
				if (SurveyMaths.iszero(obs.offsetUpDown))
					strings[idx++] = " ";
				else
					strings[idx++] = PgmSet.DistanceText(obs.offsetUpDown);
				WriteLine(type, PgmSet, strings);
			}
        }

        public void WriteLine(string type,
                              CommonSettings.CurrentSettings PgmSet,
                              JaltaRa.DataRecorder.InstrumentSetup ins
                             )

        {
            // Array order is name, east, north, height, instrument height, code, backsight,
            // azimuth and new-marker. The station case reads them by these indices.
            string[] strings = new string[9];
            int idx = 0;

            strings[idx++] = ins.pointName;
            strings[idx++] = PgmSet.CoordinateText(ins.e);
            strings[idx++] = PgmSet.CoordinateText(ins.n);
            strings[idx++] = PgmSet.HeightText(ins.h);
            strings[idx++] = PgmSet.DistanceText(ins.instrumentHeight);
            strings[idx++] = ins.pointCode;
            strings[idx++] = ins.backsightName;
            // A zero azimuth is formatted from a tiny positive value instead of from zero itself.
            if (SurveyMaths.iszero(ins.azimuth))
                strings[idx++] = PgmSet.BearingText((double)0.0000001);
            else
                strings[idx++] = PgmSet.BearingText(ins.azimuth);

            // (new) marks a setup that was not already on file. Otherwise the last slot is empty.
            if (!ins.AlreadyOnFile)
                strings[idx++] = "(new)";
            else
                strings[idx++] = "";

            WriteLine(type,  PgmSet, strings);

        }


        /// <summary>
        /// Each case reads data by fixed index, so the array must hold as many entries as that case
        /// uses: nine for station and sideshot, six for GPS, five for coord check.
        /// </summary>
        public override void WriteLine(string key,
                              CommonSettings.CurrentSettings PgmSet,
                              string[] data)
        {
            string line;

            switch (key)
            {
                case "job":
                    line =  "Job: " + data[0] + " " + data[1];
                    // LineCount rises once for each data row and once for the sideshot heading,
                    // but not for the GPShead heading.
                    fprintf(line); fprintf(); LineCount++;
                    break;

                case "station":
                    string headings1 = string.Format(
                       "{0,6} {1,10} {2,10} {3,8} {4,5} {5,8} {6,6} {7,12}"
                       , ResourcesBase.PDN_Resources.GetStringCommon("MCD#")
                       , ResourcesBase.PDN_Resources.GetStringCommon("North")
                       , ResourcesBase.PDN_Resources.GetStringCommon("East")
                       , ResourcesBase.PDN_Resources.GetStringCommon("Height")
                       , ResourcesBase.PDN_Resources.GetStringCommon("HI")
                       , ResourcesBase.PDN_Resources.GetStringCommon("Code")
                       , ResourcesBase.PDN_Resources.GetStringCommon("BS")
                       , ResourcesBase.PDN_Resources.GetStringCommon("Stn Dir'n")
                       );

                    // The default heading lists North first, and EastFirst rebuilds it with East
                    // first. The row below swaps data[1] and data[2] to match whichever order the
                    // heading has.
                    if (PgmSet.EastFirst)
                        headings1 = string.Format(
                           "{0,6} {1,10} {2,10} {3,8} {4,5} {5,8} {6,6} {7,12}",
                           ResourcesBase.PDN_Resources.GetStringCommon("MCD#"), 
                           ResourcesBase.PDN_Resources.GetStringCommon("East"), 
                           ResourcesBase.PDN_Resources.GetStringCommon("North"), 
                           ResourcesBase.PDN_Resources.GetStringCommon("Height"),
                           ResourcesBase.PDN_Resources.GetStringCommon("HI"), 
                           ResourcesBase.PDN_Resources.GetStringCommon("Code"), 
                           ResourcesBase.PDN_Resources.GetStringCommon("BS"), 
                           ResourcesBase.PDN_Resources.GetStringCommon("Stn Dir'n"));
                    fprintf(); fprintf(headings1); fprintf();

					string east, north;
					east = data[1];
				    north = data[2];
				    if (!PgmSet.EastFirst)
				    {
				        east = data[2];
				        north = data[1];
				    }
				    fprintf(string.Format("{0,6} {1,10} {2,10} {3,8} {4,6} {5,8} {6,6} {7,12} {8,-20}"
				                          , data[0]
				                          , east
				                          , north
				                          , data[3]
				                          , data[4]
				                          , data[5]
				                          , data[6]
				                          , data[7]
				                          , data[8]
				                         ));
                    fprintf(); LineCount++;
                    break;

                case "sideshot head":
                    fprintf(string.Format(
                       "{0,6} {1,06} {2,08} {3,8} {4,8} {5,8} {6,8} {7,9} {8,-12}"
                       , ResourcesBase.PDN_Resources.GetStringCommon("Fld#")
                       , ResourcesBase.PDN_Resources.GetStringCommon("MCD#")
                       , ResourcesBase.PDN_Resources.GetStringCommon("HA")
                       , ResourcesBase.PDN_Resources.GetStringCommon("VA")
                       , ResourcesBase.PDN_Resources.GetStringCommon("SD")
                       , ResourcesBase.PDN_Resources.GetStringCommon("HD")
                       , ResourcesBase.PDN_Resources.GetStringCommon("VD")
                       , ResourcesBase.PDN_Resources.GetStringCommon("HT")
                       , ResourcesBase.PDN_Resources.GetStringCommon("Code")));
                    fprintf(); LineCount++;
                    break;

                case "sideshot":
                    // The code column width is spliced into the format string. With the default of
                    // 5, the last placeholder reads {8,-5}, which is left-aligned.
                    string length = "5";
                    if (string.IsNullOrEmpty(data[8]) && data[8].Trim().Length > 5)
                    {
                        int i = data[8].Trim().Length;
                        length = i.ToString();
                    }
                    fprintf(string.Format("{0,6} {1,6} {2,8} {3,8} {4,8} {5,8} {6,8} {7,9} {8,-" + length + "}"
                              , data[0]
                              , data[1]
                              , data[2]
                              , data[3]
                              , data[4]
                              , data[5]
                              , data[6]
                              , data[7]
                              , data[8]
                     ));

                     fprintf(); LineCount++;
                     break;

                case "coord check":
                     string strOK = ResourcesBase.PDN_Resources.GetString("Print.Field.Check.Text");
                     string checkFirst = data[2];
                     string checkSecond = data[3];
                     // The two coordinate differences are swapped in the same way as the station
                     // row, so their order follows the EastFirst setting.
                     if (!PgmSet.EastFirst)
                     {
                         checkFirst = data[3];
                         checkSecond = data[2];
                     }
                     fprintf(string.Format("{0,6} {1,6} {2,10} {3,10} {4,10} {5,-30} "
                              , data[0]
                              , data[1]
                              , checkFirst
                              , checkSecond
                              , data[4]
							  , strOK + " " + data[0]
                     ));

                     fprintf(); LineCount++;
                    break;

                case "GPShead":
                    string heading2 = string.Format(
                       "{0,6} {1,10} {2,10} {3,8} {4,5} {5,8}"
                       , ResourcesBase.PDN_Resources.GetStringCommon("MCD#")
                       , ResourcesBase.PDN_Resources.GetStringCommon("North")
                       , ResourcesBase.PDN_Resources.GetStringCommon("East")
                       , ResourcesBase.PDN_Resources.GetStringCommon("Height")
                       , ResourcesBase.PDN_Resources.GetStringCommon("HI")
                       , ResourcesBase.PDN_Resources.GetStringCommon("Code")
                       );

                    if (PgmSet.EastFirst)
                        heading2 = string.Format(
                           "{0,6} {1,10} {2,10} {3,8} {4,5} {5,8}",
                           ResourcesBase.PDN_Resources.GetStringCommon("MCD#"),
                           ResourcesBase.PDN_Resources.GetStringCommon("East"),
                           ResourcesBase.PDN_Resources.GetStringCommon("North"),
                           ResourcesBase.PDN_Resources.GetStringCommon("Height"),
                           ResourcesBase.PDN_Resources.GetStringCommon("HI"),
                           ResourcesBase.PDN_Resources.GetStringCommon("Code"));

                    fprintf(); fprintf(heading2); fprintf();
                    break;

                case "GPS":
					string first = data[2];
					string second = data[3];
					if (!PgmSet.EastFirst)
					{
						first = data[3];
						second = data[2];
					}
                   fprintf(string.Format("{0,6} {1,6} {2,10} {3,10} {4,10} {5,-30} "
                               , data[0]
                               , data[1] // Whether MCD# or Fld
                               , first
                               , second
                               , data[4] // Height
                               , data[5] // Code
                     ));
                    fprintf(); LineCount++;
                    break;

                case "offset":
					// The offset layout comes from a resource string that is filled from data[0]
					// to data[2] and indented by seven spaces.
					string off = ResourcesBase.PDN_Resources.GetString("Print.Field.Offset.Text");
                    fprintf("       " + string.Format(off
                              , data[0]
                              , data[1]
                              , data[2]));
                    fprintf(); LineCount++;
                    break;

				default:
					// Keys without a case here go to the two-argument WriteLine with the same
					// data.
					WriteLine(key, data);
					break;
            }
        }
    }
}
