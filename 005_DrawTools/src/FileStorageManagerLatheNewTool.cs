using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Base.Images;
using CommonSettings;
using ResourcesBase;
using File_MCD;

namespace DrawTools
{
	/// <summary>
	/// new tool /symbol editor for lathe
	/// </summary>
	public class FileStorageManagerLatheNewTool : FileStorageManager
	{
		/// <summary>
		/// Set when the tool file did not exist at open; such a file is written at once so later
		/// steps have a file to update.
		/// </summary>
		private bool isNewFile; //tools dont have add new file, tool either exists or not
		/// <summary>
		/// Set once any folder item is picked; Close then keeps the new file instead of deleting
		/// it.
		/// </summary>
		private bool touched; //did they change something so we dont delete
		private bool cutedgemessageShown;
		private SymbolLathe currentSymbol;
		private SymbolLathe.EditorType toolType;
		private string currentToolSymbolFileSave = "";
		private System.Collections.ArrayList symbolGeometry = new System.Collections.ArrayList();
		private System.Collections.ArrayList symbolGuideGeometry = new System.Collections.ArrayList();
		private String[] currentSelectedItemName = new String[6];
		private string TextW = "Wear";
		private string TextO = "Orientation";
		public FileStorageManagerLatheNewTool(string currentSetName, DrawControlManager dcm, ResourcesBase.FileFolderManager ffMng, string fileName, int lines) : base(currentSetName, dcm, ffMng, fileName, lines)
		{
			// The guide geometry is what the quick pick files under the folder are saved with.
			symbolGuideGeometry = SymbolBase.GetEmptyGeometry();
			App.Routing.Clear();
			if (!File.Exists(CurrentToolOrSymbolFileFullPath))
			{
				isNewFile = true;
				currentSymbol = new CommonSettings.SymbolLathe(App.PgmSet.DistanceMetric);
				symbolGeometry = SymbolBase.GetDefaultGeometry(App.PgmSet.GetUnitSettings.IsMetric());
				// A default symbol in the same folder, when present, seeds the new tool, but its
				// shape is cleared so a shape must still be picked.
				string temp = System.IO.Path.GetDirectoryName(CurrentToolOrSymbolFileFullPath) + System.IO.Path.DirectorySeparatorChar + MC_Constants.DEFAULT_SYMBOL_NAME;
				if (File.Exists(temp))
				{
					SymbolLathe symbase = Utility.GetSymbolLatheFromFileSystem(temp);
					if (symbase != null)
					{
						symbase.CopyTo(currentSymbol);
						currentSymbol.ShapeName = currentSymbol.ShapeKey = "";
					}
				}
				else
				{
					if (currentSymbol.SetDefaults(CurrentToolOrSymbolFileFullPath))
					{
						symbolGeometry = SymbolBase.GetDefaultGeometry(App.PgmSet.GetUnitSettings.IsMetric(), false, currentSymbol.ShapeKey);
						if (SymbolLathe.IsCutoffOnly(CurrentToolOrSymbolFileFullPath))
							SetData("Show.Cutoff.Message", true);
					}
				}
				// Written now so the file exists before the list pages and the preview read it.
				SaveSymbol();
			}
			else
			{
				OpenSymbol();
				folderMng.SetLastFilePath(fileName);
			}
			currentSymbol.SetDisplayPaths(fileName, App.PgmSet.GetGeneralSettings.ConfigFiles);

			// Empty entries mean nothing is marked selected in any of the six folders.
			for (int x = 0; x < currentSelectedItemName.Length; x++)
				currentSelectedItemName[x] = "";
			SetData("Build.Preview.Bitmap", true);
			LoadCurrentPage();
			// The editor type is read after the pages load, so any save before this line passes
			// the field's default to SetOverrides.
			toolType = SymbolLathe.GetToolEditorType(CurrentToolOrSymbolFileFullPath);
			TextW = PDN_Resources.GetString("DGS.Wear.Text");
			TextO = PDN_Resources.GetString("DGS.Orientation.Text");				
		}
		public override string Close()
		{
			// A new tool the user never touched is deleted and its path cleared, so cancel leaves
			// no file behind.
			if(isNewFile && !touched)
			{
				if (File.Exists(CurrentToolOrSymbolFileFullPath))
					File.Delete(CurrentToolOrSymbolFileFullPath);
				CurrentToolOrSymbolFileFullPath = null;
			}
			else
			{
				SaveSymbol();
			}
			this.symbolGeometry.Clear();
			this.symbolGuideGeometry.Clear();
			currentSymbol = null;
			return base.Close();
		}
		#region windows
		public override bool ToggleFolderAllowed(int id, int page, CurrentSettings set)
		{
			// Folder 1 is the shape list; every later folder stays shut until a shape key is set.
			if (id > 1 && currentSymbol != null)
			{
				if(string.IsNullOrEmpty(currentSymbol.ShapeKey))
				{
					ErrorText = "Please select a shape";
					return false;
				}
			}
			return true;
		}
		#endregion
		#region processing
		public override bool ToggleEvent(string controlId)
		{
			if (controlId == "Serial")
			{
				return false;
			}
			if (controlId == "Menu.400.447")
			{
				// The old path is remembered so the rename under "Save.Tool.File.Name" can delete
				// it once the new name is saved.
				currentToolSymbolFileSave = CurrentToolOrSymbolFileFullPath;
				AddPostCommands(new string[]{"DGS.Keyboard.120"});
				SetContextAction(new string[]{System.IO.Path.GetFileNameWithoutExtension(CurrentToolOrSymbolFileFullPath), "Save.Tool.File.Name"});
				return true;
			}
				else if (controlId == "Menu.154.267")
			{
				//enlarge preview grid, nextstack here is faster than commandsJoin
				App.PgmSet.SetViewSetting("View.Grid", true);
				// The grid is centred and shown while enlarged; the shrink branch turns the grid
				// off again.
				App.PgmSet.GridAlignCentre = true;
				SetData("Show.Large.Preview", true);
				nextCommandStack.Push("RebuildAll");
				return true;
			}
				else if (controlId == "Menu.154.2672")
			{
				App.PgmSet.SetViewSetting("View.Grid", false);
				SetData("Show.Large.Preview", false);
				nextCommandStack.Push("RebuildAll");
				return true;
			}
			else
			{
				return base.ToggleEvent(controlId);
			}
		}
		private void OpenSymbol()
		{
			MCsymbolfile file = new MCsymbolfile(CurrentToolOrSymbolFileFullPath, symbolGeometry);

			if (file.HasControlData())
			{
				// Control data that is already a SymbolLathe is used as is; any other kind goes
				// through the SymbolLathe constructor.
				if (file.ControlData is SymbolLathe)
					currentSymbol = (SymbolLathe)file.ControlData;
				else
					currentSymbol = new CommonSettings.SymbolLathe(file.ControlData);
			}
			else
			{
				currentSymbol = new CommonSettings.SymbolLathe(App.PgmSet.DistanceMetric);
			}
		}
		/// <summary>
		/// called by dac after GetGeometryAsSymbol
		/// </summary>
		public void UpdateCustomInsertSymbol(DrawAreaControl dac, string fileNameAndPath)
		{
			string newfilename = System.IO.Path.GetFileNameWithoutExtension(fileNameAndPath);
			string extension = System.IO.Path.GetExtension(fileNameAndPath);
			// A tool file replaces the insert shape from its own data, while a geometry file is
			// converted to symbol geometry and its measured width is used for the cut edge.
			if(CSconstants.IsDGSToolExtension(extension))
			{
				UpdateInsertSymbol(fileNameAndPath);
				SaveSymbol();
				SetData("Build.Preview.Bitmap", true);
				dac.ShowBalloon(newfilename + " Ok.", true);
			}
			else if(CSconstants.IsExtensionGeometry(extension))
			{
				dac.FileOpenMng.SetNewFileManagers(dac);
				double cutEdgeWidth = 0;
				this.symbolGeometry = dac.FileOpenMng.GetGeometryAsSymbol(dac, fileNameAndPath, 2, true, ref cutEdgeWidth);
				dac.FileOpenMng.ClearFileManagers(true);

				currentSymbol.SetSymbolShape(newfilename, true);
				// Length and width both take the measured width as text with four decimals, e.g.
				// 2.5 becomes "2.5000".
				currentSymbol.CutEdgeLength = currentSymbol.CutEdgeWidth = cutEdgeWidth.ToString("0.0000");
				
				SaveSymbol();
				SetData("Build.Preview.Bitmap", true);
				dac.ShowBalloon(newfilename + " Ok.", true);
			}
			else
			{
				dac.ShowBalloon(newfilename + " INVALID. Try again.", true);
			}
		}

		private void UpdateInsertSymbol(string fileNameAndPath)
		{
			string newfilename = System.IO.Path.GetFileNameWithoutExtension(fileNameAndPath);//remove extension, could have path though
			// Cleared first because the symbol file loader fills this same list.
			this.symbolGeometry.Clear();
			MCsymbolfile file = new MCsymbolfile(fileNameAndPath, symbolGeometry);
			//update the shapeName, shapekey
			currentSymbol.SetSymbolShape(newfilename,false);
			if (file.HasControlData())
			{
				// Shape values from an insert file override those that SetSymbolShape took from
				// the file name.
				if (file.ControlData is SymbolInsert)
				{
					SymbolInsert si = (SymbolInsert)file.ControlData;
					currentSymbol.ShapeName = si.ShapeName;
					currentSymbol.ShapeKey = si.ShapeKey;
					currentSymbol.ShapeAngle = si.ShapeAngle;
				}
			}
		}
		/// <summary>
		/// When geometry is changed, this updates it into a symbol and saves it
		/// </summary>
		private void SaveSymbol()
		{
			// No save after Close has dropped the symbol.
			if (currentSymbol != null)
			{
				//noseradius, cutage width and length, orientation
				currentSymbol.SetOverrides(toolType);
				//just save
				Utility.SaveSymbolWorker(CurrentToolOrSymbolFileFullPath, symbolGeometry, currentSymbol);
				folderMng.SetLastFilePath(CurrentToolOrSymbolFileFullPath);
				currentSymbol.SetDisplayPaths(CurrentToolOrSymbolFileFullPath, App.PgmSet.GetGeneralSettings.ConfigFiles);
			}
		}
		private void SaveInputGuideSymbolDistance(double distance, string xmldata)
		{
			SaveInputGuideSymbol(distance, xmldata, "", App.PgmSet.GetUnitSettings.IsMetric() ? " mm":" in");
		}
		private void SaveInputGuideSymbolAngle(double distance, string xmldata, string prefix)
		{
			SaveInputGuideSymbol(distance, xmldata, prefix, "");
		}
		private void SaveInputGuideSymbol(double distance, string xmldata, string prefix, string suffix)
		{
			// The quick pick file is named from the value, e.g. prefix "Z " plus the angle text,
			// or the distance text plus " mm" or " in".
			string fullFilePath = folderMng.GetLastFolderPathAndSubfolder() + System.IO.Path.DirectorySeparatorChar + prefix + App.PgmSet.DistanceText(distance,false,1) + suffix;
			if(!File.Exists(fullFilePath))
			{
				// Only a value not yet stored is saved, and older files with the same prefix are
				// pruned first, with 5 passed as the limit.
				Utility.RemoveOldJobOrConfigFiles(fullFilePath, 5, true, prefix, new string[]{".sym"});
				Utility.SaveSymbolWorker(fullFilePath, symbolGuideGeometry, xmldata);
			}
		}
		public override bool IsImageControlVisible(string key, bool visible)
		{
			if (IsDataTrue("Show.Large.Preview"))
			{
				//hide folder control while large
				if (IsFileCommand(key)
					|| key == "Menu.154.267"  //enlarge is hidden
					|| key == "Menu.150.152" //folderback
					|| key == "Menu.150.153" //folderback
					|| IsFolderCommand(key)) //folder buttons
					return false;
			}
			else
			{
				if (IsFolderCommand(key))
					return SymbolLathe.IsToolEditFolderVisible(toolType, key, currentSymbol != null ? currentSymbol.IsCircular : false);
				else if (key == "Menu.154.2672")//shrink button shows only while large
					return false;
			}
			return base.IsImageControlVisible(key,visible);
		}
		/// <summary>
		/// override the preview image
		/// </summary>
		public override void DrawLineItemSymbol(BitmapObject controlImage, BitmapObject preview, string key)
		{
			if (controlImage != null && preview != null)
			{
				using (Base.Drawing.GraphicsObject g = Base.Platform.GetGraphics(controlImage, Base.Drawing.GraphicsObject.StatisticsSubject(Base.Drawing.GraphicsObject.StatisticsSource.view)))
				{
					DrawAdditionalSymbols(g, key);
					//draw the preview onto this image
					int margin1 = 15;
					int margin2 = 15;
					// Drawn size is the preview times 10 / size, so 13 shrinks it to about 77% and
					// the enlarge button's 6 grows it to about 167%, both then scaled by the
					// console scale.
					int size =13;
					if (key == "Menu.154.267")
					{
						margin1 = 60;
						margin2 = 40;
						size = 6;
					}
					DrawingToolsEx.DrawImage(g, preview, (int)(margin1 * ConsoleScale.X), (int)(margin2 * ConsoleScale.Y), (int)(preview.Width * 10 / size * ConsoleScale.X), (int)(preview.Height * 10 / size * ConsoleScale.Y), 0, 0, preview.Width, preview.Height);
				}	
			}
		}
		public override void SetControlPositionOrVisible(char variant, DrawImage control, string key)
		{
			if(CurrentEvent != null)
			{
				if(CurrentEvent.IsControlHidden(key))
				{
					control.Visible = false;
				}
			}

			if (IsDataTrue("Show.Large.Preview"))
			{
				control.Visible = IsImageControlVisible(key,control.Visible);
			}
			else
			{
				if (key == "Menu.154.2672") //shrink preview, visible only large
					control.Visible = false;
			}
			if (control.Visible && imageMng.ContainsKey(key))
			{
				if (key == "Menu.154.267")
				{
					//draw the preview onto this image
					BitmapObject preview = imageMng.GetImageObject(key);
					DrawLineItemSymbol(control.TheImage, preview, key);
				}
				else if (key == "Menu.154.2672")
				{
					BitmapObject preview = imageMng.GetImageObject(key);
					if (control.TheImage != null  && preview != null)
					{
						using (Base.Drawing.GraphicsObject g = Base.Platform.GetGraphics(control.TheImage, Base.Drawing.GraphicsObject.StatisticsSubject(Base.Drawing.GraphicsObject.StatisticsSource.view)))
						{
							//draw the preview onto this image
							int sourceWidth = control.TheImage.Width;
							int sourceHeight = control.TheImage.Height;
							int x = 0;
							int y = 0;
							if (preview.Width != sourceWidth)
							{
								// A preview larger or smaller than the control gets a negative
								// offset of half the difference, so the centre of a larger preview
								// stays in view; e.g. 300 wide on 200 gives x = -50.
								int tx = Math.Abs(preview.Width - sourceWidth);
								 x = -1 * (tx / 2);
							}
							if (preview.Height != sourceHeight)
							{
								int ty = Math.Abs(preview.Height - sourceHeight);
								y = -1 * (ty / 2);
							}
							DrawingToolsEx.DrawImageUnscaled(g, preview, new Base.Drawing.Rectangle(x, y, preview.Width, preview.Height));
						}	
					}
				}
			}
			if(control.Visible)
			{
				base.SetControlPositionOrVisible(variant, control, key);
			}
		}
		public override string GetData(string key)
		{
			string ret = "";
			if (key == "current.filename")
			{
				return CurrentToolOrSymbolFileFullPath;
			}
			else if(key == "Selection.Current")
			{
				//return the current selected file (for folders only, not votes)
				ret = currentSelectedItemName[lastfolderkey - 1];
				if(!string.IsNullOrEmpty(ret) && ret.Length > 9)
				{
					int pos = 0;
					// The text after the first nine characters of the stored control key is read
					// as the item position.
					if (Int32.TryParse(ret.Substring(9), out pos))
					{
						if (pos >= (LinesStartKey + LinesPerPage))//we are on the second page or later, or last
						{
							// Page bounds count from LinesStartKey in steps of LinesPerPage; only
							// an item inside the current page is mapped to a key.
							int lastTitleOnPage = LinesStartKey + (LinesPerPage * (lastpagekey + 1));
							int firstTitleOnPage = lastTitleOnPage - LinesPerPage;
							if (pos >= firstTitleOnPage && pos < lastTitleOnPage)
							{
								return GetFilePositionKey(pos - LinesStartKey, false);
							}
						}
						else//current item is on the first page , but we might be on almost any page
						{
							// A first page item keeps its control key only while the first page is
							// shown.
							if(lastpagekey == 0)
							{
								return ret;//return the control key
							}
						}
					}
				}
				return "";
			}
			else if(key == "readout.tcmd")
			{
				if (currentSymbol != null)
					return currentSymbol.GetDescriptionShort(App.PgmSet.DistanceImperial);
			}
			return base.GetData(key);
		}
		public override string SetConsoleXMLText(int key)
		{
			if (IsDataTrue("Show.Large.Preview"))
			{
				return "";
			}
			else
			{
				return base.SetConsoleXMLText(key);
			}
		}
		protected override bool IsRightClickCommand(string id)
		{
			if (id == "Save.Tool.Edge.Length"
				|| id == "Save.Tool.File.Name" || id == "Save.Tool.Wear.Left"
				 || id == "Save.Tool.Approach.Angle"
				  || id == "Save.Tool.Wear.Top"
				 || id == "Save.Tool.Orientation" || id == "Save.Tool.Nose.Radius")
				return true;

			return base.IsRightClickCommand(id);
		}

		/// <summary>
		/// toggle a folder based on command from RMB button, could be widget, memo (which triggers GetCustomAction at a later time)
		/// if ProcessFileCommand is called, the list page is kept  <para />
		/// AddPostCommand("Refresh.Folder") to refresh folder item. must do "Next.Folder" after that <para />
		/// </summary>
		protected override string ProcessFileCommand(string NextCommand, string fullFilePath)
		{
			string retCmd = "";
			bool updateSymbol = false, refreshList = true;
			if (currentSymbol == null)
				return "";

			switch (NextCommand)
			{
				case "Save.Tool.Edge.Length":
					// The typed value is stored, then read back through the symbol so the quick
					// pick name uses the value the symbol kept.
					currentSymbol.SetCutEdgeLength(App.PgmSet.NumberValue(ContextMenuAction02), toolType);
					SaveInputGuideSymbolDistance(currentSymbol.GetCutEdgeLength(toolType), "");
					updateSymbol = clearAll = true;
					SaveSymbol();
					SetData("Build.Preview.Bitmap", true);
					refreshList = true;
					break;
				case "Save.Tool.Approach.Angle":
					currentSymbol.SetCustomApproach(App.PgmSet.NumberValue(ContextMenuAction02));
					SaveInputGuideSymbolAngle(currentSymbol.GetApproach(), "","Z ");
					updateSymbol = clearAll = true;
					SaveSymbol();
					SetData("Build.Preview.Bitmap", true);
					refreshList = true;
					break;
				case "Save.Tool.Nose.Radius":
					currentSymbol.SetNoseRadius(App.PgmSet.NumberValue(ContextMenuAction02));
					SaveInputGuideSymbolDistance(currentSymbol.GetNoseRadius(), "");
					updateSymbol = clearAll = true;
					SaveSymbol();
					SetData("Build.Preview.Bitmap", true);
					refreshList = true;
					break;
				case "Save.Tool.Orientation":
					currentSymbol.SetOrientation(ContextMenuAction02);
					updateSymbol = clearAll = true;
					SaveSymbol();
					SetData("Build.Preview.Bitmap", true);
					refreshList = true;
					break;
				case "Save.Tool.File.Name":
					// Renaming saves under the new name in the old folder and deletes the old
					// file; the old path comes from when the keyboard was opened.
					CurrentToolOrSymbolFileFullPath = System.IO.Path.GetDirectoryName(currentToolSymbolFileSave) + System.IO.Path.DirectorySeparatorChar + ContextMenuAction02 + ".sym";
					if (File.Exists(currentToolSymbolFileSave))
						File.Delete(currentToolSymbolFileSave);
					SaveSymbol();
					updateSymbol =
						clearAll = true;
					refreshList = true;
					break;
				case "Save.Tool.Wear.Left":
					currentSymbol.UpdateFineOffsetX(JaltaRa.StringTools.ToDouble(ContextMenuAction02));
					updateSymbol =
						clearAll = true;
					SaveSymbol();
					refreshList = true;
					break;
				case "Save.Tool.Wear.Top":
					currentSymbol.UpdateFineOffsetY(JaltaRa.StringTools.ToDouble(ContextMenuAction02));
					updateSymbol =
						clearAll = true;
					SaveSymbol();
					refreshList = true;
					break;
				default:
						retCmd = base.ProcessFileCommand(NextCommand, fullFilePath);
					refreshList = false;
					break;
			}
			
			// New files normally step on to the next folder after a change; existing files, these
			// edits, or a return to Menu.600 stay on the folder and refresh it.
			if (!isNewFile || updateSymbol || MenuReturnCommand == "Menu.600")
			{
				if (refreshList)
					PostCommand("Refresh.Folder");
				else
				{
					clearAll = true;
					ToggleFolder(lastfolderkey, folderMng.GetLastPage(),null);
				}
			}
			else
			{
				PostCommand("Refresh.Folder");//these refreshes could be DGS commands
				PostCommand("Next.Folder");
			}
			return retCmd;
		}
		/// <summary>
		/// process a file in game, based on last used at IProcessFileCommand() a returns a string from 0-n <para />
		/// ToggleFolder( id page) is used to view new subpage,list item after clicking a file <para />
		/// if ProcessFileCommand is called, the list page is kept, if you want to close use AddPostCommand("CloseNow") or CommandsJoin("CloseNow) <para />
		/// AddPostCommand("Refresh.Folder") to refresh folder item. must do "Next.Folder" after that <para />
		/// if should LOAD NEW EVENT, return false is safest, but maybe not too note tools different event is rare
		/// </summary>
		protected override bool ProcessFileCommand(string fullFilePath, int index)
		{
			if (currentSymbol == null || string.IsNullOrEmpty(fullFilePath) || fullFilePath.Length < 1)
				return false;
			//if anything actually touches the image rebuild the controls and symbol, so cancel does not delete the file
			touched = true;
			bool holdPage = false, refreshList = true;
			string fileName = System.IO.Path.GetFileNameWithoutExtension(fullFilePath);
			//The user has 104 selected and clicks the first file/shape, Custom Insert (which allows user to pick a different INSERT TOOL)
			if (lastfolderkey == 1)//shapes
			{
				// A shape file starting with "Z" closes the editor and hands "Pick.Custom.Insert"
				// back to the caller rather than changing the shape.
				if (fileName.Substring(0, 1) == "Z")
				{
					//not ideal since it saves the wrong tool state, but needed since this is also the symbol editor
					ReturnCommand = "Pick.Custom.Insert";
					refreshList = false;
					CloseNow = true;//close the control and return command to DrawAreaControl.cs
				}
				else
				{
					UpdateInsertSymbol(fullFilePath);
				}
				currentSelectedItemName[lastfolderkey - 1] = "";
				SaveSymbol();
				SetData("Build.Preview.Bitmap", true);
			}
			else if (lastfolderkey == 2)//approach angles
			{
				// A third character of "(" marks the custom entry, which opens the keyboard with
				// the current angle; keyboard input comes back through the
				// "Save.Tool.Approach.Angle" case.
				if (fileName.Substring(2, 1) == "(")
				{
					AddPostCommands(new string[]{"DGS.Keyboard.135", });
					SetContextAction(new string[]{App.PgmSet.DistanceText(currentSymbol.GetApproach()),"Save.Tool.Approach.Angle"});
					holdPage = true;
					refreshList = false;
				}
				else
				{
					currentSymbol.SetApproach(fileName);
					currentSelectedItemName[lastfolderkey - 1] = "";
					SaveSymbol();
					SetData("Build.Preview.Bitmap", true);
				}
			}
			else if (lastfolderkey == 3)//version
			{
				currentSymbol.SetVersion(fileName);
				SaveSymbol();
				SetData("Build.Preview.Bitmap", true);
			}
			else if (lastfolderkey == 4)//width
			{
				if (fileName.Substring(0, 1) == "(")//expect X followed by () wildcard
				{
					AddPostCommands(new string[]{"DGS.Keyboard.135", });
					SetContextAction(new string[]{App.PgmSet.DistanceText(currentSymbol.GetCutEdgeLength(toolType)),"Save.Tool.Edge.Length"});
					holdPage = true;
					refreshList = false;
				}
				else
				{
					bool hasvalidlength = false;
					double width = JaltaRa.StringTools.GetValidLengthFromFileName(fileName, ref hasvalidlength);
					// A length parsed from the file name is converted from inches to millimetres
					// before it is stored.
					if(hasvalidlength)
						width = JaltaRa.UnitConversions.ConvertFromTo(width, JaltaRa.UnitConversions.unit.inches, JaltaRa.UnitConversions.unit.millimeters);
					currentSymbol.SetCutEdgeLength(width, toolType);
					SaveSymbol();
					SetData("Build.Preview.Bitmap", true);
				}
			}
			else if (lastfolderkey == 5)//nose radius
			{
				if (fileName.Substring(0, 1) == "(")//expect X followed by () wildcard
				{
					AddPostCommands(new string[]{"DGS.Keyboard.135", });
					SetContextAction(new string[]{App.PgmSet.DistanceText(currentSymbol.GetNoseRadius()),"Save.Tool.Nose.Radius"});
					holdPage = true;
					refreshList = false;
				}
				else
				{
					bool hasvalidlength = false;
					double nose = JaltaRa.StringTools.GetValidLengthFromFileName(fileName, ref hasvalidlength);
					if(hasvalidlength)
						nose = JaltaRa.UnitConversions.ConvertFromTo(nose, JaltaRa.UnitConversions.unit.inches, JaltaRa.UnitConversions.unit.millimeters);
					currentSymbol.SetNoseRadius(nose);
					SaveSymbol();
					SetData("Build.Preview.Bitmap", true);
				}
			}
			else if (lastfolderkey == 6)//edit
			{
				holdPage = true;
				refreshList =  false;
				// index is 1 based here; rows 1 to 3 edit name, X wear and Z wear, and any other
				// row does nothing.
				switch (index - 1)
				{
					case 0:
						currentToolSymbolFileSave = CurrentToolOrSymbolFileFullPath;
						AddPostCommands(new string[]{"DGS.Keyboard.105"});
						SetContextAction(new string[]{System.IO.Path.GetFileNameWithoutExtension(CurrentToolOrSymbolFileFullPath),"Save.Tool.File.Name"});
						break;
					case 1:
						AddPostCommands(new string[]{"DGS.Keyboard.135"});
						SetContextAction(new string[]{currentSymbol.GetFineOffsetText(CommonSettings.Symbols.LatheAxis.X,App.PgmSet.DistanceImperial),"Save.Tool.Wear.Left"});
						break;
					case 2:
						AddPostCommands(new string[]{"DGS.Keyboard.135"});
						SetContextAction(new string[]{currentSymbol.GetFineOffsetText(CommonSettings.Symbols.LatheAxis.Z,App.PgmSet.DistanceImperial),"Save.Tool.Wear.Top"});
						break;
				}
			}
			if (!isNewFile || holdPage || MenuReturnCommand == "Menu.600")
			{
				//if holdpage , means we are still processing - which means show window while processing
				if (refreshList)
					folderMng.HoldLastPage(); //stay on same page
				if(refreshList)
					PostCommand("Refresh.Folder");
				else if (!CloseNow)
				{
					LoadCurrentPage();//refresh list, 
					clearAll = false;
				}
			}
			else
			{
				PostCommand("Refresh.Folder");//these refreshes could be DGS commands
				PostCommand("Next.Folder");
			}
			return true;
		}
		private bool IsCurrentOptionSelected(int ix, string fileNameNoExt)
		{
			if (currentSymbol == null || string.IsNullOrEmpty(fileNameNoExt) || fileNameNoExt.Length < 1)
				return false;
			//return true for key item that matches the cuttent option
			bool addFlag = false;
			if (lastfolderkey == 1)
			{
				// Only the first character of a shape file name is compared with the shape key.
				addFlag = currentSymbol.ShapeKey == fileNameNoExt.Substring(0, 1);
			}
			else if (lastfolderkey == 2)
			{
				string test = fileNameNoExt.Substring(0, 1);
				// Files starting with "Z" hold a custom angle value and are compared by angle;
				// others by their first character key.
				if (test == "Z")
					addFlag = SymbolLathe.IsFileEqualToAngle(currentSymbol.GetApproach(), fileNameNoExt);
				else
					addFlag = currentSymbol.ApproachKey == test;
			}
			else if (lastfolderkey == 3)
			{
				switch (fileNameNoExt.Substring(0, 1))
				{
					// Versions 1 to 4 stand for the directions N, W, S and E; other first
					// characters are compared with Version.
					case "1":
						addFlag = currentSymbol.Direction == "N";
						break;
					case "2":
						addFlag = currentSymbol.Direction == "W";
						break;
					case "3":
						addFlag = currentSymbol.Direction == "S";
						break;
					case "4":
						addFlag = currentSymbol.Direction == "E";
						break;
					default:
						addFlag = currentSymbol.Version == fileNameNoExt.Substring(0, 1);
						break;
				}
			}
			else if (lastfolderkey == 4)
			{
				addFlag = SymbolLathe.IsFileEqualToLength(currentSymbol.GetCutEdgeLength(toolType), fileNameNoExt);
			}
			else if (lastfolderkey == 5)
			{
				addFlag = SymbolLathe.IsFileEqualToLength(currentSymbol.GetNoseRadius(), fileNameNoExt);
			}
			if (addFlag)
			{
				// The matching row's key is kept so "Selection.Current" can find it later.
				currentSelectedItemName[lastfolderkey - 1] = GetFilePositionKey(ix, true);
				return true;
			}
			else
			{
				return false;
			}
		}
		/// <summary>
		/// GetFolderFiles , derived class may filter, used there by ToggleFolder
		/// </summary>
		protected override string[] GetFolderFiles(string path, int id, int page, ref String errorMessage)
		{
			string[] tmp = Utility.GetMatchingFiles(path, new String[] { ".SYM" }, ref errorMessage);
			if (id == 1)//shape
				return SymbolLathe.GetFilteredShapes(tmp, CurrentToolOrSymbolFileFullPath);
			else if (id == 2)//angle
				return SymbolLathe.GetFilteredAngles(tmp, CurrentToolOrSymbolFileFullPath);
			else if (id == 3)//version
				return SymbolLathe.GetFilteredVersions(tmp, CurrentToolOrSymbolFileFullPath);
			else if (id == 4 && !cutedgemessageShown)//width
			{
				if(!cutedgemessageShown && toolType == SymbolLathe.EditorType.CutEdgeWidth)
				{
					this.SetData("Message", "DGS.CutOff.Length");
					cutedgemessageShown = true;
				}
			}
			return tmp;
		}
		/// <summary>
		/// Gets the title for a file, derived class may apply formatting (pos = 0 to n) corresponds to GetFolderFiles. <para />
		/// Inserts need to know the ACTUAL selected values, since they change the the DRAW GROUP FILE (drawgeomtry (7/21/2020, symbol can be requested, but the returned description shows the tool type)<para />
		/// </summary>
		protected override string GetFileEntryTitle(int pos, string fullPath)
		{
			string fileName = System.IO.Path.GetFileNameWithoutExtension(fullPath);
			Files.FileExtensionType fet = CommonSettings.CStools.GetExtensionType(CommonSettings.CStools.GetExtensionLowered(fullPath));
			string title = fileName;
			if (fet == Files.FileExtensionType.SYM)
			{
				// The edit folder shows current values instead of file names, by row position.
				if (lastfolderkey == 6)
				{
					switch (pos)
					{
						case 0:
							//for the list , show the edited tool name
							title = System.IO.Path.GetFileNameWithoutExtension(CurrentToolOrSymbolFileFullPath);
							break;
						case 1:
							if (currentSymbol == null)
								break;
							title = TextW + ": " + currentSymbol.GetFineOffsetText(CommonSettings.Symbols.LatheAxis.X, App.PgmSet.DistanceImperial);
							break;
						case 2:
							if (currentSymbol == null)
								break;
							title = TextW + ": " + currentSymbol.GetFineOffsetText(CommonSettings.Symbols.LatheAxis.Z, App.PgmSet.DistanceImperial);
							break;
						case 3:
							if (currentSymbol == null)
								break;
							title = TextO + ": " + currentSymbol.Direction;
							break;
					}
				}
				else
				{
					if (IsCurrentOptionSelected(pos, fileName))
						title = Utility.GetSymbolLatheDescription(fullPath, false, App.PgmSet.DistanceImperial) + " [X] ";
					else
						title = Utility.GetSymbolLatheDescription(fullPath, false, App.PgmSet.DistanceImperial);
				}
			}
			return title;
		}
		#endregion
	}
}
