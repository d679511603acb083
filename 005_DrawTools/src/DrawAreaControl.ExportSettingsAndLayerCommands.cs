/*
 * Routes export, settings, layer, annotation, regression and clipboard commands from the drawing
 * area to the shared managers: LayerMng and MCDMng hold the drawing, DcmMng the display state,
 * ToolMng and the ToolStart helpers the active tool, and JobLogMng the log. File exports follow
 * one pattern: build a FileManagerBase, set its open type, open, write through it, then close or
 * dispose and log the file name. Commands that change the drawing open an UndoRedoManager step
 * with DrawingLock(), bring MCDMng in line with LayerMng, commit with DrawingUnLock(), and only
 * then redraw. Many commands do no more than start a tool by its DrawToolType.
 */
using ResourcesBase;
using SharedControls;
using JaltaRa;
using ControlBase.CaldeLin ;
using Base;
using CommonSettings;
using Base.Interfaces;
using DrawTools.App;
using File_MCD;

using File_MCD.FileOperations;
using System;
using System.Collections;
using System.Collections.Generic ;
using System.Diagnostics;
using System.IO;
using System.Text;

using Base.Drawing ;

namespace DrawTools
{
#pragma warning disable IDE1006

	/// <summary>
	/// Generic Drawing area control that supports any shapes that are inherited from the DrawTools class
	/// </summary>
	public partial class DrawAreaControl : IDisposable
	{
		#region Dgs Processing

		/// <summary>
		/// Builds the console menu through LayerMng, which returns the entity to select. If
		/// DgsKeyboardMng treats the layout as cachable, the console layer's entities are stored
		/// under the layout name. Returns true only when that caching happened.
		/// </summary>
		public bool CreateAndLoadConsoleMenuFromArray(string layout,
			ArrayList items, int menuNumberSelected, bool applyScale, int layerNo, bool skipSelections, bool firstTime)
		{
			// Stays false when the layout is not cachable or the console layer for layerNo is not
			// found.
			bool layoutCached = false;
			Entity selectNow = LayerMng.CreateAndLoadConsoleMenuFromArray(items,
				menuNumberSelected, applyScale, layerNo,
				DgsMng.GetDGSGrid(DcmMng.ConsoleSize), firstTime);

			if (DgsKeyboardMng.IsCachableLayout(layout))
			{
				Layer l = LayerMng.GetConsoleLayer(layerNo);
				if (l != null)
				{
					// The cache gets an array of the layer's entities as they are at this moment.
					this.DgsKeyboardMng.AddLayout(layout, l.GraphicEntities.ToArray());
					layoutCached = true;
				}
			}

			// Selection runs after caching, so the cached entities are the ones built by the call
			// above.
			SelectConsoleMenuItem(skipSelections, selectNow);

			return layoutCached;
		}

		/// <summary>
		/// This cannot be called from back task results area. It only works when run directly from main thread
		/// </summary>
		/// <param name="skipSelections"></param>
		/// <param name="selectNow"></param>
		private void SelectConsoleMenuItem(bool skipSelections, Entity selectNow)
		{


			// selectNow is cast to DrawImage, so any entity that is selected here must be a
			// DrawImage or the cast throws.
			if (!skipSelections && selectNow != null)
			{
				 
				this.SelectConsoleButton(((DrawImage)selectNow).GetCleanFileName());

			}
			// The button bar is flagged as displayed even when the selection is skipped or there
			// is nothing to select.
			CbmMng.ConsoleButtonBarDisplayed = true;
		}

		#endregion		
        

        /// <summary>
        /// Dispatches on an exact, case-sensitive match of ext. sym, lin and ttl open a modal tool
        /// with a form, while xml and csv start their tool directly through ToolMng. Any other
        /// extension, including "SYM", does nothing.
        /// </summary>
        public void CommandExport(string ext, string fileName)
		{
			if (ext == "sym")
			{
				ToolStartModalToolWithForm(fileName, (int)DrawToolType.SaveSymbol);
				return;
			}
			if (ext == "lin")
			{
				ToolStartModalToolWithForm(fileName, (int)DrawToolType.SaveLinestyle);
				return;
			}
			if (ext == "ttl")
			{
				ToolStartModalToolWithForm(fileName, (int)DrawToolType.SaveTitleBlock);
				return;
			}
			if (ext == "xml")
			{
				ToolMng.StartTool((int)DrawToolType.SaveTaskList, fileName, this);
				return;
			}
			if (ext == "csv")
			{
				ToolMng.StartTool((int)DrawToolType.SaveTraverse, fileName, this);
			}
		}

		/// <summary>
		/// The using block disposes the file manager even if the save throws, and in that case the
		/// log line is not reached.
		/// </summary>
		public void SaveSymbolFile(string ext, string fileName, double  length, bool scale , int units,
			string xmlconfigdata)
		{
			using (FileManagerBase f = new FileManagerBase(GetApp().PgmSet, DocMng, fileName, ext))
			{
				f.SymbolLinestyleSave(LayerMng , MCDMng, length , scale , units, xmlconfigdata);
			}
			JobLogMng.StartLine("Saved: " + fileName);
		}

		/// <summary>
		/// Writes a title block file. If TitleBlockSave reports that the insertion point must move,
		/// the whole drawing is shifted and the file is written again.
		/// </summary>
		public void SaveTitleBlockFile(string ext, string fileName, string[] data , int units)
		{
			FileManagerBase f = new FileManagerBase(GetApp().PgmSet, DocMng);
			f.CurrentOpenType = FileManagerBase.OpenType.Write;
			f.OpenDocument(fileName, ext);

			// IPMoveOffset starts at its default value and is handed to both TitleBlockSave calls.
			// The check after the second call reads it.
			PointD IPMoveOffset = new PointD() ;
			SaveTTLReturns result = (SaveTTLReturns)f.TitleBlockSave(LayerMng, MCDMng, data, units, IPMoveOffset);
			switch (result)
			{
				case SaveTTLReturns.BadIP:
					App.Show("mc.No.Window.Points.Found");
					break;

				case SaveTTLReturns.LocationIPWrong:
					App.Show("mc.IP.Window.Point.Wrong");
					break;
				
				// The shift of every entity and the related-entity update happen inside one undo
				// step. The file is then closed, reopened with the Write open type set above, and
				// saved again so that it is written after the move.
				case SaveTTLReturns.IPMoveRequired:

					// This is awkward, we need to move all the drawing as well....
					using (ControlBase.CaldeLin.UndoRedoManager.StartAndLock(DrawingLock(), "Title.Block.Move")){
								System.Collections.SortedList SaveList = new System.Collections.SortedList();
								LayerMng.MoveAllEntities(SaveList,false, IPMoveOffset.X, IPMoveOffset.Y,
									0.0, false, false);
								UpdateRelatedEntities(SaveList);
								ControlBase.CaldeLin.UndoRedoManager.CommitAndUnlock(DrawingUnLock());
						}

					f.Close();
					f.OpenDocument(fileName, ext);
					f.TitleBlockSave(LayerMng, MCDMng, data, units, IPMoveOffset);

					// After the second save, a non-zero offset on either axis gives the "Bad"
					// message. A zero offset on both axes gives the "Moved" message.
					if (!SurveyMaths.iszero(IPMoveOffset.X) || !SurveyMaths.iszero(IPMoveOffset.Y))
					{
						Base.MessageBox.Show(PDN_Resources.GetStringNeverEmpty("mc.IP.Window.Point.Bad"));
					}
					else 
					{
						Base.MessageBox.Show(PDN_Resources.GetStringNeverEmpty("mc.IP.Window.Point.Moved"));
					}
					break;
			}

			// In the move case this closes the second open. The "Saved" line is logged for every
			// result, including BadIP and LocationIPWrong.
			f.Close();
			f.Dispose();
			JobLogMng.StartLine(PDN_Resources.GetStringCommon("Saved") + ": " + fileName);
		}

		/// <summary>
		/// Writes the setout in two passes. The first pass writes the csv form to a file named from
		/// "set.csv" and passes that file name to SetPostBackData. The second pass appends the set
		/// form and opens it for printing.
		/// </summary>
		public void SaveSetoutFile(uint pt, uint bspt, double radius, bool[] flags) 
		{
			FileManagerBase f = new FileManagerBase(GetApp().PgmSet, DocMng);
			f.CurrentOpenType = FileManagerBase.OpenType.Write;
			f.OpenDocument(null, "set.csv");
			f.SetoutSave(LayerMng, MCDMng, "csv", pt, bspt, radius, flags);
			JobLogMng.StartLine(PDN_Resources.GetString("mc.Setout.CSV.Complete")+ f.CurrentFileName);
			// SetPostBackData reads CurrentFileName before Close, while it still names the csv
			// file.
			SetPostBackData(f.CurrentFileName);
			f.Close();

			f.CurrentOpenType = FileManagerBase.OpenType.Append; //allow preview printer to open
			f.OpenDocument(null, "set");
			f.SetoutSave(LayerMng, MCDMng, "set", pt, bspt, radius, flags);
			f.OpenPrintFile();
			// Both the log line and the status message report the name from the second open.
			JobLogMng.StartLine(PDN_Resources.GetString("mc.Setout.Complete") + f.CurrentFileName);
			StatusMessage("mc.Setout.Complete", f.CurrentFileName);
			f.Dispose();
		}

		/// <summary>
		/// Maps a DocManager.Commands id to its action. Ids not listed here are ignored.
		/// </summary>
		public void CommandFromMessage(int commandID)
		{
			if (commandID == (int)DocManager.Commands.Cancel)
				ToolCancel();
			else if (commandID == (int)DocManager.Commands.Zoom)
			{
				ScaleDrawAreaToCurrentScreen();
				ReDrawAll();				
			}
			else if (commandID == (int)DocManager.Commands.ReDrawAll)
			{
				// ReDrawAll differs from RefreshView: it first sets the paint manager to draw
				// everything, then redraws and refreshes.
				DcmMng.SetPaintMngDrawAll();
                ReDrawAll();
				ViewRefresh();
			}
			else if (commandID == (int)DocManager.Commands.RefreshView)
				ViewRefresh();
			else if (commandID == (int)DocManager.Commands.Undo)
				CommandUndo();
			else if (commandID == (int)DocManager.Commands.Redo)
				CommandRedo();
			else if (commandID == (int)DocManager.Commands.Next)
			{
				DcmMng.SetPaintMngDrawAll();
				ViewRefresh();
                this.App.Show("Application.Next.Release");
			}

			else if (commandID == (int)DocManager.Commands.Save)
			{
				// A save is refused while the active tool is modal. The refusal goes to the job
				// log with an error sound, and no dialog is shown.
				if (!this.ToolGetActive().IsModal)
					CommandSave();
				else
				{
					this.JobLogMng.WriteLine("File save not valid now");
					Platform.PlaySystemSound("sndError");
				}
			}
		}
		/// <summary>
		/// Exports in AS5 form through the same open, write, close, dispose and log sequence as the
		/// title block save.
		/// </summary>
		public void CommandExportAS5(string ext, string fileName)
		{
			FileManagerBase f = new FileManagerBase(GetApp().PgmSet, DocMng);
			f.CurrentOpenType = FileManagerBase.OpenType.Write;
			f.OpenDocument(fileName, ext); 
			f.AS5Save(LayerMng, MCDMng);
			f.Close();
			f.Dispose();
			JobLogMng.StartLine(PDN_Resources.GetStringCommon("Saved") + ": " + fileName);
		}

		/// <summary>
		/// Writes data as-is, then opens the print file. Unlike the other exports, nothing is
		/// written to the job log.
		/// </summary>
		public void CommandExportText(string ext, string fileName, string data)
		{
			FileManagerBase f = new FileManagerBase(GetApp().PgmSet, DocMng);
			f.CurrentOpenType = FileManagerBase.OpenType.Write;
			f.OpenDocument(fileName, ext);
			f.SaveText(data);
			f.OpenPrintFile();
			f.Dispose();
		}

		/// <summary>
		/// Builds the target path, may zoom the view, renders the view to a bitmap, and saves it.
		/// For "preview" it saves a JPEG thumbnail. For any other ext it saves the full-size image
		/// in that format.
		/// </summary>
		public void CommandExportImage(string ext, string fileName)
		{
			StringBuilder full = new StringBuilder();
			Size szSrc;
			Base.Images.BitmapObject bo;

			if (string.IsNullOrEmpty(fileName))
			{
				// With no file name given, the path comes from the document's current file name.
				// If there is none, a default base folder joined to a fixed name is used.
				string s = Utility.GetCurrentPathFromDocMngFileName(this);
				if (s.Length == 0)
				{
					full.Append(Base.Platform.Execute(Base.Task.BaseDefault));
					full.Append(System.IO.Path.DirectorySeparatorChar);
					full.Append("valronia");
				}
				else {
					// Strips the last four characters, which assumes a dot and a three-letter
					// extension. For example, "D:\work\site.abc" becomes "D:\work\site".
					full.Append(s.Substring(0, s.Length - 4));
				}

			}
			else
			{
				full.Append(fileName);
			}

			// For a preview, a path with no ".jpg" anywhere is rebuilt as directory, name and
			// ".preview.jpg" from the lowercased copy. For example, "D:\work\Site" becomes
			// "d:\work\site.preview.jpg".
			if (ext == "preview")
			{
				string workname = full.ToString().ToLower();
				if (!workname.Contains(".jpg"))
				{
					full.Length = 0;
					string t = Path.GetFileNameWithoutExtension(workname);
					string p = Path.GetDirectoryName(workname);
					full.Append(string.Format("{0}{1}{2}{3}", p, Path.DirectorySeparatorChar, t, ".preview.jpg"));
				}
			}
			else
			if (!full.ToString().ToLower().Contains("." + ext))
			{
			    full.Append(".");
				full.Append(ext);
			}

			// Check for export before drawing is zoomed
			if (ext != "preview" && MCDMng.GetPointCount() == 0)
			{
				// Runs only for non-preview exports and only when MCDMng holds no points. The view
				// is refreshed after the zooms, before it is captured.
				for (int i = 0; i < 3; i++)
					CommandZoomExtents();

				ViewRefresh();
			}

			// The bitmap is sized to the current device view, and LayerMng renders into it using
			// the job extents from MCDMng.
			szSrc = GetDeviceViewSize();

			bo = Base.ImageTools.GetBitmapObject(szSrc.Width , szSrc.Height);
			 LayerMng.GetViewAsBitmap(DcmMng, ref bo, MCDMng.JobExtents, true, false, true);

			if (ext == "preview")
			{
				//This thumbnail shrink seems to snag from time to time, rot180 twice needed
				bo.RotateFlip(180,false);
				// Two 180-degree turns cancel each other out, so the image content keeps its
				// original orientation.
				bo.RotateFlip(180, false);

				int thw = 0;
				int thh = 0;
				// Only images wider than 640 are shrunk. The ratio decides the target width, and
				// the height is scaled to keep the aspect ratio.
				float ratio = (float)bo.Width / (float)bo.Height;

				//aspect ratio of 4x3 =1.3333
				//3.33x4.33
				//1.30769::1 = 1.3

				if (bo.Width > 640)
				{
					// round off 1.3 from 1.30769 give a bit of wiggle room
					if (ratio < 1.35 && ratio > 1.3)
					{
						// This range holds ratios close to 4:3. For example, 1024x768 has a ratio
						// of 1.333, so thw = 640 and thh = 768 / (1024 / 640) = 480.
						thw = 640;
						thh = System.Convert.ToInt32((float)bo.Height / ((float)bo.Width / (float)thw));
					}

					else if (ratio == 1.0)
					{
						// An exactly square image becomes 640x640.
						thw = 640;
						thh = thw;
					}
					else
					{
						// Any other ratio gets width 480. For example, 1920x1080 gives thh = 1080
						// / (1920 / 480) = 270.
						thw = 480;
						thh = System.Convert.ToInt32((float)bo.Height / ((float)bo.Width / (float)thw));
					}

				}
				else
				{
					// Images 640 wide or narrower keep their own size.
					thw = bo.Width;
					thh = bo.Height;
				}

				object bthumb = bo.GetThumbnailImage(thw, thh);

				// The thumbnail object is wrapped back into a BitmapObject so it can be saved. Its
				// format is always jpg, whatever the path says.
				Base.ImageTools.GetBitmapObject((object)bthumb).Save(full.ToString(), "jpg");
			    bo.Dispose();
                bo = null;
			}

			else
			{
				// Non-preview images are saved in the format named by ext, at full view size.
				bo.Save(full.ToString(), ext);
			    bo.Dispose();
                bo = null;
			 }

		}

		/// <summary>
		/// Starts the list selection tool, then reads the "PlotSettings" post-back entry. The
		/// selection only takes effect if the tool has stored that entry by the time ToolStart
		/// returns.
		/// </summary>
		public void CommandLoadPlotSettings()
		{
			ToolStart(new ToolListSelection(this.App, "PlotSettings", (int)DrawToolType.LoadPlotSettings));

			if (this.PostBackMng.ContainsData("PlotSettings"))
			{
				this.ProfileMng.LoadPlotSettings(this.PostBackMng.Get("PlotSettings"), this.App.PgmSet.GetPlotSettings);
			}
			// Clears the post-back store whether or not plot settings were found, which also drops
			// any other entries held there.
			this.PostBackMng.Clear();
		}

		public void CommandLoadTextStyle()
		{
			// Uses the same DrawToolType.LoadPlotSettings as the plot settings loader. Only the
			// name given to ToolListSelection differs.
			ToolStart(new ToolListSelection(this.App, "LoadTextSetting", (int)DrawToolType.LoadPlotSettings));
		}

		public void CommandCodeSettings()
		{
			ToolStart(new ToolModal(this.App, "CodeSettings", (int)DrawToolType.CodeSettings));
		}

		/// <summary>
		/// Lets you save all changed from the settings dialogs
		/// </summary>
		public void CommandSaveSettings()
		{
			// DgsMng may be null. The current profile is updated either way.
			if (DgsMng != null)
				DgsMng.SaveSettings();
			this.ProfileMng.UpdateCurrentProfile(false,false);
		}

		public void CommandSaveTextStyle()
		{
			ToolStart(new ToolListSelection(this.App, "SaveTextSetting", (int)DrawToolType.LoadPlotSettings));
		}

		public void CommandLayers()
		{
			ToolStart(new ToolModal(this.App, "Layers", (int)DrawToolType.Layers));
		}

		public void CommandPlotSettings()
		{
			ToolStartModalToolWithForm("PlotSettings", (int)DrawToolType.Settings);
		}

		/// <summary>
		/// Asks the job summary for a text plotting scale based on the general setting. The new
		/// scale is applied only if a summary is available and the scale is positive and different.
		/// For example, a general scale of 500 and a job scale of 250 calls the overload with 250,
		/// while a job scale of 0 changes nothing.
		/// </summary>
		public void CommandResetTextScale()
		{
			
			int textScale = this.App.PgmSet.GetGeneralSettings.TextScale;
			int newscale = textScale;
			CurrentSettingsJob cs = null;
			if (this.MCDMng.GetJobSummary(ref cs))
			{
				 newscale = cs.GetTextPlottingScale(textScale);
			}
			if (newscale != textScale && newscale > 0)
			{
				CommandResetTextScale(newscale);
			}
			
		}
		/// <summary>
		/// Stores the new scale first, then compares it with the old one through
		/// CommandAdjustTextScale. Giving the current scale again invalidates nothing and posts
		/// nothing.
		/// </summary>
		public void CommandResetTextScale(int newscale)
		{

			int textScale = this.App.PgmSet.GetGeneralSettings.TextScale;
			this.App.PgmSet.GetGeneralSettings.TextScale = newscale;
			if (CommandAdjustTextScale(textScale))
			{
				// The message, tool options reset and delayed redraw happen only in IsDGSValronia
				// mode or when not in DGS mode. In other DGS modes the scale still changes
				// silently.
				if (this.App.IsDGSValronia || !this.App.IsDGS)
				{
					string s = PDN_Resources.GetString("mc.Reset.Text.Scale");
					JobLogMng.AddPostBackMessage(string.Format(s, newscale), true);
					SetToolsOptions(true);
					PostCommandReDrawAllDelay();
				}
			}
		}
		/// <summary>
		/// Used for turning in and out various secret and nasty features
		/// </summary>
		/// <returns></returns>
		public bool CommandSecretSquirrel(string cmd)
		{
			int num = -1;
			if (cmd.Length > 6)
				 num = Utility.ToInt(cmd.Substring(cmd.Length - 6 ));

			bool isOn = false;
			isOn = AppManager.IsOdd(num);

			switch (num)
			{
				case 951 :
				case 952 :
					this.App.PgmSet.IsTrace = isOn;
					this.Owner.ShowBalloon("Trace: " + isOn.ToString()); 
					break;
				case 953 :
				case 954 :
					AppManager.IsPointDrawAttributesOn = isOn;
					this.Owner.ShowBalloon("Point Attr Draw: " + isOn.ToString()); 
					break;
				case 955 :
				case 956 :
					this.App.SetKeyboardShift( isOn);
					this.Owner.ShowBalloon("Keyboard Shift: " + isOn.ToString());
					break;
				case 957  :
				case 958 :
					this.App.SetCutRotationDegrees(isOn ? 90 :0);
					this.Owner.ShowBalloon("Rotation: 90: " + isOn.ToString());
					break;
				case 959 :
				case 960 :
					AppManager.IsConfigSaveOn= isOn;
					this.Owner.ShowBalloon("IsConfigSaveOn: " + isOn.ToString());
					break ;
				case 961 :
				case 962 :
					GetApp().PgmSet.SetErrorThrow (isOn);
					this.Owner.ShowBalloon("Throw a Random Error: " + isOn.ToString());
					break;
				case 963:
				case 964:
					AppManager.IsPointDrawCoordsOn = isOn;
					this.Owner.ShowBalloon("Point Coords Draw: " + isOn.ToString());
					break;
				case 965 :
				case 966 :
					this.App.PgmSet.GetViewSettings.Update(CommonSettings.CSconstants.ViewSettingsEdit.Default);
					this.Owner.ShowBalloon("View Settings defaults: ON");
					break;
				case 967:
				case 968:
					AppManager .IsZeroAllAllowed = isOn;
					this.Owner.ShowBalloon("ZERO A - Is it allowed: " + (isOn ? "Yes" : "No"));
					break;
				case 969:
				case 970:
					AppManager.IsCutStatsShowEnabled =   isOn;
					this.Owner.ShowBalloon("Cut Stats SHOW: Is it allowed: " + (isOn ? "Yes" : "No"));
					break;
				default :
					// Resetting num to -1 marks the command as invalid for the save check and the
					// return value.
					num = -1;
					break;
			}
			bool validMode = (num != -1);

			// Devices and profiles are saved only for a recognised number while IsConfigSaveOn is
			// set. Because the 959/960 case sets that flag before this check, that command's own
			// isOn value decides whether it saves.
			if (validMode && AppManager.IsConfigSaveOn )
			{
				this.App.SaveDevices();
				this.ProfileMng.SaveProfiles(null, DcmMng.Product);
			}

			return validMode;
		}
		/// <summary>
		/// Returns true only when startTextScale differs from the current general text scale. In
		/// that case it first invalidates every DrawText entity through LayerMng.
		/// </summary>
		public bool CommandAdjustTextScale(int startTextScale)
		{
			if (startTextScale != this.App.PgmSet.GetGeneralSettings.TextScale)
			{
				LayerMng.InvalidateAll(typeof(DrawText));
				  return true ;
			}
			return false;
		}


		public void CommandSave()
		{
			CommandSave(false);
		}

		/// <summary>
		/// With quiet set, the view refresh before the save and the rebuild after it are both
		/// skipped. The save itself still happens only if IsSaveOkCheck passes.
		/// </summary>
		public void CommandSave(bool quiet )
		{
			if (!quiet)
				ViewRefresh();

			if (!IsSaveOkCheck())
				return;

			// The Select tool is started before the document is saved and cancelled after it. The
			// owner is then told to reset its save timer.
			ToolStart((int)DrawToolType.Select);			
			DocMng.SaveDocument(CommonSettings.Files.SaveType.Save );
			ToolCancel(false);
			Owner.SendCommand("SetSaveTimer");
            if (!quiet)
                PostCommandRebuild();
        }

		/// <summary>
		/// This is from the point selection window only. Different than the 
		/// 	PointSelection Tool that's used directly from the menu.
		/// </summary>
		public void CommandPointSelectionLoad()
		{
			ToolStart((int)DrawToolType.PointSelectionLoad); 
		}

		public void CommandEraseTriangle()
		{
			ToolStart((int)DrawToolType.EraseTriangle); 
		}

		public void CommandPointSelectionLoadModal(string func)
		{
			// Starts the point selection tool through ToolExStart, passing func along as the
			// tool's function name.
			ToolExStart(new ToolPointSelection(this.App, func, (int)DrawToolType.PointSelectionLoad));
		}
   
		public void CommandStringChange(string func)
		{
			// Starts the string operation tool modally with no form, passing func along.
			ToolStartModalToolNoForm(new ToolStringOperation(this.App, func, (int)DrawToolType.StringChange));
		}

		public bool CommandDefaultLayerChange()
		{
            //The tool manager will not allow 2 modal windows at once. It returns a false
            //Everywhere except for the end of valronia where the 2nd call to a modal window results in the program 
            //ignoring one of the calls sometimes blocking all further modal calls. The return value can be ignored
            //however since this is not a modal call when it exits it will cause all the other modal calls to quit.

			bool toolAdded = ToolStartModalToolWithForm("DefaultLayerChangeContext", (int)DrawToolType.DefaultLayerChange);
			// The rebuild is posted whether or not the tool was added.
			PostCommandRebuild();
			return toolAdded;
		}

		public void CommandLayersOn()
		{
            // All layers are made visible and MCDMng is brought in line with LayerMng, all inside
            // one undo step. The redraw runs after the step is committed.
            using (ControlBase.CaldeLin.UndoRedoManager.StartAndLock(DrawingLock(), "Layer.Layers.On")) { //undo lock
                
				LayerMng.TheLayers.SetAllVisible(true);
				MCDMng.SetAllLayerAttributes(this.LayerMng);
				MCDMng.CopyLayersInternal(this.LayerMng);
                ControlBase.CaldeLin.UndoRedoManager.CommitAndUnlock(DrawingUnLock());
            }
			ReDrawAll();
		}

		public void CommandLayersOff()
		{
            // Same as CommandLayersOn, but hides every layer.
            using (ControlBase.CaldeLin.UndoRedoManager.StartAndLock(DrawingLock(), "Layer.Layers.Off")) { //undo lock

				LayerMng.TheLayers.SetAllVisible(false);
				MCDMng.SetAllLayerAttributes(this.LayerMng);
				MCDMng.CopyLayersInternal(this.LayerMng);
                ControlBase.CaldeLin.UndoRedoManager.CommitAndUnlock(DrawingUnLock());
			}
			ReDrawAll();
		}

		/// <summary>
		/// Acts on the first key of the selected-layer SortedList, which is its lowest layer ID.
		/// With no selection, or when that layer is already active, it falls back to the default
		/// layer change dialog instead.
		/// </summary>
		public void CommandLayerCurrent()
		{
			SortedList selected = LayerMng.GetSelectedLayers();

			if (selected.Count == 0 ||
				((long)selected.GetKey(0)) == this.ActiveLayerID())
			{
				// Emit a status message.
				if (selected.Count == 0)
				{
					StatusMessage("mc.Error.No.Selection.Display.List", "");					
				}
				//Brings up the last layer setup the user used.
				CommandDefaultLayerChange();
                return;
			}
			

				Layer l = LayerMng.GetLayerByID((long)selected.GetKey(0));
				if (l != null)
				{
					// An internal layer is replaced by its parent. An internal layer that is its
					// own parent gives null, which leads to the error message below.
					if (l.IsInternalLayer()) {
						if (l.ParentID != l.ID)
						{
							l = LayerMng.GetLayerByID(l.ParentID);
						}
						else
						{
							l = null;
						}
					}
					if (l != null)
					{
						// SetCurrentLayer is given ParentID, also for a layer that was not
						// internal.
						LayerMng.SetCurrentLayer(l.ParentID);
						MCDMng.CopyLayersVisible(LayerMng);
						LayerMng.SetDirty(true);
						ReDrawAll();
						return;
					}
				}
				StatusMessage("mc.Error.No.Selection.Display.List", "");
			
		}

		/// <summary>
		/// With hide set, selected layers are hidden along with their internal layers. With hide
		/// clear, each selected layer's frozen state is set to freeze. All changes go into one undo
		/// step.
		/// </summary>
		public void CommandLayersHide(bool hide, bool freeze)
		{
			SortedList selected = LayerMng.GetSelectedLayers();
			bool proceed = true;
			Layer l;
			bool ActiveDeleted = false;
            
            // With no selection, proceed stays true. After the message, an empty undo step, a
            // redraw and UnSelectAll still follow.
            if (selected.Count == 0)
			{
				MessageBox.Show( PDN_Resources.GetString("mc.Error.No.Selection") );
			}
			else if (selected.Count == 1)
			{
				// A single selected layer that is active blocks the whole update in hide mode.
				// With several layers selected, only the active one is skipped, in the loop below.
				foreach (long layernum in selected.Keys)
				{
					if (hide)
					{
						l = LayerMng.GetLayerByID(layernum);
						if (l != null && l.Active)
						{
							ActiveDeleted = true;
							proceed = false;
						}
					}
				}
			}

			if (proceed)
			{
                using (ControlBase.CaldeLin.UndoRedoManager.StartAndLock(DrawingLock(), "Layer.Update"))
                {
					foreach (long layernum in selected.Keys)
					{
						Layer l2 = LayerMng.GetLayerByID(layernum);
						if (l2 != null)
						{
							if (hide)
							{
								if (!l2.Active)
								{
									l2.IsVisible = false;
									LayerMng.HideInternalLayers(layernum);
								}
								else
								    ActiveDeleted = true;
							}
							else {
								// Freezing applies to every selected layer, including the active
								// one.
								l2.LayerFrozen = freeze;

							}
						}
					}

					MCDMng.SetAllLayerAttributes(LayerMng);
					MCDMng.CopyLayersInternal(this.LayerMng);
					ControlBase.CaldeLin.UndoRedoManager.CommitAndUnlock(DrawingUnLock());
				}
				ReDrawAll();
				StatusMessage();
			}         

            // When the active layer was hit, the selection is kept and the default layer dialog is
            // opened. "Layer.Hide" is sent only if that tool was added.
            if (ActiveDeleted)
			{
				MessageBox.Show(PDN_Resources.GetString("mc.Error.Active.Layer") );
				// If they selected the current layer make the  default layer.
				if (CommandDefaultLayerChange())
					//Show it's been deleted
					 SendCommandMessage("Layer.Hide");
			}
			else
			{
				LayerMng.UnSelectAll();
			}

		}

		public void CommandEraseObject()
		{
			// After the erase tool starts, annotation is refreshed. That refresh does anything
			// only in DGS mode with annotation in use.
			ToolStart((int)DrawToolType.EraseEntity);
			CommandRefreshAnnotation();
		}

		public void CommandChangeAnnotation(string func)
		{
			CommandChangeAnnotation(func, false);
		}

		/// <summary>
		/// In DGS mode, unless redrawOnly is set, each call flips IsDGSAnnotationInUse. Turning it
		/// off forces func to the delete operation. Turning it on posts CommandRefreshAnnotation
		/// and returns without starting a tool here.
		/// </summary>
		public void CommandChangeAnnotation(string func, bool redrawOnly)
		{

			// CHecks for DGS Annotation Toggle
			if (this.IsDgs && !redrawOnly )
			{
				if (DcmMng.IsDGSAnnotationInUse)
					func = "30.Change.Annotate.Delete";

				DcmMng.IsDGSAnnotationInUse = !DcmMng.IsDGSAnnotationInUse;

				if (DcmMng.IsDGSAnnotationInUse)
				{
					this.PostCommand("CommandRefreshAnnotation", 20);
					return;
				}
			}
			// Legacy names are mapped to their numbered forms. Numbered names and any other
			// strings pass through unchanged to the annotate tool.
			switch (func)

			{
				//Legacy support


				case "Annotate.Add": func = "10.Change.Annotate.Create"; break;   
				case "Annotate.Delete" : func = "30.Change.Annotate.Delete"; break ;
				case "Annotate.Update": func = "20.Change.Annotate.Update"; break ;
				case "Annotate.Reverse.BearingFrom" : func = "40.Change.Annotate.Reverse.Bearing"; break;
				case "Annotate.Reverse" : func = "42.Change.Annotate.Reverse.Sides"; break;
				case "Annotate.Reverse.Both": func = "44.Change.Annotate.Reverse.Both"; break;
				case "Annotate.Unlink": func = "50.Change.Annotate.Unlink"; break;
				case "Annotate.Renumber": func = "55.Change.Annotate.Renumber"; break;

				//New 
				case "10.Change.Annotate.Create" :
				case "30.Change.Annotate.Delete" :
				case "20.Change.Annotate.Update":
				case "40.Change.Annotate.Reverse.Bearing":
				case "42.Change.Annotate.Reverse.Sides":
				case "44.Change.Annotate.Reverse.Both":
				case "50.Change.Annotate.Unlink" :
				case "55.Change.Annotate.Renumber" :
				break;
				
			}
			ToolStartModalToolNoForm(new ToolAnnotateOperation(this.App, func, (int)DrawToolType.AnnotateOperation));
		}

		public void CommandRefreshPreviewBitmaps(string path, string mode)
		{
			//Not Supported

		}

		public void CommandRefreshAnnotation()
		{
			if (IsDgs)
			{
				if ( DcmMng.IsDGSAnnotationInUse )
				{
					// The active tool type is saved so it can be restarted after the delete and
					// DGS draw operations.
					DrawToolType currentTool = this.ActiveToolType ;
					//Lets force a delete before a redraw of an old formats in
					//case you switch back to valronia mode or another system that doesn't know how to remove old annotations
					//Could cause stray labels... so lets force a delete first then redraw
					ToolStartModalToolNoForm(new ToolAnnotateOperation(this.App, "30.Change.Annotate.Delete", (int)DrawToolType.AnnotateOperation));
					ToolStartModalToolNoForm(new ToolAnnotateOperation(this.App, "Draw.Annotate.DGS", (int)DrawToolType.AnnotateOperation));
					// The restart passes an empty argument, so any function string the previous
					// tool had is not restored.
					this.ToolMng.StartTool((int)currentTool, "", this);
				}
			}
		}

		public void CommandRemoveAnnotation() //Deep legacy. Do not use.
		{
			if (IsDgs)
			{
				if (DcmMng.IsDGSAnnotationInUse)
				{
					// Only clears the flag. No annotation entities are touched here.
					DcmMng.IsDGSAnnotationInUse = false;
				}
			}
		}

		public void CommandChangeDatum()
		{
			ToolStart((int)DrawToolType.EditDatum);
		}

		public void CommandTerrainSection(string command) 
		{
			ToolStart((int)DrawToolType.TerrainSection, command);
		}

		/// <summary>
		/// Builds a regression line, a fitted circle or a mean point from the selected DrawPoints,
		/// depending on cmd. The drawing change is made inside one undo step, and a rebuild is
		/// posted afterwards.
		/// </summary>
		public void CommandRegression(string cmd)
		{

			// ok starts true and becomes false only once enough points are counted, so true after
			// the loop means "not enough points". Change.MeanPoints needs two DrawPoints, and the
			// other commands need three.
			bool ok = true;
			ArrayList ptList = null;
			if (this.LayerMng.IsEntitySelected(typeof(DrawPoint)))
			{
				ptList = LayerMng.GetAllSelectedEntities();

				//check for points only
				int l = 0;
				foreach (Entity en1 in ptList)
				{
					if ((en1 is DrawPoint))
					{
						l++;
					}
					if (l > 1)
					{
						if (cmd == "Change.MeanPoints")
						{
							ok = false;
							break;
						}
						if( l > 2 )
						{
							ok = false;
							break;
						}
					}
				}
			}
			// With too few points, DGS mode shows a balloon and clears the context, while other
			// modes show a status error. Either way nothing is created.
			if (ok)
			{
				if (IsDgs)
				{
					this.Owner.ShowBalloon("DGS.Copy.First.Error");
					this.PostCommand("Context.Clear.All");
					return;
				}
				StatusMessage("mc.Select.First.Error", true );
				return;
			}

				ToolLine tl = new ToolLine(this.App, "", 0);
				Tool2PointArc tarc = new Tool2PointArc(this.App, "", 0);
				NewEntityBase nb = new NewEntityBase(this.App.PgmSet);

				double maxX, maxY, minX, minY, dist, h;
				float sumHeights;
				bool tag;
				float nhpts;
				LeastSquares lsq;


				// The sentinels mark the two end points as unset. The first point fills min, the
				// second fills max, and each later point replaces whichever end leaves the pair
				// farther apart. For example, with A(0,0), B(10,0) and C(0,30): after B dist = 10,
				// then for C the distance to B is 31.6, which beats the 30 to A, so C replaces min
				// and the ends become B and C.
				maxX = -99999999;
				maxY = 0;
				minX = 99999999;
				minY = 0;
				dist = 0;
				sumHeights = 0;
				tag = false;
				nhpts = 0;
				lsq = new LeastSquares();

				foreach (Entity en in ptList)
				{
					if (en is DrawPoint)
					{
						PointD[] pts = en.GetAllPoints();
						lsq.AddPoints(pts[0]);

						if (minX == 99999999)//first one save it for later
						{
							minX = pts[0].X; // West
							minY = pts[0].Y; // South
						}
						else if (maxX == -99999999) // second one
						{
							maxX = pts[0].X; //East
							maxY = pts[0].Y; //North
							dist = SurveyMaths.distance((maxX - minX), (maxY - minY));

						} //remaining ones, we need to look for the greateres distances from any of the found ones
						else
						{
							double distM = SurveyMaths.distance((pts[0].X - minX), (pts[0].Y - minY));
							double distX = SurveyMaths.distance((pts[0].X - maxX), (pts[0].Y - maxY));


							if (distM > distX && distM > dist)
							{
								maxX = pts[0].X; //East
								maxY = pts[0].Y; //North
								dist = distM;
							}
							else if (distX > distM && distX > dist)
							{
								minX = pts[0].X; // West
								minY = pts[0].Y; // South
								dist = distX;
							}

						}

						// Only heights valid against NULLHeightWorld are fed to the fit and the
						// average. tag becomes true if any counted point is contourable.
						File_MCD.MCfilept mcpt = MCDMng.GetFilePoint(en.GetPointNo(0));
						if (mcpt != null )
						{
							if (mcpt.IsHeightValid(this.App.PgmSet.NULLHeightWorld))
							{
								if (mcpt.Contourable())
									tag = true;

								lsq.AddPointHeight(mcpt.height);

								sumHeights += mcpt.height;
								nhpts += 1;
							}
						}
					}
				}

				// With no valid heights, the mean height is the null height. Otherwise it is the
				// average, so heights 10 and 14 give 12.
				if (SurveyMaths.iszero(nhpts))
				{
					sumHeights = this.App.PgmSet.NULLHeightWorld;
				}
				else
				{
					sumHeights = sumHeights / nhpts;
				}
				
				dist = SurveyMaths.distance(minX, minY, maxX, maxY);
				// An exception is caught and shown in a message box, which leaves success false.
				// CloseAndUnlock then receives false instead of committing a created entity.
				using (IDisposable sl = ControlBase.CaldeLin.UndoRedoManager.StartAndLock(DrawingLock(), "New.Line"))
				{
					bool success = false;
                    try {

						if (cmd == "Change.RegressionLinear")
						{
							// The end points are scaled into the same frame as the fitted points.
							// The whole system is then swung about the min point by the end-to-end
							// bearing minus 45 before fitting.
							lsq.ScalePoints();

							double brgSwing=0, brgFinal = 0, minBrg=0, b =0;
							decimal aa = 0, cc= 0 ;
							lsq.ScalePoints(ref minX, ref minY, true);
							lsq.ScalePoints(ref maxX, ref maxY, true);
							SurveyMaths.polar(maxX, maxY, minX, minY, out double brgopp, out double distopp);

							//Swing the entire system
							brgSwing = brgopp - 45;
							lsq.SwingLine(brgSwing, minX, minY);

							//Linear Regression on swung points
							lsq.LinearRegression(out aa, out cc);

							// The fitted coefficients are turned into a bearing (brgFinal) and a
							// point on the fitted line. brgSwing is added back in each later
							// bearing to undo the swing.
							SurveyMaths.polar(1, (double)cc, 0, 0, out brgFinal, out b);

							double x1p = 0, y1p = 0, x2p = 0, y2p = 0;


							//Convert equation y = mx + b to polar from min point
							SurveyMaths.polar(0, (double)aa, minX, minY, out minBrg, out dist);
							SurveyMaths.traverse(minBrg + brgSwing, dist, out x2p, out y2p);

							double x3p = minX + x2p;
							y2p = minY + y2p;

							double x1, y1, x2, y2, x3, y3, edist;
							SurveyMaths.polar(x3p, y2p, minX, minY, out x3, out y3);
							// The perpendicular offset found here moves the line start onto the
							// fitted line beside the min point. The end lies distopp further along
							// the fitted bearing.
							SurveyMaths.brgint(brgFinal + brgSwing, brgFinal + brgSwing + 90, x3, y3, out edist, out x2);

							x2p = 0;
							y2p = 0;
							SurveyMaths.traverse((brgFinal + brgSwing + 90), -x2, out x2p, out y2p);

							x1 = minX + x2p;
							y1 = minY + y2p;

							x2p = 0;
							y2p = 0;
							SurveyMaths.traverse((brgFinal + brgSwing), distopp, out x2p, out y2p);
							x2 = x1 + x2p;
							y2 = y1 + y2p;


							// The false flag scales the line end points back out of the fitting
							// frame before the line is created.
							lsq.ScalePoints(ref x1, ref y1, false);
							lsq.ScalePoints(ref x2, ref y2, false);

							// The new entity is created with no height.
							nb.NullHeight = true;
							tl.CreateNewLine(this, LayerMng, MCDMng,
								new uint[] { 0, 0 },
								new PointW[] { 
												new PointW(x1,y1),
												new PointW(x2,y2) },
								nb);

							success = true;
						}
						else if (cmd == "Change.RegressionCurve")
						{
							lsq.ScalePoints();
							// Fits a circle with the Taubin method. p3 is the centre offset by the
							// fitted radius, so it is a point on the circle. The arc gets p3 as
							// both its start and end point.
							lsq.CircleFitByTaubin();

							PointD p3 = new PointD(lsq.Center);
							h = 0;
							SurveyMaths.coord(0, lsq.Radius, out minX, out minY);

							p3.Offset(minX, minY);
							lsq.ScalePoints(p3, false);
							lsq.ScalePoints(lsq.Center, false);

							nb.NullHeight = true;
							tarc.CreateNewArc(this, LayerMng, MCDMng,
								new uint[] { 0, 0, 0 },
								new PointW[] { p3.ToPointW(), p3.ToPointW(), lsq.Center.ToPointW() },
								nb);

							success = true;
						}
						else if (cmd == "Change.MeanPoints")
						{
								// The mean position from the least squares data is used with the
								// averaged height and the contourable tag. The point is named
								// "MEAN", and its number and stats go to the balloon, the status
								// line and the job log.
								PointD mean = lsq.GetMean();


								uint ptnum =  tl.AddNewWorldPoint(this, LayerMng, MCDMng, mean.X, mean.Y, sumHeights, tag, "MEAN");
							success = true;
							string s = string.Format(PDN_Resources.GetString("mc.Info.NewPoint.Text"), ptnum.ToString() + " " + lsq.Stats);
							Owner.ShowBalloon(s);
							DisplayStatusText(s);
							JobLogMng.WriteTabbedDateLine(s);
							StartConsole(false);
						}
					
						} catch (Exception ex) {
							MessageBox.Show("Error in command: " + cmd + " " + ex.Message);
						}
					ControlBase.CaldeLin.UndoRedoManager.CloseAndUnlock(DrawingUnLock(), success);

				}


			//Redraw
			PostCommandRebuild();
		}
		/// <summary>
		/// Numeric aliases are first mapped to Edit commands. Paste runs only when clipboard data
		/// is available. Cut and copy need a selection, and Entity.Move only prepares the move
		/// menu. Feedback depends on DGS mode, and commands matching no branch only reset the
		/// flags.
		/// </summary>
		public void CommandCutCopyPaste(string cmd)
		{
			bool dgsError = false;
			string dgsHelp = "";

			if (cmd == "97.Cut" )
				cmd = "Edit.Cut";

			if (cmd == "98.Copy")
				cmd = "Edit.Copy";

			if (cmd == "98.Paste" )
				cmd = "Edit.Paste";

			if (cmd == "Edit.Paste" || cmd == "Entity.Paste")
			{
				//lets see if its blocking
				ClipMng.WaitIfBusy();
	
				if (!this.ClipMng.IsClipDataAvailable)
				{
					dgsError = true;
				}
				if (!dgsError )
				{
					ToolStartModalToolNoForm(cmd, (int)DrawToolType.GenericModal);
				}
			}
			else if (cmd == "Edit.Cut" || cmd == "Edit.Copy"
				|| cmd == "Entity.Copy" || cmd == "Entity.Move") 
			{
				// Busy stays set while the selection is copied and, for Edit.Cut, deleted. It is
				// cleared at the end of the method.
				ClipMng.Busy = true;
				if (!LayerMng.IsSelected())
				{
					dgsError = true;
				}
				if (!dgsError && cmd == "Entity.Move")
				{
					DcmMng.StartMoveMenu = true;
					dgsHelp = "DGS.Move.Entity.Help";
				}
				else if (!dgsError && cmd != "Entity.Move") 
				{
					CommandCopySelectionsToClip(cmd);

					if (cmd == "Edit.Cut")
					{
						DeleteSelection();
						StatusMessage("mc.Clip.Delete");
					}
					else
					{
						StatusMessage("mc.Clip.Only");
					}
				}

			}


			if (IsDgs )
			{
				// The waiting flag is reset on every DGS call and set again only for a failed
				// command containing "Copy", such as Edit.Copy or Entity.Copy.
				this.ClipMng.WaitingForCopyData = false;

				if (dgsError)
				{
					if (cmd.Contains("Copy"))
					{
						this.ClipMng.WaitingForCopyData = true;
					}


					Owner.ShowBalloon("DGS.Copy.First.Error");
					this.PostCommand("Context.Clear.All");
					PostCommandReDrawAllDelay();
				}
				else if (!string.IsNullOrEmpty(dgsHelp))
				{
					Owner.ShowBalloon(dgsHelp);

				}
			}
			else {
				if (dgsError)
				{
					// Outside DGS mode, a failure gives only a status message. There is no balloon
					// and no context clear.
					StatusMessage("mc.Copy.Paste.Failed", true);
				}


			}
			ClipMng.Busy = false;
			return;
		}


	}
}
