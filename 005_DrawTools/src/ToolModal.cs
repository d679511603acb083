/*
 * Runs the program's modal dialogs: settings, file import, layer change, annotation erase,
 * registration, tip of the day and saving symbols, line styles and title blocks. The mode string
 * `ex`, set in the constructor, chooses the branch in each method. ToolStart fills a form from the
 * factory, shows it modally, then destroys it. GetInputData validates the form's field array by
 * position and enables dependent controls. It returns true only when no error was flagged.
 * NewEntity runs GetInputData again and, on success, applies the result to the drawing, the
 * settings or the post-back queue.
 */
using System;
using System.Collections;
using ControlBase;
using PLATFORM = Base.Platform;
using ControlBase.CaldeLin;
using File_MCD;
using CommonSettings;
using DrawTools.App;

namespace DrawTools
{
	/// <summary>
	/// A modal tool whose work is done through one InputForm per invocation. Its private fields
	/// carry values parsed by GetInputData over to NewEntity, so within one store GetInputData must
	/// run before the apply step.
	/// </summary>
	class ToolModal : ToolObject
	{
        /// <summary>
        /// Mode string that every method branches on. The caller passes it in directly, except for
        /// the three save tools, where the constructor replaces it with a fixed name.
        /// </summary>
        protected string ex = "";

        /// <summary>
        /// Contour intervals read by the TerrainSettings branch. They are used only to check that
        /// major is a whole multiple of minor.
        /// </summary>
        protected double minor = 0.0, major = 0.0;
        /// <summary>
        /// Distance read from field 1 for SaveSymbol and SaveLinestyle and passed to
        /// SaveSymbolFile. For line styles it is range-checked in paper units.
        /// </summary>
        private double radius = 0.0;
        /// <summary>
        /// Unit code picked in GetInputData's finally block from the first true flag among
        /// test[0..3]: 1, 2, 4 or 3. It stays 1 when none is set.
        /// </summary>
        private int units = 1;
        /// <summary>
        /// Six text slots. For SaveSymbol only slot 0 is used, holding the text that contains
        /// '&lt;'. For SaveTitleBlock, slots 0 to 3 hold two layers, a code and a string, and slots
        /// 4 and 5 stay empty.
        /// </summary>
        private string[] stringDataArray = new string[6];
        /// <summary>
        /// Registration fields captured by GetInputData and sent by NewEntity. `online` is the
        /// form's "online" extra data, and NewEntity checks it again before sending anything.
        /// </summary>
        private string cucode = "", cocode = "", emcode = "", mocode = "", stcode = "", scale = "", online = "";
        private string ext = "", fileName = "", saveFileName = "";
        /// <summary>
        /// Each flag lets its phone-number notice block a "Store" only once per tool instance. The
        /// second Store with the same input goes through.
        /// </summary>
        private bool mocodeWarningShown = false, mocodeWarning2Shown = false;

		/// <summary>
		/// `data` is either the mode string or, for the three save tools, the target file name.
		/// `tool` is kept as ToolType and is passed to the form factory.
		/// </summary>
		public ToolModal(AppManager Appin, string data, int tool)
            : base(Appin)
		{
            // A single step is marked modal, so the tool finishes inside ToolStart rather than
            // collecting drawing input.
            Steps = 1;
            ex = data;
            ToolType = tool;
            IsModal = true;
            // For the save tools `data` is a file name, so it moves to fileName. `ex` gets a fixed
            // mode name, and ext gives the file extension used when saving.
            if (ToolType == (int)DrawToolType.SaveSymbol)
            {
                ex = "SaveSymbol";
                fileName = data;
                ext = "sym";
            }
            else if (ToolType == (int)DrawToolType.SaveLinestyle)
            {
                ex = "SaveLinestyle";
                fileName = data;
                ext = "lin";
            }
            else if (ToolType == (int)DrawToolType.SaveTitleBlock)
            {
                ex = "SaveTitleBlock";
                fileName = data;
                ext = "ttl";
            }
        }

		/// <summary>
		/// Shows the dialog for the current mode and blocks until it closes. Any storing happens
		/// through the form's calls into GetInputData and NewEntity while it is open. Afterwards
		/// the form is destroyed and a delayed rebuild is posted, whatever the branch.
		/// </summary>
		public override void ToolStart(string func, DrawAreaControl drawArea)
        {
            base.ToolStartModal(func, drawArea);
            // InputForm is cleared first, so each branch builds a fresh form from the factory when
            // ValidInputForm reports none.
            InputForm = null;
            // The three About variants share one form. The suffix picks n: plain About gives 0,
            // Merge gives 1 and Volume gives 2. n ends up in the "CurrentFunction.n" key sent
            // along with the modal tool data.
            if (ex == "About" || ex == "About.Merge" || ex == "About.Volume")
            {
                int n = 0;
                if (ex == "About.Merge")
                {
                    n = 1;
                }
                else if (ex == "About.Volume")
                {
                    n = 2;
                }
                if (!ValidInputForm())
                {
                    InputForm = drawArea.FormFactory.CreateForm(ToolType, ex);
                }
                InputForm.SetExtraData("CurrentFunction." + n.ToString(),drawArea.GetModalToolData());
                InputForm.ShowViewDialog(drawArea.Owner);
            }
            else if (ex == "SaveSymbol")
            {
                // Looks for the first text entity on any layer whose display text contains '<'.
                // That text, or "" if there is none, goes to the form next to the file name as its
                // second value.
                if (!ValidInputForm())
                {
                    stringDataArray[0] = "";
                    foreach (DrawText text in drawArea.LayerMng.GetAllTextEntities())
                    {
                        if (text.TheDisplayText.Contains("<"))
                        {
                            stringDataArray[0] = text.TheDisplayText;
                            break;
                        }
                    }

                    InputForm = drawArea.FormFactory.CreateForm(ToolType, ex);
                    InputForm.SetExtraData("FileName", new string[] { fileName, stringDataArray[0] });
                }
                InputForm.ShowViewDialog(drawArea.Owner);
            }
            else if (ex == "SaveLinestyle")
            {
                if (!ValidInputForm())
                {
                    InputForm = drawArea.FormFactory.CreateForm(ToolType);
                    InputForm.SetExtraData("FileName", new string[] { fileName });
                }
                InputForm.ShowViewDialog(drawArea.Owner);
            }
            else if (ex == "SaveTitleBlock")
            {
                if (!ValidInputForm())
                {
                    InputForm = drawArea.FormFactory.CreateForm(ToolType);
                    InputForm.SetExtraData("FileName", new string[] { fileName });
                }
                InputForm.ShowViewDialog(drawArea.Owner);
            }
            else if (ex == "DefaultLayerChangeContext")
            {
                CancelPressed = true;
                if (!ValidInputForm())
                {
                    InputForm = drawArea.FormFactory.CreateForm(ToolType, ex);
                }
                InputForm.SetExtraData("CurrentFunction.01");
                InputForm.ShowViewDialog(drawArea.Owner);
            }
            else if (ex == "LayerChangeContext")
            {
                if (!ValidInputForm())
                {
                    InputForm = drawArea.FormFactory.CreateForm(ToolType, ex);
                }
                InputForm.SetExtraData("CurrentFunction.02");
                InputForm.ShowViewDialog(drawArea.Owner);
            }
            else if (ex == "Erase.Annotation.Layers")
            {
                if (!ValidInputForm())
                {
                    InputForm = drawArea.FormFactory.CreateForm(ToolType, ex);
                }
                InputForm.ShowViewDialog(drawArea.Owner);
            }
            else if (ex == "Get.Special.Name")
            {
                if (!ValidInputForm())
                {
                    InputForm = drawArea.FormFactory.CreateForm(ToolType, ex);
                }
                InputForm.ShowViewDialog(drawArea.Owner);
            }
            else if (ex == "TerrainSettings")
            {
                if (!ValidInputForm())
                {
                    InputForm = drawArea.FormFactory.CreateForm(ToolType, ex);
                }
                //Datasets get
                InputForm.SetArrayData("SurfaceDetails", drawArea.MCDMng.GetJobSurfacesReadOnly());
                string surfaceName = this.App.PgmSet.GetGeneralSettings.NaturalSurfaceName;
                // When a caller left ModalToolData, its first entry names the surface to edit,
                // with ":null:" meaning keep the default, and creating new surfaces is turned off.
                if (drawArea.ModalToolData != null && drawArea.ModalToolData.Length > 0)
                {
                    if (drawArea.ModalToolData[0] != ":null:")
                    {
                        surfaceName = drawArea.ModalToolData[0];
                    }
                    InputForm.SetExtraData("AllowCreate", new string[] { "false" });
                }
                //Send the surface name 
                InputForm.SetExtraData("CurrentSurfaceName", new string[] { surfaceName });
                // The modal data is cleared before the dialog opens, so a later TerrainSettings
                // run starts from the default surface unless new data is set.
                drawArea.ModalToolData = null;
                InputForm.ShowViewDialog(drawArea.Owner);
            }
            else if (ex == "Register")
            {
                bool expired = false;
                if (!drawArea.ProfileMng.IsKeyRego && drawArea.ProfileMng.IsKeyExpired)
                {
                    expired = Base.MessageBox.AskYesNo(ResourcesBase.PDN_Resources.GetString("mc.Demo.03.Text"));
                    if (expired)
                    {
                        this.App.PgmSet.GetGeneralSettings.SchoolMenu = true;
                        ToolCancel(drawArea);
                    }
                }
                if (!expired)
                {
                    // Reached only when the user did not accept the expiry prompt, or was never
                    // asked.
                    drawArea.ProfileMng.CheckMachineData();
                    if (!ValidInputForm())
                    {
                        InputForm = drawArea.FormFactory.CreateForm(ToolType, ex);
                    }
                    // Teacher mode is on when the school menu is active or the release is
                    // educational. It is passed to the form as the third "Load" value.
                    bool asteacher = false;
                    if (this.App.PgmSet.GetGeneralSettings.SchoolMenu || this.App.PgmSet.GetReleaseSettings.IsEducational())
                    {
                        asteacher = true;
                    }
                    string code = ""; //Check for web codes
                    // Only the first queued post-back entry is used as the web code. The whole
                    // queue is then cleared, so any later entries are dropped.
                    if (drawArea.PostBackMng.Count() > 0)
                    {//Check for web codes
                        code = drawArea.PostBackMng.GetAt(0);
                        drawArea.PostBackMng.Clear();
                    }
                    // The "Load" array is positional, with nine values: release UK setting, a
                    // fixed "false", teacher flag, standard-release flag, registered flag, web
                    // code, the licence manager's wytrtwy result, machine email and end date. The
                    // form reads them by position.
                    InputForm.SetExtraData("Load", new string[] { this.App.PgmSet.GetReleaseSettings.UK, "false", asteacher.ToString(), this.App.PgmSet.GetReleaseSettings.IsStandard().ToString(), drawArea.ProfileMng.IsKeyRego.ToString(), code, drawArea.LicenceMng.wytrtwy().ToString(), drawArea.ProfileMng.MachineEmail, drawArea.ProfileMng.EndDate });
                    InputForm.ShowViewDialog(drawArea.Owner);
                }
            }
            else if (ex == "TipOfTheDay" || ex == "TipOfTheDay2")
            {
                if (!ValidInputForm())
                {
                    InputForm = drawArea.FormFactory.CreateForm(ToolType, ex);
                }
                string id = "S56";
                if (this.App.PgmSet.GetReleaseSettings.IsDemo())
                {
                    id = "A2";
                    if (this.App.PgmSet.GetGeneralSettings.SchoolMenu)
                    {
                        id = "H37";
                    }
                }
                // The second value is the licence manager's wytrtwy result only for TipOfTheDay2,
                // and "0" otherwise. The third value tells the form whether startup tips are on.
                InputForm.SetExtraData(id, new string[] { drawArea.TipMng.GetTip(), ex == "TipOfTheDay2" ? drawArea.LicenceMng.wytrtwy().ToString() : "0", this.App.PgmSet.GetReleaseSettings.StartupTips.ToString() });
                // For TipOfTheDay2 the owner window is made top-most while the dialog is up. The
                // next step resets that for both variants once the dialog returns.
                if (ex == "TipOfTheDay2")
                {
                    drawArea.Owner.SendCommand("TopMost.True");
                }
                Base.Messages.MessageResult mr = InputForm.ShowViewDialog(drawArea.Owner);
                drawArea.Owner.SendCommand("TopMost.False");
                // After an OK on TipOfTheDay2, the thread blocks for 3000 ms before the form is
                // destroyed.
                if (mr == Base.Messages.MessageResult.OK && ex == "TipOfTheDay2")
                {
                    System.Threading.Thread.Sleep(3000);
                }
            }
            else if (ex == "LandXMLOpen")
            {
                if (!ValidInputForm())
                {
                    InputForm = drawArea.FormFactory.CreateForm(ToolType, ex);
                }
                string code = "";
                // As in Register, the first queued post-back entry is handed to the import form as
                // its "Load" code, and the queue is emptied.
                if (drawArea.PostBackMng.Count() > 0)
                {
                    code = drawArea.PostBackMng.GetAt(0);
                    drawArea.PostBackMng.Clear();
                }
                InputForm.SetExtraData("Load", new string[] { code });
                InputForm.SetExtraData("Tips", new string[] { ResourcesBase.PDN_Resources.GetString("LandXml.Tip.001") });
                InputForm.ShowViewDialog(drawArea.Owner);
            }
            else if (ex == "AsciiOpen")
            {
                if (!ValidInputForm())
                {
                    InputForm = drawArea.FormFactory.CreateForm(ToolType, ex);
                }
                string code = "";
                if (drawArea.PostBackMng.Count() > 0)
                {
                    code = drawArea.PostBackMng.GetAt(0);
                    drawArea.PostBackMng.Clear();
                }
                InputForm.SetExtraData("Load", new string[] { code });
                InputForm.ShowViewDialog(drawArea.Owner);
            }
            else if (ex == "AnnotationSettings")
            {
                // The annotation form is told to handle messages, and is loaded with the
                // annotation file name that GetInputData later requires to be non-empty.
                if (!ValidInputForm())
                {
                    InputForm = drawArea.FormFactory.CreateForm(ToolType);
                    InputForm.SendCommand("InputForm.HandleMessages.True");
                }

                InputForm.SetExtraData("Load", new string[] { drawArea.GetMCFileName(MC_Constants.FileNameAnnotate) });
                InputForm.ShowViewDialog(drawArea.Owner);
            }
            else if (ex == "ViewSettings")
            {
                if (!ValidInputForm())
                {
                    InputForm = drawArea.FormFactory.CreateForm(ToolType, ex);
                    // The view settings list is built using the current text scale as a string. It
                    // is sent only when a new form is created.
                    ArrayList zz = this.App.PgmSet.GetViewSettings.GetViewSettings(this.App.PgmSet.GetGeneralSettings.TextScale.ToString());
                    InputForm.SetArrayData("Settings", zz);
                }
                InputForm.ShowViewDialog(drawArea.Owner);
            }
            else if (ex == "CodeSettings")
            {
                if (!ValidInputForm())
                {
                    InputForm = drawArea.FormFactory.CreateForm(ToolType);
                    // Loads the current code settings. NewEntity later writes the raw field array
                    // back through SetCodeSettings.
                    InputForm.SetExtraData("Load", this.App.PgmSet.GetFieldSettings.GetCodeSettings());
                }
                InputForm.ShowViewDialog(drawArea.Owner);
            }
            else if (ex == "Layers")
            {
                // The layer form gets the internal-flag and handle-messages commands before
                // showing. NewEntity reads its "ListLayer" array on store.
                if (!ValidInputForm())
                {
                    InputForm = drawArea.FormFactory.CreateForm(ToolType);
                    InputForm.SendCommand("InputForm.InternalFlag.True");
                    InputForm.SendCommand("InputForm.HandleMessages.True");
                }
                InputForm.ShowViewDialog(drawArea.Owner);
            }

			DestroyInputForm();
			drawArea.PostCommandRebuildDelay();
        }

		/// <summary>
		/// Cancels the base tool and, if a form is still alive, tells it to delete itself. It
		/// always returns true.
		/// </summary>
		public override bool ToolCancel(DrawAreaControl drawArea)
		{
            base.ToolCancel(drawArea);
            if (ValidInputForm())
            {
                InputForm.SendCommand("InputForm.Delete");
            }
            return true;
        }

		/// <summary>
		/// Called for live field edits. FocusOnError is turned off, then the same positional
		/// validation that NewEntity runs before storing is applied.
		/// </summary>
		public override bool InputChanged(DrawAreaControl drawArea, string[] data)
        {
            FocusOnError = false;
            return GetInputData(drawArea, data);
        }

        /// <summary>
        /// Validates the form's fields by position. data[0] is the action name and each later entry
        /// is one field. inCount walks the fields starting at 1, and ToolError receives field
        /// indices. test collects checkbox flags, and branches use it to enable dependent controls.
        /// errCount is -99 when a branch has already flagged an error, which makes the result
        /// false.
        /// </summary>
        public override bool GetInputData(DrawAreaControl drawArea, string[] data)
        {
            bool[] test = new bool[20];
            bool allSet = false;
            int inCount = 1, rowCount = 0, errCount = 0;
            if (InternalFlag)
            {
                InternalFlag = false;
            }
            // The last character of data[0] is the tab or row selector. For example, "Input2"
            // gives '2', and int.TryParse turns it into rowCount 2; a non-digit leaves rowCount 0.
            // This runs outside the try, so data[0] must be non-empty.
            char action = data[0].Substring(data[0].Length - 1)[0];
            try
            {
                if (ex == "SaveSymbol")
                {
                    // SaveSymbol layout: field 1 is the radius, field 2 the scale flag ("Y" means
                    // scaled), fields 3 to 6 the four unit flags and field 7 the text. The index
                    // inCount - 3 is evaluated before the increment, so fields 3 to 6 land in
                    // test[0] to test[3].
                    radius = this.App.PgmSet.DistanceValue(data[inCount++]);
                    scale = data[inCount++];
                    test[inCount - 3] = CurrentSettings.BooleanValue(data[inCount++]);
                    test[inCount - 3] = CurrentSettings.BooleanValue(data[inCount++]);
                    test[inCount - 3] = CurrentSettings.BooleanValue(data[inCount++]);
                    test[inCount - 3] = CurrentSettings.BooleanValue(data[inCount++]);
                    stringDataArray[0] = data[inCount++];
                }
                else if (ex == "SaveLinestyle")
                {
                    // The line style distance must lie in 0.1 to 1500 for metric units, or 0.01 to
                    // 150 for imperial. Both limits are inclusive. Outside that range the error is
                    // attached to field 1.
                    radius = this.App.PgmSet.DistanceValue(data[inCount++]);
                    if (this.App.PgmSet.DistanceMetric)
                    {
                        if (radius < 0.1 || radius > 1500.0)
                        {
                            ToolError(1, ResourcesBase.PDN_Resources.GetString("mc.Error.Paper.Distance.Metric.Text"));
                        }
                    }
                    else
                    {
                        if (radius < 0.01 || radius > 150.0)
                        {
                            ToolError(1, ResourcesBase.PDN_Resources.GetString("mc.Error.Paper.Distance.Imperial.Text"));
                        }
                    }
                    // Fields 2 to 5 are the unit flags. The index inCount - 2 maps them to test[0]
                    // to test[3], which the finally block turns into `units`.
                    test[inCount - 2] = CurrentSettings.BooleanValue(data[inCount++]);
                    test[inCount - 2] = CurrentSettings.BooleanValue(data[inCount++]);
                    test[inCount - 2] = CurrentSettings.BooleanValue(data[inCount++]);
                    test[inCount - 2] = CurrentSettings.BooleanValue(data[inCount++]);
                }
                else if (ex == "SaveTitleBlock")
                {
                    // All six slots are cleared first, so the slots this branch does not fill, 4
                    // and 5, are empty rather than left over from an earlier pass.
                    for (int i = 0; i < stringDataArray.Length; i++)
                    {
                        stringDataArray[i] = "";
                    }
                    // Fields 1 to 4 go to slots 0 to 3. The layers and the code pass through the
                    // drawing's ValidLayer and ValidCode first, and the fourth field is copied as
                    // is. Fields 5 to 8 are the unit flags in test[0] to test[3].
                    stringDataArray[inCount - 1] = drawArea.mcd.ValidLayer(data[inCount++]);
                    stringDataArray[inCount - 1] = drawArea.mcd.ValidCode(data[inCount++]);
                    stringDataArray[inCount - 1] = drawArea.mcd.ValidLayer(data[inCount++]);
                    stringDataArray[inCount - 1] = data[inCount++];
                    test[inCount - 5] = CurrentSettings.BooleanValue(data[inCount++]);
                    test[inCount - 5] = CurrentSettings.BooleanValue(data[inCount++]);
                    test[inCount - 5] = CurrentSettings.BooleanValue(data[inCount++]);
                    test[inCount - 5] = CurrentSettings.BooleanValue(data[inCount++]);
                }
                else if (ex == "ViewSettings")
                {
                    // Fields 1 to 10 are flags stored at the same index in test. Field 11 is an
                    // integer that must be in 1 to 10000 inclusive.
                    test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);//antialias
                    test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);//hide line work
                    test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);//hatch editor
                    test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);//PixelSnap
                    test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);//AutoRegenContours
                    test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);//DisplayEntityWhenDragging
                    test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);//BackgroundImages
                    test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);//InformationWindow
                    test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);//CadAutoReset
                    test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);//MinimumDistance
                    int minDist = this.App.PgmSet.IntegerValue(data[inCount++]);
                    // Throwing sends the error to the catch block. There, inCount - 1 is 11, so
                    // the range message is attached to the minimum distance field.
                    if (minDist < 1 || minDist > 10000)
                        throw new System.Exception(ResourcesBase.PDN_Resources.GetString("mc.Error.Range") + " 1 - 10000");
                    test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);//MinZoomCheckEvery
                    // Enables the control after field 12 only while the field-12 flag (test[12])
                    // is set.
                    InputForm.EnableControl(inCount, rowCount, test[inCount - 1]);
                    test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);//MaximumZoomActivated
                    test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);//ApparentZoom
                }
                else if (ex == "TerrainSettings")
                {
                    // Terrain layout: fields 1 and 2 are the minor and major intervals, 3 to 5 are
                    // flags, 6 to 8 are skipped, and 9 turns boundary selection on. When it is on,
                    // the control at index 10 is enabled for this row.
                    int.TryParse(action.ToString(), out rowCount);
                    minor = this.App.PgmSet.DistanceValue(data[inCount++]);
                    major = this.App.PgmSet.DistanceValue(data[inCount++]);
                    test[inCount - 1] = CurrentSettings.BooleanValue(data[inCount++]);
                    test[inCount - 1] = CurrentSettings.BooleanValue(data[inCount++]);
                    test[inCount - 1] = CurrentSettings.BooleanValue(data[inCount++]);
                    inCount++;//string
                    inCount++;//SelectBoundary
                    inCount++;//SurfaceContext
                    bool enableBoundary = CurrentSettings.BooleanValue(data[inCount++]);
                    InputForm.EnableControl(inCount, rowCount, enableBoundary);
                    if (minor > 0 && major > 0)
                    {//major should be a multiple of minor
                        // The rounded ratio checks that major is a whole multiple of minor,
                        // within 0.05. Example: minor 0.5 and major 2.0 give div 4, calc 2.0, and
                        // pass. Major 2.2 gives div 4, calc 2.0, a difference of 0.2, and raises
                        // an error.
                        double div = Math.Round(major / minor);
                        double calc = minor * div;
                        if (Math.Abs(major - calc) > 0.05)
                            ToolError(2, ResourcesBase.PDN_Resources.GetString("mc.Error.Contour.Interval.Text"), rowCount);

                    }
                    // With a boundary required, the picked layer must exist, be a valid internal
                    // layer and be a closed string. With nothing picked, only an action name
                    // containing "Input" passes, so a store with no boundary raises the error on
                    // field 10.
                    if (enableBoundary)
                    {
                        bool valid = false;
                        ListEntityBase layer = null;
                        object temp = InputForm.GetListEntity("BoundarySelection");
                        if (temp != null)
                        {
                            layer = (ListEntityBase)temp;
                        }
                        if (layer != null)
                        {
                            Layer monitor = drawArea.LayerMng.GetLayerByID(layer.Key);
                            if (monitor != null && monitor.IsValidInternalLayer() && monitor.IsClosedString())
                            {
                                valid = true;
                            }
                        }
                        else if (data[0].Contains("Input"))
                        {//No layer boundary data
                            valid = true;
                        }
                        if (!valid)
                            ToolError(inCount, ResourcesBase.PDN_Resources.GetString("mc.Error.Closed.String.Text"), rowCount);
                    }
                }
                else if (ex == "Register")
                {
                    online = InputForm.GetExtraData("online");
                    if (!Utility.IsTrue(online))
                    {//The internet is dispostible!!
                        ToolError(inCount, ResourcesBase.PDN_Resources.GetString("mc.Error.Rego.Text"));
                        errCount = -99;
                    }
                    else
                    {
                        string item;
                        cucode = item = data[inCount++];
                        if (string.IsNullOrEmpty(item))
                        {
                            ToolError(inCount - 1, ResourcesBase.PDN_Resources.GetString("mc.Error.Required.Text"));
                            errCount = -99;
                        }
                        else
                        {
                            cocode = item = data[inCount++];
                            if (string.IsNullOrEmpty(item))
                            {
                                ToolError(inCount - 1, ResourcesBase.PDN_Resources.GetString("mc.Error.Required.Text"));
                                errCount = -99;
                            }
                            else
                            {
                                emcode = item = data[inCount++];
                                if (string.IsNullOrEmpty(item))
                                {
                                    ToolError(inCount - 1, ResourcesBase.PDN_Resources.GetString("mc.Error.Required.Text"));
                                    errCount = -99;
                                }
                                else
                                {
                                    mocode = data[inCount++];
                                    stcode = data[inCount++];
                                    // The mobile number is reduced by GetCleanNumber before the
                                    // checks below. The stored machine mobile gets the same
                                    // treatment, so the two compare in the same form.
                                    mocode = Utility.GetCleanNumber(mocode);
                                    // On "Store" with no mobile number, a notice is shown and this
                                    // store is blocked once. The flag lets the next identical
                                    // Store go ahead.
                                    if (data[0] == "Store" && string.IsNullOrEmpty(mocode) && !mocodeWarningShown)
                                    {//To let the user know that this is a requirement 
                                        mocodeWarningShown = true;
                                        Base.MessageBox.Show(ResourcesBase.PDN_Resources.GetString("mc.Reg.Contact"));
                                        errCount = -99;
                                    }
                                    else if (data[0] == "Store" && !string.IsNullOrEmpty(mocode) && !mocodeWarning2Shown)
                                    {
                                        string setMobile = Utility.GetCleanNumber(drawArea.ProfileMng.MachineMobile);
                                        if (!string.IsNullOrEmpty(setMobile) && string.Compare(mocode, setMobile, StringComparison.OrdinalIgnoreCase) != 0)
                                        {
                                            Base.MessageBox.Show(string.Format(ResourcesBase.PDN_Resources.GetString("mc.Reg.Pin"), setMobile));
                                            mocodeWarning2Shown = true;
                                            errCount = -99;
                                        }
                                    }
                                }
                            }
                        }
                    }                    
                }
                else if (ex == "AnnotationSettings")
                {
                    if (ValidInputForm())
                    {
                        int.TryParse(action.ToString(), out rowCount);
                        if (string.IsNullOrEmpty(drawArea.GetMCFileName(MC_Constants.FileNameAnnotate)))
                        {
                            ToolError(1, ResourcesBase.PDN_Resources.GetString("mc.Error.AnnotationFile.Missing.Text"), rowCount);
                        }
                        switch (action)
                        {
                            case '0':
                                test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);
                                test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);
                                test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);
                                test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);
                                test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);
                                this.App.PgmSet.IntegerValue(data[inCount++]);
                                inCount++;
                                this.App.PgmSet.PaperDistanceValue(data[inCount++]);
                                test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);
                                test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);
                                this.App.PgmSet.PaperDistanceValue(data[inCount++]);
                                this.App.PgmSet.PaperDistanceValue(data[inCount++]);
                                break;
                            case '1':
                                test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);
                                test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);
                                test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);
                                test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);
                                test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);
                                inCount++;
                                inCount++;
                                this.App.PgmSet.PaperDistanceValue(data[inCount++]);
                                this.App.PgmSet.PaperDistanceValue(data[inCount++]);
                                this.App.PgmSet.PaperDistanceValue(data[inCount++]);
                                break;
                            case '2':
                                test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);
                                test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);
                                // On tab 2, the second flag switches the first data grid on or
                                // off.
                                InputForm.SetExtraData("EnableDataGridView1", new string[] { test[inCount - 1] ? "true" : "false" });
                                break;
                            case '3':
                                test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);
                                test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);
                                // On tab 3, the second flag enables the next control, and the
                                // fourth flag switches the second data grid.
                                InputForm.EnableControl(inCount, rowCount, test[inCount - 1]);
                                this.App.PgmSet.PaperDistanceValue(data[inCount++]);
                                test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);
                                InputForm.SetExtraData("EnableDataGridView2", new string[] { test[inCount - 1] ? "true" : "false" });
                                break;
                        }
                        inCount += 99;
                    }
                }
                else if (ex == "LandXMLOpen")
                {
                    if (ValidInputForm())
                    {
                        int.TryParse(action.ToString(), out rowCount);
                        switch (action)
                        {
                            case '0':
                                // Tab 0 skips field 1, checks field 2 as an integer and reads
                                // flags 3 to 9 into test[3] to test[9].
                                inCount++;
                                this.App.PgmSet.IntegerValue(data[inCount++]);
                                test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);//features
                                test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);//surface
                                test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);//sourcedata
                                test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);//parcels
                                test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);//boundaries
                                test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);//liness
                                test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);//alignments
                                // At least one of features, surface, source data, boundaries,
                                // lines or alignments must be chosen; parcels alone do not count.
                                // Features (test[3]) and surface (test[4]) together are also
                                // refused.
                                if (!test[inCount - 1] && !test[inCount - 2] && !test[inCount - 3]
                                    && !test[inCount - 5] && !test[inCount - 6] && !test[inCount - 7])
                                {
                                    ToolError(3, ResourcesBase.PDN_Resources.GetString("mc.Error.LandXML.Option"));
                                    errCount = -99;
                                }
                                else if (test[3] && test[4])
                                {
                                    ToolError(3, ResourcesBase.PDN_Resources.GetString("mc.Error.LandXML.Option.Points"));
                                    errCount = -99;
                                }
                                break;
                            case '1':
                                // Tab 1 checks a distance in field 2. Field 3 turns duplicate
                                // removal on, and with it the height tolerance in field 4. When
                                // duplicate removal is off, field 4 is skipped unparsed.
                                inCount++;
                                this.App.PgmSet.DistanceValue(data[inCount++]);
                                test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);//RemoveDuplicates
                                InputForm.EnableControl(inCount, rowCount, test[inCount - 1]);
                                if (test[inCount - 1])
                                {
                                    this.App.PgmSet.HeightValue(data[inCount++]);
                                }
                                else
                                {
                                    inCount++;
                                }
                                test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);//RemoveFuture
                                test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);//RemoveRetired
                                test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);//RemoveProposed
                                // The point sample number in field 8 must be positive. Its error
                                // is tied to row 1 explicitly.
                                if (this.App.PgmSet.IntegerValue(data[inCount++]) <= 0)// point sample number 
                                {
                                    ToolError(inCount - 1, ResourcesBase.PDN_Resources.GetString("mc.Error.LandXML.PointNo"), 1);
                                    errCount = -99;
                                }
                                break;
                            case '2':
                                // Tab 2 reads three point and surface flags. The fourth flag
                                // enables the point selection name field, and a non-empty name
                                // must pass IsPointSelectionNameValid or an exception is thrown.
                                test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);//Points - Point
                                test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);//Points - Position
                                test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);//Surface - Border Monuments
                                bool customPoints = test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);//Surface - Custom Points
                                InputForm.EnableControl(inCount, rowCount, customPoints);
                                if (!string.IsNullOrEmpty(data[inCount]) && !MC_Constants.IsPointSelectionNameValid(data[inCount]))
                                {
                                    throw new System.Exception(ResourcesBase.PDN_Resources.GetString("mc.PointSelection.Name.Error"));
                                }
                                break;
                        }
                    }
                    inCount += 99;
                }
                else if (ex == "AsciiOpen")
                {
                    if (ValidInputForm())
                    {
                        int.TryParse(action.ToString(), out rowCount);
                        switch (action)
                        {
                            case '0':
                                // Tab 0 reads flags 1 to 7, and flag 7 enables control 8. Field 8
                                // is a description that is skipped. Flag 9 (`custom`) enables
                                // control 16 and disables control 18, the free-form field list.
                                test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);
                                test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);
                                test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);
                                test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);
                                test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);
                                test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);
                                test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);
                                InputForm.EnableControl(inCount, rowCount, test[inCount - 1]);
                                _ = data[inCount++]; //description
                                bool custom = test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);
                                test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);
                                test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);
                                test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);
                                test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);
                                test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);
                                test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);
                                test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);
                                InputForm.EnableControl(inCount - 1, rowCount, custom);
                                InputForm.EnableControl(inCount + 1, rowCount, !custom);
                                test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);
                                string customFields = data[inCount++];
                                // When custom is off, the field list may contain only the letters
                                // p, x, y, z, c, l, o and s, in any case. Other characters are
                                // allowed. For example, "PXYZ,c" passes, while "pxyq" stops at 'q'
                                // and flags field 18.
                                if (!custom && !string.IsNullOrEmpty(customFields))
                                {
                                    string customValid = "pxyzclos";
                                    string lower = customFields.ToLower();
                                    for (int i = 0; i < lower.Length; i ++)
                                    {
                                        if (char.IsLetter(lower[i]) && customValid.IndexOf(lower[i]) == -1)
                                        {
                                            ToolError(inCount - 1, ResourcesBase.PDN_Resources.GetString("mc.Error.ASCII.Custom.Fields"));
                                            errCount = -99;
                                            break;
                                        }
                                    }
                                }
                                this.App.PgmSet.IntegerValue(data[inCount++]);//PointSampleRate
                                this.App.PgmSet.IntegerValue(data[inCount++]);//PointSampleStartNo
                                // Tab 0 ends by sending "LockFields" to the form. This happens
                                // even when the field list failed the check above.
                                InputForm.SetExtraData("LockFields");
                                break;
                            case '1':
                                // Tab 1 uses the same layout as LandXML tab 1: a distance error,
                                // duplicate removal enabling the height tolerance, three flags and
                                // an integer in field 8.
                                inCount++;//type
                                this.App.PgmSet.DistanceValue(data[inCount++]);//DistanceError
                                test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);//RemoveDuplicates
                                InputForm.EnableControl(inCount, rowCount, test[inCount - 1]);
                                if (test[inCount - 1])
                                {
                                    this.App.PgmSet.HeightValue(data[inCount++]);//HeightError
                                }
                                else
                                {
                                    inCount++;
                                }
                                test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);
                                test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);
                                test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);
                                this.App.PgmSet.IntegerValue(data[inCount++]);
                                break;
                            case '2':
                                // Tab 2: the surface flag in field 1 enables controls 2 to 5.
                                // Field 4 (`tri`) then narrows control 5, but only while the
                                // surface is on.
                                bool enableSurface = test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);
                                InputForm.EnableControl(inCount, rowCount, enableSurface); 
                                InputForm.EnableControl(inCount + 1, rowCount, enableSurface);
                                InputForm.EnableControl(inCount + 2, rowCount, enableSurface);
                                InputForm.EnableControl(inCount + 3, rowCount, enableSurface);
                                this.App.PgmSet.DistanceValue(data[inCount++]);
                                this.App.PgmSet.DistanceValue(data[inCount++]);
                                bool tri = test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);
                                this.App.PgmSet.DistanceValue(data[inCount++]);
                                if (enableSurface)
                                {
                                    InputForm.EnableControl(inCount - 1, rowCount, tri);
                                }
                                break;
                            case '3':
                                // Tab 3: the third flag enables the control after it, and a fourth
                                // flag follows.
                                test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);
                                test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);
                                test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);
                                InputForm.EnableControl(inCount, rowCount, test[inCount - 1]);
                                test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);
                                break;
                            case '5':
                                // Tab 5 uses the same layout as LandXML tab 2: three flags, then a
                                // custom selection flag that gates a point selection name, which
                                // must be valid when given.
                                test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);//Break lines
                                test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);//Special Plot names
                                test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);//Full Plot names
                                bool customSelection = test[inCount] = CurrentSettings.BooleanValue(data[inCount++]);
                                InputForm.EnableControl(inCount, rowCount, customSelection);
                                if (!string.IsNullOrEmpty(data[inCount]) && !MC_Constants.IsPointSelectionNameValid(data[inCount]))
                                {
                                    throw new System.Exception(ResourcesBase.PDN_Resources.GetString("mc.PointSelection.Name.Error"));
                                }
                                break;
                        }
                    }
                    inCount += 99;
                }
                else if (ex == "Erase.Annotation.Layers")
                {
                    // Sets the form's store lock from allSet, which is false at this point.
                    int layerCol = InputForm.GetArrayData("Layers.Selected").Count;
                    InputForm.SendCommand("InputForm.StoreLocked." + (allSet ? "True" : "False"));
                }
                else if (ex == "CodeSettings")
                {
                    // Field 1 is skipped and field 2 must be a whole number from 1 to 10. Fields 3
                    // to 5 must each be exactly one character, neither '-' nor '+'.
                    _ = data[inCount++];
                    int val = this.App.PgmSet.IntegerValue(data[inCount++]);
                    if (val < 1 || val > 10)
                    {
                        ToolError(inCount - 1, ResourcesBase.PDN_Resources.GetString("mc.Error.Code.Settings.Num"));
                        errCount = -99;
                    }
                    string temp = data[inCount++];
                    if (string.IsNullOrEmpty(temp) || temp.Length != 1)
                    {
                        ToolError(inCount - 1, ResourcesBase.PDN_Resources.GetString("mc.Error.Code.Settings.Control.100"));
                        errCount = -99;
                    }
                    else if (temp == "-" || temp == "+")
                    {
                        ToolError(inCount - 1, ResourcesBase.PDN_Resources.GetString("mc.Error.Code.Settings.Control.200"));
                        errCount = -99;
                    }
                    string temp2 = data[inCount++];
                    if (string.IsNullOrEmpty(temp2) || temp2.Length != 1)
                    {
                        ToolError(inCount - 1, ResourcesBase.PDN_Resources.GetString("mc.Error.Code.Settings.Control.100"));
                        errCount = -99;
                    }
                    else if (temp2 == "-" || temp2 == "+")
                    {
                        ToolError(inCount - 1, ResourcesBase.PDN_Resources.GetString("mc.Error.Code.Settings.Control.200"));
                        errCount = -99;
                    }
                    string temp3 = data[inCount++];
                    if (string.IsNullOrEmpty(temp3) || temp3.Length != 1)
                    {
                        ToolError(inCount - 1, ResourcesBase.PDN_Resources.GetString("mc.Error.Code.Settings.Control.100"));
                        errCount = -99;
                    }
                    else if (temp3 == "-" || temp3 == "+")
                    {
                        ToolError(inCount - 1, ResourcesBase.PDN_Resources.GetString("mc.Error.Code.Settings.Control.200"));
                        errCount = -99;
                    }
                    // The three characters must differ. For example, ",", "," and ";" report on
                    // field 3, and ";", "," and "," report on field 4. Each failure is flagged, so
                    // several messages can show at once.
                    if (temp == temp2 || temp == temp3)
                    {
                        ToolError(inCount - 3, ResourcesBase.PDN_Resources.GetString("mc.Error.Code.Settings.Control.200"));
                        errCount = -99;
                    }
                    if (temp2 == temp3)
                    {
                        ToolError(inCount - 2, ResourcesBase.PDN_Resources.GetString("mc.Error.Code.Settings.Control.200"));
                        errCount = -99;
                    }
                }
                // A clean pass ends with inCount 99. An errCount of -99 sets it to 0, so allSet
                // stays false below.
                inCount = 99 + errCount;
            }
            catch (System.Exception e)
            {
                // inCount was already incremented when the failing field was read, so inCount - 1
                // points at that field.
                ToolError(inCount - 1, e.Message, rowCount);
            }
            finally
            {
                // When all fields passed, the result is true and the first set flag among test[0]
                // to test[3] picks the unit code. For example, test[1] alone gives units 2.
                if (inCount >= 99) //We have all the data
                {
                    allSet = true;
                    if (test[0])
                    {//Meters
                        this.units = 1;
                    }
                    else if (test[1])
                    {//International Foot
                        this.units = 2;
                    }
                    else if (test[2])
                    {//US Foot
                        this.units = 4;
                    }
                    else if (test[3])
                    {//US Chain
                        this.units = 3;
                    }
                }
            }
            return allSet;
        }

        /// <summary>
        /// Runs the shared validation on the store data, then applies the mode's result. The return
        /// value is also sent to InputSetStoreComplete. Any exception is shown in a message box and
        /// turns the result into false.
        /// </summary>
        public override bool NewEntity(DrawAreaControl drawArea, string[] data)
        {
            bool retdata = false;
            if (GetInputData(drawArea, data) && ValidInputForm())
            {
                // Tells the form to save its helper options before anything is applied.
                InputForm.SendCommand("InputForm.SaveHelperOptions");
                try
                {
                    if (ex == "SaveSymbol" || ex == "SaveLinestyle")
                    {
                        // Symbols and line styles share one save call, told apart by ext. The
                        // scale flag is true only for "Y", so a line style, which never sets
                        // scale, saves unscaled.
                        drawArea.SaveSymbolFile(ext, fileName, radius, (scale == "Y" ? true : false), units, stringDataArray[0]);
                        retdata = true;
                    }
                    else if (ex == "SaveTitleBlock")
                    {
                        drawArea.SaveTitleBlockFile(ext, fileName, stringDataArray, units);
                        retdata = true;
                    }
                    else if (ex == "Get.Special.Name")
                    {
                        // Queues the selected special name for the caller as [mode, short name,
                        // key]. With no selection, nothing is queued and the store fails.
                        ListEntityBase layer = null;
                        object listEntity = InputForm.GetListEntity("SpecialNames");
                        if (listEntity != null)
                        {
                            layer = (ListEntityBase)listEntity;
                        }
                        if (layer != null)
                        {
                            drawArea.PostBackMng.Add(new string[] { ex, layer.ShortName, layer.Key.ToString() });
                            retdata = true;
                        }
                    }
                    else if (ex == "Erase.Annotation.Layers")
                    {
                        // The store counts as done even with nothing selected. Each selected layer
                        // adds its cleared count, and the surface layers gathered along the way
                        // are added too. A zero total shows a notice; otherwise the removal runs
                        // in one undo transaction. A redraw follows every time.
                        ArrayList arr = InputForm.GetArrayData("Layers.Selected");
                        retdata = true;
                        if (arr.Count > 0)
                        {
                            int count = 0;
                            ArrayList surfaceLayers = new ArrayList();
                            foreach (ListEntityBase item in arr)
                            {
                                count += drawArea.LayerMng.ClearAnnotationLayer(item.Key, surfaceLayers);
                            }
                            count += surfaceLayers.Count;
                            if (count == 0)
                            {
                                this.App.Show("mc.No.Annotation.Exists.Text");
                            }
                            else
                            {
                                using (var transaction = UndoRedoManager.StartAndLock(drawArea.DrawingLock(), ex))
                                {
                                    drawArea.RemoveDeletedEntities(true);
                                    drawArea.ResetInternalLayers();
                                    UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                                }
                            }
                        }
                        drawArea.ReDrawAll();
                    }
                    else if (ex == "DefaultLayerChangeContext")
                    {
                        // The chosen layer must be selected and also resolve to an index of at
                        // least 0. Only then does it become current, layer visibility is copied to
                        // the model, and CancelPressed is cleared to mark a real selection.
                        ListEntityBase entry = null;
                        object listEntity = InputForm.GetListEntity("Layer");
                        if (listEntity != null)
                        {
                            entry = (ListEntityBase)listEntity;
                        }
                        retdata = true;
                        int layerIndex = -1;
                        if (entry != null)
                        {
                            layerIndex = drawArea.LayerIndex(entry.Key);
                        }
                        if (retdata && entry != null && layerIndex > -1)
                        {
                            drawArea.LayerMng.SetCurrentLayer(entry.Key);
                            drawArea.MCDMng.CopyLayersVisible(drawArea.LayerMng);
                            CancelPressed = false;//We have a selection
                        }
                    }
                    else if (ex == "LayerChangeContext")
                    {
                        ListEntityBase entry = null;
                        object listEntity = InputForm.GetListEntity("Layer");
                        if (listEntity != null)
                        {
                            entry = (ListEntityBase)listEntity;
                        }
                        retdata = true;
                        // Moves every selected, live, non-temporary entity to the chosen layer in
                        // one undo transaction named "ChangeEntityLayer". The target layer and
                        // hidden layers are skipped. Each entity is deselected before the move.
                        if (retdata && entry != null)
                        {
                            using (var transaction = UndoRedoManager.StartAndLock(drawArea.DrawingLock(), "ChangeEntityLayer"))
                            {
                                //Do this for External layers
                                int layerIndex = drawArea.LayerIndex(entry.Key);
                                int layerNo = 0;
                                foreach (Layer layer in drawArea.TheLayers)
                                {
                                    if (layerNo != layerIndex && layer.IsVisible && !layer.LayerInternal)
                                    {
                                        foreach (Entity entity in layer.Items)
                                        {
                                            if (!entity.Deleted && entity.Selected && !entity.TemporaryEntry)
                                            {
                                                entity.Selected = false;
                                                drawArea.MCDMng.ChangeLayer(drawArea.LayerMng, entity, layerIndex, false);
                                            }
                                        }
                                    }
                                    layerNo++;
                                }
                                //Do this for Internal Layers
                                layerNo = 0;
                                // The internal-layer pass differs from the first pass: per layer,
                                // only the first matching entity is moved, through
                                // ChangeInternalLayer.
                                foreach (Layer layer in drawArea.TheLayers)
                                {
                                    if (layerNo != layerIndex && layer.IsVisible && layer.LayerInternal)
                                    {
                                        foreach (Entity entity in layer.Items)
                                        {
                                            if (!entity.Deleted && entity.Selected && !entity.TemporaryEntry)
                                            {
                                                entity.Selected = false;
                                                drawArea.ChangeInternalLayer(entity, layerIndex, false);
                                                break;
                                            }
                                        }
                                    }
                                    layerNo++;
                                }
                                UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                            }
                            drawArea.PostCommandRebuildDelay();
                        }
                    }
                    else if (ex == "Register")
                    {
                        // Sends the entered codes only while online and only when a machine key is
                        // available. One specific company code value selects the other request
                        // name, without the company and customer fields, and its response is not
                        // saved. Every other value saves the response as machine data. Both paths
                        // then reset the release settings, turn off the school menu and show a
                        // message.
                        if (Utility.IsTrue(online))
                        {//The internet is dispostible!!
                            string success = "";
                            string code = PLATFORM.GetMachineKey();
                            if (!string.IsNullOrEmpty(code))
                            {
                                if (cocode == "valronia6")
                                {
                                    success = Utility.GetHttpURL("keyd", PLATFORM.Execute(Base.Task.DeleteServerKey), 
                                        new string[] { "mc=" + "{0}" + "&st=" + "{1}" + "&em=" + "{2}" + "&mo=" + "{3}", code, stcode, emcode, mocode });                                     
                                }
                                else
                                {
                                    success = Utility.GetHttpURL("keyb", PLATFORM.Execute(Base.Task.DeleteServerKey),
                                        new string[] { "mc=" + "{0}" + "&co=" + "{1}" + "&st=" + "{2}" + "&cu=" + "{3}" + "&em=" + "{4}" + "&mo=" + "{5}", code, cocode, stcode, cucode, emcode, mocode });
                                    drawArea.ProfileMng.SaveMachineData(success);
                                }
                                this.App.PgmSet.GetReleaseSettings.Reset();
                                if (this.App.PgmSet.GetGeneralSettings.SchoolMenu)
                                {
                                    this.App.PgmSet.GetGeneralSettings.SchoolMenu = false;
                                }
                                Base.MessageBox.Show(ResourcesBase.PDN_Resources.GetString("mc.Reg.Student"));
                            }
                        }
                        // Registration always counts as stored, even when nothing was sent.
                        retdata = true;
                    }
                    else if (ex == "TerrainSettings")
                    {
                        // Writes the edited surfaces back to the model, hides the form and
                        // rebuilds. An action starting with "Apply" posts Terrain.Create; anything
                        // else posts Terrain.Update. retdata stays false here.
                        drawArea.MCDMng.SetJobSurfaces(InputForm.GetArrayData("SurfaceDetails"));
                        if (ValidInputForm())
                        {
                            InputForm.Hide();
                        }
                        drawArea.PostCommandRebuild();
                        if (data[0].StartsWith("Apply"))
                        {
                            this.PostCommand(drawArea, "Terrain.Create");
                        }
                        else
                        {
                            this.PostCommand(drawArea, "Terrain.Update");
                        }
                    }
                    else if (ex == "TipOfTheDay" || ex == "TipOfTheDay2")
                    {
                        if (ValidInputForm())
                        {
                            InputForm.Hide();
                        }
                        // After a tip, Register is set as the next active tool, and the tip mode
                        // is posted back with two empty values.
                        drawArea.ToolMng.NextActiveToolType = DrawToolType.Register;
                        drawArea.SetPostBackData(new string[] { ex, "", "" });
                    }
                    else if (ex == "LandXMLOpen")
                    {
                        // Clears the post-back queue, then posts the form's parameter list with
                        // the pair "PointSelectionName" and its value appended. Every list item
                        // must be a string for the copy loop. The store is marked complete before
                        // the form hides.
                        drawArea.PostBackMng.Clear();
                        if (ValidInputForm())
                        {
                            ArrayList arr = InputForm.GetArrayData("Parameters");
                            if (arr != null)
                            {
                                string fs = InputForm.GetExtraData("PointSelectionName");
                                arr.Add("PointSelectionName");
                                arr.Add(fs);
                                string[] dataout = new string[arr.Count];
                                int k = 0;
                                foreach (string item in arr)
                                {
                                    dataout[k++] = item;
                                }
                                arr.Clear();
                                drawArea.SetPostBackData(dataout);
                            }
                            InputSetStoreComplete(true);
                            InputForm.Hide();
                        }
                        // On "Apply" the raw field array is posted as well, after the parameters.
                        if (data[0].StartsWith("Apply"))
                        {
                            drawArea.SetPostBackData(data);
                        }
                    }                    
                    else if (ex == "AnnotationSettings")
                    {
                        // Asks the form to save its annotations. The form hides only if that save
                        // completes, and text entities are invalidated only when the save changed
                        // the text scale. A redraw is posted either way.
                        drawArea.PostBackMng.Clear();
                        if (ValidInputForm())
                        {
                            int previousTextScale = this.App.PgmSet.GetGeneralSettings.TextScale;
                            InputForm.SetExtraData("SaveAnnotations", new string[] { });
                            if (InputGetStoreComplete())
                            {
                                InputForm.Hide();
                                if (previousTextScale != this.App.PgmSet.GetGeneralSettings.TextScale)
                                {
                                    drawArea.LayerMng.InvalidateAll(typeof(DrawText));
                                }                                
                            }
                            drawArea.PostCommandReDrawAll(true, false);
                        }
                    }
                    else if (ex == "AsciiOpen")
                    {
                        // Same parameter post-back as LandXML, but the store is not marked
                        // complete here and no "Apply" data is added.
                        drawArea.PostBackMng.Clear();
                        if (ValidInputForm())
                        {
                            ArrayList arr = InputForm.GetArrayData("Parameters");
                            if (arr != null)
                            {
                                string fs = InputForm.GetExtraData("PointSelectionName");
                                arr.Add("PointSelectionName");
                                arr.Add(fs);
                                string[] dataout = new string[arr.Count];
                                int k = 0;
                                foreach (string item in arr)
                                {
                                    dataout[k++] = item;
                                }
                                arr.Clear();
                                drawArea.SetPostBackData(dataout);
                            }                            
                            InputForm.Hide();
                        }
                    }
                    else if (ex == "ViewSettings")
                    {
                        if (ValidInputForm())
                        {
                            // The contour and triangle display flags, and the text scale, are
                            // captured before the update. After it, surface layer visibility is
                            // toggled only if either flag changed, and the text is adjusted from
                            // the old scale.
                            bool drawContours = this.App.PgmSet.GetViewSettings.DrawContours;
                            bool truangleWindowDraw = this.App.PgmSet.GetViewSettings.DrawTriangles;
                            ArrayList arr = InputForm.GetArrayData("Settings");
                            this.App.PgmSet.GetViewSettings.UpdateViewSettings(arr);
                            int previousText = this.App.PgmSet.GetGeneralSettings.TextScale;
                            this.App.PgmSet.GetGeneralSettings.UpdateViewSettings(arr);
                            if (drawContours != this.App.PgmSet.GetViewSettings.DrawContours
                                || truangleWindowDraw != this.App.PgmSet.GetViewSettings.DrawTriangles)
                            {
                                drawArea.LayerMng.SystemLayerSurfacesToggleVisible(this.App.PgmSet.GetViewSettings.DrawContours, this.App.PgmSet.GetViewSettings.DrawTriangles);
                            }
                            drawArea.CommandAdjustTextScale(previousText);
                        }
                        InputForm.Hide();
                        drawArea.PostCommandReDrawAll(true, false);
                        retdata = true;
                    }
                    else if (ex == "CodeSettings")
                    {
                        // Passes the raw field array, including data[0], to SetCodeSettings. The
                        // field positions checked in GetInputData must match what that call
                        // expects.
                        this.App.PgmSet.GetFieldSettings.SetCodeSettings(data);
                        InputForm.Hide();
                    }
                    else if (ex == "Layers")
                    {
                        // Updates layers from the form's "ListLayer" array, rebuilds, and asks the
                        // active tool to reload before hiding the form.
                        drawArea.LayerMng.UpdateLayersFromLayerForm(drawArea, InputForm.GetArrayData("ListLayer"));
                        drawArea.CommandRebuild("none");
                        drawArea.ToolGetActive().PostCommand(drawArea, "ReloadAll");
                        InputForm.Hide();
                    }
                }
                catch (System.Exception exp)
                {
                    Base.MessageBox.Show("ToolModal-NewEntity: " + exp.Message);
                    retdata = false;
                }
                // Reports the store's outcome to the form. This runs only when validation passed
                // and a form was present.
                InputSetStoreComplete(retdata);
            }
            return retdata;
        }

    }
}
