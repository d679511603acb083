/******************************************************************************
** FILE:  			DrawAreaControl.cs
**
** PURPOSE:  		This file provides the drawing and handling of all
**					drawing classes. To isolate the PC implementation from the
**					Android version.
**
** CLASSES:			DrawAreaControl
**
** CREATED:  		September 12, 2004
*******************************************************************************/
using System;
using System.Collections;	 // For sorted list of objects
using Drawing = Base.Drawing;

using System.Runtime.Serialization.Formatters.Binary;
using File_MCD;
using JaltaRa;
using JaltaRa.GridCoordinate;
using System.IO;
using CommonSettings.Files;
using App = DrawTools.App.AppManager;
using ProgramException = DrawTools.App.ProgramException;

using CommonSettings;
using Base.Interfaces;
using Base.Images;
using ControlBase.CaldeLin;


namespace DrawTools
{
	/// <summary>
	/// This class provides the drawing and handling of all
	/// drawing classes. To isolate the PC implementation from the
	/// Android version
	/// </summary>
	public partial class DrawAreaControl : IDisposable
	{
		#region Object refresh and Redraw Operations

		public void CommandCopySelectionsToClip(string cmd)
		{
			// This fixed name, joined with the command, is the project description that goes on
			// the clipboard.
			const string appName = "valroNia";

			var mcdLx = new File_MCD.LX.LandXML(App.PgmSet);
			var lxManager = new File_MCD.LX.LandXMLManager(App.PgmSet);
			mcdLx.CreateApplication(NameMng.GetNameString("Company.Name"), NameMng.GetNameString("Company.Website"), NameMng.GetNameString("Company.Contact"), NameMng.GetNameString("Company.Contact.Email"));
			mcdLx.CreateProject(DocMng.FileNameNotNull, appName + "." + cmd);
			mcdLx.CreateUnits();
			LayerMng.CopySelectedObjects(mcdLx);
			// The selection is written as a LandXML string with company, project and units
			// headers, so it can be pasted into another drawing.
			ClipMng.CopyData(lxManager.SaveLandXMLString(mcdLx));
		}


		/// <summary>
		/// Control the editing of objects
		/// </summary>
		public void CommandEdit()
		{
			CommandEdit(false, "");
		}
		/// <summary>
		/// Control the editing of objects
		/// </summary>
		public void CommandEdit(bool clickthrough, string command)
		{
			bool DoNormal = true;
			bool done = false;

			// The last selected object comes first and the layer selection is the fallback; a
			// deleted or hidden object is dropped and clears LastSelectedObject.
			Entity en = LastSelectedObject;
			if (en == null) { en = LayerMng.GetSelectedEntity(); }
			if (en != null)
			{
				if (en.Deleted || !en.Visible) { LastSelectedObject = null; en = null; }
			}
			if (en != null)
			{
				Tool thisTool = ToolGetActive();
				Layer layer = LayerMng.GetLayerByID(en.LayerID);

				// On an internal layer outside the console, lines and arcs open the string tool
				// unless it is already active (49), and text opens the table string editor for the
				// table query command.
				if (layer != null && layer.LayerInternal && !IsDgs)
				{
					if (en.GetType() == typeof(DrawLine) || en.GetType() == typeof(Draw2PointArc))
					{
						if (thisTool.ToolType != 49 && clickthrough)
						{
							CommandString(true, false);
							done = true;
						}
					}
					else if (en.GetType() == typeof(DrawText) && string.Compare(command, "89.Query.Table", StringComparison.OrdinalIgnoreCase) == 0)
					{
						CommandString(true, true);
						done = true;
					}
				}
				// In console mode the object is always remembered, and the normal selection step
				// below is skipped.
				if (IsDgs)
				{
					DgsMng.EditMng.CurrentEditCommand = "";
					if (en.GetType() == typeof(DrawText))
					{
						if (thisTool.ToolType != 24 && clickthrough)
						{
							CommandText(true);
						}
						else
						{
							DoNormal = false;
						}
					}
					else if (en.GetType() == typeof(DrawPoint))
					{
						MCfilept pt = MCDMng.GetFilePoint(en.GetPointNo(Tool.POINT));
						if (pt != null && pt.IsValid())
						{
							ToolGetActive().LoadPointDetail(this, pt, null, true);
						}
					}
					else if (en.GetType() == typeof(DrawLine))
					{
						string key = "";
						bool loaded = false;
						// On a lathe, the bearing of a line picks the readout key: horizontal at
						// 90 or 270, vertical at 0, 180 or 360, and any other bearing gets the
						// general point-and-line key.
						if (IsDgs && DgsMng.DGS.IsDGSLathe)
						{
							var pTx = new[] { Tool.LINE_FROM, Tool.LINE_TO };
							MCfilept ptf = MCDMng.GetFilePoint(en.GetPointNo(pTx[0]));
							MCfilept ptt = MCDMng.GetFilePoint(en.GetPointNo(pTx[1]));

							if (ptf != null && ptf.IsValid() && ptt != null && ptt.IsValid())
							{
								var brg = ptf.Bearing(ptt);
								bool isH = SurveyMaths.issamebearing(brg, 90) || SurveyMaths.issamebearing(brg, 270);
								bool isV = SurveyMaths.issamebearing(brg, 0) || SurveyMaths.issamebearing(brg, 180) || SurveyMaths.issamebearing(brg, 360);
								if (!isH && !isV) { key = "SetConsoleReadoutsByTool.QueryPointAndLine"; } else if (isH) { key = "SetConsoleReadoutsByTool.QueryPointAndLine.H"; } else if (isV) { key = "SetConsoleReadoutsByTool.QueryPointAndLine.V"; }
								if (!string.IsNullOrEmpty(key))
								{
									DgsMng.EditMng.CurrentEditCommand = key;
									SendCommandMessage(key);
								}
								// The end nearer to the last click is loaded as the point detail;
								// on a tie the end point is used.
								if (ptf.Distance(DcmMng.LastClickWorldPoint) < ptt.Distance(DcmMng.LastClickWorldPoint))
								{
									ToolGetActive().LoadPointDetail(this, ptf, null);
								}
								else
								{
									ToolGetActive().LoadPointDetail(this, ptt, null);
								}
								DgsMng.ToggleEvent("hide.QDX");
								ToolGetActive().LoadLineDetailDGS(this, en, false);
								loaded = true;
							}
						}
						// If either end point is missing or not valid, or the machine is not a
						// lathe, the plain line query is used instead.
						if (!loaded)
						{
							DgsMng.EditMng.CurrentEditCommand = "SetConsoleReadoutsByTool.QueryLine";
							SendCommandMessage(DgsMng.EditMng.CurrentEditCommand);
							ToolGetActive().LoadLineDetailDGS(this, en, true);
						}
					}
					else if (en.GetType() == typeof(Draw2PointArc))
					{
						SendCommandMessage("SetConsoleReadoutsByTool.QueryArc");
						if (DgsMng.DGS.IsDGSLathe) { DgsMng.ToggleEvent("hide.QDX"); }
						ToolGetActive().LoadArcDetailDGS(this, en);
					}
					LastSelectedObject = en;
					DoNormal = false;
				}
				else if (!done)
				{
					if (en.GetType() == typeof(DrawText))
					{
						if (thisTool.ToolType != 24 && clickthrough)
						{
							CommandText(true);
						}
						else
						{
							DoNormal = false;
						}
					}
					else if (en.GetType() == typeof(DrawPoint))
					{
						if (thisTool.ToolType != 27 && clickthrough)
						{
							CommandQueryPoint();
						}
						else
						{
							DoNormal = false;
						}
					}
					else if (en.GetType() == typeof(DrawLine))
					{
						if (thisTool.ToolType != 28 && clickthrough)
						{
							CommandQueryLine();
						}
						else
						{
							DoNormal = false;
						}
					}
					else if (en.GetType() == typeof(Draw2PointArc))
					{
						if (thisTool.ToolType != 30 && clickthrough)
						{
							CommandQueryArc();
						}
						else
						{
							DoNormal = false;
						}
					}
					else
						DoNormal = false;
				}
				// Errors from selecting the object are silently ignored, so a failure leaves
				// LastSelectedObject and the refresh flag as they were.
				try
				{
					if (DoNormal)
					{
						ToolGetActive().SelectEntity(this, en, true, null);
						LastSelectedObject = en;
						MouseRefreshRequired = true;
					}
				}
				catch
				{
				}
			}
		}
		/// <summary>
		/// Execute the DeleteSelection command
		/// </summary>
		public void CommandDeleteSelection()
		{
			if (!PointEntryToolBarHasFocus) { DeleteSelection(); }
		}
		/// <summary>
		/// Control the text operations
		/// </summary>
		/// <param name="modify">The indicator of change to existing text</param>
		public void CommandText(bool modify)
		{
			ToolStart(24, modify ? "Modify" : "New");
		}
		/// <summary>
		/// Control the localisation operations
		/// </summary>
		/// <param name="modify">The indicator of change to existing localisation</param>
		public void CommandLocalisation(bool modify = false)
		{
			ToolStart(34, modify ? "Localisation" : "Localisation");
		}
		/// <summary>
		/// Control the string operations
		/// </summary>
		/// <param name="modify">The indicator of change to existing strings</param>
		/// <param name="table">The indicator of table or simple strings</param>
		public void CommandString(bool modify, bool table)
		{
			if (table) { ToolStart(49, modify ? "String.Modify.Table" : "String.New.Table"); }
			else { ToolStart(49, modify ? "String.Modify" : "String.New"); }
		}
		/// <summary>
		/// Control the point query operation
		/// </summary>
		public void CommandQueryPoint()
		{
			CommandQueryPoint(false);
		}
		/// <summary>
		/// Control the point query operation
		/// </summary>
		public void CommandQueryPoint(bool clickthrough)
		{
			ToolStart(27);
			CommandEdit(clickthrough, "");
		}
		/// <summary>
		/// Control the line query operation
		/// </summary>
		public void CommandQueryLine()
		{
			ToolStart(28);
			CommandEdit();
		}
		/// <summary>
		/// Control the arc query operation
		/// </summary>
		public void CommandQueryArc()
		{
			ToolStart(30);
		}
		/// <summary>
		/// Control the arc query offset operation
		/// </summary>
		public void CommandQueryArcOffset()
		{
			ToolStart(31);
		}
		/// <summary>
		/// Control the offset line query operation
		/// </summary>
		public void CommandQueryOffset()
		{
			ToolStart(29);
		}
		/// <summary>
		/// Control the area query operation
		/// </summary>
		public void CommandQueryArea()
		{
			ToolStart(32);
		}
		/// <summary>
		/// Control the opening of a Help File: This defaults to a local PDF
		/// </summary>
		public void CommandHelpContents()
		{
			Base.Platform.ShowHelp(Owner, App.PgmSet.HelpFile, "");
		}
		/// <summary>
		/// Delete All Objects in a Layer
		/// </summary>
		public void DeleteInLayer(Layer lay)
		{
			SortedList lineIDList = new SortedList();
			SortedList uphTmLst;
			for (int i = 0; i < TheLayers.Count; i++)
			{
				// Internal child layers of this layer are cleared of line work and text first, so
				// their line IDs are gathered before the points of the parent are deleted.
				if (TheLayers[i].ID != lay.ID && TheLayers[i].LayerInternal && TheLayers[i].ParentID == lay.ID)
				{
					TheLayers[i].GraphicEntities.DeleteLineWorkAndTextSelection(lineIDList);
				}
			}
			lay.GraphicEntities.DeleteLineWorkAndTextSelection(lineIDList);

			uphTmLst = LayerMng.GetPointNosUsedByOtherEntities();
			lay.GraphicEntities.DeletePointSelection(uphTmLst, 0, lineIDList, App.IsDGSValronia);
			if (lineIDList.Count > 0)
			{
				MCDMng.DeleteLinkedAnnotations(LayerMng, lineIDList);
			}
		}
		/// <summary>
		/// Delete All Selected Objects
		/// </summary>
		/// <returns ></returns>
		public int DeleteSelection()
		{
			return DeleteSelection(false);
		}
		/// <summary>
		/// Delete All Selected Objects
		/// </summary>
		/// <returns ></returns>
		public int DeleteSelection(bool force)
		{
			// Entities removed with their line work are gathered in lineIDList so linked
			// annotations can be removed after the points.
			SortedList lineIDList = new SortedList();

			int countLines = LayerMng.DeleteLineWorkAndTextSelection(lineIDList);
			// Points still used by other entities are gathered before the point delete so those
			// points are kept.
			SortedList uphTmLst = LayerMng.GetPointNosUsedByOtherEntities();
			int countPoints = LayerMng.DeletePointSelection(uphTmLst, lineIDList);
			// The undo transaction and redraw happen only when something was deleted, or when
			// force asks for them even when nothing was.
			if (countLines != 0 || countPoints != 0 || force)
			{

				using (UndoRedoManager.StartAndLock(DrawingLock(), "DeleteSelection"))
				{

					MCDMng.RemoveDeletedEntities(LayerMng, true);
					if (lineIDList.Keys.Count > 0)
					{
						MCDMng.DeleteLinkedAnnotations(LayerMng, lineIDList);
					}

					if (App.IsDGSMeltaDexOnly) { MCDMng.RemoveDGSPointsNotInUse(LayerMng, uphTmLst); }

					UndoRedoManager.CommitAndUnlock(DrawingUnLock());
				}

				ReDrawAll();
				// A negative point count is the number of selected points that were erased,
				// reported as a positive number; the count is still returned unchanged with its
				// sign.
				if (countPoints < 0) { StatusMessage("mc.Erase.SelectedPoint", (countPoints * -1).ToString()); } else { StatusMessage(); }
			}
			// The selection count is reset whether or not anything was deleted.
			LayerMng.ResetSelectionCount();
			if (countPoints != 0) { CommandRefreshAnnotation(); }
			return countPoints;
		}

		#endregion
		#region Project Specific Operations

		/// <summary>
		/// transform to the saved view rectangle as required
		/// </summary>
		/// <param name="view">The view to include extents and hidden layers</param>
		public void ZoomToSavedRectangle(MCheader view)
		{
			DcmMng.SavePreviousExtents(MCDMng.JobExtents);
			DcmMng.SetScreen(view.smine, view.smaxe, view.sminn, view.smaxn, MCDMng.JobExtents);
			// Layers are restored only when the setting is on and the view's hidden layers differ
			// from the current ones; the first call only tests for a difference and changes
			// nothing.
			if (App.PgmSet.GetToolSettings.ViewRestoreLayers && TheLayers.SetVisibleFromView(view.HiddenLayers, false, true))
			{
				using (UndoRedoManager.StartAndLock(DrawingLock(), "Layer.Saved.View"))
				{

					// All layers are made visible first so that only the view's hidden list ends
					// up hidden, whatever state the layers were in before.
					TheLayers.SetAllVisible(true);
					// Set all target layers to false
					TheLayers.SetVisibleFromView(view.HiddenLayers, false, false);
					MCDMng.SetAllLayerAttributes(LayerMng);
					MCDMng.CopyLayersInternal(LayerMng);

					UndoRedoManager.CommitAndUnlock(DrawingUnLock());
				}
			}
			PostMessage(32869);
		}
		/// <summary>
		/// transform to the net rectangle as required
		/// </summary>
		public bool ZoomToNetRectangle()
		{
			// Zooming is refused at a scale of 0.01 or less in magnitude, and false is returned.
			if (Math.Abs(DcmMng.GetScale()) > .01f)
			{
				bool reset = DcmMng.ZoomToNetRectangle(NetRectangle, MCDMng.JobExtents);
				if (IsDgs && reset)
				{
					LayerMng.UnSelectAll();
					PostCommand("CommandRefreshAnnotation", 50);
				}

				PostMessage(32869);
				SelectConsoleButton("Menu.400.433", false);
				return true;
			}

			return false;
		}
		/// <summary>Save the current view rectangle to a file (command wrapper)</summary>
		public void CommandViewSave()
		{
			ToolStart(3);
			SaveCurrentView();
		}

		/// <summary>
		/// Save the current view rectangle to a file
		/// </summary>
		public void SaveCurrentView()
		{
			bool viewdatetime = App.PgmSet.GetToolSettings.ViewDateTime;
			bool viewname = App.PgmSet.GetToolSettings.ViewName;
			bool work = true;
			string name = LastSavedViewName;
			int step = 0;

			try
			{
				if (!viewname)
				{
					name = "";
				}
				else
				{
					if (viewdatetime)
					{
						name = LastSavedViewName = DateTime.Now.ToString("g");
					}
					else
					{
						// A dialog is shown only when views are named and the date-time name is
						// off; with naming off the view is saved without a name.
						using (IViewForm frmInput = FormFactory.CreateForm(62, "SaveCurrentView"))
						{
							if (string.IsNullOrEmpty(name))
							{
								name = ResourcesBase.PDN_Resources.GetString("mc.View.Default.Name.Text");
							}

							frmInput.SendCommand("InputForm.InternalFlag.True");
							frmInput.SetExtraData("NewFormText", new[] { "Save.View" });
							frmInput.SetExtraData("SetFieldCount.1");
							frmInput.SetExtraData("SetFields", new[] { "View.Name" });

							frmInput.SetData(new[] { name }, -1);

							// The loop ends only on OK or Cancel; OK with no response still saves
							// under the default name, and Cancel stops the save.
							while (work)
							{
								Base.Messages.MessageResult result = frmInput.ShowViewDialog(Owner);
								if (result == Base.Messages.MessageResult.OK)
								{
									var data = GetPreviousCommmandResponseString();
									if (string.IsNullOrEmpty(data))
									{
										break;
									}

									string[] values = JaltaRa.StringTools.GetCommandStringArray(data);

									if (values != null && values.Length != 0)
									{
										// Index 1 of the command response holds the name, so a
										// response with one element throws here; the error is
										// caught below and the save is lost.
										name = values[1];
									}

									LastSavedViewName = name;
									ViewRefresh();
									break;
								}
								else if (result == Base.Messages.MessageResult.Cancel)
								{
									work = false;
									break;
								}
							}
						}
					}
				}

				if (work)
				{
					// If the job log cannot be opened, a new file ID is set before the view is
					// appended.
					if (!FileMng.OpenJobLogFile(mcd, JobLogMng, DcmMng.Product))
					{
						MCDMng.SetFileID(true);
					}
					// The step counter only tells, in the error log, how far the save got before
					// it failed.
					step++;
					Base.Drawing.Size sz3 = GetDeviceViewSize();

					var width = VIEW_RECTANGLE_WIDTH;
					var height = VIEW_RECTANGLE_HEIGHT;
					// The thumbnail's aspect ratio is kept at screen height; for example a 4:3
					// ratio with a 600 pixel high view gives an 800 by 600 bitmap.
					double delta = width;
					delta /= height;
					int width2 = (int)((double)sz3.Height * delta);
					height = sz3.Height;

					step++;
					BitmapObject bitmap = null;

					BitmapObject bOriginal = Base.ImageTools.GetBitmapObject(width2, height);

					LayerMng.GetViewAsBitmap(DcmMng, ref bOriginal, MCDMng.JobExtents, true, false, false);    // Return bitmap
					step++;
					string view = name;
					step++;
					Utility.CreateThumbNailImage(bOriginal, ref bitmap, VIEW_RECTANGLE_WIDTH, VIEW_RECTANGLE_HEIGHT, view, App.PgmSet.TransparentAttribute.GetTransparentAttribute());
					step++;
					MCheader mc = new MCheader(MCDMng.JobExtents);
					step++;
					mc.ViewName = name;
					mc.Image = bitmap;
					step++;
					// Set mandatory flag last Hidden Layers that are OFF
					mc.HiddenLayers = mcd.GetNotVisibleLayerNames();


					FileMng.SaveJobLogFile(mcd, JobLogMng, mc, DcmMng.Product);
					step++;
					if (bOriginal != null) { bOriginal.Dispose(); }
				}
			}
			catch (Exception e)
			{
				App.ShowAndLog(e.Message + " Step: " + step.ToString());
			}

		}

		/// <summary>
		/// Setup draw extents based on current layers
		/// </summary>
		public void UpdateExtents(bool includeText)
		{
			UpdateExtents(includeText, includeText);
		}

		/// <summary>
		/// Setup draw extents based on current layers
		/// </summary>
		public void UpdateExtents(bool includeText, bool includeImages)
		{
			LayerMng.UpdateExtents(includeText, includeImages);

			// If number returned too large, reset (spurious number problem)
			if (MCDMng.JobExtents.Width() > 99999999)
			{
				MCDMng.JobExtents.Transfer_S_M();
			}
			DcmMng.ScreenRatio(MCDMng.JobExtents, Owner.GetViewSize("ToolStripContainer"));
		}
		/// <summary>
		/// To rescale the entire drawing area determined by the screen area
		/// </summary>
		public void ZoomCurrentScreen(bool clear)
		{
			ZoomAttributes attrs = new ZoomAttributes();
			attrs.SetClearFlag(clear);

			ZoomCurrentScreen(attrs);
		}
		/// <summary>
		/// To rescale the entire drawing area determined by the screen area
		/// </summary>
		public void ScaleDrawAreaToCurrentScreen()
		{
			ZoomCurrentScreen(new ZoomAttributes());
		}
		/// <summary>
		/// To rescale the entire drawing area determined by the screen area
		/// </summary>
		public void ZoomCurrentScreen(ZoomAttributes attrs)
		{
			if (attrs.ClearStackNow)
			{
				DcmMng.ClearExtentsStack();
				SizeDrawArea();
			}
			else
			{
				// When the stack is not cleared, the extents in use are pushed first so they can
				// be restored if scaling fails.
				attrs.SavePreviousNow = true;
			}
			// If scaling fails, the previous extents are restored and scaling is tried once more;
			// the result of that second try is not checked.
			if (!ScaleDrawArea(attrs))
			{
				DcmMng.RestorePreviousExtents(MCDMng.JobExtents);
				ScaleDrawArea(attrs);
			}
			if (IsDgs)
			{
				ZoomScaleCurrentScreen();
			}
		}
		#endregion
		#region Control Management

		/// <summary>
		/// Send Zoom Scale command to Console
		/// </summary>
		public void ZoomScaleCurrentScreen()
		{
			CommandZoomScale(new ZoomAttributes(true));
		}

		public void SetConsoleBuildRequested()
		{
			DcmMng.PaintMng.SetConsoleBuildRequested();
			ViewRefreshRequired = true;
		}

		/// <summary>
		/// Determines if read only
		/// </summary>
		/// <param name="func">The function key to check</param>
		/// <returns></returns>
		public bool IsDGSReadoutReadonly(ref string func)
		{
			bool readonlyKey = DgsMng.IsReadoutReadonly(ref func);
			if (readonlyKey)
			{
				App.SetMessagePosition(3);
				Owner.ShowBalloon("DGS.Menu.Keyboard.Readonly" + func);
				ToolMng.ClearSelectedToolKey(func);
				PostCommandReDrawAllConsoleDelay();   // Bounces the toolbar flag
			}
			return readonlyKey;
		}
		/// <summary>
		/// Set Console Readouts
		/// </summary>
		public void SetConsoleReadouts(string command)
		{
			Tool tool = ToolGetActive();
			if (tool != null)
			{
				DgsMng.SetConsoleReadouts(command, tool.GetType().Name);
			}
		}
		/// <summary>
		/// The Console Tool Close Event Control
		/// </summary>
		/// <param name="toolKey">The key of the tool to close</param>
		public bool CloseSelectedToolAfterUnselect(string toolKey)
		{
			bool editReset = DgsMng.CloseSelectedToolAfterUnselect(this, toolKey, DcmMng);
			ToolMng.CloseSelectedTool(this, toolKey);
			ToolMng.SelectMng.RemoveSelectedToolKey(toolKey);
			return editReset;
		}
		/// <summary>
		/// Determines currentl menu
		/// </summary>
		public bool CurrentConsoleMenuIs(string menuName)
		{
			return DgsMng != null && DgsMng.CurrentMenu == menuName;
		}
		/// <summary>
		/// Set the Console for Mouse Operations
		/// </summary>
		/// <param name="useMouse">Flag that determines mouse operations access.</param>
		public void SetDGSMouseUse(bool useMouse)
		{
			SetDGSMouseUse(useMouse, false);
		}
		/// <summary>
		/// Select the Console Button Bar first button as a trace event
		/// </summary>
		///<param name="select">Select if true, unselect if false</param>
		public void SelectConsoleButtonBarFirstButton(bool select)
		{
			if (!string.IsNullOrEmpty(CbmMng.LastButtonBarFirstButtonKey))
			{
				SelectConsoleButton(CbmMng.LastButtonBarFirstButtonKey, select);
			}
		}
		/// <summary>
		/// Select a Console Button
		/// </summary>
		/// <param name="key">The key of the Console Button to select.</param>
		public void SelectConsoleButton(string key)
		{
			SelectConsoleButton(key, true);
		}
		/// <summary>
		/// Select a Console Button
		/// </summary>
		/// <param name="key">The key of the Console Button to select.</param>
		///<param name="select">Select if true, unselect if false</param>
		public bool SelectConsoleButton(string key, bool select)
		{
			long entityID = LayerMng.SelectConsoleButtonEntity(key, select);
			// When no console button entity has the key, an image selection is tried next; an ID
			// of 0 means nothing matched.
			if (entityID == 0) { entityID = MCDMng.GetImageSelectionID(key, true); }
			if (entityID != 0)
			{
				if (select)
				{
					// Keys with "*" select the button without being added to the selected tools.
					if (!key.Contains("*")) { ToolMng.AddSelectedTool(entityID, key); }
				}
				else
				{
					ToolMng.RemoveSelectedToolKey(entityID, key);
				}
			}
			return entityID != 0;
		}

		public void SetDGSMouseUseOff()
		{
			DcmMng.SetDGSMouseUse(DgsMng.SetDGSMouseUse(this, false, false));
		}
		/// <summary>
		/// Set the Console for Mouse Operations
		/// </summary>
		/// <param name="useMouse">Flag that determines mouse operations access.</param>
		/// <param name="fromDrawTool">Flag that determines if the request was from the DrawMng Intitialization.</param>
		public void SetDGSMouseUse(bool useMouse, bool fromDrawTool)
		{
			// This key is the console button for mouse use, selected when the console takes
			// control and cleared when the mouse does.
			string key = "Menu.500.422";
			if (useMouse)
			{
				ToolMng.ClearSelectedToolKey(key);
				LedShowHide(false);
			}
			else
			{
				SelectConsoleButton(key);
				LedShowHide(true);
			}
			DcmMng.SetDGSMouseUse(DgsMng.SetDGSMouseUse(this, useMouse, fromDrawTool));
			SetCursor(null);

			// Set back to Zero for Target
			if (!useMouse)
			{
				DcmMng.SetDGSWorldDeltaPoint(new PointI(0, 0));
			}
		}
		/// <summary>
		/// Set the Console for Mouse Operations
		/// </summary>
		/// <param name="useMouse">Flag that determines mouse operations access.</param>
		public void SetDGSMouseTemporaryUse(bool useMouse)
		{
			if (DcmMng != null && DgsMng != null) { DcmMng.SetDGSMouseUse(DgsMng.SetDGSMouseTemporaryUse(useMouse)); }
		}
		/// <summary>
		/// Clear an indicated Console Button
		/// </summary>
		/// <param name="key">The key indicating the Console Button to be cleared.</param>
		/// 
		public void ClearSelectedToolKey(string key)
		{
			ClearSelectedToolKey(key, true, false);
		}
		/// <summary>
		/// Clear an indicated Console Button
		/// </summary>
		/// <param name="key">The key indicating the Console Button to be cleared.</param>
		/// <param name="background">The key indicating the Console Button to be cleared.</param>
		public void ClearSelectedToolKey(string key, bool background, bool force)
		{
			if (!string.IsNullOrEmpty(key) && key.StartsWith("Menu"))
			{
				int step = 0;
				// Waits up to six rounds of about 10 ms for a drawing or console build lock to
				// clear before the button is queued.
				while (step <= 5 && DrawTools.App.AppManager.IsDrawingOrBuildLocked())
				{
					Base.Platform.DoEvents(10);
					step++;
				}
				// Unless forced, the key is dropped if the lock is still held after the wait, so
				// the button stays selected.
				if (force || !DrawTools.App.AppManager.IsDrawingOrBuildLocked())
				{
					// Keys are queued in ClearedEntityIDs so that one background pass can clear
					// several buttons that were requested close together.
					ToolMng.SelectMng.ClearedEntityIDs.Add(key);
					if (background)
					{
						// On the background path the clear runs on a thread-pool task;
						// ClearSelectedButtons then touches the tool and layer managers off the
						// calling thread.
						var clear_task = new System.Threading.Tasks.Task(() => { ClearSelectedButtons(); });

						clear_task.Start();
					}
					else
					{
						ClearSelectedButtons();
					}
				}
			}
		}
		void ClearSelectedButtons()
		{
			if (ToolMng.SelectMng.ClearedEntityIDs.Count > 0)
			{
				// The queue is copied and then emptied before buttons are cleared, so keys added
				// while the loop runs wait for the next pass.
				string[] keys = ToolMng.SelectMng.ClearedEntityIDs.ToArray();
				ToolMng.SelectMng.ClearedEntityIDs.Clear();
				bool found = false;
				if (keys != null)
				{
					foreach (string key in keys)
					{
						// Only keys beginning with "Menu" are console buttons; any other key is
						// skipped and does not count as found.
						if (!string.IsNullOrEmpty(key) && key.StartsWith("Menu"))
						{
							ToolMng.ClearSelectedToolKey(key);
							SelectConsoleButton(key, false);
							found = true;
						}
					}
				}
				if (found)
				{
					LayerMng.UpdateConsoleSelections(ToolMng, false);
					DgsMng.ClearContextMenuCurrentName();
					if (!DcmMng.PaintMng.SuspendViewRefresh)
					{
						// The console is redrawn only when view refresh is not suspended and a
						// draw or trace session is active.
						if ((DgsMng.IsDrawActive || DgsMng.IsTraceActive))
							PostCommandReDrawAllConsoleDelay();   // Bounces the toolbar flag
					}
				}
			}
		}
		/// <summary>
		/// Clear all the Console Buttons for every tool
		/// </summary>
		public void ClearConsoleButtonSelections()
		{
			LayerMng.ResetConsoleSelections(ToolMng);
		}
		/// <summary>
		/// Save a file after a console event
		/// </summary>
		/// <param name="suffix">The suffix of the file name.</param>
		public bool SaveAsConsoleFile(string suffix)
		{
			if (DgsMng.DGS.IsNewDataFile && DgsMng.IsDataFileInUse)
			{
				DgsMng.SetLastDataFilePath(DocMng.GetValidFullFileName());
			}
			string filenm = DgsMng.GetLastDataFilePath();
			string name = Path.GetFileNameWithoutExtension(filenm);
			string ext = Path.GetExtension(filenm);
			string path = Path.GetDirectoryName(filenm);

			// The suffix goes between the base name and the extension, for example "job.mcd" with
			// suffix "_2" becomes "job_2.mcd" in the same folder.
			DocMng.SetFileName(DgsMng.SetLastDataFilePath(path + Path.DirectorySeparatorChar + name + suffix + ext));
			return SaveConsoleFile(true, false);
		}
		/// <summary>
		/// Determin if the current data file has no measured points    
		/// </summary>
		public bool IsCurrentDataFileEmpty()
		{
			return MCDMng.IsFileEmpty(new[] { "JZ" });
		}
		/// <summary>
		/// Save a file after a command event change
		/// </summary>
		/// <param name="command">The command that resiides in the tool strip field.</param>
		/// <param name="saveNow">Forece Save this point.</param>
		public bool SaveConsoleFileOnCommandChange(string command, bool saveNow)
		{
			// When a cut, draw or trace session is active, every command change counts as a save
			// request.
			if (!saveNow) { saveNow = DgsMng.IsCutDrawTrace(); }
			if (command == "Menu.Exits" || saveNow)
			{
				// On exit or a save request the mandrel target point is restored and the mouse is
				// handed back to the console before any write.
				SetMandrelTargetPointRestore();
				SetDGSMouseUse(false, false);
			}

			// A save that is wanted still happens only if the console has unsaved changes.
			if (saveNow) { saveNow = DgsMng.IsDirty(); }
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
		/// <summary>
		/// Save the last file used.
		/// </summary>
		public bool SaveConsoleFile()
		{
			return SaveConsoleFile(false, true);
		}
		/// <summary>
		/// Save a console data file event.
		/// </summary>
		/// <param name="force">Force Save this point.</param>
		/// <param name="endCommand">End the Command.</param>
		public bool SaveConsoleFile(bool force, bool endCommand)
		{
			log(@"SaveFilePath-LastFilePath: " + DgsMng.GetLastDataFilePath());
			log(@"SaveConsoleFile NOW: " + DocMng.GetValidFullFileName());
			bool backupCreated = false;

			if (endCommand) { DgsMng.ToggleEvent("end.move"); }
			if (DgsMng.DGS.IsNewDataFile && DgsMng.IsDataFileInUse)
			{
				// A new data file with no measured "JZ" points is not saved at all, yet true is
				// returned, so callers see an empty new job as saved.
				if (!IsCurrentDataFileEmpty())
				{
					DgsMng.SetLastDataFilePath(DocMng.GetValidFullFileName(), true);       // Unchange
					App.SaveJobName();
				}
				else { return true; }
			}
			if (endCommand) { DgsMng.EndNewMenu(this); }
			// The write happens only for a data file in use during a cut, draw or trace session,
			// and while a cut is active only when forced.
			if (DgsMng.IsDataFileInUse && DgsMng.IsCutDrawTrace() && (!DgsMng.IsCutActive || force))
			{
				bool isvalid = false;
				string fileName = DgsMng.GetLastDataFilePathValidPathOnly(ref isvalid);
				App.PgmSet.ConsoleMng.WriteLine(" SaveConsoleFile: " + fileName);
				bool isdxf = App.SaveJobAsDXF;
				try
				{
					string ext = Path.GetExtension(fileName);
					// A name whose extension is not a drawing-save type gets ".dxf" or ".mcd" from
					// the DXF setting; the folder part is kept, so the file stays in the data
					// folder.
					if (!CSconstants.IsExtensionDrawingSave(ext))
					{
						fileName = Path.ChangeExtension(fileName, isdxf ? ".dxf" : ".mcd");
					}

					if (endCommand)
					{
						// Delete Empty polylines
						MCDMng.DeleteEmptyPolylineLayers(LayerMng);
					}

					// A backup is made only when a command ends, backups are turned on and the
					// file is not already a backup type, so a backup is never backed up again.
					if (endCommand && App.PgmSet.GetGeneralSettings.SaveBackup && !CStools.IsExtensionTypeBackup(ext))
					{
						Utility.BackupExistingDataFile(fileName, isdxf);
						backupCreated = true;
					}
					// Waits for any drawing or build lock to clear before the file is written, so
					// the saved data is not caught halfway through a change.
					DrawTools.App.AppManager.WaitIfDrawingOrBuildLocked();
					using (Stream stream = DocManagerBase.GetCreateWriteFileStream(fileName))
					{

						SerializationEventArgs e = new SerializationEventArgs(new BinaryFormatter(), stream, fileName, false);
						if (isdxf)
						{
							SaveFile_DXF(e);
						}
						else
						{
							SaveFile_MCD(e);
						}
						e.SerializationStream.Close();
					}
				}
				catch (Exception expt)
				{
					if (Base.Platform.IsAndroid) { ShowBalloon("Error: " + fileName + " " + expt.Message); }
					else { Base.MessageBox.Show("Error: " + fileName + " " + expt.Message); }
					ProgramException.UnhandledException(expt, true);
					// The backup is restored only if one was made in this call; otherwise the
					// error is only reported.
					if (backupCreated)
					{
						string txt = "";

						if (Utility.RestoreBackupAfterError(fileName, isdxf))
						{
							txt = "File Restored";
						}
						else
						{
							txt = "File WAS NOT Restored. Please open from backups.";
						}

						if (Base.Platform.IsAndroid) { ShowBalloon(txt); }
						else { Base.MessageBox.Show(txt); }
					}
					// After a failed save the job is marked dirty when a command was ending,
					// and false is returned either way.
					if (endCommand) SetDirtyAlways(true);

					return false;
				}
			}
			// Reaching this point also covers the case where no write took place, so the dirty
			// flag is cleared and the save time is set even then.
			SetDirtyAlways(false);
			App.LastSaveDateTime = DateTime.Now;
			return true;
		}


		/// <summary>
		/// Move the job for the setup operation.
		/// </summary>
		/// <param name="vector">The move vector to apply</param>
		public void MoveJobForSetup(PointD vector)
		{
			// The job moves against the vector, while the readouts and the pan use it as given.
			DgsMng.MoveJobForSetup(this, vector.X * -1, vector.Y * -1);
			DgsMng.SetReadoutQDXYZ(vector);
			if (DgsMng.IsDrawActive && DgsMng.IsDrawMouseInUse)
			{
				mcd.MChead.PanShiftScreenbyVector(vector.X, vector.Y);
				ScaleDrawArea(new ZoomAttributes());
			}
		}
		/// <summary>
		/// Reject selections when there is a change in state
		/// </summary>
		public void RejectLayer(string[] layers)
		{
			MCDMng.RejectLayer(layers);
			LayerMng.RejectLayer(layers);
		}

		public void ResetComms(bool force)
		{
			DgsMng.Comms_ResetStats(this, force);
		}

		public void ResetAfterConsoleSelection()
		{
			if (DcmMng != null && DgsMng != null && DgsMng.IsCutActive)
			{
				DcmMng.PanMng.PanningInProgressMouseorCutter = false;
				DcmMng.PanMng.PanningDGSCutInProgress = false;
				DgsMng.ResetCutPanMode();
			}
		}

		public bool IsConsoleRebuildRequired()
		{
			return IsConsoleAvailable && CbmMng != null && CbmMng.RebuildAfterClick;
		}

		/// <summary>
		/// Re Display the Console after a selection
		/// </summary>
		public void RedisplayAfterConsoleSelection(string menuLayout, bool reverse, bool keepSelections)
		{
			if (IsConsoleRebuildRequired())
			{
				DgsMng.RedisplayAfterConsoleSelection(this, menuLayout, reverse);
				MouseRefreshRequired = true;
			}
		}
		/// <summary>
		/// Check for communications loss
		/// </summary>
		/// <returns></returns>
		public bool OpenConsoleCommsErrorCheck(bool forceNow)
		{
			string menuLayout = DGSManagerBase.Menu_DAQ_Lost_USB_Only_Blue;
			if (forceNow)
			{
				return OpenConsoleCommsErrorCheck(ref menuLayout, forceNow);
			}
			// Without force, an error is raised only when it is active and not yet shown, the
			// console is comms-sensitive or the status is in error, and a stored, read or status
			// error exists.
			if (App.IsCommsErrorActive && !App.Comms.IsErrorShown)
			{
				if (DgsMng.IsCommsSensitive || App.Comms.IsStatusError)
				{
					if (App.PgmSet.GetToolSettings.IsCommsError() || DgsMng.IsCommsReadError || App.Comms.IsStatusError)
					{
						return OpenConsoleCommsErrorCheck(ref menuLayout, true);
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Check for the Comms Status being in error
		/// </summary>
		public bool OpenConsoleCommsErrorCheck(ref string menuLayout, bool forceNow)
		{
			// This check only applies when the program runs in cut-navigation mode with comms
			// active; otherwise it always reports no error.
			if (!App.IsDGSMeltaDexOnly || !App.IsCommsActive) { return false; }

			bool isError = false;
			int step = 0;
			// Events are pumped between polls so the interface keeps running while it waits for
			// the first comms data.
			while (!App.Comms.IsCommsDataAvailable && step < 20)
			{
				Base.Platform.DoEvents(200);
				step++;
			}
			// Twenty polls of 200 ms each give about four seconds for comms data to arrive; if
			// none arrives the check gives up and reports no error rather than guessing.
			if (step > 19)
			{
				return false;
			}
			// When forced and the status is not already in error, the error flag is set, the
			// lost-comms menu is posted and the error is marked as shown, so the forced path
			// returns before the status checks below.
			if (forceNow)
			{
				if (!App.Comms.IsStatusError)
				{
					App.PgmSet.GetToolSettings.SetCommsError();
					PostCommand(menuLayout, true);
					App.Comms.SetErrorShown();
					return true;
				}
			}
			if (App.IsCommsErrorActive || App.Comms.IsStatusError)
			{
				isError = true;
				if (App.Comms.IsStatusError)
				{
					// The status error is raised only once; both shown flags must be clear, and
					// Set902ErrorNow marks it so that later checks do not post the menu again.
					if (!App.Comms.IsErrorShown && !App.Comms.IsErrorShown902)
					{
						App.Comms.Set902ErrorNow();
						if (Base.Platform.IsAndroid)
						{
							menuLayout = DGSManagerBase.Menu_DAQ_Lost_Status_Orange;
							PostCommand(menuLayout, 1000);
							ShowBalloon("DGS.Comms.Check");
						}
					}
				}
				else if (menuLayout == DGSManagerBase.Menu_DAQ_Lost_USB_Only_Blue && Base.Platform.IsAndroid)
				{
					App.Comms.SetErrorShown();
					SetLedErrorShown(true);
					DgsMng.ToggleSwitch(this, "Close.Event");
					App.PgmSet.GetToolSettings.ClearCommsError();
				}
			}

			return isError;
		}

		/// <summary>
		/// Open a console data file
		/// </summary>
		public bool OpenConsoleFileInitial(string menuLayout, bool stopFlash)
		{
			bool ok = DgsMng.SetConsoleMenuDefaultsBeforeNewJob(this, menuLayout);

			// When the menu defaults cannot be set, the pending message is shown at once and false
			// is passed to the caller.
			if (!ok) { Owner.SendCommand("MessageDisplayNow"); }
			return ok;
		}
		#endregion Project Specific Operations
	}
}
