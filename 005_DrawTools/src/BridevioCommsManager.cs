/*
 * Collects text arriving from a serial device into a shared buffer, cuts complete position records
 * out of it, validates them and keeps the latest e, n, h, rpm and status reading. Store is the
 * entry point for each incoming chunk. It appends to sb, then repeatedly finds a record start and
 * checks the record. Older hardware sends fixed-length records with a four-character checksum;
 * version 110 and later send comma-separated fields. Accepted values go to StorePoint, which keeps
 * a single entry at key 0 of pointList. Clear and SetCommand use the InstrumentManager that
 * Initial creates, so Initial or Communicate must run first; sb and pointList are guarded by the
 * Interlocked flag behind ThreadLock and ThreadUnLock.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;

namespace DrawTools
{
    public class BridevioCommsManager : IDisposable
    {
        /// <summary>
        /// Hardware version times 100. At 110 or above Store switches to the variable-length
        /// comma-separated format, and 107 uses a record 9 characters longer than the other older
        /// versions.
        /// </summary>
        int version = 109;
        /// <summary>
        /// Receive buffer that Store appends to and trims from the front once a record is accepted;
        /// Clear replaces it, so both change it under ThreadLock.
        /// </summary>
        StringBuilder sb = new StringBuilder(1024);
        /// <summary>
        /// Holds the latest reading only: every read and write in this class uses key 0, so Count
        /// is 0 or 1.
        /// </summary>
        Dictionary<long, DGSPointObject> pointList = new Dictionary<long, DGSPointObject>(2048);
        private long lastPointKey = 0;

        /// <summary>
        /// Relay states, reset to '0' by Clear; GetRelay and SetRelay ignore indexes at or past the
        /// array length.
        /// </summary>
        public char[] Relay = { '0', '0', '0' };
        /// <summary>
        /// Switches[0] turns on capture of chunks that begin with "RM-ASCII" in Store; such chunks
        /// are then not parsed as position records.
        /// </summary>
        public bool[] Switches = { false, false };

        public string serialNumber = "";
        string verString = "";
        /// <summary>
        /// Previous chunk passed to Store, printed next to the current one when a record is
        /// rejected.
        /// </summary>
        string prevdata = "";
        public string PortSettings = "";
        public bool V110_Hardware
        {
            get { return version >= 110; }
        }
        private JaltaRa.SerialPortManager mcComPort = null;
        private CommonSettings.CurrentSettings PgmSet = null;
        private InstrumentManager insMgr = null;
        int logCount = 50;

        /// <summary>
        /// The cast truncates the scaled input, so 1.10 gives 110 and turns on V110_Hardware, while
        /// a product that lands just below a whole number loses one. The parsing mode flags stay
        /// false until Initial or SetCommand sets one.
        /// </summary>
        public BridevioCommsManager(string portsettings, double versionInput)
        {
            PortSettings = portsettings;
            version = (int)(versionInput * 100);
        }
        /// <summary>
        /// Assumes version 110 hardware in binary mode with no port settings.
        /// </summary>
        public BridevioCommsManager()
        {
            PortSettings = "";
            version = 110;
            currentModeBinary = true;
        }
        public int Count
        {
            get { if (pointList != null) { return pointList.Count; } return 0;}
        }
        /// <summary>
        /// The two mode flags are kept mutually exclusive by SetCommand; Initial and the
        /// parameterless constructor only set the binary one.
        /// </summary>
        private bool currentModeText = false;
        private bool currentModeBinary = false;
        public bool V110_Hardware_TEXT
        {
            get { return V110_Hardware && currentModeText; }
        }
        public bool V110_Hardware_BINARY
        {
            get { return V110_Hardware && currentModeBinary; }
        }
        public DGSPointObject LastPoint
        {
            get
            {
                if (pointList != null && pointList.Count > 0)
                {
                    // The assignment inside the indexer resets lastPointKey to 0 and reads that
                    // key; the Count check keeps the lookup from throwing on an empty list, since
                    // key 0 is the only key ever added.
                    return pointList[lastPointKey = 0];
                }
                return null;
            }
        }
        /// <summary>
        /// Resets the buffer, the stored point, the relays and the log counter, and clears the port
        /// through insMgr, all under the lock. Store calls this when a record fails validation.
        /// </summary>
        public void Clear()
        {
            ThreadLock();
            pointList.Clear();
            lastPointKey = 0;
            sb.Clear();
            sb = new StringBuilder(1024);
            for (int ix = 0; ix < Relay.Length; ix++)
            {
                Relay[ix] = '0';
            }
            logCount = 50;
            insMgr.Clear();
            ThreadUnLock();
        }

        /// <summary>
        /// Disposing the InstrumentManager closes its port; pointList is only emptied and stays
        /// usable.
        /// </summary>
        public void Dispose()
        {
            if (insMgr != null)
            {
                insMgr.Dispose();
                insMgr = null;
            }
            pointList.Clear();
        }
        public char GetRelay(int ix)
        {
            if (ix < Relay.Length)
            {
                return Relay[ix];
            }
            return '0';
        }
        public void SetRelay(int ix, char data)
        {
            if (ix < Relay.Length)
            {
                Relay[ix]= data;
            }
        }
        /// <summary>
        /// Only the first call creates the InstrumentManager and stores pgmset; later calls keep
        /// those first settings but still force binary mode.
        /// </summary>
        public void Initial(object owner, CommonSettings.CurrentSettings pgmset, int controlID, List<string> badPorts)
        {
            if (insMgr == null)
            {
                insMgr = new InstrumentManager(owner, pgmset, controlID, badPorts);
                this.PgmSet = pgmset;
            }
            currentModeBinary = true;
        }
        /// <summary>
        /// Returns 0 when the port is open and 1 otherwise. OpenPort is only tried when the port is
        /// closed, so an already open port counts as success. The port is cleared before the result
        /// is checked, and on success CheckInstrument builds the driver for the instrument type the
        /// port reports.
        /// </summary>
        public int Communicate(object owner, CommonSettings.CurrentSettings pgmset, int controlID, List<string> badPorts)
        {
            bool rt = true;
            int retn = 0x01;
            string errortext = "OK";

            Initial(owner, pgmset, controlID, badPorts);

            if (!string.IsNullOrEmpty(errortext))
            {
                if (!insMgr.IsOpen)
                {
                    insMgr.OpenPort("", ref rt, PortSettings);
                }
                //clear the port
                insMgr.Clear();

                if (rt)
                {
                    retn = 0x00;//communicate good
                    insMgr.CheckInstrument();
                }
            }
            return retn;
        }

        public string GetPort()
        {
            return insMgr.GetPort();
        }

        /// <summary>
        /// "TEXT" and "BINARY" switch the parsing mode Store uses; any other string is sent without
        /// changing the mode. A space is appended to each command, and the caller is blocked for
        /// 500 ms after the write.
        /// </summary>
        public void SetCommand(string data)
        {
            if (data == "TEXT")
            {
                currentModeText = true;
                currentModeBinary = false;
            }
            else if (data == "BINARY")
            {
                currentModeBinary = true;
                currentModeText = false;
            }
            insMgr.WriteSerialString(data + " ");

            System.Threading.Thread.Sleep(500);
        }
        /// <summary>
        /// Appends one chunk and extracts as many records as the buffer now holds. errorsCnt is
        /// reset to 0 and then takes the error field of the last comma-separated record parsed.
        /// newPosition becomes true if any record changed the stored point. readCount counts
        /// records that passed validation, and count counts those that also changed the point; both
        /// are added to, not reset.
        /// </summary>
        public void Store(string data, ref int errorsCnt, ref bool newPosition, ref int count, ref int readCount)
        {
            newPosition = false;
            errorsCnt = 0;
            if (logCount > 0)
            {
                logCount--;
            }
            // Only the append is locked; the search below reads sb without the lock.
            ThreadLock();
            
            sb.Append(data);
            ThreadUnLock();
            // With capture on, an RM-ASCII chunk is decoded for INFO data and logged. It stays in
            // sb, and the method returns before any record extraction.
            if (Switches[0] && data.StartsWith("RM-ASCII"))
            {
                // capture all RM-ASCII responses
                ProcessText(data.Substring(8));
                PgmSet.ConsoleMng.WriteLine(">>>" + data + "<<< DAQ GET TEXT >>>");
                PgmSet.ConsoleMng.WriteLine(">>>" + serialNumber + "<<< Serial No >>>");
                PgmSet.ConsoleMng.WriteLine(">>>" + verString + "<<< Version String >>>");
                return;
            }
            int start = -1;
            int end = -1;
            int offset = 0;
            int pos = offset;
            // len is how many characters must follow a start before a record is taken. It is 34
            // for older hardware (30 record characters plus 4 checksum characters), or 43 and 39
            // for version 107. For version 110 and later both become the chunk length.
            int len = 34;
            int len2 = 30;
            if (version==107)
            {
                len += 9;
                len2 += 9;
            }
            else if (V110_Hardware)
            {
                //version 110 hardware
                len = data.Length;
                len2 = data.Length;
                
            }

            do
            {
                // offset is always 0, so each pass searches from the front of sb again after the
                // previous record was trimmed off.
                start = -1;
                end = -1;
                //find the start of the ENH answer
                pos = offset;
                while (pos < sb.Length)
                {
                    // A record starts at control character 2 or at "xy". Version 110 and later have
                    // no leading control character, so "xy" is the start; other versions take the
                    // character before it.
                    if (sb[pos] == 0x02)
                    {
                        start = pos;//<stx> found record position
                        break;
                    }
                    else if (sb[pos] == 'x' && pos + 1 < sb.Length && sb[pos + 1] == 'y')
                    {
                        //version 1.10 no starting <stx>
                        if (V110_Hardware)
                        {
                            start = pos;
                        }
                        else
                        {
                         start = pos - 1;
                        }
                        break;
                    }
                    pos++;
                }

                // Older hardware example: with start 0 and 34 characters buffered, end becomes 34;
                // with 33 characters the loop breaks and waits for more data.
                if (start > -1 && sb.Length >= start + len)
                {
                    //find the end of the ENH answer
                    end = start + len;
                }
                
                if (start > -1 && end > -1)
                {
                    bool validate = false;
                    char[] subset = null;
                    char[] t ;
                    // On version 110 hardware the record runs to the end of the buffer. In text
                    // mode it is only parsed once more than 40 characters are present; in binary
                    // mode it is parsed at once.
                    if (V110_Hardware_TEXT || V110_Hardware_BINARY)
                    {
                        //version 1.10 no <stx> and no check sum
                        end = sb.Length;
                        len2 = sb.Length - start;
                        //We are in binary V110 Hardware mode
                        if (len2 > 40 || V110_Hardware_BINARY)
                        {
                            subset = new char[len2];
                            sb.CopyTo(start, subset, 0, len2);
                            if (V110_Hardware_TEXT)
                            {
                                t = new char[4];
                                GetCheckSumData(subset, t);
                                //ignore checksum for these messages
                            }
                            long tempe = 0;
                            long tempn = 0;
                            long temph = 0;
                            long rpm = -1;
                            int stat = -1;
                            // validate is true when at least one numeric field from 1 to 8 parsed.
                            validate = GetENHData2(subset, ref tempe, ref tempn, ref temph, ref rpm, ref errorsCnt, ref stat);
                            if (validate)
                            {
                                readCount++;
                                if (StorePoint(tempe, tempn, temph, rpm, ref newPosition, stat))
                                {
                                    count++;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Older hardware: the 30 record characters go to subset and the 4 after
                        // them to t.
                        subset = new char[len2];
                        t = new char[4];
                        if (sb.Length > (start + len2))
                        {
                            sb.CopyTo(start, subset, 0, len2);
                            //make sure first charater is a start
                            if (subset[0] != 0x02)
                            {
                                // Forcing 0x02 at the front makes a record found by its "xy"
                                // marker checksum the same way as one that began with the control
                                // character.
                                subset[0] = (char)0x02;
                            }
                            sb.CopyTo(start + len2, t, 0, 4);
                        }
                        if (insMgr == null)
                        {
                            //test environment
                            validate = true;
                        }
                        else
                        {
                            // The four-digit upper-case hex form of the BCC must equal the four
                            // characters after the record; for example, a result of 0x1A3 gives
                            // "01A3". CalcBCC returns 0, compared as "0000", when the instrument
                            // driver has not been created yet.
                            string checksum = insMgr.CalcBCC(subset, 8).ToString("X4");
                            string csExtract = null;
                            Base.Tools.StringFromArray(ref csExtract, t, 4);
                            validate = (checksum == csExtract);
                        }
                        //if valid send data for handling
                        if (validate)
                        {
                            string newenh = null;
                            Base.Tools.StringFromArray(ref newenh, subset, len2);
                            readCount++;
                            // Reads three 8-digit numbers from fixed positions of the record text.
                            if (StorePoint(newenh, ref newPosition))
                            {
                                count++;
                            }
                        }
                    }
                    if (validate)
                    {
                        //clear data if the checksum is okay
                        ThreadLock();
                        if (sb.Length >= end)
                        {
                            // Removes end - 1 characters. With end 34, the first 33 go and the
                            // character that was at index 33 moves to the front. For version 110,
                            // end equals sb.Length, so one character remains.
                            sb.Remove(0, end - 1);
                        }
                        else
                        {
                            sb.Clear();
                        }
                        ThreadUnLock();
                        end = 0;
                    }
                    else
                    {
                        string invalidSub = null;
                        Base.Tools.StringFromArray(ref invalidSub, subset, len2);
                        // A failed record logs the rejected text with the previous and current
                        // chunks, then clears all buffered data and the stored point, so later
                        // chunks start from an empty buffer.
                        PgmSet.ConsoleMng.WriteLines("--", ">>>" + invalidSub + "<<< REJECT: BridevioCommsManager (Comms Cleared) =====", ">>>" + prevdata + "<<< PREV DATA", ">>>" + data + "<<< CURRENT DATA", "--");
                        Clear();
                        break;
                    }
                }
                else
                {
                    break;
                }
                offset = 0;
            } while (sb.Length >= len);
            prevdata = data;
        }
        private void ProcessText(string data)
        {
            // Only replies classed as INFO update serialNumber and verString; other text is
            // ignored.
            if (GetTextCommandType(data).Equals("INFO"))
            {
                serialNumber = GetSerialNumber(data);
                verString = GetVersionString(data);
            }
        }
        /// <summary>
        /// Splits on '-' and keeps only two-character tokens, each read as a hex character code.
        /// With the text after "RM-ASCII" starting ":2D", that first token has three characters and
        /// is skipped. The reply is INFO exactly when seven tokens equal "2D".
        /// </summary>
        private string GetTextCommandType(string data)
        {
            string rt = "";
            StringBuilder sb = new StringBuilder();
            int hex = 0;
            
            try
            {
                string[] bytes = data.Split('-');
                foreach (string str in bytes)
                {
                    if (str.Length == 2)
                    {
                        if (str == "2D")
                        {
                            hex++;
                        }
                        try
                        {
                            sb.Append(System.Convert.ToChar(System.Convert.ToUInt32(str, 16)));
                        }
                        catch { }
                    }
                }
            }
            catch { }
            if (hex == 7)
            {
                rt = "INFO";
            }
            
            return rt;
        }
        /// <summary>
        /// Decodes two-character hex tokens until the 16th token that is not "2D" has been
        /// appended, then stops. "2D" tokens are decoded too but are not counted, and a token that
        /// is not valid hex adds nothing but still counts.
        /// </summary>
        private string GetSerialNumber(string data)
        {
            //RM-ASCII:2D-53-52-30-30-37-38-36-2D-34-37-41-33-32-44-4C-45-0D-0A -SR00786-47A32DLE||
            int hex = 0;
            int count=0;
            StringBuilder msg = new StringBuilder();
            try
            {
                string[] bytes = data.Split('-');
                foreach (string str in bytes)
                {
                    if (str.Length == 2)
                    {
                        if (str == "2D")
                        {
                            hex++;
                        }
                        else
                        {
                            count++;
                        }
                        try
                        {
                            msg.Append(System.Convert.ToChar(System.Convert.ToUInt32(str, 16)));
                        }
                        catch { }
                        if (count > 15)
                        {
                            break;
                        }
                    }
                }
            }
            catch
            {
                // A fixed marker string is returned if splitting or the loop throws.
                return "er-ro-r0-00-00-00-00-00";
            }
            return msg.ToString();
        }
        /// <summary>
        /// Decodes the same tokens but drops "0D" and "0A". When the 16th non-"2D" token arrives,
        /// everything decoded so far is discarded and count jumps to -100, so another reset needs
        /// 116 more counted tokens. The result is the text after the first 16 counted characters.
        /// </summary>
        private string GetVersionString(string data)
        {
            //RM-ASCII:2D-53-52-30-30-37-38-36-2D-34-37-41-33-32-44-4C-45-0D-0A -SR00786-47A32DLE||
            int hex = 0;
            int count = 0;

            StringBuilder msg = new StringBuilder();

            try
            {
                string[] bytes = data.Split('-');
                foreach (string str in bytes)
                {
                    if (str.Length == 2)
                    {
                        if (str == "2D")
                        {
                            hex++;
                        }
                        else
                        {
                            count++;
                        }
                        try
                        {
                            if (str != "0D" && str != "0A")
                            {
                                msg.Append(System.Convert.ToChar(System.Convert.ToUInt32(str, 16)));
                            }
                        }
                        catch { }
                        if (count > 15)
                        {
                            msg.Clear();
                            count = -100;
                        }
                    }
                }
            }
            catch
            {
                return "er-ro-r0-00-00-00-00-00";
            }
            return msg.ToString();
        }
        private void GetInfo(string data)
        {
            StringBuilder msg = new StringBuilder();
            serialNumber = "null";
            try
            {
                string[] bytes = data.Split('-');
                foreach (string str in bytes)
                {
                    if (str.Length == 2)
                    {
                        try
                        {
                            msg.Append(System.Convert.ToChar(System.Convert.ToUInt32(str, 16)));
                        }
                        catch { }
                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// Only when absolute is true and a point exists does this copy the stored e, n and h into
        /// the diffenz slots named by order and return rpm and status. Otherwise it returns false
        /// and leaves the outputs untouched.
        /// </summary>
        public bool StartPan(long[] diffenz, bool absolute, ref long rpm, char[] order, ref int status)
        {
            bool rt=false;
            ThreadLock();
            DGSPointObject dData = LastPoint;
            if (dData != null)
            {
                if (absolute)
                {
                    SetOrder(0, diffenz, order, dData.ef);
                    SetOrder(1, diffenz, order, dData.nf);
                    SetOrder(2, diffenz, order, dData.hf);
                    rpm = dData.rpm;
                    status = dData.status;
                    rt = true;
                }
            }
            ThreadUnLock();
            return rt;
        }

        /// <summary>
        /// order[pos] picks the slot: 'x' goes to diffenz[0], 'y' to [1] and 'z' to [2], and any
        /// other character drops the value. For example, order {'y','x','z'} puts e in diffenz[1]
        /// and n in diffenz[0].
        /// </summary>
        private void SetOrder(int pos, long[] diffenz, char[] order, long value)
        {
            //pos = 0(e) 1(n) 2(h)
            //value = enh

            if (order[pos] == 'x')
            {
                diffenz[0] = value;
            }
            else if (order[pos] == 'y')
            {
                diffenz[1] = value;
            }
            else if (order[pos] == 'z')
            {
                diffenz[2] = value;
            }
        }

        /// <summary>
        /// Field 0 is skipped, fields 1 to 3 are e, n and h, 4 is rpm, 5 to 8 all write status so
        /// the last wins, and 9 is the error count. A field that fails to parse is still written as
        /// 0 by TryParse. Example: "A,100,200,300,5,1,0,0,2,3" gives e 100, n 200, h 300, rpm 5,
        /// status 2 and errors 3, and returns true.
        /// </summary>
        private bool GetENHData2(char[] data, ref long tempe, ref long tempn, ref long temph, ref long rpm, ref int errors, ref int status)
        {
            string s = "";
            Base.Tools.StringFromArray(ref s, data, data.Length);
            int pos = 0;
            bool rt = false;

            string[] bytes = s.Split(',');
            foreach (string str in bytes)
            {
                switch (pos)
                {
                    case 0:
                        break;
                    case 1:
                        if (!long.TryParse(str, out tempe))
                        {
                            break;
                        }
                        rt = true;
                        break;
                    case 2:
                        if (!long.TryParse(str, out tempn))
                        {
                            break;
                        }
                        rt = true;
                        break;
                    case 3:
                        if (!long.TryParse(str, out temph))
                        {
                            break;
                        }
                        rt = true;
                        break;
                    case 4:
                        if (!long.TryParse(str, out rpm))
                        {
                            break;
                        }
                        rt = true;
                        break;
                    case 5:
                    case 6:
                    case 7:
                    case 8:
                        if (!int.TryParse(str, out status))
                        {
                            break;
                        }
                        rt = true;
                        break;
                    case 9:
                        // set error for consideration
                        errors = 0;
                        int.TryParse(str, out errors);
                        break;
                }
                pos++;
            }
            return rt;
        }

        /// <summary>
        /// Copies the four characters starting three places after the first '['. If either bracket
        /// is missing, or a ']' comes before any '[', datatoreturn is filled with zero characters.
        /// </summary>
        private void GetCheckSumData(char[] data, char[] datatoreturn)
        {
            int tstart = -1;
            int tend = -1;
            int spk = 0;
            foreach (char k in data)
            {
                if (k == '[' && tstart == -1)
                {
                    tstart = spk;
                }
                else if (k == ']' && tend == -1)
                {
                    tend = spk;
                    break;
                }
                spk++;
            }
            if (tstart == -1 || tend == -1)
            {
                datatoreturn[0] = (char)0;
                datatoreturn[1] = (char)0;
                datatoreturn[2] = (char)0;
                datatoreturn[3] = (char)0;
            }
            else
            {
                tstart += 3;
                datatoreturn[0] = data[tstart];
                datatoreturn[1] = data[tstart + 1];
                datatoreturn[2] = data[tstart + 2];
                datatoreturn[3] = data[tstart + 3];
            }
        }
        /// <summary>
        /// Record characters 3 to 10, 12 to 19 and 21 to 28 hold e, n and h. All three must parse,
        /// and they are stored with rpm -1 and status 101.
        /// </summary>
        private bool StorePoint(string data, ref bool newPosition)
        {
            long tempe = 0;
            long tempn = 0;
            long temph = 0;
            long rpm = -1;
            bool valid1 = long.TryParse(data.Substring(3,8), out tempe);
            bool valid2 = long.TryParse(data.Substring(12,8), out tempn);
            bool valid3 = long.TryParse(data.Substring(21, 8), out temph);
            bool valid = (valid1 && valid2 && valid3);

            return valid && StorePoint(tempe, tempn, temph, rpm, ref newPosition, 101);
        }

        /// <summary>
        /// Overwrites the single stored point only when none exists or any of the five values
        /// differs, and reports that as true. A repeated identical reading returns false and leaves
        /// newPosition as it was.
        /// </summary>
        private bool StorePoint(long tempe, long tempn, long temph, long rpm, ref bool newPosition, int status)
        {
            //test for a difference in values 
            bool isnew = false;

            ThreadLock();
            DGSPointObject lastData = LastPoint;
            if (lastData == null)
            {
                isnew = true;
            }
            else if (lastData.ef != tempe || lastData.nf != tempn || lastData.hf != temph || lastData.rpm != rpm || lastData.status != status)
            {
                isnew = true;
            }
            if (isnew)
            {
                //new point
                lastPointKey = 0;

                newPosition = true;

                if (!pointList.ContainsKey(0))
                {
                    pointList[lastPointKey] = new DGSPointObject();
                }
                lastData = LastPoint;
                if (lastData != null)
                {
                    lastData.ef = tempe;
                    lastData.nf = tempn;
                    lastData.hf = temph;
                    lastData.rpm = rpm;
                    lastData.status = status;
                }
            }
            ThreadUnLock();
            return isnew;

        }
        public long ThreadLockWait =0;
        public long ThreadReadWaitCount =0;
        public long ThreadStoreWaitCount =0;

        /// <summary>
        /// Spin lock on ThreadLockWait with up to 25 attempts; each failed attempt sleeps 20 ms,
        /// calls Base.Platform.DoEvents and increments ThreadReadWaitCount. Returns true only when
        /// all attempts failed, after roughly half a second. The lock is not re-entrant, so code
        /// holding it must not call Clear or StorePoint.
        /// </summary>
        private bool ThreadLock()
        {
            int cnt = 0;
            while (cnt < 25)
            {
                if (Interlocked.Exchange(ref ThreadLockWait, 1) == 0)
                {
                    break;
                }
                System.Threading.Thread.Sleep(20);
                Base.Platform.DoEvents();
                cnt++;
                ThreadReadWaitCount++;
            }
            return cnt >= 25;
        }
        private void ThreadUnLock()
        {
            // Releases unconditionally, including after ThreadLock gave up.
            Interlocked.Exchange(ref ThreadLockWait, 0);
        }
        
    }
}
