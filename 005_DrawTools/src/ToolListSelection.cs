/*
 * Shows a modal list of named profile settings and edits it, with the group and prompt picked by
 * the action string: plot settings, text styles, or plot styles by default, plus tool-bar and
 * plug-in modes. ToolStart fills the form and blocks on the dialog. It then stores the selection
 * as post-back data, which stays empty unless the dialog returned OK. InputChanged records the
 * selected text, and ToggleSwitch carries out new, rename, copy and delete requests, posting
 * Form.Reload to refresh the list. NewEntity applies tool-bar store requests.
 */
using System;
using Base = Base;
using ControlBase = ControlBase;
using ResourcesBase = ResourcesBase;
using Base_Classes = Base_Classes;
using System.Collections;
using Base.Maths;
using Base.Interfaces;
namespace DrawTools
{
	internal class ToolListSelection : ToolModal {
		/// <summary>
		/// Group used for every profile list call; it stays "Plot.Styles" for any action that
		/// doesn't set another, including ToolBars and PlugIns.
		/// </summary>
		private string CurrentSettingGroup = "Plot.Styles";
		private string selectionText = "";
		/// <summary>
		/// Cleared only for PlotSettings, whose list is then loaded without the Allow.Blanks flag.
		/// </summary>
		private bool allowBlank = true;
		public ToolListSelection(DrawTools.App.AppManager Appin, string data, int type)
			: base(Appin, data, type) {
			this.Steps = 1;
			this.ToolType = type;
			Ex = data;
			IsModal = true;
		}
		public override void ToolReStart(string func, DrawAreaControl drawArea) {
            base.ToolReStart(func, drawArea); 
        }
		
		public override void ToolStart(string func, DrawAreaControl drawArea)
		{
			//
			// you want to place this first in ToolStart Function 
			//
			base.ToolStart(func, drawArea);
            Base.Platform.Execute(Base.Task.FORM_CASCADE);

			if (!ValidInputForm()) {
				InputForm = drawArea.FormFactory.CreateForm(ToolType, Ex);
			}

            if (Ex == "ToolBars") {
                // Tool-bar mode passes the current tool-bar visibility as ToolBarOn or ToolBarOff,
                // together with the owner's full tool-bar list.
                InputForm.SetExtraData(this.App.PgmSet.GetToolSettings.ToolBarMC4Visible ? "ToolBarOn" : "ToolBarOff");
                InputForm.SetArrayData("GetAllToolBars", drawArea.Owner.GetArrayData("GetAllToolBars"));
            }
            else if (Ex == "PlugIns") {
                // The plug-in folder is the one the settings hold (Plugin Path).
                InputForm.SetExtraData("CurrentFunction.0", new String[] { this.App.PgmSet.GetGeneralSettings.PluginPath });
            }
            else if (Ex == "PlotSettings") {
                allowBlank = false;
                CurrentSettingGroup = "Plot.Settings";
                InputForm.SetExtraData("Prompt", new String[]{ResourcesBase.PDN_Resources.GetString("mc.Plot.Setting.Prompt.Text")});
            }
            else if (Ex == "LoadTextSetting" || Ex == "SaveTextSetting") {
                CurrentSettingGroup = "Text.Styles";
                if (Ex == "LoadTextSetting") {
                    InputForm.SetExtraData("Prompt", new String[]{ResourcesBase.PDN_Resources.GetString("Menu.82.Load.Text.Style.Text")});
                }
                else if (Ex == "SaveTextSetting") {
                    InputForm.SetExtraData("Prompt", new String[]{ResourcesBase.PDN_Resources.GetString("Menu.80.Save.Text.Style.Text")});
                }
            }
            
            if (allowBlank) {
                InputForm.SetExtraData("Allow.Blanks");
            }
            // The settings list is loaded in every mode, using the group picked above.
            InputForm.SetExtraData("List", drawArea.ProfileMng.GetSettingsList(CurrentSettingGroup));
            
            this.ToolReStart("", drawArea);
            IsModal = true;
            // Blocks until the dialog closes; selectionText then holds whatever InputChanged last
            // recorded while it was open.
            Base.Messages.MessageResult result = InputForm.ShowViewDialog(drawArea.Owner);
            drawArea.SetPostBackData(Ex, result == Base.Messages.MessageResult.OK ? this.selectionText : "");
            if (Ex == "LoadTextSetting" || Ex == "SaveTextSetting") {
                // Both text-style actions reload the profile with the post-back value, which is
                // empty after a cancel; only loading then posts Load.Text.Style.
                drawArea.ProfileMng.ReloadProfileWithLoadOrSave(drawArea.GetPostBackData());
                if (Ex == "LoadTextSetting") {
                    drawArea.PostCommand("Load.Text.Style");
                }
            }			
		}
		
		public override bool ToolCancel(DrawAreaControl drawArea) {
			base.ToolCancel(drawArea);
			DestroyInputForm();
			return (true);
		}

        public override bool ToggleSwitch(DrawAreaControl drawArea, string data) {
            
            switch (data) {
                
                // Reload refreshes the form's list, or for plug-ins resets the current function to
                // a single space, and then forwards the Form.Reload command itself to the form.
                case "Form.Reload" : 
                    if (ValidInputForm()) {
                        if (Ex == "PlugIns") {
                            InputForm.SetExtraData("CurrentFunction.0", new String[] { " " });                            
                        }
                        else {
                            InputForm.SetExtraData("List", drawArea.ProfileMng.GetSettingsList(CurrentSettingGroup));
                        }
                        InputForm.SetExtraData(data);
                    }
                    break;
                case "18.New.Item.Process" : 
                    if (Ex == "PlotSettings") {
                        // A new plot setting is named from the current time, e.g. "New " plus a
                        // culture-dependent short time such as 3:45 PM, and saved from the current
                        // plot settings.
                        this.App.PgmSet.GetPlotSettings.Name = "New " + DateTime.Now.ToShortTimeString();
                        drawArea.ProfileMng.SavePlotSettings(this.App.PgmSet.GetPlotSettings);
                    }
                    else {
                        // Other groups add a setting named after the form's current selection;
                        // every edit here posts Form.Reload, which comes back into this method to
                        // refresh the list.
                        drawArea.ProfileMng.AddNewSetting(CurrentSettingGroup, InputForm.GetExtraData("CurrentSelection"));
                    }
                    drawArea.PostCommand("Form.Reload");
                    break;
                case "20.Update.Item.Process" :
                {
                      // Rename and copy both read the existing name from CurrentSelection and the
                      // target name from NewSelection.
                      string strSave = InputForm.GetExtraData("CurrentSelection");
                      string strNew = InputForm.GetExtraData("NewSelection");
                      drawArea.ProfileMng.RenameSetting(CurrentSettingGroup, strSave, strNew);
                      drawArea.PostCommand("Form.Reload");
                }
                    break;
                case "25.Copy.Item.Process" : {
                        string strSave = InputForm.GetExtraData("CurrentSelection");
                        string strNew = InputForm.GetExtraData("NewSelection");
                        drawArea.ProfileMng.CopySetting(CurrentSettingGroup, strSave, strNew);
                        drawArea.PostCommand("Form.Reload");
                }
                    break;
                case "30.Delete.Item.Process" :
                    drawArea.ProfileMng.DeleteSetting(
                        CurrentSettingGroup, 
                        InputForm.GetExtraData("CurrentSelection"));
                    drawArea.PostCommand("Form.Reload");
                    break;
            }
            // Every request, handled or not, is also passed to the base class, whose result is
            // returned.
            return base.ToggleSwitch(drawArea, data);
        }
		
		public override bool InputChanged(DrawAreaControl drawArea, string[] data)
		{
		    if (ValidInputForm())	{
			    // selectionText changes only while the form exists and its InternalFlag check is
			    // false; data[1] holds the selected text, and every change is accepted.
			    if (!InputForm.IsValid("InternalFlag"))	{
				    FocusOnError = false;
                    this.selectionText = data[1];
			    }
		    }
            return(true);
        }
		
		
		public override bool GetInputData(DrawAreaControl drawArea, string[] data) {
            // No validation is done here; any input is accepted.
            return(true);
		}
	
	    public override bool NewEntity(DrawAreaControl drawArea, string[] data) {
            // Only a Store request in tool-bar mode is handled here; every call still reaches the
            // base NewEntity at the end.
            if (Ex == "ToolBars" && data[0] == "Store") {
                InputForm.Hide();
                ArrayList arr = InputForm.GetArrayData("GetFunction");
                // The form's function array holds the action first. For Delete with more than two
                // entries, each name from index 2 on is passed to LoadToolBar; otherwise the
                // single name at index 1 is passed. For example, Delete, x, A, B passes A then B.
                if (arr[0].ToString() == "Delete") {
                    if (arr.Count > 2) {
                        for (int i = 2; i < arr.Count; i++) {
                            drawArea.Owner.LoadToolBar(ex, arr[i].ToString(), arr[i].ToString(), false, false, null);
                        }
                    }
                    else {
                        drawArea.Owner.LoadToolBar(ex, arr[1].ToString(), arr[1].ToString(), false, false, null);
                    }
                    this.PostCommand(drawArea, "Tools.ToolBars", true);
                }
                else if (arr[0].ToString() == "New") {
                    this.PostCommand(drawArea, "View.ToolBar.Add");
                }
                else if (arr[0].ToString() == "Store") {
                    // Store hands the whole array to the owner under ToolBarName before posting
                    // the tool-bar update.
                    drawArea.Owner.SetArrayData("ToolBarName", arr);
                    this.PostCommand(drawArea, "View.ToolBar.Update");
                }
            }
			return base.NewEntity(drawArea, data);
		}
   }
}
