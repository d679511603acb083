/*
 * Runs the modal tools-options dialog, from loading the current settings into the form to
 * validating its pages and writing the edited values back. ToolStart creates or reuses the form,
 * records the text scale and config file name as they are before any edit, calls ToolReStart to
 * give the form the keyed settings list and colour keys, and then shows the dialog. InputChanged
 * and GetInputData check only the page named by the last character of the command string, and
 * report the first bad field through ToolError. NewEntity validates again, updates and finalises
 * the settings groups, and then saves the config, reloads the profile or reloads the profile
 * names. It can also force the application to close. ToolStart must run before NewEntity, because
 * NewEntity compares against the values it recorded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Base;
using Base.Drawing;
using CommonSettings;
using DrawTools.App;
using ResourcesBase;
using static ControlBase.FormEnums;
using ControlBase.CaldeLin;



namespace DrawTools
{
    /// <summary>
    /// This class creates a tools options modal input form tool object.
    /// </summary>
    internal class ToolOptions : ToolModal
    {
        /// <summary>
        /// Message code sent to the owner at the end of NewEntity when turning the school menu off
        /// requires the application to close.
        /// </summary>
        private const int ForceCloseMessage = 32878;

        /// <summary>
        /// Text scale captured in ToolStart and passed to CommandAdjustTextScale in NewEntity. It
        /// is then replaced with the new scale, so a later Apply adjusts from the value that was
        /// last applied.
        /// </summary>
        private int startTextScale;
        private string[] tbData = new string[6];
        private string previousConfigPath = "";
        /// <summary>
        /// Config file name as it was when the dialog opened. NewEntity compares it, ignoring case,
        /// with the name worked out after the update, and copies this file to the new name when
        /// they differ.
        /// </summary>
        private string previousConfigFileAndPath = "";

        /// <summary>
        /// Initializes a new <see cref="ToolOptions"></see> instance with a specified 
        /// application manager object, setup data and type.
        /// </summary>
        /// <param name="Appin">The application manager <see cref="DrawTools.App.AppManager">AppManager</see> object of this tool.<br></br></param>
        /// <param name="data">The data <see cref="System.String">string</see> of this tool.<br></br></param>
        /// <param name="type">The type <see cref="System.Int32">int</see> of this tool.<br></br></param>
        public ToolOptions(AppManager Appin, string data, int type)
            : base(Appin, data, type)
        {
            Steps = 1;
            // The setup string controls everything else: ToolStart and GetInputData act only when
            // it begins with "ToolsOptions", and any longer value is passed to the form as a page
            // override.
            ex = data;
            ToolType = type;
        }
        /// <summary>
        /// Overrides the <see cref="DrawTools.ToolModal"></see> method. Starts off the tools options tool.
        /// </summary>    
        /// <param name="func">An string value to pass to the procedure. This value is not used in the current implementation.</param>     
        /// <param name="drawArea">A <see cref="DrawTools.DrawAreaControl"></see> object that contains this tool.</param>     
        public override void ToolStart(string func, DrawAreaControl drawArea)
        {
            base.ToolStart(func, drawArea);
            // Any other setup string leaves the tool started with no form shown.
            if (ex.StartsWith("ToolsOptions"))
            {
                // A form that is still valid is reused, so the pages keep their state between
                // starts.
                if (!ValidInputForm())
                {
                    InputForm = drawArea.FormFactory.CreateForm(ToolType);
                }
                // Captured before the form can change any setting, so NewEntity can adjust from
                // the scale in force when the dialog opened.
                startTextScale = App.PgmSet.GetGeneralSettings.TextScale;           
                // The form must build its override list before ToolReStart reads it back with
                // GetStringData.
                InputForm.SendCommand("InputForm.SetExtraOverrideList");
                ToolReStart("", drawArea);

                IsModal = true;
                if (ex != "ToolsOptions")
                {
                    // For example, a setup string of "ToolsOptions" plus any suffix sends
                    // "PageNameOverride." followed by the whole string, not only the suffix.
                    InputForm.SetExtraData("PageNameOverride." + ex);
                }
                // The form gets the job folder derived from the document file name, and an empty
                // second entry.
                InputForm.SetExtraData("CurrentPath", new string[2]{Utility.CurrentJobPath(drawArea.DocMng.FileName), ""});
                // Both config values are read here, before the user can edit settings that change
                // them, so NewEntity can see whether the config file name moved.
                previousConfigPath = App.PgmSet.GetGeneralSettings.GetConfigFilePath();
                previousConfigFileAndPath = Utility.GetConfigFileName(App.PgmSet, drawArea.DcmMng.Product);
                if (IsModal)
                {
                    // The dialog is shown modally over the drawing area's owner.
                    InputForm.ShowViewDialog(drawArea.Owner);
                }
                else
                {
                    InputBringToFront();
                }
            }
        }
        /// <summary>
        /// Restarts the tools options form and sets the required data.
        /// </summary>    
        /// <param name="func">An string value to pass to the procedure. This value is not used in the current implementation.</param>     
        /// <param name="drawArea">A <see cref="DrawTools.DrawAreaControl"></see> object that contains this tool.</param>     
        public override void ToolReStart(string func, DrawAreaControl drawArea)
        {
            base.ToolReStart(func, drawArea);
            if (ValidInputForm())
            {
                // The keyed list read from the form is handed to the general, view, tool and unit
                // settings in that order. Only then is it sent back with GetExtraKeyedData, so the
                // form receives the list as those four groups leave it.
                SetExtraKeyedData(InputForm.GetStringData("ExtrasOverrideList"));
                App.PgmSet.GetGeneralSettings.Load(extraKeyedDataList);
                App.PgmSet.GetViewSettings.Load(extraKeyedDataList);
                App.PgmSet.GetToolSettings.Load(extraKeyedDataList);
				App.PgmSet.GetUnitSettings.Load(extraKeyedDataList);

                InputForm.SetExtraData("ExtrasOverrideList", GetExtraKeyedData());
                // Colour keys travel separately from the keyed list; NewEntity reads them back
                // from the same "Colors" entry.
                InputForm.SetExtraData("Colors", App.PgmSet.GetColourSettings.GetColorKeys());
            }
        }
        /// <summary>
        /// Overrides the base virtual method. Sends a request to destroy the input form.
        /// </summary>
        /// <param name="drawArea">A <see cref="DrawTools.DrawAreaControl"></see> object that contains this tool.</param> 
        /// <returns>
        /// <b>True</b> - All required operations were performed successfully and program may continue.<br></br>
        /// <b>False</b> - Some or all required operations failed and program should take appropriate action.<br></br>
        /// </returns>
        public override bool ToolCancel(DrawAreaControl drawArea)
        {
            // The form is destroyed whatever the base cancel does, and the method always reports
            // success.
            base.ToolCancel(drawArea);
            DestroyInputForm();
            return true;
        }
        /// <summary>
        /// Overrides the base virtual method. The method is called when form input receives a change notification. 
        /// The form data is passed in the method <paramref name="data"/> parameter.
        /// </summary>
        /// <param name="drawArea">A <see cref="DrawTools.DrawAreaControl"></see> object that contains this tool.</param> 
        /// <param name="data">The <see cref="System.String"></see> array that contains the form data.</param>
        /// <returns>
        /// <b>True</b> - All required operations were performed successfully and program may continue.<br></br>
        /// <b>False</b> - Some or all required operations failed and program should take appropriate action.<br></br>
        /// </returns>
        public override bool InputChanged(DrawAreaControl drawArea, string[] data)
        {
            bool valid = false;

            // FocusOnError is cleared before validating, so any ToolError raised during a live
            // change notification runs with that flag off.
            FocusOnError = false;
            // The result is exactly that of GetInputData. Plain "InputChanged" and
            // "InputChangedStart" notifications are skipped there, so they report false.
            if (GetInputData(drawArea, data))
            {
                valid = true;
            }
            return valid;
        }
        /// <summary>
        /// Overrides the base virtual method. The method is called to get and validate input data from the form.
        /// </summary>
        /// <param name="drawArea">A <see cref="DrawTools.DrawAreaControl"></see> object that contains this tool.</param> 
        /// <param name="data">The data <see cref="System.String">string</see> from the form.<br></br></param> 
        /// <returns>
        /// <b>True</b> - All required operations were performed successfully and program may continue.<br></br>
        /// <b>False</b> - Some or all required operations failed and program should take appropriate action.<br></br>
        /// </returns>
        public override bool GetInputData(DrawAreaControl drawArea, string[] data)
        {
            int number = 0;
            double decimalValue = 0;
            bool valid = false;
            // Field values start at data[1]; data[0] holds the command, and its last character
            // selects the page.
            int index = 1;
            int page = 0;
            // For example, a command ending in "4" gives page 4. If the last character is not a
            // digit, TryParse leaves page at 0.
            string pageCode = data[0].Substring(data[0].Length - 1);
            string s;
            bool b;

            try
            {
                // When this test fails, index stays at 1 and the method returns false without
                // reporting an error.
                if (data[0] != "InputChanged" && data[0] != "InputChangedStart" && ex.StartsWith("ToolsOptions") && ValidInputForm())
                {
                    int.TryParse(pageCode, out page);
                    // A page number with no matching case falls through to default and is accepted
                    // with no checks.
                    ToolsOptionsFormPages formPage = (ToolsOptionsFormPages)page;
                    bool fg = false;
                    switch (formPage)
                    {
                        case ToolsOptionsFormPages.SavePage:
                            //general tab
                            fg = CurrentSettings.BooleanValue(data[index++]);
                            InputForm.EnableControl(index, page, fg);
                            InputForm.EnableControl(index + 1, page, fg);
                            b = CurrentSettings.BooleanValue(data[index++]);
                            // data[3] must be at least 1.
                            number = App.PgmSet.IntegerValue(data[index++]);
                            if (number < 1)
                                throw new Exception(PDN_Resources.GetString("mc.Error.Range"));
                            b = CurrentSettings.BooleanValue(data[index++]);
                            // The index moves past data[5] before the check, so a missing folder
                            // is reported against field 5.
                            if (!Directory.Exists(data[index++]))
                            {
                                throw new Exception(PDN_Resources.GetString("mc.Error.Path.Not.Found"));
                            }
                            bool option1 = CurrentSettings.BooleanValue(data[index++]);
                            bool option2 = CurrentSettings.BooleanValue(data[index++]);
                            bool option3 = CurrentSettings.BooleanValue(data[index++]);
                            bool option4 = CurrentSettings.BooleanValue(data[index++]);
                            // Of the four flags in data[6] to data[9], at least one must be set.
                            if (!option1 && !option2 && !option3 && !option4)
                                throw new Exception(PDN_Resources.GetString("mc.Error.Range"));
                            // data[10] and, below, data[14] must also be existing folders.
                            if (!Directory.Exists(data[index++]))
                            {
                                throw new Exception(PDN_Resources.GetString("mc.Error.Path.Not.Found"));
                            }
                            b = CurrentSettings.BooleanValue(data[index++]);
                            b = CurrentSettings.BooleanValue(data[index++]);
                            b = CurrentSettings.BooleanValue(data[index++]);
                            if (!Directory.Exists(data[index++]))
                            {
                                throw new Exception(PDN_Resources.GetString("mc.Error.Path.Not.Found"));
                            }
                            break;
                        case ToolsOptionsFormPages.ColourPage:
                            //display tab
                            index = 16;
                            double distance = App.PgmSet.PaperDistanceValue(data[index++]);
                            if (distance < 0 || distance > 10) throw new Exception(PDN_Resources.GetString("mc.Error.Range"));
                            break;
                        case ToolsOptionsFormPages.PointPage:
                            //input tab
                            number = App.PgmSet.IntegerValue(data[index++]);
                            if (number < 1) throw new Exception(PDN_Resources.GetString("mc.Error.Range"));
                            number = App.PgmSet.IntegerValue(data[index++]);
                            if ((number < 1) || number > 10000000) throw new Exception(PDN_Resources.GetString("mc.Error.Range") + "1 - 10000000");
                            s = data[index++];
                            // A null entry passes; any text longer than 20 characters fails.
                            if ((s != null) && s.Length > 20)
                                throw new Exception(PDN_Resources.GetString("mc.Error.Range") + " 0 - 20");
                            decimalValue = App.PgmSet.NumberValue(data[index++]);
                            if (decimalValue > 0.001)
                                throw new Exception(PDN_Resources.GetString("mc.Error.Range"));
                            b = CurrentSettings.BooleanValue(data[index++]);
                            decimalValue = App.PgmSet.NumberValue(data[index++]);
                            // data[6], data[8], data[10] and, further on, data[15] must each be at
                            // least 0.001. The bare increments step over data[7], data[9] and
                            // data[11] without checking them.
                            if (decimalValue < 0.001)
                                throw new Exception(PDN_Resources.GetString("mc.Error.Range"));
                            index++;
                            decimalValue = App.PgmSet.NumberValue(data[index++]);
                            if (decimalValue < 0.001)
                                throw new Exception(PDN_Resources.GetString("mc.Error.Range"));
                            index++;
                            decimalValue = App.PgmSet.NumberValue(data[index++]);
                            if (decimalValue < 0.001)
                                throw new Exception(PDN_Resources.GetString("mc.Error.Range"));
                            index++;
                            s = data[index++];
                            // data[12] may be null or empty, and otherwise must be at most 20
                            // characters.
                            if (!string.IsNullOrEmpty(s) && s.Length > 20)
                                throw new Exception(PDN_Resources.GetString("mc.Error.Range") + " 0 - 20");
                            b = CurrentSettings.BooleanValue(data[index++]);
                            b = CurrentSettings.BooleanValue(data[index++]);
                            decimalValue = App.PgmSet.NumberValue(data[index++]);
                            if (decimalValue < 0.001)
                                throw new Exception(PDN_Resources.GetString("mc.Error.Range"));
                            // data[16], data[17] and data[18] are each checked by IsListValid with
                            // '?' as the character argument.
                            if (!App.PgmSet.IsListValid(data[index++], '?'))
                                throw new Exception(PDN_Resources.GetString("mc.Error.List") + " ?");
                            if (!App.PgmSet.IsListValid(data[index++], '?'))
                                throw new Exception(PDN_Resources.GetString("mc.Error.List") + " ?");
                            if (!App.PgmSet.IsListValid(data[index++], '?'))
                                throw new Exception(PDN_Resources.GetString("mc.Error.List") + " ?");
                            break;
                        case ToolsOptionsFormPages.UnitPage:
                            // data[1] to data[5] and data[12] to data[16] are flags. The six
                            // integers between them, data[6] to data[11], must each be from 0 to
                            // 9.
                            b = CurrentSettings.BooleanValue(data[index++]);
                            b = CurrentSettings.BooleanValue(data[index++]);
                            b = CurrentSettings.BooleanValue(data[index++]);
                            b = CurrentSettings.BooleanValue(data[index++]);
                            b = CurrentSettings.BooleanValue(data[index++]);
                            number = App.PgmSet.IntegerValue(data[index++]);
                            if (number < 0 || number > 9) throw new Exception(PDN_Resources.GetString("mc.Error.Range") + "0 - 9");
                            number = App.PgmSet.IntegerValue(data[index++]);
                            if (number < 0 || number > 9) throw new Exception(PDN_Resources.GetString("mc.Error.Range") + "0 - 9");
                            number = App.PgmSet.IntegerValue(data[index++]);
                            if (number < 0 || number > 9) throw new Exception(PDN_Resources.GetString("mc.Error.Range") + "0 - 9");
                            number = App.PgmSet.IntegerValue(data[index++]);
                            if (number < 0 || number > 9) throw new Exception(PDN_Resources.GetString("mc.Error.Range") + "0 - 9");
                            number = App.PgmSet.IntegerValue(data[index++]);
                            if (number < 0 || number > 9) throw new Exception(PDN_Resources.GetString("mc.Error.Range") + "0 - 9");
                            number = App.PgmSet.IntegerValue(data[index++]);
                            if (number < 0 || number > 9) throw new Exception(PDN_Resources.GetString("mc.Error.Range") + "0 - 9");
                            b = CurrentSettings.BooleanValue(data[index++]);
                            b = CurrentSettings.BooleanValue(data[index++]);
                            b = CurrentSettings.BooleanValue(data[index++]);
                            b = CurrentSettings.BooleanValue(data[index++]);
                            b = CurrentSettings.BooleanValue(data[index++]);
                            break;
                        case ToolsOptionsFormPages.PrefPage:
                            number = App.PgmSet.IntegerValue(data[index++]);
                            // data[1] must be from 1 to 10000, data[7] from 10 to 1000, and
                            // data[10] to data[12] from 1 to 100 each.
                            if (number < 1 || number > 10000)
                                throw new Exception(PDN_Resources.GetString("mc.Error.Range") + " 1 - 10000");
                            b = CurrentSettings.BooleanValue(data[index++]);
                            b = CurrentSettings.BooleanValue(data[index++]);
                            b = CurrentSettings.BooleanValue(data[index++]);
                            b = CurrentSettings.BooleanValue(data[index++]);
                            b = CurrentSettings.BooleanValue(data[index++]);
                            decimalValue = App.PgmSet.NumberValue(data[index++]);
                            if (decimalValue < 10 || decimalValue > 1000)
                                throw new Exception(PDN_Resources.GetString("mc.Error.Range") + " 10 - 1000");
                            b = CurrentSettings.BooleanValue(data[index++]);
                            b = CurrentSettings.BooleanValue(data[index++]);
                            number = App.PgmSet.IntegerValue(data[index++]);
                            if (number < 1 || number > 100)
                                throw new Exception(PDN_Resources.GetString("mc.Error.Range") + "1 - 100");
                            number = App.PgmSet.IntegerValue(data[index++]);
                            if (number < 1 || number > 100)
                                throw new Exception(PDN_Resources.GetString("mc.Error.Range") + "1 - 100");
                            number = App.PgmSet.IntegerValue(data[index++]);
                            if (number < 1 || number > 100)
                                throw new Exception(PDN_Resources.GetString("mc.Error.Range") + "1 - 100");
                            // The flag in data[13] enables control 14, the field read next.
                            fg = CurrentSettings.BooleanValue(data[index++]);
                            InputForm.EnableControl(index, page, fg);
                            s = data[index++];
                            // The second read overwrites s, so only data[15] is checked, and it
                            // must be a single character.
                            s = data[index++];
                            if (string.IsNullOrEmpty(s))
                                throw new Exception(PDN_Resources.GetString("mc.Error.Required"));
                            if (s.Length != 1)
                                throw new Exception(PDN_Resources.GetString("mc.Error.Character"));
                            // The character is rejected if it occurs in the current culture's
                            // currency decimal separator; for example, "." fails where that
                            // separator is ".".
                            if (Thread.CurrentThread.CurrentCulture.NumberFormat.CurrencyDecimalSeparator.Contains(s))
                                throw new Exception(PDN_Resources.GetString("mc.Error.Range"));
                            break;
                        case ToolsOptionsFormPages.ToolPage:
                            // data[1] to data[4] are read as flags, and the increment then steps
                            // over data[5].
                            fg = CurrentSettings.BooleanValue(data[index++]);
                            fg = CurrentSettings.BooleanValue(data[index++]);
                            fg = CurrentSettings.BooleanValue(data[index++]);
                            fg = CurrentSettings.BooleanValue(data[index++]);
                            index++;
                            // The flag in data[6] enables controls 7 and 8, which hold the two
                            // flags read next.
                            fg = CurrentSettings.BooleanValue(data[index++]);
                            InputForm.EnableControl(index, page, fg);
                            InputForm.EnableControl(index + 1, page, fg);
                            fg = CurrentSettings.BooleanValue(data[index++]);
                            fg = CurrentSettings.BooleanValue(data[index++]);
                            fg = CurrentSettings.BooleanValue(data[index++]);
                            break;
                        // The text and profile pages have no checks here, so they reach the
                        // success marker directly.
                        case ToolsOptionsFormPages.TextPage:
                            break;
                        case ToolsOptionsFormPages.ProfilePage:
                            break;
                        default:
                            break;
                    }
                    // 99 is the success marker tested below. It is reached only when no check
                    // threw.
                    index = 99;               
                }
            }
            catch (Exception err)
            {
                // index has always moved past the field being read, so index - 1 names it. For
                // example, a SavePage value of 0 in data[3] throws with index at 4, and field 3 is
                // reported on that page.
                ToolError(index - 1, err.Message, page);
            }
            if (index >= 99)
            {
                valid = true;
            }

            return valid;
        }
        /// <summary>
        /// Overrides the base virtual method. This method is called to validate and store data from the form and to create the required entities.
        /// </summary>
        /// <param name="drawArea">A <see cref="DrawTools.DrawAreaControl"></see> object that contains this tool.</param> 
        /// <param name="data"> A <see cref="string"></see> array that contains the input form data.</param>    
        /// <returns>
        /// <b>True</b> - All required operations were performed successfully and program may continue.<br></br>
        /// <b>False</b> - Some or all required operations failed and program should take appropriate action.<br></br>
        /// </returns>
        public override bool NewEntity(DrawAreaControl drawArea, string[] data)
        {
            bool done = false;
            bool restart = false;

            // The page is validated again here, so a store cannot go ahead with a field that
            // InputChanged rejected.
            if (GetInputData(drawArea, data))
            {
                if (ValidInputForm())
                {
                    // An "ApplyProfile" command skips the config rename check below and always
                    // posts a config save.
                    bool oldApply = data[0].Contains("ApplyProfile");
                    bool apply = oldApply;

                    // Helper options are saved before the form is hidden or closed.
                    InputForm.SendCommand("InputForm.SaveHelperOptions");
                    try
                    {
                        // Every command that does not contain "Apply" hides the form and brings
                        // the view forward; Apply commands leave it open.
                        if (!data[0].Contains("Apply"))
                        {
                            InputForm.SendCommand("InputForm.Visible.False");
                            drawArea.ViewBringToFront();
                        }
                        if (ex.StartsWith("ToolsOptions"))
                        {
                            // These three values are read before the update, so the menu, unit and
                            // dirty-flag handling below can compare old against new.
                            bool oldSchool = App.PgmSet.GetGeneralSettings.SchoolMenu;
                            bool oldMetric = App.PgmSet.DistanceMetric;
                            bool dirty = drawArea.DocMng.Dirty;

                            // The list is read from the form again, because it may have changed
                            // since ToolReStart. The same four groups are then updated from it.
                            SetExtraKeyedData(InputForm.GetStringData("ExtrasOverrideList"));
                            App.PgmSet.GetGeneralSettings.Update(extraKeyedDataList);
                            App.PgmSet.GetViewSettings.Update(extraKeyedDataList);
                            App.PgmSet.GetToolSettings.Update(this.extraKeyedDataList);
							App.PgmSet.GetUnitSettings.Update(extraKeyedDataList);
                            // Colours come from the separate "Colors" array. Final is then called
                            // for the colour, general and view settings only.
                            App.PgmSet.GetColourSettings.SetColorKeys(InputForm.GetArrayData("Colors"));
                            App.PgmSet.GetColourSettings.Final();
                            App.PgmSet.GetGeneralSettings.Final();
                            App.PgmSet.GetViewSettings.Final();
                            // The next point number comes from the general settings that were just
                            // updated.
                            App.PgmSet.SetFirstPointNumber(App.PgmSet.GetGeneralSettings.NextPointNumber);
                            drawArea.ResetGuideEntities();
                            // For a "Store" command that is not ApplyProfile, the form's
                            // "ProfileDirty" flag decides whether the profile is reloaded later.
                            // The form is then closed with its internal flag set.
                            if (ValidInputForm() && data[0].Contains("Store"))
                            {
                                if (!oldApply)
                                {
                                    apply = ((InputForm.GetExtraData("ProfileDirty") == "true") ? true : false);
                                }
                                InputForm.SendCommand("InputForm.InternalFlag.True");
                                InputForm.Close();
                                drawArea.ViewRefresh();
                            }
                            // The adjustment starts from the scale recorded when the form opened
                            // or was last applied. The new scale is then recorded for the next
                            // Apply.
                            drawArea.CommandAdjustTextScale(startTextScale);
                            startTextScale = App.PgmSet.GetGeneralSettings.TextScale;
                            drawArea.DocMng.SetDataFilePath(App.PgmSet.GetGeneralSettings.DataFiles, App.PgmSet.GetGeneralSettings.LastDirectoryKey, drawArea.DgsMng.GetLastFolderPath(), App.GetNextFileNumber(false), App.NextNewJobFilenamePrefix);
                            drawArea.Owner.SendCommand("SetSaveTimer");
                            // A document that was clean before the settings changed is marked
                            // clean again.
                            if (!dirty)
                            {
                                drawArea.Owner.SendCommand("SetDirty.False");
                            }
                            if (oldApply == false)
                            {
                                string configName = Utility.GetConfigFileName(App.PgmSet, false, drawArea.DcmMng.Product);
                                // If the updated settings give a different config file name, the
                                // old file is copied to the new name, and oldApply is set so the
                                // save below writes the current config.
                                if (string.Compare(previousConfigFileAndPath, configName, StringComparison.OrdinalIgnoreCase) != 0)
                                {
                                    Utility.CopyFileIfNew(previousConfigFileAndPath, configName);
                                    oldApply = true;
                                }
                            }
                            // Only one of three follows: a posted config save with a delay of 50,
                            // a reload of the current profile, or a reload of the profile names
                            // list.
                            if (oldApply)
                            {
                                drawArea.PostCommand("Save.Config.Current", 50);
                            }
                            else if (apply)
                            {
                                drawArea.ProfileMng.ReloadCurrentProfile();
                            }
                            else
                            {
                                drawArea.ProfileMng.LoadNamesList();
                            }
                            // Any change to the school menu setting reloads the menu and calls
                            // GetIsDemo.
                            if (oldSchool != App.PgmSet.GetGeneralSettings.SchoolMenu)
                            {
                                drawArea.Owner.SendCommand("LoadMenu");
                                drawArea.LicenceMng.GetIsDemo();
                            }
                            // Only turning the school menu off (true before, false now) forces a
                            // restart. This branch also suppresses the unit-change message and the
                            // rebuild below.
                            if (oldSchool && !App.PgmSet.GetGeneralSettings.SchoolMenu)
                            {
                                restart = true;
                            }
                            else if (oldMetric != App.PgmSet.DistanceMetric)
                            {
                                App.Show("Application.Unit.Change.Text");
                            }
                            drawArea.SetToolsOptions();
                            if (restart == false)
                                drawArea.PostCommandRebuildDelay();//Need drawing rebuild after changing settings like pixel Aspect
                            done = true;
                        }
                    }
                    catch (Exception err)
                    {
                        Base.MessageBox.Show(err.Message);
                        done = false;
                    }
                    if (done)
                    {
                        InputSetStoreComplete(true);
                        drawArea.ReDrawAll();
                    }
                    // The restart notice is shown after the redraw, and then the owner is sent the
                    // force-close message.
                    if (restart)
                    {
                        string msg1 = PDN_Resources.GetString("Application.Force.Close.Text");
                        string msg2 = PDN_Resources.GetString("Application.Force.Restart.Text");
                        Base.MessageBox.Show(msg1 + " " + msg2);
                        drawArea.Owner.SendMessage(ForceCloseMessage);
                    }
                }
            }
            return done;
        }
    }
}
