/*
 * Produces a text listing of survey points and of the layers that use them. PrintSelected walks
 * the visible user layers and collects three sorted sets: the IDs of entities that are selected
 * (or all entities), the point numbers those entities reference, and their layer names. It then
 * passes these sets to Print. Print writes a coordinate table with coincident points, then every
 * layer that matches a collected name, showing its attributes, points, lines, arcs and texts
 * filtered by the collected IDs. It finishes with a summary of polyline layers when any were met.
 * PrintLostPoints feeds Print with the manager's lost points and empty name and ID sets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ControlBase;
using CommonSettings;

namespace DrawTools
{
	[ComVisible(false)]
	public class PrintCoords : PrintBase
	{
		public PrintCoords()
		{
		}

		/// <summary>
		/// Gathers the sets that Print needs from layerMng only, with no filtering by point
		/// position. With allPoints false, only selected entities count.
		/// </summary>
		public void PrintSelected(bool allPoints, CurrentSettings PgmSet, LayerManager layerMng, MCDManager mcd)
		{
			// Each SortedList serves as a set: the key is what matters and the value is only a
			// placeholder. As a result, points print in ascending number order and layer names
			// print in sorted order.
			SortedList ids = new SortedList();
			SortedList pts = new SortedList();
			SortedList names = new SortedList(100);

			if (layerMng.TheLayers != null)
			{
				foreach (Layer layer in layerMng.TheLayers)
				{
					// This flag is set after the first qualifying item, so a layer adds its name
					// at most once. A layer with no qualifying items adds no name at all.
					bool bLayerDisplayed = false;
					if (layer.IsVisibleValidUserLayer)
					{
						foreach (Entity item in layer.Items)
						{
							if ((item != null && !item.Deleted && (item.Selected || allPoints)))
							{
								// The ContainsKey checks are needed because SortedList.Add throws
								// on a key that is already present. The same entity, point or name
								// can be met more than once across layers.
								if (!ids.ContainsKey(item.ID))
								{
									ids.Add(item.ID, true);
								}
								if (!bLayerDisplayed)
								{
									// The name is stored in its GetValidName form, and Print later
									// looks layers up in the MCD manager under this form.
									string name = CommonSettings.CStools.GetValidName(layer.LayerName);
									if (!names.ContainsKey(name))
									{
										names.Add(name, true);
									}
								}
								bLayerDisplayed = true;
								// Every point number the entity references is collected, so the
								// coordinate table covers all points the entity uses, not just
								// selected ones.
								foreach (UInt32 ptno in item.GetAllPointNos())
								{
									if (!pts.ContainsKey(ptno))
									{
										pts.Add(ptno, true);
									}
								}
							}
						}
					}
				}
			}

            Print(names, pts, ids, PgmSet, layerMng, mcd);
        }


		/// <summary>
		/// Writes the report in stages. An empty pts gives only the heading rows. An empty
		/// layerNames skips the per-layer section and the summary loop. ids filters which points,
		/// lines, arcs and texts of each listed layer are printed.
		/// </summary>
		protected void Print(SortedList layerNames, SortedList pts, SortedList ids, CurrentSettings PgmSet, LayerManager layerMng, MCDManager mcdMng)
		{

			int i = 0;
			int len = 0;
			int flen = 0;
			string ON =  ResourcesBase.PDN_Resources.GetStringCommon("on");
			string OFF = ResourcesBase.PDN_Resources.GetStringCommon("off");
			string NONE = ResourcesBase.PDN_Resources.GetStringCommon("NONE");                                            

			string inthislayer = ResourcesBase.PDN_Resources.GetString("Print.Coords.inthislayer.Text");
			string inthispolyline = ResourcesBase.PDN_Resources.GetString("Print.Coords.inthispolyline.Text"); 

			
			// Loaded once so that each layer header can turn the layer's colour number into a
			// readable colour name.
			ListColourSelectionManager listColour;
			listColour = new ListColourSelectionManager();
			listColour.LoadList(null);

			// Column widths of the heading only. The data rows use their own format string, so
			// changing one needs a matching change in the other to keep the columns lined up.
			string less = "{0,-12} {1,-12} {2,-11}{3,-7}{4,-6}{5,-10}{6,21} {7,-5}";
			string heading ;
			// EastFirst only swaps the two coordinate captions. The data rows follow the same
			// order through the east/north variable swap below.
			if (PgmSet.EastFirst)
			{
				heading = 
					string.Format(less,
									ResourcesBase.PDN_Resources.GetStringCommon("Point"), 
									ResourcesBase.PDN_Resources.GetStringCommon("East"), 
									ResourcesBase.PDN_Resources.GetStringCommon("North"), 
									ResourcesBase.PDN_Resources.GetStringCommon("Height"), 
									ResourcesBase.PDN_Resources.GetStringCommon("Cont"), 
									ResourcesBase.PDN_Resources.GetStringCommon("Code"),
									ResourcesBase.PDN_Resources.GetStringCommon("Duplicates"),
									ResourcesBase.PDN_Resources.GetStringCommon("2D"));
			}
			else
			{
				heading = 
					string.Format(less,
									ResourcesBase.PDN_Resources.GetStringCommon("Point"),
									ResourcesBase.PDN_Resources.GetStringCommon("North"),
									ResourcesBase.PDN_Resources.GetStringCommon("East"),
									ResourcesBase.PDN_Resources.GetStringCommon("Height"),
									ResourcesBase.PDN_Resources.GetStringCommon("Cont"),
									ResourcesBase.PDN_Resources.GetStringCommon("Code"),
									ResourcesBase.PDN_Resources.GetStringCommon("Duplicates"),
									ResourcesBase.PDN_Resources.GetStringCommon("2D"));
			}

			fprintf(heading);

			fprintf();

			string east = "";
			string north = "";

			bool first = false;
			UInt32 lastpt = 0;
			i = 0;
			{
				while (i < pts.Count)
				{
					UInt32 ptno = (UInt32)pts.GetKey(i);
					if (ptno == lastpt)
					{ }
					else
					{
						lastpt = ptno;
						// A point number with no record in the MCD manager prints nothing, not
						// even a blank line.
						File_MCD.MCfilept p = mcdMng.GetFilePoint(ptno);

						if (p != null)
						{
							if (PgmSet.EastFirst)
							{
								east = PgmSet.CoordinateText(p.east);
								north = PgmSet.CoordinateText(p.north);
							}
							else
							{
								// When north comes first, the values are swapped into the
								// variables. The first column, which is printed from east, then
								// holds the north text, matching the heading.
								north = PgmSet.CoordinateText(p.east);
								east = PgmSet.CoordinateText(p.north);
							}
							string height = PgmSet.HeightText(p.height);

							fprintf(string.Format("{0,7} {1,12} {2,12} {3,10}  {4}   {5,-20}"
													, ptno
													, east
													, north
													, height
													, p.cont
													, p.code));

							// look for duplicates
							if (!first)
							{
								// Scans every MC point for a different point number whose east and
								// north match according to issamepoint. Each match is appended to
								// the current row as point number and height, and the fprintf()
								// after the scan closes the row.
								IEnumerator mci = mcdMng.GetMCPointEnum();
                                File_MCD.MCfilept mcpoint = (mci.MoveNext()) ? (File_MCD.MCfilept)mci.Current : null;

								int maxduplicates = 10;
								int dupcount = 0;

								while (mcpoint != null)
								{
									if (mcpoint.ptno != ptno
										&& JaltaRa.SurveyMaths.issamepoint(p.east, mcpoint.east)
										&& JaltaRa.SurveyMaths.issamepoint(p.north, mcpoint.north))
									{
										fprintf(string.Format(" ({0,7}{1,12})"
																, mcpoint.ptno
																, PgmSet.HeightText(mcpoint.height)));
										dupcount++;
									}
                                    mcpoint = (mci.MoveNext()) ? (File_MCD.MCfilept)mci.Current : null;
                                    // The limit is checked after counting, so up to 11 matches are
                                    // printed before the scan for this point stops.
                                    if (dupcount > maxduplicates)
										break;
								}
							}
							fprintf();
						}
					}
					i++;
				}
			}

			// Now print all the layers, if the point is in the list
			len = layerNames.Keys.Count;
			flen = 0;
			// Names are handled in sorted order. For each name, every layer that GetLayer returns
			// is printed, and the next one is requested with the current layer's ID until null
			// comes back.
			while (flen < len && len > 0)
			{
				string findname = (string)layerNames.GetKey(flen);
				flen++;

				File_MCD.MClayer layer = mcdMng.GetLayer(findname);
				while (layer != null)
				{
					bool exists;
					bool done = false;
					string linetype = "SOLID";
					// A linetype number above zero is looked up at index ltype - 1. Zero, or a
					// style that isn't found, keeps SOLID.
					if (layer.ltype > 0)
					{
						File_MCD.MCsymbol s = mcdMng.GetLinestyle(layer.ltype - 1);
						if (s != null)
						{
							linetype = s.name;
						}
					}
					// The colour falls back to "0" when the colour list has no record for the
					// layer's colour number.
					ListEntityBase item = listColour.ReadRecord(layer.colour);
					string strcolour = "0";
					if (item != null)
					{
						strcolour = item.LongName;
					}
					fprintf();// blank line

					fprintf("");

					fprintf(string.Format("Lyr {0,-20} On {1} Colour {2} Linetype {3} Width {4,4:f2} Plot {5} BreakLines {6} Annotate {7}"
							, layer.parentname
							, (layer.IsOn ? "Y" : "N")
							, strcolour
							, linetype
							, layer.lwidth
							, layer.plot, layer.breakline
							, layer.IsAnnotation ? "Y" : "N"
							));


					fprintf();

					// exists marks a polyline layer. It switches the section captions to the
					// polyline wording, hides the layer's control texts in the text table, and
					// sets stringList so that the summary table is written at the end.
					exists = File_MCD.MC_Constants.IsPolyline(layer.name);
					if (exists)
					{
						stringList = true;
					}
					// String details are written only for a polyline layer whose name differs from
					// its parent name. Every other layer gets the plain Points caption instead.
					if (exists && layer.parentname != layer.name)
					{
						string atext = File_MCD.MC_Constants.GetTextAttribute(layer.name);
                        // A leading "000" is stripped from the attribute; for example, "000123"
                        // becomes "123".
                        if (atext.StartsWith("000"))
                        {
                            atext = atext.Substring(3);
                        }
                        string name = atext;
                        // When a drawing layer with this ID exists, its start/end points and full
                        // string name replace the defaults. Otherwise From - To prints empty and
                        // the stripped attribute serves as the name.
                        Layer lyr = layerMng.GetLayerByID(layer.ID);
						string startend = "";
						bool stringpt = false;
						if (lyr != null)
						{
							startend = lyr.GetStartEndPoints();
							name = lyr.GetUniqueFullStringName();
						}

						// Keys combine a group base with a running position: PN entries start at
						// 100, PT at 200, PL at 300 and PC at 400. When the entries are walked by
						// key, the groups come out in that order whatever order the texts had. For
						// example, a PT text met first gets 201 and a PN text met second gets 102,
						// so the PN line prints first.
						sortedStrings.Clear();
						int pos = 1;

						File_MCD.MCtext mt = null;
					    try
					    {
					        foreach (File_MCD.MCtext mcText in layer.texts)
					        {
					            mt = mcText;
					            if (File_MCD.MC_Constants.IsPolylineControlText(mt.str))
					            {
					                string key = File_MCD.MC_Constants.GetTextAttributeFullKey(mt.str);
					                string description = 
					                    ResourcesBase.PDN_Resources.GetStringCommon(
					                                                File_MCD.MC_Constants.GetAttributeKey(mt.str));

					                switch (key)
					                {
					                    case "__PN__" :
					                            // A PN text that carries an attribute prints that
					                            // attribute with the stripped layer name in
					                            // brackets. A bare PN prints the resolved full
					                            // string name instead.
					                            if (key != mt.str)
					                            {
					                                sortedStrings.Add(100 + pos++
					                                                  ,
					                                                  description + ":\t "
					                                                  + File_MCD.MC_Constants.GetTextAttribute(mt.str) 
					                                                  + " ("
					                                                  + atext
					                                                  + ")");
					                                continue;
					                            }
					                            // otherwise process the PN
					                            sortedStrings.Add(100 + pos++, description + ":\t " + name);
					                            stringpt = true;
					                            continue;

					                    case "__PT__":
					                            sortedStrings.Add(200 + pos++
					                                              , description + ":\t " 
					                                              + File_MCD.MC_Constants.GetTextAttribute(mt.str));
					                            // done becomes true when the PT attribute names a
					                            // table. PC texts met after that are skipped, and
					                            // the From - To line is omitted.
					                            done = File_MCD.MC_Constants
					                                        	.IsPolylineTable(File_MCD.MC_Constants
					                                                            	.GetTextAttribute(mt.str));
					                            continue;

					                    case "__PL__":
					                            sortedStrings.Add(300 + pos++
					                                              , description + ":\t " 
					                                              + File_MCD.MC_Constants.GetTextAttribute(mt.str));
					                            continue;

					                    case "__PC__" :
					                            if (!done)
					                            {
					                                sortedStrings.Add(400 + pos++, 
					                                                  description + ":\t " 
					                                                  + File_MCD.MC_Constants.GetTextAttribute(mt.str));
					                            }
					                            continue;
					                }
					            }
					        }
					    }
					    catch
					    {
					        // An exception while reading the texts adds an error line under key
					        // 99, which sorts ahead of every group key. Entries added before the
					        // failure are still printed.
					        sortedStrings.Add(99,"Error in Printing String details ! ");

					    }

					    foreach (int key in sortedStrings.Keys)
						{
							if (!stringpt || key != 2)
								// suppress printing of text ( PB ) because it was already printed above ( PN )
							{
								fprintf();
								fprintf(sortedStrings[key]);
							}
						}
						sortedStrings.Clear();
						fprintf();
						if (!done)
						{
							fprintf(string.Format("{0}:\t {1}"
													, ResourcesBase.PDN_Resources.GetStringCommon("From - To")
													, startend));
						}
					}
					else
					{
						fprintf(ResourcesBase.PDN_Resources.GetStringCommon("Points") + " " + inthislayer);
						fprintf();
					}

					// Points print in runs. The check compares the value before the increment, so
					// a break comes before the 16th printed point and then before every 14th point
					// after it. Only points whose ID is in ids appear.
					i = 0; // output spreading
					foreach (File_MCD.MCpoint mcPoint in layer.points)
					{
						if (ids != null && ids.ContainsKey(mcPoint.ID))
						{
							if (i++ == 15)
							{
								fprintf("");
								i = 1;
							}
							// The field width grows with the digit count: 1234 takes 5 characters
							// and 12345 takes 6. Numbers of eight or more digits match no branch
							// and produce no output.
							if (mcPoint.ptno < 10000)
							{
								fprintf(string.Format("{0,5}", mcPoint.ptno));
							}
							else if (mcPoint.ptno > 9999 && mcPoint.ptno < 100000)
							{
								fprintf(string.Format("{0,6}", mcPoint.ptno));
							}
							else if (mcPoint.ptno > 99999 && mcPoint.ptno < 1000000)
							{
								fprintf(string.Format("{0,7}", mcPoint.ptno));
							}
							else if (mcPoint.ptno > 999999 && mcPoint.ptno < 10000000)
							{
								fprintf(string.Format("{0,8}", mcPoint.ptno));
							}
						}
					}
					fprintf();

					// An empty list prints a NONE caption. A non-empty list prints its caption,
					// but its entries are still filtered by ids, so the caption may have nothing
					// under it.
					if (layer.lines.Count == 0)
					{
						fprintf(ResourcesBase.PDN_Resources.GetStringCommon("Lines") + " " + (exists ? inthispolyline : inthislayer) + " " + NONE);
					}
					else
					{
						fprintf();
						fprintf(ResourcesBase.PDN_Resources.GetStringCommon("Lines") + " " + (exists ? inthispolyline : inthislayer) + ResourcesBase.PDN_Resources.GetString("Print.Coords.Lines.Text"));
						fprintf();
					}

					i = 0; // output spreading
					foreach (File_MCD.MCline mcLine in layer.lines)
					{
						if (ids != null && ids.ContainsKey(mcLine.ID))
						{
							// The same run grouping applies here with a limit of 7: the first
							// break comes before the 8th line and then one comes every 6 lines.
							if (i++ == 7)
							{
								fprintf("");
								i = 1;
							}
							if (mcLine.from > 9999 || mcLine.topt > 9999)
							{
								fprintf(string.Format("({0,5},{1,5})", mcLine.from, mcLine.topt));
							}
							else if (mcLine.from > 99999 || mcLine.topt > 99999)
							{
								fprintf(string.Format("({0,6},{1,6})", mcLine.from, mcLine.topt));
							}
							else
							{
								fprintf(string.Format("({0,4},{1,4})", mcLine.from, mcLine.topt));
							}
						}
					}

					i = 0;
					fprintf();

					if (layer.arcs.Count == 0)
					{
						fprintf(ResourcesBase.PDN_Resources.GetStringCommon("Arcs") + "  " + (exists ? inthispolyline : inthislayer) + " " + NONE);
					}
					else
					{
						fprintf();
						fprintf(ResourcesBase.PDN_Resources.GetStringCommon("Arcs") + " " + (exists ? inthispolyline : inthislayer) + ResourcesBase.PDN_Resources.GetString("Print.Coords.Arcs.Text"));
					}
					foreach (File_MCD.MCarc mcArc in layer.arcs)
					{
						if (ids != null && ids.ContainsKey(mcArc.ID))
						{
							// Arcs use a limit of 5, so the first break comes before the 6th arc
							// and then one comes every 4 arcs.
							if (i++ == 5)
							{
								fprintf("");
								i = 1;
							}
							fprintf("");
							if (mcArc.from > 9999 || mcArc.topt > 9999 || mcArc.centre > 9999)
							{
								fprintf(string.Format("({0,5},{1,5},{2,5})", mcArc.from, mcArc.topt, mcArc.centre));
							}
							else if (mcArc.from > 99999 || mcArc.topt > 99999 || mcArc.centre > 99999)
							{
								fprintf(string.Format("({0,6},{1,6},{2,6})", mcArc.from, mcArc.topt, mcArc.centre));
							}
							else
							{
								fprintf(string.Format("({0,4},{1,4},{2,4})", mcArc.from, mcArc.topt, mcArc.centre));
							}
						}
					}

					fprintf();

					if (layer.texts.Count == 0)
					{
						fprintf(ResourcesBase.PDN_Resources.GetStringCommon("Text") + "  " + (exists ? inthispolyline : inthislayer) + " " + NONE);

					}
					else
					{
						// The text table gets its own ten-column layout in less and heading. It is
						// built only when the layer has texts.
						less =
							"{0,-60} {1,12}{2,12} {3,8} {4,-9}{5,-21}{6,-4}{7,-5}{8,-6}{9,-20}";
						if (PgmSet.EastFirst)
						{
							heading =
								string.Format(less,
												ResourcesBase.PDN_Resources.GetString("Print.Coords.Text.Hdr10.Text"), 
												ResourcesBase.PDN_Resources.GetStringCommon("East"),
												ResourcesBase.PDN_Resources.GetStringCommon("North"),
												ResourcesBase.PDN_Resources.GetStringCommon("Height"),
												ResourcesBase.PDN_Resources.GetStringCommon("Angle"), 
												ResourcesBase.PDN_Resources.GetStringCommon("Font"), 
												ResourcesBase.PDN_Resources.GetStringCommon("Bld"),
												ResourcesBase.PDN_Resources.GetStringCommon("Ital"),
												ResourcesBase.PDN_Resources.GetStringCommon("Under"),
												ResourcesBase.PDN_Resources.GetStringCommon("Justification"));
						}
						else
						{
							heading =
								string.Format(less,
												ResourcesBase.PDN_Resources.GetString("Print.Coords.Text.Hdr10.Text"), 
												ResourcesBase.PDN_Resources.GetStringCommon("North"),
												ResourcesBase.PDN_Resources.GetStringCommon("East"),
												ResourcesBase.PDN_Resources.GetStringCommon("Height"), 
												ResourcesBase.PDN_Resources.GetStringCommon("Angle"),
												ResourcesBase.PDN_Resources.GetStringCommon("Font"), 
												ResourcesBase.PDN_Resources.GetStringCommon("Bld"), 
												ResourcesBase.PDN_Resources.GetStringCommon("Ital"), 
												ResourcesBase.PDN_Resources.GetStringCommon("Under"), 
												ResourcesBase.PDN_Resources.GetStringCommon("Justification"));
						}


						fprintf();
						fprintf(ResourcesBase.PDN_Resources.GetStringCommon("Text") + " " + (exists ? inthispolyline : inthislayer));
						fprintf();
						fprintf(heading);
						fprintf();
					}

					foreach (File_MCD.MCtext mcText in layer.texts)
					{
						if (ids != null && ids.ContainsKey(mcText.ID))
						{
							if (PgmSet.EastFirst)
							{
								east = PgmSet.CoordinateText(mcText.e);
								north = PgmSet.CoordinateText(mcText.n);
							}
							else
							{
								north = PgmSet.CoordinateText(mcText.e);
								east = PgmSet.CoordinateText(mcText.n);
							}
							string strbold;
							if (mcText.bold)
								strbold = ON;
							else
								strbold = OFF;

							string stritalic;
							if (mcText.italic)
								stritalic = ON;
							else
								stritalic = OFF;

							string strunderline;
							if (mcText.underline)
								strunderline = ON;
							else
								strunderline = OFF;

							string bearing;
							bearing = PgmSet.BearingText(mcText.rot);

							string txt = mcText.str;
							bool noprint = false;
							// Control texts of a polyline layer are not repeated here, since the
							// string details cover them.
							if (exists && File_MCD.MC_Constants.IsPolylineControlText(mcText.str))
							{
								noprint = true;
							}
							// An XML text prints its name and data instead of the raw string. A
							// hidden one prints once on its own line with a Hidden marker and gets
							// no table row.
							if (!noprint && File_MCD.MC_Constants.IsXML(mcText.str))
							{
								File_MCD.TextXML mtxml = File_MCD.TextXML.GetTextXML(mcText.str);
								if (mtxml != null)
								{
									txt = mtxml.Dta;
									if ((mcText.texttype & (int)File_MCD.MC_Constants.TextImageAttributeEnum.Hidden)
										== (int)File_MCD.MC_Constants.TextImageAttributeEnum.Hidden)
									{
										txt = mtxml.Name + ", " + txt + " \t...(Hidden)";
										fprintf(txt); // do not add the description infront to the string.
										fprintf();
										noprint = true;
									}
									else
									{
										txt = mtxml.Name + ", " + txt;
									}
								}
							}
							if (!noprint)
							{
								// A text longer than 60 characters would overflow its column. It
								// gets its own line, and the row that follows has an empty text
								// cell so the coordinates stay aligned.
								if (txt.Length > 60)
								{
									fprintf(txt);
									fprintf();
									txt = "";
								}
								fprintf(string.Format("{0,-60} {1,12} {2,12} {3,6:f1} {4,8} {5,-20} {6,-4} {7,-4} {8,-4} {9,-20}"
														, txt
														, east
														, north
														, mcText.ht
														, bearing
														, mcText.font
														, strbold
														, stritalic
														, strunderline
														, mcText.justify));
								fprintf();
							}
						}
					}
					layer = mcdMng.GetLayer(findname, layer.ID);
				}
			}

			// This second pass walks the same layers again and writes one separated row per
			// polyline layer under a fixed heading.
			if (stringList)
			{

				len = layerNames.Keys.Count;
				flen = 0;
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

				while (flen < len && len > 0)
				{
					string findname = (string)layerNames.GetKey(flen);
					flen++;

					File_MCD.MClayer layer = mcdMng.GetLayer(findname);
					while (layer != null)
					{
						if (File_MCD.MC_Constants.IsPolyline(layer.name))
						{
							string atext = File_MCD.MC_Constants.GetTextAttribute(layer.name);
                            if (atext.StartsWith("000"))
                            {
                                atext = atext.Substring(3);
                            }
                            string name = atext;
                            string layername = "";
							string start_end = "";
							string stringtype = "";
							Layer lyr = layerMng.GetLayerByID(layer.ID);
							if (lyr != null)
							{
								start_end = lyr.GetStartEndPoints();
								name = lyr.GetUniqueFullStringName();
							}

							foreach (File_MCD.MCtext mt in layer.texts)
							{
								if (File_MCD.MC_Constants.IsPolylineControlText(mt.str))
								{
									string key = File_MCD.MC_Constants.GetTextAttributeFullKey(mt.str);
									switch (key)
									{
										// A PN attribute becomes the displayed name, and a bare PN
										// falls back to the resolved full string name. PL texts
										// are ignored in this summary.
										case "__PN__" :
											if (key != mt.str)
											{
												layername = File_MCD.MC_Constants.GetTextAttribute(mt.str);
											}
											else
											{
												layername = name;
											}
											break;
										case "__PT__" :
											stringtype = File_MCD.MC_Constants.GetTextAttribute(mt.str);
											break;
										case "__PL__"  :
											break;
									}
								}
							}

							// Each separator is a comma and a tab, with a second tab after fields
							// shorter than 8 characters so the next field reaches the same tab
							// stop. For example, a type of ROAD is followed by a comma and two
							// tabs.
							string[] adj = new string[4];
							adj[0] = ",\t";
							adj[1] = ",\t";
							if (layername.Length < 8)
							{
								adj[1] += "\t";
							}
							adj[2] = ",\t";
							if (stringtype.Length < 8)
							{
								adj[2] += "\t";
							}
							adj[3] = ",\t";
							if (layer.parentname.Length < 8)
							{
								adj[3] += "\t";
							}

							fprintf(string.Format("{0}{1}{2}{3}{4}{5}{6}{7}{8}", 
													atext, adj[0], 
													layername, adj[1], 
													stringtype, adj[2], 
													layer.parentname, adj[3], 
													start_end));
							fprintf();

						}
						layer = mcdMng.GetLayer(findname, layer.ID);
					}

				}

			}

			fprintf();
			fprintf("=== End of Print ===");
			fprintf();


		}
	}
	[ComVisible(false)]
	public class PrintLostPoints : PrintCoords
	{

		public PrintLostPoints() : base()
		{

		}

		/// <summary>
		/// Fills pts from the MCD manager's lost points and prints them under a banner. Because
		/// names and ids stay empty, Print skips the per-layer section but still writes the
		/// coordinate table with its duplicate search.
		/// </summary>
		public void PrintLostPointsNow(CurrentSettings PgmSet, LayerManager layerMng, MCDManager mcd)
		{
			SortedList ids = new SortedList();
			SortedList pts = new SortedList();
			SortedList names = new SortedList();

			mcd.GetLostPoints(pts);

			fprintf(" ==============================================");
			fprintf();
			fprintf(" " + ResourcesBase.PDN_Resources.GetString("Print.Coords.LostPoint.Hdr10.Text"));
			fprintf();
			fprintf(" ==============================================");
			fprintf();

			Print(names, pts, ids, PgmSet, layerMng, mcd);
		}
	}
}
