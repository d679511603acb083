/*
 * Keeps statistics on a communications link, decides when comms may be started or restarted, and
 * tracks each opened port's state. Callers report each batch through AddCommsStored and each
 * redraw through UpdateRedraws. LogStatusAndResetComms is polled repeatedly; once its interval has
 * passed it can print rates to the console and then zeroes the counters, so counts cover one
 * interval only. OpenPort begins a port session and StartUSBNow re-arms the start gate. Timing
 * values are DateTime ticks of 100 ns, so dividing by 10,000,000 gives whole seconds.
 */
using CommonSettings;
using System;
using System.Collections.Generic;

namespace DrawTools
{
    public class DGSUSBManager : IDisposable
    {
        public bool StartNowAllowed = false;
        public bool RedrawRequiredRPM = false;

        private CurrentSettings PgmSet;
        private bool commsOpen = false;
        /// <summary>
        /// Set by StartUSBNow and cleared by OpenPort; while set, StartNow may return true again
        /// after earlier opens.
        /// </summary>
        private bool commsRestartPending = false;
        private int commsReadCount = 0;
        private int commsReadAndStored = 0;
        private int redrawCount = 0;
        private int errorsHit = 0;
        private int commsRestartCount = 0;
        private string currentPort = "";
        private long commsLastStatusReadTicks = DateTime.Now.Ticks;
        private long commsLastReadTicks = DateTime.Now.Ticks;
        private long commsOpenTicks = DateTime.Now.Ticks;
        private long startTicks = DateTime.Now.Ticks;
        /// <summary>
        /// Maps port name to state: 0 when opened, counted up by UpdateReads, and -1 once marked
        /// bad by SetBadPort.
        /// </summary>
        private SortedList<string, int> portCounter = new SortedList<string, int>();

        public DGSUSBManager(CurrentSettings pgmset, bool startComms)
        {
            this.PgmSet = pgmset;
            this.StartNowAllowed = startComms;
        }

        public void Final()
        {
        }

        public void Dispose()
        {
            this.PgmSet = null;
        }

        public bool NoComms
        {
            get
            {
                // True when either the stored-record total or the read count for the current
                // interval is still zero.
                return (this.commsReadAndStored == 0 || this.commsReadCount == 0);
            }
        }

        public bool CommsError
        {
            get
            {
                // Integer division truncates, so a gap of 5.9 s gives 5 and reports no error,
                // while 6.2 s gives 6 and reports one.
                return (DateTime.Now.Ticks - this.commsLastReadTicks) / 10000000L > 5L;
            }
        }

        public bool StartNow
        {
            get
            {
                // Before the first OpenPort, or after StartUSBNow, a start is offered only while
                // fewer than 10 opens have happened since the count was last cleared.
                if (this.commsRestartCount == 0 || this.commsRestartPending)
                {
                    if (this.commsRestartCount < 10)
                    {
                        return this.StartNowAllowed;
                    }
                }
                return false;
            }
        }

        public void StartUSBNow()
        {
            // Clearing the count together with setting the pending flag lets StartNow answer true
            // once more, until the next OpenPort.
            this.StartNowAllowed = this.commsRestartPending = true;
            this.commsRestartCount = 0;
        }

        public bool CommsOpen
        {
            get { return this.commsOpen; }
            set { this.commsOpen = value; }
        }

        public void ResetStats()
        {
            this.commsReadCount = 0;
            this.redrawCount = 0;
            this.commsReadAndStored = 0;
            this.commsLastStatusReadTicks = DateTime.Now.Ticks;
            this.errorsHit = 0;
        }

        public int RecordsRead
        {
            get
            {
                // A port that has not been opened is not a key, so it reads as 0.
                if (this.portCounter.ContainsKey(this.currentPort))
                {
                    return this.portCounter[this.currentPort];
                }
                else
                {
                    return 0;
                }
            }
        }

        public void UpdateReads(int cnt)
        {
            this.commsReadCount = this.commsReadCount + cnt;
            // The port counter moves only when the running total equals exactly 3. Batches of 1, 1
            // and 1 reach 3 and count, but batches of 2 and 2 jump from 2 to 4 and do not.
            if (this.commsReadCount == 3 && this.portCounter.ContainsKey(this.currentPort))
            {
                this.portCounter[this.currentPort] = this.portCounter[this.currentPort] + 1;
            }
        }

        public void UpdateRedraws()
        {
            this.redrawCount++;
        }

        public void AddCommsStored(int cnt, int readCount, int errors)
        {
            if (cnt > 0)
            {
                this.commsReadAndStored = this.commsReadAndStored + cnt;
            }
            // Only a positive read count refreshes the last-read time, so batches with no reads
            // let CommsError become true after more than 5 seconds.
            if (readCount > 0)
            {
                this.UpdateReads(readCount);
                this.commsLastReadTicks = DateTime.Now.Ticks;
            }
            this.errorsHit = this.errorsHit + errors;
        }

        public void OpenPort(string port)
        {
            if (!string.IsNullOrEmpty(port))
            {
                // Reopening a known port resets its counter to 0, which also clears a -1 bad mark.
                if (!this.portCounter.ContainsKey(port))
                {
                    this.portCounter.Add(port, 0);
                }
                else
                {
                    this.portCounter[port] = 0;
                }
            }
            this.commsOpenTicks = DateTime.Now.Ticks;
            this.currentPort = port;
            // Each open counts toward the limit of 10 checked in StartNow and clears the pending
            // restart, so StartNow turns false after an open.
            this.commsRestartCount++;
            this.commsRestartPending = false;
        }

        public int SetRangeForPosFeed(int newposfeed)
        {
            // Values from 45 to 150 pass unchanged. Outside that range, 10 becomes 20, 160 becomes
            // 75, and 30 is returned as it is.
            if (newposfeed < 45 || newposfeed > 150)
            {
                if (newposfeed < 20)
                {
                    return 20;
                }
                else
                if (newposfeed > 75)
                {
                    return 75;
                }
            }
            return newposfeed;
        }

        public int LogStatusAndResetComms(int positionFeedRate, int timeBetweenChecks, bool traceNow, ref bool commsError)
        {
            int feedRate = positionFeedRate;
            if (this.commsOpen)
            {
                long elapsedSeconds = (DateTime.Now.Ticks - this.commsLastStatusReadTicks) / 10000000L;
                // Because elapsedSeconds must exceed timeBetweenChecks, it is at least 1 whenever
                // timeBetweenChecks is zero or more, so the rate divisions below have a non-zero
                // divisor.
                if (elapsedSeconds > timeBetweenChecks)
                {
                    float readsPerSecond = this.commsReadCount / (float)elapsedSeconds;
                    // Fewer than 25 reads in the interval sets the caller's error flag and forces
                    // the console summary.
                    if (this.commsReadCount < 25)
                    {
                        commsError = true;
                        traceNow = true;
                    }
                    if (traceNow)
                    {
                        string[] lines = new string[]
                        {
                            "Comms Seconds. .",
                            elapsedSeconds.ToString(),
                            "Comms Count. . .",
                            this.commsReadCount.ToString(),
                            "Comms Errors. . .",
                            this.errorsHit.ToString(),
                            "Redraw Count. . .",
                            this.redrawCount.ToString(),
                            "READS / Sec . . . . . ",
                            string.Format("{0:0.0} . . . POSFEED . . . {1}", readsPerSecond , positionFeedRate),
                            "REDRAWS / Sec . . . . ",
                            string.Format("{0:0.0} ", this.redrawCount / (float)elapsedSeconds)
                        };
                        this.PgmSet.ConsoleMng.WriteLinesFormat(lines);
                    }
                    // The interval restarts here, and every counter is zeroed, so the next summary
                    // covers only the reads and redraws that follow.
                    this.commsLastStatusReadTicks = DateTime.Now.Ticks;
                    this.commsReadCount = 0;
                    this.commsReadAndStored = 0;
                    this.errorsHit = 0;
                    this.redrawCount = 0;
                }
            }
            // The feed rate passed in is handed back unchanged.
            return feedRate;
        }

        public void SetBadPort(string portname)
        {
            if (!string.IsNullOrEmpty(portname))
            {
                if (this.portCounter.ContainsKey(portname))
                {
                    // Ports that have never been opened are not added, so only a port already in
                    // the map can be marked bad.
                    this.portCounter[portname] = -1;
                }
            }
        }

        public List<string> GetBadPorts()
        {
            List<string> list = new List<string>();
            foreach (string text in this.portCounter.Keys)
            {
                // GetBadPorts collects each port whose value is -1, in the sorted key order of the
                // map.
                if (this.portCounter[text] == -1)
                {
                    list.Add(text);
                }
            }
            return list;
        }
    }
}
