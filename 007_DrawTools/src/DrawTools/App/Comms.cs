/*
 * Tracks the health of an incoming serial link and the last position ticks it reported. SetReadNow
 * stamps the time of each reading and counts readings and status changes; IsCommsInError,
 * IsCommsDataAvailable, IsCommsInactive and IsStatusError derive their answers from that timestamp
 * and those counters. The tick fields follow a reset-then-capture cycle: SetTicks with one value
 * overwrites all three axes and marks them unread, and SetTicks with an array stores only the
 * first batch after that. Clear resets counters and ticks but not the pause state, the retry count
 * or the 902 flag.
 */
using System;


using JaltaRa;

namespace DrawTools.App
{
    /// <summary>
    /// Class tracks the state of incoming serial data and the latest position ticks.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class Comms : IDisposable
    {
        /// <summary>
        /// Starts 10 seconds in the past, so IsCommsInError, with its 7-second limit, is true until
        /// the first SetReadNow call.
        /// </summary>
        private System.DateTime lastSerialDataTime = System.DateTime.Now.AddSeconds(-10);
        private bool errorHasBeenShown = false;
        private bool errorHasBeenShown902 = false;
        private long dataCount = 0;
        private long statusChangeCount = 0;
        private long xLastTicks = 0;
        private long yLastTicks = 0;
        private long zLastTicks = 0;
        /// <summary>
        /// Starts true, but Clear sets it false, so after Clear the next array passed to SetTicks
        /// is captured.
        /// </summary>
        private bool lastTicksRead = true;
        /// <summary>
        /// More than 7 readings make data available; more than 5 status changes are needed before a
        /// new status is adopted or reported; 7 seconds without a reading counts as an error.
        /// </summary>
        private int TicksForData = 7;
        private int TicksForError = 5;
        private int SecondsToError = 7;
        /// <summary>
        /// Comms starts paused, so IsActive and AppManager.IsCommsActive stay false until
        /// Comms_Resume.
        /// </summary>
        private bool commsPaused = true;
        private int openRetryCount = 0;
        /// <summary>
        /// -1 means no status seen yet. Clear sets 101 instead, and IsStatusError never reports
        /// either value.
        /// </summary>
        private int lastStatus = -1;

        public bool IsErrorShown
        {
            get
            {
                return errorHasBeenShown;
            }
        }

        public bool IsErrorShown902
        {
            get
            {
                return errorHasBeenShown902;
            }
        }

        public bool IsActive
        {
            get
            {
                return !commsPaused;
            }
        }

        public bool IsCommsDataAvailable
        {
            get
            {
                return this.dataCount > this.TicksForData;
            }
        }

        public bool IsStatusError
        {
            get
            {
                // Reports only on Android, and only once a status other than -1 or 101 has been
                // adopted and more than 5 status changes have been counted.
                return Base.Platform.IsAndroid && this.lastStatus != -1 && this.lastStatus != 101 && this.statusChangeCount > this.TicksForError;
            }
        }

        public bool IsOpenRetryAllowed
        {
            get
            {
                // Allows 3 retries. RetryOpenNow increments the count, and nothing shown resets
                // it, Clear included.
                return this.openRetryCount < 3;
            }
        }
        public bool IsDataReadComplete
        {
            get
            {
                return this.lastTicksRead;
            }
        }
        public bool IsZeroPositionDataReadComplete
        {
            get
            {
                if (!this.lastTicksRead)
                    return false;

                // True when the ticks are all zero, or exactly one axis is 1 or -1 with the others
                // zero. (0,0,0) and (0,-1,0) pass, while (1,1,0) and (2,0,0) fall through every
                // test to false.
                if(this.xLastTicks != 0 || this.yLastTicks != 0 || this.zLastTicks != 0)
                {
                    if (this.xLastTicks != 1 || this.yLastTicks != 0 || this.zLastTicks != 0)
                    {
                        if (this.xLastTicks != -1 || this.yLastTicks != 0 || this.zLastTicks != 0)
                        {
                            if (this.xLastTicks != 0 || this.yLastTicks != 1 || this.zLastTicks != 0)
                            {
                                if (this.xLastTicks != 0 || this.yLastTicks != -1 || this.zLastTicks != 0)
                                {
                                    if (this.xLastTicks != 0 || this.yLastTicks != 0 || this.zLastTicks != 1)
                                    {
                                        if (this.xLastTicks != 0 || this.yLastTicks != 0 || this.zLastTicks != -1)
                                            return false;
                                    }
                                }
                            }
                        }
                    }
                }

                return true;
            }
        }

        public bool IsCommsInError
        {
            get
            {
                // Becomes true once more than 7 seconds have passed since the last SetReadNow
                // call.
                return System.DateTime.Now.Ticks > this.lastSerialDataTime.AddSeconds(this.SecondsToError).Ticks;
            }
        }

        public bool IsCommsInactive
        {
            get
            {
                // Fewer than 10 readings counts as inactive, while more than 7 counts as data
                // available, so counts 8 and 9 are both.
                return this.dataCount < 10;
            }
        }


        public Comms()
        { }

        public void Dispose()
        {
            Clear();
        }

        public void Clear()
        {
            lastTicksRead = false;
            xLastTicks = 0;
            yLastTicks = 0;
            zLastTicks = 0;
            dataCount = 0;
            statusChangeCount = 0;
            // After Clear a different status must repeat past the threshold before it is adopted;
            // only from the -1 start is 101 taken at once.
            lastStatus = 101;
            errorHasBeenShown = false;
        }

        public void Set902ErrorNow()
        {
            errorHasBeenShown902 = true;
        }

        public void SetReadNow()
        {
            SetReadNow(-1);
        }

        public void Comms_Pause()
        {
            commsPaused = true;
        }

        public void Comms_Resume()
        {
            commsPaused = false;
        }

        public void SetReadNow(int status)
        {
            this.lastSerialDataTime = System.DateTime.Now;

            // The parameterless overload passes -1, which refreshes only the timestamp and leaves
            // the counters untouched.
            if (status > -1)
            {
                // A different status only increments statusChangeCount until the count exceeds 5.
                // After Clear, six readings of status 3 take the count to 6, and the seventh
                // adopts 3. The count is not reset on adoption.
                if (this.lastStatus != status)
                {
                    if (status == 101 && this.lastStatus == -1)
                    {
                        this.statusChangeCount = 0;
                        this.lastStatus = status;
                    }
                    else
                    {
                        if (this.statusChangeCount > this.TicksForError)
                            this.lastStatus = status;
                    }
                    this.statusChangeCount++;
                }
                // Grows with every reading that carries a status, whether or not the status
                // changed.
                ++dataCount;
            }
        }

        public void SetErrorShown()
        {
            errorHasBeenShown = true;
        }
        public void SetErrorShownStatus()
        {
        }

        public void RetryOpenNow()
        {
            openRetryCount++;
        }

        public void SetTicks(long[] diffenz)
        {
            // Only the first array after a reset is stored; later arrays are ignored until
            // SetTicks(long) or Clear marks the ticks unread. The array needs at least three
            // values.
            if (!lastTicksRead)
            {
                xLastTicks = diffenz[0];
                yLastTicks = diffenz[1];
                zLastTicks = diffenz[2];
                lastTicksRead = true;
            }
        }

        public void SetTicks(long diffenz)
        {
            xLastTicks = diffenz;
            yLastTicks = diffenz;
            zLastTicks = diffenz;
            // Marks the ticks unread so the next array passed to SetTicks is captured.
            lastTicksRead = false;
        }

        public void SetTicks(long diffenz, int pos)
        {
            // Sets one axis without touching the read flag; positions other than 0 to 2 are
            // ignored.
            if (pos == 0)
                xLastTicks = diffenz;
            else if (pos == 1)
                yLastTicks = diffenz;
            else if (pos == 2)
                zLastTicks = diffenz;
        }

        public void AddLatestTicksTo(int[] data)
        {
            if(data != null)
            {
                // Arrays shorter than three are left unchanged; each long tick is cast to int
                // before it is added.
                if(data.Length > 2)
                {
                    data[0] += (int)xLastTicks;
                    data[1] += (int)yLastTicks;
                    data[2] += (int)zLastTicks;
                }
            }
        }

        public virtual string Get()
        {
            return "";
        }

        public int[] GetTicks()
        {
            return new int[3] { (int)xLastTicks, (int)yLastTicks, (int)zLastTicks };
        }
    }
}
