namespace DrawTools
{
	using System;
	using System.Diagnostics;
	using System.Drawing;
	using System.Collections;
	using System.IO;
	using System.Threading.Tasks;

	
	
	using File_MCD;
	using Base.Drawing;
	using Base.Images;
	using Base.Messages;
	using CommonSettings;
	using CommonSettings.Files;
	using DrawTools.App;

	using Point = System.Drawing.Point;
	using Rectangle = System.Drawing.Rectangle;
	using PointD = JaltaRa.PointD;
	using PointF = System.Drawing.PointF;
	using Platform = Base.Platform;

	public partial class DrawAreaControl : System.IDisposable
	{

	#region "Tool types"
		private const int TOOLTYPE_VIEWSAVE = 3;
		private const int TOOLTYPE_TEXT = 24;
		private const int TOOLTYPE_POINT = 27;
		private const int TOOLTYPE_LINE = 28;
		private const int TOOLTYPE_OFFSET = 29;
		private const int TOOLTYPE_ARC = 30;
		private const int TOOLTYPE_ARCOFFSET = 31;
		private const int TOOLTYPE_AREA = 32;
		private const int TOOLTYPE_LOCALISATION = 34;
		private const int TOOLTYPE_STRING = 49;
	#endregion

	#region "Query"
		// ----------------------------------
		//  Query
		// ----------------------------------
		//
		//

		/// <summary>
		/// Query a selected point / line or text on a line and bring up the Edit dialog.
		///
		/// NOTE: You can modify lines or points (side effects, changing names, isContourable).
		/// But, you cannot modify coordinates or bearings / distances on a line.	
		/// </summary>
		/// <param name="clickthrough">If true then the command is being called via mouse selection,
		///							   forcing the querying of a selected entity without having
		///							   to choose the Query menu item or method first.</param>
		/// <param name="command">This contains the menu itemId that was used to select the Query
		///						  option --- Edit = 6 and QueryTable = 89.
		///						  
		///						  When it is Edit then certain queries open in different modes.
		/// </param>
		public void CommandEdit(bool clickthrough, string command)
		{
			bool isCommandText = true;
			bool isDontClose = false;
			Entity oEntity = this.LastSelectedObject;
			if (oEntity == null)
				oEntity = LayerMng.GetSelectedEntity();

			// If the object has been marked as deleted then make sure we don't work on it!
			if (oEntity != null)
			{
				// Deleted or hidden entities are dropped here and the cached selection is cleared,
				// so a later call cannot pick the same stale object up again.
				if (oEntity.Deleted || !oEntity.Visible)
				{
					this.LastSelectedObject = null;
					oEntity = null;
				}
			}
			
			if (oEntity != null)
			{
				Tool oTool = ToolGetActive();
				Layer layer = LayerMng.GetLayerByID(oEntity.LayerID);
				
				#region "Handle valroNia string lines"
				// NOTE:
				// =====
				//	If we are dealing with a ACAD 2D line and it represents a
				//	Miscellaneous Linework layer then we should open the .
				//		STRING LINE EDITOR instead of the FEATURE EDITOR.
				if (layer != null && layer.LayerInternal && !this.IsDgs)
				{
					Type entityType = oEntity.GetType();
					if (entityType == typeof(DrawLine) || entityType == typeof(Draw2PointArc))
					{
						// Skipping this when the string tool is already active keeps the string
						// editor from being restarted over itself on each click.
						if (oTool.ToolType != TOOLTYPE_STRING && clickthrough)
						{
							CommandString(true, false);
							// Stops the non-DGS branch below from also opening a feature editor
							// for the same entity.
							isDontClose = true; //Turn off the modifying command.
						}
					}
					else if (entityType == typeof(DrawText))
					{
						// The Query.Table menu id opens the string editor in table mode for text
						// on an internal layer; any other command leaves such text to the normal
						// text handling below.
						if (string.Compare(command, "89.Query.Table", StringComparison.OrdinalIgnoreCase) == 0)
						{
							CommandString(true, true);
							isDontClose = true;	//Turn off the modifying command.
						}
					}
				}
				#endregion

				// If we are DGS Mode...
				if (this.IsDgs)
				{
					this.DgsMng.EditMng.CurrentEditCommand = "";

					if (oEntity.GetType() == typeof(DrawText))
					{
						if (oTool.ToolType != TOOLTYPE_TEXT && clickthrough)
						{
							CommandText(true);
						}
						else
						{
							isCommandText = false;	// Don't close the modifying command.
						}
					}
					else if (oEntity.GetType() == typeof(DrawPoint))
					{
						MCfilept filePoint = this.MCDMng.GetFilePoint(oEntity.GetPointNo(Tool.POINT));
						if (filePoint != null && filePoint.IsValid())
						{
							// Go display the data entry form based on if the tool is active or not.
							ToolGetActive().LoadPointDetail(this, filePoint, null, true);
						}
					}
					else if (oEntity.GetType() == typeof(DrawLine))
					{
						string editCommand = "";

						bool done = false;
						if (this.IsDgs && DgsMng.DGS.IsDGSLathe)
						{
							int[] iPointTo = new int[]{DrawTools.Tool.LINE_FROM, DrawTools.Tool.LINE_TO};
							MCfilept fileFrom = this.MCDMng.GetFilePoint(oEntity.GetPointNo(iPointTo[0]));
							MCfilept fileTo = this.MCDMng.GetFilePoint(oEntity.GetPointNo(iPointTo[1]));

							if (fileFrom != null && fileFrom.IsValid() && fileTo != null && fileTo.IsValid())
							{
								double bearing = fileFrom.Bearing(fileTo);
								// The readout mode depends on the line's bearing: lines at 90 or
								// 270 get the H readouts and lines at 0, 180 or 360 get the V
								// readouts. Any other bearing gets the combined point-and-line
								// readout.
								bool issamev = JaltaRa.SurveyMaths.issamebearing(bearing, 90)
									|| JaltaRa.SurveyMaths.issamebearing(bearing, 270);
								bool issameh = JaltaRa.SurveyMaths.issamebearing(bearing, 0)
									|| JaltaRa.SurveyMaths.issamebearing(bearing, 180)
									|| JaltaRa.SurveyMaths.issamebearing(bearing, 360);

								if (!issamev && !issameh)
								{
									editCommand = "SetConsoleReadoutsByTool.QueryPointAndLine";
								}
								else if (issamev)
								{
									editCommand = "SetConsoleReadoutsByTool.QueryPointAndLine.H";
								}
								else if (issameh)
								{
									editCommand = "SetConsoleReadoutsByTool.QueryPointAndLine.V";
								}
								if (!string.IsNullOrEmpty(editCommand))
								{
									DgsMng.EditMng.CurrentEditCommand = editCommand;
									SendCommandMessage(editCommand);
								}

								// The file point nearer to the last click is loaded, so the point
								// shown is the end the user clicked closest to.
								if (fileFrom.Distance(DcmMng.LastClickWorldPoint) < fileTo.Distance(DcmMng.LastClickWorldPoint))
								{
									ToolGetActive().LoadPointDetail(this, fileFrom, null);
								}
								else
								{
									ToolGetActive().LoadPointDetail(this, fileTo, null);
								}
								DgsMng.ToggleEvent("hide.QDX");	//Hide the delta X delta Y while reading the selected point / line
								ToolGetActive().LoadLineDetailDGS(this, oEntity, false);
								done = true;
							}
						}
						// This path runs when the data is not a lathe or when either end point is
						// missing or invalid, so a plain line query is always shown.
						if (!done)
						{
							this.DgsMng.EditMng.CurrentEditCommand = "SetConsoleReadoutsByTool.QueryLine";
							this.SendCommandMessage(this.DgsMng.EditMng.CurrentEditCommand);	// Line Query
							ToolGetActive().LoadLineDetailDGS(this, oEntity, true);	//Pass DEFAULT as true
						}
					}
					else if (oEntity.GetType() == typeof(Draw2PointArc))
					{
						SendCommandMessage("SetConsoleReadoutsByTool.QueryArc");
						if (this.DgsMng.DGS.IsDGSLathe)
						{
							this.DgsMng.ToggleEvent("hide.QDX");	//Hide the delta X delta Y while reading the selected point / line
						}
						ToolGetActive().LoadArcDetailDGS(this, oEntity);
					}
					this.LastSelectedObject = oEntity;
					
					// In DGS mode the readouts above replace the edit tool, so SelectEntity below
					// is never reached for this mode.
					isCommandText = false;
				}	// End of DGS Mode
				else if (!isDontClose)
				{
					if (oEntity.GetType() == typeof(DrawText))
					{
						if (oTool.ToolType != TOOLTYPE_TEXT && clickthrough) // Prevent recursion
						{
							CommandText(true);
						}
						else
						{
							isCommandText = false;  // Don't close
						}
					}
					else if (oEntity.GetType() == typeof(DrawPoint))
					{
						if (oTool.ToolType != TOOLTYPE_POINT && clickthrough) // Prevent recursion
						{
							CommandQueryPoint();
						}
						else
						{
							isCommandText = false; // Don't close
						}
					}
					else if (oEntity.GetType() == typeof(DrawLine))
					{
						if (oTool.ToolType != TOOLTYPE_LINE && clickthrough) // Prevent recursion
						{
							CommandQueryLine();
						}
						else
						{
							isCommandText = false; // Don't close
						}
					}
					else if (oEntity.GetType() == typeof(Draw2PointArc))
					{
						if (oTool.ToolType != TOOLTYPE_ARC && clickthrough) // Prevent recursion
						{
							CommandQueryArc();
						}
						else
						{
							isCommandText = false; // Don't close
						}
					}
					else
					{
						isCommandText = false; // Don't close
					}
				}

				try
				{
					// This is true only when a query command was just started for a different
					// tool. Calls where the matching tool is already active, or the entity type is
					// not handled, clear the flag so SelectEntity is not run on them.
					if (isCommandText)
					{
						ToolGetActive().SelectEntity(this, oEntity, true, null);
						this.LastSelectedObject = oEntity;
						MouseRefreshRequired = true;		// Refresh the mouse panels and menu items
					}
				}
				catch
				{
				}
			}
		}

		#endregion

	#region "Command structs"

		// ----------------------------------
		//  Command structs
		// ----------------------------------
		//
		//

        public void CommandRegression(string cmd)
		{
            // A mean needs at least 2 selected points and a line or arc fit needs at least 3. The
            // count loop stops early once that number is reached.
            bool tooFewPoints = true;
            ArrayList alSelected = null;
            int drawpts = 0;
            if (LayerMng.IsEntitySelected(typeof(DrawPoint)))
            {
                alSelected = LayerMng.GetAllSelectedEntities();
                foreach (Entity entity in alSelected)
                {
                    if (entity is DrawPoint) drawpts++;
                    // Non-point entities in the selection are not counted, so a mixed selection
                    // passes only on its point count.
                    if (drawpts > 1)
                    {
                        if (cmd == "Change.MeanPoints")
                        {
                            tooFewPoints = false;
                            break;
                        }
                        else if (drawpts > 2)
                        {
                            tooFewPoints = false;
                            break;
                        }
                    }
                }
            }
            if (tooFewPoints)
            {
                if (IsDgs)
                {
                    Owner.ShowBalloon("DGS.Copy.First.Error");
                    PostCommand("Context.Clear.All");
                }
                else
                {
                    StatusMessage("mc.Select.First.Error", true);
                }
            }
            else
            {
                ToolLine toolLine = new ToolLine(App, "", 0);
                Tool2PointArc toolArc = new Tool2PointArc(App, "", 0);
                NewEntityBase neb = new NewEntityBase(App.PgmSet);
                
                // least squares fit of the selected points
                JaltaRa.LeastSquares lsq = new JaltaRa.LeastSquares();

                // These sentinels mark end slots that are still empty. Endpoint 1 is filled from
                // the first point and endpoint 2 from the second. Later points can replace one end
                // so that the pair spans the longest distance seen.
                double e2 = -99999999.0;
                double n2 = 0.0;
                double e1 = 99999999.0;
                double n1 = 0.0;
                double dist = 0.0;
                float height = 0.0F;
                bool contourable = false;
                float heightcount = (float)0.0;

                foreach (Entity entity in alSelected)
                {
                    if (entity is DrawPoint)
                    {
                        PointD[] pts = entity.GetAllPoints();
                        lsq.AddPoints(pts[0]);

                        if (e1 == 99999999.0)
                        {
                            // first point
                            e1 = pts[0].X;
                            n1 = pts[0].Y;
                        }
                        else if (e2 == -99999999.0)
                        {
                            // second point
                            e2 = pts[0].X;
                            n2 = pts[0].Y;
                            dist = JaltaRa.SurveyMaths.distance((e2 - e1), (n2 - n1));
                        }
                        else
                        {
                            double ndist = JaltaRa.SurveyMaths.distance((pts[0].X - e1), (pts[0].Y - n1));
                            double edist = JaltaRa.SurveyMaths.distance((pts[0].X - e2), (pts[0].Y - n2));
                            // The point replaces endpoint 2 when it is farther from endpoint 1
                            // than endpoint 2 is, and farther than the current span. For example,
                            // with ends (0,0) and (10,0), a point at (15,0) gives ndist 15 and
                            // edist 5, so endpoint 2 becomes (15,0) and dist becomes 15.
                            if (ndist > edist && ndist > dist)
                            {
                                e2 = pts[0].X;
                                n2 = pts[0].Y;
                                dist = ndist;
                            }
                            else if (edist > ndist && edist > dist)
                            {
                                e1 = pts[0].X;
                                n1 = pts[0].Y;
                                dist = edist;
                            }
                        }

                        MCfilept filept = MCDMng.GetFilePoint(entity.GetPointNo(0));
                        // Only points with a valid height add to the mean height and the
                        // contourable flag. Points without a height still take part in the plan
                        // fit.
                        if (filept != null && filept.IsHeightValid(App.PgmSet.NULLHeightWorld))
                        {
                            if (filept.Contourable()) contourable = true;
                            lsq.AddPointHeight(filept.height);
                            height += filept.height;
                            heightcount++;
                        }
                    }
                }
                // If no selected point had a valid height, the mean point gets the null height
                // instead of dividing by zero.
                if (JaltaRa.SurveyMaths.iszero((double)heightcount))
                    height = App.PgmSet.NULLHeightWorld;
                else 
                    height = height / heightcount;

                double d1 = JaltaRa.SurveyMaths.distance(e1, n1, e2, n2);

                using (ControlBase.CaldeLin.UndoRedoManager.StartAndLock(this.DrawingLock(), "New.Line"))
				{
					bool success = false;
					try
					{
                        if (cmd == "Change.RegressionLinear")
                        {
                            lsq.ScalePoints();

                            double bearing = 0, dist2 = 0;
                            double comparebearing = 0, comparedistance = 0;
                            double newstation = 0, newoffset = 0;
                            double mid_north = 0.0, mid_east = 0.0;
                            double perpote = 0.0, perpotn = 0.0;

                            // The end points are moved into the same scaled frame as the fitted
                            // points, so that the bearing and span below match the regression.
                            lsq.ScalePoints(ref e1, ref n1, true);
                            lsq.ScalePoints(ref e2, ref n2, true);
                            JaltaRa.SurveyMaths.polar(e2, n2, e1, n1, ref bearing, ref d1);

                            // The points are rotated so that the chord between the extreme points
                            // lies 45 degrees off the regression axis. This keeps y = slope*x +
                            // constant away from a vertical fit.
                            double swingBearing = bearing - 45;
                            lsq.SwingLine(swingBearing, e1, n1);

                            decimal slope = 0, constant = 0;
                            lsq.LinearRegression(ref constant, ref slope);

                            // calc bearing and distance from comparison line
                            JaltaRa.SurveyMaths.polar(1, (double)slope, 0, 0, ref bearing, ref comparedistance);

                            // find position where regression line crosses the comparison line
                            double topstation = 0.0;
                            // The intercept (0, constant) in the rotated frame is carried back by
                            // the swing bearing to find where the regression line passes near the
                            // first end.
                            JaltaRa.SurveyMaths.polar(0, (double)constant, e1, n1, ref comparebearing, ref dist2);
                            JaltaRa.SurveyMaths.traverse(comparebearing + swingBearing, dist2, ref perpote, ref perpotn);
                            mid_east = e1 + perpote;
                            topstation = n1 + perpotn;

                            // calc perp position from this topcross to
                            double topreg_east = 0.0;
                            double topreg_north = 0.0;
                            double endreg_east = 0.0;
                            double endreg_north = 0.0;
                            double state_e = 0.0;
                            double state_n = 0.0;
                            double oi_e = 0.0;
                            double oi_n = 0.0;

                            JaltaRa.SurveyMaths.polar(mid_east, topstation, e1, n1, ref oi_e, ref oi_n);
                            JaltaRa.SurveyMaths.brgint(bearing + swingBearing, bearing + swingBearing + 90,
                                oi_e, oi_n, ref newstation, ref newoffset);

                            perpote = perpotn = 0.0;
                            // Endpoint 1 is projected onto the regression line by moving it by the
                            // perpendicular offset. The new line then runs the full chord length
                            // d1 along the fitted bearing, so its length equals the span of the
                            // extreme points.
                            JaltaRa.SurveyMaths.traverse(bearing + swingBearing + 90, -1 * newoffset, ref perpote, ref perpotn);
                            topreg_east = e1 + perpote;
                            topreg_north = n1 + perpotn;

                            perpote = perpotn = 0.0;
                            JaltaRa.SurveyMaths.traverse(bearing + swingBearing, d1, ref perpote, ref perpotn);
                            endreg_east = topreg_east + perpote;
                            endreg_north = topreg_north + perpotn;

                            // Both ends are scaled back to world coordinates before the line is
                            // created. Without this the line would land in the scaled frame.
                            lsq.ScalePoints(ref topreg_east, ref topreg_north, false);
                            lsq.ScalePoints(ref endreg_east, ref endreg_north, false);

                            neb.NullHeight = true;
                            toolLine.CreateNewLine(this, LayerMng, MCDMng,
                                new uint[] { 0, 0 },
                                new JaltaRa.PointW[] { new JaltaRa.PointW(topreg_east, topreg_north), new JaltaRa.PointW(endreg_east, endreg_north) },
                                neb);
                            success = true;
                        }
                        else if (cmd == "Change.RegressionCurve")
                        {
                            lsq.ScalePoints();
                            lsq.CircleFitByTaubin();

                            JaltaRa.PointD endpt = new JaltaRa.PointD(lsq.Center);
                            e1 = n1 = 0;
                            // The arc's start and end are the same point, one radius from the
                            // centre at bearing 0, which describes a full circle.
                            JaltaRa.SurveyMaths.coord(0, lsq.Radius, ref e1, ref n1);
                            endpt.Offset(e1, n1);

                            lsq.ScalePoints(endpt, false);
                            lsq.ScalePoints(lsq.Center, false);

                            neb.NullHeight = true;
                            toolArc.CreateNewArc(this, LayerMng, MCDMng,
                                new uint[] { 0, 0, 0 },
                                new JaltaRa.PointW[] { endpt.ToPointW(), endpt.ToPointW(), lsq.Center.ToPointW() },
                                neb);
                            success = true;
                        }
                        else if (cmd == "Change.MeanPoints")
                        {
                            PointD c = lsq.GetMean();
                            uint pt = toolLine.AddNewWorldPoint(this, LayerMng, MCDMng, c.X, c.Y, height, contourable, "MEAN");
                            success = true;

                            string s_new = string.Format(ResourcesBase.PDN_Resources.GetString("mc.Info.NewPoint.Text"), pt + " " + lsq.Stats);
                            Owner.ShowBalloon(s_new);
                            DisplayStatusText(s_new);
                            JobLogMng.WriteTabbedDateLine(s_new);
                            StartConsole(false);
                        }
                    }

					catch(Exception exc)
					{
                        Base.MessageBox.Show("Error in command: " + cmd + " " + exc.Message);
					}
					// This always runs, including after an exception, so the drawing lock is
					// released. The step is committed only when success was set.
					ControlBase.CaldeLin.UndoRedoManager.CloseAndUnlock(this.DrawingUnLock(), success);
				}
                PostCommandRebuild();
            }
        }

		/// <summary>
		/// Test / Manage the clipboard.
		/// </summary>
		/// <param name="cmd"></param>
		public void CommandCutCopyPaste(string cmd)
		{
			bool failedCut = false;
			string helpMessage = "";

			// Numeric menu ids are mapped onto the named commands, so both routes reach the same
			// branches below.
			if (cmd == "97.Cut")
				cmd = "Edit.Cut";
			if (cmd == "98.Copy")
				cmd = "Edit.Copy";
			if (cmd == "98.Paste")
				cmd = "Edit.Paste";

			if (cmd == "Edit.Paste" || cmd == "Entity.Paste")
			{
				// The wait lets a copy still in progress finish before the clipboard contents are
				// checked.
				ClipMng.WaitIfBusy();
				if (!ClipMng.IsClipDataAvailable)
					failedCut = true;
				if (!failedCut)
				{
					// Start the Paste Selected as a modal tool
					ToolStartModalToolNoForm(cmd, (int)DrawToolType.EditPaste);
				}
			}
			else if (cmd == "Edit.Cut" || cmd == "Edit.Copy" || cmd == "Entity.Copy" || cmd == "Entity.Move")
			{
				// Busy is held from here until the final line, so a paste waiting in WaitIfBusy
				// does not read the clipboard half way through a copy.
				ClipMng.Busy = true;
				if (!LayerMng.IsSelected())
					failedCut = true;
				if (!failedCut && cmd == "Entity.Move")
				{
					this.DcmMng.StartMoveMenu = true;
					helpMessage = "DGS.Move.Entity.Help";
				}
				else if (!failedCut && cmd != "Entity.Move")
				{
					CommandCopySelectionsToClip(cmd);
					if (cmd == "Edit.Cut")
					{
						// A cut is a copy followed by a delete. The copy has to happen first,
						// because after the delete the selection no longer exists.
						DeleteSelection();
						StatusMessage("mc.Clip.Delete");
					}
					else
					{
						StatusMessage("mc.Clip.Only");
					}
				}
			}

			// Clear the context menu from the top of the console + clearall current message = ready
			if (IsDgs)
			{
				this.ClipMng.WaitingForCopyData = false;
				if (failedCut)
				{
					// A failed copy still sets the waiting flag so the panels are refreshed;
					// failed cuts and pastes leave it false.
					if (cmd.Contains("Copy"))
					{
						// No matter what, trigger the re-entrant events to get the panels set correctly
						this.ClipMng.WaitingForCopyData = true;
					}
					Owner.ShowBalloon("DGS.Copy.First.Error");
					PostCommand("Context.Clear.All");
					PostCommandReDrawAllDelay();
				}
				else if (!string.IsNullOrEmpty(helpMessage))
				{
					Owner.ShowBalloon(helpMessage);
				}
			}
			else
			{
				if (failedCut)
				{
					StatusMessage("mc.Copy.Paste.Failed", true);
				}
			}
			ClipMng.Busy = false;
		}
		
		public void CommandCopySelectionsToClip(string cmd)
		{
			// This goes into the LandXML project creator as "valroNia.<command>", so it has to stay
			// fixed whatever the language.
			string sCreator = "valroNia";// Do not internationalise
			File_MCD.LX.LandXML def = new File_MCD.LX.LandXML(App.PgmSet);
			File_MCD.LX.LandXMLManager lxm = new File_MCD.LX.LandXMLManager(App.PgmSet);
			def.CreateApplication(this.NameMng.GetNameString("Company.Name"),
				this.NameMng.GetNameString("Company.Website"),
				this.NameMng.GetNameString("Company.Contact"),
				this.NameMng.GetNameString("Company.Contact.Email"));
			def.CreateProject(this.DocMng.FileNameNotNull,sCreator + "." + cmd);
			def.CreateUnits();
			LayerMng.CopySelectedObjects(def);
			ClipMng.CopyData(lxm.SaveLandXMLString(def));
		}

	#endregion // cut / copy / paste / delete

	#region "New / Modify / delete struct commands"
		// ----------------------------------
		//  Command struct "new"/"Modify"/"Delete"
		// ----------------------------------
		//
		//

		/// <summary>
		/// Handles edit command without clickthrough (basically calling CommandEdit(false).
		/// </summary>
		public void CommandEdit()
		{
			CommandEdit(false, "");
		}
		public void CommandDeleteSelection()
		{
			// A Delete key pressed while typing in the point entry bar must not erase drawing
			// entities.
			if (this.PointEntryToolBarHasFocus)
			{
				// Ignore delete command if we have focus on the PointEntry toolbar
			}
			else
			{
				DeleteSelection();
			}
		}

		public void CommandText(bool modify)
		{
			ToolStart(TOOLTYPE_TEXT, modify ? "Modify" : "New");
		}

		public void CommandLocalisation(bool modify = false)
		{
			ToolStart(TOOLTYPE_LOCALISATION, modify ? "Localisation" : "Localisation");
		}

		/// <summary>
		/// The table flag picks the table editor variant. The modify flag picks Modify or New
		/// within that variant.
		/// </summary>
		public void CommandString(bool modify, bool table)
		{
			if (table)
			{
				ToolStart(TOOLTYPE_STRING, modify ? "String.Modify.Table" : "String.New.Table");
			}
			else
			{
				ToolStart(TOOLTYPE_STRING, modify ? "String.Modify" : "String.New");
			}
		}
	#endregion // "New / Modify / delete struct commands"

	#region "Query struct commands"
		// ----------------------------------
		//  Command struct "Query"s
		// ----------------------------------
		//
		//

		//
		// Point--New Only
		//
		public void CommandQueryPoint()
		{
			CommandQueryPoint(false);
		}

		/// <summary>
		/// Query Point--cannot modify because modifying a point can alter a one line or two lines.
		/// </summary>
		public void CommandQueryPoint(bool clickthrough)
		{
			ToolStart(TOOLTYPE_POINT);
			CommandEdit(clickthrough, "");		// Make sure that the edit form is shown for a point
												// if there is one.
		}

		//
		// Line--New Only
		//
		public void CommandQueryLine()
		{
			ToolStart(TOOLTYPE_LINE);				
			CommandEdit();						// Sets the lineEntry parameters
												// Line can be modified to have new parameters
		}

		//
		// Arc--New Only
		//
		public void CommandQueryArc()
		{
			ToolStart(TOOLTYPE_ARC);				// New arc dialog
		}

		//
		// Arc offsets--New Only
		//
		public void CommandQueryArcOffset()
		{
			ToolStart(TOOLTYPE_ARCOFFSET);			// New arc offset dialog
		}

		//
		// Offsets--New Only
		//
		public void CommandQueryOffset()
		{
			ToolStart(TOOLTYPE_OFFSET);				// New offset dialog
		}

		//
		// Area--New Only
		//
		public void CommandQueryArea()
		{
			ToolStart(TOOLTYPE_AREA);				// New area dialog
		}

		public void CommandHelpContents()
		{
			Platform.ShowHelp(Owner, this.App.PgmSet.HelpFile, "");
		}
	#endregion // Query struct commands

	#region "Delete / Move"
		// ----------------------------------
		//  Delete / Move
		// ----------------------------------
		//
		//

		public void DeleteInLayer(Layer lay)
		{
			// Collect all points that were erased by the user, used to remove them from the database later
			SortedList slErasedPoints = new SortedList();

			for (int i = 0; i < TheLayers.Count; i++)
			{
				// Internal child layers of the layer are cleared first, so that their line work
				// releases points before the points are checked.
				if (TheLayers[i].ID != lay.ID && TheLayers[i].LayerInternal && TheLayers[i].ParentID == lay.ID)
					TheLayers[i].GraphicEntities.DeleteLineWorkAndTextSelection(slErasedPoints);
			}

			lay.GraphicEntities.DeleteLineWorkAndTextSelection(slErasedPoints);
			// The list of points in use is built after the line work is deleted. This lets points
			// that were used only by the deleted lines be erased as well.
			SortedList slNotErasablePoints = LayerMng.GetPointNosUsedByOtherEntities();
			lay.GraphicEntities.DeletePointSelection(
				slNotErasablePoints,
				0,
				slErasedPoints,
				this.App.IsDGSValronia); //  Select all points in the chosen layer and all other points not referenced
			if (slErasedPoints.Count > 0)
			{
				MCDMng.DeleteLinkedAnnotations(LayerMng, slErasedPoints);
			}
		}

		/// <summary>Delete all selected lines, line work and point entities</summary>
		public int DeleteSelection()
		{
			return DeleteSelection(false);
		}

		public int DeleteSelection(bool force)
		{
			// Collect all points that were erased by the user, used to remove them from the database later
			SortedList slErasedPoints = new SortedList();

			// All lines and text selected in all layers
			// Or user has requested to delete the text table
			int iLineCount = LayerMng.DeleteLineWorkAndTextSelection(slErasedPoints);	//  Select all points in the chosen layer and all other points not referenced

			// This will allow re-erasing points after text deletion
			SortedList slNotErasablePoints = LayerMng.GetPointNosUsedByOtherEntities();

			// Any points selected in all layers and not used by any layer
			// - Points can be deleted as long as there is no other entity using them
			// - Referenced points can be deleted as long as they only are used in the erased entitties.
			int iPointCount = LayerMng.DeletePointSelection(slNotErasablePoints, slErasedPoints);

			// The file is only changed when something was erased, unless force is set; force
			// always opens and commits an undo step.
			if (iLineCount != 0 || iPointCount != 0 || force)
			{
				using (ControlBase.CaldeLin.UndoRedoManager.StartAndLock(this.DrawingLock(), "DeleteSelection"))
				{
					MCDMng.RemoveDeletedEntities(LayerMng, true);
					if (slErasedPoints.Keys.Count > 0)
					{
						MCDMng.DeleteLinkedAnnotations(LayerMng, slErasedPoints);
					}
					if (this.App.IsDGSMeltaDexOnly)
					{
						MCDMng.RemoveDGSPointsNotInUse(LayerMng, slNotErasablePoints);
					}
					ControlBase.CaldeLin.UndoRedoManager.CommitAndUnlock(this.DrawingUnLock());
				}
				ReDrawAll();
				// A negative count is turned into a positive number for the message about selected
				// points.
				if (iPointCount < 0)
					StatusMessage("mc.Erase.SelectedPoint", (iPointCount * -1).ToString());
				else
					StatusMessage();
			}
			// for some reason, not all points in a selected layer are processed in DeletePointSelection, lines in DeleteLineWorkAndTextSelection, 
			LayerMng.ResetSelectionCount();
			if (iPointCount != 0)
				CommandRefreshAnnotation();

			return iPointCount;
		}
	#endregion // Delete and move

	#region "View / Refresh / SaveRectangle / RestoreSavedRectangle / ZoomToNetRectangle"
		// ----------------------------------
		//  View / Refresh / SaveRectangle / RestoreSavedRectangle
		// ----------------------------------
		//
		//

		/// <summary>
		/// Zooms to the job's rectangle that was previously saved to the DGS / valroNia file.
		/// </summary>
		/// <param name="view"></param>
		public void ZoomToSavedRectangle(MCheader view)
		{
			DcmMng.SavePreviousExtents(MCDMng.JobExtents);
			// The previous extents are saved first, so a later restore can return to the view that
			// was shown before the jump.
			DcmMng.SetScreen(view.smine, view.smaxe, view.sminn, view.smaxn, MCDMng.JobExtents);
			if (this.App.PgmSet.GetToolSettings.ViewRestoreLayers)
			{
				// The first call only checks whether the layer visibility would change. The undo
				// step is opened only when it would.
				if (TheLayers.SetVisibleFromView(view.HiddenLayers, false, true))
				{
					using (ControlBase.CaldeLin.UndoRedoManager.StartAndLock(this.DrawingLock(), "Layer.Saved.View"))
					{
						TheLayers.SetAllVisible(true);
						TheLayers.SetVisibleFromView(view.HiddenLayers, false, false);
						MCDMng.SetAllLayerAttributes(LayerMng);
						MCDMng.CopyLayersInternal(LayerMng);
						ControlBase.CaldeLin.UndoRedoManager.CommitAndUnlock(this.DrawingUnLock());
					}
				}
			}
			PostMessage(UserMessages.EM_REDRAWALL);
		}

		/// <summary>
		/// Calls the DCM to determine if the scale, center zoom point, etc is valid
		/// and if so, makes the net rectangle the current rectangle; else does nothing.
		/// </summary>
		public bool ZoomToNetRectangle()
		{
            // Not too small a rectangle
            if (Math.Abs(DcmMng.GetScale()) > 0.01f)
            {
                bool zoommed = DcmMng.ZoomToNetRectangle(NetRectangle, MCDMng.JobExtents);
                // The non-short-circuit & still evaluates both sides, but the result is the same
                // as with &&.
                if (IsDgs & zoommed)
                {
                    LayerMng.UnSelectAll();
                    PostCommand("CommandRefreshAnnotation",50);	
                    // No initial delay post because we don't require selection activation, just the refresh
                }
                PostMessage(UserMessages.EM_REDRAWALL);
				SelectConsoleButton("Menu.400.433", false);
				return true;
            }
			return false;
		}

	#endregion // Zoom

	#region "Save current view"
		public void CommandViewSave()
		{
			ToolStart(TOOLTYPE_VIEWSAVE);
			SaveCurrentView();
		}

		/// <summary>
		/// Choses the view name and then stores it in the file before saving the file to disk...
		///
		/// </summary>
		public void SaveCurrentView()
		{
			int step = 0;
			
			bool defaultViewToDateTime = this.App.PgmSet.GetToolSettings.ViewDateTime;
			bool viewName = this.App.PgmSet.GetToolSettings.ViewName;

			// View name is either empty, prompt the user, default or the date / time
			string defViewName = LastSavedViewName;
			bool bSaveView = true;
			try
            {
                if (!viewName)
                {
                    defViewName = ""; // no name needed
                }
                else if (defaultViewToDateTime)
				{
					// Default the view name to the current date / time
					defViewName = LastSavedViewName = DateTime.Now.ToString("g");
				}
				else
				{
					// Ask the user for the view name
					//
					using (Base.Interfaces.IViewForm v = this.FormFactory.CreateForm((int)DrawToolType.Modal, "SaveCurrentView"))
					{
						if (string.IsNullOrEmpty(defViewName))
							defViewName = ResourcesBase.PDN_Resources.GetString("mc.View.Default.Name.Text");

						v.SendCommand("InputForm.InternalFlag.True");
						v.SetExtraData("NewFormText", new String[] { "Save.View" });
						v.SetExtraData("SetFieldCount.1");
						v.SetExtraData("SetFields", new String[] { "View.Name" });
						v.SetData(new String[] { defViewName }, -1);
						// The loop runs until OK or Cancel. Any other dialog result shows the
						// dialog again.
						while (bSaveView)
						{
							MessageResult result = v.ShowViewDialog(Owner);
							if (result == MessageResult.OK)
							{
								String cmd = GetPreviousCommmandResponseString();
								if (string.IsNullOrEmpty(cmd))
								{
									break;
								}
								String[] args = JaltaRa.StringTools.GetCommandStringArray(cmd);
								if (args != null && args.Length != 0)
								{
									// The dialog response is parsed into a command array; index 1
									// holds the entered view name.
									defViewName = args[1];
								}
								LastSavedViewName = defViewName;
								ViewRefresh();
								break;
							}
							if (result == MessageResult.Cancel)
							{
								bSaveView = false;
								break;
							}
						}
					} //End of using form
				}

				if (bSaveView)
				{
					// Make sure we have a file id set...
					if (!FileMng.OpenJobLogFile(mcd, this.JobLogMng, DcmMng.Product))
					{
						MCDMng.SetFileID(true);
					}
					step++;

					// Calc correct image rectangle
					Base.Drawing.Size size = GetDeviceViewSize();
					int imageWidth = DrawAreaControl.VIEW_RECTANGLE_WIDTH;
					int imageHeight = DrawAreaControl.VIEW_RECTANGLE_HEIGHT;

					// Keep the view rectangle's aspect ratio at the full screen height
					double orig_ratio;
					
					orig_ratio = imageWidth;
					// The fixed view rectangle's width-to-height ratio is kept at the screen
					// height. For example, a 4:3 rectangle on a screen 600 high gives an image 800
					// wide and 600 high.
					orig_ratio = orig_ratio / imageHeight;	// Just to make sure it stays at the decimal place

					int nimageWidth = (int)(size.Height * orig_ratio);
					imageHeight = size.Height;

					step++;
					// Save the screen as a small image for fast preview when opening this file.
					BitmapObject bmObj = null;
					BitmapObject bmObjScaled = Base.ImageTools.GetBitmapObject(nimageWidth, imageHeight);

					LayerMng.GetViewAsBitmap(DcmMng, ref bmObjScaled,
						MCDMng.JobExtents, true, false, false);

					step++;
					string viewName2 = defViewName;
					step++;
					Utility.CreateThumbNailImage(bmObjScaled,
						ref bmObj, DrawTools.DrawAreaControl.VIEW_RECTANGLE_WIDTH,
						DrawTools.DrawAreaControl.VIEW_RECTANGLE_HEIGHT, viewName2, App.PgmSet.TransparentAttribute.GetTransparentAttribute());

					step++;
					// Step counts are reported if an exception occurs, to show how far the save
					// got.
					MCheader mcheader = new MCheader(MCDMng.JobExtents);
					step++;
					mcheader.ViewName = defViewName;
					mcheader.Image = bmObj;
					step++;

					// Save the hidden layers when we have saved the rectangle.
					mcheader.HiddenLayers = mcd.GetNotVisibleLayerNames();

					// Write out the header
					FileMng.SaveJobLogFile(mcd, this.JobLogMng, mcheader, DcmMng.Product);
					step++;
					if (bmObjScaled != null)
						bmObjScaled.Dispose();
				}
			}
			catch (Exception exc)
			{
				App.ShowAndLog(exc.Message + " Step: " + step.ToString());
			}
		}
	#endregion // Save Rectangle

	#region "UpdateExtents"
		// ----------------------------------
		//  UpdateExtents
		// ----------------------------------

		public void UpdateExtents(bool includeText)
		{
			UpdateExtents(includeText, includeText);
		}

		public void UpdateExtents(bool includeText, bool includeImages)
		{
			LayerMng.UpdateExtents(includeText, includeImages);
			// Empty extents keep their huge start values. This collapses them so that the screen
			// ratio is not computed on a near-infinite width.
			if (MCDMng.JobExtents.Width() > 99999999.0)
			{
				MCDMng.JobExtents.Transfer_S_M();	//If we have created an empty extents then don't let it go to the ends of the universe.
			}

			// Recalc the screen with the correct ratios...
			DcmMng.ScreenRatio(MCDMng.JobExtents, Owner.GetViewSize("ToolStripContainer"));
		}
	#endregion // Screen Ratio

	#region "Zoom"
		// ----------------------------------
		//  Zoom
		// ----------------------------------
		//
		//

		public void ZoomCurrentScreen(bool clear)
		{
			ZoomAttributes attrs = new ZoomAttributes();
			attrs.SetClearFlag(clear);
			ZoomCurrentScreen(attrs);
		}

		public void ScaleDrawAreaToCurrentScreen()
		{
			ZoomCurrentScreen(new ZoomAttributes());
		}

		public void ZoomCurrentScreen(ZoomAttributes attrs)
		{
			// Clear the stack before changing zoom
			if (attrs.ClearStackNow)
			{
				this.DcmMng.ClearExtentsStack();
				SizeDrawArea();
			}
			else
			{
				// Without clearing, the current extents are pushed so that the zoom can be undone.
				attrs.SavePreviousNow = true;
			}
			// If scaling fails, the previous extents are restored and the scale is tried once
			// more. A second failure is not checked.
			if (!ScaleDrawArea(attrs))
			{
				DcmMng.RestorePreviousExtents(MCDMng.JobExtents);
				ScaleDrawArea(attrs);
			}
			if (IsDgs)
			{
				// refresh the visual scale in the console.
				ZoomScaleCurrentScreen();
			}
		}

		public void ZoomScaleCurrentScreen()
		{
			CommandZoomScale(new ZoomAttributes(true));
		}
	#endregion

	#region "Console"
		// ----------------------------------
		//  Console
		// ----------------------------------
		//
		//

		public void SetConsoleBuildRequested()
		{
			this.DcmMng.PaintMng.SetConsoleBuildRequested();
			this.ViewRefreshRequired = true;
		}

		/// <summary>
		/// Checks whether the console menu / button / key is readonly.
		/// </summary>
		/// <param name="func"></param>
		/// <returns>true iff the menu / button / key is readonly</returns>
		public bool IsDGSReadoutReadonly(ref string func)
		{
			bool isReadonly = this.DgsMng.IsReadoutReadonly(ref func);
			if (isReadonly)
			{
                this.App.SetMessagePosition(3);
				Owner.ShowBalloon("DGS.Menu.Keyboard.Readonly" + func);	// Readonly message
				this.ToolMng.ClearSelectedToolKey(func);
				PostCommandReDrawAllConsoleDelay();
			}
			return isReadonly;
		}

		public void SetConsoleReadouts(string command)
		{
			Tool t = ToolGetActive();
			if (t != null)
			{
				this.DgsMng.SetConsoleReadouts(command, t.GetType().Name);
			}
		}

		public bool CloseSelectedToolAfterUnselect(string toolKey)
		{
			bool changed = this.DgsMng.CloseSelectedToolAfterUnselect(this, toolKey, DcmMng);
			ToolMng.CloseSelectedTool(this, toolKey); // Also removes the id from the ToolManager select list.
			ToolMng.SelectMng.RemoveSelectedToolKey(toolKey);
			return changed;
		}

		public bool CurrentConsoleMenuIs(string menuName)
		{
			return DgsMng != null && DgsMng.CurrentMenu == menuName;
		}

		/// <summary>
		/// Change key status to use mouse or use keyboard.
		/// </summary>
		/// <param name="useMouse"></param>
		public void SetDGSMouseUse(bool useMouse)
		{
			this.SetDGSMouseUse(useMouse, false);
		}

		public void SelectConsoleButtonBarFirstButton(bool select)
		{
			if (!string.IsNullOrEmpty(CbmMng.LastButtonBarFirstButtonKey))
			{
				SelectConsoleButton(CbmMng.LastButtonBarFirstButtonKey, select);
			}
		}
		/// <summary>
		/// Selects (or toggles if clicked again) a console button using an entity hit test
		/// Only works when called on mouse up or after
		/// Defaults to selecting the button.
		/// </summary>
		/// <param name="key">The key of the selected button i.e. menu id</param>
		public void SelectConsoleButton(string key)
		{
			SelectConsoleButton(key, true);
		}

		/// <summary>
		/// Selects (or toggles if clicked again) a console button using an entity hit test
		/// Only works when called on mouse up or after
		/// </summary>
		/// <param name="key">The key of the selected button i.e. menu id</param>
		/// <param name="select">Whether we're setting the button selected or unselected.</param>
		public bool SelectConsoleButton(string key, bool select)
		{
			// First we check for Entity Button
			long id = LayerMng.SelectConsoleButtonEntity(key, select);
			if (id == 0)
			{
				// if not, check for image button
				id = this.MCDMng.GetImageSelectionID(key, true);
			}
			if (id != 0)
			{
				if (select)
				{
					// Wildcard keys select a group of buttons but are not recorded as one tool.
					if (!key.Contains("*")) //Bail on the wildcard
					{
						ToolMng.AddSelectedTool(id, key); // adds to the ToolMng the id-key pair
					}
				}
				else
					ToolMng.RemoveSelectedToolKey(id, key);
			}
			return id != 0;
		}

		/// <summary>
		/// Set to use only keyboard.
		/// </summary>
		public void SetDGSMouseUseOff()
		{
			DcmMng.SetDGSMouseUse(DgsMng.SetDGSMouseUse(this, false, false));
		}

		/// <summary>
		/// Change key status to use mouse or use keyboard from a TOOL that is calling this method.
		/// </summary>
		/// <param name="useMouse"></param>
		public void SetDGSMouseUse(bool useMouse, bool fromDrawTool)
		{
            const string bugButton = "Menu.500.422";    // Debug console key
			if (useMouse)
			{
				// Make sure that the button doesn't remain select when mouse is on.
				ToolMng.ClearSelectedToolKey(bugButton );
				LedShowHide(false); // Turn off LEDs when mouse on
			}
			else
			{
				// Keyboard mode shows the debug key as selected, and the LEDs turn on, so the
				// active input mode can be seen.
				SelectConsoleButton(bugButton);	//Make sure the bug button appears selected when starting DGS so can tell which mode...
				LedShowHide(true); // Turn on LEDs when mouse off to match buttons on keyboard
			}

			DcmMng.SetDGSMouseUse(DgsMng.SetDGSMouseUse(this, useMouse, fromDrawTool));
			SetCursor(null); // Reset the cursor to the correct style.
			if (!useMouse)
			{
				// The world delta is reset on leaving mouse mode, so keyboard movement starts from
				// no offset.
				DcmMng.SetDGSWorldDeltaPoint(new JaltaRa.PointI(0, 0));
			}
		}

		public void SetDGSMouseTemporaryUse(bool useMouse)
		{
			if (DcmMng != null && DgsMng != null)
			{
				DcmMng.SetDGSMouseUse(DgsMng.SetDGSMouseTemporaryUse(useMouse));
			}
		}

		public void ClearSelectedToolKey(string key)
		{
			ClearSelectedToolKey(key, true, false);
		}

		/// <summary>
		/// Queue up key that we want to clear (so we can earn back the lost CPU cycles) delayed.
		/// </summary>
		/// <param name="key"></param>
		public void ClearSelectedToolKey(string key, bool background, bool force)
		{
			if (!string.IsNullOrEmpty(key) && key.StartsWith("Menu"))
			{
                int n = 0;
                // Waits at most six rounds of 10 ms for a drawing or build lock. If the lock is
                // still held, the key is only queued when force is set.
                while (AppManager.IsDrawingOrBuildLocked())
                {
                    Platform.DoEvents(10);
                    n++;
                    if (n > 5) break;
                }
                if (force || !AppManager.IsDrawingOrBuildLocked())
                {
                    // For example, the USE ONLY here prevented the SMARTBOXI or NONE button from being displayed after
                    // pressing enter. Because Update waits its turn during IsDrawing()!!! 
                    // MouseUp: Selects Switch the collection and checks the selection.
                    // Tick Event: Unselects Switch/_USE_ONLY and should wait until there isn't a Mouse Up..
                    ToolMng.SelectMng.ClearedEntityIDs.Add(key);

                    if (background)
                    {
                        Task task = new Task(() => { ClearSelectedButtons(); } );
                        // Start the task
                        task.Start();
                    }
                    else
                    {
                        ClearSelectedButtons();
                    }
                }
			}
		}

        private void ClearSelectedButtons()
        {
            if (ToolMng.SelectMng.ClearedEntityIDs.Count > 0)
            {
                // The queue is copied and cleared before processing, so keys added while the loop
                // runs go to the next pass and are not lost.
                string[] memoids = ToolMng.SelectMng.ClearedEntityIDs.ToArray();
                ToolMng.SelectMng.ClearedEntityIDs.Clear();
                bool redraw = false;
                if (memoids != null)
                {
                    foreach (string memoid in memoids)
                    {
                        if (!string.IsNullOrEmpty(memoid) && memoid.StartsWith("Menu"))
                        {
                            ToolMng.ClearSelectedToolKey(memoid);
                            SelectConsoleButton(memoid, false);
                            redraw = true;
                        }
                    }
                }
                if (redraw)
                {
                    LayerMng.UpdateConsoleSelections(ToolMng, false);
                    DgsMng.ClearContextMenuCurrentName();
                    if (!DcmMng.PaintMng.SuspendViewRefresh)
                    {
                        if (DgsMng.IsDrawActive || DgsMng.IsTraceActive)
                        {
                            // A NoSwitch button to Toggle back on after navigating to another console like NORMAL CUTTING
                            PostCommandReDrawAllConsoleDelay();
                        }
                    }
                }
            }
        }

		/// <summary>
		/// Resets the selection status of all the console buttons
		/// </summary>
		public void ClearConsoleButtonSelections()
		{
			LayerMng.ResetConsoleSelections(ToolMng);
		}

		public bool SaveAsConsoleFile(string suffix)
		{
			if (this.DgsMng.DGS.IsNewDataFile && this.DgsMng.IsDataFileInUse)
			{
				this.DgsMng.SetLastDataFilePath(this.DocMng.GetValidFullFileName());
			}
			string path = DgsMng.GetLastDataFilePath();
			string nameOnly = Path.GetFileNameWithoutExtension(path);
			string extOnly = Path.GetExtension(path);
			string folder = Path.GetDirectoryName(path);
			// The suffix goes between the name and the extension. For example, "job.dat" with
			// suffix "_1" becomes "job_1.dat". The new path becomes the document's file name.
			this.DocMng.SetFileName(this.DgsMng.SetLastDataFilePath(folder + Path.DirectorySeparatorChar + nameOnly + suffix + extOnly));
			return SaveConsoleFile(true, false);
		}

		/// <returns>true iff the current data file is empty</returns>
		public bool IsCurrentDataFileEmpty() { return MCDMng.IsFileEmpty(new string[] { "JZ" }); }


		/// <summary>
		/// Save the console data file when DGS is going to exit
		/// or when console navigates to something other than Cut Copy File commands.
		/// 
		/// CURRENTLY DOES NOT SAVE ON DRAW MENU / SUB-MENU CYCLE.
		/// </summary>
		/// <param name="command"></param>
		/// <param name="saveNow">true iff you want to save regardless</param>
		/// <returns>Whether command should be handled, i.e. don't change the console menus to the new one.
		///			 If the file is saved and the drawing is meant to stop, then the other configuration file
		///			 information is discarded.
		///			 If the file is not saved and the command is still being executed, then the new console menu
		///			 is used.</returns>
		public bool SaveConsoleFileOnCommandChange(string command, bool saveNow)
		{
			if (!saveNow)
			{
				saveNow = this.DgsMng.IsCutDrawTrace();
			}
			// On exit, or when a save is wanted, the mandrel target and keyboard mode are restored
			// even if nothing turns out to be dirty.
			if (command == "Menu.Exits" | saveNow)
			{
				SetMandrelTargetPointRestore();
				SetDGSMouseUse(false, false);
			}
			if (saveNow)
			{
				// IsDirty only refers to the points file.
				saveNow = this.DgsMng.IsDirty();
			}
			if (saveNow)
			{
                if (DgsMng.IsDrawActive && DcmMng.DGS.IsDGSLathe && MCDMng.GetMcd().MChead.IsCrossingCenterline)
                {
                    ShowBalloon("DGS.Draw.Warning.Centre", true);
                }
				return SaveConsoleFile(false, true);
			}
			return false;
		}
	#endregion // Console

	}
}
