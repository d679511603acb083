/*
 * Drives a surveying instrument or GPS receiver over a serial port from a multi-page input form,
 * and turns its readings into drawing points, station setups, setout guidance, scan grids and
 * rover tracks. Form input arrives through GetInputData, which parses each page's fields by
 * position into gSetStation, gObsnInput or gRoverInput. Buttons, switches and timers arrive as
 * command strings in PerformCommand. For most instrument operations the base case opens the port
 * and hands its command name to StartSerialOperation. The cases with a "20" suffix talk to the
 * instrument and store the result in gObsn under a lock, and the "30" cases read gObsn, log it and
 * update the form. insMgr and InputForm are created together in ToolStart and released together in
 * ToolCancel.
 */
using System;
using System.Collections;
using System.Text;
using System.Threading;
using System.Globalization;
using System.Runtime.InteropServices;
using ResourcesBase;
using ControlBase;
using JaltaRa;
using File_MCD;
using DrawTools.App;

namespace DrawTools
{
    /// <summary>
    /// Pointer tool that keeps all instrument, station, scan and rover state in instance fields, so
    /// one instance carries a session from ToolStart to ToolCancel; ComVisible(false) keeps the
    /// class out of COM.
    /// </summary>
    [ComVisible(false)]
    public class ToolDataRecorder : ToolPointer
    { 
        /// <summary>
        /// Holds the constructor's data string; ToolStart compares it with "JumpToPage7" to ask the
        /// form for page 7.
        /// </summary>
        private string ex;
        /// <summary>
        /// Created on first use by the NewPoint property; every point store in this tool goes
        /// through it.
        /// </summary>
        private PointEditorTool pointEditor;
        /// <summary>
        /// Instrument and port manager, created in ToolStart together with the form and disposed
        /// and set to null in ToolCancel. ClosePort, ToggleStation and the serial commands all
        /// dereference it, so none of them may run after ToolCancel.
        /// </summary>
        private InstrumentManager insMgr;
        /// <summary>
        /// Station setup: from, topt and instrument height come from the station page or mouse
        /// picks, while SetStationInfo fills in the coordinates, backsight bearing bs and backsight
        /// distance bsdst.
        /// </summary>
        private JaltaRa.DataRecorder.InstrumentSetup gSetStation = new JaltaRa.DataRecorder.InstrumentSetup();
        /// <summary>
        /// Latest result from the instrument, written by StoreObservation under a Monitor lock on
        /// this object and read by the "30" command cases. It also carries the cancel, error,
        /// timeout and stationSetup flags and the raw sent and received text that gets logged.
        /// </summary>
        private JaltaRa.DataRecorder.Observation gObsn = new JaltaRa.DataRecorder.Observation();
        /// <summary>
        /// Values typed on the observation, setout, scan and settings pages, plus the setout and
        /// scan targets computed from them; CreateNewPoint stores this object for observed, setout
        /// and scanned points.
        /// </summary>
        private JaltaRa.DataRecorder.Observation gObsnInput = new JaltaRa.DataRecorder.Observation();
        /// <summary>
        /// Rover thresholds and display options from the rover page; DtrRov_buttonStart20 copies
        /// them into each rover command.
        /// </summary>
        private JaltaRa.SerialDataRoverCommand gRoverInput = new JaltaRa.SerialDataRoverCommand();       
        /// <summary>
        /// GPS receiver state, filled by insMgr.GetGPSCommands and turned into grid coordinates by
        /// ProcessGPSData.
        /// </summary>
        private JaltaRa.GPS.GPSData gGPSData = new JaltaRa.GPS.GPSData();
        /// <summary>
        /// Set when the read timer should pull data from the open port. ClosePort clears it, so a
        /// tick that arrives after a close reads nothing.
        /// </summary>
        private bool gReadPortTimer;
        /// <summary>
        /// Scan window corners as ha/va pairs: [0] and [1] for the top left, [2] and [3] for the
        /// bottom right, as SetScannerDetails stores them. A corner whose two angles are both zero
        /// counts as not set.
        /// </summary>
        private double[] scanAngles = new double[4];
        /// <summary>
        /// Copy of the six scan page values in field order: ha delta, ha steps, ha angle, va delta,
        /// va steps, va angle. UpdateScannerSteps compares the new input with it to find which
        /// value the user changed.
        /// </summary>
        private double[] scanData = new double[6];
        /// <summary>
        /// Index in scannerShots of the next ha entry. It moves by two per shot, so
        /// scannerPosition/2 is the number of shots already handed out, which the scan messages
        /// report.
        /// </summary>
        private int scannerPosition;
        /// <summary>
        /// Flat list of boxed doubles, ha then va for each shot, built by LoadScannerArray and read
        /// back with casts to double.
        /// </summary>
        private ArrayList scannerShots = new ArrayList();
        /// <summary>
        /// Set again from the 04.HDVD.Entry switch on every GetInputData call; it decides whether
        /// fields 2 and 3 hold va and slope distance or horizontal and vertical distance.
        /// </summary>
        private JaltaRa.DataRecorder.ObservationType currentObservationType = JaltaRa.DataRecorder.ObservationType.SlopeDistance;
        /// <summary>
        /// Queue of rover positions. StoreRoverObservation adds to it, and the rover timer and
        /// store commands remove from it; every access locks the list with Monitor.
        /// </summary>
        private ArrayList gRoverData = new ArrayList();
        /// <summary>
        /// Remembers which of the three tracking switches started the operation, because
        /// PerformCommand renames the command to DtrTrack before the switch is acted on.
        /// </summary>
        private string trackingCommand = "";

        /// <summary>
        /// The numeric value of each member is sent as the log channel by UpdateReceiveLog,
        /// Incoming 0 through Help 5, so the order must stay fixed. writedatalog uses the same
        /// numbers: 1 for sent text and 0 for received text.
        /// </summary>
        public enum LogMsgType { Incoming, Outgoing, Normal, Warning, Error, Help };
        public enum DataMode { Text, Hex };

        // String indexs.
        private const int FromPointIndex = 0;
        private const int ToPointIndex = 1;
        private const int FromPointHandle = 1;
        private const int ToPointHandle = 2;
        /// <summary>
        /// Printf-style field for the station record: left-aligned, 16 wide, 3 decimals, so 1234.5
        /// becomes "1234.500" followed by eight spaces.
        /// </summary>
        private const string sdr33format = "%-16.3lf";
        private const double TICKSPERSECONDS = 10000.0;
        private string[] tbData = new string[6];

        #region constructor methods

        /// <summary>
        /// Keeps the data string in ex for ToolStart and sets up the base pointer before any form
        /// or instrument manager exists.
        /// </summary>
        public ToolDataRecorder(DrawTools.App.AppManager Appin, String data, int type) : base(Appin, data, type)
        {
            Steps = 10;
            ex = data;
            ToolType = type;
            AllowObjectSelectionMenu = true;
            ShowPointerContextMenu = true;
        }

        #endregion

        #region tool specific methods

        public override void ToolStart(string func, DrawAreaControl drawArea)
        {
            base.ToolStart(func, drawArea);
            // insMgr and the form are created only when there is no valid form, so restarting the
            // tool while its form is open keeps the current port and instrument state.
            if(!this.ValidInputForm())
            {
                this.insMgr = new InstrumentManager(drawArea.Owner, this.App.PgmSet, -1, null);
                this.InputForm = drawArea.FormFactory.CreateForm(this.ToolType);
            }
            this.InputForm.SendCommand("InputForm.SetExtraOverrideList");
            // ToolReStart runs after the override list request, so it can read ExtrasOverrideList
            // from the form and load the saved settings.
            this.ToolReStart("", drawArea);
            this.IsModal = false;
            if(ex == "JumpToPage7")
            {
                this.InputForm.SetExtraData("PageKeyOverride" + '.' + '7');
            }
            // When no station is set up, a page 0 request is sent; it comes after the page 7
            // request when both apply.
            if(this.gSetStation.stationSetup == '\0')
            {
                this.InputForm.SetExtraData("PageKeyOverride" + '.' + '0');
            }
            if(IsModal)
            {
                InputForm.ShowViewDialog(drawArea.Owner);
            }
            else
            {
                InputShow();
                // Switches are added only when the list is empty, so starting the tool again does
                // not duplicate them.
                if(Switches.Count == 0)
                {
                    AddFormSwitch(drawArea, "03.Auto.Collimation", false, true);
                    AddFormSwitch(drawArea, "03.Start.Tracking", false, true);
                    AddFormSwitch(drawArea, "03.Stop.Tracking", false, true);
                    AddFormSwitch(drawArea, "04.HDVD.Entry");
                    AddFormSwitch(drawArea, "05.Allow.Duplicate.Points");
                    AddFormSwitch(drawArea, "05.Clear.Entries", false, true);
                    AddFormSwitch(drawArea, "07.Auto.Store");
                }
                ToolSetFocus(drawArea);
                // Lets CheckPreviousStation choose between reusing the last set-up station and
                // sending the user to the station page.
                SendCommand(drawArea, "CheckPreviousStation");
            }
        }

        public override void ToolReStart(string func, DrawAreaControl drawArea)
        {
            base.ToolReStart(func, drawArea);
            if (this.ValidInputForm())
            {
                // The form's ExtrasOverrideList becomes the keyed list that the data recorder
                // settings load from.
                this.SetExtraKeyedData(this.InputForm.GetStringData("ExtrasOverrideList"));
                this.App.PgmSet.GetDataRecorderSettings.Load(this.extraKeyedDataList);
                // The saved settings go back to the form, which selects the saved model by name.
                this.InputForm.SetExtraData("ExtrasOverrideList", this.GetExtraKeyedData());
                // Each restart forgets the scan corners and saved scan values, so the next scan is
                // built from the typed values.
                this.ResetScanner();
            }
        }

        public override bool ToolCancel(DrawAreaControl drawArea)
        {
            // Order matters: ClosePort still uses insMgr, so the port is closed before insMgr is
            // disposed. The form is destroyed after that, so the next ToolStart finds no valid
            // form and creates both again.
            this.TrackerReset(drawArea);
            this.gRoverData.Clear();
            this.ClosePort("final");
            this.insMgr.Dispose();
            this.insMgr = null;
            this.DestroyInputForm();
            drawArea.Owner.SendCommand("CancelBackgroundWorker");
            return true;
        }

        public override Boolean InputChanged(DrawAreaControl drawArea, String[] data)
        {
            bool changed = false;
            FocusOnError = false;
            // The start message, sent when the tool gets the focus back (after File > Save, for
            // one), names no page, so it is not read as a page's input.
            if (data[0] != "InputChangedStart" && GetInputData(drawArea, data))
            {
                changed =  true;
            }
            return changed;
        }

        public override bool ClearInput(DrawAreaControl drawArea, string[] data)
        {
            // The last character of data[0] is the page number. A non-digit makes TryParse fail
            // and leaves pagekey at 0, so that page value is cleared.
            string key = data[0].Substring((data[0].Length - 1));
            pagekey = 0;
            int.TryParse(key, out pagekey);
            switch ((ControlBase.FormEnums.DataRecorderFormPages) pagekey)
            {
                case FormEnums.DataRecorderFormPages.StationPage:
                    ToggleStation(false, null);
                    break;
                case FormEnums.DataRecorderFormPages.SetoutPage:
                    // Zeroing point01 and point02 and setting position makes the next setout
                    // position the instrument again; see the cache test in SetSetoutInfo.
                    this.gObsnInput.point01 = 0;
                    this.gObsnInput.point02 = 0;
                    this.gObsnInput.position = true;
                    break;
                case FormEnums.DataRecorderFormPages.ScanPage:
                    this.ResetScanner();
                    break;
                // The settings page only clears the log, and it returns before both the scroll
                // text clear and the base ClearInput call.
                case FormEnums.DataRecorderFormPages.SettingsPage:
                    if (this.ValidInputForm())
                    {
                        this.InputForm.SetExtraData("ClearLogData");
                    }
                    return true;
            }
            if(this.ValidInputForm())
            {
                this.InputForm.SetExtraData("ClearScrollText");
            }
            return base.ClearInput(drawArea, data);
        }

        public override Boolean GetInputData(DrawAreaControl drawArea, String[] data)
        {
            bool retVal = false;
            // data[0] carries the message name that ends in the page digit, so fields start at
            // index 1. The index++ inside each read keeps the position in step with the form's
            // field order.
            int index = 1;
            int errorIndex = 0;
            bool[] checkboxValues = new bool[9];
            string key = data[0].Substring(data[0].Length - 1);
            // Remembered so the finally block can tell whether the settings page changed the
            // disabled flag.
            bool originalInstrumentDisabled = gObsnInput.instrumentDisabled;
            try
            {
                if(this.ValidInputForm())
                {
                    if (GetSwitch("04.HDVD.Entry"))
                    {
                        currentObservationType = JaltaRa.DataRecorder.ObservationType.HorizontalDistance;
                    }
                    else
                    {
                        currentObservationType = JaltaRa.DataRecorder.ObservationType.SlopeDistance;
                    }
                    // int.Parse throws on a non-digit page character, and the catch then reports
                    // field 0.
                    pagekey = int.Parse(key);
                    switch ((FormEnums.DataRecorderFormPages) pagekey)
                    {
                        case FormEnums.DataRecorderFormPages.StationPage:
                            // Station page fields: 1 station, 2 backsight point, 3 instrument
                            // height.
                            this.gSetStation.from = this.PointValidation(drawArea, 0, data[index++]);
                            this.gSetStation.topt = this.PointValidation(drawArea, 1, data[index++]);
                            this.gSetStation.instrumentHeight = (float) this.App.PgmSet.DistanceValue(data[index++]);
                            retVal = this.TrackerDrawLineAtInput(drawArea, this.gSetStation.from, this.gSetStation.topt);
                            break;
                        case FormEnums.DataRecorderFormPages.ObservationPage:
                            // Field order depends on the HDVD switch: 1 ha; then 2 va and 3 slope
                            // distance, or 2 horizontal and 3 vertical distance; then 4 prism
                            // height and 5 point code.
                            this.gObsnInput.ObservationType = currentObservationType;
                            this.gObsnInput.ha = this.App.PgmSet.BearingValue(data[index++]);
                            if (this.gObsnInput.ObservationType == JaltaRa.DataRecorder.ObservationType.SlopeDistance)
                            {
                                this.gObsnInput.va = this.App.PgmSet.BearingValue(data[index++]);
                                this.gObsnInput.sd = this.App.PgmSet.DistanceValue(data[index++]);
                                // A blank or zero vertical angle becomes 90.
                                if (SurveyMaths.iszero(this.gObsnInput.va))
                                {
                                    this.gObsnInput.va = 90;
                                }
                            }
                            else
                            {
                                this.gObsnInput.hd = this.App.PgmSet.DistanceValue(data[index++]);
                                this.gObsnInput.vd = this.App.PgmSet.DistanceValue(data[index++]);
                                if (this.insMgr.ManualMode)
                                {
                                    this.gObsnInput.SetManual();
                                }
                            }
                            this.gObsnInput.prismht = this.App.PgmSet.DistanceValue(data[index++]);
                            this.gObsnInput.targetPointCode = data[index++];
                            break;
                        case FormEnums.DataRecorderFormPages.SetoutPage:
                            // Same layout as the observation page, plus field 6, the setout target
                            // point, which must exist in the drawing.
                            this.gObsnInput.ObservationType = currentObservationType;
                            this.gObsnInput.ha = this.App.PgmSet.BearingValue(data[index++]);
                            if (this.gObsnInput.ObservationType == JaltaRa.DataRecorder.ObservationType.SlopeDistance)
                            {
                                this.gObsnInput.va = this.App.PgmSet.BearingValue(data[index++]);
                                this.gObsnInput.sd = this.App.PgmSet.DistanceValue(data[index++]);
                                if (SurveyMaths.iszero(this.gObsnInput.va))
                                {
                                    this.gObsnInput.va = 90;
                                }
                            }
                            else
                            {
                                this.gObsnInput.hd = this.App.PgmSet.DistanceValue(data[index++]);
                                this.gObsnInput.vd = this.App.PgmSet.DistanceValue(data[index++]);
                                if (this.insMgr.ManualMode)
                                {
                                    this.gObsnInput.SetManual();
                                }
                            }
                            this.gObsnInput.prismht = this.App.PgmSet.DistanceValue(data[index++]);
                            this.gObsnInput.targetPointCode = data[index++];
                            this.gObsnInput.ptno = this.PointValidation(drawArea, 0, data[index++]);
                            break;
                        case FormEnums.DataRecorderFormPages.RoverPage:
                            // Each of the four thresholds is a checkbox followed by its value. The
                            // value is parsed only when the box is checked; otherwise index++
                            // skips its slot so later fields stay aligned. EnableControl receives
                            // index after the checkbox read, which is the value field's position,
                            // so that control's enabled state follows the box.
                            checkboxValues[0] = CommonSettings.CurrentSettings.BooleanValue(data[index++]);
                            this.InputForm.EnableControl(index, this.pagekey, checkboxValues[0]);
                            if(checkboxValues[0])
                            {
                                this.gRoverInput.DeltaTime = this.App.PgmSet.NumberValue(data[index++]);
                            }
                            else
                            {
                                index++;
                            }
                            this.gRoverInput.DeltaTimeFlag =  checkboxValues[0];
                            checkboxValues[1] = CommonSettings.CurrentSettings.BooleanValue(data[index++]);
                            this.InputForm.EnableControl(index, this.pagekey, checkboxValues[1]);
                            if(checkboxValues[1])
                            {
                                this.gRoverInput.DeltaDistance = this.App.PgmSet.DistanceValue(data[index++]);
                            }
                            else
                            {
                                index++;
                            }
                            this.gRoverInput.DeltaDistanceFlag =  checkboxValues[1];
                            checkboxValues[2] = CommonSettings.CurrentSettings.BooleanValue(data[index++]);
                            this.InputForm.EnableControl(index, this.pagekey, checkboxValues[2]);
                            if(checkboxValues[2])
                            {
                                this.gRoverInput.DeltaAltitude = this.App.PgmSet.DistanceValue(data[index++]);
                            }
                            else
                            {
                                index++;
                            }
                            this.gRoverInput.DeltaAltitudeFlag =  checkboxValues[2];
                            checkboxValues[3] = CommonSettings.CurrentSettings.BooleanValue(data[index++]);
                            this.InputForm.EnableControl(index, this.pagekey, checkboxValues[3]);
                            if(checkboxValues[3])
                            {
                                this.gRoverInput.DeltaBearing = this.App.PgmSet.DistanceValue(data[index++]);
                            }
                            else
                            {
                                index++;
                            }
                            this.gRoverInput.DeltaBearingFlag =  checkboxValues[3];
                            // After the eight threshold slots come the point code and the three
                            // display flags in fields 9 to 12.
                            this.gRoverInput.Code = data[index++];
                            this.gRoverInput.ShowDistance = CommonSettings.CurrentSettings.BooleanValue(data[index++]);
                            this.gRoverInput.ShowBearing = CommonSettings.CurrentSettings.BooleanValue(data[index++]);
                            this.gRoverInput.ShowSpeed = CommonSettings.CurrentSettings.BooleanValue(data[index++]);
                            break;
                        case FormEnums.DataRecorderFormPages.ScanPage:
                            // The first SaveScannerInput keeps the previous values in scanData so
                            // UpdateScannerSteps can compare the new input with them. The second
                            // keeps any delta or step count that UpdateScannerSteps recomputed.
                            this.SaveScannerInput();
                            this.gObsnInput.haScanDelta = this.App.PgmSet.BearingValue(data[index++]);
                            this.gObsnInput.haScanSteps = this.App.PgmSet.NumberValue(data[index++]);
                            this.gObsnInput.haScanAngle = this.App.PgmSet.BearingValue(data[index++]);
                            this.gObsnInput.vaScanDelta = this.App.PgmSet.BearingValue(data[index++]);
                            this.gObsnInput.vaScanSteps = this.App.PgmSet.NumberValue(data[index++]);
                            this.gObsnInput.vaScanAngle = this.App.PgmSet.BearingValue(data[index++]);
                            this.gObsnInput.targetPointCode = data[index++];
                            this.UpdateScannerSteps(drawArea);
                            this.SaveScannerInput();
                            break;
                        case FormEnums.DataRecorderFormPages.SettingsPage:
                            // Fields are read in form order. errorIndex, field 9, must lie in 0 to
                            // 6000. An out-of-range value throws after index has moved past it, so
                            // ToolError marks field 9.
                            var instrumentKey = data[index++];
                            var port = data[index++];
                            var baud = data[index++];
                            var parity = data[index++];
                            var stopBits = data[index++];
                            var bits = data[index++];
                            var handshake = data[index++];
                            var instrumentHandshake = data[index++];
                            errorIndex = App.PgmSet.IntegerValue(data[index++]);
                            if (( errorIndex < 0) || ( errorIndex > 6000))
                            {
                                throw new Exception(ResourcesBase.PDN_Resources.GetString("mc.Error.Range"));
                            }
                            checkboxValues[0] = CommonSettings.CurrentSettings.BooleanValue(data[index++]);
                            checkboxValues[1] = CommonSettings.CurrentSettings.BooleanValue(data[index++]);
                            checkboxValues[2] = CommonSettings.CurrentSettings.BooleanValue(data[index++]);
                            gObsnInput.dataToSend =  data[index++];
                            this.gObsnInput.instrumentDisabled = CommonSettings.CurrentSettings.BooleanValue(data[index++]);
                            break;
                    }
                    // 99 marks a finished parse; the finally block reads it to set the result even
                    // when a page case left retVal false.
                    index = 99;
                }
            }
            catch(Exception ex)
            {
                // index was already incremented when the failing value was read, so index - 1 is
                // that value's field. Example: an unreadable vertical angle on the observation
                // page is read at index 2, which leaves index at 3, and field 2 is flagged.
                this.ToolError(index - 1, ex.Message, pagekey);
            }
            finally
            {
                if(index >= 99)
                {
                    retVal = true;
                }
                if(retVal)
                {
                    // A changed disabled flag is passed on to the instrument manager. The station
                    // toggle then refreshes the form's station lock from gObsn.
                    if(originalInstrumentDisabled != this.gObsnInput.instrumentDisabled)
                    {
                        this.insMgr.ToggleInstrument(this.gObsnInput.instrumentDisabled);
                    }
                    this.ToggleStation((this.gObsn.stationSetup == '\x0001'), this.gSetStation.from.ToString());
                }
            }
            return retVal;
        }

        public override Boolean NewEntity(DrawAreaControl drawArea, String[] data)
        {
            bool newEntity = false;
            string lastCommand = this.InputForm.GetExtraData("LastCommand");
            // A parse failure skips everything unless the last command was the station page's New
            // button, which runs even with bad input.
            if(GetInputData(drawArea, data) || lastCommand == "DtrSta_buttonNew")
            {
                if(ValidInputForm())
                {
                    // LastCommand names a button to run. An empty value or the text "null" means
                    // the store came from the settings side, which saves helper options and data
                    // recorder settings instead.
                    if (!(string.IsNullOrEmpty(lastCommand) || (lastCommand == "null")))
                    {
                        newEntity = this.PerformCommand(drawArea, lastCommand, null);
                        if (newEntity)
                        {
                            drawArea.ViewRefresh();
                        }
                    }
                    else
                    {
                        bool apply = data[0].Contains("ApplyProfile");
                        this.InputForm.SendCommand("InputForm.SaveHelperOptions");
                        try
                        {
                            // The document's dirty flag is captured first and set back to false
                            // afterwards if it was clear, so saving settings does not mark the
                            // drawing as changed.
                            bool setDirty = drawArea.DocMng.Dirty;
                            if (this.ValidInputForm())
                            {
                                this.SetExtraKeyedData(this.InputForm.GetStringData("UserControlFormManagerExtrasList"));
                                this.App.PgmSet.GetDataRecorderSettings.Update(this.extraKeyedDataList);
                                // A store request sets the form's internal flag and then closes
                                // the form.
                                if (data[0].Contains("Store"))
                                {
                                    this.InputForm.SendCommand("InputForm.InternalFlag.True");
                                    this.InputForm.Close();
                                    drawArea.ViewRefresh();
                                }
                            }
                            if (!setDirty)
                            {
                                drawArea.Owner.SendCommand("SetDirty.False");
                            }
                            // ApplyProfile also queues a configuration save through PostCommand
                            // with 50 as its second argument.
                            if (apply)
                            {
                                drawArea.PostCommand("Save.Config.Current", 50);
                            }
                            newEntity = true;
                        }
                        catch (Exception se)
                        {
                            Base.MessageBox.Show(se.Message);
                            newEntity = false;
                        }
                        if (newEntity)
                        {
                            this.InputSetStoreComplete(true);
                            drawArea.ReDrawAll();
                        }
                    }
                }
            }
            return newEntity;
        }

        public override Boolean ToggleSwitch(DrawAreaControl drawArea, string data)
        {
            bool doTool = false;
            // Context menu strings go to the base pointer. Anything else is tried as a command
            // first, and a string toggles a switch only if PerformCommand does not handle it and
            // it names a registered switch. The three tracking switch names are handled as
            // commands, so they never toggle.
            if(Utility.ContextSelectionString(data))
            {
                doTool = base.ToggleSwitch(drawArea, data);
            }
            else if(!PerformCommand(drawArea, data, null))
            {
                if(Switches.ContainsKey(data))
                {
                    InternalFlag = false;
                    doTool = base.ToggleSwitch(drawArea, data);
                }
            }
            return doTool;
        }

        public bool PerformCommand(DrawAreaControl drawArea, string command, object sender)
        {
            bool retVal = true;
            int error = 0;
            string lastResults = "", map;
            double brg = 0, dst = 0;
            string[] display = null;
            // dataKey stays -1 unless a case wants the form updated. At the end display is sent to
            // the page and focus moves to field dataKey. display[i] lands in field i + 1, as the
            // instrument height case shows with dataKey 3 and display[2].
            int dataKey = -1;
            CommonSettings.CurrentSettings settings = this.App.PgmSet;

            // The three tracking switches share the DtrTrack chain; the switch name is kept so the
            // 20 step can send the matching tracking command.
            if ((command == "03.Auto.Collimation") ||
                (command == "03.Start.Tracking") ||
                (command == "03.Stop.Tracking"))
            {
                this.trackingCommand = command;
                command = "DtrTrack";
                retVal = true;
            }
            switch(command) 
            {
                // Clears the station, the tracker line and the scan state. Slots 0 and 1 get the
                // text "null", and focus goes to field 1.
                case "DtrSta_buttonNew":
                    if (this.ValidInputForm())
                    {
                        ToggleStation(false, null);
                        display = new string[10];
                        dataKey = 1;
                        display[0] = "null";
                        display[1] = "null";
                        this.InputForm.SetExtraData("ClearScrollText");
                        this.TrackerReset(drawArea);
                    }
                    this.ResetScanner();
                    break;
                case "DtrSta_buttonSetUp":
                    // Needs both station points in the drawing and an open port.
                    // SendStationCommands with "alert" must return 1 to go on. When the command
                    // comes back with PromptNo, "Manual" is appended, so StartSerialOperation
                    // marks the station set up and finishes at once instead of starting a worker.
                    if ((this.SetStationInfo(drawArea)) && (OpenPort(drawArea)))
                    {
                        JaltaRa.SerialDataCommand sdCmd = this.insMgr.GetSerialDataCommand('\0');
                        sdCmd.brg = this.gSetStation.bs;
                        sdCmd.instrumentHeight = this.gSetStation.instrumentHeight;
                        sdCmd.observation2d = this.gSetStation.observation2d;
                        if (this.insMgr.SendStationCommands(sdCmd, "alert", sender) == 1)
                        {
                            if(sdCmd.PromptNo)
                            {
                                command += "Manual";
                            }
                            StartSerialOperation(drawArea, command);
                        }
                        else
                        {
                            ShutDownSerialOperation(drawArea, true);
                        }
                    }
                    else
                    {
                        dataKey = 1;
                        ShutDownSerialOperation(drawArea, false);
                    }
                    break;
                case "DtrSta_buttonSetUp20":
                    // NMEA devices get the station GPS request and others the station commands.
                    // Error is set from whether the returned code equals 0, and StoreObservation
                    // copies the command status into gObsn for the 30 step.
                    JaltaRa.SerialDataCommand sdCmd20;
                    sdCmd20 = insMgr.GetSerialDataCommand('\0');
                    sdCmd20.brg = gSetStation.bs;
                    sdCmd20.instrumentHeight = gSetStation.instrumentHeight;
                    sdCmd20.observation2d = gSetStation.observation2d;
                    if (insMgr.IsNMEADevice)
                    {
                        error = insMgr.GetGPSCommands(this.gGPSData, sdCmd20, "station", sender);
                    }
                    else
                    {
                        error = insMgr.SendStationCommands(sdCmd20, "send", sender);
                    }
                    sdCmd20.Error = error == 0;
                    this.StoreObservation(sdCmd20);
                    break;
                case "DtrSta_buttonSetUp30":
                    // A cancel reported by the 20 step shuts the port and shows the invalid
                    // response text. Otherwise PerformCommandFinal closes the port and logs the
                    // exchange, and a datetimestamp of 1 adds a date record.
                    if (this.gObsn.cancel)
                    {
                        this.ShutDownSerialOperation(drawArea, this.gObsn.cancel);
                        this.InputForm.SetExtraData("SetScrollText", new string[] { "Invalid Response...", "" });
                    }
                    else
                    {
                        this.PerformCommandFinal(drawArea, command, sender);
                        if (this.gObsn.datetimestamp == 1)
                        {
                            this.writedatalog(20, lastResults);
                        }

                        if (this.gObsn.responseok)
                        {
                            gSetStation.stationSetup = this.gObsn.stationSetup;
                            // For GPS devices the position read at setup is compared with the
                            // station's drawing coordinates, and the bearing and distance from
                            // station to GPS position go to the job log as a GPS-DELTA line.
                            if (insMgr.IsNMEADevice)
                            {
                                if (this.gGPSData.GetPositionData("setup") && this.ProcessGPSData("station"))
                                {
                                    JaltaRa.SurveyMaths.polar(this.gSetStation.eastGPS - this.gSetStation.e,
                                                               this.gSetStation.northGPS - this.gSetStation.n, ref brg, ref dst);
                                    map = String.Format(
                                          ResourcesBase.PDN_Resources.GetString("mc.Query.Line.Log10.Text"),
                                          App.PgmSet.IntegerText(gSetStation.from) + "/GPS-DELTA",
                                          App.PgmSet.BearingText(brg),
                                          App.PgmSet.DistanceText(dst)) + " (DR)";
                                    drawArea.JobLogMng.WriteTabbedDateLine(map);
                                    drawArea.StatusMessage("mc.Serial.Station.Setup.Text", "GPS Delta in log.");
                                }
                                else
                                {
                                    drawArea.StatusMessage("mc.Serial.Station.Setup.Text", "GPS Data invalid.");
                                }
                            }
                            else
                            {
                                drawArea.StatusMessage("mc.Serial.Station.Setup.Text", "");
                            }
                            this.SendCommand(drawArea, "Start.Console.False");
                        }
                        // The station record is built whether or not the response was good. It
                        // holds the tag and the station number as a 16-digit zero-padded integer
                        // (station 12 gives "0000000000000012"), then east and north in the order
                        // EastFirst selects, height and instrument height in sdr33format fields,
                        // and the station number left-aligned in 16 characters with CR LF. It is
                        // logged on channel 1.
                        lastResults = Base.Tools.MCsprintf("02IC", "%016u", this.gSetStation.from, "");
                        if (this.App.PgmSet.EastFirst)
                        {
                            Base.Tools.StrCat(ref lastResults, Base.Tools.MCsprintf("", (ToolDataRecorder.sdr33format), this.gSetStation.e, ""));
                            Base.Tools.StrCat(ref lastResults, Base.Tools.MCsprintf("", (ToolDataRecorder.sdr33format), this.gSetStation.n, ""));

                        }
                        else
                        {
                            Base.Tools.StrCat(ref lastResults, Base.Tools.MCsprintf("", (ToolDataRecorder.sdr33format), this.gSetStation.n, ""));
                            Base.Tools.StrCat(ref lastResults, Base.Tools.MCsprintf("", (ToolDataRecorder.sdr33format), this.gSetStation.e, ""));
                        }
                        Base.Tools.StrCat(ref lastResults, Base.Tools.MCsprintf("", (ToolDataRecorder.sdr33format), this.gSetStation.h, ""));
                        Base.Tools.StrCat(ref lastResults, Base.Tools.MCsprintf("", (ToolDataRecorder.sdr33format), this.gSetStation.instrumentHeight, ""));
                        Base.Tools.StrCat(ref lastResults, Base.Tools.MCsprintf("", "%-16u", this.gSetStation.from, "\r\n"));
                        this.writedatalog(1, lastResults);
                    }
                    break;
                case "DtrSta_buttonCheckDistance":
                    if (this.OpenPort(drawArea))
                    {
                        this.StartSerialOperation(drawArea, command);
                    }
                    else
                    {
                        this.ShutDownSerialOperation(drawArea, false);
                    }
                    break;
                case "DtrSta_buttonCheckDistance20":
                    JaltaRa.DataRecorder.Observation localObsn20;
                    JaltaRa.SerialDataCommand sdCmd30;
                    localObsn20 = new JaltaRa.DataRecorder.Observation();
                    // Takes one reading with the current station flag. For non-GPS devices ha is
                    // the return value and va and sd come back through ref; StoreObservation
                    // copies them into gObsn.
                    sdCmd30 = insMgr.GetSerialDataCommand(this.gObsn.stationSetup);
                    if (insMgr.IsNMEADevice)
                    {
                        insMgr.GetGPSCommands(this.gGPSData, sdCmd30, "", sender);
                    }
                    else
                    {
                        localObsn20.ha = insMgr.GetObservationLine(sdCmd30, ref localObsn20.va, ref localObsn20.sd, sender);
                    }
                    this.StoreObservation(localObsn20, sdCmd30);
                    break;
                case "DtrSta_buttonCheckDistance30":
                    if (this.gObsn.cancel)
                    {
                        this.ShutDownSerialOperation(drawArea, this.gObsn.cancel);
                    }
                    else
                    {
                        PerformCommandFinal(drawArea, command, sender);
                        if (insMgr.IsNMEADevice)
                        {
                            // For GPS devices the check position is measured from the station
                            // position that ProcessGPSData stored during setup.
                            if (this.gGPSData.GetPositionData("checkdistance") && this.ProcessGPSData("checkdistance"))
                            {
                                JaltaRa.SurveyMaths.polar(this.gObsn.eastGPS - this.gSetStation.eastGPS,
                                                           this.gObsn.northGPS - this.gSetStation.northGPS, ref brg, ref dst);
                            }
                        }
                        else
                        {
                            // Instrument values go through decdg and the user distance conversion
                            // before coord yields the horizontal distance.
                            this.gObsn.SetHaVaSd(JaltaRa.SurveyMaths.decdg(this.gObsn.ha), JaltaRa.SurveyMaths.decdg(this.gObsn.va), settings.ConvertDistanceFromUser(this.gObsn.sd));
                            JaltaRa.SurveyMaths.coord(this.gObsn.va, this.gObsn.sd, ref dst, ref brg);
                        }
                        dst = Math.Abs(dst);
                        // chkdst is the backsight distance minus the measured one: bsdst 100.000
                        // and a measured 99.985 give 0.015, which is logged and shown.
                        this.gSetStation.chkdst = this.gSetStation.bsdst - dst;
                        lastResults = String.Format(
                                      ResourcesBase.PDN_Resources.GetString("mc.Query.Line.Log10.Text"),
                                      App.PgmSet.IntegerText(gSetStation.from) + "/" + App.PgmSet.IntegerText(gSetStation.topt),
                                      App.PgmSet.BearingText(brg),
                                      App.PgmSet.DistanceText(dst)) + " (DR)";
                        drawArea.JobLogMng.WriteTabbedDateLine(lastResults);
                        lastResults = String.Format(
                                      ResourcesBase.PDN_Resources.GetString("mc.Serial.Check.Distance.Text"),
                                      App.PgmSet.DistanceText(this.gSetStation.chkdst));
                        drawArea.JobLogMng.WriteTabbedDateLine(lastResults);
                        drawArea.StatusMessage("", lastResults.Replace('?', ' '));
                        if (this.ValidInputForm())
                        {
                            this.InputForm.SetExtraData("SetScrollText", new string[] { lastResults.Replace('?', ' '), "" });
                        }
                        this.SendCommand(drawArea, "Start.Console.False");
                    }
                    break;
                case "DtrSta_buttonGetHeight":
                    if (this.OpenPort(drawArea))
                    {
                        this.StartSerialOperation(drawArea, command);
                    }
                    else
                    {
                        this.ShutDownSerialOperation(drawArea, this.gObsn.cancel);
                    }
                    break;
                case "DtrSta_buttonGetHeight20":
                    JaltaRa.DataRecorder.Observation localObsn30;
                    JaltaRa.SerialDataCommand sdCmd40;
                    localObsn30 = new JaltaRa.DataRecorder.Observation();
                    sdCmd40 = insMgr.GetSerialDataCommand(this.gObsn.stationSetup);
                    // The height reading comes back in ha; StoreObservation copies it into
                    // gObsn.ha, which the 30 step shows.
                    localObsn30.ha = insMgr.GetInstrumentHeightLine(sdCmd40, sender);
                    this.StoreObservation(localObsn30, sdCmd40);
                    break;
                case "DtrSta_buttonGetHeight30":
                    if (this.gObsn.cancel)
                    {
                        this.ShutDownSerialOperation(drawArea, this.gObsn.cancel);
                    }
                    else
                    {
                        this.PerformCommandFinal(drawArea, command, sender);
                        lastResults = ResourcesBase.PDN_Resources.GetString("mc.Serial.Get.Instrument.Height.Text");
                        drawArea.JobLogMng.WriteTabbedDateLine(lastResults);
                        drawArea.StatusMessage("", lastResults.Replace('?', ' '));
                        this.SendCommand(drawArea, "Start.Console.False");
                        display = new string[10];
                        // Field 3 of the station page is the instrument height, so display[2]
                        // places the reading there.
                        dataKey = 3;
                        display[dataKey - 1] = this.App.PgmSet.NumberText(this.gObsn.ha);
                    }
                    break;
                case "DtrObs_buttonObserve":
                case "DtrObs_buttonNewBearing":
                case "DtrObs_buttonNewDistance":
                case "DtrSca_buttonObserveTL":
                case "DtrSca_buttonObserveBR":
                    // Observation and scan corner buttons only open the port and start the
                    // operation. A port failure shows OpenPort's message and nothing more happens
                    // here.
                    if (this.OpenPort(drawArea))
                    {
                        this.StartSerialOperation(drawArea,  command);
                    }
                    break;
                case "DtrObs_buttonObserve20":
                case "DtrObs_buttonNewBearing20":
                case "DtrObs_buttonNewDistance20":
                case "DtrSet_buttonObserve3020":
                case "DtrSca_buttonObserve3020":
                case "DtrSca_buttonObserveAuto3020":
                case "DtrSca_buttonObserveTL20":
                case "DtrSca_buttonObserveBR20":
                    JaltaRa.DataRecorder.Observation localObsn50;
                    JaltaRa.SerialDataCommand sdCmd65;
                    localObsn50 = new JaltaRa.DataRecorder.Observation();
                    // Shared by observation, setout and scan readings. Each takes one reading with
                    // the current station flag and hands it to StoreObservation, which sets
                    // TimeOut when ha comes back as -1.
                    sdCmd65 = this.insMgr.GetSerialDataCommand(this.gObsn.stationSetup);
                    if (this.insMgr.IsNMEADevice)
                    {
                        this.insMgr.GetGPSCommands(this.gGPSData, sdCmd65, "", sender);
                    }
                    else
                    {
                        localObsn50.ha = this.insMgr.GetObservationLine(sdCmd65, ref localObsn50.va, ref localObsn50.sd, sender);
                    }
                    this.StoreObservation(localObsn50, sdCmd65);
                    break;
                case "DtrObs_buttonObserve30":
                case "DtrObs_buttonNewBearing30":
                case "DtrObs_buttonNewDistance30":
                case "DtrSet_buttonObserve3030":
                case "DtrSca_buttonObserve3030":
                case "DtrSca_buttonObserveAuto3030":
                case "DtrSca_buttonObserveTL30":
                case "DtrSca_buttonObserveBR30":
                    if (this.gObsn.cancel)
                    {
                        this.ShutDownSerialOperation(drawArea, this.gObsn.cancel, "CommandFinal");
                    }
                    else
                    {
                        this.PerformCommandFinal(drawArea, command, sender);                       
                        // For GPS devices the position becomes an observation from the station:
                        // the bearing as ha, 90 as va and the distance as sd, with HD and VD from
                        // the field k factors. A failed position renames command to "error", which
                        // matches none of the branches below, so only focus moves to field 4.
                        if(this.insMgr.IsNMEADevice && !this.insMgr.ManualMode)
                        {
                            if (this.gGPSData.GetPositionData("observe") && this.ProcessGPSData("observe"))
                            {
                                JaltaRa.SurveyMaths.polar(this.gObsn.eastGPS - this.gSetStation.e, this.gObsn.northGPS - this.gSetStation.n, ref brg, ref dst);
                                this.gObsn.SetHaVaSd(brg, 90, dst);
                                this.gObsn.SetHDVD(settings.GetFieldSettings.Getkfactors());
                            }
                            else
                            {
                                command = "error";
                            }
                        }
                        else if(!this.insMgr.ManualMode)
                        {
                            // Instrument readings go through decdg and the distance conversion. In
                            // manual mode neither branch runs, and gObsn keeps what the 20 step
                            // stored.
                            this.gObsn.SetHaVaSd(JaltaRa.SurveyMaths.decdg(this.gObsn.ha), JaltaRa.SurveyMaths.decdg(this.gObsn.va), settings.ConvertDistanceFromUser(this.gObsn.sd));
                            this.gObsn.SetHDVD(settings.GetFieldSettings.Getkfactors());
                        }
                        display = new string[10];
                        dataKey = 4;
                        // StoreObservation set TimeOut when ha came back as -1 without a cancel.
                        // During a scan the shot number is reported and DtrSca_buttonObserveAuto
                        // moves on to the next shot, so one missed shot does not stop the grid.
                        if (this.gObsn.TimeOut)
                        {
                            lastResults = ResourcesBase.PDN_Resources.GetString("mc.Serial.Timeout");
                            if(command == "DtrSca_buttonObserve3030" || command == "DtrSca_buttonObserveAuto3030")
                            {
                                lastResults +=  " Shot: " + (scannerPosition/2);
                            }
                            if(this.ValidInputForm())
                            {
                                this.InputForm.SetExtraData("SetScrollText", new string[] { lastResults, "" });
                            }
                            if(command == "DtrSca_buttonObserve3030" || command == "DtrSca_buttonObserveAuto3030")
                            {
                                this.SendCommand(drawArea, "DtrSca_buttonObserveAuto");				
                            }
                        }
                        else
                        {

                            // Shows the reading in fields 1 to 3 in the layout the HDVD switch
                            // selected. SetObservationInfo then computes the point and may store
                            // it, and focus goes to field 5, the point code.
                            if (command == "DtrObs_buttonObserve30")
                            {
                                dataKey = 5;
                                display[0] = this.App.PgmSet.BearingText(this.gObsn.ha);
                                if (this.gObsnInput.ObservationType == JaltaRa.DataRecorder.ObservationType.SlopeDistance)
                                {
                                    display[1] = this.App.PgmSet.BearingText(this.gObsn.va);
                                    display[2] = this.App.PgmSet.CoordinateFixedText(this.gObsn.sd);
                                }
                                else if (this.gObsnInput.ObservationType == JaltaRa.DataRecorder.ObservationType.HorizontalDistance)
                                {
                                    display[1] = this.App.PgmSet.CoordinateFixedText(this.gObsn.hd);
                                    display[2] = this.App.PgmSet.CoordinateFixedText(this.gObsn.vd);
                                }
                                this.SetObservationInfo(drawArea);
                            }
                            else if (command == "DtrObs_buttonNewBearing30")
                            {
                                display[0] = this.App.PgmSet.BearingText(this.gObsn.ha);
                                drawArea.StatusMessage("mc.Serial.Observe.Done.Text", ResourcesBase.PDN_Resources.GetString("mc.Serial.Observe.Done.BearingFrom.Text"));
                            }
                            else if (command == "DtrObs_buttonNewDistance30")
                            {
                                if (this.gObsnInput.ObservationType == JaltaRa.DataRecorder.ObservationType.SlopeDistance)
                                {
                                    display[2] = this.App.PgmSet.CoordinateFixedText(this.gObsn.sd);
                                }
                                else if (this.gObsnInput.ObservationType == JaltaRa.DataRecorder.ObservationType.HorizontalDistance)
                                {
                                    display[1] = this.App.PgmSet.CoordinateFixedText(this.gObsn.hd);
                                }
                                drawArea.StatusMessage("mc.Serial.Observe.Done.Text", ResourcesBase.PDN_Resources.GetString("mc.Serial.Observe.Done.Distance.Text"));
                            }
                            else if (command == "DtrSet_buttonObserve3030")
                            {
                                // In manual mode the typed values are copied into gObsn instead of
                                // being displayed, and focus returns to field 1. In both cases
                                // SetSetoutFinalInfo then computes the guidance from gObsn.
                                if (this.insMgr.ManualMode)
                                {
                                    dataKey = 1;
                                    this.gObsn.SetHaVaSd(this.gObsnInput);
                                    this.gObsn.SetHdVd(this.gObsnInput);
                                }
                                else
                                {
                                    dataKey = 5;
                                    display[0] = this.App.PgmSet.BearingText(this.gObsn.ha);
                                    if (this.gObsnInput.ObservationType == JaltaRa.DataRecorder.ObservationType.SlopeDistance)
                                    {
                                        display[1] = this.App.PgmSet.BearingText(this.gObsn.va);
                                        display[2] = this.App.PgmSet.CoordinateFixedText(this.gObsn.sd);
                                    }
                                    else if (this.gObsnInput.ObservationType == JaltaRa.DataRecorder.ObservationType.HorizontalDistance)
                                    {
                                        display[1] = this.App.PgmSet.CoordinateFixedText(this.gObsn.hd);
                                        display[2] = this.App.PgmSet.CoordinateFixedText(this.gObsn.vd);
                                    }
                                }
                                this.SetSetoutFinalInfo(drawArea);
                            }
                            else if ((command == "DtrSca_buttonObserveBR30") || (command == "DtrSca_buttonObserveTL30"))
                            {
                                // Until both corners are known, SetScannerDetails returns false
                                // and the break leaves the switch with nothing displayed. With
                                // both corners known, the signed differences fill fields 3 and 6,
                                // the horizontal and vertical scan angles.
                                if (!this.SetScannerDetails(command))
                                {
                                    break;
                                }
                                var z = SurveyMaths.delta_brg_signed(scanAngles[0], scanAngles[2]);
                                var vz = SurveyMaths.delta_brg_signed(scanAngles[1], scanAngles[3]);
                                dataKey = 1;
                                display[2] = this.App.PgmSet.BearingText(z);
                                display[5] = this.App.PgmSet.BearingText(vz);
                                drawArea.StatusMessage("mc.Scan.Delta.Angle.Set");
                                this.InputForm.SetExtraData("SetScrollText", new string[] { ResourcesBase.PDN_Resources.GetString("mc.Scan.Delta.Angle.Set"), "" });
                            }
                            else if ((command == "DtrSca_buttonObserve3030") || (command == "DtrSca_buttonObserveAuto3030"))
                            {
                                // The reading becomes the input observation, typed as a slope
                                // observation, and is stored as a new point in the active layer.
                                // Whether or not that succeeds, DtrSca_buttonObserveAuto is sent
                                // to take the next shot.
                                gObsnInput.SetHaVaSd(this.gObsn);
                                gObsnInput.SetHdVd(this.gObsn);
                                this.gObsnInput.ObservationType = JaltaRa.DataRecorder.ObservationType.SlopeDistance;
                                var layerid = drawArea.ActiveLayerID();
                                var checkDuplicate = new File_MCD.PointDuplicates();
                                checkDuplicate.CurrentLayerid = layerid;
                                checkDuplicate.AllowDuplicates = this.GetSwitch("05.Allow.Duplicate.Points");
                                checkDuplicate.LoadCodes = true;
                                retVal = NewPoint.CreateNewPoint(drawArea, this.gSetStation, this.gObsnInput, checkDuplicate);
                                if (retVal)
                                {
                                    drawArea.ReDrawAll();
                                    if (this.ValidInputForm())
                                    {
                                        this.InputForm.SetExtraData("SetScrollText", new string[] { String.Format(ResourcesBase.PDN_Resources.GetString("mc.DTR.Point.Shot.Msg"), gObsnInput.ptno, scannerPosition/2), "" });
                                    }
                                }
                                this.SendCommand(drawArea, "DtrSca_buttonObserveAuto");
                            }
                        }
                    }
                    break;
                case "DtrTrack":
                    if (this.OpenPort(drawArea))
                    {
                        this.StartSerialOperation(drawArea, command);
                    }
                    else
                    {
                        this.ShutDownSerialOperation(drawArea, false);
                    }
                    break;
                case "DtrTrack20":
                    JaltaRa.SerialDataCommand sdCmdTrack;
                    sdCmdTrack = this.insMgr.GetSerialDataCommand('\0');
                    // SendTrackingCommands receives the switch name saved in trackingCommand, not
                    // the renamed command.
                    error = this.insMgr.SendTrackingCommands(sdCmdTrack, this.trackingCommand, sender);
                    sdCmdTrack.Error = error == 0;
                    this.StoreObservation(sdCmdTrack);
                    break;
                case "DtrTrack30":
                    if (this.gObsn.cancel)
                    {
                        this.ShutDownSerialOperation(drawArea, this.gObsn.cancel);
                        this.InputForm.SetExtraData("SetScrollText", new string[] { "Invalid Response...", "" });
                    }
                    else
                    {
                        this.PerformCommandFinal(drawArea, command, sender);
                        // A good response writes that switch name to the job log.
                        if (this.gObsn.responseok)
                        {
                            drawArea.JobLogMng.WriteTabbedDateLine(this.trackingCommand);
                            this.SendCommand(drawArea, "Start.Console.False");
                        }
                    }
                    break;
                case "DtrSet_buttonObserve":
                case "DtrSca_buttonObserve":
                case "DtrSca_buttonObserveAuto":
                    // DtrSca_buttonObserve starts the scan at shot 0; the Auto variant continues
                    // from scannerPosition. SetScannerInfo returns false once every shot is used
                    // or the station point is missing, and the scroll text then shows "Scan
                    // Complete" instead of opening the port.
                    if ((command == "DtrSca_buttonObserve") || (command == "DtrSca_buttonObserveAuto"))
                    {
                        if (command == "DtrSca_buttonObserve")
                        {
                            this.scannerPosition = 0;
                        }
                        if (this.SetScannerInfo(drawArea) && this.OpenPort(drawArea, command))
                        {
                            this.StartSerialOperation(drawArea, command);
                        }
                        else if (this.ValidInputForm())
                        {
                            this.InputForm.SetExtraData("SetScrollText", new string[] { "Scan Complete", "" });
                        }
                    }
                    else if (command == "DtrSet_buttonObserve")
                    {
                        // In manual mode the final step is posted at once with the 3030 suffix,
                        // without an instrument exchange. A failed setout moves focus to field 6,
                        // the target point.
                        if (this.SetSetoutInfo(drawArea) && this.OpenPort(drawArea))
                        {
                            this.StartSerialOperation(drawArea, command);
                            if (this.insMgr.ManualMode)
                            {
                                this.PostCommand(drawArea, command + "3030");
                            }
                        }
                        else
                        {
                            dataKey = 6;
                        }
                    }
                    break;
                case "DtrSet_buttonObserve20":
                case "DtrSca_buttonObserve20":
                case "DtrSca_buttonObserveAuto20":
                    JaltaRa.SerialDataCommand sdCmd60;
                    string sendFunc;
                    sdCmd60 = this.insMgr.GetSerialDataCommand(this.gObsn.stationSetup);
                    // The setout target from SetSetoutInfo is copied into the command. Scan shots
                    // use "sendScan". A setout whose position flag is set also sends the auto
                    // collimation tracking command after the setout commands.
                    sdCmd60.position = this.gObsnInput.position;
                    sdCmd60.observation2d = this.gObsnInput.observation2d;
                    sdCmd60.instrumentHeight = this.gSetStation.instrumentHeight;
                    sdCmd60.h = this.gObsnInput.h;
                    sdCmd60.brg = this.gObsnInput.brg;
                    sdCmd60.dst = this.gObsnInput.dst;
                    sdCmd60.prismht = this.gObsnInput.prismht;
                    sdCmd60.ht = this.gObsnInput.ht;
                    sdCmd60.ha = this.gObsnInput.ha;
                    sdCmd60.va = this.gObsnInput.va;
                    sendFunc = "send";
                    if ((command == "DtrSca_buttonObserve20") || (command == "DtrSca_buttonObserveAuto20"))
                    {
                        sendFunc = "sendScan";
                    }
                    this.insMgr.SendSetoutCommands(sdCmd60, sendFunc, sender);
                    if ((sendFunc == "send") && sdCmd60.position)
                    {
                        this.insMgr.SendTrackingCommands(sdCmd60, "03.Auto.Collimation", sender);
                    }
                    this.StoreObservation(sdCmd60);
                    break;
                case "DtrSet_buttonObserve30":
                case "DtrSca_buttonObserve30":
                case "DtrSca_buttonObserveAuto30":
                    bool proceed = true;
                    // For a setout whose position flag is set, the user confirms the text in
                    // gObsn.command2 before the reading; scans skip the prompt. A declined prompt
                    // or no available target shuts down the operation and clears point01, so the
                    // next setout positions the instrument again.
                    if (this.gObsn.position && (command != "DtrSca_buttonObserveAuto30") && (command != "DtrSca_buttonObserve30"))
                    {
                        proceed = Base.Tools.FrmCustomAlert(null, "Data Recorder Alert", this.gObsn.command2, "", "");
                        if (proceed)
                        {
                            this.InputSetFocusToControl(false);
                        }
                    }
                    if (proceed && this.gObsn.TargetAvailable())
                    {
                        this.StartSerialOperation(drawArea, command);
                    }
                    else
                    {
                        this.ShutDownSerialOperation(drawArea, true);
                        if (this.gObsn.position)
                        {
                            this.gObsnInput.point01 = 0;
                        }
                    }
                    break;
                case "DtrSet_buttonPointLoad":
                    // Passes the station number as post-back data when one is set, then opens the
                    // setout file command. The 20 case writes the returned post-back value into
                    // the form.
                    if (gSetStation.from != 0)
                    {
                        drawArea.SetPostBackData(new string[] { "setout", gSetStation.from.ToString() });
                    }
                    this.SendCommand(drawArea, "File.Setout.DTR");
                    break;
                case "DtrSet_buttonPointLoad20":
                    if (this.ValidInputForm())
                    {
                        this.InputForm.SetExtraData(command, new string[] { drawArea.GetPostBackData(0), "" });
                    }
                    break;
                case "DtrRov_buttonStart":
                    if(this.OpenPort(drawArea))
                    {
                        // The counters are zeroed so StoreRoverObservation treats every following
                        // position as new, and the rover timer is started before the operation.
                        this.gObsn.positionCount = 0;
                        this.gObsn.positionProcessedCount = 0;
                        this.StartRoverTimer();
                        this.StartSerialOperation(drawArea, command);
                    }
                    else
                    {
                        this.ShutDownSerialOperation(drawArea, false);
                    }
                    break;
                case "DtrRov_buttonStart20":
                    JaltaRa.SerialDataRoverCommand sdRoverCmd;
                    sdRoverCmd = insMgr.GetSerialDataRoverCommand('\0');
                    sdRoverCmd.Copy(this.gRoverInput);
                    // Loops until the command is cancelled or ResponseOk fails, storing each
                    // position as it arrives. Non-GPS devices get an error text that the 30 step
                    // appends to its status line.
                    if (insMgr.IsNMEADevice)
                    {
                        sdRoverCmd.ResponseReceived = true;
                        sdRoverCmd.elapsedSeconds = 3;
                        this.gGPSData.PositionCount = 0;
                        while (!sdRoverCmd.Cancel && sdRoverCmd.ResponseOk())
                        {
                            this.insMgr.GetGPSCommands(this.gGPSData, sdRoverCmd, "rover", sender);
                            if (sdRoverCmd.ResponseOk())
                            {
                                this.StoreRoverObservation(sdRoverCmd);
                            }
                        }
                    }
                    else
                    {
                        this.gObsn.commandReceived = "** NMEA Device NOT FOUND";
                    }
                    break;
                case "DtrRov_buttonStart30":
                    this.ShutDownSerialOperation(drawArea, this.gObsn.cancel, "CommandFinal");
                    // Reports how many positions arrived. A cancel or a count of zero shows the
                    // timeout message with gObsn.commandReceived appended.
                    lastResults = String.Format(ResourcesBase.PDN_Resources.GetString("mc.Serial.Rover.Done.Text"), this.gGPSData.PositionCount);
                    if (this.gObsn.cancel|| (this.gGPSData.PositionCount == 0))
                    {
                        drawArea.StatusMessage("mc.Serial.Timeout.Text", lastResults + this.gObsn.commandReceived);
                    }
                    else
                    {
                        drawArea.StatusMessage("mc.Serial.Observe.Done.Text", lastResults);
                    }
                    break;
                case "RoverProgressTimerTick":
                case "DtrRov_buttonStorePoint":
                    int insert;
                    JaltaRa.DataRecorder.Observation localObsn;
                    // The timer tick shows progress and then looks at the oldest queued position.
                    // One with a reason code is removed and stored as a point. One without is
                    // dropped only when a newer one follows, so the newest position stays queued.
                    // The store button takes the newest position whatever its reason code.
                    if (command == "RoverProgressTimerTick")
                    {
                        lastResults = String.Format(
                                ResourcesBase.PDN_Resources.GetString("mc.Serial.Receive.Text"),
                                 this.insMgr.InstrumentKey,
                                 this.insMgr.Port,
                                 this.gObsn.positionCount);
                        drawArea.StatusMessage("", lastResults.Replace('?', ' '));
                    }
                    
                    insert = 0;

                    localObsn = null;
                    // Each TryEnter waits up to 300 ms. After the failed attempt at wait 10, the
                    // eleventh, it throws, so about 3.3 seconds of blocking ends the command with
                    // an error. A break inside the try still runs Monitor.Exit.
                    for(int wait = 0; wait < 100; wait++)
                    {
                        if (Monitor.TryEnter(gRoverData, 300))
                        {
                            try
                            {
                                if(gRoverData.Count > 0)
                                {
                                    if(command == "RoverProgressTimerTick")
                                    {
                                        localObsn = (JaltaRa.DataRecorder.Observation) gRoverData[0];
                                        if (localObsn.roverReasonCode != 0)
                                        {
                                            gRoverData.RemoveAt(0);
                                        }
                                        else
                                        {
                                            if (gRoverData.Count > 1)
                                            {
                                                gRoverData.RemoveAt(0);
                                            }
                                            localObsn = null;
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        insert = gRoverData.Count - 1;
                                        localObsn = (JaltaRa.DataRecorder.Observation) gRoverData[insert];
                                        gRoverData.RemoveAt(insert);
                                        break;
                                    }
                                }
                            }
                            finally
                            {
                                Monitor.Exit(gRoverData);
                            }
                            break;
                        }
                        else
                        {
                            if(wait >= 10)
                            {
                                throw new Exception("Rover data is locked. Please restart the rover");
                            }
                        }
                    }
                    // Rover points are stored as coordinate observations with the rover page code.
                    if(localObsn != null)
                    {
                        localObsn.targetPointCode = gRoverInput.Code;
                        localObsn.ObservationType = JaltaRa.DataRecorder.ObservationType.Coordinate;
                        var layerid = drawArea.ActiveLayerID();
                        var checkDuplicate = new File_MCD.PointDuplicates();
                        checkDuplicate.CurrentLayerid = layerid;
                        checkDuplicate.AllowDuplicates = this.GetSwitch("05.Allow.Duplicate.Points");
                        retVal = NewPoint.CreateNewPoint(drawArea, this.gSetStation, localObsn, checkDuplicate);
                    }
                    else if (command == "DtrRov_buttonStorePoint")
                    {
                        Base.MessageBox.Show("No device data is currently waiting to be processed");
                    }
                    break;
                case "DtrPor_btnSend":
                    // Nothing is sent when the settings page's send text is empty.
                    if(string.IsNullOrEmpty(this.gObsnInput.dataToSend))
                    {
                        break;
                    }
                    string writeOut = "";
                    // Text that already contains CR LF is sent as is; otherwise CR (13) and LF
                    // (10) are appended, so "GET" becomes "GET\r\n". A result of -1 or less is
                    // reported as an error. Success logs the text on channel 1 and starts the read
                    // timer to show the reply.
                    if(this.gObsnInput.dataToSend.Contains("\r\n"))
                    {
                        writeOut = this.gObsnInput.dataToSend;
                    }
                    else
                    {
                        Base.Tools.sprintf(ref writeOut, "%s%c%c", this.gObsnInput.dataToSend, 13, 10);
                    }
                    if(insMgr.WriteSerialString(writeOut) > -1)
                    {
                        this.writedatalog(1, writeOut);
                        gReadPortTimer = true;
                        this.StartReadTimer();
                    }
                    else
                    {
                        Base.MessageBox.Show(ResourcesBase.PDN_Resources.GetString("mc.Serial.Data.Out.Error.Text"));
                    }
                    break;
                case "CancelDataRecorderTask":
                    this.ShutDownSerialOperation(drawArea, true);
                    break;
                case "CancelCurrentOperation":
                    // Cancels the worker first, then shuts down without the cancel flag, so no
                    // cancel status appears unless an error is pending.
                    drawArea.Owner.SendCommand("CancelBackgroundWorker");
                    this.ShutDownSerialOperation(drawArea, false, command);
                    break;
                case "DtrSet_buttonStore":
                case "DtrObs_buttonStore":
                    // Stores gObsnInput as a point in the active layer and logs its details when
                    // it received a point number. After a setout store, fields 1, 2, 3 and 6 get
                    // the text "null", point01 is cleared so the next setout repositions, and
                    // focus goes to field 6.
                    long commandlayerid = drawArea.ActiveLayerID();
                    File_MCD.PointDuplicates checkDuplicates = new File_MCD.PointDuplicates();
                    checkDuplicates.CurrentLayerid = commandlayerid;
                    checkDuplicates.AllowDuplicates = this.GetSwitch("05.Allow.Duplicate.Points");
                    checkDuplicates.LoadCodes = true;
                    retVal = NewPoint.CreateNewPoint(drawArea, this.gSetStation, this.gObsnInput, checkDuplicates);
                    if (retVal)
                    {
                        if (this.gObsnInput.ptno != 0)
                        {
                            drawArea.ReDrawAll();
                            if (this.ValidInputForm())
                            {
                                this.InputForm.SetExtraData("SetScrollText", new string[] { String.Format(ResourcesBase.PDN_Resources.GetString("mc.DTR.Point.Msg"), gObsnInput.ptno, ""), "" });
                            }
                            File_MCD.MCfilept filept = drawArea.mcd.GetFilePoint(this.gObsnInput.ptno);
                            if ((filept != null) && filept.IsValid())
                            {
                                string[] detailData = new string[10];
                                detailData[0] = this.gObsnInput.ptno.ToString();
                                this.LoadPointDetail(drawArea, filept, detailData);
                                this.LogPointDetail(drawArea, App.PgmSet.EastFirst, detailData);
                            }
                        }
                    }
                    dataKey = 1;
                    if ((command == "DtrSet_buttonStore") && (this.ValidInputForm()))
                    {
                        display = new string[10];
                        dataKey = 6;
                        display[0] = "null";
                        display[1] = "null";
                        display[2] = "null";
                        display[5] = "null";

                        this.gObsnInput.point01 = 0;
                        this.TrackerReset(drawArea);
                    }

                    this.SendCommand(drawArea, "Start.Console.False");
                    break;
                case "CheckPreviousStation":
                    {
                        bool createStation = true;
                        this.ResetFormFunctions(command);
                        // A matching form ID means the form was not recreated, so the station
                        // stays as it is. A new form offers the last set-up station when both its
                        // points still exist; a yes answer with a valid SetStationInfo keeps it
                        // set up.
                        if (this.FormIDCurrent == this.FormIDPrevious)
                        {
                            createStation = false;
                        }
                        else
                        {
                            if (this.ValidInputForm() && (this.gSetStation.from != 0) && (this.gSetStation.stationSetup == '\x0001'))
                            {
                                File_MCD.MCfilept filept = drawArea.mcd.GetFilePoint(this.gSetStation.from);
                                File_MCD.MCfilept filept2 = drawArea.mcd.GetFilePoint(this.gSetStation.topt);
                                if ((filept != null) && (filept2 != null))
                                {
                                    string temp = this.App.PgmSet.IntegerText(this.gSetStation.from);
                                    if (Base.MessageBox.AskYesNo(string.Format("Use last Station: {0} BS: {1}", temp, this.App.PgmSet.IntegerText(this.gSetStation.topt))) && this.SetStationInfo(drawArea))
                                    {
                                        this.ToggleStation(true, temp);
                                        createStation = false;
                                    }
                                }
                            }
                        }
                        // Updated in both cases so the test sees the next form change. When no
                        // station was kept, it is cleared and the form goes to the station page.
                        this.FormIDPrevious = this.FormIDCurrent;
                        if ((createStation && this.ValidInputForm()))
                        {
                            this.ToggleStation(false, null);
                            this.InputForm.SetExtraData("GotoStationPage", new string[] { "", "" });                          
                        }
                    }
                    break;
                case "btnOpenPort":
                    this.OpenPort(drawArea);
                    this.ResetFormFunctions(command);
                    // Turns on reading so the read timer shows whatever the instrument sends on
                    // the open port.
                    gReadPortTimer = true;

                    this.StartReadTimer();
                    break;
                case "btnClosePort":
                    this.ShutDownSerialOperation(drawArea, this.gObsn.cancel, command);
                    Base.MessageBox.Show(ResourcesBase.PDN_Resources.GetString("mc.Serial.Close.USB.Text"));
                    break;
                case "ReadTimerTick":
                    // Reads only while gReadPortTimer is set, and a closed port ends the timer. A
                    // reply containing CR also logs a (CR) marker on the Help channel. The case
                    // returns false.
                    if(this.insMgr.IsOpen)
                    {
                        if(this.gReadPortTimer)
                        {
                            bool hexMode = false;
                            var bytes = insMgr.ReadData(ref hexMode);
                            if (bytes > 0)
                            {
                                UpdateReceiveLog(LogMsgType.Incoming, insMgr.gLastDataString);
                                if (insMgr.gLastDataString.Contains("\r"))
                                {
                                    UpdateReceiveLog(LogMsgType.Help, "(CR)" + "\r");
                                }
                            }
                        }
                    }
                    else
                    {
                        this.EndReadTimer();
                    }
                    retVal = false;
                    break;
                default: 
                    retVal = false;
                    break;
            }
            // A failed case that sets dataKey without filling display still moves the focus.
            if(this.ValidInputForm() && dataKey > -1)
            {
                this.InputSetData(display, this.pagekey);
                this.InputSetFocusToControl(dataKey, this.pagekey);
            }
            return retVal;
        }

        public bool PerformCommandFinal(DrawAreaControl drawArea, string command, object sender)
        {
            // Closes the port and restores the station lock when gObsn says the station is set up.
            // It logs the sent text on channel 1 and the reply on channel 0, except in manual
            // mode, and always returns true.
            bool retVal = true;
            this.ClosePort("CommandFinal");
            if(this.ValidInputForm())
            {
                if(this.gObsn.stationSetup == '\x0001')
                {
                    this.ToggleStation(true, this.gSetStation.from.ToString());
                }
                if(!this.insMgr.ManualMode)
                {
                    this.writedatalog(1, this.gObsn.commandSent);
                    this.writedatalog(0, this.gObsn.commandReceived);
                }
            }
            return retVal;
        }

        private PointEditorTool NewPoint
        {
            // Creates the point editor on first use and keeps it for the life of the tool.
            get
            {
                if(pointEditor == null)
                {
                    pointEditor = new PointEditorTool(App);
                }
                return pointEditor;
            }
        }

        /// <summary>
        /// Set up the station information.
        /// </summary>
        private bool SetStationInfo(DrawAreaControl drawArea)
        {
            bool goodStation = false;
            File_MCD.MCfilept stn = drawArea.mcd.GetFilePoint(this.gSetStation.from);
            File_MCD.MCfilept bs = drawArea.mcd.GetFilePoint(this.gSetStation.topt);
            if ((stn != null) && (bs != null))
            {
                this.gSetStation.e = stn.east;
                this.gSetStation.n = stn.north;
                this.gSetStation.h = stn.height;
                this.CreateNewLineTracker(true, drawArea, new double[] { stn.east, stn.north, bs.east, bs.north }, new uint[] { stn.ptno, bs.ptno });
                // polar turns the east and north differences into the bearing bs and distance
                // bsdst from station to backsight; CheckDistance30 later compares a measured
                // distance with bsdst. Differences of 30 east and 40 north give a distance of 50.
                JaltaRa.SurveyMaths.polar(bs.east - stn.east, bs.north - stn.north, ref this.gSetStation.bs, ref this.gSetStation.bsdst);
                // observation2d is 1 when the station has no valid height, which makes the setup
                // two-dimensional.
                this.gSetStation.observation2d = stn.IsHeightValid(App.PgmSet.NULLHeightWorld) ? '\0' : '\x0001';
                var map = String.Format(
                            ResourcesBase.PDN_Resources.GetString("mc.Query.Line.Log10.Text"),
                            App.PgmSet.IntegerText(gSetStation.from) + "/" + App.PgmSet.IntegerText(
                            gSetStation.topt),
                            App.PgmSet.BearingText(gSetStation.bs),
                            App.PgmSet.DistanceText(gSetStation.bsdst));
                drawArea.JobLogMng.WriteTabbedDateLine(map);
                drawArea.StatusMessage("", map.Replace('?', ' '));
                this.PostCommand(drawArea, "Start.Console.False");
                goodStation = true;
            }
            else
            {
                // A missing point clears both stationSetup flags. The station message is shown
                // first when both points are missing.
                this.gSetStation.stationSetup = '\0';
                this.gObsn.stationSetup = '\0';
                if (stn == null)
                {
                    Base.MessageBox.Show(ResourcesBase.PDN_Resources.GetString("mc.Serial.Setout.Bad.Station.Text"));
                }
                else if (bs == null)
                {
                    Base.MessageBox.Show(ResourcesBase.PDN_Resources.GetString("mc.Serial.Setout.Bad.Point.Text"));
                }
            }
            return goodStation;
        }

        /// <summary>
        /// Calculate setout coordinates from - AROUND.
        /// If you call this, then you will need to re-do the CreateNewLineTracker to handle 
        /// the case of displaying the imaginary lines from the station to the calculated point.
        /// </summary>
        private bool SetSetoutInfo(DrawAreaControl drawArea)
        {
            bool goodSetout = false;
            File_MCD.MCfilept stn = drawArea.mcd.GetFilePoint(this.gSetStation.from);
            File_MCD.MCfilept po = drawArea.mcd.GetFilePoint(this.gObsnInput.ptno);
            if ((stn != null) && (po != null))
            {
                this.gObsnInput.e = stn.east;
                this.gObsnInput.n = stn.north;
                this.gObsnInput.h = stn.height;
                this.gObsnInput.ht = po.height;
                this.CreateNewLineTracker(true, drawArea, new double[] { stn.east, stn.north, po.east, po.north }, new uint[] { stn.ptno, po.ptno });
                // brg and dst from station to target are what DtrSet_buttonObserve20 sends to the
                // instrument.
                JaltaRa.SurveyMaths.polar(po.east - stn.east, po.north - stn.north, ref this.gObsnInput.brg, ref this.gObsnInput.dst);
                // observation2d is 0 only when station and target both have valid heights;
                // otherwise SetSetoutFinalInfo leaves out the UP/DOWN part.
                if(stn.IsHeightValid(App.PgmSet.NULLHeightWorld) && po.IsHeightValid(App.PgmSet.NULLHeightWorld))
                {
                    this.gObsnInput.observation2d = '\x0000';
                }
                else
                {
                    this.gObsnInput.observation2d = '\x0001';
                }
                var map = String.Format(
                            ResourcesBase.PDN_Resources.GetString("mc.Query.Line.Log10.Text"),
                            App.PgmSet.IntegerText(gSetStation.from) + "/" + App.PgmSet.IntegerText(gObsnInput.ptno),
                            App.PgmSet.BearingText(gObsnInput.brg),
                            App.PgmSet.DistanceText(gObsnInput.dst));
                drawArea.JobLogMng.WriteTabbedDateLine(map);
                drawArea.StatusMessage("", map.Replace('?', ' '));
                this.PostCommand(drawArea, "Start.Console.False");
                // Positioning is repeated only when the station or target changed since the last
                // setout, or flags[4] is 1. Setting out the same pair again makes position false,
                // so the 20 step skips auto collimation and the 30 step skips the prompt.
                if ((this.gSetStation.from != this.gObsnInput.point01) ||
                    (this.gObsnInput.ptno != this.gObsnInput.point02) ||
                    (this.gObsnInput.flags[4] == 1))  // caching for saving time - new point from point required...
                {
                    this.gObsnInput.point01 = this.gSetStation.from;
                    this.gObsnInput.point02 = this.gObsnInput.ptno;
                    this.gObsnInput.position = true;
                    this.gObsnInput.flags[4] = '\0';
                }
                else
                {
                    this.gObsnInput.position = false;
                }
                goodSetout = true;
            }
            else
            {
                if (stn == null)
                {
                    Base.MessageBox.Show(ResourcesBase.PDN_Resources.GetString("mc.Serial.Setout.Bad.Station.Text"));
                }
                else if (po == null)
                {
                    Base.MessageBox.Show(ResourcesBase.PDN_Resources.GetString("mc.Serial.Setout.Bad.Point.Text"));
                }

            }
            return goodSetout;
        }

        private void SetObservationInfo(DrawAreaControl drawArea)
        {
            // Copies the reading into gObsnInput and computes its coordinates from the station.
            // The tracker line ends at gObsnInput.eastGPS and northGPS as they stand after
            // SetCoord. With 07.Auto.Store on, the point is stored at once through
            // DtrObs_buttonStore.
            drawArea.StatusMessage("mc.Serial.Observe.Done.Text", ""); 
            this.gObsnInput.SetHaVaSd(this.gObsn);
            this.gObsnInput.SetHdVd(this.gObsn);
            this.gObsnInput.SetCoord(this.gSetStation.e, this.gSetStation.n);
            this.CreateNewLineTracker(true, drawArea, new double[] { this.gSetStation.e, this.gSetStation.n, this.gObsnInput.eastGPS, this.gObsnInput.northGPS }, new uint[2]);
            if(this.GetSwitch("07.Auto.Store"))
            {
                this.SendCommand(drawArea, "DtrObs_buttonStore");
            }
        }

        private bool SetScannerInfo(DrawAreaControl drawArea)
        {
            var gotSomething = false;
            string[] display = new string[32];
            int displayKey = -1;
            // At position 0 or with an empty list the grid is rebuilt, and the total widths, delta
            // times (steps + 1), go to fields 3 and 6: delta 5 with 3 steps shows 20.
            if((this.scannerPosition == 0) || (this.scannerShots.Count == 0))
            {
                this.LoadScannerArray();
                display[2] = this.App.PgmSet.BearingText(this.scanData[0] * (this.scanData[1] + 1));
                display[5] = this.App.PgmSet.BearingText(this.scanData[3] * (this.scanData[4] + 1));
                displayKey = 1;
            }
            // Returns false once every shot is used, which ends the scan.
            if(this.scannerPosition >= this.scannerShots.Count)
            {
                return false;
            }
            // Reads ha and then va, moving scannerPosition past both.
            this.gObsnInput.ha =  (double) this.scannerShots[this.scannerPosition++];
            this.gObsnInput.va =  (double) this.scannerShots[this.scannerPosition++];

            File_MCD.MCfilept stn = drawArea.mcd.GetFilePoint(this.gSetStation.from);
            if (stn != null)
            {
                this.gObsnInput.e = stn.east;
                this.gObsnInput.n = stn.north;
                if (stn.IsHeightValid(App.PgmSet.NULLHeightWorld))
                {
                    this.gObsnInput.h = stn.height;
                }
                else
                {
                    this.gObsnInput.h = 0;
                }
                this.gObsnInput.instrumentHeight = this.gSetStation.instrumentHeight;
                this.gObsnInput.ht = 0;
                // With no slope distance yet, 10 is used, and hd is made equal to sd before
                // SetCoord gives the provisional position for the tracker line.
                if (SurveyMaths.iszero(this.gObsnInput.sd))
                {
                    this.gObsnInput.sd = 10;
                }
                this.gObsnInput.hd = this.gObsnInput.sd;
                this.gObsnInput.SetCoord();

                this.CreateNewLineTracker(true, drawArea, new double[] { this.gObsnInput.e, this.gObsnInput.n, this.gObsnInput.eastGPS, this.gObsnInput.northGPS }, new uint[2]);
                gObsnInput.observation2d = '\0';
                var map = String.Format(
                            ResourcesBase.PDN_Resources.GetString("mc.Scan.Line.Log.Text"),
                            App.PgmSet.IntegerText(gSetStation.from) + "/(new point)",
                            App.PgmSet.BearingText(gObsnInput.ha),
                            App.PgmSet.BearingText(gObsnInput.va));
                drawArea.JobLogMng.WriteTabbedDateLine(map);
                drawArea.StatusMessage("", map.Replace('?', ' '));
                this.PostCommand(drawArea, "Start.Console.False");
                gObsnInput.position = true;
                if(displayKey > -1)
                {
                    this.InputSetData(display, this.pagekey);
                }
                drawArea.ViewRefresh();
                gotSomething = true;
            }
            else
            {
                // A missing station point shows the bad station message and ends the scan, because
                // the method returns false.
                if (stn == null)
                {
                    Base.MessageBox.Show(ResourcesBase.PDN_Resources.GetString("mc.Serial.Setout.Bad.Station.Text"));
                }
            }
            return gotSomething;
        }

        private bool SetSetoutFinalInfo(DrawAreaControl drawArea)
        {
            bool gotSomething = false;
            string tempB = "";
            string tempV = "";
            string tempH = "";
            File_MCD.MCfilept stn = drawArea.mcd.GetFilePoint(this.gSetStation.from);
            File_MCD.MCfilept po = drawArea.mcd.GetFilePoint(this.gObsnInput.ptno);
            if ((stn != null) && (po != null))
            {
                double b = 0, d = 0, tB = 0, tD = 0;
                double adB = 0, adH = 0, adV = 0;

                // b is the design bearing and tD the design horizontal distance from station to
                // target.
                JaltaRa.SurveyMaths.polar(po.east - stn.east, po.north - stn.north, ref b, ref tD);
                tB = gObsn.ha;
                // The observed bearing is shifted by 360 when the two lie on opposite sides of
                // 180, so the difference stays small. Design 350 and observed 10 give tB 370 and
                // adB -20; design 10 and observed 350 give tB -10 and adB 20.
                if ((b > 180) && (tB < 180))
                {
                    tB += 360;
                }
                if ((b < 180) && (tB > 180))
                {
                    tB -= 360;
                }
                adB = b - tB;
                // adH is the sideways offset at the design distance: tD 100 and adB of 1 degree
                // give about 1.745.
                adH = tD * Math.Tan(SurveyMaths.degtorad(adB));
                // coord writes the measured distance into d and a second value into b, and adV is
                // design minus measured distance. adB is then reused for the height difference:
                // target height minus station height, instrument height and b, plus the prism
                // height; it is 0 for a 2D setout.
                JaltaRa.SurveyMaths.coord(this.gObsn.va, this.gObsn.sd, ref d, ref b);
                d = Math.Abs(d);
                adV = tD - d;
                if (gObsnInput.observation2d == 0)
                {
                    adB = (po.height - (stn.height + this.gSetStation.instrumentHeight + b - this.gObsnInput.prismht));
                }
                else
                {
                    adB = 0;
                }
                // The sign picks the word: adH above 0 gives LEFT and below 0 RIGHT, adV above 0
                // FROM and below 0 TO, height above 0 UP and below 0 DOWN; a zero value shows
                // "***".
                if (SurveyMaths.iszero(adH))
                {
                    Base.Tools.StrCopy(ref tempB, "*** ");
                }
                else if (adH > 0)
                {
                    Base.Tools.StrCopy(ref tempB, ".  LEFT ");
                }
                else
                {
                    Base.Tools.StrCopy(ref tempB, "<- RIGHT ");
                }
                if (SurveyMaths.iszero(adV))
                {
                    Base.Tools.StrCopy(ref tempV, "*** ");
                }
                else if (adV > 0)
                {
                    Base.Tools.StrCopy(ref tempV, "FROM ");
                }
                else
                {
                    Base.Tools.StrCopy(ref tempV, "TO ");
                }
                if (gObsnInput.observation2d == 0)
                {
                    if (SurveyMaths.iszero(adB))
                    {
                        Base.Tools.StrCopy(ref tempH, "*** ");
                    }
                    else if (adB > 0)
                    {
                        Base.Tools.StrCopy(ref tempH, "UP ");
                    }
                    else
                    {
                        Base.Tools.StrCopy(ref tempH, "DOWN ");
                    }
                }
                // command2 joins each word with its magnitude in %6.3lf, so adH -1.745 gives "<-
                // RIGHT  1.745 ". The text is logged, shown on the status line and added to the
                // scroll text.
                Base.Tools.StrCopy(ref this.gObsnInput.command2, Base.Tools.MCsprintf(tempB, "%6.3lf", Math.Abs(adH), " "));
                Base.Tools.StrCat(ref this.gObsnInput.command2, Base.Tools.MCsprintf(tempV, "%6.3lf", Math.Abs(adV), " "));
                if (gObsnInput.observation2d == 0)
                {
                    Base.Tools.StrCat(ref this.gObsnInput.command2, Base.Tools.MCsprintf(tempH, "%6.3lf", Math.Abs(adB), ""));
                }

                drawArea.JobLogMng.WriteTabbedDateLine(this.gObsnInput.command2);
                drawArea.StatusMessage("", this.gObsnInput.command2);
                if (this.ValidInputForm())
                {
                    this.InputForm.SetExtraData("SetScrollText", new string[] { this.gObsnInput.command2, "" });
                }
                this.PostCommand(drawArea, "Start.Console.False");
                gotSomething = true;
            }
            return gotSomething;
        }

        private void StoreObservation(JaltaRa.DataRecorder.Observation localobsn, JaltaRa.SerialDataCommand sdCommand)
        {
            // Copies the reading and command status into gObsn only if the lock is obtained within
            // 300 ms; otherwise this reading is dropped without notice. An ha of exactly -1
            // without a cancel is recorded as a timeout.
            if(Monitor.TryEnter(gObsn, 300))
            {
                try
                {
                    this.gObsn.SetHaVaSd(localobsn);
                    this.gObsn.SaveCommandStatus(sdCommand);
                    if ((!this.gObsn.cancel) && SurveyMaths.isequal(this.gObsn.ha, -1))
                    {
                        this.gObsn.TimeOut = true;
                    }
                }
                finally
                {
                    Monitor.Exit(gObsn);
                }
            }
        }

        private void StoreObservation(JaltaRa.SerialDataCommand sdCommand)
        {
            // Same lock rule as the other overload, but only the command status is copied and ha,
            // va and sd in gObsn are left as they were.
            if (Monitor.TryEnter(gObsn, 300))
            {
                try
                {
                    this.gObsn.SaveCommandStatus(sdCommand);
                }
                finally
                {
                    Monitor.Exit(gObsn);
                }
            }
        }

        private void StoreRoverObservation(JaltaRa.SerialDataRoverCommand sdCommand)
        {
            double bearingA = 0;
            double distanceA = 0;
            double t = 0;
            double da = 0;
            double bd = 0;
            double d = 0;

            // Works only on a position newer than the last processed one. The first call after the
            // start fills slot 0; later calls put the newest position in slot 1 and measure from
            // the references in slot 0.
            if(ProcessGPSData("rover") && (this.gObsn.positionCount > this.gObsn.positionProcessedCount) )
            {
                int item = 0;
                if(!sdCommand.RoverStart)
                {
                    item = 1;
                }
                // From the third position on, the previous newest easting and northing become the
                // start of this step; on the second position, slot 0 still holds the start
                // position.
                if((item == 1) && (gObsn.positionCount > 2))
                {
                    sdCommand.Eastings[0] = sdCommand.Eastings[item];
                    sdCommand.Northings[0] = sdCommand.Northings[item];
                }
                sdCommand.Times[item] = DateTime.Now;
                sdCommand.Distances[item] = 0;
                sdCommand.Altitudes[item] = gObsn.heightGPS;
                sdCommand.Bearings[item] = sdCommand.Bearings[0];
                sdCommand.Eastings[item] = gObsn.eastGPS;
                sdCommand.Northings[item] = gObsn.northGPS;
                bool badBearing = false;
                var localObsn = new JaltaRa.DataRecorder.Observation();
                localObsn.roverReasonCode = '\0';
                if (!sdCommand.RoverStart)
                {
                    // Zero movement leaves the bearing as it was and sets badBearing, so a
                    // position that has not moved is queued only if a threshold fired or the queue
                    // is empty.
                    JaltaRa.SurveyMaths.polar(sdCommand.Eastings[1] - sdCommand.Eastings[0], sdCommand.Northings[1] - sdCommand.Northings[0], ref bearingA, ref distanceA);
                    sdCommand.Distances[item] = Math.Abs(distanceA);                    
                    if (!SurveyMaths.iszero(sdCommand.Distances[item]))
                    {
                        sdCommand.Bearings[item] = bearingA;                        
                    }
                    else
                    {
                        badBearing = true;               
                    }
                    // Ticks are 100-nanosecond units, so dividing by 1000.0 and then by
                    // TICKSPERSECONDS (10000) gives seconds scaled by 1/1000. For example, 2
                    // seconds is 20,000,000 ticks, which becomes t = 20000 here and elapsedSeconds
                    // grows by 2. The DeltaTime comparison below turns t into seconds the same
                    // way.
                    t = (sdCommand.Times[1].Ticks - sdCommand.Times[0].Ticks) / 1000.0;
                    da = Math.Abs(sdCommand.Altitudes[1] - sdCommand.Altitudes[0]);
                    d = sdCommand.Distances[1] + sdCommand.Distances[0];
                    bd = SurveyMaths.delta_brg_signed(sdCommand.Bearings[0], sdCommand.Bearings[1]);
                    sdCommand.elapsedSeconds += t / TICKSPERSECONDS;
                    int keepDistance = 1;

                    // The first threshold that matches sets the reason code, in the order time,
                    // altitude, distance, bearing. Each one moves the reference it measured from,
                    // and all four reset the reference time.
                    if ((localObsn.roverReasonCode == 0) && (sdCommand.DeltaTimeFlag && (t / TICKSPERSECONDS > sdCommand.DeltaTime)))
                    {
                        localObsn.roverReasonCode = 't';
                        sdCommand.Times[0] = sdCommand.Times[1];
                    }
                    if ((localObsn.roverReasonCode == 0) && (sdCommand.DeltaAltitudeFlag && (da > sdCommand.DeltaAltitude)))
                    {
                        localObsn.roverReasonCode = 'a';
                        sdCommand.Altitudes[0] = sdCommand.Altitudes[item];
                        sdCommand.Times[0] = sdCommand.Times[1];
                    }
                    // d is this step plus the distance carried in Distances[0]. With DeltaDistance
                    // 5 and 2 m steps, d runs 2, 4, 6 and fires at 6; Distances[0] is reset to 0
                    // and then gets this step's 2.
                    if ((localObsn.roverReasonCode == 0) && (sdCommand.DeltaDistanceFlag && ((d) > sdCommand.DeltaDistance)))
                    {
                        localObsn.roverReasonCode = 'd';
                        sdCommand.Times[0] = sdCommand.Times[1];
                        sdCommand.Distances[0] = 0;
                    }
                    // bd is the signed turn from the bearing at the last bearing trigger to this
                    // step's bearing; either direction beyond DeltaBearing fires.
                    if ((localObsn.roverReasonCode == 0) && (sdCommand.DeltaBearingFlag && (Math.Abs(bd) > sdCommand.DeltaBearing)))
                    {
                        localObsn.roverReasonCode = 'b';
                        sdCommand.Bearings[0] = sdCommand.Bearings[1];
                        sdCommand.Times[0] = sdCommand.Times[1];
                    }
                    if (keepDistance != 0)
                    {
                        sdCommand.Distances[0] += sdCommand.Distances[1];
                    }
                }
                localObsn.eastGPS = gObsn.eastGPS;
                localObsn.northGPS = gObsn.northGPS;
                localObsn.heightGPS = gObsn.heightGPS;
                if(!badBearing || (localObsn.roverReasonCode != 0) || gRoverData.Count == 0)
                {
                    if (Monitor.TryEnter(gRoverData, 600))
                    {
                        try
                        {
                            gRoverData.Add(localObsn);
                        }
                        finally
                        {
                            Monitor.Exit(gRoverData);
                        }
                    }
                }
                // Counted even when nothing is queued, so the same position is not processed
                // twice.
                this.gObsn.positionProcessedCount++;
            }
            // After the first call every later call measures against the stored references instead
            // of filling slot 0 again.
            sdCommand.RoverStart = false;            
        }

        private bool ProcessGPSData(string func)
        {
            char c = '\0';
            char cardinal = '\0';
            double e = 0;
            double n = 0;

            // The GPS fields are zeroed first, so a failed conversion returns false and leaves
            // zeros rather than the previous position. A good conversion copies the coordinates,
            // the height above mean sea level and the position count. "station" also records the
            // result as the station's GPS position, which the check distance step measures from.
            this.gObsn.eastGPS = 0;
            this.gObsn.northGPS = 0;
            this.gObsn.heightGPS = 0;
            if(this.gGPSData.ConvertGPSPosition(ref e, ref n, ref c, ref cardinal) > 0)
            {
                this.gObsn.positionCount = gGPSData.PositionCount;
                this.gObsn.eastGPS = e;
                this.gObsn.northGPS = n;
                this.gObsn.heightGPS = (float) this.gGPSData.position.altMSL;
                if(func == "station")
                {
                    this.gSetStation.eastGPS = this.gObsn.eastGPS;
                    this.gSetStation.northGPS = this.gObsn.northGPS;
                    this.gSetStation.heightGPS = this.gObsn.heightGPS;
                }
                return true;
            }
            return false;
        }

        private void ResetScanner()
        {
            // Clearing both arrays makes IsScannerReady false, so LoadScannerArray next builds a
            // window centred on ha 0 and va 90 from the typed values.
            for(int z = 0; z < this.scanAngles.Length; z++)
            {
                this.scanAngles[z] = 0;
            }
            for(int z = 0; z < this.scanData.Length; z++)
            {
                this.scanData[z] = 0;
            }
            if(this.ValidInputForm())
            {
                this.InputForm.SetExtraData("ClearScrollText");
            }
        }

        private bool SetScannerDetails(string command)
        {
            // TL30 stores the top-left corner angles and BR30 the bottom-right ones; the result
            // tells whether both corners are now known.
            if(command == "DtrSca_buttonObserveTL30")
            {
                this.scanAngles[0] = this.gObsn.ha;
                this.scanAngles[1] = this.gObsn.va;
            }
            else if(command == "DtrSca_buttonObserveBR30")
            {
                this.scanAngles[2] = this.gObsn.ha;
                this.scanAngles[3] = this.gObsn.va;
            }
            return this.IsScannerReady();
        }

        private bool IsScannerReady()
        {
            // Ready needs both corners; a corner is unset when both of its angles are zero.
            if((SurveyMaths.iszero(this.scanAngles[0]) && SurveyMaths.iszero(this.scanAngles[1])) || 
                (SurveyMaths.iszero(this.scanAngles[2]) && SurveyMaths.iszero(this.scanAngles[3])))
            {
                return false;
            }
            return true;
        }

        private void SaveScannerInput()
        {
            this.scanData[0] = this.gObsnInput.haScanDelta;
            this.scanData[1] = this.gObsnInput.haScanSteps;
            this.scanData[2] = this.gObsnInput.haScanAngle;
            this.scanData[3] = this.gObsnInput.vaScanDelta;
            this.scanData[4] = this.gObsnInput.vaScanSteps;
            this.scanData[5] = this.gObsnInput.vaScanAngle;
        }

        private void LoadScannerArray()
        {
            double tempHa;
            double tempVa;
            this.scannerPosition = 0;
            this.scannerShots.Clear();
            int ssh = (int) this.scanData[1];
            int ssv = (int) this.scanData[4];
            // Without both corners the window is centred on ha 0 and va 90. Delta 5 with 3 steps
            // gives a half width of 10, so ha corners 350 and 10; va delta 2 with 1 step gives 88
            // and 92.
            if (!this.IsScannerReady())
            {
                this.scanAngles[0] = 360 - (this.gObsnInput.haScanDelta * (this.gObsnInput.haScanSteps + 1) / 2);
                this.scanAngles[2] = this.gObsnInput.haScanDelta * (this.gObsnInput.haScanSteps + 1) / 2;
                this.scanAngles[1] = 90 - (this.gObsnInput.vaScanDelta * (this.gObsnInput.vaScanSteps + 1) / 2);
                this.scanAngles[3] = 90 + (this.gObsnInput.vaScanDelta * (this.gObsnInput.vaScanSteps + 1) / 2);
            }
            tempHa = this.scanAngles[0];
            tempVa = this.scanAngles[1];
            // Corners are swapped when needed so the scan runs from the left bearing and from the
            // smaller vertical angle.
            if (!SurveyMaths.degreesLeftOf(this.scanAngles[0],this.scanAngles[2]))
            {
                this.scanAngles[0] = this.scanAngles[2];
                this.scanAngles[2] = tempHa;
                tempHa = this.scanAngles[0];
            }
            if (this.scanAngles[1] > this.scanAngles[3])
            {
                this.scanAngles[1] = this.scanAngles[3];
                this.scanAngles[3] = tempVa;
                tempVa = this.scanAngles[1];
            }
            // Builds ssv + 1 rows, each holding the start and ssh + 1 steps, then adds the far
            // corner as a last shot. Corners ha 20 and 40, va 88 and 92, deltas 5 and 2, steps 3
            // and 1 give rows at va 88 and 90 with ha 20, 25, 30, 35, 40, then (40, 92): eleven
            // shots.
            for(int z = 0; z < (ssv + 1); z++)
            {
                this.scannerShots.Add(tempHa);
                this.scannerShots.Add(tempVa);
                for (int zz = 0; zz < (ssh + 1); zz++)
                {
                    tempHa = SurveyMaths.degrees(tempHa + this.gObsnInput.haScanDelta);
                    this.scannerShots.Add(tempHa);
                    this.scannerShots.Add(tempVa);
                }
                tempHa = this.scanAngles[0];
                tempVa = SurveyMaths.degrees(tempVa + this.gObsnInput.vaScanDelta);
            }
            this.scannerShots.Add(this.scanAngles[2]);
            this.scannerShots.Add(this.scanAngles[3]);
        }

        private bool UpdateScannerSteps(DrawAreaControl drawArea)
        {
            var ready = this.IsScannerReady();
            string[] display = new string[32];
            bool st = false;
            bool vt = false;
            // Without both corners it only suggests total angles for fields 3 and 6, and only when
            // an angle is blank and its step count is not zero.
            if (!ready)
            {
                if (this.ValidInputForm())
                {
                    this.InputForm.SetExtraData("SetScrollText", new string[] { ResourcesBase.PDN_Resources.GetString("mc.Scan.Window.Set"), "" });
                }
                if (SurveyMaths.iszero(this.gObsnInput.haScanAngle) && !SurveyMaths.iszero(this.gObsnInput.haScanSteps))
                {
                    var zt = this.gObsnInput.haScanDelta * (this.gObsnInput.haScanSteps + 1);
                    if (!SurveyMaths.iszero(zt))
                    {
                        display[2] = this.App.PgmSet.BearingText(zt);
                        st = true;
                    }
                }
                if (SurveyMaths.iszero(this.gObsnInput.vaScanAngle) && !SurveyMaths.iszero(this.gObsnInput.vaScanSteps))
                {
                    var vzt = this.gObsnInput.vaScanDelta * (this.gObsnInput.vaScanSteps + 1);
                    if (!SurveyMaths.iszero(vzt))
                    {
                        display[5] = this.App.PgmSet.BearingText(vzt);
                        vt = true;
                    }
                }
            }
            else
            {
                // With both corners set it finds which value changed. New steps recompute delta as
                // angle / steps; otherwise a new delta recomputes steps as the whole part of angle
                // / delta. Angle 20 with steps changed to 4 gives delta 5, and delta changed to 6
                // gives steps 3. When both change, the step count wins.
                if (SurveyMaths.iszero(scanData[0] - this.gObsnInput.haScanDelta) &&
                    SurveyMaths.iszero(scanData[1] - this.gObsnInput.haScanSteps) &&
                    SurveyMaths.iszero(scanData[2] - this.gObsnInput.haScanAngle))
                {
                    st = false;
                }
                else if(!SurveyMaths.iszero(scanData[1] - this.gObsnInput.haScanSteps) && this.gObsnInput.haScanSteps > 0)
                {
                    this.scanData[0] = this.gObsnInput.haScanDelta = this.gObsnInput.haScanAngle / this.gObsnInput.haScanSteps;
                    display[0] = this.App.PgmSet.BearingText(this.gObsnInput.haScanDelta);
                    st = true;
                    if (this.ValidInputForm())
                    {
                        this.InputForm.SetExtraData("SetScrollText", new string[] { ResourcesBase.PDN_Resources.GetString("mc.Scan.HA.Delta"), "" });
                    }
                }
                else if(!SurveyMaths.issamebearing(scanData[0] , this.gObsnInput.haScanDelta) &&
                    this.gObsnInput.haScanDelta > 0.00005)
                {
                    this.scanData[1] = this.gObsnInput.haScanSteps = (int) (this.gObsnInput.haScanAngle / this.gObsnInput.haScanDelta);
                    display[1] = this.App.PgmSet.IntegerText((uint) this.gObsnInput.haScanSteps);
                    st = true;
                    if (this.ValidInputForm())
                    {
                        this.InputForm.SetExtraData("SetScrollText", new string[] { ResourcesBase.PDN_Resources.GetString("mc.Scan.HA.Steps"), "" });
                    }
                }
                if (SurveyMaths.iszero(scanData[3] - this.gObsnInput.vaScanDelta) &&
                    SurveyMaths.iszero(scanData[4] - this.gObsnInput.vaScanSteps) &&
                    SurveyMaths.iszero(scanData[5] - this.gObsnInput.vaScanAngle))
                {
                    vt = false;
                }
                else if(!SurveyMaths.iszero(scanData[4] - this.gObsnInput.vaScanSteps) && this.gObsnInput.vaScanSteps > 0)
                {
                    this.scanData[3] = this.gObsnInput.vaScanDelta = this.gObsnInput.vaScanAngle / this.gObsnInput.vaScanSteps;
                    display[3] = this.App.PgmSet.BearingText(this.gObsnInput.vaScanDelta);
                    vt = true;
                }
                else if (!SurveyMaths.issamebearing(scanData[3] , this.gObsnInput.vaScanDelta) &&
                    this.gObsnInput.vaScanDelta > 0.00005)
                {
                    this.scanData[4] = this.gObsnInput.vaScanSteps = (int) (this.gObsnInput.vaScanAngle / this.gObsnInput.vaScanDelta);
                    display[4] = this.App.PgmSet.IntegerText((uint) this.gObsnInput.vaScanSteps);
                    vt = true;
                }
            }
            if (this.ValidInputForm())
            {
                if (st || vt)
                {
                    this.InputSetData(display, this.pagekey);
                    this.InputSetFocusToControl(false);
                }
                // Then it checks, in this order, for zero steps, zero deltas, and steps times
                // delta more than 1% over the angle; 3 steps of 6 against 20 gives 18 and passes.
                if(this.gObsnInput.haScanSteps < 1 || this.gObsnInput.vaScanSteps < 1)
                {
                    this.InputForm.SetExtraData("SetScrollText", new string[] { ResourcesBase.PDN_Resources.GetString("mc.Scan.Step.Zero"), "" });
                }
                else if(SurveyMaths.iszero(this.gObsnInput.haScanDelta) || SurveyMaths.iszero(this.gObsnInput.vaScanDelta))
                {
                    this.InputForm.SetExtraData("SetScrollText", new string[] { ResourcesBase.PDN_Resources.GetString("mc.Scan.Delta.Zero"), "" });
                }
                else if(this.gObsnInput.haScanSteps * this.gObsnInput.haScanDelta > this.gObsnInput.haScanAngle * 1.01)
                {
                    this.InputForm.SetExtraData("SetScrollText", new string[] { ResourcesBase.PDN_Resources.GetString("mc.Scan.HA.Range.Error"), "" });
                }
                else if(this.gObsnInput.vaScanSteps * this.gObsnInput.vaScanDelta > this.gObsnInput.vaScanAngle * 1.01)
                {
                    this.InputForm.SetExtraData("SetScrollText", new string[] { ResourcesBase.PDN_Resources.GetString("mc.Scan.VA.Range.Error"), "" });
                }
                else
                {
                    this.InputForm.SetExtraData("SetScrollText", new string[] { ResourcesBase.PDN_Resources.GetString("mc.Scan.Start"), "" });
                }
            }
            return ready;
        }

        private void writedatalog(int func, string text)
        {
            // Empty text is ignored except for func 20, which builds its own date record on
            // channel 2: the tag, the short date and hour:minute in two-wide fields, so 9:05 shows
            // as " 9: 5", then CR LF.
            if(string.IsNullOrEmpty(text) && func != 20)
            {
                return;
            }
            if(func == 20)
            {
                func = 2;
                text = "";
                var dt = System.DateTime.Now;
                Base.Tools.sprintf(ref text, "13NM %s %2d:%2d %c%c", dt.ToShortDateString(), dt.Hour,
                    dt.Minute, 13, 10);
            }
            if(this.ValidInputForm())
            {
                this.InputForm.SetExtraData("LogData", new string[] { func.ToString(), text});
            }
        }

        private void UpdateReceiveLog(LogMsgType type, string text)
        {
            // The enum value is the log channel, so warnings and errors land on channels 3 and 4.
            int func = (int)type;
            if(this.ValidInputForm())
            {
                this.InputForm.SetExtraData("LogData", new string[] { func.ToString(), text });
            }
        }

        private void ResetFormFunctions(string func)
        {
            // Sends the port state as invariant "True"/"False" text for open, manual mode and
            // manual close, plus the current function name; with no insMgr all four slots stay
            // null.
            var template = new string[4];
            if(insMgr != null)
            {
                template[0] = insMgr.IsOpen.ToString(CultureInfo.InvariantCulture);
                template[1] = insMgr.ManualMode.ToString(CultureInfo.InvariantCulture);
                template[2] = insMgr.ManualClose.ToString(CultureInfo.InvariantCulture);
                template[3] = func;
            }
            if(this.ValidInputForm())
            {
                this.InputForm.SetExtraData("LockFunctions", template);
            }
        }

        private void ShutDownSerialOperation(DrawAreaControl drawArea, bool cancel)
        {
            this.ShutDownSerialOperation(drawArea, cancel, null);
        }

        private void ShutDownSerialOperation(DrawAreaControl drawArea, bool cancel, string func)
        {
            // Called after errors and cancels as well as after normal ends. An error with no func
            // is passed to ClosePort as CancelCurrentOperation.
            if(this.gObsn.error && string.IsNullOrEmpty(func))
            {
                func = "CancelCurrentOperation";
            }
            this.ClosePort(func);
            this.EndReadTimer();

            if(gObsn.error)
            {
                drawArea.StatusMessage("mc.Serial.Timeout.Error.Text", "");
                // A short error reply gets a suffix chosen by its length: empty gets the nothing
                // message, under 3 characters the ack message, under 10 the small message, so "AB"
                // gets the ack one. CRs become spaces in the job log.
                if(string.IsNullOrEmpty(this.gObsn.command2))
                {
                    this.gObsn.command2 = ResourcesBase.PDN_Resources.GetString("mc.Serial.Error.Nothing");
                }
                else if(this.gObsn.command2.Length < 3)
                {
                    this.gObsn.command2 = this.gObsn.command2 + ResourcesBase.PDN_Resources.GetString("mc.Serial.Error.Ack");
                }
                else if (this.gObsn.command2.Length < 10)
                {
                    this.gObsn.command2 = this.gObsn.command2 + ResourcesBase.PDN_Resources.GetString("mc.Serial.Error.Small");
                }
                drawArea.JobLogMng.WriteTabbedDateLine(
                    ResourcesBase.PDN_Resources.GetStringCommon("Error") + ": " + this.gObsn.errortext + " " +
                    ResourcesBase.PDN_Resources.GetStringCommon("Data") + ": " + this.gObsn.command2.Replace('\r', ' '));
            }
            else if(cancel)
            {
                drawArea.StatusMessage("mc.Serial.Timeout.Cancel.Text", "");
            }

            if(this.ValidInputForm()) 
            {
                if(this.gObsn.stationSetup == '\0')
                {
                    this.ToggleStation(false, null);
                }
                // After an error or a cancel the raw exchange is logged and then cleared.
                if((this.gObsn.error | cancel))
                {
                    this.writedatalog(1, this.gObsn.commandSent);
                    this.writedatalog(0, this.gObsn.commandReceived);
                    this.gObsn.commandSent = "";
                    this.gObsn.commandReceived = "";
                }
            }
            // error is reset here, so a later shutdown does not report the same error again; any
            // func but "final" posts Start.Console.False.
            this.gObsn.error = false;
            if (func != "final")
            {
                this.PostCommand(drawArea, "Start.Console.False");
            }
        }

        private void StartSerialOperation(DrawAreaControl drawArea, string command)
        {
            // Any running worker is cancelled first. Outside manual mode the form functions are
            // refreshed, a status message prefixed "__BUSY__" is shown and the command goes to a
            // background worker. In manual mode, or for a "Manual" command, nothing is sent: a
            // station setup command marks the station set up and PerformCommandFinal finishes at
            // once.
            drawArea.Owner.SendCommand("CancelBackgroundWorker");
            if(!this.insMgr.ManualMode && !command.Contains("Manual"))
            {
                this.ResetFormFunctions(null);
                string text = string.Format(
                                ResourcesBase.PDN_Resources.GetString("mc.Serial.Wait.Text"),
                                insMgr.InstrumentKey, 
                                insMgr.Port);
                drawArea.StatusMessage("", "__BUSY__" + text.Replace('?', ' '));
                drawArea.Owner.StartBackgroupWorker(this, command);
            }
            else
            {
                if(command.StartsWith("DtrSta_buttonSetUp"))
                {
                    this.gObsn.stationSetup = '\x0001';
                    this.gSetStation.stationSetup = '\x0001';
                }
                this.PerformCommandFinal(drawArea, command, null);
            }
        }

        private void ToggleStation(bool stationsetup, string station)
        {
            // Keeps the stationSetup flag equal on gObsn, gObsnInput and gSetStation and locks
            // station editing on the form while a station is set up; the manual mode value goes
            // with each request.
            if (stationsetup)
            {
                this.InputForm.SetExtraData("AllowStationChanges", new string[] { "False", this.insMgr.ManualMode.ToString() });
                this.InputForm.SetExtraData("SetStationName", new string[2] { "True", station });
                this.gObsn.stationSetup = '\x0001';
                this.gObsnInput.stationSetup = '\x0001';
                this.gSetStation.stationSetup = '\x0001';
            }
            else
            {
                this.InputForm.SetExtraData("AllowStationChanges", new string[] { "True", this.insMgr.ManualMode.ToString() });
                this.InputForm.SetExtraData("SetStationName", new string[2] { "False", "" });
                gObsn.stationSetup = '\0';
                gObsnInput.stationSetup = '\0';
                gSetStation.stationSetup = '\0';
            }
        }

        private void StartReadTimer()
        {
            // The read and rover timers belong to the form, so these helpers only send start and
            // end requests when a form exists.
            if(this.ValidInputForm())
            {
                this.InputForm.SetExtraData("StartTimer");
            }
        }

        private void EndReadTimer()
        {
            if(this.ValidInputForm())
            {
                this.InputForm.SetExtraData("EndTimer");
            }
        }

        private void StartRoverTimer()
        {
            if(this.ValidInputForm())
            {
                this.InputForm.SetExtraData("StartRoverTimer");
            }
        }

        private void EndRoverTimer()
        {
            if (this.ValidInputForm())
            {
                this.InputForm.SetExtraData("EndRoverTimer");
            }
        }

        private void ClosePort(string func)
        {
            // Both timers stop and reading is switched off before the port closes, so a late tick
            // reads nothing. Any text insMgr returns is logged as a warning, and the form
            // functions are refreshed under func, or CancelCurrentOperation when func is null.
            this.EndReadTimer();
            this.EndRoverTimer();
            this.gReadPortTimer = false;
            string temp = this.insMgr.ClosePort(func);
            if(!string.IsNullOrEmpty(temp))
            {
                this.UpdateReceiveLog(LogMsgType.Warning, temp);
            }
            this.ResetFormFunctions(func == null ? "CancelCurrentOperation" : func);
        }

        private bool OpenPort(DrawAreaControl drawArea)
        {
            return this.OpenPort(drawArea, null, true);
        }

        private bool OpenPort(DrawAreaControl drawArea, string func)
        {
            return this.OpenPort(drawArea, func, true);
        }

        private bool OpenPort(DrawAreaControl drawArea, string func, bool showerror)
        {
            bool status = false;
            string settings = null;
            if(this.ValidInputForm())
            {
                // The scroll text is kept during an auto scan so the shot messages add up; every
                // other open clears it.
                if(string.IsNullOrEmpty(func) || !func.Contains("DtrSca_buttonObserveAuto"))
                {
                    this.InputForm.SetExtraData("ClearScrollText");
                }
                // Port settings come from the form's PortData. A returned message is logged as an
                // error on failure or a warning on success. Without a valid form nothing is opened
                // and the result is false.
                settings = this.InputForm.GetExtraData("PortData");
                string temp = this.insMgr.OpenPort(func, ref status, settings);
                if(!string.IsNullOrEmpty(temp))
                {
                    if(!status)
                    {
                        this.UpdateReceiveLog(LogMsgType.Error, temp);
                    }
                    else
                    {
                        this.UpdateReceiveLog(LogMsgType.Warning, temp);
                    }
                }
            }
            // Unless showerror is false, a failure also shows a message box.
            if(showerror && !status)
            {
                Base.MessageBox.Show(ResourcesBase.PDN_Resources.GetString("mc.Serial.Open.Error.Text") + " Port Settings.");
            }
            return status;
        }

        /// <summary>
        /// Create a new line with the appropriate guides.
        /// </summary>
        private void CreateNewLineTracker(bool killOld, DrawAreaControl drawArea, double[] coords, uint[] ptnos)
        {
            if(killOld)
            {
                this.TrackerReset(drawArea);
            }
            this.CurrentEntity = new DrawTools.DrawLine(drawArea, coords[0], coords[1], coords[2], coords[3]);
            // Point number 0 means no point, so the new uint[2] passed for computed positions
            // attaches none.
            if(ptnos[0] != 0)
            {
                this.CurrentEntity.SetPointNo(0, ptnos[0]);
            }
            if(ptnos[1] != 0)
            {
                this.CurrentEntity.SetPointNo(1, ptnos[1]);
            }
            this.CurrentEntity.Invalidate();
            this.CurrentEntity.AddNewGuideObject();
        }

        public override void TrackerReset(DrawAreaControl drawArea)
        {
            // Removes the current line and its guides; the refresh is only flagged here.
            this.DestroyCurrentEntity();
            drawArea.GuideMng.ClearGuideEntities();
            drawArea.ViewRefreshRequired = true;
        }

        public override void TrackerUpdate(DrawAreaControl drawArea, int handle, JaltaRa.PointD clickPoint, uint snapptno, bool select)
        {
            // The rubber-band line is always anchored to the station and backsight numbers.
            base.TrackerDrawLine(drawArea, handle, clickPoint, snapptno, select, this.gSetStation.from, this.gSetStation.topt);
        }

        #endregion

        public override void OnMouseUp(DrawAreaControl drawArea, Base.Drawing.MouseEventArgs e)
        {
            this.AllowToolPointerMouseActions = true;
            var winP = drawArea.BackTrackMouseD(e.Location);
            var p = new JaltaRa.PointI(e.Location);
            string[] display = new string[10] ;
            // On the station-style pages, step 1 picks the station and step 2 the backsight from
            // snapped points; each pick fills field CurrentStep and advances the step. On the
            // setout page step 6 picks the target without advancing. A handled pick turns off the
            // base pointer's mouse action before base.OnMouseUp runs.
            if (this.pagekey > -1)
            {
                this.SetCurrentEditControl(-1, true);
                FormEnums.DataRecorderFormPages stepped = (FormEnums.DataRecorderFormPages) pagekey;
                switch (stepped)
                {
                    case FormEnums.DataRecorderFormPages.RoverPage:
                    case FormEnums.DataRecorderFormPages.ScanPage:
                    case FormEnums.DataRecorderFormPages.CodesPage:
                    case FormEnums.DataRecorderFormPages.SettingsPage:
                    case FormEnums.DataRecorderFormPages.StationPage:
                        if ((CurrentStep == 1 || CurrentStep == 2))
                        {
                            var snapptno = SnapGuidePoint(drawArea, p, ref winP, false);
                            if (!this.BreakCurrentAction)
                            {
                                if (snapptno != 0)
                                {
                                    if (CurrentStep == 1)
                                    {
                                        // Picking a new station clears the old tracker line first.
                                        this.TrackerReset(drawArea);
                                        gSetStation.from = snapptno;
                                    }
                                    else
                                    {
                                        gSetStation.topt = snapptno;
                                    }
                                    display[CurrentStep - 1] = this.App.PgmSet.IntegerText(snapptno);
                                    this.NextStep();
                                    this.InputDataKey = CurrentStep;
                                    this.AllowToolPointerMouseActions = false;
                                }
                            }
                            else
                            {
                                this.AllowToolPointerMouseActions = false;
                            }
                        }
                        break;
                    case FormEnums.DataRecorderFormPages.SetoutPage:
                        if (CurrentStep == 6)
                        {
                            uint snapptno = SnapGuidePoint(drawArea, p, ref winP, false);
                            if (!this.BreakCurrentAction)
                            {
                                if (snapptno != 0)
                                {
                                    gObsnInput.ptno = snapptno;
                                    display[CurrentStep - 1] = this.App.PgmSet.IntegerText(snapptno);
                                    this.InputDataKey = CurrentStep;
                                    this.AllowToolPointerMouseActions = false;
                                }
                            }
                            else
                            {
                                this.AllowToolPointerMouseActions = false;
                            }
                        }
                        break;    
                }
            }
            if (this.ValidInputForm() && !this.BreakCurrentAction)
            {
                if (this.InputDataKey > -1)
                {
                    InputSetData(display, this.pagekey);
                    InputSetFocusToControl(InputDataKey, this.pagekey);
                }
                else
                {
                    this.InputSetFocusToControl(false);
                }
            }
            base.OnMouseUp(drawArea, e); 
        }

        public override void OnMouseMove(DrawAreaControl drawArea, Base.Drawing.MouseEventArgs e)
        {
            this.AllowToolPointerMouseActions = true;
            this.SetCursor(drawArea);
            var winP = drawArea.BackTrackMouseD(e.Location);
            var p = new JaltaRa.PointI(e.Location);
            if (this.pagekey > -1)
            {
                // CurrentStep follows the focused edit control. Step 1 snaps to points, step 2
                // draws a rubber-band line from the station, and step 6 on the setout page snaps
                // the target.
                CurrentStep = this.CurrentEditControl();      
                switch ((FormEnums.DataRecorderFormPages) pagekey)
                {
                    case FormEnums.DataRecorderFormPages.RoverPage:
                    case FormEnums.DataRecorderFormPages.ScanPage:
                    case FormEnums.DataRecorderFormPages.CodesPage:
                    case FormEnums.DataRecorderFormPages.SettingsPage:
                    case FormEnums.DataRecorderFormPages.StationPage:
                        if (CurrentStep == 1)
                        {
                            this.SnapPoint = SnapTypeAllowed.PointSnap;
                            this.SnapGuidePoint(drawArea, p, ref winP);
                            this.AllowToolPointerMouseActions = false;
                        }
                        else if (CurrentStep == 2)
                        {
                            this.SnapPoint = SnapTypeAllowed.PointSnap;
                            TrackerDrawLineMouseMove(drawArea, p, ref winP, this.gSetStation.from, this.gSetStation.topt);
                            this.AllowToolPointerMouseActions = false;
                        }
                        break;
                    case FormEnums.DataRecorderFormPages.SetoutPage:
                        if (CurrentStep == 6)
                        {
                            this.SnapPoint = SnapTypeAllowed.PointSnap;
                            this.SnapGuidePoint(drawArea, p, ref winP);
                            this.AllowToolPointerMouseActions = false;
                        }
                        break;
                    
                }
            }
            
            base.OnMouseMove(drawArea, e);
        }
    }
}
