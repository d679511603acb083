/*
 * Wraps a platform serial port so instrument code can open a link, write commands and read back
 * replies ended by a carriage return. OpenSerial takes a Serial_Data setting, or parses one from a
 * string and falls back to other COM ports, then creates the receive buffers and opens the port
 * unless the port is barred or the instrument is disabled. Reads pull raw byte blocks from the
 * port into the gReceiveBlocks queue, SerialDataReceive turns them into characters in
 * gtempchardata up to the next CR, and ReadData polls this until a line arrives or the wait runs
 * out. Writes flush pending input and reset the received-character count that CloseSerial reports
 * and beeps on. OpenSerial has to run before any read, because it creates the queue and the line
 * buffer.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Base;
using System.ComponentModel;
using System.Text;
using System;

namespace JaltaRa
{
    public class SerialPortManager
    {
        /// <summary>
        /// Last string passed to WriteSerialString, kept even when the write fails or the port is
        /// not connected.
        /// </summary>
        public string glastdatain;
        /// <summary>
        /// Set from port.IsOpen at the end of OpenSerial; reads, writes and closes return early
        /// while it is false.
        /// </summary>
        public bool gConnected;
        private List<string> badPortsList;
        private Serial_Data gsd;
        /// <summary>
        /// Queue of raw byte blocks read from the port, oldest first; consumers take from index 0
        /// and push unread tails back there, locking with Monitor when the lock can be had within
        /// 300 ms.
        /// </summary>
        private ArrayList gReceiveBlocks;
        /// <summary>
        /// Set once a CR ends a line in SerialDataReceive; ReadData's loop stops on it.
        /// </summary>
        private bool gDataReceive;
        private byte[] gbuffer;

        /// <summary>
        /// Line buffer of 4096 chars filled by SerialDataReceive and cleared by ReadData after each
        /// pass.
        /// </summary>
        private char[] gtempchardata;
        /// <summary>
        /// Characters received since the last successful write, CRs included; CloseSerial uses it
        /// in its message and to choose the confirmation or error sound.
        /// </summary>
        private int gserialbytes;

        private int gReceiveCountk;
        private char gruntype;
        private bool _isNMEADevice;
        private string gLastFileName;
        private byte[] bufferRead = new byte[1024];

        /// <summary>
        /// OpenSerial overwrites this with the setting's receivewait.
        /// </summary>
        public long WaitMilliSeconds = 5000;

        SerialDotNet port = Base.Platform.GetSerialDotNet();

        /// <param name="badPorts">List of port name that should not be tried for connection</param>
        public SerialPortManager(List<string> badPorts)
        {
            badPortsList = badPorts;
            Tools.MemSet(ref bufferRead, bufferRead.Length, 0);
        }

        public void Dispose()
        {
            if (port != null) port.Dispose();
        }

        /// <summary>
        /// Reset the collected serial data
        /// </summary>
        public void Clear()
        {
            Tools.MemSet(ref bufferRead, bufferRead.Length, 0);
            if (gReceiveBlocks != null) gReceiveBlocks.Clear();
            gReceiveCountk = 0;
            gserialbytes = 0;
            // Flush runs last so data still held by the port is dropped along with the queue.
            this.Flush();
        }

        public string GetPort()
        {
            // Gives an empty string before any OpenSerial call.
            if (gsd != null)
            {
                return gsd.port;
            }
            return "";
        }

        #region OldSerialFunctions
        private void readTimer_Tick(object sender, EventArgs e)
        {
            ReadTick();
        }

        /// <summary>
        /// Reads one block per call and returns false on a closed port or when ReadBytes gives
        /// null, which is how a loop of calls knows the port has nothing more to hand over.
        /// </summary>
        private bool ReadTick()
        {
            if (port.IsOpen == false) return false;

            byte[] bytebuf = this.port.ReadBytes();
            if (bytebuf != null)
            {
                gReceiveCountk++;
                gReceiveBlocks.Add(bytebuf);
                return true;

            }

            return false;
        }

        public void SetControlID(int id, object owner, MessageManager msgs)
        {
            this.port.SetControlID(id, owner, msgs);
        }
        #endregion
        /// <summary>
        /// Retrieve the current serial data object being used
        /// </summary>
        /// <returns></returns>
        public Serial_Data GetSerialData() => gsd;

        /// <summary>
        /// Set the serial port exec type
        /// </summary>
        /// <param name="data"></param>
        public void SetRunType(char data)
        {
            gruntype = data;
        }

        /// <summary>
        /// A disabled instrument reports open even though no port was opened, matching the PortOpen
        /// answer OpenSerial gives in that case.
        /// </summary>
        public bool IsOpen => port.IsOpen || InstrumentDisabled;

        /// <summary>
        /// Both properties read false and ignore writes until OpenSerial has stored a Serial_Data.
        /// </summary>
        public bool InstrumentDisabled { get { return gsd == null ? false : gsd.instrumentDisabled; } set { if (gsd != null) gsd.instrumentDisabled = value; } }

        public bool ManualClose { get { return gsd == null ? false : gsd.manualClose; } set { if (gsd != null) gsd.manualClose = value; } }

        /// <summary>
        /// Runtype 1 resets the receive state and drops the byte and line buffers, so OpenSerial
        /// must run again before reading; any other value only records the run type.
        /// </summary>
        public void SerialStart(char runtype)
        {
            if (runtype == '\u0001')
            {
                gserialbytes = 0;
                gConnected = false;
                gDataReceive = false;
                gbuffer = null;
                gtempchardata = null;
            }
            else
            {
                gruntype = runtype;
            }
        }

        public bool IsNMEADevice() => _isNMEADevice;

        //******************************** serial end *********************************/
        public void SerialEnd()
        {

            // Closing with func 9 skips the send-wait check and shows no message, so ending cannot
            // throw the timeout exception.
            if (gConnected)
            {
                CloseSerial(9, true);
            }


            if (gLastFileName != null)
            {
                gLastFileName = null;
            }

            if (gbuffer != null)
            {
                gbuffer = null;
            }

            if (gtempchardata != null)
            {
                gtempchardata = null;
            }

            if (gReceiveBlocks != null)
            {
                gReceiveBlocks.Clear();
            }
        }

        public void CloseSerial(ushort func, bool beepnow)
        {
            bool doClosePort = true;
            string strk;

            if (!gConnected)
                return;

            // don't call this funtion when receiving data from bluetooth (setting before call SrmSendWait)
            if (func != 9 && !SrmSendWait())
            {
                // For any func but 9, output still pending after SrmSendWait aborts the close with
                // this exception, and the port stays open with gConnected still true.
                throw new Exception("Serial Timeout Alert");
            }

            // func 3 honours manualClose by leaving the port open, so a later OpenSerial with
            // manualClose set can reuse it.
            if (func == 3)
            {
                if (gsd.manualClose)
                {
                    doClosePort = false;
                }
            }

            if (doClosePort)
            {
                port.Close();
                gConnected = false;
                gDataReceive = false;
            }


            // The message depends on func: 1 for receive, 2 for send, 3 and 9 show none, any other
            // value a general one, each given gserialbytes.
            if (func == 1)
            {
                strk = Tools.DisplayMessage("CompleteFileReceive", gserialbytes);
            }
            else if (func == 2)
            {
                strk = Tools.DisplayMessage("CompleteFileSend", gserialbytes);
            }
            else if (func == 3 || func == 9)
            {
                //Don't display the message box
            }
            else
            {
                strk = Tools.DisplayMessage("CompleteFile", gserialbytes);
            }

            if (beepnow)
            {
                // The confirmation sound plays when any character arrived since the last write,
                // the error sound otherwise.
                if (gserialbytes > 0)
                    Platform.PlaySystemSound("sndConfirmation");
                else
                    Platform.PlaySystemSound("sndError");
            }
        }

        /// <summary>
        /// runtype = 'U' for GPS device,
        /// runtype = 'R' for LabOffice Remote
        /// runtype = 'C' for SrmConsole
        /// 
        /// Parse the port data and open the port; if that fails, other COM ports are tried.
        /// </summary>
        /// <param name="runtype"></param>
        /// <param name="portdata"></param>
        /// <returns></returns>
        public SerialDeviceResponse OpenSerial(char runtype, string portdata)
        {
            // Returns InvalidParameters without touching the port when portdata cannot be parsed.
            Serial_Data ser = new Serial_Data();

            if (ser.SetData(portdata))
            {
                SerialDeviceResponse resp = OpenSerial(runtype, ser);
                if (resp != SerialDeviceResponse.PortOpen)
                {
                    // try different ports
                    for (int i = 24; i > 0; i--)
                    {
                        // The format {0,00} gives the plain number, so i from 24 down to 1 tries
                        // COM25 down to COM2; the first that opens wins, gsd then holds ser with
                        // that port, and resp keeps the last failure if none open.
                        ser.port = string.Format("COM{0,00}", i + 1);
                        resp = OpenSerial(runtype, ser);
                        if (resp == SerialDeviceResponse.PortOpen) break;
                    }
                }
                return resp;
            }

            return SerialDeviceResponse.InvalidParameters;
        }

        /// <summary>
        /// runtype = 'U' for GPS device,
        /// runtype = 'R' for LabOffice Remote
        /// runtype = 'C' for SrmConsole
        /// </summary>
        /// <param name="runtype"></param>
        /// <param name="gdata"></param>
        /// <returns></returns>
        public SerialDeviceResponse OpenSerial(char runtype, Serial_Data gdata)
        {
            // gsd, the run type and the counters are replaced before any check, so even a refused
            // or failed open drops the previous settings.
            _isNMEADevice = gdata.IsNMEADevice;

            gsd = gdata;
            gruntype = runtype;
            gReceiveCountk = 0;
            gserialbytes = 0;
            this.WaitMilliSeconds = gsd.receivewait;

            if (gsd == null)
            {
                return SerialDeviceResponse.InvalidParameters;
            }

            // A disabled instrument is reported open without opening the port or creating buffers,
            // and gConnected keeps its previous value.
            if (gsd.instrumentDisabled)
            {
                return SerialDeviceResponse.PortOpen;
            }

            //check if the port is on a bad port list
            if (badPortsList != null)
            {
                if (badPortsList.Count > 0)
                {
                    foreach (string portname in badPortsList)
                    {
                        // Names match without regard to case, so a listed "com3" bars "COM3".
                        if (String.Compare(portname, gsd.port, StringComparison.OrdinalIgnoreCase) == 0) return SerialDeviceResponse.InvalidParameters;
                    }
                }
            }


            // The buffers and the queue are created once and reused by later opens until
            // SerialStart(1) or SerialEnd drops them.
            if (gbuffer == null)
            {
                gbuffer = new byte[4096];
            }

            if (gReceiveBlocks == null)
            {
                gReceiveBlocks = new ArrayList(64);
            }

            // Every run type allocates the line buffer, and the func 2 read path writes into
            // gtempchardata, so it must exist before reading.
            if (gtempchardata == null)
            {
                gtempchardata = new char[4096];
            }

            // With manualClose set and the port already open, the existing connection is kept;
            // otherwise any open port is closed first so the new settings take effect.
            if (!gsd.manualClose || !port.IsOpen) // if the port is already open, then skip opening it
            {
                if (port.IsOpen) port.Close();

                try
                {
                    // Added a read tick to allow the instrument connection process to be stathable and properly cancellable
                    port.SetupPort(110, gsd.readtick);

                    // The handshake name is lowercased before it is passed on. Any exception from
                    // setup or open is swallowed; success is judged afterwards from port.IsOpen.
                    port.Open(gsd.baud, gsd.databits, gsd.stopbits, gsd.parity, gsd.port, gsd.handshake.ToLower());    //Open the serial port with correct settings
                }
                catch (IOException)
                {
                }
                catch
                {
                }
            }

            //Attempt to flush here.
            try
            {
                // Input left from before the open is discarded, and a failure here is ignored.
                if (port.IsOpen)
                    port.SrmReceiveFlush();
            }
            catch
            {
            }

            gConnected = port.IsOpen;

            if (!gConnected) return SerialDeviceResponse.PortClosed;

            return SerialDeviceResponse.PortOpen;
        }

        /// <summary>
        /// Flush whatever data is left in the current serial port object
        /// </summary>
        public void Flush()
        {
            // The port is flushed both before and after the queue is cleared, so data arriving
            // while the queue is cleared is dropped as well.
            this.port.SrmFlush();
            if (gReceiveBlocks != null)
            {
                // If the lock is not obtained within 300 ms, the method waits 100 ms and clears
                // the queue anyway.
                if (System.Threading.Monitor.TryEnter(gReceiveBlocks, 300))
                {
                    try
                    {
                        gReceiveBlocks.Clear();
                    }
                    finally
                    {
                        System.Threading.Monitor.Exit(gReceiveBlocks);
                    }
                }
                else
                {
                    System.Threading.Thread.Sleep(100);
                    // just clear it without locking
                    gReceiveBlocks.Clear();
                }
            }
            this.port.SrmFlush();
        }

        //******************************** serial read *********************************/
        // func = 9  closes the port after receiving
        // any other func reads the pending data up to the next carriage return
        private void ReadSerial(ushort func)
        {
            if (!gConnected) return;

            // func 9 closes through CloseSerial(1, true); every other value reads one line.
            if (func == 9)
            {
                SerialDataReceive(9, 0);
            }
            else
            {
                SerialDataReceive(2, 0);
            }
        }

        //********************** serial data receive *********************/
        // func = 1  process pending events
        // func = 2  read received blocks up to the next carriage return
        // func = 9  close the port after receiving
        private void SerialDataReceive(ushort func, ushort datasize)
        {
            switch (func)
            {
                case 1:
                    Platform.DoEvents();
                    break;

                case 2:
                    while (ReadTick()) ;

                    // The port is first read until it has no more blocks, so the parse sees all
                    // data available at this moment.
                    int tempcount = 0;
                    if (gReceiveBlocks.Count > 0)
                    {
                        bool _dataReceive = true;
                        bool bufferFull = false;
                        int chardatacount = 0;
                        do
                        {
                            // The head block is taken first and then removed, with the lock tried
                            // for 300 ms and the removal done without it on timeout.
                            byte[] bytebuf = (byte[])gReceiveBlocks[0];
                            if (System.Threading.Monitor.TryEnter(gReceiveBlocks, 300))
                            {
                                try
                                {
                                    gReceiveBlocks.RemoveAt(0);
                                }
                                finally
                                {
                                    System.Threading.Monitor.Exit(gReceiveBlocks);
                                }
                            }
                            else
                            {
                                gReceiveBlocks.RemoveAt(0);
                            }
                            // tempcount counts characters stored from this block, while bytesUsed
                            // counts bytes consumed, the CR included.
                            tempcount = 0;
                            int bytesUsed = 0;

                            foreach (byte b in bytebuf)
                            {
                                // keep the last slot for the terminator; the rest is read on the next pass
                                if (chardatacount >= gtempchardata.Length - 1)
                                {
                                    bufferFull = true;
                                    break;
                                }
                                bytesUsed++;
                                char theChar = (char)b;
                                // A CR ends the line and is counted in gserialbytes but not
                                // stored; an LF is consumed and dropped; other control characters
                                // are stored like text.
                                if (char.IsControl(theChar))
                                {
                                    if (theChar == '\r')    // 13
                                    {
                                        _dataReceive = false;
                                        gDataReceive = true;
                                        gserialbytes++;
                                        break;
                                    }
                                    else if (theChar == '\n') //10
                                    {
                                        // skip this char
                                    }
                                    else
                                    {
                                        gtempchardata[chardatacount++] = theChar;
                                        tempcount++;
                                        gserialbytes++;
                                    }
                                }
                                else
                                {
                                    gtempchardata[chardatacount++] = theChar;
                                    tempcount++;
                                    gserialbytes++;
                                }
                            }   //for each


                            if (!_dataReceive)
                            {
                                // Marks the line end with a CR in the next free slot, which always
                                // exists because chardatacount stays below 4095.
                                gtempchardata[chardatacount] = '\r';
                                gDataReceive = true;
                            }

                            // the unconverted part move to first of readblock
                            if (bufferFull)
                            {
                                // When the buffer filled, the unread tail goes back to the head of
                                // the queue: a 100-byte block with 60 bytes used puts 40 back.
                                byte[] bufRest = new byte[bytebuf.Length - bytesUsed];
                                Array.Copy(bytebuf, bytesUsed, bufRest, 0, bufRest.Length);

                                if (System.Threading.Monitor.TryEnter(gReceiveBlocks, 300))
                                {
                                    try
                                    {
                                        gReceiveBlocks.Insert(0, bufRest);
                                    }
                                    finally
                                    {
                                        System.Threading.Monitor.Exit(gReceiveBlocks);
                                    }
                                }
                                else
                                {
                                    //don't use locking
                                    gReceiveBlocks.Insert(0, bufRest);
                                }
                            }
                            else if (tempcount > 0)
                            {
                                // bytesUsed includes the CR, so the tail starts after it. For
                                // block "AB\r\n", bytesUsed is 3 and the one byte left is LF, so
                                // nothing goes back; "AB\rCD" puts "CD" back for the next line. A
                                // block that ends without a CR leaves nothing and the loop moves
                                // to the next block. A tail goes back only when this block stored
                                // at least one character.
                                tempcount = bytesUsed;
                                int lenNotCvt = bytebuf.Length - tempcount;

                                if (lenNotCvt > 1 || (lenNotCvt == 1 && bytebuf[bytebuf.Length - 1] != 10))
                                {
                                    byte[] bufFirst = new byte[bytebuf.Length - tempcount];

                                    for (int i = 0; i < bufFirst.Length; i++)
                                    {
                                        bufFirst[i] = bytebuf[tempcount + i];
                                    }

                                    if (System.Threading.Monitor.TryEnter(gReceiveBlocks, 300))
                                    {
                                        try
                                        {

                                            gReceiveBlocks.Insert(0, bufFirst);
                                        }
                                        finally
                                        {
                                            System.Threading.Monitor.Exit(gReceiveBlocks);
                                        }
                                    }
                                    else
                                    {
                                        //don't use locking
                                        gReceiveBlocks.Insert(0, bufFirst);
                                    }
                                }
                            }
                        } while (_dataReceive && !bufferFull && (gReceiveBlocks.Count > 0));
                    }
                    break;

                // Closes as a completed receive, with its message and sound.
                case 9:
                    CloseSerial(1, true);
                    break;
            }
        }

        /// <summary>
        /// Read serial data into the specified string
        /// </summary>
        /// <param name="dataOut"></param>
        public int ReadData(ref string dataOut)
        {
            bool cancel = false;
            // Waits with sleeps and cannot be cancelled, because no worker is given.
            return ReadData(ref dataOut, null, ref cancel);
        }

        /// <summary>
        /// Read serial data into the specified string
        /// </summary>
        /// <param name="dataOut"></param>
        public int ReadData(ref string dataOut, BackgroundWorker bw, ref bool cancel)
        {
            return ReadData(ref dataOut, bw, ref cancel, true);
        }

        /// <param name="dataOut"></param>
        /// <param name="bw"></param>
        /// <param name="cancel"></param>
        /// <param name="waitnow">Use thread sleep to hold up execution while data is being waited for</param>
        /// <returns></returns>
        public int ReadData(ref string dataOut, BackgroundWorker bw, ref bool cancel, bool waitnow)
        {
            // Polls for one CR-ended line: each pass parses queued data, appends it to sb and
            // clears the line buffer, and the loop stops on gDataReceive, on cancellation or when
            // the passes run out. When not connected it returns 0 with dataOut empty.
            StringBuilder sb = new StringBuilder();

            if (gConnected)
            {
                gDataReceive = false;

                int wait_interval_ms = 10;
                int receivecount = 10;

                // The number of passes is receivewait / 10 but at least 10: receivewait 2000 gives
                // 200 passes of about 10 ms each, 50 gives 10.
                int loops = gsd.receivewait / wait_interval_ms;
                if (loops > receivecount) receivecount = loops;

                // Moved this sleep outside of DoEvents to be more broadly compatibale with non-gui (WPF) app types
                if (waitnow)
                {
                    Platform.DoEvents();
                    System.Threading.Thread.Sleep(wait_interval_ms);
                }

                while (receivecount > 0 && !gDataReceive)
                {
                    ReadSerial(0);

                    int datalen = Tools.StrLen(gtempchardata);
                    if (datalen > 0)
                    {
                        string datak = "";

                        Tools.StringFromArray(ref datak, this.gtempchardata, datalen);

                        if (!string.IsNullOrEmpty(datak))
                        {
                            sb.Append(datak);
                        }

                        Tools.MemSet(ref this.gtempchardata, Tools.MemPtrSize(this.gtempchardata), 0);
                    }

                    // Cancellation sets the caller's flag and returns what has been collected so
                    // far.
                    if (bw != null && bw.CancellationPending)
                    {
                        cancel = true;
                        break;
                    }

                    // Moved this sleep outside of DoEvents to be more broadly compatibale with non-gui (WPF) app types
                    if (waitnow)
                    {
                        Platform.DoEvents();
                        System.Threading.Thread.Sleep(wait_interval_ms);
                        receivecount--;
                    }
                    else
                    {
                        // With waitnow false only one pass runs, with no sleep after it.
                        break;
                    }
                } // while loop
            }

            // dataOut is always replaced, with an empty string when nothing arrived.
            dataOut = "";
            int strsum = sb.Length;
            if (strsum > 0)
            {
                dataOut = sb.ToString();
            }

            //Clear the received data on exit
            Tools.MemSet(ref this.gtempchardata, Tools.MemPtrSize(this.gtempchardata), 0);
            // The flag is reset so the next read starts by waiting for a new CR.
            gDataReceive = false;

            return strsum;
        }

        /// <summary>
        /// Take a single character and write it to the serial port
        /// </summary>
        public int WriteSerialChar(char data)
        {
            return WriteSerialString(string.Format("{0}", data));
        }

        /// <summary>
        /// Take a string and write it to the serial port
        /// </summary>
        public int WriteSerialString(string datain)
        {
            // Returns -1 when not connected or when the write throws, otherwise the string length.
            int datalength = -1;
            glastdatain = datain;
            gDataReceive = false;

            if (!gConnected) return -1;

            // Input is flushed before sending so the next read sees only what arrives after this
            // command.
            port.SrmReceiveFlush();

            try
            {
                port.Write(datain);
                datalength = datain.Length;
                // Counting restarts after each successful write, so CloseSerial reports only what
                // was received after it.
                gserialbytes = 0;
            }
            catch
            {
                return -1;
            }
            return datalength;
        }

        /// <summary>
        /// Take a byte[] array and write it to the serial port
        /// </summary>
        public int WriteSerialByteArray(byte[] datain)
        {
            int datalength = -1;

            // Unlike the string version, this returns 0 when not connected, and a failed write
            // throws with the original message added.
            if (!gConnected)
            {
                return 0;
            }

            gDataReceive = false;
            port.SrmReceiveFlush();

            try
            {
                port.Write(datain, 0, datain.Length);
                datalength = datain.Length;
                gserialbytes = 0;
            }
            catch (Exception ex)
            {
                throw new Exception("Communications Write Error: " + ex.Message);
            }
            return datalength;
        }

        /// <summary>
        /// While output is pending it waits an initial 100 ms, then up to max(10, sendwait/100)
        /// more sleeps of 100 ms: sendwait 3000 allows 30 more, about 3.1 s in all. It returns true
        /// once the output buffer is empty, and at once if it already was.
        /// </summary>
        private bool SrmSendWait()
        {
            int ticks = 100;
            int loops;
            if (port.BytesToWrite > 0)
            {
                loops = 10;
                int sendcount = gsd.sendwait / ticks;
                if (sendcount > loops)
                    loops = sendcount;
                System.Threading.Thread.Sleep(ticks);

                while (loops > 0 && (port.BytesToWrite) > 0)
                {
                    System.Threading.Thread.Sleep(ticks);
                    loops--;
                }
            }

            return port.BytesToWrite == 0;
        }
    }
}
