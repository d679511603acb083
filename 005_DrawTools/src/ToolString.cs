/*
 * Builds a drawing "string", a polyline held in its own internal layer, either from points and
 * lines the user picks or by loading an existing one for editing, with a table variant that edits
 * attribute tables. ToolStart reads the function text in Ex to choose New, Modify or Table
 * behaviour and prepares the input form and its switches. OnMouseUp snaps each click to a point,
 * arc, line or text and pushes point numbers into the form, and GetInputData reads the form back
 * and decides whether Store stays locked. NewEntity then writes the layer, its name, type, parent
 * layer and text attributes inside one undo step. State shared across these calls lives in Ex,
 * PathData, calcs, the click point numbers, NewInternalLayer and modifyStringEntity, and the
 * modify switch resets most of it.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using File_MCD;

using Base.Drawing;
using ControlBase;
using DrawTools;
using DrawTools.App;
using ResourcesBase;

using CommonSettings;
using JaltaRa;

namespace DrawTools
{
    /// <summary>
    /// Summary description for DrawTools_Tool_String.
    /// </summary>
    internal class ToolString : ToolStringBase
    {
        #region Construction

        /// <summary>
        /// Ex holds the function text, such as "String.New" or "String.Modify.Table", and is set
        /// before Initial runs. Every later method tests it with Contains to choose New, Modify or
        /// Table behaviour, and ToolStart or the modify switch can rewrite it.
        /// </summary>
        public ToolString(AppManager Appin, string data, int type) : base(Appin)
        {
            Ex = data;
            ToolType = type;
            Initial();
        }

        public override void Initial()
        {
            Steps = 5;
            AddFirstMenuName("Draw.String");
            // Snapping starts as entity-only with grid snapping off. OnMouseMove overwrites
            // SnapPoint on every move in each of its branches, so this value holds only until the
            // mouse first moves.
            SnapPoint = SnapTypeAllowed.AllEntitiesSnap;
            SnapGrid = SnapTypeAllowed.NoSnap;
            AllowNewPoint = false;
            AllowObjectSelectionMenu = true;
            // ValidClickPoints = 2 also bounds the nested continuity loops in OnMouseUp. Those
            // loops compare the first two entries of clickPointNos with the first two of
            // prevClickPointNos.
            ValidClickPoints = 2;
            // The base initialisation runs last, after the step count, snap modes and selection
            // flags above are set.
            base.Initial();
        }

        #endregion Construction

        #region Attributes

        /// <summary>
        /// Set when ToolStart creates a form, and recomputed in GetInputData as the opposite of "a
        /// first point was clicked". While it is true, a New-mode click with no start point runs
        /// the automatic path search in OnMouseUp.
        /// </summary>
        bool pathSearch = false;
        /// <summary>
        /// True when Ex contains "Table". It selects the navigation switch set, the table hints,
        /// and the rule in NewEntity that writes every row of a new table as fresh text.
        /// </summary>
        bool isTable = false;
        /// <summary>
        /// Decides whether field 5 shows the new-string prompt text or the text "null". Modify or
        /// Table starts clear it, switching into modify mode clears it, and switching back to New
        /// sets it again.
        /// </summary>
        bool displayPrompt = true;
        /// <summary>
        /// One-shot flag, set in ToolStart for new table strings. The next GetInputData that
        /// reaches its store-lock block copies the attributes of the selected text entities into
        /// the form, then clears the flag.
        /// </summary>
        bool loadSelection = false;
        /// <summary>
        /// Key of the chosen layer list entry, stored by DataComplete together with input_layer.
        /// </summary>
        long layerid;
        /// <summary>
        /// Unsnapped world position of the latest mouse-up. NewEntity uses it as the text insert
        /// position for a table that has no valid point pair.
        /// </summary>
        PointD lastClickPoint = new PointD();
        /// <summary>
        /// ID of the internal layer last loaded by SelectEntity, or -1 before any. Table.Next and
        /// Table.Prior step from this layer to its neighbour.
        /// </summary>
        long lastTableId = -1;

        /// <summary>
        /// Text read from form field 6 by GetInputData; it is emptied whenever both point numbers
        /// are zero.
        /// </summary>
        string statistics = "";
        #endregion

        #region Tool Settup

        /// <summary>
        /// Set-focus method.
        /// </summary>
        public override void ToolStart(string func, DrawAreaControl drawArea)
        {
            //  Base tool-setfocus 
            base.ToolStart(func, drawArea);

            // Tool string setfocus
            if (!String.IsNullOrEmpty(func))
                Ex = func;
            // Each start clears the insert position, the area totals, the pending selection load
            // and the path. This keeps values from an earlier run of the tool out of this one.
            insertEast = 0;
            insertNorth = 0;
            lastarea = 0;
            loadSelection = false;
            calcs.Clear();
            PathData.Clear();
            bool doNow = true;

            // Only these four function strings can create a form. Any other Ex reaches the setup
            // below only when a form already exists.
            if (Ex == "String.New" || Ex == "String.Modify" || Ex == "String.New.Table" || Ex == "String.Modify.Table")
            {
                if (!ValidInputForm())
                {
                    // The form is created only when none is valid and is reused on later starts.
                    // Store and the active form start locked, so nothing can be saved or switched
                    // before enough data is entered. pathSearch turns on automatic path search for
                    // the first click.
                    InputForm = drawArea.FormFactory.CreateForm(ToolType, Ex);
                    InputForm.SendCommand("InputForm.StoreLocked.True");
                    InputForm.SendCommand("InputForm.LockActive.True"); // prevents a change in active form
                    InputForm.SendCommand("InputForm.HandleMessages.True");
                    pathSearch = true;
                }
                // Both table mode and modify mode suppress the new-string prompt in field 5.
                isTable = Ex.Contains("Table");
                if (Ex.Contains("Modify") || Ex.Contains("Table"))
                {
                    displayPrompt = false;
                }
            }

            if (ValidInputForm())
            {
                // The form is told the function as "CurrentFunction.1" for Modify and
                // "CurrentFunction.0" otherwise. The same flag is read back below to bring the
                // modify switch into line.
                InputForm.SetExtraData("CurrentFunction." + (Ex.Contains("Modify") ? "1" : "0"));

                InputShow();
                // Switches are added only while none exist, so only the first start builds them
                // and later starts reuse them. Table mode gets Next and Prior navigation instead
                // of the path-editing switches, and both sets end with the 70.Modify.String
                // toggle.
                if (Switches.Count == 0)
                {
                    if (isTable)
                    {
                        AddFormSwitch(drawArea, "02.Table.Next", false, true);
                        AddFormSwitch(drawArea, "03.Table.Prior",false,true);
                        AddFormSwitch(drawArea, "10.Create.Attributes",false,true);
                        AddFormSwitch(drawArea, "50.Clear.Attributes",false,true);
                    }
                    else
                    {
                        AddFormSwitch(drawArea, "02.Path.Back", false, true);
                        AddFormSwitch(drawArea, "05.Clear.Entries", false, true);
                        AddFormSwitch(drawArea, "10.Create.Attributes", false, true);
                        AddFormSwitch(drawArea, "20.Update.Attributes", false, true);
                        AddFormSwitch(drawArea, "50.Clear.Attributes", false, true);
                        AddFormSwitch(drawArea, "60.Remove.Existing", true, false);

                    }
                    AddFormSwitch(drawArea, "70.Modify.String");
                }
                base.ToolSetFocus(drawArea);

                // Keeps the 70.Modify.String switch in line with the form's function flag. The
                // switch is toggled on when the form reports modify and it is off, and toggled off
                // when the form reports new and it is on. base.ToggleSwitch is called directly, so
                // the override's mode-change side effects do not run here.
                bool modifyT = GetSwitch("70.Modify.String");
                if (InputForm.IsValid("CurrentFunction.1"))
                {
                    if (!modifyT)
                    {
                        base.ToggleSwitch(drawArea, "70.Modify.String");
                    }
                }
                else if (modifyT)
                {
                    base.ToggleSwitch(drawArea, "70.Modify.String");
                }
                // Only a New table start loads the selection's text attributes, and that load
                // happens inside the next GetInputData.
                loadSelection = Ex.Contains("New") && isTable;
                if (isTable)
                {
                    // Table starts show the table-modify hint in the form.
                    InputForm.SetExtraData("tips", ResourcesBase.PDN_Resources.GetString("mc.StringTable.Modify"));
                }

                // Clearing NewInternalLayer makes the next Store or Apply in New mode create a
                // fresh layer instead of updating the previous one.
                NewInternalLayer = null;
                if (doNow)
                {
                    InputForm.SendCommand("InputForm.RefreshInput");
                }
                else
                {
                    InputSetFocusToControl(1);
                }
            }
        }

        public override bool ToggleSwitch(DrawAreaControl drawArea, string data)
        {
            // The base toggles the switch and returns a state. The override adds side effects only
            // while a form is valid, and it returns that same state.
            bool state = base.ToggleSwitch(drawArea, data);
            if (ValidInputForm())
            {
                // Path.Back refills the point fields from PathData. With an empty path both point
                // fields become "null", field 5 gets the prompt, and focus moves to control 4.
                // Otherwise the array, with the current start and end point numbers in 3 and 4, is
                // handed to UpdateStatistics.
                if (data.Contains("Path.Back"))
                {
                    // Indices follow the form's fields: 0 to 2 are name, type and layer, 3 and 4
                    // are the from and to point numbers, and 5 is the statistics or prompt text.
                    // GetInputData reads the same fields one place higher, because data[0] carries
                    // the command.
                    string[] str = new string[32];
                    str[3] = App.PgmSet.IntegerText(PathData.StartPointNo);
                    str[4] = App.PgmSet.IntegerText(PathData.EndPointNo);
                    if (PathData.IsClear())
                    {
                        //first point
                        str[3] = "null";
                        str[4] = "null";
                        str[5] = displayPrompt ? PDN_Resources.GetString("FrmString.New.Prompt.Text") : "null";
                        InputSetData(str);
                        InputSetFocusToControl(4);

                    }
                    else
                    {
                        UpdateStatistics(drawArea, false, str);
                    }
                    // The drawing is redrawn after either branch so the path display matches the
                    // fields.
                    drawArea.ReDrawAll();
                }
                else if (data.Contains("Table.Next") || (data.Contains("Table.Prior")))
                {
                    // GetNextTableLayer is given lastTableId and a direction flag that is true for
                    // Table.Next. The first entity of the returned layer is selected, which loads
                    // it into the form and updates lastTableId. Nothing is selected when the layer
                    // is missing, is not internal, or has no entity.
                    Layer tableLayer = drawArea.LayerMng.GetLayerByID(drawArea.LayerMng.GetNextTableLayer(lastTableId, data.Contains("Table.Next")));
                    if (tableLayer != null && tableLayer.LayerInternal)
                    {
                        Entity nextEntity = tableLayer.GetFirstEntity();
                        if (nextEntity != null)
                        {
                            SelectEntity(drawArea, nextEntity, true, null);
                        }
                    }
                    drawArea.ReDrawAll();
                }
                else if (data == "70.Modify.String")
                {
                    // A false state switches the tool into modify mode. The fields are cleared,
                    // the function flag becomes 1, and Ex becomes its Modify form while keeping
                    // the Table suffix. The attribute table is emptied, name, type and layer
                    // become "null", and the prompt is turned off.
                    if (!state)
                    {
                        InputClearInputFields(0, -1);
                        InputForm.SetExtraData("CurrentFunction.1");
                        Ex = Ex.Contains("Table") ? "String.Modify.Table" : "String.Modify";
                        InputForm.SetExtraData("LoadExistingAttributes", new string[] { "" });
                        string[] str = new string[32];
                        str[0] = "null";
                        str[1] = "null";
                        str[2] = "null";
                        InputSetData(str);
                        displayPrompt = false;
                    }
                    else
                    {
                        // A true state switches back to New. The function flag becomes 0, Ex
                        // becomes its New form, and the point fields are reset with the prompt
                        // restored in field 5.
                        InputForm.SetExtraData("CurrentFunction.0");
                        Ex = Ex.Contains("Table") ? "String.New.Table" : "String.New";
                        displayPrompt = true;
                        string[] str = new string[32];
                        str[3] = "null";
                        str[4] = "null";
                        str[5] = displayPrompt ? PDN_Resources.GetString("FrmString.New.Prompt.Text") : "null";
                        InputSetData(str);
                    }
                    // In both directions the edited entity, the layer under construction and the
                    // rubber-band tracker are dropped. The next Store in the new mode therefore
                    // cannot write into the layer from the previous mode.
                    modifyStringEntity = null;
                    NewInternalLayer = null;
                    TrackerReset(drawArea);

                    // The form is refreshed, focus goes to control 1, and the drawing is redrawn
                    // so the cleared guides disappear.
                    InputForm.SendCommand("InputForm.RefreshInput");
                    InputSetFocusToControl(1);
                    drawArea.ReDrawAll();
                }
            }
            return state;
        }

        public override bool ToolCancel(DrawAreaControl drawArea)
        {
            base.ToolCancel(drawArea);
            // A small redraw is needed only while a tracker entity is on screen; ToolSetFocusLost
            // then destroys it and the status message is reset.
            if (CurrentEntity != null)
            {
                drawArea.ReDrawAllSmall();
            }
            ToolSetFocusLost(drawArea);

            drawArea.StatusMessage();
            return true;
        }

        public override bool ClearInput(DrawAreaControl drawArea, string[] data)
        {
            base.ClearInput(drawArea, data);

            // Clearing the input also removes every selection highlight, then relocks Store and
            // invalidates the form. The method always reports false.
            drawArea.LayerMng.UnSelectAll();
            drawArea.ReDrawAll();

            if (ValidInputForm())
            {
                InputForm.SendCommand("InputForm.StoreLocked.True");
                InputForm.SendCommand("InputForm.Invalidate");
                InputSetFocusToControl(false);
            }
            return false;
        }

        #region ToolFocusSettings

        public override void ToolSetFocus(DrawAreaControl dac)
        {
            base.ToolSetFocus(dac);
            // Start is set after the base call, so every focus gain marks the tool as started.
            Start = true;
        }

        /// <summary>
        /// Reset and destroy temporary lines and points
        /// </summary>
        /// <param name="dac"></param>
        public override void ToolSetFocusLost(DrawAreaControl dac)
        {
            base.ToolSetFocusLost(dac);

            // Destroys the rubber-band line that TrackersStart creates.
            DestroyCurrentEntity();
        }

        #endregion ToolFocusSettings

        #endregion Tool Settup

        #region ObjectSelection
        /// <summary>
        /// Returns true is the form need settings.
        /// </summary>
        /// <param name="obj">select internal lines</param>
        public override bool SelectEntity(DrawAreaControl drawArea, Entity obj, bool select, PointD clickPoint)
        {
            bool state = false;
            // Modify mode accepts only entities on internal layers. The layer's __PN__, __PT__ and
            // __PL__ attributes, which NewEntity writes from name, type and layer, fill fields 0
            // to 2. An empty attribute is sent as the text "null".
            if (Ex.Contains("Modify"))
            {
                string[] loadData = new string[32];
                if (obj != null)
                {
                    Layer tableLayer = drawArea.LayerMng.GetLayerByID(obj.LayerID);
                    if (tableLayer!=null && tableLayer.LayerInternal)
                    {
                        // Remembering the entity and the layer ID lets NewEntity write back to
                        // this layer on Apply or StoreModify, and lets Table.Next and Table.Prior
                        // step from it.
                        modifyStringEntity = obj;
                        lastTableId = tableLayer.ID;
                        loadData[0] = tableLayer.GetAttribute("__PN__");
                        loadData[1] = tableLayer.GetAttribute("__PT__");
                        loadData[2] = tableLayer.GetAttribute("__PL__");
                        for (int i = 0; i < 3; i++)
                        {
                            if (String.IsNullOrEmpty(loadData[i]))
                            {
                                loadData[i] = "null";
                            }
                        }
                        if (!isTable)
                        {
                            // For plain strings the start-end text is split at the first '-'.
                            // Example: "12 - 40" gives pos 3, so field 3 is the trimmed text up to
                            // index 2, "12", and field 4 is the trimmed text after the dash, "40".
                            string text = tableLayer.GetStartEndPoints();
                            int pos = text.IndexOf('-');
                            if (pos > -1 && pos < text.Length)
                            {
                                loadData[3] = text.Substring(0, pos - 1).Trim();
                                loadData[4] = text.Substring(pos + 1).Trim();
                            }
                            // The perimeter is returned directly and the area comes back through
                            // calcs.area. Both feed field 5 and the Statistics extra data.
                            calcs.perimeter = tableLayer.CalculateStatistics(ref calcs.area, false);
                            string ptTxt = tableLayer.GetAllStartEndPoints();
                            System.Text.StringBuilder ptString1 = new System.Text.StringBuilder();
                            // Inserts a space after every fifth comma so long point lists wrap. ks
                            // counts commas, and the check runs before each character is appended.
                            // Example: "1,2,3,4,5,6,7" becomes "1,2,3,4,5, 6,7", because ks
                            // reaches 5 at the fifth comma and the space goes before '6'.
                            int ks = 0;
                            for(int s=0; s<ptTxt.Length; s++)
                            {
                                if(ks >4)
                                {
                                    ptString1.Append(' ');
                                    ks = 0;
                                }
                                ptString1.Append(ptTxt[s]);
                                if(ptTxt[s]==',')
                                {
                                    ks++;
                                }
                            }
                            // Closed strings report area and length, open strings only length, and
                            // the point list follows on a new line.
                            if (tableLayer.IsClosedString())
                            {
                                loadData[5] = "Area: " + App.PgmSet.AreaText(calcs.area) + ", Length: " + App.PgmSet.DistanceText(calcs.perimeter) + "\r\nPoints: "+ptString1.ToString();
                            }
                            else
                            {
                                loadData[5] = "Length: " + App.PgmSet.DistanceText(calcs.perimeter) + "\r\nPoints: " + ptString1.ToString();
                            }
                        }
                        // The type read into field 1 goes through IsPolylineTable, and that result
                        // is passed to GetAllTextAttributes to build the attribute table shown in
                        // the form.
                        string displayTable = tableLayer.GetAllTextAttributes(MC_Constants.IsPolylineTable(loadData[1]));
                        // NewEntity calls this with select false after Apply, so a reload after
                        // Apply does not select the layer again.
                        if (select)
                        {
                            drawArea.LayerMng.SelectLayer(tableLayer, true);
                        }
                        GuideEntitySelected = true;
                        if (ValidInputForm())
                        {
                            // The form receives the statistics, the existing attributes and the
                            // field data in that order, then focus moves to control 1.
                            InputForm.SetExtraData("Statistics", new string[] { App.PgmSet.AreaText(calcs.area), App.PgmSet.DistanceText(calcs.perimeter) });
                            InputForm.SetExtraData("LoadExistingAttributes", new string[] { displayTable });
                            if (isTable)
                            {
                                InputForm.SetExtraData("tips", ResourcesBase.PDN_Resources.GetString("mc.StringTable.Modify"));
                                InputForm.SetExtraData("stringtype", "Table");
                            }
                            InputSetData(loadData);
                            InputSetFocusToControl(1);
                        }
                        // The string's path lines are added as post-back guide entities so the
                        // loaded string stays highlighted. The DrawPath is disposed when the using
                        // block ends.
                        using (DrawPath dp = new DrawPath(tableLayer))
                        {
                            drawArea.GuideMng.AddPostBackGuideEntities(dp.GetPathLines(drawArea, true));
                        }
                       drawArea.ReDrawAll();
                        // state becomes true only when an internal layer was loaded; it stays
                        // false in New mode.
                        state = true;
                    }

                }
            }
            else if (Ex.Contains("New"))

            {
                state = false;
                // In New mode the click goes to the base selection handling. Unless the picked
                // entity is a point, the layer under construction is kept selected. obj.GetType()
                // requires a non-null obj in this branch.
                RelayObjectSelection(drawArea, obj);
                if (obj.GetType() != typeof(DrawPoint) && NewInternalLayer != null)
                {
                    drawArea.LayerMng.SelectLayer(NewInternalLayer, true);
                }
                if(isTable)
                {
                    // A new table clears the hint and marks the form's string type as Table.
                    InputForm.SetExtraData("tips", "");
                    InputForm.SetExtraData("stringtype", "Table");
                }
            }
            return state;
        }

        #endregion

        #region NewInput

        /// <summary>
        /// 1. [InputName][From:EnterPoint*][To:AddStringLine] Enter each to set Pre-requisites
        /// "To" to true switch RL2
        /// "Apply" Button from to start process
        /// "To:ClickOnLine2" is auto set on click (AddStringLine hidden)
        /// "To:AddCalc" Add and calculate the area
        /// </summary>        
        public override bool GetInputData(DrawAreaControl drawArea, string[] data)
        {
            bool state = false;

            // step walks through the form fields and also serves as the error index. data[step++]
            // has already advanced step when a read or PointValidation throws, so ToolError(step -
            // 1) names the failing field. Example: a bad to-point in data[5] leaves step at 6 and
            // reports field 5.
            int step = 1;

            try
            {
                // data[0] carries the command, such as "StoreNew" or an Apply command, and is
                // skipped. Fields 1 to 6 are name, type, layer, from point, to point and
                // statistics.
                input_name = data[step++];
                if (!String.IsNullOrEmpty(input_name))
                {
                    // An invalid name is reported against field 1, but reading continues with
                    // whatever SetValidName left in input_name.
                    if(!CStools.SetValidName(ref input_name))
                    {
                        ToolError(1, PDN_Resources.GetString("mc.Error.Name.Invalid.Text"));
                    }
                }
                input_type = data[step++];
                input_layer = data[step++];
                pts[0] = PointValidation(drawArea, 0, data[step++]);
                pts[1] = PointValidation(drawArea, 1, data[step++]);
                // Only the from point goes into PathData. The to point stays in pts for the change
                // check and DataComplete.
                PathData.StartPointNo = pts[0];
                statistics = data[step++];


                // Both point numbers zero means the point fields were cleared. The path,
                // statistics and all insert positions are reset so the next click starts over.
                if (pts[0] == 0 && pts[1] == 0)
                {
                    statistics = "";
                    PathData.Clear();
                    saveInsertEast = insertEast = saveInsertNorth = insertNorth = 0;
                }

                // Reaching step 99 marks a complete read. The finally block does its work only
                // then, and a failed read leaves Store locked by the catch.
                step = 99;
            }
            catch (System.Exception e1)
            {
                if (ValidInputForm())
                {
                    InputForm.SendCommand("InputForm.StoreLocked.True");
                }
                ToolError(step - 1, e1.Message);
            }
            finally
            {
                if (step >= 99)
                {
                    if (ValidInputForm())
                    {
                        // pathSearch becomes the opposite of "a first point was clicked", so
                        // automatic search runs only before a point exists. The returned state is
                        // set to true at the end of this block whenever a form is valid.
                        state = clickPointNos[0] != 0;
                        pathSearch = !state;
                        bool chg = false;
                        // chg is true when either point number differs from its value in priorpts.
                        for (int ki = 0; ki < pts.Length; ki++)
                        {
                            if (pts[ki] != priorpts[ki])
                            {
                                chg = true;
                            }
                        }
                        // With no start point, the path and calculations are reset, field 4 ends
                        // as "null", and field 5 gets the prompt or "null". The guide highlighting
                        // is cleared, and a first clicked point, if there is one, becomes the path
                        // start.
                        if (PathData.StartPointNo == 0)
                        {
                            PathData.Clear();
                            calcs.Clear();
                            string[] str = new string[10];
                            if (clickPointNos[0] != 0)
                            {
                                PathData.StartPointNo = clickPointNos[0];
                                str[4] = App.PgmSet.IntegerText(PathData.StartPointNo);
                            }
                            str[4] = "null";
                            str[5] = displayPrompt ? PDN_Resources.GetString("FrmString.New.Prompt.Text") : "null";
                            InputSetData(str);
                            drawArea.GuideMng.ClearGuideEntities();
                        }

                        InputForm.IsValid("StoreLocked");
                        // This block runs when the points changed or Store is currently locked. It
                        // relocks Store first and then decides the final lock state.
                        if (chg || InputForm.IsValid("StoreLocked"))
                        {
                            MCfilept[] mcp = new MCfilept[2];
                            bool allin = true;
                            InputForm.SendCommand("InputForm.StoreLocked.True");
                            // A point number with no file point, where GetFilePoint returns null,
                            // makes allin false. A null reply to CheckTableData does the same. The
                            // error is shown only when at least one point number was entered, and
                            // it does not move focus.
                            for (int ki = 0; ki < pts.Length; ki++)
                            {
                                mcp[ki] = drawArea.mcd.GetFilePoint(pts[ki]);
                                if (mcp[ki] == null)
                                {
                                    allin = false;
                                }
                            }
                            if (!allin || InputForm.SendCommand("InputForm.CheckTableData") == null)
                            {
                                allin = false;
                                if (pts[0] != 0 || pts[1] != 0)
                                {
                                    FocusOnError = false;
                                    ToolError(5, "Not Enough Data for Calculations");
                                }
                            }

                            // binder is the final lock. In Modify, Store stays locked until an
                            // entity has been loaded. In New, it stays locked until DataComplete
                            // confirms the points, the path length, the layer and the type.
                            bool binder = false;
                            if (Ex.Contains("Modify"))
                            {
                                binder = modifyStringEntity == null;
                            }
                            else
                            {
                                binder = DataComplete(allin, pts[0], pts[1]) ? false : true;
                            }
                            if (isTable)
                            {
                                // Table forms are told whether this is a modify start.
                                InputForm.SetExtraData("start", (Ex.Contains("Modify")).ToString());
                            }
                            // For a new table, the edit attributes of every selected DrawText are
                            // gathered once into the form. The hint depends on whether any were
                            // found, and loadSelection is then cleared.
                            if (isTable && loadSelection)
                            {
                                ArrayList list = drawArea.LayerMng.GetAllSelectedEntities();
                                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                                if (list!=null)
                                {
                                    foreach (Entity entity in list)
                                    {
                                        if (entity.GetType() == typeof(DrawText))
                                        {
                                            sb.Append(((DrawText)entity).GetAttributesForEdit(isTable,true));
                                        }
                                    }
                                }
                                InputForm.SetExtraData("LoadNewAttributes", new string[] { sb.ToString() });
                                InputForm.SetExtraData("tips", ResourcesBase.PDN_Resources.GetString(sb.Length>0? "mc.StringTable.New1": "mc.StringTable.New2"));
                                InputForm.SetExtraData("stringtype", "Table");
                                loadSelection = false;

                            }
                            InputForm.SendCommand("InputForm.StoreLocked."+(binder ? "True" : "False"));
                            InputSetFocusToControl(false);
                        }
                        state = true;
                    }
                }

            }
            return state;
        }
        #endregion

        #region NewEntity

        /// <summary>
        /// Button Allowed StoreNew, StoreModify, +Translate, +Move, +Scale, Apply +Rotate.
        /// </summary>
        public override bool NewEntity(DrawAreaControl drawArea, string[] data)
        {
            bool state = false;
            bool usePhysicalPoint = false;
            // The layer and type from before the Store are kept, so after a Store they can be
            // restored into the cleared form for the next string.
            string olayer = input_layer;
            string otype = input_type;
            bool ourTable = false;

            // Only Store and Apply commands do any work; anything else returns false. The form is
            // reread first, and its result gates everything that follows.
            if (data[0].StartsWith("Store") || data[0].StartsWith("Apply"))
            {
                if (GetInputData(drawArea, data))
                {
                    bool hasPts = true;
                    drawArea.GuideMng.ClearGuideEntities();
                    MCfilept[] mcp = new MCfilept[2];
                    // hasPts requires both point numbers to exist as file points. A table without
                    // them is still accepted and placed at the last unsnapped click position.
                    for (int ki = 0; ki < pts.Length; ki++)
                    {
                        mcp[ki] = drawArea.mcd.GetFilePoint(pts[ki]);
                        if (mcp[ki] == null)
                        {
                            hasPts = false;
                        }
                    }
                    // data[2] is the type field, so only a type of exactly "Table" makes this a
                    // table here.
                    ourTable = data[2] == "Table";
                    if (!hasPts)
                    {
                        hasPts = ourTable;
                        if (ourTable)
                        {
                            insertEast = lastClickPoint.X;
                            insertNorth = lastClickPoint.Y;
                        }
                    }
                    if (hasPts)
                    {
                        // rm collects rename tasks from name or type changes. Any tasks left after
                        // the clears below are posted once the attribute work is done.
                        RenameManager rm = new RenameManager(drawArea);
                        // Every layer and attribute change below runs inside one locked undo step
                        // named after the command, and it is committed at the end of the block.
                        using (ControlBase.CaldeLin.UndoRedoManager.StartAndLock(drawArea.DrawingLock(), "String." + data[0]))
                        {
                            // fontHeight is the step by which insertNorth moves down for each
                            // displayed text row.
                            double fontHeight = App.PgmSet.GetStringTextShift();

                            bool same = false;
                            if (data[0].Contains("New"))
                            {
                                // A hidden target layer is made visible, with a message, and the
                                // layer attributes are synced and copied again before the string
                                // is added.
                                Layer newInt = drawArea.TheLayers.GetLayerByName(input_layer);
                                if (newInt != null)
                                {
                                    if (!newInt.IsVisible)
                                    {
                                        DisplayMessage(drawArea, "mc.Error.Layer.Off");
                                        newInt.IsVisible = true;
                                        drawArea.MCDMng.SetAllLayerAttributes(drawArea.LayerMng);
                                        drawArea.MCDMng.CopyLayersInternal(drawArea.LayerMng);
                                    }
                                }
                                // The first Store or Apply in New mode creates the polyline layer
                                // from PathData, passing the 60.Remove.Existing switch state. It
                                // gets back the text insert position, which is saved. Later
                                // applies reuse the layer and restore the saved position.
                                if (NewInternalLayer == null)
                                {
                                    bool removeExisting = GetSwitch("60.Remove.Existing");
                                    NewInternalLayer = drawArea.TheLayers.CreateNewLayerTypePolyline(input_layer);
                                    string textLineData = drawArea.LayerMng.CreateNewString(drawArea, NewInternalLayer, PathData, removeExisting, ref insertEast, ref insertNorth);
                                    saveInsertEast = insertEast;
                                    saveInsertNorth = insertNorth;
                                    // An empty name or type falls back to the defaults before the
                                    // attributes are set.
                                    if (String.IsNullOrEmpty(input_name))
                                    {
                                        input_name = MC_Constants.DEFAULT_STRING_NAME;
                                    }
                                    if (String.IsNullOrEmpty(input_type))
                                    {
                                        input_type = MC_Constants.DEFAULT_STRING_TYPE;
                                    }
                                    NewInternalLayer.SetAttributes(input_name, input_type, input_layer, textLineData);
                                    // The first graphic entity stands for the new string, so Apply
                                    // can reload it through SelectEntity.
                                    modifyStringEntity = NewInternalLayer.GraphicEntities[0];
                                }
                                else
                                {
                                    insertEast = saveInsertEast;
                                    insertNorth = saveInsertNorth;
                                    same = true;
                                }
                            }
                            // In Modify the layer is taken from the loaded entity. Text starts one
                            // fontHeight below the last __PX__ text position, so new rows follow
                            // the existing ones.
                            if (modifyStringEntity != null && data[0].Contains("Modify"))
                            {
                                if (data[0].Contains("Modify"))
                                {
                                    NewInternalLayer = drawArea.LayerMng.GetLayerByID(modifyStringEntity.LayerID);
                                    NewInternalLayer.GetLastTextPosition("__PX__", ref insertEast, ref insertNorth);
                                    insertNorth -= fontHeight;
                                }
                                same = true;
                            }
                            // same marks an existing layer to update. The name, parent layer and
                            // type attributes are rewritten only where they differ from the input.
                            if (same)
                            {
                                if (NewInternalLayer != null && !NewInternalLayer.Deleted)
                                {
                                    string oldName = NewInternalLayer.GetAttribute("__PN__");
                                    string oldFullName = NewInternalLayer.GetFullStringName();
                                    if (oldName != input_name)
                                    {
                                        NewInternalLayer.SetAttribute("__PN__", input_name);
                                    }

                                    if (NewInternalLayer.GetAttribute("__PL__") != input_layer)
                                    {
                                        // The parent layer changes only when the named layer
                                        // exists. Its attributes are then copied onto the string
                                        // layer, and it becomes the string layer's parent.
                                        Layer attLayer = drawArea.LayerMng.GetLayerByID(drawArea.LayerMng.GetLayerID(input_layer));
                                        if (attLayer != null)
                                        {
                                            NewInternalLayer.SetAttribute("__PL__", input_layer);
                                            NewInternalLayer.ParentID = attLayer.ID;
                                            drawArea.MCDMng.CopyAttributes(NewInternalLayer.ID, attLayer.ID);
                                        }
                                    }

                                    string oldStringType = NewInternalLayer.GetAttribute("__PT__");
                                    if (oldStringType != input_type)
                                    {
                                        NewInternalLayer.SetAttribute("__PT__", input_type);
                                    }

                                    // A rename task is queued when the name or type changed and at
                                    // least one of the old and new names is non-empty.
                                    if (!String.IsNullOrEmpty(oldName) || !String.IsNullOrEmpty(input_name))
                                    {
                                        if (oldName != input_name || oldStringType != input_type)
                                        {
                                            rm.AddTask(oldFullName, NewInternalLayer.GetFullStringName(), "StringModify", "Surface");
                                        }
                                    }

                                    if (data[0].Contains("Modify"))
                                    {
                                        // Modify reads the Table.Id keys before updating. It
                                        // writes the form's table into the __PX__ text attributes
                                        // and then passes those keys to DeleteAllTextAttributes.
                                        // New instead deletes every __PX__ text, and the rows are
                                        // written again below.
                                        ArrayList Tkeys = InputGetDataTableKeys(null, "Table.Id");
                                        InputGetDataTable(null);
                                        NewInternalLayer.SetAllTextAttributes("__PX__", InputGetDataTable(null), "Table.Id", "Table.Attribute", "Table.Value", "Table.Display", "Table.Key", input_type);
                                        NewInternalLayer.DeleteAllTextAttributes("__PX__", Tkeys);
                                    }
                                    else
                                    {
                                        NewInternalLayer.DeleteAllTextAttributes("__PX__");
                                    }
                                }
                                // StoreModify and StoreNew end the edit by dropping the entity.
                                // StoreNew and every Apply discard the queued renames, so renames
                                // are posted only for StoreModify.
                                if (data[0] == "StoreModify" || data[0] == "StoreNew")
                                {
                                    modifyStringEntity = null;
                                    if (data[0] == "StoreNew")
                                    {
                                        rm.Clear();
                                    }
                                }
                                else
                                {
                                    rm.Clear();
                                }
                            }



                            try
                            {
                                // Rows are written in Table.Attribute order. A row becomes new
                                // internal text when the command is New for a table, or when its
                                // Table.Id is missing, not an Int32 or not positive. Rows with
                                // both attribute and value empty are skipped. An exception ends
                                // the loop, is ignored, and the steps after it still run.
                                foreach (DataRow dr in InputGetDataTable(null).Select("", "Table.Attribute"))
                                {
                                    if (dr.RowState != DataRowState.Deleted)
                                    {
                                        if ((data[0].Contains("New") && isTable) || (dr["Table.Id"] == null || dr["Table.Id"].GetType() != typeof(Int32) || Utility.ToUInt32(dr["Table.Id"].ToString()) <= 0))
                                        {
                                            if (!String.IsNullOrEmpty(dr["Table.Attribute"].ToString()) || !String.IsNullOrEmpty(dr["Table.Value"].ToString()))
                                            {
                                                TextXML texq = new TextXML(dr["Table.Attribute"].ToString(), dr["Table.Value"].ToString());
                                                if (!String.IsNullOrEmpty(dr["Table.Key"].ToString()))
                                                {
                                                    texq.Key = CStools.GetXmlKeyFromName(dr["Table.Key"].ToString());
                                                    // A row whose key maps to 110 sets usePhysicalPoint
                                                    // from its value, which decides whether annotation
                                                    // runs after the loop.
                                                    if (texq.KeyAsInt == 110)
                                                    {
                                                        usePhysicalPoint = CurrentSettings.BooleanValue(dr["Table.Value"].ToString());
                                                    }
                                                }
                                                // Table rows are always displayed; other rows follow
                                                // Table.Display. Only displayed rows move
                                                // insertNorth, so hidden rows share one position.
                                                // Example: three displayed rows starting at north
                                                // 100 with fontHeight 2 land at 100, 98 and 96.
                                                bool dispx = ourTable || Utility.IsTrue(dr["Table.Display"].ToString());
                                                NewInternalLayer.CreateInternalText(insertEast, insertNorth, texq.GetStoredXMLData(), dispx);
                                                if (dispx)
                                                {
                                                    insertNorth -= fontHeight;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            catch
                            {
                            }
                            // The layer attributes are rebuilt from the written text and passed to
                            // the MCD manager before the optional annotation. An annotation that
                            // reports success posts ReloadAll.
                            NewInternalLayer.SetAttributesFromTextAttributes();
                            drawArea.MCDMng.SetLayerAttributes(NewInternalLayer);
                            if(usePhysicalPoint)
                            {
                                AnnotationManager anm = new AnnotationManager(drawArea);
                                if (anm.AnnotateStringLayer(NewInternalLayer))
                                {
                                    PostCommand(drawArea, "ReloadAll");
                                }
                            }

                            // Renames left after the clears are posted as one command object
                            // before the undo step is committed.
                            if (rm.Count() > 0)
                            {
                                drawArea.PostCommandObject(rm);
                            }
                            ControlBase.CaldeLin.UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                        }


                        // state is true whenever the undo block ran, even if the row loop stopped
                        // early.
                        state = true;

                    }
                }
            }
            if (state)
            {
                // After a Store, a drawing rebuild is posted and the form is relocked and cleared.
                // The layer and type entered for this string are restored and the hint is emptied.
                // After Apply, SelectEntity reloads the edited string into the form without
                // selecting its layer again.
                if (data[0].Contains("Store"))
                {
                    drawArea.PostCommandRebuild();
                }
                if (ValidInputForm())
                {
                    if (data[0].Contains("Store"))
                    {
                        InputForm.SendCommand("InputForm.StoreLocked.True");
                        InputClearInputFields(0, -1);
                        InputForm.SetExtraData("layer", olayer);
                        InputForm.SetExtraData("stringtype", otype);
                        InputForm.SetExtraData("tips", "");

                    }
                    else if (data[0].Contains("Apply"))
                    {
                        SelectEntity(drawArea, modifyStringEntity, false, null);
                    }

                }
            }

            return state;
        }


        #region TestData
        bool DataComplete(bool allin, uint from, uint to)
        {
            // Returns true only when all points exist, a form is valid, the path holds more than
            // one point, the form has both Layer and Type list entries, and from and to are
            // non-zero. On success it also stores the layer's short name in input_layer and its
            // key in layerid. Callers invert the result to set the Store lock.
            if (allin && ValidInputForm() && PathData.Count > 1)
            {
                ControlBase.ListEntityBase ll = null;
                ControlBase.ListEntityBase ly = null;
                object x = InputForm.GetListEntity("Layer");
                if (x != null)
                {
                    ll = (ControlBase.ListEntityBase)x;
                }
                x = InputForm.GetListEntity("Type");
                if (x != null)
                {
                    ly = (ControlBase.ListEntityBase)x;
                }
                if (ll != null && ly != null && from != 0 && to != 0)
                {
                    input_layer = ll.ShortName;
                    layerid = ll.Key;
                    return true;
                }
            }
            return false;
        }
        #endregion

        #endregion

        #region Events

        #region MouseUp

        public override void OnMouseUp(DrawAreaControl drawArea, MouseEventArgs e)
        {
            PointD clicked = drawArea.BackTrackMouseD(e.Location);
            JaltaRa.PointI ms = new PointI(e.Location);
            // The raw world position is copied before SnapGuidePoint can change clicked. NewEntity
            // uses it to place tables that have no valid points.
            lastClickPoint.Copy(clicked);
            string[] str = new string[10];
            SetCurrentEditControl(-1, true);

            // The current point numbers are saved so they can be restored when the base handling
            // sets BreakCurrentAction.
            SaveTestPointNumbers();

            bool lineSelected = false;
            bool cancelLastCheck = false;

            // Clicks are not processed while the step is 99. Otherwise InputDataKey 5 names field
            // 5 as the target, and the branches below set it to -1 to skip the final form update.
            if (CurrentStep != 99)
            {
                InputDataKey = 5;
                // The search order is a snapped guide point (used only in New), then an arc, then
                // a line, then a text entity. In Modify, an entity whose layer is missing or not
                // internal counts as nothing found.
                uint foundPointNo = SnapGuidePoint(drawArea, ms, ref clicked, false);
                if (BreakCurrentAction)
                {
                    RestoreTestPointNumbers();
                }
                else if (foundPointNo != 0 && Ex.Contains("New"))
                {
                    // A snapped point becomes the first click point and is shown in field 4.
                    clickPointNos[0] = foundPointNo;
                    str[4] = App.PgmSet.IntegerText(clickPointNos[0]);
                }
                else
                {
                    Entity entity = drawArea.LayerMng.SnapToAndSelectEntity(typeof(Draw2PointArc));
                    if (Ex.Contains("Modify") && entity != null)
                    {
                        Layer ourLayer = drawArea.LayerMng.GetLayerByID(entity.LayerID);
                        if (ourLayer == null || !ourLayer.LayerInternal)
                        {
                            entity = null;
                        }
                    }
                    if (entity != null)
                    {
                        GuideEntitySelected = true;
                        // An arc counts only after a start point exists, or in Modify. Its end
                        // points are indices 0 and 2 and its midpoint is index 1, stored last.
                        // CheckDirection orders them by the click position, and cancelLastCheck
                        // exempts arcs from the repeated-segment warning below.
                        if (PathData.StartPointNo != 0 || Ex.Contains("Modify"))
                        {
                            lineSelected = cancelLastCheck = true;
                            clickPointNos[0] = entity.GetPointNo(0);
                            clickPointNos[1] = entity.GetPointNo(2);
                            clickPointNos[2] = entity.GetPointNo(1);    // Midpoint is always last
                            CheckDirection(drawArea, clicked, ref clickPointNos);
                            str[4] = App.PgmSet.IntegerText(clickPointNos[1]);
                        }
                    }
                    else
                    {
                        entity = drawArea.LayerMng.SnapToAndSelectEntity(typeof(DrawLine));
                        if (Ex.Contains("Modify") && entity != null)
                        {
                            Layer ourLayer = drawArea.LayerMng.GetLayerByID(entity.LayerID);
                            if (ourLayer == null || !ourLayer.LayerInternal)
                            {
                                entity = null;
                            }
                        }
                        if (entity != null)
                        {
                            GuideEntitySelected = true;
                            // A line uses its two end point numbers, ordered by CheckDirection
                            // against the click, with the second shown in field 4.
                            if (PathData.StartPointNo != 0 || Ex.Contains("Modify"))
                            {
                                lineSelected = true;
                                clickPointNos[0] = entity.GetPointNo(0);
                                clickPointNos[1] = entity.GetPointNo(1);
                                CheckDirection(drawArea, clicked, ref clickPointNos);
                                str[4] = App.PgmSet.IntegerText(clickPointNos[1]);
                            }
                        }
                        else
                        {
                            entity = drawArea.LayerMng.SnapToAndSelectEntity(typeof(DrawText));
                            if (Ex.Contains("Modify") && entity != null)
                            {
                                Layer ourLayer = drawArea.LayerMng.GetLayerByID(entity.LayerID);
                                if (ourLayer == null || !ourLayer.LayerInternal)
                                {
                                    entity = null;
                                }
                            }
                            // A text entity only marks a selection and sets no point numbers; in
                            // Modify it lets the string that owns the text be loaded.
                            if (entity != null)
                            {
                                GuideEntitySelected = true;
                                lineSelected = true;
                            }
                        }
                    }
                    // In New mode the clicked segment must share a non-zero point with the
                    // previous one. Example with prev {7,9}: a click on {9,12} finds one match and
                    // passes, and {15,16} finds none, so big stays true and the broken-lines
                    // message targets field 5. {7,9} again finds two and warns unless it is an
                    // arc.
                    if (Ex.Contains("New") & lineSelected && PathData.StartPointNo != 0)
                    {
                        bool big = true;
                        int doub = 0;
                        for (int j = 0; j < ValidClickPoints; j++)
                        {
                            for (int k = 0; k < ValidClickPoints; k++)
                            {
                                if (prevClickPointNos[k] == clickPointNos[j] && prevClickPointNos[k] != 0)
                                {
                                    doub++;
                                    big = false;
                                }
                            }
                        }
                        // If both previous numbers are equal, a shared point is counted twice.
                        // Example: prev {7,7} and a click on {7,12} gives doub 2, which is reduced
                        // to 1 so no warning follows.
                        if (doub == 2 && prevClickPointNos[0] == prevClickPointNos[1])
                        {
                            doub--;
                        }
                        if (big || (doub > 1 && !cancelLastCheck))
                        {
                            InputDataKey = DisplayMessage(drawArea, "mc.Error.Lines.Broken.Text", 5);
                        }
                    }
                    // In Modify a hit loads the string through SelectEntity; a miss asks for a
                    // click on a string. InputDataKey -1 skips the form update below.
                    if (Ex.Contains("Modify"))
                    {
                        InputDataKey = -1;
                        if (lineSelected)
                        {
                            SelectEntity(drawArea, entity, true, clicked);
                            drawArea.StatusMessage();
                        }
                        else
                        {
                            drawArea.StatusMessage("mc.Click.On.String.Text", null);
                        }
                    }
                    else if (PathData.StartPointNo == 0 && !lineSelected && pathSearch && ValidInputForm())
                    {
                        uint backFoundPointNo = 0;
                        ArrayList backFoundPath = GeometryTools.FindPathFromStart(drawArea, clicked.ToPointW(), ref backFoundPointNo, clickPointNos);
                        if (backFoundPath != null && backFoundPath.Count > 0 && LoadFoundPath(drawArea, ms, str, backFoundPath, backFoundPointNo))
                        {
                            str[3] = App.PgmSet.IntegerText(clickPointNos[0]);
                            str[4] = App.PgmSet.IntegerText(clickPointNos[1]);
                            bool binder = false;
                            if (InputForm.IsValid("StoreLocked"))
                            {
                                binder = DataComplete(true, clickPointNos[0], clickPointNos[1]) ? false : true;
                                InputForm.SendCommand("InputForm.StoreLocked." + (binder ? "True" : "False"));
                            }
                            InputSetData(str);
                            InputSetStoreComplete(true);
                            InputSetFocusToControl(CurrentStep = 1);
                            InputDataKey = -1;
                        }
                    }
                }
            }
            if (!BreakCurrentAction && InputDataKey > -1 && ValidInputForm())
            {
                // On the first point of a path, a missing to-point copies the from-point, the path
                // starts there and the step moves to 5. Example: a snapped point 14 with no second
                // number sets fields 3 and 4 to 14 and PathData.StartPointNo to 14.
                if (PathData.StartPointNo == 0)
                {
                    calcs.Clear();
                    if (clickPointNos[1] == 0)
                    {
                        clickPointNos[1] = clickPointNos[0];
                    }
                    str[3] = App.PgmSet.IntegerText(clickPointNos[0]);
                    str[4] = App.PgmSet.IntegerText(clickPointNos[1]);
                    PathData.StartPointNo = clickPointNos[0];
                    CurrentStep = 5;
                }
                // Later clicks only push the fields and point details, and Store may unlock once
                // the path is long enough.
                InputSetData(str);
                LoadPointDetails(drawArea, ms, str, true);

                if (InputForm.IsValid("StoreLocked"))
                {
                    // Store is unlocked only when the data is complete and the path has more
                    // than one point.
                    if (DataComplete(true, PathData.StartPointNo, clickPointNos[0]) && PathData.Count > 1)
                    {
                        InputForm.SendCommand("InputForm.StoreLocked.False");
                    }
                }
                InputSetFocusToControl(false);
            }
            // The input form is activated after every click, even when no field changed.
            ActivateInputForm(drawArea);
        }
        #endregion

        #region MouseMove

        public override void OnMouseMove(DrawAreaControl drawArea, MouseEventArgs e)
        {
            //Check for track point here
            PointD clicked = drawArea.BackTrackMouseD(e.Location);
            JaltaRa.PointI ms = new PointI(e.Location);

            // The snap mode is recomputed on each move. Modify snaps to strings. New turns
            // snapping off once the path has more than two points and the from and to numbers, in
            // pts or in clickPointNos, are equal and non-zero. Otherwise New snaps to points and
            // all lines.
            if (Ex.Contains("Modify"))
            {
                SnapPoint = SnapTypeAllowed.StringSnap;
            }
            else
            {
                if (PathData.Count > 2)
                {
                    if ((pts[0] == pts[1] && pts[0] != 0) || (clickPointNos[0] == clickPointNos[1] && clickPointNos[0] != 0))
                    {
                        SnapPoint = SnapTypeAllowed.NoSnap;
                    }
                    else
                    {
                        SnapPoint = SnapTypeAllowed.PointAndAllLinesSnap;
                    }
                }
                else
                {
                    SnapPoint = SnapTypeAllowed.PointAndAllLinesSnap;
                }
            }

            //  is snap set..
            if (SnapPoint != SnapTypeAllowed.NoSnap)
            {
                // The rubber-band tracker is created on the first snapped move after a start point
                // exists. Snapping then works against that tracker entity, or against the mouse
                // position alone while there is none.
                if (CurrentEntity == null)
                {
                    TrackersStart(drawArea);
                }
                if (CurrentEntity != null)
                {
                    SnapGuidePoint(drawArea, CurrentEntity, 2, ms, ref clicked);
                }
                else
                {
                    SnapGuidePoint(drawArea, ms, ref clicked);
                }
            }
            base.OnMouseMove(drawArea, e);
        }

        public override void TrackersStart(DrawAreaControl drawArea)
        {
            // Only New mode with a start point gets a tracker: a zero-length DrawLine at
            // calcs.fre, calcs.frn, added as a guide object.
            if (PathData.StartPointNo != 0)
            {
                if (!Ex.Contains("Modify"))
                {
                    CurrentEntity = new DrawLine(drawArea, calcs.fre, calcs.frn, calcs.fre, calcs.frn);
                    CurrentEntity.AddNewGuideObject();
                }
            }
        }

        public override void TrackerReset(DrawAreaControl drawArea)
        {
            // Removes the tracker and every guide entity, so highlighted paths and the rubber band
            // of the previous mode disappear when the mode changes.
            DestroyCurrentEntity();
            drawArea.GuideMng.ClearGuideEntities();
        }
        #endregion

        #endregion
    }
}
