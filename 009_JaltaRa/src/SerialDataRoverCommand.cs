/*
 * Carries the settings for reading ROVER command data over serial, layered on SerialDataCommand: a
 * start command, a close-read timeout, the text layer name and code, delta values with matching
 * enable flags, and show switches for speed, distance and bearing. Copy moves those settings from
 * another instance and then hands that instance to the base Copy for the inherited part.
 */
using System;
using System.IO.Ports;

namespace JaltaRa
{
    /// <summary>
    /// Serial instructions for ROVER command files. 
    /// </summary>
    public class SerialDataRoverCommand : SerialDataCommand
    {
        public string StartCommand;
        public bool RoverStart = true;
        /// <summary>
        /// 5 * 60000 gives 300000 milliseconds.
        /// </summary>
        public int CloseReadTimeOut = 5 * 60000; //close read after 5 minutes even if close command not read

        public string TextLayerName = "ROVER_TEXT";
        public string Code = "ROVER";

        /// <summary>
        /// Each of these six arrays has exactly two slots; nothing in this class fills them, and
        /// Copy leaves them untouched.
        /// </summary>
        public DateTime[] Times = new DateTime[2];
        public double[] Distances = new double[2];
        public double[] Altitudes = new double[2];
        public double[] Bearings = new double[2];
        public double[] Eastings = new double[2];
        public double[] Northings = new double[2];

        public double DeltaTime;
        public double elapsedSeconds;
        public double DeltaDistance;
        public double DeltaAltitude;
        public double DeltaBearing;
        public bool ShowSpeed;
        public bool ShowDistance;
        public bool ShowBearing;
        public bool DeltaTimeFlag;
        public bool DeltaDistanceFlag;
        public bool DeltaAltitudeFlag;
        public bool DeltaBearingFlag;

        public SerialDataRoverCommand()
        {
        }

        /// <summary>
        /// Forwards the port settings and setup character to the base constructor; the rover fields
        /// keep their initializer values.
        /// </summary>
        public SerialDataRoverCommand(Serial_Data sd, char stationSetupData) : base(sd, stationSetupData)
        {
        }

        /// <summary>
        /// Copies the start command, timeout, layer name, code, delta values, flags and show
        /// switches, but not RoverStart, elapsedSeconds or the two-slot arrays.
        /// </summary>
        public void Copy(SerialDataRoverCommand datain)
        {
            CloseReadTimeOut = datain.CloseReadTimeOut;
            StartCommand = datain.StartCommand;
            DeltaTime = datain.DeltaTime;
            DeltaDistance = datain.DeltaDistance;
            DeltaAltitude = datain.DeltaAltitude;
            DeltaBearing = datain.DeltaBearing;
            ShowSpeed = datain.ShowSpeed;
            ShowDistance = datain.ShowDistance;
            ShowBearing = datain.ShowBearing;
            TextLayerName = datain.TextLayerName;
            Code = datain.Code;
            DeltaTimeFlag = datain.DeltaTimeFlag;
            DeltaDistanceFlag = datain.DeltaDistanceFlag;
            DeltaAltitudeFlag = datain.DeltaAltitudeFlag;
            DeltaBearingFlag = datain.DeltaBearingFlag;

            base.Copy(datain);
        }

    }

}
