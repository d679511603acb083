/*
 * Puts a serial port manager and a model-specific instrument driver behind one object, so callers
 * can send survey commands and read replies. OpenPort opens or flushes the port and fetches
 * serialData, which carries the instrument type code. CheckInstrument runs at the start of each
 * command method and builds or rebuilds the driver whenever that code changes, then loads the
 * driver's message texts. Command methods hand the port to the driver, and four of them answer
 * from the command object instead when manualentry is 1. Before a successful OpenPort, serialData
 * is null and no driver exists.
 */
using System;
using System.Collections.Generic;
using System.Threading;
namespace DrawTools
{
	public class InstrumentManager
	{
		/// <summary>
		/// Created in the constructor with the list of ports to avoid; used until Dispose.
		/// </summary>
		private JaltaRa.SerialPortManager mcComPort = null;
        /// <summary>
        /// Set only by CheckInstrument, once serialData is available.
        /// </summary>
        private JaltaRa.DataRecorder.InstrumentBase mcInstrument = null;
        /// <summary>
        /// Fetched from the port by OpenPort; IsNMEADevice, InstrumentKey and Port read it
        /// directly.
        /// </summary>
        private JaltaRa.Serial_Data serialData = null;

        private CommonSettings.CurrentSettings PgmSet = null;
        private Object parent = null;

        /// <summary>
        /// Text from the most recent ReadData, emptied at the start of each call.
        /// </summary>
        public string gLastDataString = "";

        private int ControlID = -1;

        public InstrumentManager(Object owner, CommonSettings.CurrentSettings pgmset, int controlID, List<string> badPorts)
        {
            parent = owner;
            PgmSet = pgmset;

            ControlID = controlID;
            mcComPort = new JaltaRa.SerialPortManager(badPorts);
            mcInstrument = null;
        }

        public void Clear()
        {
            if (mcComPort != null)
            {
                mcComPort.Clear();
            }
        }
        /// <summary>
        /// Clears the manual-close flag before closing with type 9 and disposing the port, then
        /// disposes and drops the driver.
        /// </summary>
        public void Dispose()
        {
            if (mcComPort!=null)
            {
                mcComPort.ManualClose = false;
                mcComPort.CloseSerial(9, false);
                mcComPort.Dispose();
            }
            if (mcInstrument != null)
            {
                mcInstrument.Dispose();
                mcInstrument = null;
            }
        }

        public bool ManualMode 
        {
            get { return mcComPort.InstrumentDisabled; } 
        }
        public bool IsOpen 
        {
            get { return mcComPort.IsOpen;  } 
        }
        public bool ManualClose
        {
            get { return mcComPort.ManualClose;  }
        }
        public bool IsNMEADevice
        {
            // The disabled check comes first, so serialData is not read when the instrument is
            // disabled.
            get { return !mcComPort.InstrumentDisabled && serialData.IsNMEADevice; }
        }
        public string InstrumentKey
        {
            get { return serialData.instrumentKey; }
        }
        public string Port
        {
            get { return serialData.port; }
        }
        /// <summary>
        /// Clears earlier NMEA strings and the response flag before the driver runs. For "rover"
        /// the response counts as received when position data can be extracted; for "station" it
        /// does when the driver returns more than 10, which also sets stationSetup to 1.
        /// </summary>
        public int GetGPSCommands(JaltaRa.GPS.GPSData gdata, JaltaRa.SerialDataCommand glb, string func, Object sender)
        {
            CheckInstrument();
            gdata.NMEAStrings.Clear();
            glb.ResponseReceived = false;
            int retn = mcInstrument.GetGPSCommands(gdata, glb, mcComPort, func, sender);
            if (func == "rover")
            {
                if (gdata.GetPositionData(func))
                {
                    glb.ResponseReceived = true;
                }
            }
            else if (func == "station" && retn > 10)
            {
                glb.stationSetup = (char)1;
                glb.ResponseReceived = true;
            }
            return retn;
        }
        public int SendStationCommands(JaltaRa.SerialDataCommand glb, string func, Object sender)
        {
            CheckInstrument();
            int retn =  mcInstrument.SendStationCommands(glb, mcComPort, func, sender);
            // The driver's return value is stored as a character code, so 1 becomes (char)1.
            glb.stationSetup = (char)retn;
            return retn;
        }
        public int SendTrackingCommands(JaltaRa.SerialDataCommand glb, string func, Object sender)
        {
            CheckInstrument();
            return mcInstrument.SendTrackingCommands(glb, mcComPort, func, sender);
        }
        public int SendSetoutCommands(JaltaRa.SerialDataCommand glb, string func, Object sender)
        {
            CheckInstrument();
            // Manual entry returns 0 and marks the response received without touching the port.
            if (glb.manualentry == 1)
            {
                glb.ResponseReceived = true;
                return 0;
            }
            else
            {
                return mcInstrument.SendSetoutCommands(glb, mcComPort, func, sender);
            }
        }
        public int WriteCommandLine(string data, JaltaRa.SerialDataCommand glb, Object sender)
        {
            CheckInstrument();
            // Unread input is flushed and the command recorded on glb before the driver writes it.
            mcComPort.Flush();
            glb.RecordSentCommand(data);
            return mcInstrument.WriteCommandLine(data, mcComPort, glb,  sender);
        }
        public double GetObservationLine(JaltaRa.SerialDataCommand glb, ref double va, ref double sd, Object sender)
        {
            CheckInstrument();
            // Manual entry shows an alert and returns the caller's glb.ha; va is set to 90 only
            // when iszero treats it as zero, and other values are kept.
            if (glb.manualentry == 1)
            {
                mcInstrument.DisplayUserAlert(glb, 1, "Instrument Disabled. Enter Observations manually.");
                if (JaltaRa.SurveyMaths.iszero(va))
                {
                    va = 90;
                }
                return glb.ha;
            }
            else
            {
                return mcInstrument.GetObservationLine(glb, ref va, ref sd, mcComPort, sender);
            }
        }
        public double GetObservationHA(JaltaRa.SerialDataCommand glb, Object sender)
        {
            CheckInstrument();
            // Manual entry reports the command as unsupported and returns the caller's glb.ha.
            if (glb.manualentry == 1)
            {
                mcInstrument.CommandNotSupported(glb, false);
                return glb.ha;
            }
            else
            {
                return mcInstrument.GetObservationHA(glb, mcComPort, sender);
            }
        }
        /// <summary>
        /// Returns -1 when the driver flags an error, so callers can tell a failed read from a real
        /// height. With manual entry it returns glb.instrumentHeight, the height the caller holds.
        /// </summary>
        public double GetInstrumentHeightLine(JaltaRa.SerialDataCommand glb, Object sender)
        {
            CheckInstrument();
            if (glb.manualentry == 1)
            {
                mcInstrument.CommandNotSupported(glb, false);
                return glb.instrumentHeight;
            }
            else
            {
                double ht = mcInstrument.GetInstrumentHeightLine(glb, mcComPort, sender);
                if (glb.Error)
                {
                    // The driver's error is reported before the height is replaced with -1.
                    mcInstrument.CommandError(glb, false);
                    ht = -1;
                }
                return ht;
            }
        }
        /// <summary>
        /// Builds the driver if needed, then writes the raw text through the port manager and
        /// returns its result.
        /// </summary>
        public int WriteSerialString(string data)
        {
            CheckInstrument();
            return mcComPort.WriteSerialString(data);
        }
        public int ReadData(ref bool cancel)
        {
            gLastDataString = "";
            CheckInstrument();
            return mcComPort.ReadData(ref gLastDataString, null, ref cancel, false);
        }
        /// <summary>
        /// Does nothing until OpenPort has fetched serialData. An NMEA device always gets the GPS
        /// driver. Otherwise codes 1 to 8 each pick a driver class, with 6 and 8 sharing one and 7
        /// using the same class as NMEA devices, and any other code gets InstrumentBase.
        /// </summary>
        public void CheckInstrument()
        {
            if (serialData != null)
            {
                if (mcInstrument == null || mcInstrument.Model != serialData.DATAREC)
                {
                    if (serialData.IsNMEADevice)
                    {
                        mcInstrument = new JaltaRa.DataRecorder.InstrumentGarminGPS(parent, serialData.DATAREC);
                    }
                    else
                    {
                        switch (serialData.DATAREC)
                        {
                            case 1:
                                mcInstrument = new JaltaRa.DataRecorder.InstrumentPentax(parent, serialData.DATAREC);
                                break;
                            case 2:
                                mcInstrument = new JaltaRa.DataRecorder.InstrumentNikon(parent, serialData.DATAREC);
                                break;
                            case 3:
                                mcInstrument = new JaltaRa.DataRecorder.InstrumentSokkia(parent, serialData.DATAREC);
                                break;
                            case 4:
                                mcInstrument = new JaltaRa.DataRecorder.InstrumentTrimble(parent, serialData.DATAREC);
                                break;
                            case 5:
                                mcInstrument = new JaltaRa.DataRecorder.InstrumentLeica(parent, serialData.DATAREC);
                                break;
                            case 6:
                                mcInstrument = new JaltaRa.DataRecorder.InstrumentTopcon(parent, serialData.DATAREC);
                                break;
                            case 7:
                                mcInstrument = new JaltaRa.DataRecorder.InstrumentGarminGPS(parent, serialData.DATAREC);
                                break;
                            case 8:
                                mcInstrument = new JaltaRa.DataRecorder.InstrumentTopcon(parent, serialData.DATAREC);
                                break;
                            default:
                                mcInstrument = new JaltaRa.DataRecorder.InstrumentBase(parent, serialData.DATAREC);
                                break;
                        }
                    }
                    // Unit flags are copied only when the driver is built, so a later change in
                    // PgmSet reaches the driver only after the model changes.
                    mcInstrument.DistanceFeet = PgmSet.DistanceFeet;
                    mcInstrument.DistanceSurveyFeet = PgmSet.DistanceSurveyFeet;

                    LoadMessageText();
                }
            }
        }
        /// <summary>
        /// Entries starting "DRS" are replaced by the resource text under
        /// "mc.Serial.&lt;name&gt;.Text", for example "mc.Serial.DRString120.Text"; the rest pass
        /// through unchanged. The index comments mark positions the driver relies on, so entries
        /// must keep their order.
        /// </summary>
        private void LoadMessageText()
        {
            string[] extraStrings = {"Bad Station Point.",//0
                                     "Bad Backsight Point.",//1
                                     "Observation ",//2
                                     "Error - no return signal from theodolite/GPS",//3
                                     "Point instrument to backsight and manually set ",//4
                                     "DRString120",//5
                                     "DRString120B",//6
                                     "DRString120C",//7
                                     "Bad Prism Height.",//8
                                     "Bad Setout Point.",//9
                                     "Instrument Disabled. Enter Observations manually.",//10
                                     "Function is not yet supported by this instrument. Enter Observations manually."};//11

            // Built in parallel with extraStrings so each key and its text share an index.
            string[] extraResString = new string[extraStrings.Length];
            int cnt = 0;
            foreach (string str in extraStrings)
            {
                if (str.StartsWith("DRS"))
                {
                    extraResString[cnt++] = ResourcesBase.PDN_Resources.GetString("mc.Serial."+str+".Text");
                }
                else
                {
                    extraResString[cnt++] = str;
                }
            }
            mcInstrument.LoadStringResources(extraStrings, extraResString);
        }
		public string GetPort()
		{
            if (mcComPort != null)
            {
                return mcComPort.GetPort();
            }
            return "";
        }
        public JaltaRa.SerialDataCommand GetSerialDataCommand(char stationsetup)
        {
            return new JaltaRa.SerialDataCommand(serialData, stationsetup);
        }
        public JaltaRa.SerialDataRoverCommand GetSerialDataRoverCommand(char stationsetup)
        {
            return new JaltaRa.SerialDataRoverCommand(serialData, stationsetup);
        }

        /// <summary>
        /// Returns 0 when no driver exists; BridevioCommsManager.Store compares that as "0000".
        /// </summary>
        public int CalcBCC(object str, int brand)
        {
            if (mcInstrument != null)
            {
                return mcInstrument.calcBCC(str, brand);
            }
            return 0;
        }
        /// <summary>
        /// rt is false only when opening a closed port failed. An open port is just flushed, and a
        /// disabled instrument counts as success.
        /// </summary>
        public string OpenPort(string func, ref bool rt, string portData)
        {
            rt = true;
            string msg = "";
            if (mcComPort.IsOpen)
            {
                mcComPort.Flush();
            }
            else
            {
                mcComPort.OpenSerial('R', portData);

                if (ManualMode)
                {
                    rt = true;
                    msg = "Instrument Disabled.\n";
                }
                else if (mcComPort.IsOpen)
                {
                    rt = true;
                    msg = "Port Open.\n";
                    Base.Platform.DoEvents();
                    mcComPort.Flush();
                    Thread.Sleep(20);
                    // After opening, the input is flushed, control character 2 is sent and the
                    // input is flushed again, with 20 ms pauses between the steps.
                    mcComPort.WriteSerialChar((char)2);
                    Thread.Sleep(20);
                    mcComPort.Flush();
                }
                else
                {
                    msg = "Port Open Failed.\n";
                    rt = false;
                }
            }
            if (rt)
            {
                // Also runs when the port was already open, so every successful call rebinds the
                // control ID and refreshes serialData.
                mcComPort.SetControlID(ControlID, parent, PgmSet.MessageMng);
                serialData = mcComPort.GetSerialData();
            }
            return msg;
        }
        /// <summary>
        /// Sets the disabled flag first, so ClosePort sees the new mode and closes with type 3.
        /// </summary>
        public void ToggleInstrument(bool disable)
        {
            mcComPort.InstrumentDisabled = disable;
            ClosePort("input");

        }
        public string ClosePort(string func)
		{
            string msg = "";
            // Type 9 is used for "final" and "btnClosePort" and type 3 for every other caller,
            // including null.
            ushort type = 3;
            if (func != null)
            {
                if (func.Equals("final") || func.Equals("btnClosePort"))
                {
                    type = 9;
                }
            }
            // An open port in normal use ends through SerialEnd. A port open while disabled or
            // manually closed goes through CloseSerial with the chosen type, and the message stays
            // empty if it is still open afterwards.
            if (mcComPort.IsOpen && !ManualMode && !mcComPort.ManualClose)
            {
                mcComPort.SerialEnd();
                msg = "Port Closed.\n";
            }
            else if (!mcComPort.IsOpen)
            {
                msg = "Port is already closed.\n";
            }
            else
            {
                mcComPort.CloseSerial(type, true);
                if (!mcComPort.IsOpen)
                {
                    msg = "Port Closed.\n";
                }
            }
            return msg;
        }

    }
}
