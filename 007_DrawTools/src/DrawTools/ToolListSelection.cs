/*
 * Shows a modal list of named settings from the profile manager for one setting group and lets the
 * user pick, add, rename, copy or delete entries. The data string passed at construction picks the
 * group, the prompt and whether blanks are allowed, and for "ToolBars" and "PlugIns" it picks
 * extra form data instead. ToolStart fills the form and blocks on the dialog. Meanwhile
 * InputChanged records the current selection, and ToggleSwitch applies list edits that each post
 * "Form.Reload" to refresh the list. When the dialog closes, the selection is posted back to the
 * draw area. For "ToolBars", NewEntity handles delete, new and store requests from the form.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Collections;

namespace DrawTools
{
	/// <summary>
	/// Modal tool that lets the user pick and manage a named setting from a list.
	/// </summary>
	internal class ToolListSelection : ToolModal
	{
		/// <summary>
		/// Group whose settings fill the list; ToolStart changes it to "Plot.Settings" or
		/// "Text.Styles" depending on the data string.
		/// </summary>
		string CurrentSettingGroup = "Plot.Styles";
		/// <summary>
		/// Last selection reported through InputChanged; it is posted back only if the dialog
		/// closes with OK.
		/// </summary>
		string selectionText = "";
		/// <summary>
		/// Only "PlotSettings" turns this off, so every other mode sends "Allow.Blanks" to the
		/// form.
		/// </summary>
		bool allowBlank = true;

		public ToolListSelection(DrawTools.App.AppManager Appin, string data, int toolType)
			: base(Appin, data, toolType)
		{
			Steps = 1;
			ToolType = toolType;
			this.Ex = data;
			IsModal = true;
		}

		public override void ToolReStart(string func, DrawAreaControl drawArea)
		{
			base.ToolReStart(func, drawArea);
		}

		public override void ToolStart(string func, DrawAreaControl drawArea)
		{
			 base.ToolStart(func, drawArea);
			 // Pending events are processed before the form is created or reused.
			 Base.Platform.Execute(Base.Task.DoEvents);

			 if (!(ValidInputForm()))
			 {
				 InputForm = drawArea.FormFactory.CreateForm(ToolType, this.Ex);
			 }

			 if (Ex == "ToolBars")
			 {
				 InputForm.SetExtraData(App.PgmSet.GetToolSettings.ToolBarMC4Visible ? "ToolBarOn" : "ToolBarOff");
				 InputForm.SetArrayData("GetAllToolBars", drawArea.Owner.GetArrayData("GetAllToolBars"));
			 }
			 else if (Ex == "PlugIns")
			 {
				 InputForm.SetExtraData("CurrentFunction.0", new string[] { App.PgmSet.GetGeneralSettings.PluginPath });
			 }
			 else if (Ex == "PlotSettings")
			 {
				 this.allowBlank = false;
				 this.CurrentSettingGroup = "Plot.Settings";
				 InputForm.SetExtraData("Prompt", new string[] { ResourcesBase.PDN_Resources.GetString("mc.Plot.Setting.Prompt.Text") });
			 }
			 else if (Ex == "LoadTextSetting" || Ex == "SaveTextSetting")
			 {
				 this.CurrentSettingGroup = "Text.Styles";
				 if (Ex == "LoadTextSetting") 
				 {
					 InputForm.SetExtraData("Prompt", new string[] { ResourcesBase.PDN_Resources.GetString("Menu.82.Load.Text.Style.Text") });
				 }
				 else if (Ex == "SaveTextSetting")
				 {
					 InputForm.SetExtraData("Prompt", new string[] { ResourcesBase.PDN_Resources.GetString("Menu.80.Save.Text.Style.Text") });
				 }
			 }

			 if (allowBlank) InputForm.SetExtraData("Allow.Blanks");
			 
			 // The list is loaded after the mode-specific data, so a group changed above takes
			 // effect here.
			 InputForm.SetExtraData("List", drawArea.ProfileMng.GetSettingsList(CurrentSettingGroup));

			 ToolReStart("", drawArea);
			 IsModal = true;
				{
					// The dialog blocks until closed; ToggleSwitch and InputChanged run while it
					// is open, so list edits and the selection are already applied when it
					// returns.
					Base.Messages.MessageResult res = InputForm.ShowViewDialog(drawArea.Owner);
					// A cancelled dialog posts an empty string instead of the stored selection.
					drawArea.SetPostBackData(this.Ex, res == Base.Messages.MessageResult.OK ? selectionText : "");
					if (Ex == "LoadTextSetting" || Ex == "SaveTextSetting")
					{
						// For text styles the profile is reloaded with the posted-back value,
						// which is empty on cancel.
						drawArea.ProfileMng.ReloadProfileWithLoadOrSave(drawArea.GetPostBackData());
						if (Ex == "LoadTextSetting")
						{
							drawArea.PostCommand("Load.Text.Style");
						}			
					}
					
					return;
				}
	
		}

		public override bool ToolCancel(DrawAreaControl drawArea)
		{
			base.ToolCancel(drawArea);
			DestroyInputForm();
			return true;
		}

		
		public override bool ToggleSwitch(DrawAreaControl drawArea, string data)
		{
			switch(data)
			{
				case "Form.Reload":
					// "Form.Reload" arrives through the commands posted by the edit cases below,
					// so every edit ends with the form showing a fresh list.
					if (ValidInputForm())
					{
						if (this.Ex == "PlugIns")
							InputForm.SetExtraData("CurrentFunction.0", new string[] { " "});
						else
							InputForm.SetExtraData("List", drawArea.ProfileMng.GetSettingsList(CurrentSettingGroup));
						InputForm.SetExtraData(data);
					}
				break;
				case "18.New.Item.Process": // Add new.
					if(Ex == "PlotSettings")
					{
						// The new plot setting is named from the current time, e.g. "New "
						// followed by the short time string, and saved straight away.
						this.App.PgmSet.GetPlotSettings.Name = "New " + DateTime.Now.ToShortTimeString();
						drawArea.ProfileMng.SavePlotSettings(this.App.PgmSet.GetPlotSettings);
					}
					else
					{
						// For other groups the new entry is based on whatever the form reports as
						// the current selection.
						drawArea.ProfileMng.AddNewSetting(CurrentSettingGroup, InputForm.GetExtraData("CurrentSelection"));
					}

					drawArea.PostCommand("Form.Reload");
				break;

				case "20.Update.Item.Process": // rename
				{
					string current = InputForm.GetExtraData("CurrentSelection");
					string newSetting = InputForm.GetExtraData("NewSelection");
					drawArea.ProfileMng.RenameSetting(CurrentSettingGroup, current, newSetting);
					drawArea.PostCommand("Form.Reload");
				}
				break;

				case "25.Copy.Item.Process": // copy
				{
					string current = InputForm.GetExtraData("CurrentSelection");
					string newSetting = InputForm.GetExtraData("NewSelection");
					drawArea.ProfileMng.CopySetting(CurrentSettingGroup, current, newSetting);
					drawArea.PostCommand("Form.Reload");
				}
				break;

				case "30.Delete.Item.Process": // delete
				{
					drawArea.ProfileMng.DeleteSetting(CurrentSettingGroup, InputForm.GetExtraData("CurrentSelection"));
					drawArea.PostCommand("Form.Reload");
				}
				break;
			}
			 // Every case, including unmatched data, still falls through to the base handling.
			 return base.ToggleSwitch (drawArea, data);
		}
		
		
		public override bool InputChanged(DrawAreaControl drawArea, string[] data)
		{	
			// The selection is only taken while the form's "InternalFlag" is not valid, so updates
			// during that state leave selectionText unchanged.
			if(ValidInputForm() && !InputForm.IsValid("InternalFlag"))
			{
				FocusOnError = false;
				this.selectionText = data[1];
			}

			return true;
		}

		public override bool GetInputData(DrawAreaControl drawArea, string[] data)
		{			
			return true;
		}

		public override bool NewEntity(DrawAreaControl drawArea, string[] data)
		{
			if (Ex == "ToolBars" && data[0] == "Store")
			{
				InputForm.Hide();
				// The array's first element names the action; the entries after it carry toolbar
				// names.
				ArrayList recev = InputForm.GetArrayData("GetFunction");

				if (recev[0].ToString() == "Delete")
				{
					// With more than two entries every name from index 2 onward is passed to
					// LoadToolBar; otherwise only the name at index 1 is.
					if (recev.Count > 2)
					{
						for (int i = 2; i < recev.Count; i++)
						{
							drawArea.Owner.LoadToolBar(ex, recev[i].ToString(), recev[i].ToString(), false, false, null);
						}
					}
					else
					{
						drawArea.Owner.LoadToolBar(ex, recev[1].ToString(), recev[1].ToString(), false, false, null);
					}
					// After a delete the toolbar list tool is posted again.
					PostCommand(drawArea, "Tools.ToolBars", true);
				}
				else if (recev[0].ToString() == "New")
				{
					PostCommand(drawArea, "View.ToolBar.Add");
				}
				else if (recev[0].ToString() == "Store")
				{
					// A store hands the whole array to the owner before the toolbar update command
					// is posted.
					drawArea.Owner.SetArrayData("ToolBarName", recev);
					PostCommand(drawArea, "View.ToolBar.Update");
				}
			}
			return base.NewEntity(drawArea, data);
		}
	}
}
