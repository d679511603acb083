/*
 * Formats survey field observations and instrument setups as report lines. The first two WriteLine
 * overloads turn an observation or a setup into a string array with a fixed column order. They
 * pass that array, with the same type key, to the string-array override, which picks the layout by
 * key, writes through fprintf and counts rows in LineCount. Keys it does not handle go to
 * base.WriteLine. "GPShead" and "sideshot head" write only column titles, while "station" writes
 * its titles and its row together.
 */
namespace DrawTools 
{
   #region USING DIRECTIVES

   using System;
   using ResourcesBase;
   using CommonSettings;
   using JaltaRa;

   #endregion USING DIRECTIVES

   /// <summary>
   /// Summary description for PrintFieldFile.
   /// </summary>
   public class PrintFieldFile : PrintBase
   {
      public PrintFieldFile()
      {
      }

      /// <summary>
      /// Builds the data array for an observation by type; any other type writes nothing. Array
      /// sizes match the indexes the override reads: 5 for "coord check", 6 for "GPS", 9 for
      /// "sideshot" and 3 for "offset".
      /// </summary>
      public void WriteLine(string type, CurrentSettings PgmSet, DataRecorder.Observation obs)
      {
         int i = 0;

         if (type == "coord check")
         {
            string[] data = new string[5];
            data[i++] = obs.targetPointName;
            data[i++] = " ";
            // Each difference is the GPS value minus the check value: east 100.012 against a check
            // of 100.000 gives 0.012 before DistanceText formats it.
            data[i++] = PgmSet.DistanceText(obs.eastGPS - obs.eChk);
            data[i++] = PgmSet.DistanceText(obs.northGPS - obs.nChk);
            data[i++] = PgmSet.DistanceText(obs.heightGPS - obs.hChk);
            WriteLine(type, PgmSet, data);
         }
         else if (type == "GPS")
         {
            string[] data = new string[6];
            data[i++] = obs.targetPointName;
            data[i++] = " ";
            data[i++] = PgmSet.DistanceText(obs.eastGPS - obs.eChk);
            data[i++] = PgmSet.DistanceText(obs.northGPS - obs.nChk);
            data[i++] = PgmSet.DistanceText(obs.heightGPS - obs.hChk);
            // GPS rows add the point code as a sixth column.
            data[i++] = obs.targetPointCode;
            WriteLine(type, PgmSet, data);
         }
         else if (type == "sideshot")
         {
            string[] data = new string[9];
            string mcd = PgmSet.IntegerText(obs.ptno);
            data[i++] = obs.targetPointName;
            // When the field name equals the formatted MCD number, e.g. both "105", the MCD column
            // is left blank.
            if (obs.targetPointName == mcd)
               data[i++] = " ";        // dont allow job points to be the same.
            else
               data[i++] = mcd;
            data[i++] = PgmSet.BearingText(obs.ha);
            data[i++] = PgmSet.BearingText(obs.va);
            data[i++] = PgmSet.DistanceText(obs.sd);
            data[i++] = PgmSet.DistanceText(obs.hd);
            data[i++] = PgmSet.DistanceText(obs.vd);
            data[i++] = PgmSet.DistanceText(obs.prismht);
            // The code and description share one column, joined by a space.
            data[i++] = obs.targetPointCode + " " + obs.targetPointDesc;

            WriteLine(type, PgmSet, data);
         }
         else if (type == "offset")
         {
            string[] data = new string[3];
            // Offsets that SurveyMaths.iszero treats as zero print as a single space, so only
            // non-zero offsets show values.
            if (SurveyMaths.iszero(obs.offsetLeftRight))
               data[i++] = " ";
            else
               data[i++] = PgmSet.DistanceText(obs.offsetLeftRight);
            if (SurveyMaths.iszero(obs.offsetInOut))
               data[i++] = " ";
            else
               data[i++] = PgmSet.DistanceText(obs.offsetInOut);
            if (SurveyMaths.iszero(obs.offsetUpDown))
               data[i++] = " ";
            else
               data[i++] = PgmSet.DistanceText(obs.offsetUpDown);

            WriteLine(type, PgmSet, data);
         }
      }

      /// <summary>
      /// Station row: name, coordinates, height, instrument height, code, backsight and direction,
      /// plus "(new)" when the setup is not already on file.
      /// </summary>
      public void WriteLine(string type, CurrentSettings PgmSet, DataRecorder.InstrumentSetup ins)
      {
         string[] data = new string[9];
         int i = 0;

         data[i++] = ins.pointName;
         data[i++] = PgmSet.CoordinateText(ins.e);
         data[i++] = PgmSet.CoordinateText(ins.n);
         data[i++] = PgmSet.HeightText(ins.h);
         data[i++] = PgmSet.DistanceText(ins.instrumentHeight);
         data[i++] = ins.pointCode;
         data[i++] = ins.backsightName;
         // A zero azimuth is formatted from 0.0000001 instead of 0.
         if (SurveyMaths.iszero(ins.azimuth))
            data[i++] = PgmSet.BearingText(0.0000001);
         else
            data[i++] = PgmSet.BearingText(ins.azimuth);
         if (!ins.AlreadyOnFile)
            data[i++] = "(new)";
         else
            data[i++] = "";

         WriteLine(type, PgmSet, data);
      }

      /// <summary>
      /// Picks the layout by key. Every handled key except "GPShead" adds one to LineCount, and
      /// unhandled keys go to the base WriteLine.
      /// </summary>
      public override void WriteLine(string key, CurrentSettings PgmSet, string[] data)
      {
         switch (key)
         {
            case "job":
            {
               // The job line joins data[0] and data[1] after a "Job:" label.
               fprintf("Job: " + data[0] + " " + data[1]);
               fprintf();LineCount ++;
               break;
            }
            case "station":
            {
               string strtmp;
               // Heading widths. The coordinate labels swap with EastFirst to match the row below.
               string t = "{0,6} {1,10} {2,10} {3,8} {4,5} {5,8} {6,6} {7,12}";
               if (PgmSet.EastFirst)
               {   strtmp = string.Format(t,
                        // 7         1 6        1     27    3 5,8     6  8,12
                     PDN_Resources.GetStringCommon("MCD#"),
                     PDN_Resources.GetStringCommon("East"),
                     PDN_Resources.GetStringCommon("North"),
                     PDN_Resources.GetStringCommon("Height"),
                     PDN_Resources.GetStringCommon("HI"),
                     PDN_Resources.GetStringCommon("Code"),
                     PDN_Resources.GetStringCommon("BS"),
                     PDN_Resources.GetStringCommon("Stn Dir'n")
                     );
               }
               else 
               {
                  strtmp = string.Format(t,
                           // 7         1 6        1     27    3 5,8     6  8,12
                        PDN_Resources.GetStringCommon("MCD#"),
                        PDN_Resources.GetStringCommon("North"),
                        PDN_Resources.GetStringCommon("East"),
                        PDN_Resources.GetStringCommon("Height"),
                        PDN_Resources.GetStringCommon("HI"),
                        PDN_Resources.GetStringCommon("Code"),
                        PDN_Resources.GetStringCommon("BS"),
                        PDN_Resources.GetStringCommon("Stn Dir'n")
                        );
               }
               fprintf();
               fprintf(strtmp);
               fprintf();

               // The setup overload puts east in data[1] and north in data[2]. The first printed
               // coordinate column is data[1] with EastFirst and data[2] without it.
               string north = data[1];
               string east = data[2];

               if (!PgmSet.EastFirst)
               {
                  north = data[2];
                  east = data[1];
               }

               // data[8] holds "(new)" or an empty string, printed as a ninth column that has no
               // heading.
               fprintf(string.Format("{0,6} {1,10} {2,10} {3,8} {4,6} {5,8} {6,6} {7,12} {8,-20}", data[0], north, east, data[3], data[4], data[5], data[6], data[7], data[8]));
               fprintf();LineCount ++;
               break;
            }
            case "sideshot":
            {
               // The code column widens to the trimmed code length when that exceeds 5, so "KERB
               // EDGE" (9 characters) uses "{8,-9}"; otherwise the width is 5.
               string width = "5";
               if (!string.IsNullOrEmpty(data[8]) && (data[8].Trim().Length > 5))
                  width = data[8].Trim().Length.ToString();
               fprintf(string.Format("{0,6} {1,6} {2,8} {3,8} {4,8} {5,8} {6,8} {7,9} {8,-" + width + "}", data[0], data[1], data[2], data[3], data[4], data[5], data[6], data[7], data[8]));
               fprintf();LineCount ++;
               break;
            }
            case "coord check":
            {
               string zfld = PDN_Resources.GetString("Print.Field.Check.Text");
               // data[2] is the east difference and data[3] the north difference, swapped by
               // EastFirst as for stations. The last column is the localised check label followed
               // by the point name.
               string north = data[2];
               string east = data[3];
               if (!PgmSet.EastFirst)
               {
                  north = data[3];
                  east = data[2];
               }
               fprintf(string.Format("{0,6} {1,6} {2,10} {3,10} {4,10} {5,-30} ", data[0], data[1], north, east,data[4],zfld + " " + data[0]));
               fprintf();LineCount ++;
               break;
            }
            case "GPShead":
            {
               string strtmp;
               string t = "{0,6} {1,10} {2,10} {3,8} {4,5} {5,8}";
               if (PgmSet.EastFirst)
               {   strtmp = string.Format(t,
                        // 7         123          26        7    0 4,8  26     8
                     PDN_Resources.GetStringCommon("MCD#"),
                     PDN_Resources.GetStringCommon("East"),
                     PDN_Resources.GetStringCommon("North"),
                     PDN_Resources.GetStringCommon("Height"),
                     PDN_Resources.GetStringCommon("HI"),
                     PDN_Resources.GetStringCommon("Code")
                     );
               }
               else 
               {
                  strtmp = string.Format(t,
                     // 7         123          26        7    0 4,8  26     8
                     PDN_Resources.GetStringCommon("MCD#"),
                     PDN_Resources.GetStringCommon("North"),
                     PDN_Resources.GetStringCommon("East"),
                     PDN_Resources.GetStringCommon("Height"),
                     PDN_Resources.GetStringCommon("HI"),
                     PDN_Resources.GetStringCommon("Code")
                     );
               }
               fprintf();
               fprintf(strtmp);
               fprintf();
               break;
            }
            case "GPS":
            {
               string north = data[2];
               string east = data[3];
               if (!PgmSet.EastFirst)
               {
                  north = data[3];
                  east = data[2];
               }
               fprintf(string.Format("{0,6} {1,6} {2,10} {3,10} {4,10} {5,-30} ", data[0], data[1], north, east,data[4],data[5]));
               fprintf();LineCount ++;
                  break;
            }
            case "offset":
            {
               // The resource string is a format that takes the three offsets; the line is
               // indented by 7 spaces.
               string strtmp = PDN_Resources.GetString("Print.Field.Offset.Text");
               fprintf("       " + string.Format(strtmp, data[0], data[1], data[2]));
               fprintf();LineCount ++;
               break;
            }
            case "sideshot head":
            {
               string strtmp = string.Format("{0,6} {1,06} {2,08} {3,8} {4,8} {5,8} {6,8} {7,9} {8,-12}", 
               PDN_Resources.GetStringCommon("Fld#"), PDN_Resources.GetStringCommon("MCD#"), PDN_Resources.GetStringCommon("HA"), 
               PDN_Resources.GetStringCommon("VA"), PDN_Resources.GetStringCommon("SD"), PDN_Resources.GetStringCommon("HD"), 
               PDN_Resources.GetStringCommon("VD"), PDN_Resources.GetStringCommon("HT"), PDN_Resources.GetStringCommon("Code"));
               fprintf(strtmp);
               fprintf();LineCount ++;
               break;
            }
            default:
            {
               // Any other key falls through to the base class's WriteLine.
               base.WriteLine( key, data );
               break;
            }
         }
      }
   }
}
