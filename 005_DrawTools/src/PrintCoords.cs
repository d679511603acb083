/*
 * Prints a coordinate report for MCD drawing data. The report has three parts: a table of point
 * coordinates that also lists co-located points, then one section per collected layer name, then a
 * polyline summary table. PrintSelected gathers layer names, point numbers and entity IDs from
 * visible user layers and passes them to Print. Print reads the points, layers and texts from the
 * MCDManager and writes everything through fprintf. The three SortedLists are the only state
 * passed between the two methods, and the ids list decides which layer items appear.
 */
namespace DrawTools 
{
   #region USING DIRECTIVES

   using System;
   using ResourcesBase;
   using CommonSettings;
   using System.Collections;
   using ControlBase;
   using File_MCD;
   using JaltaRa;
   using System.Runtime.InteropServices.ComTypes;
   using System.Linq;

   #endregion USING DIRECTIVES

   /// <summary>
   /// Summary description for PrintCoords.
   /// </summary>
   public class PrintCoords : PrintBase
   {
      public PrintCoords()
      {
      }

      /// <summary>
      /// Gathers what to print. Each non-deleted entity on a visible valid user layer qualifies
      /// when it is selected, or always when allPoints is true. A qualifying entity contributes its
      /// ID, its point numbers and its layer's cleaned name. SortedList keys remove duplicates and
      /// keep point numbers ascending: entities using points 7,3 and 3,9 leave keys 3,7,9.
      /// </summary>
      public void PrintSelected(bool allPoints, CurrentSettings PgmSet, LayerManager layerMng,File_MCD.MCDManager mcd)
      {
         // Maps each point number to true. Only the keys matter, and they fix the row order of the
         // coordinate table.
         SortedList pts = new SortedList();        // internal list
         // Holds entity IDs. Print writes a layer's points, lines, arcs and texts only when their
         // ID is listed here.
         SortedList ids = new SortedList();        //    "        "
         // Names go through CStools.GetValidName before becoming keys, and Print looks MCD layers
         // up by that cleaned form.
         SortedList layerNames = new System.Collections.SortedList(100);

         // A null layer collection leaves all three lists empty, so Print writes the point heading
         // with no rows and skips the per-layer section.
         if (layerMng.TheLayers != null)
         {
            foreach (Layer lay in layerMng.TheLayers)
            {
               // done1 limits the name lookup to the first qualifying entity of each layer; a
               // layer with no qualifying entity adds no name.
               bool done1 = false;

               if (!lay.IsVisibleValidUserLayer) continue;

               foreach (Entity entity in lay.Items)
               {
                  if (entity != null && !entity.Deleted && (entity.Selected || allPoints))
                  {
                     if (!ids.ContainsKey(entity.ID)) ids.Add(entity.ID,true);

                     if (!done1)
                     {
                        string layerName = CStools.GetValidName(lay.LayerName);
                        if (!layerNames.ContainsKey(layerName))
                        {
                           layerNames.Add(layerName,true);
                        }
                     }
                     done1 = true;

                     // Every point number the entity references is added once; numbers already
                     // present from other entities are skipped by the ContainsKey check.
                     uint[] pointNumbers = entity.GetAllPointNos();

                     foreach (uint no in pointNumbers)
                     {
                        if (!pts.ContainsKey(no)) pts.Add(no,true);
                     }
                  }
               }
            }
         }
         Print(layerNames,pts,ids,PgmSet,layerMng,mcd);
      }

      /// <summary>
      /// Writes the report in three passes: the point table from pts, the details for each name in
      /// layerNames, and a polyline summary when stringList is set. Point data and layer contents
      /// come from mcdMng. layerMng is consulted only for polyline layers, matched by ID, to get
      /// start/end points and full string names.
      /// </summary>
      protected void Print(SortedList layerNames,SortedList pts,SortedList ids, CurrentSettings PgmSet, LayerManager layerMng, File_MCD.MCDManager mcdMng)
      {
         int iLayer;
         int i;
         int numLayer = 0;
         // Localised words reused later: on/off fill the bold, italic and underline columns, and
         // NONE marks empty sections.
         string on = PDN_Resources.GetStringCommon("on");
         string off = PDN_Resources.GetStringCommon("off");
         string none = PDN_Resources.GetStringCommon("NONE");
         // Section suffixes chosen per layer: ptsJob for polyline layers, ptsLyr for all others.
         string ptsLyr = PDN_Resources.GetString("Print.Coords.inthislayer.Text");
         string ptsJob = PDN_Resources.GetString("Print.Coords.inthispolyline.Text");

         // The colour list is loaded once here and queried with each layer's colour value below; a
         // colour with no record prints as "0".
         ListColourSelectionManager CLRList = new ListColourSelectionManager();
         CLRList.LoadList(null);

         string pointTitle;

         string t;
         // Heading column widths. The coordinate labels swap with EastFirst so the heading matches
         // the data rows.
         t = "{0,-12} {1,-12} {2,-11}{3,-7}{4,-6}{5,-10}{6,21} {7,-5}";
         if (PgmSet.EastFirst) 
            pointTitle = string.Format(t,
                 // 7         123456666666667777
               PDN_Resources.GetStringCommon("Point"),
               PDN_Resources.GetStringCommon("East"),
               PDN_Resources.GetStringCommon("North"),
               PDN_Resources.GetStringCommon("Height"),
               PDN_Resources.GetStringCommon("Cont"),
               PDN_Resources.GetStringCommon("Code"),
               PDN_Resources.GetStringCommon("Duplicates"),
               PDN_Resources.GetStringCommon("2D")
               );
         else pointTitle = string.Format(t,
                 // 7         123456666666667777
               PDN_Resources.GetStringCommon("Point"),
               PDN_Resources.GetStringCommon("North"),
               PDN_Resources.GetStringCommon("East"),
               PDN_Resources.GetStringCommon("Height"),
               PDN_Resources.GetStringCommon("Cont"),
               PDN_Resources.GetStringCommon("Code"),
               PDN_Resources.GetStringCommon("Duplicates"),
               PDN_Resources.GetStringCommon("2D")
               );
         fprintf(pointTitle);
         fprintf();

         // north and east are column slots rather than axes: north is printed in the first
         // coordinate column, so with EastFirst it holds the east value.
         string north = "";
         string east = "";
         bool done = false;  //7654321
         uint lastPtNo = 0;

         // Points print in ascending number order; a number for which mcdMng returns no file point
         // produces no output.
         for (i = 0; i < pts.Count; i++)
         {
            uint ptNo = (uint)pts.GetKey(i);

            if (ptNo != lastPtNo)
            {
               lastPtNo = ptNo;
               File_MCD.MCfilept pt = mcdMng.GetFilePoint(ptNo);

               if (pt != null)
               {
                  // Example: a point at east 1000, north 2000 prints 1000 first when EastFirst is
                  // set, and 2000 first otherwise.
                  if (PgmSet.EastFirst) 
                  {
                     north = PgmSet.CoordinateText(pt.east);
                     east = PgmSet.CoordinateText(pt.north);
                  }
                  else
                  {
                     east = PgmSet.CoordinateText(pt.east);
                     north = PgmSet.CoordinateText(pt.north);
                  }
                  string heightText = PgmSet.HeightText((double)pt.height);
                  // Row layout: number right-aligned in 7, the two coordinates in 12 each, height
                  // in 10, then cont and code. Duplicates found below are written before the
                  // closing fprintf() of the row.
                  fprintf(string.Format("{0,7} {1,12} {2,12} {3,10}  {4}   {5,-20}", ptNo, north,east, heightText, pt.cont, pt.code));

                  if (!done)
                  {
                     // Scans every point in the file for others that SurveyMaths.issamepoint
                     // treats as equal in both east and north. Height is not compared, and the
                     // point itself is excluded by number.
                     System.Collections.IEnumerator iEn = mcdMng.GetMCPointEnum();
                     // ct is tested after each step, so the scan stops once ct reaches 11. A
                     // position shared by 15 other points lists only the first 11 found.
                     int pt_ct = 10;   // Cutoff for locating points in same pos as this one.
                     int ct = 0;
                     MCfilept p = iEn.MoveNext() ? (MCfilept)iEn.Current : null;

                     while (p != null)
                     {
                        if (ptNo != p.ptno)
                           if ((SurveyMaths.issamepoint(pt.east, p.east)) && (SurveyMaths.issamepoint(pt.north, p.north)))
                           {
                              // Each match shows its point number and formatted height in
                              // brackets.
                              fprintf(string.Format(" ({0,7}{1,12})",p.ptno,PgmSet.HeightText(p.height)));
                              ct++;
                           }
                        p = iEn.MoveNext() ? (MCfilept)iEn.Current : null;

                        if (ct > pt_ct) break;
                     }
                  }
                  fprintf();
               }
            }
         }

         // Second pass. Each collected name can yield several MCD layers: the inner loop starts
         // with GetLayer(layerName) and continues with GetLayer(layerName, lyr.ID) until that
         // returns null.
         numLayer = layerNames.Keys.Count;
         iLayer = 0;

         while (iLayer < numLayer && numLayer > 0)
         {
            string layerName = (string)layerNames.GetKey(iLayer);
            iLayer++;

            File_MCD.MClayer lyr = mcdMng.GetLayer(layerName);
            while (lyr != null)
            {
               bool typ;
               bool usaves = false;
               string lineStyleName = "SOLID";
               ListEntityBase lstBase;
               string strColourRec;

               // ltype 0 keeps "SOLID"; other values are one-based, so ltype 3 reads linestyle
               // index 2. A missing symbol also keeps "SOLID".
               if (lyr.ltype > 0)
               {
                  File_MCD.MCsymbol symbol = mcdMng.GetLinestyle(lyr.ltype - 1);
                  if (symbol != null) lineStyleName = symbol.name;
               }

               lstBase = CLRList.ReadRecord(lyr.colour);

               strColourRec = "0";
               if (lstBase != null) strColourRec = lstBase.LongName;

               fprintf();
               fprintf("");
               // Layer attribute line: parent name, on flag and annotation flag as Y/N, colour
               // name, line style, width to two decimals, plot and breakline values.
               fprintf(string.Format("Lyr {0,-20} On {1} Colour {2} Linetype {3} Width {4,4:f2} Plot {5} BreakLines {6} Annotate {7}", lyr.parentname, lyr.IsOn ? "Y" : "N", strColourRec, lineStyleName, lyr.lwidth, lyr.plot, lyr.breakline, lyr.IsAnnotation ? "Y" : "N"));
               fprintf();

               // A layer whose name marks a polyline gets control-text details and ptsJob wording.
               // Setting stringList here turns on the summary pass at the end.
               typ = File_MCD.MC_Constants.IsPolyline(lyr.name);
               if (typ) 
                  stringList = true;

               // A polyline layer whose name equals its parent name gets the plain points heading
               // instead of control details.
               if ((typ) && (lyr.parentname != lyr.name))
               {
                  // The short polyline name is the attribute part of the layer name with a leading
                  // "000" removed, e.g. "000123" becomes "123".
                  string polyname = File_MCD.MC_Constants.GetTextAttribute(lyr.name);
                  if (polyname.StartsWith("000")) polyname = polyname.Substring(3);
                  string polynameLong = polyname;
                  // The drawing layer with the same ID supplies the start/end text and the full
                  // unique name. Without one, start_end stays empty and the short name is used.
                  Layer lay = layerMng.GetLayerByID(lyr.ID);
                  string start_end = "";
                  bool done1=false;

                  if (lay != null) 
                  {
                     start_end = lay.GetStartEndPoints();
                     polynameLong = lay.GetUniqueFullStringName();
                  }

                  // sortedStrings orders the control texts for printing. Keys 100+, 200+, 300+ and
                  // 400+ group name, type, layer and attribute entries. The shared string_ind
                  // keeps keys distinct and in file order: a name, then a type, then a layer text
                  // get 101, 202 and 303.
                  sortedStrings.Clear();
                  int string_ind = 1;

                  try
                  {
                     foreach(MCtext txt in lyr.texts)
                     {
                        string _control_text;
                        // Only polyline control texts are used. Their full key picks the entry
                        // kind, and the localised label comes from the attribute key.
                        if (File_MCD.MC_Constants.IsPolylineControlText(txt.str))
                        {
                           string key = File_MCD.MC_Constants.GetTextAttributeFullKey(txt.str);

                           _control_text = PDN_Resources.GetStringCommon(File_MCD.MC_Constants.GetAttributeKey(txt.str));

                           switch (key)
                           {
                              case "__PN__":
                              {
                                 // When the text carries more than the bare "__PN__" key, its own
                                 // attribute prints with the short name in brackets. A bare key
                                 // falls back to polynameLong and sets done1.
                                 if (key != txt.str)     // only use the valid polylinename in the new data format.
                                 {
                                    sortedStrings.Add(100+string_ind++,_control_text + ":\t " + File_MCD.MC_Constants.GetTextAttribute(txt.str) + " (" + polyname + ")");
                                    break;
                                 }
                                 sortedStrings.Add(100+string_ind++,_control_text + ":\t " + polynameLong);
                                 done1 = true;
                                 break;
                              }
                              case "__PT__":
                              {
                                 sortedStrings.Add(200+string_ind++,_control_text + ":\t " + File_MCD.MC_Constants.GetTextAttribute(txt.str));
                                 // A type that names a polyline table sets usaves. That drops any
                                 // "__PC__" texts that come after it and the closing "From - To"
                                 // line.
                                 usaves = File_MCD.MC_Constants.IsPolylineTable(File_MCD.MC_Constants.GetTextAttribute(txt.str));
                                 break;
                              }
                              case "__PL__":
                              {
                                 sortedStrings.Add(300+string_ind++,_control_text + ":\t " + File_MCD.MC_Constants.GetTextAttribute(txt.str));
                                 break;
                              }
                              case "__PC__":
                              {
                                 if (!usaves)   // dont print attribs for saved polylines atm, until supported.
                                    sortedStrings.Add(400+string_ind++,_control_text + ":\t " + File_MCD.MC_Constants.GetTextAttribute(txt.str));
                                 break;
                              }
                              default:
                                 break;
                           }
                        }
                     }
                  }
                  catch
                  {
                     // An exception while reading the texts adds one error line under key 99,
                     // which sorts before every other entry. Entries added before the failure
                     // still print.
                     sortedStrings.Add(99,"Error in Printing String details ! ");
                  }

                  // Entries print in ascending key order, each on its own line.
                  foreach (int _order in sortedStrings.Keys)
                  {
                     if (done1 && _order == 2) continue;
                     fprintf();
                     fprintf((string)sortedStrings[_order]);
                  }
                  sortedStrings.Clear();
                  fprintf();
                  if (!usaves) fprintf(PDN_Resources.GetStringCommon("From - To") + ":\t " + start_end);
               }
               else
               {
                  // Non-polyline layers, and polylines named like their parent, get only the
                  // points heading.
                  fprintf(PDN_Resources.GetStringCommon("Points") + " " + ptsLyr);
                  fprintf();
               }

               // i counts numbers in the current group; a point is written only when its entity ID
               // is in ids.
               i = 0;
               foreach (File_MCD.MCpoint pt in lyr.points)
               {
                  if (ids != null && ids.ContainsKey(pt.ID))
                  {
                     // When the count reaches 15, fprintf("") is emitted and the count restarts at
                     // 1, so each group holds 15 numbers.
                     if (i++ == 15) { fprintf(""); i = 1; };
                     // Field width grows with the number: 1234 takes 5 characters, 12345 takes 6,
                     // 123456 takes 7.
                     if (pt.ptno < 10000) fprintf(string.Format("{0,5}", pt.ptno));
                     else if ((pt.ptno > 9999) && (pt.ptno < 100000)) fprintf(string.Format("{0,6}", pt.ptno));
                     else if ((pt.ptno > 99999) && (pt.ptno < 1000000)) fprintf(string.Format("{0,7}", pt.ptno));
                     else if ((pt.ptno > 999999) && (pt.ptno < 10000000)) fprintf(string.Format("{0,8}", pt.ptno));
                  }
               }

               fprintf();

               // The empty-section message uses the same polyline/layer suffix choice as the
               // section headings.
               if (lyr.lines.Count == 0)
               {
                  fprintf(PDN_Resources.GetStringCommon("Lines") + " " + (typ ? ptsJob : ptsLyr) + " " + none);
               }
               else
               {
                  fprintf();
                  fprintf(PDN_Resources.GetStringCommon("Lines") + " " + (typ ? ptsJob : ptsLyr) + PDN_Resources.GetString("Print.Coords.Lines.Text"));
                  fprintf();
               }

               i = 0;
               foreach (File_MCD.MCline line in lyr.lines)
               {
                  if (ids != null && ids.ContainsKey(line.ID))
                  {
                     if (i++ == 7) { fprintf(""); i = 1; };
                     // Pairs with either end above 9999 use width 5 for both numbers, others width
                     // 4, so 12 to 345 prints "(  12, 345)". Groups hold 7 pairs, counted like the
                     // points.
                     if (line.from > 9999 || line.topt > 9999) fprintf(string.Format("({0,5},{1,5})", line.from, line.topt));
                     else if (line.from > 99999 || line.topt > 99999) fprintf(string.Format("({0,6},{1,6})", line.from, line.topt));
                     else fprintf(string.Format("({0,4},{1,4})", line.from, line.topt));
                  }
               }
               // Resetting i gives arcs a fresh group count.
               i = 0;
               fprintf();

               if (lyr.arcs.Count == 0)
               {
                  fprintf(PDN_Resources.GetStringCommon("Arcs") + "  " + (typ ? ptsJob : ptsLyr) + " " + none);
               }
               else
               {
                  fprintf();
                  fprintf(PDN_Resources.GetStringCommon("Arcs") + " " + (typ ? ptsJob : ptsLyr) + PDN_Resources.GetString("Print.Coords.Arcs.Text"));
               }

               foreach (File_MCD.MCarc arc in lyr.arcs)
               {
                  if (ids != null && ids.ContainsKey(arc.ID))
                  {
                     // Arcs are grouped 5 at a time, and each arc is also preceded by fprintf("").
                     // Each arc shows its from, to and centre point numbers, using the same width
                     // rule as lines.
                     if (i++ == 5) { fprintf(""); i = 1; };
                     fprintf("");
                     if (arc.from > 9999 || arc.topt > 9999 || arc.centre > 9999) fprintf(string.Format("({0,5},{1,5},{2,5})", arc.from, arc.topt, arc.centre));
                     else if (arc.from > 99999 || arc.topt > 99999 || arc.centre > 99999) fprintf(string.Format("({0,6},{1,6},{2,6})", arc.from, arc.topt, arc.centre));
                     else fprintf(string.Format("({0,4},{1,4},{2,4})", arc.from, arc.topt, arc.centre));
                  }
               }

               fprintf();

               if (lyr.texts.Count == 0)
               {
                  fprintf(PDN_Resources.GetStringCommon("Text") + "  " + (typ ? ptsJob : ptsLyr) + " " + none);
               }
               else
               {
                  // Text table heading. The first column is 60 wide for the string itself, and the
                  // coordinate labels swap with EastFirst as in the point table.
                  t = "{0,-60} {1,12}{2,12} {3,8} {4,-9}{5,-21}{6,-4}{7,-5}{8,-6}{9,-20}";
                  if (PgmSet.EastFirst)
                     pointTitle = string.Format(t,
                           // 7         123456666666667777777777789
                        PDN_Resources.GetString("Print.Coords.Text.Hdr10.Text"),
                        PDN_Resources.GetStringCommon("East"),
                        PDN_Resources.GetStringCommon("North"),
                        PDN_Resources.GetStringCommon("Height"),
                        PDN_Resources.GetStringCommon("Angle"),
                        PDN_Resources.GetStringCommon("Font"),
                        PDN_Resources.GetStringCommon("Bld"),
                        PDN_Resources.GetStringCommon("Ital"),
                        PDN_Resources.GetStringCommon("Under"),
                        PDN_Resources.GetStringCommon("Justification")
                     );
                  else
                     pointTitle = string.Format(t,
                           // 7         123456666666667777777777789
                        PDN_Resources.GetString("Print.Coords.Text.Hdr10.Text"),
                        PDN_Resources.GetStringCommon("North"),
                        PDN_Resources.GetStringCommon("East"),
                        PDN_Resources.GetStringCommon("Height"),
                        PDN_Resources.GetStringCommon("Angle"),
                        PDN_Resources.GetStringCommon("Font"),
                        PDN_Resources.GetStringCommon("Bld"),
                        PDN_Resources.GetStringCommon("Ital"),
                        PDN_Resources.GetStringCommon("Under"),
                        PDN_Resources.GetStringCommon("Justification")
                     );
                  fprintf();
                  fprintf(PDN_Resources.GetStringCommon("Text") + " " + (typ ? ptsJob : ptsLyr));
                  fprintf();
                  fprintf(pointTitle);
                  fprintf();
               }

               foreach (File_MCD.MCtext txt in lyr.texts)
               {
                  if (ids != null && ids.ContainsKey(txt.ID))
                  {
                     if (PgmSet.EastFirst) 
                     {
                        north = PgmSet.CoordinateText(txt.e);
                        east = PgmSet.CoordinateText(txt.n);
                     }
                     else
                     {
                        east = PgmSet.CoordinateText(txt.e);
                        north = PgmSet.CoordinateText(txt.n);
                     }

                     string bold;
                     if (txt.bold) 
                        bold = on; 
                     else bold = off;

                     string italic;
                     if (txt.italic) 
                        italic = on; 
                     else italic = off;

                     string underline;
                     if (txt.underline) 
                        underline = on; 
                     else underline = off;

                     // Rotation is formatted as a bearing; the bold, italic and underline flags
                     // print as the localised on/off words.
                     string bearing = PgmSet.BearingText(txt.rot);
                     string thisstring = txt.str;
                     bool xml = false;

                     // xml set to true skips the table row. Polyline control texts on polyline
                     // layers were already shown in the details above, and hidden XML texts print
                     // in short form below.
                     if ((typ) && (File_MCD.MC_Constants.IsPolylineControlText(txt.str)))
                     {
                        xml = true;
                     }
                     else if (File_MCD.MC_Constants.IsXML(txt.str))
                     {
                        File_MCD.TextXML dtTxt;
                        dtTxt = TextXML.GetTextXML(txt.str);
                        if (dtTxt != null)
                        {
                           thisstring = dtTxt.Dta;
                           // Bit 2048 of texttype marks the text as hidden: the name and data
                           // print on one line tagged "(Hidden)" with no table row. Other XML
                           // texts enter the table as "name, data".
                           if ((txt.texttype & 2048) == 2048)
                           {
                              thisstring = dtTxt.Name + ", " + thisstring + " \t...(Hidden)";
                              fprintf(thisstring);
                              fprintf();
                              xml = true;
                           }
                           else
                              thisstring = dtTxt.Name + ", " + thisstring;
                        }
                     }

                     if (!xml)
                     {
                        // A string longer than 60 characters would push the columns out, so it
                        // prints on its own line and the row follows with an empty text column.
                        if (thisstring.Length > 60)
                        {
                           fprintf(thisstring);
                           fprintf();
                           thisstring = "";
                        }
                        fprintf(string.Format("{0,-60} {1,12} {2,12} {3,6:f1} {4,8} {5,-20} {6,-4} {7,-4} {8,-4} {9,-20}", thisstring, north, east, txt.ht, bearing, txt.font, bold, italic, underline, txt.justify));
                        fprintf();
                     }
                  }
               }
               // Moves to the next MCD layer for this name; null ends the inner loop.
               lyr = mcdMng.GetLayer(layerName, lyr.ID);
            }
         }

         // Summary pass over the same layer names, listing polyline layers only. It runs when
         // stringList is set, which the second pass does on reaching a polyline layer.
         if (stringList)
         {
            numLayer = layerNames.Keys.Count;
            iLayer = 0;

            fprintf();
            fprintf();
            fprintf(" -- Strings/Tables in this job --");
            fprintf();
            fprintf();
            fprintf();
            fprintf("ID      Name            Type            Layer           Start - End Points");
            fprintf();
            fprintf("---------------------------------------------------------------------------------------");
            fprintf();

            while (iLayer < numLayer && numLayer > 0)
            {
               string layerName = (string)layerNames.GetKey(iLayer);
               iLayer++;

               File_MCD.MClayer lyr = mcdMng.GetLayer(layerName);
               while (lyr != null)
               {
                  // A non-polyline layer still advances to the next layer before continuing, so
                  // the loop cannot repeat the same layer.
                  if (!File_MCD.MC_Constants.IsPolyline(lyr.name))
                  {
                     lyr = mcdMng.GetLayer(layerName, lyr.ID);
                     continue;
                  }

                  string polyname = File_MCD.MC_Constants.GetTextAttribute(lyr.name);
                  if (polyname.StartsWith("000")) polyname = polyname.Substring(3);
                  string polynameLong = polyname;
                  string stringName = "";
                  string start_end = "";
                  string polyType = "";

                  Layer lay = layerMng.GetLayerByID(lyr.ID);
                  if (lay != null) 
                  {
                     start_end = lay.GetStartEndPoints();
                     polynameLong = lay.GetUniqueFullStringName();
                  }

                  foreach (MCtext txt in lyr.texts)
                  {
                     if (File_MCD.MC_Constants.IsPolylineControlText(txt.str))
                     {
                        string key = File_MCD.MC_Constants.GetTextAttributeFullKey(txt.str);
                        switch (key)
                        {
                           // Name and type come from the "__PN__" and "__PT__" control texts; when
                           // several exist, the last one read wins.
                           case "__PN__":
                           {
                              if (key != txt.str)     // only use the valid polylinename in the new data format.
                                 stringName = File_MCD.MC_Constants.GetTextAttribute(txt.str);
                              else
                                 stringName = polynameLong;
                              break;
                           }
                           case "__PT__":
                           {
                              polyType = File_MCD.MC_Constants.GetTextAttribute(txt.str);
                              break;
                           }
                           default:
                              break;
                        }
                     }
                  }

                  // Each separator is ",\t". The separator after the string name, type or parent
                  // name gains a second tab when that value is shorter than 8 characters, so type
                  // "Road" is followed by ",\t\t".
                  string[] strings = new string[] { ",\t", ",\t", ",\t", ",\t" };
                  if (stringName.Length < 8) strings[1] += "\t";
                  if (polyType.Length < 8) strings[2] += "\t";
                  if (lyr.parentname.Length < 8) strings[3] += "\t";

                  fprintf(string.Format("{0}{1}{2}{3}{4}{5}{6}{7}{8}", polyname, strings[0],
                                       stringName, strings[1], polyType, strings[2], lyr.parentname, strings[3], start_end));
                  fprintf();
                  lyr = mcdMng.GetLayer(layerName, lyr.ID);
               }
            }
         }
         // The end marker always closes the report, even when every list was empty.
         fprintf();
         fprintf("=== End of Print ===");
         fprintf();
      }
   }
}
