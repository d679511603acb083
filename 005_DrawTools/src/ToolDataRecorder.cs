/*
 * Drives a surveying data-recorder form that works with a total station or an NMEA GPS device
 * through InstrumentManager. It turns the station, observation, setout, scanner, rover and logging
 * pages into station setups, measured observations and new drawing points. Form edits arrive at
 * GetInputData, which parses each page's fields into gSetStation, gObsnInput and gRoverInput;
 * buttons arrive as command strings at PerformCommand. Its case labels form stages: the plain name
 * opens the port and calls StartSerialOperation, the name with 20 appended talks to the device and
 * stores into gObsn under a lock, and the name with 30 appended reads gObsn back, closes the port
 * and fills the form, log and drawing. Scanning walks a precomputed list of angle pairs one shot
 * per pass, and rover mode queues GPS fixes in gRoverData for a timer to turn into points.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using System.Data;
using System.Globalization;
using System.Threading;

using JaltaRa;
using JaltaRa.DataRecorder;

using Base;
using Base.Drawing;

using File_MCD;

using ControlBase;

using ResourcesBase;
using DrawTools.App;
using GPS = JaltaRa.GPS;

namespace DrawTools
{
	/// <summary>
	/// All session state lives in instance fields, so one tool instance holds one station setup,
	/// one pending observation and one scan at a time. ToolStart creates the instrument manager and
	/// form, and ToolCancel tears them down.
	/// </summary>
	public class ToolDataRecorder : ToolPointer
	{
		public enum DataMode
		{
			Text = 0,
			Hex = 1
		}
		/// <summary>
		/// UpdateReceiveLog sends the integer value of this enum as the first entry of the LogData
		/// payload. writedatalog uses the same numbering directly: 0 for received text, 1 for sent
		/// text and 2 for timestamp records.
		/// </summary>
		public enum LogMsgType
		{
			Incoming = 0,
			Outgoing = 1,
			Normal = 2,
			Warning = 3,
			Error = 4,
			Help = 5
		}

		/// <summary>
		/// Index of the first slot in the data and coordinate arrays exchanged with the form.
		/// FromPointIndex + n addresses the field n places after it, e.g. FromPointIndex + 5 is the
		/// sixth field of a page.
		/// </summary>
		private const int FromPointIndex = 0;
		private const int ToPointIndex = 1;
		private const int FromPointHandle = 1;
		private const int ToPointHandle = 2;

		/// <summary>
		/// Holds the constructor's data string. ToolStart compares it with "JumpToPage7" to open
		/// the form on page 7.
		/// </summary>
		private string ex;

		/// <summary>
		/// Current station setup shared by every page: from and topt point numbers, station
		/// coordinates, backsight bearing and distance, instrument height, and stationSetup.
		/// stationSetup is '\x1' once a setup is in place and '\0' otherwise.
		/// </summary>
		private JaltaRa.DataRecorder.InstrumentSetup gSetStation = new InstrumentSetup();
		/// <summary>
		/// Latest result from the device. The stage-20 cases write it through StoreObservation
		/// under a Monitor lock, and the stage-30 cases read its angles, distances and its cancel,
		/// error and response flags.
		/// </summary>
		private JaltaRa.DataRecorder.Observation gObsn = new Observation();
		/// <summary>
		/// Values typed on the form, or copied from gObsn, that are sent to the device and used
		/// when points are created.
		/// </summary>
		private JaltaRa.DataRecorder.Observation gObsnInput = new Observation();
		/// <summary>
		/// Rover thresholds and display flags from the Rover page. DtrRov_buttonStart20 copies them
		/// into each rover command.
		/// </summary>
		private SerialDataRoverCommand gRoverInput = new SerialDataRoverCommand();
		/// <summary>
		/// GPS state filled by insMgr.GetGPSCommands and turned into east and north by
		/// ProcessGPSData.
		/// </summary>
		private GPS.GPSData gGPSData = new GPS.GPSData();

		/// <summary>
		/// Scan window corners: [0] and [1] are the horizontal and vertical angles of the top-left
		/// corner, and [2] and [3] those of the bottom-right corner. A corner whose two angles are
		/// both zero counts as unset.
		/// </summary>
		private double[] scanAngles = new double[4];
		/// <summary>
		/// Copy of the scanner fields in the order HA delta, HA steps, HA angle, VA delta, VA
		/// steps, VA angle. SaveScannerInput keeps it so that UpdateScannerSteps can tell which
		/// field the user changed.
		/// </summary>
		private double[] scanData = new double[6];
		
		/// <summary>
		/// Created in ToolStart and disposed in ToolCancel. Nearly every method calls through it,
		/// so it must exist between those two calls.
		/// </summary>
		private InstrumentManager insMgr;
		/// <summary>
		/// Gates ReadTimerTick, which reads incoming data only while this is true. btnOpenPort and
		/// a successful send set it, and ClosePort clears it.
		/// </summary>
		private bool gReadPortTimer = false;
		
		private PointEditorTool pointEditor;
		
		/// <summary>
		/// Rebuilt on every GetInputData call from the 04.HDVD.Entry switch. It decides whether the
		/// observation fields are read as HA/VA/SD or as HA/HD/VD.
		/// </summary>
		private ObservationType currentObservationType = ObservationType.Polar;
		/// <summary>
		/// Index of the next angle in scannerShots. It advances by two per shot, so scannerPosition
		/// / 2 is the number of shots already taken.
		/// </summary>
		private int scannerPosition = 0;
		/// <summary>
		/// Flat list of boxed doubles that alternate horizontal and vertical angle, one pair per
		/// scan shot. LoadScannerArray builds it.
		/// </summary>
		private ArrayList scannerShots = new ArrayList();

		/// <summary>
		/// Divisor that turns the tick difference, already divided by 1000 in
		/// StoreRoverObservation, into seconds.
		/// </summary>
		private const double TICKSPERSECONDS = 10000.000f;
		/// <summary>
		/// printf-style pattern for the numeric fields of the station record: left-justified in 16
		/// characters with three decimals.
		/// </summary>
		private const string sdr33format = "%-16.3lf";
		private string[] tbData = new string[6];
		/// <summary>
		/// Remembers which of the three tracking switches started the DtrTrack stages, because the
		/// command itself is renamed to DtrTrack.
		/// </summary>
		private string trackingCommand = "";
        /// <summary>
        /// Queue of rover observations. StoreRoverObservation appends to it, and the
        /// RoverProgressTimerTick and DtrRov_buttonStorePoint cases remove from it. Every access
        /// locks the list itself with Monitor.TryEnter.
        /// </summary>
        private ArrayList gRoverData = new ArrayList();

		/// <summary>
		/// Stores the data string for ToolStart and sets the step count and pointer menus. No
		/// instrument manager or form is created here.
		/// </summary>
		public ToolDataRecorder (AppManager Appin, string data, int type) : base(Appin, data, type)
		{
			Steps = 10;
			
			ex = data;
			ToolType = type;

			AllowObjectSelectionMenu = true;
			ShowPointerContextMenu = true;
		}

		/// <summary>
		/// Creates the instrument manager and the form only when no valid form exists, so
		/// restarting over a live form reuses both.
		/// </summary>
		public override void ToolStart (string func, DrawAreaControl drawArea)
		{
			base.ToolStart(func, drawArea);

			if (!ValidInputForm())
			{
				insMgr = new InstrumentManager(drawArea.Owner, App.PgmSet, -1, null);
                InputForm = drawArea.FormFactory.CreateForm(ToolType);
            }
			
			// Asks the form for its override list before ToolReStart, which reads
			// ExtrasOverrideList back to load the recorder settings.
			InputForm.SendCommand("InputForm.SetExtraOverrideList");
			ToolReStart("", drawArea);
			IsModal = false;

			if (ex == "JumpToPage7")
            {
                InputForm.SetExtraData("PageKeyOverride.7");
            }

			// Sends the page 0 override whenever no station setup is in place.
			if (gSetStation.stationSetup == '\0')
            {
				InputForm.SetExtraData("PageKeyOverride.0");
            }

			if (IsModal)
			{
                InputForm.ShowViewDialog (drawArea.Owner);
				return;
			}
			
            InputShow ();
			// Switches are registered only when none exist yet, so later starts do not add them
			// twice. ToggleSwitch hands the three tracking entries to PerformCommand, and there
			// they act as buttons.
			if (Switches.Count == 0) {
				AddFormSwitch(drawArea, "03.Auto.Collimation", false, true);
				AddFormSwitch(drawArea, "03.Start.Tracking", false, true);
				AddFormSwitch(drawArea, "03.Stop.Tracking", false, true);
				AddFormSwitch(drawArea, "04.HDVD.Entry");
				AddFormSwitch(drawArea, "05.Allow.Duplicate.Points");
				AddFormSwitch(drawArea, "05.Clear.Entries", false, true);
				AddFormSwitch(drawArea, "07.Auto.Store");
			}
            base.ToolSetFocus (drawArea);

			// Runs last, so the form is already shown when the user is asked about reusing the
			// previous station.
			SendCommand (drawArea, "CheckPreviousStation");
		}
		
		/// <summary>
		/// On each restart, reloads the data recorder settings from the form's override list and
		/// clears the scan window. Nothing happens without a valid form.
		/// </summary>
		public override void ToolReStart (string func, DrawAreaControl drawArea)
		{
			base.ToolReStart (func, drawArea);
			if (ValidInputForm()) {
				SetExtraKeyedData(InputForm.GetStringData("ExtrasOverrideList"));
				App.PgmSet.GetDataRecorderSettings.Load(extraKeyedDataList);
				ResetScanner();
			}
		}
		
		/// <summary>
		/// Teardown order matters here. ClosePort calls through insMgr, so it runs before insMgr is
		/// disposed and set to null. The rover queue is emptied so that no leftover fixes are
		/// stored after a later start.
		/// </summary>
		public override bool ToolCancel (DrawAreaControl drawArea)
		{
			TrackerReset(drawArea);

            gRoverData.Clear();
            ClosePort("final");

			insMgr.Dispose();
			insMgr = null;
			
	        DestroyInputForm ();
			drawArea.Owner.SendCommand("CancelBackgroundWorker");
	        return true;
		}

		/// <summary>
		/// Clears FocusOnError, then reports whether GetInputData accepted the page.
		/// </summary>
		public override bool InputChanged (DrawAreaControl drawArea, string[] data)
		{
			bool ok = false;

			FocusOnError = false;
			if (GetInputData(drawArea, data)) {
				ok = true;
			}

			return ok;
		}
		
		/// <summary>
		/// The page number is the last character of data[0], e.g. "Page3" gives 3, and TryParse
		/// leaves pagekey at 0 for a non-digit. The Logging page returns early, without clearing
		/// the scroll text or calling the base class.
		/// </summary>
		public override bool ClearInput (DrawAreaControl drawArea, string[] data)
		{
			string pagenumber = data[0].Substring(data[0].Length - 1);
			pagekey = 0;
			Int32.TryParse(pagenumber, out pagekey);			
			
			switch ((FormEnums.DataRecorderFormPages) pagekey)
            {
                case FormEnums.DataRecorderFormPages.Station:
		            ToggleStation(false, null);
                    break;

                // Zeroing point01 and point02 makes the next SetSetoutInfo see a new station/point
                // pair, and position true asks the device to reposition.
                case FormEnums.DataRecorderFormPages.Setout:
                    gObsnInput.point01 = 0;
                    gObsnInput.point02 = 0;
                    gObsnInput.position = true;
                    break;

                case FormEnums.DataRecorderFormPages.Scanner:
                    ResetScanner();
                    break;

                case FormEnums.DataRecorderFormPages.Logging:
                    if (ValidInputForm())
                    {
                        InputForm.SetExtraData("ClearLogData");
                    }
                    return true;
            }

			if (ValidInputForm()) {
				InputForm.SetExtraData("ClearScrollText");
			}
			return base.ClearInput (drawArea, data);
		}
		
		/// <summary>
		/// Reads the page's fields in order from data[1], advancing dataPosition once per field.
		/// Fields that are skipped or ignored must still be stepped over so later indexes stay
		/// aligned. Reaching the end sets dataPosition to 99 as a success marker. On an exception,
		/// dataPosition - 1 is the index of the field being read, because the increment happens
		/// before the parse call, and ToolError receives that index.
		/// </summary>
		public override bool GetInputData (DrawAreaControl drawArea, string[] data)
		{
			// Scratch flags for the Rover and Logging pages. Only the first four entries are used.
			bool[] flipFlag = new bool[9];
			bool ok = false;
			int dataPosition = 1;
            int id = 0;

			string pagenumber = data[0].Substring(data[0].Length - 1);
			
			bool oldInstrumentDisabled = gObsnInput.instrumentDisabled;

			try {
				if (ValidInputForm()) {
					if (GetSwitch("04.HDVD.Entry")) {
						currentObservationType = ObservationType.HDVD;
					} else {
						currentObservationType = ObservationType.Polar;
					}

					// Unlike TryParse in ClearInput, Parse throws on a non-digit. The catch turns
					// that into an error on field 0.
					pagekey = Int32.Parse(pagenumber);

					switch ((FormEnums.DataRecorderFormPages)pagekey) {
						case FormEnums.DataRecorderFormPages.Station:
							// Station page order: from point, backsight point, instrument height.
							gSetStation.from = PointValidation(drawArea, FromPointIndex, data[dataPosition++]);
							gSetStation.topt = PointValidation(drawArea, ToPointIndex, data[dataPosition++]);
							gSetStation.instrumentHeight = (float) App.PgmSet.DistanceValue(data[dataPosition++]);
							ok = TrackerDrawLineAtInput(drawArea, gSetStation.from, gSetStation.topt);
							break;

						case FormEnums.DataRecorderFormPages.Observation:
							gObsnInput.ObservationType = currentObservationType;
							gObsnInput.ha = App.PgmSet.BearingValue(data[dataPosition++]);
							// Polar entries read the vertical angle and the slope distance, and a
							// vertical angle of zero is replaced by 90. HDVD entries read the
							// horizontal and vertical distances and, in manual mode, mark the
							// observation as manual.
							if (gObsnInput.ObservationType == ObservationType.Polar) {
								gObsnInput.va = App.PgmSet.BearingValue(data[dataPosition++]);
								gObsnInput.sd = App.PgmSet.DistanceValue(data[dataPosition++]);
								if (SurveyMaths.iszero(gObsnInput.va)) {
									gObsnInput.va = 90.0f;
								}
							} else {
								gObsnInput.hd = App.PgmSet.DistanceValue(data[dataPosition++]);
								gObsnInput.vd = App.PgmSet.DistanceValue(data[dataPosition++]);
								if (insMgr.ManualMode) {
									gObsnInput.SetManual();
								}
							}
							gObsnInput.prismht = App.PgmSet.DistanceValue(data[dataPosition++]);
							gObsnInput.targetPointCode = data[dataPosition++];
							break;

						// Same fields as the Observation page, with the setout point number as the
						// last field.
						case FormEnums.DataRecorderFormPages.Setout:
							gObsnInput.ObservationType = currentObservationType;
							gObsnInput.ha = App.PgmSet.BearingValue(data[dataPosition++]);
							if (gObsnInput.ObservationType == ObservationType.Polar) {
								gObsnInput.va = App.PgmSet.BearingValue(data[dataPosition++]);
								gObsnInput.sd = App.PgmSet.DistanceValue(data[dataPosition++]);
								if (SurveyMaths.iszero(gObsnInput.va)) {
									gObsnInput.va = 90.0f;
								}
							} else {
								gObsnInput.hd = App.PgmSet.DistanceValue(data[dataPosition++]);
								gObsnInput.vd = App.PgmSet.DistanceValue(data[dataPosition++]);
								if (insMgr.ManualMode) {
									gObsnInput.SetManual();
								}
							}
							gObsnInput.prismht = App.PgmSet.DistanceValue(data[dataPosition++]);
							gObsnInput.targetPointCode = data[dataPosition++];
							gObsnInput.ptno = PointValidation(drawArea, FromPointIndex, data[dataPosition++]);
							break;

                        // Each of the four thresholds is a flag field followed by a value field.
                        // EnableControl is called with dataPosition already on the value field, so
                        // the flag enables or disables it. When the flag is off, the value is
                        // skipped but the index still advances. Layout: time at 1 and 2, distance
                        // at 3 and 4, altitude at 5 and 6, bearing at 7 and 8, then the code and
                        // three display flags.
                        case FormEnums.DataRecorderFormPages.Rover:
                            flipFlag[0] = CommonSettings.CurrentSettings.BooleanValue(data[dataPosition++]);
                            InputForm.EnableControl(dataPosition, pagekey, flipFlag[0]);
                            if (flipFlag[0])
                                gRoverInput.DeltaTime = App.PgmSet.NumberValue(data[dataPosition++]);
                            else
                                dataPosition++;
                            gRoverInput.DeltaTimeFlag = flipFlag[0];

                            flipFlag[1] = CommonSettings.CurrentSettings.BooleanValue(data[dataPosition++]);
                            InputForm.EnableControl(dataPosition, pagekey, flipFlag[1]);
                            if (flipFlag[1])
                                gRoverInput.DeltaDistance = App.PgmSet.DistanceValue(data[dataPosition++]);
                            else
                                dataPosition++;
                            gRoverInput.DeltaDistanceFlag = flipFlag[1];

                            flipFlag[2] = CommonSettings.CurrentSettings.BooleanValue(data[dataPosition++]);
                            InputForm.EnableControl(dataPosition, pagekey, flipFlag[2]);
                            if (flipFlag[2])
                                gRoverInput.DeltaAltitude = App.PgmSet.DistanceValue(data[dataPosition++]);
                            else
                                dataPosition++;
                            gRoverInput.DeltaAltitudeFlag = flipFlag[2];

                            flipFlag[3] = CommonSettings.CurrentSettings.BooleanValue(data[dataPosition++]);
                            InputForm.EnableControl(dataPosition, pagekey, flipFlag[3]);
                            if (flipFlag[3])
                                gRoverInput.DeltaBearing = App.PgmSet.DistanceValue(data[dataPosition++]);
                            else
                                dataPosition++;
                            gRoverInput.DeltaBearingFlag = flipFlag[3];

                            gRoverInput.Code = data[dataPosition++];
                            gRoverInput.ShowDistance = CommonSettings.CurrentSettings.BooleanValue(data[dataPosition++]);
                            gRoverInput.ShowBearing = CommonSettings.CurrentSettings.BooleanValue(data[dataPosition++]);
                            gRoverInput.ShowSpeed = CommonSettings.CurrentSettings.BooleanValue(data[dataPosition++]);
                            break;

                        // SaveScannerInput runs before the fields are read, so scanData holds the
                        // old values for UpdateScannerSteps to compare against. It runs again
                        // afterwards to keep any delta or step count that was recomputed.
                        case FormEnums.DataRecorderFormPages.Scanner:
							SaveScannerInput();
							gObsnInput.haScanDelta = App.PgmSet.BearingValue(data[dataPosition++]);
							gObsnInput.haScanSteps = App.PgmSet.NumberValue(data[dataPosition++]);
							gObsnInput.haScanAngle = App.PgmSet.BearingValue(data[dataPosition++]);
							gObsnInput.vaScanDelta = App.PgmSet.BearingValue(data[dataPosition++]);
							gObsnInput.vaScanSteps = App.PgmSet.NumberValue(data[dataPosition++]);
							gObsnInput.vaScanAngle = App.PgmSet.BearingValue(data[dataPosition++]);
							gObsnInput.targetPointCode = data[dataPosition++];
							UpdateScannerSteps (drawArea);
							SaveScannerInput();
							break;

						// The first eight Logging fields are stepped over without use. The ninth
						// must lie between 0 and 6000, or a range error is raised for that field.
						case FormEnums.DataRecorderFormPages.Logging:
							_ = data[dataPosition++];
							_ = data[dataPosition++];
							_ = data[dataPosition++];
							_ = data[dataPosition++];
							_ = data[dataPosition++];
							_ = data[dataPosition++];
							_ = data[dataPosition++];
							_ = data[dataPosition++];
							id = App.PgmSet.IntegerValue(data[dataPosition++]);
							if (id < 0 || id > 6000) {
								throw new Exception (PDN_Resources.GetString("mc.Error.Range"));
                            }
                            flipFlag[0] = CommonSettings.CurrentSettings.BooleanValue(data[dataPosition++]);
							flipFlag[1] = CommonSettings.CurrentSettings.BooleanValue(data[dataPosition++]);
							flipFlag[2] = CommonSettings.CurrentSettings.BooleanValue(data[dataPosition++]);
							gObsnInput.dataToSend = data[dataPosition++];
							gObsnInput.instrumentDisabled = CommonSettings.CurrentSettings.BooleanValue(data[dataPosition++]);
							break;
					}
					dataPosition = 99;
				}
			} catch (Exception ex) {
				// pagekey holds the page parsed in this call if Parse got that far; otherwise it
				// keeps the value from an earlier call.
				ToolError(dataPosition-1, ex.Message, pagekey);
			} finally {
				// These side effects run only for a fully read page. The instrument is toggled
				// only when its disabled flag changed, and the station controls are locked or
				// unlocked to match gObsn.stationSetup.
				if (dataPosition >= 99) {
					ok = true;
				}
				if (ok) {
					if (oldInstrumentDisabled != gObsnInput.instrumentDisabled) {
						insMgr.ToggleInstrument(gObsnInput.instrumentDisabled);
					}
					ToggleStation(gObsn.stationSetup == '\x1', gSetStation.from.ToString());
				}
			}

			return ok;
		}
		
		/// <summary>
		/// LastCommand from the form chooses between running a button command and saving the
		/// settings, and empty or "null" means no command. DtrSta_buttonNew is allowed even when
		/// GetInputData rejects the page, so a new station can always be started.
		/// </summary>
		public override bool NewEntity (DrawAreaControl drawArea, string[] data)
		{
			bool ok = false;
			
			string command = InputForm.GetExtraData("LastCommand");
			if (GetInputData(drawArea, data) || command == "DtrSta_buttonNew") {
                if (ValidInputForm())
                {
                    if (!string.IsNullOrEmpty(command) && command != "null")
                    {
                        ok = PerformCommand(drawArea, command, null);
                        if (ok)
                        {
                            drawArea.ViewRefresh();
                        }
                    }
                    else
                    {
                        // Save path: writes the helper options, copies the form's extras list into
                        // the data recorder settings and, for a Store request, closes the form.
                        bool postSaveConfig = data[0].Contains("ApplyProfile");

                        InputForm.SendCommand("InputForm.SaveHelperOptions");
                        try
                        {
                            // The document's dirty flag is captured first and cleared again
                            // afterwards if it was clean, so saving recorder settings does not
                            // mark the drawing as changed.
                            bool dirtyFlag = drawArea.DocMng.Dirty;
                            if (ValidInputForm())
                            {
                                SetExtraKeyedData(InputForm.GetStringData("UserControlFormManagerExtrasList"));
                                App.PgmSet.GetDataRecorderSettings.Update(extraKeyedDataList);
                                if (data[0].Contains("Store"))
                                {
                                    InputForm.SendCommand("InputForm.InternalFlag.True");
                                    InputForm.Close();
                                    drawArea.ViewRefresh();
                                }
                            }
                            if (!dirtyFlag)
                            {
                                drawArea.Owner.SendCommand("SetDirty.False");
                            }

                            if (postSaveConfig)
                            {
                                drawArea.PostCommand("Save.Config.Current", 50);
                            }

                            ok = true;
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                            ok = false;

                        }

                        if (ok)
                        {
                            InputSetStoreComplete(true);
                            drawArea.ReDrawAll();
                        }
                    }
                }
            }
			return ok;
		}
		
		/// <summary>
		/// Context-selection strings go straight to the base class. Other text is tried as a
		/// command first. It is toggled, with InternalFlag cleared, only when PerformCommand
		/// returns false and the text is a registered switch. Most command cases leave ok true, so
		/// only unmatched text such as 04.HDVD.Entry reaches the toggle.
		/// </summary>
		public override bool ToggleSwitch (DrawAreaControl drawArea, string data)
		{
			bool ok = false;

            if (Utility.ContextSelectionString(data))
            {
                ok = base.ToggleSwitch(drawArea, data);
            }
            else if (!PerformCommand(drawArea, data, null))
            {
                if (Switches.ContainsKey(data))
                {
                    InternalFlag = false;
                    ok = base.ToggleSwitch(drawArea, data);
                }
            }

            return ok;
		}
		
		/// <summary>
		/// ok starts true, and only the default case, ReadTimerTick and the store and scan cases
		/// change it. A true result therefore means the command was recognised, not that it
		/// succeeded. A case that sets focusKey may also fill data, a ten-slot array of field texts
		/// in page order, and both are pushed to the current page after the switch.
		/// </summary>
		public bool PerformCommand(DrawAreaControl drawArea, string command, object sender)
        {
			bool ok = true;
			int ret = 0;
			string text = "";
			double brg = 0;
			double dst = 0;
			string[] data = null;
			int focusKey = -1;
			
			CommonSettings.CurrentSettings p = App.PgmSet;

			// The three tracking switches share one flow: the switch name is kept in
			// trackingCommand and the command becomes DtrTrack.
			if ((command == "03.Auto.Collimation") || (command == "03.Start.Tracking") || (command == "03.Stop.Tracking" )) {
				trackingCommand = command;
				command = "DtrTrack";
				ok = true;
			}

			SerialDataCommand sdCommand;
			Observation obsn;
			switch (command) {
				// A station setup needs both file points (SetStationInfo) and an open port.
				// SendStationCommands returning 1 counts as success. When the command asks for no
				// prompt, Manual is appended, so StartSerialOperation skips the background worker
				// and finishes at once. Any other result shuts the port down as cancelled.
				case "DtrSta_buttonSetUp":
					if (SetStationInfo(drawArea) && OpenPort(drawArea)) {
						sdCommand = insMgr.GetSerialDataCommand('\0');
						sdCommand.brg = gSetStation.bs;
						sdCommand.instrumentHeight = gSetStation.instrumentHeight;
						sdCommand.observation2d = gSetStation.observation2d;
						ret = insMgr.SendStationCommands(sdCommand, "alert", sender);
						if (ret == 1) {
							if (sdCommand.PromptNo) {
								command += "Manual";
							}
							StartSerialOperation(drawArea, command);
							break;
						}
						ShutDownSerialOperation(drawArea, true);
					} else {
						focusKey = 1;
						ShutDownSerialOperation(drawArea, false);
					}
					break;
				
				// Stage 20 of setup. NMEA devices return a GPS fix tagged station, and other
				// devices are sent the station commands. A return of 0 marks the command as
				// failed, and only the command status is stored in gObsn.
				case "DtrSta_buttonSetUp20":
					sdCommand = insMgr.GetSerialDataCommand('\0');
					sdCommand.brg = gSetStation.bs;
					sdCommand.instrumentHeight = gSetStation.instrumentHeight;
					sdCommand.observation2d = gSetStation.observation2d;
					if (insMgr.IsNMEADevice)
                    {
						ret = insMgr.GetGPSCommands(gGPSData, sdCommand, "station", sender);
					} else {
 						ret = insMgr.SendStationCommands(sdCommand, "send", sender);
					}
					sdCommand.Error = (ret == 0);
					StoreObservation(sdCommand);
					break;
				
				// Stage 30 of setup; gObsn.cancel aborts with an invalid-response message. After
				// PerformCommandFinal, a good response copies the setup flag to gSetStation. For
				// NMEA devices, the station's GPS fix is compared with its file coordinates, and
				// the bearing and distance of that difference are logged.
				case "DtrSta_buttonSetUp30":
					if (gObsn.cancel)
                    {
						ShutDownSerialOperation(drawArea, gObsn.cancel);

						InputForm.SetExtraData("SetScrollText", new string[2]{ "Invalid Response...", ""});
						break;
					}

					PerformCommandFinal(drawArea, command, sender);

					if (gObsn.datetimestamp == 1)
                    {
						writedatalog (20, text);
					}
					
					if (gObsn.responseok)
                    {
						gSetStation.stationSetup = gObsn.stationSetup;

                        if (insMgr.IsNMEADevice)
                        {
                            if (gGPSData.GetPositionData("setup") && ProcessGPSData("station"))
                            {
                                SurveyMaths.polar(gSetStation.eastGPS - gSetStation.e, gSetStation.northGPS - gSetStation.n, ref brg, ref dst);
                                text = string.Format(PDN_Resources.GetString("mc.Query.Line.Log10.Text"), p.IntegerText(gSetStation.from) + "/" + "GPS-DELTA", p.BearingText(brg), p.DistanceText(dst));
                                text += " (DR)";
                                drawArea.JobLogMng.WriteTabbedDateLine(text);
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
                        SendCommand(drawArea, "Start.Console.False");
					}
					
					// The station record is built and logged as sent data whether or not the
					// response was good. It holds 02IC, the station number in 16 zero-padded
					// digits, east and north in EastFirst order, the height and instrument height,
					// then the station number again and CRLF.
					Tools.StrCopy(ref text, Tools.MCsprintf("02IC", "%016u", gSetStation.from, ""));
					if (p.EastFirst) {
						Tools.StrCat(ref text, Tools.MCsprintf("", sdr33format, gSetStation.e, ""));
						Tools.StrCat(ref text, Tools.MCsprintf("", sdr33format, gSetStation.n, ""));
					} else {
						Tools.StrCat(ref text, Tools.MCsprintf("", sdr33format, gSetStation.n, ""));
						Tools.StrCat(ref text, Tools.MCsprintf("", sdr33format, gSetStation.e, ""));
					}
					Tools.StrCat(ref text, Tools.MCsprintf("", sdr33format, gSetStation.h, ""));
					Tools.StrCat(ref text, Tools.MCsprintf("", sdr33format, gSetStation.instrumentHeight, ""));
					Tools.StrCat(ref text, Tools.MCsprintf("", "%-16u", gSetStation.from, "\r\n"));
					writedatalog (1, text);
					break;
				
				case "DtrSta_buttonCheckDistance":
                    if (OpenPort(drawArea))
                    {
						StartSerialOperation(drawArea, command);
					}
                    else
                    {
						ShutDownSerialOperation(drawArea, false);
					}
					break;
				
				case "DtrSta_buttonCheckDistance20":
					obsn = new Observation();
					sdCommand = insMgr.GetSerialDataCommand(gObsn.stationSetup);
                    if (insMgr.IsNMEADevice)
                    {
                        insMgr.GetGPSCommands(gGPSData, sdCommand, "", sender);
                    }
                    else
                    {
                        obsn.ha = insMgr.GetObservationLine(sdCommand, ref obsn.va, ref obsn.sd, sender);
                    }
                    StoreObservation(obsn, sdCommand);
                    break;
				
				// Measures the backsight again. For NMEA devices, dst is the distance between the
				// station's GPS fix and the current fix, and it stays 0 if the fix fails.
				// Otherwise the angles go through SurveyMaths.decdg, the distance is converted
				// from user units, and coord resolves the slope distance by the vertical angle.
				// chkdst = bsdst - |dst|, e.g. a 100.000 backsight measured as 99.985 gives 0.015.
				case "DtrSta_buttonCheckDistance30":
					if (gObsn.cancel)
                    {
						ShutDownSerialOperation(drawArea, gObsn.cancel);
						break;
					}

					PerformCommandFinal(drawArea, command, sender);
                    if (insMgr.IsNMEADevice)
                    {
                        if (gGPSData.GetPositionData("checkdistance") && ProcessGPSData("checkdistance"))
                        {
                            SurveyMaths.polar(gObsn.eastGPS - gSetStation.eastGPS, gObsn.northGPS - gSetStation.northGPS, ref brg, ref dst);
                        }
                    }
                    else
                    {
                        gObsn.SetHaVaSd(SurveyMaths.decdg(gObsn.ha), SurveyMaths.decdg(gObsn.va), p.ConvertDistanceFromUser(gObsn.sd));
                        SurveyMaths.coord(gObsn.va, gObsn.sd, ref dst, ref brg);
                    }
                    dst = Math.Abs(dst);
                    gSetStation.chkdst = gSetStation.bsdst - dst;

					text = string.Format(PDN_Resources.GetString("mc.Query.Line.Log10.Text"), p.IntegerText(gSetStation.from) + "/" + p.IntegerText(gSetStation.topt), p.BearingText(brg), p.DistanceText(dst));
                    text += " (DR)";
                    drawArea.JobLogMng.WriteTabbedDateLine(text);

					text = string.Format(PDN_Resources.GetString("mc.Serial.Check.Distance.Text"), p.DistanceText(gSetStation.chkdst));
					drawArea.JobLogMng.WriteTabbedDateLine(text);
					drawArea.StatusMessage("", text.Replace('?',' '));
					if (ValidInputForm()) {
						InputForm.SetExtraData("SetScrollText", new string[2] { text.Replace('?',' '), "" });
					}
					
					SendCommand(drawArea, "Start.Console.False");
					break;

				case "DtrSta_buttonGetHeight":
                    if (OpenPort(drawArea))
                    {
	 					StartSerialOperation(drawArea, command);
					} else {
						ShutDownSerialOperation(drawArea, gObsn.cancel);
					}
					break;
				
				case "DtrSta_buttonGetHeight20":
					obsn = new Observation();
					sdCommand = insMgr.GetSerialDataCommand(gObsn.stationSetup);
					// The instrument height comes back in the ha field of the observation.
					obsn.ha = insMgr.GetInstrumentHeightLine(sdCommand, sender);
					StoreObservation(obsn, sdCommand);
					break;
				
				case "DtrSta_buttonGetHeight30":
					if (gObsn.cancel) {
						ShutDownSerialOperation(drawArea, gObsn.cancel);
						break;
					}

					PerformCommandFinal(drawArea, command, sender);
					text = PDN_Resources.GetString("mc.Serial.Get.Instrument.Height.Text");
					drawArea.JobLogMng.WriteTabbedDateLine(text);
					drawArea.StatusMessage("", text.Replace('?',' '));
					SendCommand(drawArea, "Start.Console.False");
					// focusKey 3 puts the height in data[2], the third Station field, which
					// GetInputData reads as the instrument height.
					data = new string[10];
					focusKey = FromPointIndex + 3;
					data[focusKey-1] = p.NumberText(gObsn.ha);
					break;

                // First stage for observations and scanner corners: nothing is sent unless the
                // port opens.
                case "DtrObs_buttonObserve":
				case "DtrObs_buttonNewBearing":
				case "DtrObs_buttonNewDistance":
				case "DtrSca_buttonObserveTL":
				case "DtrSca_buttonObserveBR":
					if (!OpenPort(drawArea)) {
						break;
					}
					StartSerialOperation(drawArea, command);
					break;
				
				// Stage 20 shared by observations, setout and scan shots. It reads one observation
				// line (HA, with VA and SD by reference) or one GPS fix. StoreObservation flags a
				// timeout when HA comes back as -1.
				case "DtrObs_buttonObserve20":
				case "DtrObs_buttonNewBearing20":
				case "DtrObs_buttonNewDistance20":
				case "DtrSet_buttonObserve3020":
				case "DtrSca_buttonObserve3020":
				case "DtrSca_buttonObserveAuto3020":
				case "DtrSca_buttonObserveTL20":
				case "DtrSca_buttonObserveBR20":
					obsn = new Observation();
					sdCommand = insMgr.GetSerialDataCommand(gObsn.stationSetup);

                    if (insMgr.IsNMEADevice)
                    {
                        insMgr.GetGPSCommands(gGPSData, sdCommand, "", sender);
                    }
                    else
                    {
                        obsn.ha = insMgr.GetObservationLine(sdCommand, ref obsn.va, ref obsn.sd, sender);
                    }
                    StoreObservation(obsn, sdCommand);
					break;

				// Stage 30 shared by the same commands. Each branch below is chosen by the exact
				// command name.
				case "DtrObs_buttonObserve30":
				case "DtrObs_buttonNewBearing30":
				case "DtrObs_buttonNewDistance30":
				case "DtrSet_buttonObserve3030":
				case "DtrSca_buttonObserve3030":
				case "DtrSca_buttonObserveAuto3030":
				case "DtrSca_buttonObserveTL30":
				case "DtrSca_buttonObserveBR30":
					if (gObsn.cancel) {
						ShutDownSerialOperation(drawArea, gObsn.cancel, "CommandFinal");
						break;
					}

					PerformCommandFinal(drawArea, command, sender);

                    // A GPS fix becomes an observation from the station: bearing and distance from
                    // the station's file coordinates to the fix, a vertical angle of 90, then
                    // HD/VD from the k factors. A failed fix renames the command to error so that
                    // none of the named branches below match. In manual mode, gObsn is used as
                    // already stored.
                    if (insMgr.IsNMEADevice && !insMgr.ManualMode)
                    {
                        if (gGPSData.GetPositionData("observe") && ProcessGPSData("observe"))
                        {
						    SurveyMaths.polar(gObsn.eastGPS - gSetStation.e, gObsn.northGPS - gSetStation.n, ref brg, ref dst);
						    gObsn.SetHaVaSd(brg, 90, dst);
                            gObsn.SetHDVD(p.GetFieldSettings.Getkfactors());
                        }
						else
						{
							command = "error";
						}
					}
                    else if (!insMgr.ManualMode)
                    {
                        gObsn.SetHaVaSd(SurveyMaths.decdg(gObsn.ha), SurveyMaths.decdg(gObsn.va), p.ConvertDistanceFromUser(gObsn.sd));
                        gObsn.SetHDVD(p.GetFieldSettings.Getkfactors());
                    }

                    data = new string[10];
					focusKey = FromPointIndex + 4;

					// On a timeout the message is shown, with the shot number added during a scan,
					// e.g. scannerPosition 6 gives Shot: 3. The scan then moves on to the next
					// shot instead of stopping.
					if (gObsn.TimeOut) {
                        text = PDN_Resources.GetString("mc.Serial.Timeout");
                        if (command == "DtrSca_buttonObserve3030" || command == "DtrSca_buttonObserveAuto3030")
                        {
                            text += " Shot: " + (scannerPosition / 2).ToString();
                        }
						
                        if (ValidInputForm())
                        {
							InputForm.SetExtraData("SetScrollText", new string[2]{text, ""});
						}
						if (command == "DtrSca_buttonObserve3030" || command == "DtrSca_buttonObserveAuto3030")
                        {
							SendCommand(drawArea, "DtrSca_buttonObserveAuto");
						}
						break;
					}

					// data[0..2] follow the Observation page order: HA, then VA and SD for polar,
					// or HD and VD for HDVD. Focus moves to field 5.
					if (command == "DtrObs_buttonObserve30") {
						focusKey = FromPointIndex + 5;
						data[0] = p.BearingText(gObsn.ha);
						if (gObsnInput.ObservationType == ObservationType.Polar) {
							data[1] = p.BearingText(gObsn.va);
							data[2] = p.CoordinateFixedText(gObsn.sd);
						} else if (gObsnInput.ObservationType == ObservationType.HDVD) {
							data[1] = p.CoordinateFixedText(gObsn.hd);
							data[2] = p.CoordinateFixedText(gObsn.vd);
						}
						SetObservationInfo(drawArea);
						break;
					}

					if (command == "DtrObs_buttonNewBearing30") {
						data[0] = p.BearingText(gObsn.ha);
						drawArea.StatusMessage("mc.Serial.Observe.Done.Text", PDN_Resources.GetString("mc.Serial.Observe.Done.BearingFrom.Text"));
						break;
					}

					// Polar updates only SD in data[2], and HDVD updates only HD in data[1].
					if (command == "DtrObs_buttonNewDistance30") {
						if (gObsnInput.ObservationType == ObservationType.Polar) {
							data[2] = p.CoordinateFixedText(gObsn.sd);
						} else if (gObsnInput.ObservationType == ObservationType.HDVD) {
							data[1] = p.CoordinateFixedText(gObsn.hd);
						}
						drawArea.StatusMessage("mc.Serial.Observe.Done.Text", PDN_Resources.GetString("mc.Serial.Observe.Done.Distance.Text"));
						break;
					}

					// Manual mode copies the typed values into gObsn; otherwise the measured
					// values are shown. SetSetoutFinalInfo then works out the left/right, to/from
					// and up/down directions.
					if (command == "DtrSet_buttonObserve3030") {
						if (insMgr.ManualMode) {
							focusKey = 1;
							gObsn.SetHaVaSd(gObsnInput);
							gObsn.SetHdVd(gObsnInput);
						} else {
							focusKey = FromPointIndex + 5;
							data[0] = p.BearingText(gObsn.ha);
							if (gObsnInput.ObservationType == ObservationType.Polar) {
								data[1] = p.BearingText(gObsn.va);
								data[2] = p.CoordinateFixedText(gObsn.sd);
							} else if (gObsnInput.ObservationType == ObservationType.HDVD) {
								data[1] = p.CoordinateFixedText(gObsn.hd);
								data[2] = p.CoordinateFixedText(gObsn.vd);
							}
						}
						SetSetoutFinalInfo(drawArea);
						break;
					}
					
					// Each corner shot stores its angles. Once both corners are set, the signed
					// differences from top-left to bottom-right go into the HA and VA angle
					// fields, data[2] and data[5] in Scanner page order.
					if (command == "DtrSca_buttonObserveBR30" || command == "DtrSca_buttonObserveTL30") {
						if (!SetScannerDetails(command)) {
							break;
						}
						double haDelta = SurveyMaths.delta_brg_signed(scanAngles[0], scanAngles[2]);
						double vaDelta = SurveyMaths.delta_brg_signed(scanAngles[1], scanAngles[3]);
						focusKey = 1;
						data[FromPointIndex + 2] = p.BearingText(haDelta);
						data[FromPointIndex + 5] = p.BearingText(vaDelta);
						drawArea.StatusMessage("mc.Scan.Delta.Angle.Set");
						InputForm.SetExtraData("SetScrollText", new string[2] {PDN_Resources.GetString("mc.Scan.Delta.Angle.Set"), ""});
						break;
					}
					
					// A scan shot becomes a new point: the measured angles and distances are
					// copied into gObsnInput as a polar observation. DtrSca_buttonObserveAuto is
					// then sent to take the next shot, even if no point was created.
					if (command == "DtrSca_buttonObserve3030" || command == "DtrSca_buttonObserveAuto3030") {
						gObsnInput.SetHaVaSd(gObsn);
						gObsnInput.SetHdVd(gObsn);
						gObsnInput.ObservationType = ObservationType.Polar;
						long currentLayerID = drawArea.ActiveLayerID();
						PointDuplicates scanDup = new PointDuplicates();
						scanDup.CurrentLayerid = currentLayerID;
						scanDup.AllowDuplicates = GetSwitch("05.Allow.Duplicate.Points");
						scanDup.LoadCodes = true;
						ok = NewPoint.CreateNewPoint(drawArea, gSetStation, gObsnInput, scanDup);
						if (ok) {
							drawArea.ReDrawAll();
							if (ValidInputForm())
                            {
								InputForm.SetExtraData("SetScrollText", new string[2] {string.Format(PDN_Resources.GetString("mc.DTR.Point.Shot.Msg"), gObsnInput.ptno, scannerPosition / 2), ""});
							}
						}
						SendCommand(drawArea, "DtrSca_buttonObserveAuto");
						break;
					}
					break;
				
				case "DtrTrack":
                    if (OpenPort(drawArea))
                    {
	 					StartSerialOperation(drawArea, command);
					} else {
						ShutDownSerialOperation(drawArea, false);
					}
					break;
				
				// trackingCommand, saved when the switch was pressed, tells SendTrackingCommands
				// what to do. A return of 0 marks failure.
				case "DtrTrack20":
					SerialDataCommand trackCommand = insMgr.GetSerialDataCommand('\0');
					ret = insMgr.SendTrackingCommands(trackCommand, trackingCommand, sender);
					trackCommand.Error = (ret == 0);
					StoreObservation(trackCommand);
					break;

				case "DtrTrack30":
					if (gObsn.cancel)
                    {
						ShutDownSerialOperation(drawArea, gObsn.cancel);

						InputForm.SetExtraData("SetScrollText", new string[2]{ "Invalid Response...", ""});
						break;
					}

					PerformCommandFinal(drawArea, command, sender);
					
					if (gObsn.responseok)
                    {
                        drawArea.JobLogMng.WriteTabbedDateLine(trackingCommand);
						SendCommand(drawArea, "Start.Console.False");
					}
					break;

				// DtrSca_buttonObserve restarts a scan from the first shot, while the Auto variant
				// continues from scannerPosition. When SetScannerInfo has no shot left or the port
				// fails to open, the form shows Scan Complete. The command is passed to OpenPort
				// so the Auto loop does not clear the scroll text between shots.
				case "DtrSet_buttonObserve":
				case "DtrSca_buttonObserve":
				case "DtrSca_buttonObserveAuto":
					if (command == "DtrSca_buttonObserve" || command == "DtrSca_buttonObserveAuto") {
						if (command == "DtrSca_buttonObserve") {
							scannerPosition = 0;
						}
						if (SetScannerInfo(drawArea) && OpenPort (drawArea, command)) {
							StartSerialOperation(drawArea, command);
						} else if (ValidInputForm()) {
							InputForm.SetExtraData("SetScrollText", new string[2] {"Scan Complete", ""});
						}
						break;
					}
					
					// A setout needs both the station and the point in the file and an open port.
					// In manual mode the device is not read, so the final 3030 stage is posted
					// straight away.
					if (command == "DtrSet_buttonObserve") {
                        if (SetSetoutInfo(drawArea) && OpenPort(drawArea))
                        {
                            StartSerialOperation(drawArea, command);
                            if (insMgr.ManualMode)
                            {
                                this.PostCommand(drawArea, command + "3030");
                            }
                        }
                        else
						{
							focusKey = 6;
						}
						break;
					}
					break;

				// Sends the target angles, distances and heights to the device. Scans use
				// sendScan, and a setout that needs repositioning is also followed by an auto
				// collimation tracking command.
				case "DtrSet_buttonObserve20":
				case "DtrSca_buttonObserve20":
				case "DtrSca_buttonObserveAuto20":
					sdCommand = insMgr.GetSerialDataCommand(gObsn.stationSetup);
					sdCommand.position = gObsnInput.position;
					sdCommand.observation2d = gObsnInput.observation2d;
					sdCommand.instrumentHeight = gSetStation.instrumentHeight;
					sdCommand.h = gObsnInput.h;
					sdCommand.brg = gObsnInput.brg;
					sdCommand.dst = gObsnInput.dst;
					sdCommand.prismht = gObsnInput.prismht;
					sdCommand.ht = gObsnInput.ht;
					sdCommand.ha = gObsnInput.ha;
					sdCommand.va = gObsnInput.va;

					string dataCommand = "send";
					if (command == "DtrSca_buttonObserve20" || command == "DtrSca_buttonObserveAuto20") {
						dataCommand = "sendScan";
					}
					
					insMgr.SendSetoutCommands (sdCommand, dataCommand, sender);
					if (dataCommand == "send" && sdCommand.position)
                    {
						insMgr.SendTrackingCommands(sdCommand, "03.Auto.Collimation", sender);
					}
					StoreObservation(sdCommand);
					break;
				
				// Before a repositioned setout is measured, the user confirms through an alert
				// that shows gObsn.command2; scans skip the alert. Measuring goes on only if the
				// target is available. Otherwise the operation is cancelled and, after a
				// repositioning, point01 is zeroed so the next setout repositions again.
				case "DtrSet_buttonObserve30":
				case "DtrSca_buttonObserve30":
				case "DtrSca_buttonObserveAuto30":
					bool proceed = true;
					if (gObsn.position && command != "DtrSca_buttonObserveAuto30" && command != "DtrSca_buttonObserve30")
                    {
                        proceed = Tools.FrmCustomAlert(null, "Data Recorder Alert", gObsn.command2, "", "");
						if (proceed) {
							InputSetFocusToControl(false);
						}
					}
					
					if (proceed && gObsn.TargetAvailable()) {
						StartSerialOperation(drawArea, command);
					} else {
						ShutDownSerialOperation(drawArea, true);
						if (gObsn.position) {
							gObsnInput.point01 = 0;						
						}
					}
					break;
								
				// Passes the station number, when one is set, as post-back data for the setout
				// file command. PointLoad20 forwards the returned post-back value to the form.
				case "DtrSet_buttonPointLoad":
					if (gSetStation.from != 0) {
						drawArea.SetPostBackData(new string[]{"setout", gSetStation.from.ToString()});
					}
					SendCommand(drawArea, "File.Setout.DTR");
					break;

				case "DtrSet_buttonPointLoad20":
					if (ValidInputForm()) {
						InputForm.SetExtraData(command, new string[2] {drawArea.GetPostBackData(0), ""});
					}
					break;

				// The position counts are reset before the rover timer starts, so progress reports
				// count from zero.
				case "DtrRov_buttonStart":
					if (OpenPort(drawArea)) {
						gObsn.positionCount = 0;
						gObsn.positionProcessedCount = 0;
						StartRoverTimer();
						StartSerialOperation(drawArea, command);
					} else {
						ShutDownSerialOperation(drawArea, false);
					}
					break;
				
				// Stage 20 of the rover, which works on a copy of the Rover page thresholds.
				// ResponseReceived and elapsedSeconds are set before the loop, which keeps reading
				// GPS fixes and storing each good one until the command is cancelled or a response
				// fails. Non-NMEA devices only leave a message in commandReceived for stage 30.
				case "DtrRov_buttonStart20":
					SerialDataRoverCommand sdRoverCommand = insMgr.GetSerialDataRoverCommand('\0');
					sdRoverCommand.Copy(gRoverInput);
					
                    if (insMgr.IsNMEADevice)
                    {
						sdRoverCommand.ResponseReceived = true;
                        sdRoverCommand.elapsedSeconds = 3.0f;
                        gGPSData.PositionCount = 0;
                        while (!sdRoverCommand.Cancel && sdRoverCommand.ResponseOk())
                        {
                            insMgr.GetGPSCommands(gGPSData, sdRoverCommand, "rover", sender);
                            if (sdRoverCommand.ResponseOk())
                            {
                                StoreRoverObservation(sdRoverCommand);
                            }
                        }
					}
                    else
                    {
                        gObsn.commandReceived = "** NMEA Device NOT FOUND";
                    }
                    break;

				// A cancelled run, or one with no fixes, is reported as a timeout with any device
				// message appended.
				case "DtrRov_buttonStart30":
					ShutDownSerialOperation(drawArea, gObsn.cancel, "CommandFinal");
					text = string.Format(PDN_Resources.GetString("mc.Serial.Rover.Done.Text"), gGPSData.PositionCount);
                    if (gObsn.cancel || gGPSData.PositionCount == 0)
                    {
						drawArea.StatusMessage("mc.Serial.Timeout.Text", text + gObsn.commandReceived);
					}
                    else
                    {
						drawArea.StatusMessage("mc.Serial.Observe.Done.Text", text);
					}
					break;

                // Both commands take a rover observation off the queue, trying the lock for 300 ms
                // at a time and raising an exception after 11 failed tries, about 3.3 s. The tick
                // takes the oldest entry. An entry with no threshold reason is discarded only if
                // newer ones exist, so the latest fix stays queued, while an entry with a reason
                // is removed and stored. StorePoint takes the newest entry whatever its reason.
                case "RoverProgressTimerTick":
                case "DtrRov_buttonStorePoint":
                    if (command == "RoverProgressTimerTick")
                    {
						text = string.Format(PDN_Resources.GetString("mc.Serial.Receive.Text"), insMgr.InstrumentKey, insMgr.Port, gObsn.positionCount);
						drawArea.StatusMessage("", text.Replace('?', ' '));
					}

                    Observation roverObsn = null;
                    int count = 0;
                    while (count < 100)
                    {
                        if (Monitor.TryEnter (gRoverData, 300))
                        {
                            try
                            {
                                if (gRoverData.Count > 0)
                                {
                                    if (command == "RoverProgressTimerTick")
                                    {
                                        roverObsn = (Observation)gRoverData[0];
                                        if (roverObsn.roverReasonCode == 0)
                                        {
                                            if (gRoverData.Count > 1)
                                            {
                                                gRoverData.RemoveAt(0);
                                            }
                                            roverObsn = null;
                                        }
                                        else
                                        {
                                            gRoverData.RemoveAt(0);
                                        }
                                    }
                                    else
                                    {
                                        roverObsn = (Observation)gRoverData[gRoverData.Count - 1];
                                        gRoverData.RemoveAt(gRoverData.Count - 1);
                                    }
                                }
                            }
                            finally
                            {
                                Monitor.Exit(gRoverData);
                            }
                            break;
                        }
                        count++;
                        if (count > 10)
                        {
                            throw new Exception("Rover data is locked. Please restart the rover");
                        }
                    }

                    // The point is created from the GPS position in the queued observation, with
                    // the Rover page code and the current layer's duplicate rule.
                    if (roverObsn != null)
                    {
                        roverObsn.targetPointCode = gRoverInput.Code;
                        roverObsn.ObservationType = ObservationType.Rover;
                        long roverLayerID = drawArea.ActiveLayerID();
                        PointDuplicates roverDup = new PointDuplicates();
                        roverDup.CurrentLayerid = roverLayerID;
                        roverDup.AllowDuplicates = GetSwitch("05.Allow.Duplicate.Points");
                        ok = NewPoint.CreateNewPoint(drawArea, gSetStation, roverObsn, roverDup);
                    }
                    else if (command == "DtrRov_buttonStorePoint")
                    {
                        MessageBox.Show("No device data is currently waiting to be processed");
                    }
                    break;

				// Sends the Logging page text, adding CR LF only when the text does not already
				// contain CRLF. Any non-negative write result counts as sent: the text is logged
				// as outgoing and reading starts.
				case "DtrPor_btnSend":
					if (string.IsNullOrEmpty(gObsnInput.dataToSend))
                        break;

					string outputstr="";
					if (gObsnInput.dataToSend.Contains("\r\n"))
                    {
						outputstr = gObsnInput.dataToSend;
					}
                    else
                    {
						Tools.sprintf(ref outputstr, "%s%c%c", gObsnInput.dataToSend, 13, 10);
					}
					if (insMgr.WriteSerialString(outputstr) > -1)
                    {
						writedatalog(1, outputstr);
						gReadPortTimer = true;
						StartReadTimer();
					}
                    else
                    {
						MessageBox.Show(PDN_Resources.GetString("mc.Serial.Data.Out.Error.Text"));
					}
					break;

				case "CancelDataRecorderTask":
					ShutDownSerialOperation(drawArea, true);
					break;

				// Stops the background worker first, then shuts down without the cancel message
				// and passes its own name on to the port close.
				case "CancelCurrentOperation":
					drawArea.Owner.SendCommand("CancelBackgroundWorker");
					ShutDownSerialOperation(drawArea, false, command);
					break;
				
				// Starts a new station: unlocks the station fields, writes null into the first two
				// fields, focuses field 1 and removes the tracker. The scan window is cleared even
				// without a form.
				case "DtrSta_buttonNew":
					if (ValidInputForm()) {
						ToggleStation(false, null);
						data = new string[10];
						focusKey = 1;
						data[FromPointIndex] = "null";
						data[FromPointIndex + 1] = "null";
						InputForm.SetExtraData("ClearScrollText");
						TrackerReset(drawArea);
					}
					ResetScanner();
					break;
				
				// Stores gObsnInput as a new point on the active layer. Point details are logged
				// only when a point with a nonzero number was created and the file holds a valid
				// record for it. After a setout store, the HA, VA, SD and point fields are
				// blanked, focus moves to the point field, and point01 is zeroed so the next
				// setout repositions.
				case "DtrSet_buttonStore":
				case "DtrObs_buttonStore":
					long currentLayerid = drawArea.ActiveLayerID();
					PointDuplicates pdup = new PointDuplicates();
					pdup.CurrentLayerid = currentLayerid;
					pdup.AllowDuplicates = GetSwitch("05.Allow.Duplicate.Points");
					pdup.LoadCodes = true;
					ok = NewPoint.CreateNewPoint(drawArea, gSetStation, gObsnInput, pdup);
					if (ok && gObsnInput.ptno != 0) {
						drawArea.ReDrawAll();
						if (ValidInputForm()) {
							InputForm.SetExtraData("SetScrollText", new string[2] {string.Format(PDN_Resources.GetString("mc.DTR.Point.Msg"), gObsnInput.ptno, "" ), "" });
						}
						MCfilept filept = drawArea.mcd.GetFilePoint(gObsnInput.ptno);
						if (filept != null && filept.IsValid())
                        {
							string[] saveData = new string[10];
							saveData[0] = gObsnInput.ptno.ToString();
							LoadPointDetail(drawArea, filept, saveData);
							LogPointDetail(drawArea, App.PgmSet.EastFirst, saveData);
						}
					}

					focusKey = 1;
					if (command == "DtrSet_buttonStore" && ValidInputForm()) {
						data = new string[10];
						focusKey = 6;
						data[FromPointIndex] = "null";
						data[FromPointIndex + 1] = "null";
						data[FromPointIndex + 2] = "null";
						data[FromPointIndex + 5] = "null";
						gObsnInput.point01 = 0;
						TrackerReset(drawArea);
					}
					SendCommand(drawArea, "Start.Console.False");
					break;	

				// Offers to reuse the last station. No question is asked when the form ID has not
				// changed since the last check. Otherwise, a set-up station whose two points still
				// exist in the file is offered, and accepting reruns SetStationInfo and locks the
				// station. Any other outcome clears the station and opens the station page.
				case "CheckPreviousStation":
					bool ask = true;
					ResetFormFunctions(command);
					if (FormIDCurrent == FormIDPrevious) {
						ask = false;
					} else if (ValidInputForm() && gSetStation.from != 0 && gSetStation.stationSetup == '\x1') {
						string stn = p.IntegerText(gSetStation.from);
						File_MCD.MCfilept fp = drawArea.mcd.GetFilePoint(gSetStation.from);
						File_MCD.MCfilept tpt = drawArea.mcd.GetFilePoint(gSetStation.topt);
                        if (fp != null && tpt != null)
                        {
							if (MessageBox.AskYesNo(string.Format("Use last Station: {0} BS: {1}", stn, p.IntegerText(gSetStation.topt))) == true)
                            {
								if (SetStationInfo(drawArea))
                                {
									ToggleStation(true, stn);
									ask = false;
                                }
							}
						}
					}
					FormIDPrevious = FormIDCurrent;
					if (ask && ValidInputForm()) {
						ToggleStation(false, null);
						InputForm.SetExtraData("GotoStationPage", new string[2] { "", "" });
					}
					break;

				// Opens the port for terminal use, updates the function locks to match, and
				// enables polling.
				case "btnOpenPort":
					OpenPort(drawArea);
					ResetFormFunctions(command);
					gReadPortTimer = true;
					StartReadTimer();
					break;

				case "btnClosePort":
					ShutDownSerialOperation(drawArea, gObsn.cancel, command);
					MessageBox.Show(PDN_Resources.GetString("mc.Serial.Close.USB.Text"));
					break;

				// Polls while the port is open and reads are enabled, and a closed port stops the
				// timer. Received text is logged as incoming, and a carriage return adds a (CR)
				// help line. This case always returns false.
				case "ReadTimerTick":
					if (!insMgr.IsOpen) {
						EndReadTimer();
					} else if (gReadPortTimer) {
						bool EOLFound = false;
						ret = insMgr.ReadData(ref EOLFound);
						if (ret > 0) {
							UpdateReceiveLog(LogMsgType.Incoming, insMgr.gLastDataString);
							if (insMgr.gLastDataString.Contains("\r")) {
								UpdateReceiveLog(LogMsgType.Help, "(CR)\r");
							}
						}
					}
					ok = false;
					break;

				default:
					ok = false;
					break;
			}
			
			// Pushes data into the current page and focuses field focusKey, which the cases pair
			// with data[focusKey - 1].
			if (ValidInputForm() && focusKey > -1) {
				InputSetData (data, pagekey);
				InputSetFocusToControl (focusKey, pagekey);
			}
			return ok;
		}
		
		/// <summary>
		/// Closes the port first, which also stops the timers. With a valid form, it refreshes the
		/// station lock when a setup is in place and, outside manual mode, logs the sent and
		/// received text as outgoing and incoming. Always returns true.
		/// </summary>
		public bool PerformCommandFinal(DrawAreaControl drawArea, string command, object sender)
        {
			bool ok = true;
			
			ClosePort("CommandFinal");

			if (ValidInputForm()) {
				if (gObsn.stationSetup == '\x1') {
					ToggleStation(true, gSetStation.from.ToString());				
				}
				
				if (!insMgr.ManualMode) {
					writedatalog (1, gObsn.commandSent);
					writedatalog (0, gObsn.commandReceived);
				}
			}

			return ok;
		}

		/// <summary>
		/// Creates the point editor on first use and reuses it afterwards.
		/// </summary>
		private PointEditorTool NewPoint
        {
			get {
				if (pointEditor == null) {
					pointEditor = new PointEditorTool(App);
				}
				return pointEditor;
			}
		}
		
		/// <summary>
		/// Needs both the station and the backsight point in the file. It copies the station
		/// coordinates, draws the station-to-backsight line, and stores the backsight bearing and
		/// distance from the east and north differences; e.g. (1000, 1000) to (1000, 1100) gives
		/// differences 0 and 100 and a distance of 100. The setup is 2D ('\x1') when the station
		/// height is invalid. On failure both setup flags are cleared and the missing point is
		/// reported.
		/// </summary>
		private bool SetStationInfo (DrawAreaControl drawArea)
        {
			bool ok = false;

			File_MCD.MCfilept stn = drawArea.mcd.GetFilePoint(gSetStation.from);
			File_MCD.MCfilept pt = drawArea.mcd.GetFilePoint(gSetStation.topt);
			if (stn != null && pt != null) {
				gSetStation.e = stn.east;
				gSetStation.n = stn.north;
				gSetStation.h = stn.height;
				CreateNewLineTracker(true, drawArea, new double[] {stn.east, stn.north, pt.east, pt.north}, new uint[] {stn.ptno, pt.ptno});
				SurveyMaths.polar(pt.east - stn.east, pt.north - stn.north, ref gSetStation.bs, ref gSetStation.bsdst);
				gSetStation.observation2d = (stn.IsHeightValid(App.PgmSet.NULLHeightWorld) ? '\0' : '\x1');

				string text = string.Format(PDN_Resources.GetString("mc.Query.Line.Log10.Text"), App.PgmSet.IntegerText(gSetStation.from) + "/" + App.PgmSet.IntegerText(gSetStation.topt), App.PgmSet.BearingText(gSetStation.bs), App.PgmSet.DistanceText(gSetStation.bsdst));
				drawArea.JobLogMng.WriteTabbedDateLine(text);
				drawArea.StatusMessage("", text.Replace('?',' '));
				PostCommand(drawArea, "Start.Console.False");
				ok = true;
			} else {
				gSetStation.stationSetup = '\0';
				gObsn.stationSetup = '\0';
				if (stn == null) {
					MessageBox.Show(PDN_Resources.GetString("mc.Serial.Setout.Bad.Station.Text"));
				} else if (pt == null) {
					MessageBox.Show(PDN_Resources.GetString("mc.Serial.Setout.Bad.Point.Text"));
				}
			}

			return ok;
		}
		
		private bool SetSetoutInfo (DrawAreaControl drawArea)
        {
			bool ok = false;
			
			File_MCD.MCfilept stn = drawArea.mcd.GetFilePoint(gSetStation.from);
			File_MCD.MCfilept pt = drawArea.mcd.GetFilePoint(gObsnInput.ptno);
			if (stn != null && pt != null) {
				gObsnInput.e = stn.east;
				gObsnInput.n = stn.north;
				gObsnInput.h = stn.height;
				gObsnInput.ht = pt.height;
				
				CreateNewLineTracker(true, drawArea, new double[] {stn.east, stn.north, pt.east, pt.north}, new uint[] {stn.ptno, pt.ptno});
				SurveyMaths.polar(pt.east - stn.east, pt.north - stn.north, ref gObsnInput.brg, ref gObsnInput.dst);
				// A 3D setout requires valid heights at both the station and the point; otherwise
				// it is 2D.
				if (stn.IsHeightValid(App.PgmSet.NULLHeightWorld) && pt.IsHeightValid(App.PgmSet.NULLHeightWorld)) {
					gObsnInput.observation2d = '\0';
				} else {
					gObsnInput.observation2d = '\x1';
				}

				string text = string.Format(PDN_Resources.GetString("mc.Query.Line.Log10.Text"), App.PgmSet.IntegerText(gSetStation.from) + "/" + App.PgmSet.IntegerText(gObsnInput.ptno), App.PgmSet.BearingText(gObsnInput.brg), App.PgmSet.DistanceText(gObsnInput.dst));
				drawArea.JobLogMng.WriteTabbedDateLine(text);
				drawArea.StatusMessage("", text.Replace('?',' '));
				PostCommand(drawArea, "Start.Console.False");

				// Repositioning is requested only when the station or the setout point changed
				// since the last call, or when flags[4] is set, which is consumed here. E.g.
				// setting out point 12 from station 5 twice gives position true, then false.
				if (gSetStation.from != gObsnInput.point01 || gObsnInput.ptno != gObsnInput.point02 || gObsnInput.flags[4] == '\x1') {
					gObsnInput.point01 = gSetStation.from;
					gObsnInput.point02 = gObsnInput.ptno;
					gObsnInput.position = true;
					gObsnInput.flags[4] = '\0';
				} else {
					gObsnInput.position = false;
				}
				ok = true;
			} else if (stn == null) {
				MessageBox.Show(PDN_Resources.GetString("mc.Serial.Setout.Bad.Station.Text"));
			} else if (pt == null) {
				MessageBox.Show(PDN_Resources.GetString("mc.Serial.Setout.Bad.Point.Text"));
			}

			return ok;
		}
		
		/// <summary>
		/// Copies the measured observation into gObsnInput, computes its coordinate from the
		/// station, and draws a tracker line to gObsnInput.eastGPS/northGPS. With 07.Auto.Store on,
		/// the point is stored at once.
		/// </summary>
		private void SetObservationInfo (DrawAreaControl drawArea)
        {
			drawArea.StatusMessage("mc.Serial.Observe.Done.Text", "");

			gObsnInput.SetHaVaSd(gObsn);
			gObsnInput.SetHdVd(gObsn);
			gObsnInput.SetCoord(gSetStation.e, gSetStation.n);
			
			CreateNewLineTracker(true, drawArea, new double[] {gSetStation.e, gSetStation.n, gObsnInput.eastGPS, gObsnInput.northGPS}, new uint[2] {0, 0});
			
			if (GetSwitch("07.Auto.Store")) {
				SendCommand(drawArea, "DtrObs_buttonStore");
			}
		}
		
		/// <summary>
		/// Prepares the next scan shot. At the start of a scan (position 0 or an empty list) the
		/// shot list is rebuilt, and the total window, delta × (steps + 1), is shown in the HA and
		/// VA angle fields; e.g. delta 2 with 4 steps shows 10. Returns false when every shot has
		/// been taken or the station is missing.
		/// </summary>
		private bool SetScannerInfo (DrawAreaControl drawArea)
        {
			bool ok = false;
			string[] data = new string[32];
			int focusKey = -1;

			if (scannerPosition == 0 || scannerShots.Count == 0) {
				LoadScannerArray();
				data[FromPointIndex+2] = App.PgmSet.BearingText(scanData[0] * (scanData[1] + 1));
				data[FromPointIndex+5] = App.PgmSet.BearingText(scanData[3] * (scanData[4] + 1));
				focusKey = 1;
			}

			if (scannerPosition >= scannerShots.Count) {
				return false;
			}

			// Takes one HA/VA pair and advances scannerPosition by two.
			gObsnInput.ha = (double)scannerShots[scannerPosition++];
			gObsnInput.va = (double)scannerShots[scannerPosition++];
			File_MCD.MCfilept stn = drawArea.mcd.GetFilePoint(gSetStation.from);
			if (stn != null) {
				gObsnInput.e = stn.east;
				gObsnInput.n = stn.north;
				// An invalid station height is treated as 0.
				if (stn.IsHeightValid(App.PgmSet.NULLHeightWorld)) {
					gObsnInput.h = stn.height;
				} else {
					gObsnInput.h = 0;
				}
				gObsnInput.instrumentHeight = gSetStation.instrumentHeight;
				gObsnInput.ht = 0;
				// A zero slope distance is set to 10 so the preview line has a length, and HD is
				// set equal to SD.
				if (SurveyMaths.iszero(gObsnInput.sd)) {
					gObsnInput.sd = 10;
				}
				gObsnInput.hd = gObsnInput.sd;
				gObsnInput.SetCoord();
				CreateNewLineTracker (true, drawArea, new double[] {gObsnInput.e, gObsnInput.n, gObsnInput.eastGPS, gObsnInput.northGPS}, new uint[] {0, 0});

				gObsnInput.observation2d = '\0';
				string text = string.Format(PDN_Resources.GetString("mc.Scan.Line.Log.Text"), App.PgmSet.IntegerText(gSetStation.from) + @"/(new point)", App.PgmSet.BearingText(gObsnInput.ha), App.PgmSet.BearingText(gObsnInput.va));
				drawArea.JobLogMng.WriteTabbedDateLine(text);
				drawArea.StatusMessage("", text.Replace('?', ' '));
				PostCommand(drawArea, "Start.Console.False");
				gObsnInput.position = true;
				if (focusKey > -1) {
					InputSetData(data, pagekey);
				}
				drawArea.ViewRefresh();
				ok = true;
			} else if (stn == null) {
				MessageBox.Show(PDN_Resources.GetString("mc.Serial.Setout.Bad.Station.Text"));
			}

			return ok;
		}

		/// <summary>
		/// Turns the setout measurement into directions. Here measuredBrg and requiredDst are the
		/// bearing and distance from the station to the file point, and requiredBrg is the observed
		/// HA.
		/// </summary>
		private bool SetSetoutFinalInfo (DrawAreaControl drawArea)
        {
			bool ok = false;
			string dir1 = "";
			string dir2 = "";
			string dir3 = "";

			File_MCD.MCfilept stn = drawArea.mcd.GetFilePoint(gSetStation.from);
			File_MCD.MCfilept pt = drawArea.mcd.GetFilePoint(gObsnInput.ptno);
			if (stn != null && pt != null) {
				double measuredBrg = 0;
				double offsetDst = 0;
				double requiredBrg = 0;
				double requiredDst = 0;
				double requiredHD = 0;
				double dbrg = 0;
				double ddst = 0;
				double dht = 0;
				SurveyMaths.polar(pt.east - stn.east, pt.north - stn.north, ref measuredBrg, ref requiredDst);
				requiredBrg = gObsn.ha;
				// Bearings on opposite sides of 180 are brought together by 360 so the difference
				// stays small near north. E.g. a file bearing of 359 and an observed 1 become 359
				// and 361, giving dbrg -2 rather than 358.
				if (measuredBrg > 180 && requiredBrg < 180) {
					requiredBrg = requiredBrg + 360;
				}
				if (measuredBrg < 180 && requiredBrg > 180) {
					requiredBrg = requiredBrg - 360;
				}
				dbrg = measuredBrg - requiredBrg;
				// The angular miss becomes a sideways offset at the target distance; e.g. 50 m
				// with dbrg 1 gives 50 × tan 1° ≈ 0.873 m. A positive offset shows LEFT, a
				// negative one RIGHT, and near zero shows ***.
				offsetDst = requiredDst * Math.Tan(SurveyMaths.degtorad(dbrg));

				// coord splits the observed slope distance by the vertical angle. Its first
				// output, made positive, is compared with the file distance: a positive ddst shows
				// FROM and a negative one TO. Its second output, left in measuredBrg, is the
				// height term used below.
				SurveyMaths.coord(gObsn.va, gObsn.sd, ref requiredHD, ref measuredBrg);
				requiredHD = Math.Abs(requiredHD);
				ddst = requiredDst - requiredHD;

				// A 3D setout compares the point height with station height + instrument height +
				// that vertical term - prism height, and a positive difference shows UP. A 2D
				// setout leaves the height out of the text.
				if (gObsnInput.observation2d == '\0') {
					dht = pt.height - (stn.height + gSetStation.instrumentHeight + measuredBrg - gObsnInput.prismht);
				} else {
					dht = 0;
				}

				if (SurveyMaths.iszero(offsetDst)) {
					Tools.StrCopy(ref dir1, "*** ");
				} else if (offsetDst > 0) {
					Tools.StrCopy(ref dir1, ".  LEFT ");
				} else {
					Tools.StrCopy(ref dir1, "<- RIGHT ");
				}

				if (SurveyMaths.iszero(ddst)) {
					Tools.StrCopy(ref dir2, "*** ");
				} else if (ddst > 0) {
					Tools.StrCopy(ref dir2, "FROM ");
				} else {
					Tools.StrCopy(ref dir2, "TO ");
				}

				if (gObsnInput.observation2d == '\0') {
					if (SurveyMaths.iszero(dht)) {
						Tools.StrCopy(ref dir3, "*** ");
					} else if (dht > 0) {
						Tools.StrCopy(ref dir3, "UP ");
					} else {
						Tools.StrCopy(ref dir3, "DOWN ");
					}
				}

				// Each part is the direction label followed by the absolute value in %6.3lf, e.g.
				// 0.873 prints as " 0.873".
				Tools.StrCopy(ref gObsnInput.command2, Tools.MCsprintf(dir1, "%6.3lf", Math.Abs(offsetDst), " "));
				Tools.StrCat(ref gObsnInput.command2, Tools.MCsprintf(dir2, "%6.3lf", Math.Abs(ddst), " "));
				if (gObsnInput.observation2d == '\0') {
					Tools.StrCat(ref gObsnInput.command2, Tools.MCsprintf(dir3, "%6.3lf", Math.Abs(dht), ""));
				}

				drawArea.JobLogMng.WriteTabbedDateLine(gObsnInput.command2);
				drawArea.StatusMessage("", gObsnInput.command2);
				if (ValidInputForm()) {
					InputForm.SetExtraData("SetScrollText", new string[2] {gObsnInput.command2, ""});
				}

				PostCommand(drawArea, "Start.Console.False");
				ok = true;
			}
			return ok;
		}
		
		/// <summary>
		/// Copies the angles and command status into gObsn under its lock. If the lock is not free
		/// within 300 ms, the result is not stored. An HA equal to -1 with no cancel is flagged as
		/// a timeout.
		/// </summary>
		private void StoreObservation (Observation localobsn, SerialDataCommand sdCommand)
        {
			if (Monitor.TryEnter (gObsn, 300)) {
				try {
					gObsn.SetHaVaSd(localobsn);
					gObsn.SaveCommandStatus(sdCommand);
					if (!gObsn.cancel && SurveyMaths.isequal(gObsn.ha, -1)) {
						gObsn.TimeOut = true;
					}
				} finally {
					Monitor.Exit(gObsn);
				}
			}
		}

		/// <summary>
		/// Stores only the command status, under the same 300 ms lock rule.
		/// </summary>
		private void StoreObservation (SerialDataCommand sdCommand)
        {
			if (Monitor.TryEnter (gObsn, 300)) {
				try {
					gObsn.SaveCommandStatus(sdCommand);
				} finally {
					Monitor.Exit(gObsn);
				}
			}
		}

		/// <summary>
		/// Decides whether a new GPS fix becomes a queued rover observation. Slot 0 of the
		/// command's arrays holds the reference values and slot 1 the current fix. On the first
		/// call (RoverStart) the fix goes into slot 0 and no threshold is tested. Nothing happens
		/// unless the fix converts and is newer than the last one processed.
		/// </summary>
		private void StoreRoverObservation (SerialDataRoverCommand sdCommand)
        {
			double Delta_Dist = 0;
			double Delta_Brg = 0;

			double Delta_Secs = 0;
			double Delta_Height = 0;
            double Delta_Horz = 0;
            double Delta_Dist_Total = 0;

			bool samePoint = false;

			if (ProcessGPSData("rover") && gObsn.positionCount > gObsn.positionProcessedCount)
            {
				int lastElement=0;
				if (!sdCommand.RoverStart)
                {
					lastElement = 1;
				}

				// From the third fix on, the previous current position becomes the reference, so
				// each step distance is measured between consecutive fixes.
				if (lastElement == 1 && gObsn.positionCount > 2)
                {
					sdCommand.Eastings[0] = sdCommand.Eastings[lastElement];
					sdCommand.Northings[0] = sdCommand.Northings[lastElement];
				}

                sdCommand.Times[lastElement] = DateTime.Now;
                sdCommand.Distances[lastElement] = 0f;
                sdCommand.Altitudes[lastElement] = gObsn.heightGPS;
                // The bearing defaults to the reference bearing and is replaced only if the fix
                // moved. A zero step marks samePoint.
                sdCommand.Bearings[lastElement] = sdCommand.Bearings[0];
                sdCommand.Eastings[lastElement] = gObsn.eastGPS;
                sdCommand.Northings[lastElement] = gObsn.northGPS;

				Observation localObsn = new Observation();
				localObsn.roverReasonCode = '\0';

				if (!sdCommand.RoverStart)
                {
					SurveyMaths.polar(sdCommand.Eastings[1] - sdCommand.Eastings[0], sdCommand.Northings[1] - sdCommand.Northings[0], ref Delta_Brg, ref Delta_Dist);
                    sdCommand.Distances[lastElement] = Math.Abs(Delta_Dist);
                    if (!SurveyMaths.iszero(sdCommand.Distances[lastElement]))
                    {
                        sdCommand.Bearings[lastElement] = Delta_Brg;
                    }
                    else
                    {
                        samePoint = true;
                    }

                    // Ticks are 100 ns units, so dividing by 1000 gives ten-thousandths of a
                    // second. Example: 2 s is 20,000,000 ticks, giving 20,000 here and 2.0 once
                    // divided by TICKSPERSECONDS. The DeltaTime test below converts this scaled
                    // value to seconds first.
                    Delta_Secs = (sdCommand.Times[1].Ticks - sdCommand.Times[0].Ticks) / 1000d;
                    // Height and time changes are measured from the reference values, which change
                    // only when a threshold fires. Delta_Dist_Total adds this step to the distance
                    // accumulated since the last distance trigger.
                    Delta_Height = Math.Abs(sdCommand.Altitudes[1] - sdCommand.Altitudes[0]);
                    Delta_Dist_Total = sdCommand.Distances[1] + sdCommand.Distances[0];
                    Delta_Horz = SurveyMaths.delta_brg_signed(sdCommand.Bearings[0], sdCommand.Bearings[1]);

					sdCommand.elapsedSeconds += (double)(Delta_Secs / TICKSPERSECONDS);

					int rover = 1;
					// The thresholds are tested in the order time, altitude, distance, bearing,
					// and only the first one exceeded sets the reason code; e.g. DeltaTime 5 with
					// 6 s since the last trigger gives 't'. Every trigger resets Times[0], so the
					// next time test starts over.
					if (localObsn.roverReasonCode == 0 && sdCommand.DeltaTimeFlag && (Delta_Secs / TICKSPERSECONDS) > sdCommand.DeltaTime) {
						localObsn.roverReasonCode = 't';
						sdCommand.Times[0] = sdCommand.Times[1];
					}
					if (localObsn.roverReasonCode == 0 && sdCommand.DeltaAltitudeFlag && Delta_Height > sdCommand.DeltaAltitude) {
						localObsn.roverReasonCode = 'a';
						sdCommand.Altitudes[0] = sdCommand.Altitudes[lastElement];
						sdCommand.Times[0] = sdCommand.Times[1];
					}
					if (localObsn.roverReasonCode == 0 && sdCommand.DeltaDistanceFlag && Delta_Dist_Total > sdCommand.DeltaDistance) {
						localObsn.roverReasonCode = 'd';
						sdCommand.Times[0] = sdCommand.Times[1];
                        sdCommand.Distances[0] = 0.0f;
                    }
                    if (localObsn.roverReasonCode == 0 && sdCommand.DeltaBearingFlag && Math.Abs(Delta_Horz) > sdCommand.DeltaBearing)
                    {
                        localObsn.roverReasonCode = 'b';
                        sdCommand.Bearings[0] = sdCommand.Bearings[1];
                        sdCommand.Times[0] = sdCommand.Times[1];
                    }

                    // rover is always 1 here, so the step distance is added to the running total
                    // on every processed fix.
                    if (rover == 1)
                    {
                        sdCommand.Distances[0] += sdCommand.Distances[1];
                    }
				}

				localObsn.eastGPS = gObsn.eastGPS;
				localObsn.northGPS = gObsn.northGPS;
				localObsn.heightGPS = gObsn.heightGPS;

				// A fix that did not move and triggered nothing is not queued when the queue
				// already holds an entry, so a stationary rover does not fill it. The queue lock
				// waits up to 600 ms. If the lock is not obtained the fix is dropped but still
				// counted as processed.
				bool copy = true;
                if (samePoint && localObsn.roverReasonCode == 0 && gRoverData.Count > 0)
                {
                    copy = false;
                }

                if (copy)
                {
                    if (Monitor.TryEnter (gRoverData, 600))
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
				gObsn.positionProcessedCount++;
			}
			// Cleared after every call, even one that processed nothing.
			sdCommand.RoverStart = false;
		}
		
		/// <summary>
		/// Converts the current GPS position to east and north and copies it, with the MSL altitude
		/// and the position count, into gObsn; func "station" also copies it into gSetStation. The
		/// GPS fields are zeroed first, so a failed conversion leaves zeros and returns false.
		/// </summary>
		private bool ProcessGPSData (string func)
        {
			char northSouth = '\0';
			char eastWest = '\0';

			double east = 0;
			double north = 0;

			gObsn.eastGPS = 0;
			gObsn.northGPS = 0;
			gObsn.heightGPS = 0;

			if (gGPSData.ConvertGPSPosition(ref east, ref north, ref northSouth, ref eastWest) > 0)
            {
				gObsn.positionCount = gGPSData.PositionCount;
				gObsn.eastGPS = east;
				gObsn.northGPS = north;
				gObsn.heightGPS = (float)gGPSData.position.altMSL;

				if (func == "station")
                {
					gSetStation.eastGPS = gObsn.eastGPS;
					gSetStation.northGPS = gObsn.northGPS;
					gSetStation.heightGPS = (float)gObsn.heightGPS;
				}
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Zeroes the corner angles and the saved scan inputs, which makes IsScannerReady false.
		/// scannerShots and scannerPosition are left unchanged.
		/// </summary>
		private void ResetScanner ()
        {
			for (int i = 0; i < scanAngles.Length; i++) {
				scanAngles[i] = 0;
			}
			for (int i = 0; i < scanData.Length; i++) {
				scanData[i] = 0;
			}
			if (ValidInputForm()) {
				InputForm.SetExtraData("ClearScrollText");
			}
		}
		
		/// <summary>
		/// Stores the observed angles as the top-left or bottom-right corner and reports whether
		/// both corners are now set.
		/// </summary>
		private bool SetScannerDetails (string command)
        {
			if (command == "DtrSca_buttonObserveTL30") {
				scanAngles[0] = gObsn.ha;
				scanAngles[1] = gObsn.va;
			} else if (command == "DtrSca_buttonObserveBR30") {
				scanAngles[2] = gObsn.ha;
				scanAngles[3] = gObsn.va;
			}
			
			return IsScannerReady();
		}

		/// <summary>
		/// A corner is unset only when both of its angles are zero, so a corner at HA 0 and VA 90
		/// counts as set.
		/// </summary>
		private bool IsScannerReady ()
        {
			if ((SurveyMaths.iszero(scanAngles[0]) && SurveyMaths.iszero(scanAngles[1]))) {
				return false;
			}
			if ((SurveyMaths.iszero(scanAngles[2]) && SurveyMaths.iszero(scanAngles[3]))) {
				return false;
			}
			return true;
		}
		
		private void SaveScannerInput ()
        {
			scanData[0] = gObsnInput.haScanDelta;
			scanData[1] = gObsnInput.haScanSteps;
			scanData[2] = gObsnInput.haScanAngle;
			scanData[3] = gObsnInput.vaScanDelta;
			scanData[4] = gObsnInput.vaScanSteps;
			scanData[5] = gObsnInput.vaScanAngle;
		}
		
		/// <summary>
		/// Builds scannerShots from the corners. Without both corners, it uses a window centred on
		/// HA 0 and VA 90 with a half-width of delta × (steps + 1) / 2; e.g. HA delta 2 with 4
		/// steps gives 355 to 5.
		/// </summary>
		private void LoadScannerArray ()
        {
			scannerPosition = 0;
			scannerShots.Clear();
			int ht_steps = (int)scanData[1];
			int va_steps = (int)scanData[4];
			if (!IsScannerReady()) {
				scanAngles[0] = 360 - gObsnInput.haScanDelta * (gObsnInput.haScanSteps + 1) / 2;
				scanAngles[2] = gObsnInput.haScanDelta * (gObsnInput.haScanSteps + 1) / 2;
				scanAngles[1] = 90 - gObsnInput.vaScanDelta * (gObsnInput.vaScanSteps + 1) / 2;
				scanAngles[3] = 90 + gObsnInput.vaScanDelta * (gObsnInput.vaScanSteps + 1) / 2;
			}
			double topHA = scanAngles[0];
			double botVA = scanAngles[1];

			// The corners are swapped so that [0] lies left of [2] and [1] is the smaller vertical
			// angle.
			if (!SurveyMaths.degreesLeftOf(scanAngles[0], scanAngles[2])) {
				scanAngles[0] = scanAngles[2];
				scanAngles[2] = topHA;
				topHA = scanAngles[0];
			}

			if (scanAngles[1] > scanAngles[3]) {
				scanAngles[1] = scanAngles[3];
				scanAngles[3] = botVA;
				botVA = scanAngles[1];
			}

			// There is one row per vertical step plus one. Each row holds its start angle and
			// steps + 1 further HA increments wrapped by SurveyMaths.degrees, and the next row
			// starts again at the left edge. E.g. HA 355 with delta 2 and 4 steps gives 355, 357,
			// 359, 1, 3, 5. With 4 HA and 2 VA steps that is 3 rows of 6 shots plus the closing
			// bottom-right corner: 19 shots.
			for (int vaSteps = 0; vaSteps < va_steps + 1; vaSteps++) {
				scannerShots.Add (topHA);
				scannerShots.Add (botVA);
				for (int htSteps = 0; htSteps < ht_steps + 1; htSteps++) {
					topHA = SurveyMaths.degrees(topHA + gObsnInput.haScanDelta);
					scannerShots.Add (topHA);
					scannerShots.Add (botVA);
				}
				
				topHA = scanAngles[0];
				botVA = SurveyMaths.degrees(botVA + gObsnInput.vaScanDelta);
			}
			scannerShots.Add (scanAngles[2]);
			scannerShots.Add (scanAngles[3]);
		}
		
		/// <summary>
		/// Keeps delta, steps and angle consistent. Without both corners, it only suggests window
		/// angles, delta × (steps + 1), for angle fields that are still zero. With both corners, it
		/// compares the form with scanData. A changed step count recomputes delta = angle / steps
		/// (10 over 5 steps gives 2); otherwise a changed delta recomputes steps = angle / delta,
		/// truncated (10 with delta 3 gives 3). Returns whether both corners are set.
		/// </summary>
		private bool UpdateScannerSteps (DrawAreaControl drawArea)
        {
			bool ok = IsScannerReady();
			string[] data = new string[32];
			bool isHA = false;
			bool isVA = false;

			if (!ok) {
                if (ValidInputForm())
                {
                    InputForm.SetExtraData("SetScrollText", new string[2] { PDN_Resources.GetString("mc.Scan.Window.Set"), "" });
                }
                if (SurveyMaths.iszero(gObsnInput.haScanAngle) && !SurveyMaths.iszero(gObsnInput.haScanSteps)) {
					double haAngle = (gObsnInput.haScanDelta * (gObsnInput.haScanSteps + 1));
                    if (!SurveyMaths.iszero(haAngle))
                    {
                        data[FromPointIndex + 2] = App.PgmSet.BearingText(haAngle);
                        isHA = true;
                    }
                }
				
				if (SurveyMaths.iszero(gObsnInput.vaScanAngle) && !SurveyMaths.iszero(gObsnInput.vaScanSteps)) {
					double vaAngle = (gObsnInput.vaScanDelta * (gObsnInput.vaScanSteps + 1));
                    if (!SurveyMaths.iszero(vaAngle))
                    {
                        data[FromPointIndex + 5] = App.PgmSet.BearingText(vaAngle);
                        isVA = true;
                    }
                }
			} else {
				if (SurveyMaths.iszero(scanData[0] - (gObsnInput.haScanDelta)) &&
					SurveyMaths.iszero(scanData[1] - (gObsnInput.haScanSteps)) &&
					SurveyMaths.iszero(scanData[2] - (gObsnInput.haScanAngle))) {
					isHA = false;
				} else if (!SurveyMaths.iszero(scanData[1] - (gObsnInput.haScanSteps)) && gObsnInput.haScanSteps > 0) {
					scanData[0] = gObsnInput.haScanDelta = gObsnInput.haScanAngle / gObsnInput.haScanSteps;
					data[0] = App.PgmSet.BearingText(gObsnInput.haScanDelta);
					isHA = true;
					if (ValidInputForm()) {
						InputForm.SetExtraData("SetScrollText", new string[2] { PDN_Resources.GetString("mc.Scan.HA.Delta"), "" });
					}
				} else if (!SurveyMaths.issamebearing(scanData[0], gObsnInput.haScanDelta) && gObsnInput.haScanDelta > 5e-05) {
					scanData[1] = gObsnInput.haScanSteps = ((int)(gObsnInput.haScanAngle / gObsnInput.haScanDelta));
					data[1] = App.PgmSet.IntegerText((uint)gObsnInput.haScanSteps);
					isHA = true;
					if (ValidInputForm()) {
						InputForm.SetExtraData("SetScrollText", new string[2] { PDN_Resources.GetString("mc.Scan.HA.Steps"), "" });
					}
				}
				
				if (SurveyMaths.iszero(scanData[3] - (gObsnInput.vaScanDelta)) &&
					SurveyMaths.iszero(scanData[4] - (gObsnInput.vaScanSteps)) &&
					SurveyMaths.iszero(scanData[5] - (gObsnInput.vaScanAngle))) {
					isVA = false;
				} else if (!SurveyMaths.iszero(scanData[4] - (gObsnInput.vaScanSteps)) && gObsnInput.vaScanSteps > 0) {
					scanData[3] = gObsnInput.vaScanDelta = gObsnInput.vaScanAngle / gObsnInput.vaScanSteps;
					data[3] = App.PgmSet.BearingText(gObsnInput.vaScanDelta);
					isVA = true;
				} else if (!SurveyMaths.issamebearing(scanData[3], gObsnInput.vaScanDelta) && gObsnInput.vaScanDelta > 5e-05) {
					scanData[4] = gObsnInput.vaScanSteps = ((int)(gObsnInput.vaScanAngle / gObsnInput.vaScanDelta));
					data[4] = App.PgmSet.IntegerText((uint)gObsnInput.vaScanSteps);
					isVA = true;
				}
			}
			// The scroll text reports the first problem found: zero steps, zero delta, then an HA
			// or VA range more than 1% over its angle. E.g. 5 steps of 2.1 make 10.5, which
			// exceeds 10 × 1.01 = 10.1. If no problem is found, the scan is reported as ready to
			// start.
			if (ValidInputForm()) {
				if (isHA || isVA) {
					InputSetData(data, pagekey);
					InputSetFocusToControl(false);
				}
				if (gObsnInput.haScanSteps < 1 || gObsnInput.vaScanSteps < 1) {
					InputForm.SetExtraData("SetScrollText", new string[2] { PDN_Resources.GetString("mc.Scan.Step.Zero"), "" });
				} else if (SurveyMaths.iszero(gObsnInput.haScanDelta) || SurveyMaths.iszero(gObsnInput.vaScanDelta)) {
					InputForm.SetExtraData("SetScrollText", new string[2] { PDN_Resources.GetString("mc.Scan.Delta.Zero"), "" });
				} else if (gObsnInput.haScanSteps * gObsnInput.haScanDelta > gObsnInput.haScanAngle * 1.01) {
					InputForm.SetExtraData("SetScrollText", new string[2] { PDN_Resources.GetString("mc.Scan.HA.Range.Error"), "" });
				} else if (gObsnInput.vaScanSteps * gObsnInput.vaScanDelta > gObsnInput.vaScanAngle * 1.01) {
					InputForm.SetExtraData("SetScrollText", new string[2] { PDN_Resources.GetString("mc.Scan.VA.Range.Error"), "" });
				} else {
					InputForm.SetExtraData("SetScrollText", new string[2] { PDN_Resources.GetString("mc.Scan.Start"), "" });
				}
			}			

			return ok;
		}
		
		/// <summary>
		/// Adds text to the form log with func as its type, and empty text is ignored. func 20
		/// replaces the text with a 13NM record of the current date and hour:minute ending in CRLF,
		/// logged as type 2.
		/// </summary>
		private void writedatalog (int func, string text)
        {
			if (string.IsNullOrEmpty(text)) {
				return;
			}
			if (func == 20) {
				func = 2;
				text = "";
				DateTime time = DateTime.Now;
				Tools.sprintf(ref text, "13NM %s %2d:%2d %c%c", time.ToShortDateString(), time.Hour, time.Minute, 0x0D, 0x0A);			
			}

			if (ValidInputForm()) {
				InputForm.SetExtraData("LogData", new string[2] { func.ToString(), text });
			}
		}
		
		private void UpdateReceiveLog (LogMsgType type, string text)
        {
			int func = (int) type;
			if (ValidInputForm()) {
				InputForm.SetExtraData("LogData", new string[2] { func.ToString(), text });
			}
		}
		
		/// <summary>
		/// Tells the form which functions to lock, sending the port-open, manual-mode and
		/// manual-close values as strings, plus the function name. Without insMgr, all four entries
		/// are null.
		/// </summary>
		private void ResetFormFunctions (string func)
        {
			string[] extraData = new string[4];
			if (insMgr != null)
            {
				extraData[0] = insMgr.IsOpen.ToString(CultureInfo.InvariantCulture);
				extraData[1] = insMgr.ManualMode.ToString(CultureInfo.InvariantCulture);
				extraData[2] = insMgr.ManualClose.ToString(CultureInfo.InvariantCulture);
				extraData[3] = func;
			}
			if (ValidInputForm())
            {
				InputForm.SetExtraData("LockFunctions", extraData);
			}
		}
		
		private void ShutDownSerialOperation (DrawAreaControl drawArea, bool cancel)
        {
			ShutDownSerialOperation (drawArea, cancel, null);
		}
		
		/// <summary>
		/// Ends a serial operation; an error with no function name is closed as
		/// CancelCurrentOperation. For errors, the received data is described by its length: empty
		/// gives the nothing message, under 3 characters the ack note, and under 10 the small note,
		/// so "OK" gets the ack note. The error and the data are written to the job log with CRs
		/// replaced by spaces.
		/// </summary>
		private void ShutDownSerialOperation (DrawAreaControl drawArea, bool cancel, string func) {
			string text;
            if(gObsn.error && String.IsNullOrEmpty(func))
            {
				func = "CancelCurrentOperation";
			}
			ClosePort(func);
			EndReadTimer();

			if (gObsn.error) {
				drawArea.StatusMessage("mc.Serial.Timeout.Error.Text", "");
				if (string.IsNullOrEmpty(gObsn.command2)) {
                    gObsn.command2 = PDN_Resources.GetString("mc.Serial.Error.Nothing");
                }
				else if (gObsn.command2.Length < 3) {
					gObsn.command2 = gObsn.command2 + PDN_Resources.GetString("mc.Serial.Error.Ack");
				} else if (gObsn.command2.Length < 10) {
					gObsn.command2 = gObsn.command2 + PDN_Resources.GetString("mc.Serial.Error.Small");
				}
				text = PDN_Resources.GetStringCommon("Error") + ": " + gObsn.errortext + " " + PDN_Resources.GetStringCommon("Data") + ": " + gObsn.command2.Replace('\r',' ');
				drawArea.JobLogMng.WriteTabbedDateLine(text);
			} else if (cancel) {
				drawArea.StatusMessage("mc.Serial.Timeout.Cancel.Text", "");
			}
			// The station fields are unlocked when no setup is in place, and on an error or cancel
			// the sent and received text is logged and cleared. The error flag is always reset,
			// and every func except final posts Start.Console.False.
			if (ValidInputForm()) {
				if (gObsn.stationSetup == '\0') {
					ToggleStation(false, null);				
				}
				
				if (gObsn.error | cancel) {
					writedatalog (1, gObsn.commandSent);
					writedatalog (0, gObsn.commandReceived);
					gObsn.commandSent = "";
					gObsn.commandReceived	= "";
				}	
			}
			gObsn.error = false;

            if (func != "final")
            {
		        PostCommand(drawArea, "Start.Console.False");
            }
		}

		/// <summary>
		/// Any running background worker is cancelled first. Outside manual mode, and unless the
		/// command contains Manual, the form is locked, a busy status is shown and the command goes
		/// to the background worker. Otherwise the work finishes here: setup commands mark the
		/// station as set up, and PerformCommandFinal completes the operation.
		/// </summary>
		private void StartSerialOperation (DrawAreaControl drawArea, string command)
        {
			drawArea.Owner.SendCommand("CancelBackgroundWorker");

			if (!insMgr.ManualMode && !command.Contains("Manual")) {
				ResetFormFunctions(null);
				string text = string.Format(PDN_Resources.GetString("mc.Serial.Wait.Text"), insMgr.InstrumentKey, insMgr.Port);
				drawArea.StatusMessage("", "__BUSY__" + text.Replace('?',' '));
				drawArea.Owner.StartBackgroupWorker (this, command);
				return;
			}
			
			if (command.StartsWith("DtrSta_buttonSetUp")) {
				gObsn.stationSetup = '\x1';
				gSetStation.stationSetup = '\x1';				
			}

			PerformCommandFinal(drawArea, command, null);
		}
		
		/// <summary>
		/// Locks (true) or unlocks the station fields and sets stationSetup in gObsn, gObsnInput
		/// and gSetStation to match. It uses InputForm and insMgr directly, so both must exist.
		/// </summary>
		private void ToggleStation (bool stationsetup, string station)
        {
			if (stationsetup)
            {
				InputForm.SetExtraData("AllowStationChanges", new string[2]{"False", (insMgr.ManualMode ? "True" : "False")});
				InputForm.SetExtraData("SetStationName", new string[2]{"True", station});
				gObsn.stationSetup = '\x1';
				gObsnInput.stationSetup = '\x1';
				gSetStation.stationSetup = '\x1';
			}
            else
            {
				InputForm.SetExtraData("AllowStationChanges", new string[2]{"True", (insMgr.ManualMode ? "True" : "False")});
				InputForm.SetExtraData("SetStationName", new string[2]{"False", ""});
				gObsn.stationSetup = '\0';
				gObsnInput.stationSetup = '\0';
				gSetStation.stationSetup = '\0';
			}
		}
		
		private void StartReadTimer ()
        {
			if (ValidInputForm()) {
				InputForm.SetExtraData("StartTimer");
			}
		}
		
		private void EndReadTimer ()
        {
			if (ValidInputForm()) {
				InputForm.SetExtraData("EndTimer");
			}
		}
		
		private void StartRoverTimer ()
        {
			if (ValidInputForm()) {
				InputForm.SetExtraData("StartRoverTimer");
			}
		}
		
		private void EndRoverTimer ()
        {
			if (ValidInputForm()) {
				InputForm.SetExtraData("EndRoverTimer");
			}
		}
		
		/// <summary>
		/// Stops both timers and disables reading before closing through insMgr, and logs any text
		/// returned as a warning. It then updates the function locks, using CancelCurrentOperation
		/// when func is null.
		/// </summary>
		private void ClosePort (string func)
        {
			EndReadTimer();
			EndRoverTimer();
			gReadPortTimer = false;
			string text = insMgr.ClosePort(func);
			if (!string.IsNullOrEmpty(text)) {
				UpdateReceiveLog(LogMsgType.Warning, text);
			}

			ResetFormFunctions(func == null ? "CancelCurrentOperation" : func);
		}

		/// <summary>
		/// Both short overloads show a message box when the port fails to open.
		/// </summary>
		private bool OpenPort (DrawAreaControl drawArea)
        {
			return OpenPort (drawArea, null, true);
		}
		
		private bool OpenPort (DrawAreaControl drawArea, string func)
        {
			return OpenPort (drawArea, func, true);
		}
		
		/// <summary>
		/// Opens the port with the form's PortData. Without a valid form the port is not opened and
		/// false is returned. The scroll text is cleared except during an automatic scan, so shot
		/// messages accumulate. Any message from insMgr is logged as an error on failure and as a
		/// warning on success.
		/// </summary>
		private bool OpenPort (DrawAreaControl drawArea, string func, bool showerror)
        {
			bool opensuccessfully = false;

			string portData = null;
			if (ValidInputForm()) {
                if (string.IsNullOrEmpty(func) || !func.Contains("DtrSca_buttonObserveAuto"))
                {
					InputForm.SetExtraData("ClearScrollText");
				}
				portData = InputForm.GetExtraData("PortData");

				string errorString = insMgr.OpenPort (func, ref opensuccessfully, portData);
				if (!string.IsNullOrEmpty(errorString)) {
					LogMsgType logType = !opensuccessfully ? LogMsgType.Error : LogMsgType.Warning;
					UpdateReceiveLog(logType, errorString);
				}
			}

			if (showerror && !opensuccessfully) {
                string text = PDN_Resources.GetString("mc.Serial.Open.Error.Text");
                MessageBox.Show(text + " " + "Port Settings.");
			}

			return opensuccessfully;
		}
		
		/// <summary>
		/// Replaces the tracker with a line from (coords[0], coords[1]) to (coords[2], coords[3]).
		/// A point number of 0 leaves that end unnumbered, and ToPointIndex - 1 is 0, the start
		/// end.
		/// </summary>
		private void CreateNewLineTracker (bool killOld, DrawAreaControl drawArea, double[] coords, uint[] ptnos)
        {
			if (killOld) {
				TrackerReset(drawArea);
			}
			CurrentEntity = new DrawLine(drawArea, coords[FromPointIndex], coords[FromPointIndex + 1], coords[FromPointIndex + 2], coords[FromPointIndex + 3]);
			if (ptnos[FromPointIndex] != 0) {
				CurrentEntity.SetPointNo(ToPointIndex - 1, ptnos[FromPointIndex]);
			}

			if (ptnos[ToPointIndex] != 0) {
				CurrentEntity.SetPointNo(ToPointIndex, ptnos[ToPointIndex]);
			}

			CurrentEntity.Invalidate();
			CurrentEntity.AddNewGuideObject();
		}		

		/// <summary>
		/// Removes the tracker line and all guide entities and asks for a redraw.
		/// </summary>
		public override void TrackerReset (DrawAreaControl drawArea)
        {
			DestroyCurrentEntity();
			drawArea.GuideMng.ClearGuideEntities();
			drawArea.ViewRefreshRequired = true;
		}
		
		/// <summary>
		/// Draws the rubber-band line between the station and backsight point numbers.
		/// </summary>
		public override void TrackerUpdate (DrawAreaControl drawArea, int handle, PointD clickPoint, uint snapptno, bool select)
        {
			base.TrackerDrawLine(drawArea, handle, clickPoint, snapptno, select, gSetStation.from, gSetStation.topt);
		}
		
		/// <summary>
		/// On the Station page, steps 1 and 2 pick the station and the backsight by snapping to a
		/// point. Picking the station clears the old line, the point number goes into data[step -
		/// 1], and the tool advances so focus lands on the next field. On the Setout page, step 6
		/// picks the setout point. A miss (point 0) changes nothing.
		/// </summary>
		public override void OnMouseUp (DrawAreaControl drawArea, MouseEventArgs e)
        {
			AllowToolPointerMouseActions = true;
			PointD point = drawArea.BackTrackMouseD(e.Location);
			PointI backpt = new PointI (e.Location);
			string[] data = new string[10];
			if (pagekey > -1) {
				SetCurrentEditControl(-1, true);
				switch ((FormEnums.DataRecorderFormPages) pagekey) {
					case FormEnums.DataRecorderFormPages.Scanner:
						break;

					case FormEnums.DataRecorderFormPages.Station:
						if (CurrentStep != 1 && CurrentStep != 2) {
							break;
						}
						uint ptno = SnapGuidePoint(drawArea, backpt, ref point, false);
						if (!BreakCurrentAction) {
							if (ptno == 0) {
								break;
							}
							if (CurrentStep == 1) {
								TrackerReset(drawArea);
								gSetStation.from = ptno;
							} else {
								gSetStation.topt = ptno;
							}
							data[CurrentStep - 1] = App.PgmSet.IntegerText(ptno);
							NextStep();
							InputDataKey = CurrentStep;
							AllowToolPointerMouseActions = false;
						}
						else
						{
							AllowToolPointerMouseActions = false;
						}
						break;

					case FormEnums.DataRecorderFormPages.Setout:
						if (CurrentStep == 6) {
							uint setoutPtno = SnapGuidePoint(drawArea, backpt, ref point, false);
							if (!BreakCurrentAction) {
								if (setoutPtno != 0) {
									gObsnInput.ptno = setoutPtno;
									data[CurrentStep - 1] = App.PgmSet.IntegerText(setoutPtno);
									InputDataKey = CurrentStep;
									AllowToolPointerMouseActions = false;
								}
							}
							else
							{
								AllowToolPointerMouseActions = false;
							}
						}
						break;
				}
			}

			// After a pick, the new field is filled and focused; otherwise focus leaves the edit
			// controls. BreakCurrentAction skips both.
			if (ValidInputForm() && !BreakCurrentAction) {
				if (InputDataKey > -1) {
					InputSetData (data, pagekey);
					InputSetFocusToControl (InputDataKey, pagekey);
				} else {
					InputSetFocusToControl (false);					
				}
			}
			base.OnMouseUp(drawArea, e);
		}
		
		/// <summary>
		/// Follows the field being edited: station field 1 highlights snap points, field 2 draws a
		/// line from the station, and Setout field 6 highlights snap points. Each of these cases
		/// clears AllowToolPointerMouseActions.
		/// </summary>
		public override void OnMouseMove (DrawAreaControl drawArea, MouseEventArgs e)
        {
			AllowToolPointerMouseActions = true;
			SetCursor(drawArea);
			PointD point = drawArea.BackTrackMouseD(e.Location);
			PointI backpt = new PointI (e.Location);
			if (pagekey > -1) {
				CurrentStep = CurrentEditControl();
				switch ((FormEnums.DataRecorderFormPages) pagekey) {
					case FormEnums.DataRecorderFormPages.Scanner:
						break;

					case FormEnums.DataRecorderFormPages.Station:
						if (CurrentStep == 1) {
							SnapPoint = SnapTypeAllowed.PointSnap;
							SnapGuidePoint(drawArea, backpt, ref point);
							AllowToolPointerMouseActions = false;
						} else if (CurrentStep == 2) {
							SnapPoint = SnapTypeAllowed.PointSnap;
							TrackerDrawLineMouseMove(drawArea, backpt, ref point, gSetStation.from, gSetStation.topt);
							AllowToolPointerMouseActions = false;
						}
						break;

					case FormEnums.DataRecorderFormPages.Setout:
						if (CurrentStep == 6) {
							SnapPoint = SnapTypeAllowed.PointSnap;
							SnapGuidePoint(drawArea, backpt, ref point);
							AllowToolPointerMouseActions = false;
						}
						break;
				}
			}
			base.OnMouseMove(drawArea, e);
		}
	}
}
