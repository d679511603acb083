/*
 * Holds one recorded observation: measured angles and distances, derived coordinates, target point
 * details and the status copied from the serial command that produced it. SaveCommandStatus copies
 * a driver's results from a SerialDataCommand. SetHDVD reduces va and sd to hd and vd, while
 * SetManual works the other way for typed-in hd and vd. SetCoord adds the ha and hd offsets to the
 * position held in e, n and h. TargetAvailable reads the copied device status.
 */
using System;

namespace JaltaRa.DataRecorder
{
    /// <summary>
    /// Recorded Observations
    /// </summary>
    public class Observation
    {
        public char[] flags = new char[14];
        public uint ptno;
        public uint lastpt;
        public uint point01;
        public uint point02;
        public string purpose;
        public string setupID;

        public int str;
        public int file01;

        public double ha;
        public double va;
        public double sd;
        public double hd;                       // horizontal distance
        public double vd;                       // vertical distance
        public double prismht;
        public double ht;
        public double prevht;
        public double brg;
        public double dst;

        public double haScanDelta;
        public double haScanSteps;
        public double haScanAngle;
        public double vaScanDelta;
        public double vaScanSteps;
        public double vaScanAngle;

        /// <summary>
        /// e, n and h are the starting position that SetCoord adds its offsets to.
        /// </summary>
        public double e;
        public double n;
        public float h;

        public double eChk;                     // check coordinates
        public double nChk;
        public float hChk;

        /// <summary>
        /// Both SetCoordinates and SetCoord write these three fields, so the later call wins.
        /// </summary>
        public double eastGPS;                  // gps derived coordinates
        public double northGPS;
        public float heightGPS;

        public int positionCount;               // continous position collection count
        public int positionProcessedCount;

        // target
        public string targetPointName;
        public string targetPointCode;
        public string targetPointDesc;
        public string targetLayer;
        public bool targetPointCodeSet;
        public bool targetHeightSet;
        public bool targetContourable;
        public bool targetContourableSet;       // signifies above variable is not used
        public bool cancel;
        public bool position;
        public bool msg01;
        public bool TimeOut;
        public bool error;
        public bool responseok;
        public string errortext;
        public char observation2d;
        public char roverReasonCode;        // 0 - normal collection 1 - pause 2 - stop
        public float instrumentHeight;      // instrument height
        public bool instrumentDisabled;     // hand data entry for observations; no interrogation of equipment

        public double offsetLeftRight;      // observation offset left/right value
        public double offsetInOut;          // observation offset in/out value
        public double offsetUpDown;         // observation offset up/down value

        public string commandSent;
        public string commandReceived;
        public string dataToSend;

        public char datetimestamp;
        public char stationSetup;

        public string command1;
        public string command2;

        public ObservationType ObservationType;
        public SerialDeviceResponse DeviceResponse;

        public Observation()
        {
            ObservationType = ObservationType.Coordinate;
        }
        public Observation(ObservationType type)
        {
            ObservationType = type;
        }
        /// <summary>
        /// This constructor leaves ObservationType at its default, Unknown.
        /// </summary>
        public Observation(double east, double north, double height)
        {
            SetCoordinates(east, north, height, true, 0);
        }

        //  saves the serial command status information to this observation record
        public void SaveCommandStatus(SerialDataCommand sdCommand)
        {
            // An error always forces cancel, and a cancelled record never reports TimeOut. Because
            // the error check comes first, an error also clears TimeOut.
            this.DeviceResponse = sdCommand.DeviceResponse;
            this.cancel = sdCommand.Cancel;
            this.error = sdCommand.Error;
            if (this.error)
            {
                this.cancel = true;
            }

            this.errortext = sdCommand.ErrorText;
            this.responseok = sdCommand.ResponseOk();
            this.stationSetup = sdCommand.stationSetup;
            this.command1 = sdCommand.command1;
            this.command2 = sdCommand.command2;
            this.msg01 = sdCommand.msg01;
            this.position = sdCommand.position;
            this.commandSent = sdCommand.commandSent;
            this.commandReceived = sdCommand.commandReceived;
            if(cancel == true)
            {
                this.TimeOut = false;
            }
            else
            {
                this.TimeOut = sdCommand.TimeOut;
            }
        }

        //  make a copy of the code information on the target record
        public void SetDetails(uint pt, string code, bool codeSet, bool cont)
        {
            this.ptno = pt;
            this.targetPointName = pt.ToString();
            this.targetPointCode = code;
            this.targetPointCodeSet = codeSet;              // User specified a code 
            this.targetContourable = false;
            this.targetContourableSet = false;
            // targetContourableSet is true only when cont is true, so a false cont looks the same
            // as a value never set.
            if (cont)
            {
                this.targetContourable = true;
                this.targetContourableSet = true;
            }
            this.targetPointDesc = "";
        }

        //  make a copy of the measured angles
        public void SetHaVaSd(Observation datain)
        {
            SetHaVaSd(datain.ha, datain.va, datain.sd);
        }

        public void SetHaVaSd(double ha, double va, double sd)
        {
            this.ha = ha;
            this.va = va;
            this.sd = sd;
        }

        public void SetHdVd(Observation datain)
        {
            SetHdVd(datain.hd, datain.vd);
        }
        public void SetHdVd(double hd, double vd)
        {
            this.hd = hd;
            this.vd = vd;
        }

        /// <summary>
        ///  Sets the coordinate x, y, z on the target position
        /// </summary>
        /// <param name="east">x coordinate</param>
        /// <param name="north">y coordinate</param>
        /// <param name="height">z coordinate</param>
        public void SetCoordinates(double east, double north, double height)
        {
            SetCoordinates(east, north, height, true, 0);
        }

        /// <summary>
        /// When hgtSet is false the given height is dropped and defaultHeight is stored instead;
        /// targetHeightSet records which one happened.
        /// </summary>
        public void SetCoordinates(double east, double north, double height, bool hgtSet, float defaultHeight)
        {
            this.eastGPS = east;
            this.northGPS = north;
            this.heightGPS = (float)height;
            if (!hgtSet)
            {
                this.heightGPS = defaultHeight;
            }
            this.targetHeightSet = hgtSet;
        }

        //  utilities for manual data entry
        public void SetManual()
        {
            double cos = 0;

            // Manual entry: sd is worked out from hd and vd, e.g. 3 and 4 give 5. A positive vd
            // gives a zenith angle below 90, as SetHDVD reads it.
            if (!SurveyMaths.iszero(this.hd) || !SurveyMaths.iszero(this.vd))
            {
                this.sd = System.Math.Sqrt((this.hd * this.hd) + (this.vd * this.vd));
            }
            else
            {
                this.sd = 0;
            }

            // For hd 3 and vd 4, cos is 0.6, Acos gives 53.13 degrees and va becomes 36.87; with
            // vd -4, va becomes 143.13. When hd and vd are both zero, va is left as it was.
            if (!SurveyMaths.iszero(this.sd))
            {
                cos = this.hd / this.sd;
                if (this.vd > 0)
                {
                    this.va = 90 - SurveyMaths.radtodeg(System.Math.Acos(cos));
                }
                else
                {
                    this.va = 90 + SurveyMaths.radtodeg(System.Math.Acos(cos));
                }
            }
        }

        public void SetCoord(double hereEast, double hereNorth)
        {
            this.e = hereEast;
            this.n = hereNorth;
            SetCoord();
        }

        /// <summary>
        /// The locals e and n hide the fields, so this.e and this.n are the start point and the
        /// locals are the offsets from SurveyMaths.coord. The height is h plus instrumentHeight
        /// plus vd, with vd narrowed to float.
        /// </summary>
        public void SetCoord()
        {
            double e = 0;
            double n = 0;

            SurveyMaths.coord(this.ha, this.hd, ref e, ref n);
            this.eastGPS = this.e + e;
            this.northGPS = this.n + n;
            this.heightGPS = this.h + this.instrumentHeight + (float)this.vd;

        }

        //  Computes a new set of VA HD and VD using the kfactor
        public void SetHDVD(double kfactor)
        {
            double k;

            // hd and vd are cleared before SurveyMaths.coord fills them, and a va of zero is taken
            // as 90.
            this.hd = 0;
            this.vd = 0;
            if (SurveyMaths.iszero(this.va))
            {
                this.va = 90;
            }

            if (SurveyMaths.iszero(kfactor))
            {
                k = 0;
            }
            else
            {
                // k grows with sd: for sd 1000 and kfactor 0.13 it is 16.1878041 × 1 × 0.74 /
                // 3600, about 0.00333. A kfactor of 0.5 also gives 0.
                k = 16.1878041 * (this.sd / 1000) * (1 - (2 * kfactor)) / 3600;
            }

            // For va between 180 and 360 the correction is added; for every other va it is
            // subtracted.
            if (va > 180 && va < 360)
            {
                SurveyMaths.coord(this.va + k, this.sd, ref this.hd, ref this.vd);
            }
            else
            {
                SurveyMaths.coord(this.va - k, this.sd, ref this.hd, ref this.vd);
            }
        }

        // determines if the target is considered available 
        public bool TargetAvailable()
        {
            // Only the two collimation failure statuses, which the Topcon CheckForCompletion
            // passes to SetStatus, make the target unavailable. Every other status, No_Response
            // included, counts as available.
            if (this.DeviceResponse == SerialDeviceResponse.StatusCollimationCancel || this.DeviceResponse == SerialDeviceResponse.StatusCollimationTimeout)
            {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    ///  Point code and comment details
    /// </summary>
    public class ObservationCode
    {
        public char[] flags = new char[4];
        public string strcode;
        public string code;
        public string comment;
        public int laststr;

        public ObservationCode()
        {
        }
    }
}
