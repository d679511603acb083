/*
 * Holds serial-port and instrument settings for a connection, and extends the serial command
 * settings with rover-tracking options. Serial_Data.SetData parses a line of key:value tokens into
 * port parameters and passes any instrument key to SetInstrument. SetInstrument decodes the key's
 * first and third characters into the DATAREC and pentax codes that IsNMEADevice tests.
 * SerialDataRoverCommand adds rover thresholds, display switches and two-slot sample arrays, and
 * its Copy transfers the rover settings before handing off to the base class.
 */
using System;

namespace JaltaRa
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class SerialDataRoverCommand : SerialDataCommand
    {
        public bool RoverStart = true;
        public int CloseReadTimeOut = 300000;  //Commands to close Rover COM port.  If zero or less, this command NEVER stops listening.
        public string StartCommand; //Characters that will signify start of 'good' data
        public double DeltaTime, DeltaDistance, DeltaAltitude, DeltaBearing;
        public bool ShowSpeed, ShowDistance, ShowBearing;

        /// <summary>
        /// Each quantity gets exactly two slots, and Copy does not transfer these arrays, so a
        /// copied command keeps its own samples.
        /// </summary>
        public DateTime[] Times = new DateTime[2];
        public double[] Distances = new double[2];
        public double[] Altitudes = new double[2];
        public double[] Bearings = new double[2];
        public double[] Eastings = new double[2];
        public double[] Northings = new double[2];

        public bool DeltaTimeFlag = false;
        public bool DeltaDistanceFlag = false;
        public bool DeltaAltitudeFlag = false;
        public bool DeltaBearingFlag = false;

        public double elapsedSeconds;

        public string TextLayerName = "ROVER_TEXT";
        public string Code = "ROVER";

        public SerialDataRoverCommand()
            : base()
        {
        }

        public SerialDataRoverCommand(Serial_Data sd, char stationSetupData)
            : base(sd, stationSetupData)
        {
        }
        /// <summary>
        /// Copies the thresholds, display switches, layer name, code and the four delta flags from
        /// datain, then lets base.Copy handle the inherited settings; RoverStart and elapsedSeconds
        /// keep their current values.
        /// </summary>
        public void Copy(SerialDataRoverCommand datain) //Copy this object without losing the AutoCommand, CommandLines, etc. 
        {
            this.CloseReadTimeOut = datain.CloseReadTimeOut;
            this.StartCommand = datain.StartCommand;
            this.DeltaTime = datain.DeltaTime;
            this.DeltaDistance = datain.DeltaDistance;
            this.DeltaAltitude = datain.DeltaAltitude;
            this.DeltaBearing = datain.DeltaBearing;
            this.ShowSpeed = datain.ShowSpeed;
            this.ShowDistance = datain.ShowDistance;
            this.ShowBearing = datain.ShowBearing;
            this.TextLayerName = datain.TextLayerName;
            this.Code = datain.Code;

            this.DeltaTimeFlag = datain.DeltaTimeFlag;
            this.DeltaDistanceFlag = datain.DeltaDistanceFlag;
            this.DeltaAltitudeFlag = datain.DeltaAltitudeFlag;
            this.DeltaBearingFlag = datain.DeltaBearingFlag;

            base.Copy(datain);
        }
    }
    [System.Runtime.InteropServices.ComVisible(false)]
    public class Serial_Data
    {
        public int baud = 0;
        public int databits = 0;
        public string parity = null;
        public string stopbits = null;
        public string port = null;
        public string handshake = null;
        public char open = '\0';
        public char beam = '\0';
        public int pentax = 0;
        public char logfile = '\u0001';
        public int DATAREC = 0;
        public int sendwait = 10; //msec * 1000
        public int receivewait = 10; //msec * 1000
        public int readtick = 50;
        /// <summary>
        /// The default key "000" decodes in SetInstrument to DATAREC 0 and pentax 0, which match
        /// the defaults above.
        /// </summary>
        public string instrumentKey = "000";
        public bool instrumentDisabled = false;
        public bool manualClose = true; // commands like "close".  True if the user only wants this instance closed with a manual close command.  Greater batch (like "close all") must be sent for this instance to close otherwise.

        /// <summary>
        /// True only when DATAREC is 7 and pentax is 1 or 2; for example, key "701" decoded by
        /// SetInstrument gives DATAREC 7 and pentax 1, so this returns true.
        /// </summary>
        public bool IsNMEADevice
        {
            get
            {
                if (DATAREC == 7 && pentax == 1) // po RTK - NMEA support
                    return true;
                else if (DATAREC == 7 && pentax == 2) // PathFinder - NMEA support
                    return true;
                else
                    return false;
            }
        }

        public char[] flags = new char[40];


        // Function to set or change the port for I/O operations.
        public bool SetData(string portdata)
        {
            // Only databits, parity, stopbits, instrumentDisabled and manualClose are reset before
            // parsing; baud, port, handshake, the waits and the instrument codes keep their
            // previous values unless the line names them.
            this.databits = 8;
            this.parity = "none";
            this.stopbits = "1";
            instrumentDisabled = false;
            manualClose = true;
            try
            {
                // Tokens are split on single tabs or spaces, so a run of spaces yields empty
                // tokens, which are skipped as having no value; a value can never contain a space
                // itself.
                string[] portInfo = portdata.Split(new char[2] { '\t', ' ' });

                foreach (string a in portInfo)
                {
                    // A token without a colon gives index 0, so v is the whole token, but it then
                    // matches none of the key prefixes and changes nothing.
                    int i = a.IndexOf(':') + 1; //only look for the ':'
                    if (i > -1)
                    {
                        string v = a.Substring(i); //grab the value
                        if (!string.IsNullOrEmpty(v))
                        {
                            v = v.Trim();
                            // Key prefixes are matched case-sensitively, while the two boolean
                            // values are lower-cased and compared with "true", so any other text
                            // means false. Example: "port:COM3 baud:9600 sendwait:0.5" sets port
                            // to COM3, baud to 9600 and sendwait to 500.
                            if (a.StartsWith("port:"))
                                this.port = v;
                            else if (a.StartsWith("baud:"))
                                this.baud = int.Parse(v);
                            else if (a.StartsWith("databits:"))
                                this.databits = int.Parse(v);
                            else if (a.StartsWith("stopbits:"))
                                this.stopbits = v;
                            else if (a.StartsWith("parity:"))
                                this.parity = v;
                            else if (a.StartsWith("flowcontrol:"))
                                this.handshake = v;
                            else if (a.StartsWith("instrumentkey:"))
                                this.SetInstrument(v);
                            else if (a.StartsWith("sendwait:"))
                                this.sendwait = (int)(double.Parse(v) * 1000);
                            else if (a.StartsWith("readtick:"))
                                this.readtick = int.Parse(v); // no 1000 multiplier
                            else if (a.StartsWith("receivewait:"))
                                this.receivewait = (int)(double.Parse(v) * 1000);
                            else if (a.StartsWith("instrumentdisabled:"))
                                this.instrumentDisabled = (v.ToLower() == "true");
                            else if (a.StartsWith("manualclose:"))
                                this.manualClose = (v.ToLower() == "true");
                        }
                    }
                }
                return true;
            }
            catch (Exception errval)
            {
                // Any parse failure, such as a non-numeric baud, surfaces as a plain Exception
                // that carries only the original message; settings parsed from earlier tokens stay
                // applied.
                throw (new Exception(errval.Message));
            }
        }
        public void SetInstrument(string data)
        {
            // A null key or one shorter than three characters changes nothing, not even
            // instrumentKey.
            if (!string.IsNullOrEmpty(data) && data.Length >= 3)
            {
                this.instrumentKey = data;
                try
                {
                    // Only the upper-case letters A to G map to DATAREC 10 to 16; any other first
                    // character must be a digit, which gives 0 to 9. Example: "B03" gives DATAREC
                    // 11 and pentax 3.
                    switch (data.Substring(0, 1))
                    {
                        case "A":
                            DATAREC = 10;
                            break;
                        case "B":
                            DATAREC = 11;
                            break;
                        case "C":
                            DATAREC = 12;
                            break;
                        case "D":
                            DATAREC = 13;
                            break;
                        case "E":
                            DATAREC = 14;
                            break;
                        case "F":
                            DATAREC = 15;
                            break;
                        case "G":
                            DATAREC = 16;
                            break;
                        default:
                            // If this parse fails, the catch below leaves DATAREC and pentax
                            // unchanged, although instrumentKey has already been replaced.
                            DATAREC = int.Parse(data.Substring(0, 1));
                            break;
                    }
                    // The third character becomes pentax and the second is never examined; if the
                    // third character is not a digit, the old pentax stays while DATAREC has
                    // already changed.
                    pentax = int.Parse(data.Substring(2, 1));
                }
                catch { }
            }
        }
    }
}
