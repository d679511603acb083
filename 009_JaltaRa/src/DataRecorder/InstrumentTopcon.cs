/*
 * Drives a total station over a serial port to set up the station, start and stop tracking, turn
 * to setout points and read observations. It works by sending fixed text commands and checking for
 * replies that begin with character code 6 (ASCII ACK). Each method reads its options from the
 * SerialDataCommand it is given and writes the results back to that object: command1 (text sent),
 * command2 (reply or user prompt), ResponseReceived, Error, TimeOut and the status.
 * SendSetoutCommands calls SendTrackingCommands, and both wait and then poll CheckForCompletion
 * after commands that move the instrument. Return codes differ by method: station and setout calls
 * return 1 on success and 0 otherwise, while tracking and CheckForCompletion return 0 on success
 * and -1 otherwise.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Base;

namespace JaltaRa.DataRecorder
{
    public class InstrumentTopcon : InstrumentBase
    {
        public InstrumentTopcon(object owner, int model) : base(owner, model)
        {
        }

        /// <summary>
        /// Sends the backsight bearing to the instrument or, when the instrument is disabled, asks
        /// the user to set it by hand. func picks the action: "alert" shows a prompt, "send" writes
        /// through WriteCommandLine, and any other value only builds the command text. Returns 1
        /// unless a prompt is declined or the write fails, and glb.ResponseReceived mirrors that
        /// result.
        /// </summary>
        public override int SendStationCommands(SerialDataCommand glb, SerialPortManager comport, string func, object sender)
        {
            BackgroundWorker bgWorker = GetBackgroundWorker(sender);
            string works1 = "";
            string works2 = "";
            double deg = 0;
            double min = 0;
            double sec = 0;
            bool ResponseReceived = true;

            // glb.brg is split into deg, min and sec once; both the command and the manual prompt
            // use these parts.
            SurveyMaths.dms(glb.brg, ref deg, ref min, ref sec);

            if (!comport.InstrumentDisabled)
            {
                works1 = "";
                // The angle is written as J+ followed by three-digit degrees, two-digit minutes
                // and two-digit seconds, closed by d; deg 45, min 7, sec 30 give J+0450730d.
                Tools.StrCopy(ref works2, Tools.MCsprintf("J+", "%03.0lf", deg, ""));
                Tools.StrCat(ref works2, Tools.MCsprintf("", "%02.0lf", min, ""));
                Tools.StrCat(ref works2, Tools.MCsprintf("", "%02.0lf", sec, "d"));
                Tools.StrCopy(ref works1, works2);
                // calcBCC covers only the angle text in works2, and its result is appended as
                // three digits; character code 3 then closes works1.
                Tools.StrCat(ref works1, Tools.MCsprintf("", "%03d", calcBCC(works2, glb.DATAREC), ""));
                Tools.sprintf(ref works2, "%c", 3);
                Tools.StrCat(ref works1, works2);
                // command2 holds the setup message for the user; an NMEA device gets a resource
                // string in its place.
                glb.command2 = GetMessageLine("setup", glb);
                
                if (comport.IsNMEADevice())
                {
                    Tools.StrCopy(ref glb.command2, Tools.GetStringResource(GetMsg("DRString120C"), 0, 0));
                }
            }

            if (ResponseReceived)
            {
                if (comport.InstrumentDisabled)
                {
                    // With the instrument disabled nothing is sent. The prompt carries the bearing
                    // rejoined by dmsjoin, and the method still returns 1 whatever the user
                    // answers.
                    if (func == "alert" && comport.InstrumentDisabled)
                    {
                        Tools.StrCopy(ref glb.command2, Tools.GetStringResource(GetMsg("Point instrument to backsight and manually set "), 0, 0));
                        Tools.StrCat(ref glb.command2, Tools.MCsprintf("", "%8.4lf", SurveyMaths.dmsjoin(deg, min, sec), ""));
                        DisplayUserAlert(glb, 0);
                    }
                }
                else if (func == "alert" && !DisplayUserAlert(glb, 0) && !glb.PromptNo)
                {
                    // This branch is reached only for "alert", because DisplayUserAlert runs
                    // inside the condition; with "send" no prompt is shown. A declined prompt
                    // fails the call unless glb.PromptNo is set.
                    ResponseReceived = false;
                }
                else if (func == "send")
                {
                    // WriteCommandLine does its handshake and then sends works1 unchanged, so the
                    // check digits and terminator must already be in place.
                    if (WriteCommandLine(works1, comport, glb, sender) == -1)
                    {
                        ResponseReceived = false;
                    }
                }
            }

            // command1 records the text that was built; it stays empty when the instrument is
            // disabled.
            Tools.StrCopy(ref glb.command1, works1);
            glb.ResponseReceived = ResponseReceived;

            if (ResponseReceived)
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Sends one of three fixed tracking commands chosen by func. Returns 0 when the instrument
        /// acknowledges and -1 otherwise. A glb.pentax of 1 marks tracking as not supported and
        /// sends nothing. An unrecognised func also leaves works1 empty, so both cases return -1.
        /// </summary>
        public override int SendTrackingCommands(SerialDataCommand glb, SerialPortManager comport, string func, object sender)
        {
            int rc = 0;
            string works1 = "";
            BackgroundWorker bgWorker = GetBackgroundWorker(sender);

            if (glb.pentax == 1)
            {
                glb.SetStatus(SerialDeviceResponse.StatusNotSupported);
            }
            else
            {
                if (func == "03.Auto.Collimation")
                {
                    Tools.sprintf(ref works1, "AIM069%c%c%c", 3, 13, 10);
                }
                else if (func == "03.Start.Tracking")
                {
                    Tools.sprintf(ref works1, "T34083%c%c%c", 3, 13, 10);
                }
                else if (func == "03.Stop.Tracking")
                {
                    Tools.sprintf(ref works1, "T30087%c%c%c", 3, 13, 10);
                }

                // ErrorText becomes "Supported" for any func once pentax is not 1, including names
                // that build no command.
                glb.ErrorText = "Supported";
            }
            
            if (!string.IsNullOrEmpty(works1))
            {
                if (comport.WriteSerialString(works1) == -1)
                {
                    return -1;
                }

                // The 150 ms pause gives the instrument time to reply before the read.
                System.Threading.Thread.Sleep(150);
                if (comport.ReadData(ref works, bgWorker, ref glb.Cancel) == 0)
                {
                    return -1;
                }

                glb.RecordReceivedCommand(works);

                // A reply that starts with code 6 counts as acceptance; anything else falls
                // through to -1.
                if (!string.IsNullOrEmpty(works) && works[0] == 6)
                {
                    if (func == "03.Auto.Collimation")
                    {
                        // Auto collimation is followed by a 5 s pause and then polling, and rc
                        // takes CheckForCompletion's 0 or -1. Other commands leave rc at 0 and set
                        // StatusOk directly.
                        System.Threading.Thread.Sleep(5000);
                        rc = CheckForCompletion(glb, comport, sender);
                    }
                    else
                    {
                        glb.DeviceResponse = SerialDeviceResponse.StatusOk;
                    }
                    // Flushing before the return discards further replies, so the next command
                    // does not read them.
                    comport.Flush();

                    return rc;
                }
            }

            return -1;
        }

        /// <summary>
        /// Turns the instrument toward a setout point and returns 1 on success, leaving the next
        /// user prompt in glb.command2. With "sendScan" the method uses glb.ha and glb.va and
        /// overwrites glb.brg with glb.ha. Otherwise va comes from SurveyMaths.polar on a height
        /// difference and glb.dst, plus 90.
        /// </summary>
        public override int SendSetoutCommands(SerialDataCommand glb, SerialPortManager comport, string func, object sender)
        {
            BackgroundWorker bgWorker = GetBackgroundWorker(sender);
            string works1 = "";
            string works2 = "";
            double deg, min, sec;
            double va = 0, hd = 0;
            bool ResponseReceived = true;

            deg = 0;
            min = 0;
            sec = 0;

            if (func == "sendScan")
            {
                glb.brg = glb.ha;
                va = glb.va;
            }
            else
            {
                // The height difference is (h plus instrumentHeight) minus (ht plus prismht).
                SurveyMaths.polar((glb.h + glb.instrumentHeight) - (glb.ht + glb.prismht), glb.dst, ref va, ref hd);
                va += 90;
            }

            if (glb.pentax != 1)
            {
                // Without glb.position only auto collimation runs. Success here means
                // SendTrackingCommands returned 0, not 1.
                if (!glb.position)
                {
                    ResponseReceived = SendTrackingCommands(glb, comport, "03.Auto.Collimation", sender) == 0;
                }
                else
                {
                    works1 = "";
                    works2 = "";
                    // Tracking is stopped, with a 200 ms pause, before the turn command is built.
                    SendTrackingCommands(glb, comport, "03.Stop.Tracking", sender);
                    System.Threading.Thread.Sleep(200);

                    // When observation2d is 0, va is sent as TFA+ followed by degrees, minutes and
                    // seconds; deg 92, min 30, sec 0 give TFA+0923000. Otherwise seven asterisks
                    // take its place, so only the bearing is set.
                    if (glb.observation2d == 0)
                    {
                        SurveyMaths.dms(va, ref deg, ref min, ref sec);
                        Tools.StrCopy(ref works2, Tools.MCsprintf("TFA+", "%03.0lf", deg, ""));
                        Tools.StrCat(ref works2, Tools.MCsprintf("", "%02.0lf", min, ""));
                        Tools.StrCat(ref works2, Tools.MCsprintf("", "%02.0lf", sec, ""));
                        Tools.StrCopy(ref works1, works2);
                    }
                    else
                    {
                        Tools.StrCopy(ref works1, "TFA+*******");
                    }

                    SurveyMaths.dms(glb.brg, ref deg, ref min, ref sec);
                    Tools.StrCopy(ref works2, Tools.MCsprintf("+", "%03.0lf", deg, ""));
                    Tools.StrCat(ref works2, Tools.MCsprintf("", "%02.0lf", min, ""));
                    Tools.StrCat(ref works2, Tools.MCsprintf("", "%02.0lf", sec, "d"));
                    Tools.StrCat(ref works1, works2);

                    // Unlike SendStationCommands, the check value here covers the whole text, both
                    // angles together. It is followed by codes 3, 13 and 10.
                    Tools.StrCat(ref works1, Tools.MCsprintf("", "%03d", calcBCC(works1, glb.DATAREC), ""));
                    Tools.sprintf(ref works2, "%c%c%c", 3, 13, 10);

                    works = works1 + works2;
                    // A failed write or read returns 0 at once; command1 is recorded but command2
                    // is left as it was.
                    if (comport.WriteSerialString(works) == -1)
                    {
                        Tools.StrCopy(ref glb.command1, works1);
                        glb.ResponseReceived = false;
                        return 0;
                    }
                    System.Threading.Thread.Sleep(200);

                    if (comport.ReadData(ref works, bgWorker, ref glb.Cancel, false) == 0)
                    {
                        Tools.StrCopy(ref glb.command1, works1);
                        glb.ResponseReceived = false;
                        return 0;
                    }

                    // The 5 s pause comes before CheckForCompletion starts polling for the end of
                    // the turn.
                    System.Threading.Thread.Sleep(5000);
                    if (CheckForCompletion(glb, comport, sender) == -1)
                    {
                        glb.Error = true;
                    }
                    // glb.Error may also hold an error set before this call, and that error leads
                    // to the error prompt too.
                    if (!glb.Error)
                    {
                        ResponseReceived = true;
                        Tools.StrCopy(ref glb.command2, Tools.MCsprintf("Put prism on line at ", "%-8.3lf", glb.dst, ""));
                    }
                    else
                    {
                        // Setting msg01 makes the block below replace ErrorText in command2 with
                        // the manual prompt whenever glb.position is set.
                        glb.msg01 = true;
                        Tools.StrCopy(ref glb.command2, glb.ErrorText);
                    }
                }
            }
            else
            {
                // With pentax 1 the instrument is not driven, so the user is asked to turn it by
                // hand.
                glb.msg01 = true;
            }

            // For example, brg 123.4567 and dst 15.2 give "Turn to bearing 123.4567, put prism on
            // line at 15.200", padded with two spaces by %-8.3lf.
            if (glb.msg01 && glb.position)
            {
                Tools.StrCopy(ref glb.command2, Tools.MCsprintf("Turn to bearing ", "%8.4lf", glb.brg, ""));
                Tools.StrCat(ref glb.command2, Tools.MCsprintf(", put prism on line at ", "%-8.3lf", glb.dst, ""));
            }

            Tools.StrCopy(ref glb.command1, works1);
            glb.ResponseReceived = ResponseReceived;

            if (ResponseReceived)
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// Sends data after a two-step handshake. First a fixed command ending in codes 3, 13 and
        /// 10 is sent, then J074 with code 3 after a flush, and each reply must start with code 6.
        /// The reply to data itself is not tested; it is copied to command2 and the method returns
        /// 1. A failed first write, any failed read or a rejected step returns -1.
        /// </summary>
        public override int WriteCommandLine(string data, SerialPortManager comport, SerialDataCommand glb, object sender)
        {
            BackgroundWorker bgWorker = GetBackgroundWorker(sender);

            Tools.sprintf(ref works, "Z10091%c%c%c", 3, 13, 10);
            if (comport.WriteSerialString(works) == -1)
            {
                return -1;
            }

            if (comport.ReadData(ref works, bgWorker, ref glb.Cancel) == 0)
            {
                return -1;
            }

            glb.RecordReceivedCommand(works);

            if (!string.IsNullOrEmpty(works) && works[0] == 6)
            {
                Tools.sprintf(ref works, "J074%c", 3);
                comport.Flush();
                comport.WriteSerialString(works);
                if (comport.ReadData(ref works, bgWorker, ref glb.Cancel) == 0)
                {
                    return -1;
                }

                if (works[0] == 6)
                {
                    comport.WriteSerialString(data);
                    if (comport.ReadData(ref works, bgWorker, ref glb.Cancel) == 0)
                    {
                        return -1;
                    }
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                return -1;
            }

            Tools.StrCopy(ref glb.command2, works);
            return 1;
        }

        /// <summary>
        /// Triggers a measurement and parses the reply. It sets va and sd through the ref
        /// parameters and returns the third parsed field, held in hd. A result of -1 with glb.Error
        /// set means sd ended up zero. command1 collects both commands sent, and each reply is
        /// recorded as it arrives.
        /// </summary>
        public override double GetObservationLine(SerialDataCommand glb, ref double va, ref double sd, SerialPortManager comport, object sender)
        {
            string works3;
            double hd = 0;
            BackgroundWorker bgWorker = GetBackgroundWorker(sender);

            try
            {
                Tools.sprintf(ref works, "Z34093%c%c%c", 3, 13, 10);
                Tools.StrCopy(ref glb.command1, works);
                if (comport.WriteSerialString(works) == -1)
                {
                    return -1;
                }

                System.Threading.Thread.Sleep(200);

                if (comport.ReadData(ref works, bgWorker, ref glb.Cancel) == 0)
                {
                    return -1;
                }

                glb.RecordReceivedCommand(works);
                Tools.StrCopy(ref glb.command2, works);

                // A first reply that does not start with code 6 ends the call with -1 before any
                // reading is taken.
                if (works[0] == 6)
                {
                    Tools.sprintf(ref works, "C067%c%c%c", 3, 13, 10);
                    Tools.StrCat(ref glb.command1, works);
                    comport.WriteSerialString(works);

                    System.Threading.Thread.Sleep(100);
                    if (comport.ReadData(ref works, bgWorker, ref glb.Cancel) == 0)
                    {
                        return -1;
                    }
                    glb.RecordReceivedCommand(works);
                    Tools.StrCat(ref glb.command2, works);
                    // A reply starting with C is not parsed. A reply shorter than 9 characters is
                    // replaced by one more read after 100 ms.
                    if (works[0] != 'C')
                    {
                        if (Tools.StrLen(works) < 9)
                        {
                            System.Threading.Thread.Sleep(100);
                            comport.ReadData(ref works, bgWorker, ref glb.Cancel);
                            glb.RecordReceivedCommand(works);
                        }
                        Tools.StrCat(ref glb.command2, works);
                        if (Tools.StrLen(works) == 0)
                        {
                            glb.TimeOut = true;
                        }
                        else if (Tools.StrLen(works) > 18)
                        {
                            // The fields after the ? are fixed-width: characters 1-9 for sd, 10 a
                            // unit flag, 11-17 for va, 18-25 for hd and 26 a second flag.
                            // ?001234567m090150000123450m gives sd 1234.567, va 90.15 and hd
                            // 12.345.
                            if (works[0] == '?')
                            {
                                string[] sd1 = new string[3];
                                string[] sd2 = new string[3];

                                sd1[0] = works.Substring(1, 9);
                                sd2[0] = works.Substring(10, 1);
                                sd1[1] = works.Substring(11, 7);
                                sd2[1] = "d";
                                sd1[2] = works.Substring(18, 8);
                                sd2[1] = sd2[2] = works.Substring(26, 1);

                                sd = Tools.MCatof(sd1[0]) / 1000.0;
                                va = Tools.MCatof(sd1[1]) / 10000.0;
                                hd = Tools.MCatof(sd1[2]) / 10000.0;

                                // An f unit flag sends sd through ConvertDistance; va and hd are
                                // left as read.
                                if (sd2[0] == "f")
                                {
                                    sd = ConvertDistance(sd);
                                }
                            }
                            else
                            {
                                // Without the ? marker the same scales apply to the text read from
                                // offsets 1, 11 and 18.
                                works3 = works.Substring(1);
                                sd = Tools.MCatof(works3) / 1000;
                                works3 = works.Substring(11);
                                va = Tools.MCatof(works3) / 10000;
                                works3 = works.Substring(18);
                                hd = Tools.MCatof(works3) / 10000;
                            }
                        }

                        System.Threading.Thread.Sleep(100);
                        // Any reply not starting with C is acknowledged with code 6, 006 and codes
                        // 3, 13 and 10.
                        Tools.sprintf(ref works2, "%c006%c%c%c", 6, 3, 13, 10);
                        comport.WriteSerialString(works2);
                        System.Threading.Thread.Sleep(100);
                    }
                }
                else
                {
                    return -1;
                }
            }
            catch (Exception ex)
            {
                // Exceptions become Error, Cancel and ErrorText, and the method then falls through
                // to the sd test below.
                glb.Error = true;
                glb.Cancel = true;
                glb.ErrorText = ex.Message;
            }

            // The last reply overwrites command2, replacing the text gathered above.
            Tools.StrCopy(ref glb.command2, works);

            // sd is the success test. When no parse happened, sd keeps the value the caller passed
            // in.
            if (!SurveyMaths.iszero(sd))
            {
                return hd;
            }

            glb.Error = true;
            return -1;
        }

        /// <summary>
        /// Reads the horizontal angle only when DATAREC is 6; any other DATAREC returns 0 without
        /// using the port. Unlike WriteCommandLine, these commands end with code 3 alone.
        /// </summary>
        public override double GetObservationHA(SerialDataCommand glb, SerialPortManager comport, object sender)
        {
            double ha = 0;
            BackgroundWorker bgWorker = GetBackgroundWorker(sender);

            if (glb.DATAREC == 6)
            {
                Tools.sprintf(ref works, "Z10091%c", 3);
                comport.WriteSerialString(works);
                if (comport.ReadData(ref works, bgWorker, ref glb.Cancel) == 0)
                {
                    return -1;
                }

                glb.RecordReceivedCommand(works);
                // A rejected first step returns -1, but a rejected second step falls through and
                // returns 0.
                if (!string.IsNullOrEmpty(works) && works[0] == (char)6)
                {
                    Tools.sprintf(ref works, "C067%c", 3);
                    comport.WriteSerialString(works);
                    if (comport.ReadData(ref works, bgWorker, ref glb.Cancel) == 0)
                    {
                        return -1;
                    }
                    glb.RecordReceivedCommand(works);
                    if (!string.IsNullOrEmpty(works) && works[0] == (char)6)
                    {
                        System.Threading.Thread.Sleep(10);
                        comport.ReadData(ref works, bgWorker, ref glb.Cancel);
                        glb.RecordReceivedCommand(works);
                        if (!string.IsNullOrEmpty(works))
                        {
                            // The angle text starts at index 8 and is scaled by 1/10000, so
                            // 1234567 there gives 123.4567.
                            if (works.Length > 8)
                            {
                                ha = Tools.MCatof(works.Substring(8)) / 10000.0;
                            }
                        }
                        // The acknowledgement is sent twice, 5 ms apart.
                        Tools.sprintf(ref works, "%c006%c", 6, 3);
                        comport.WriteSerialString(works);
                        System.Threading.Thread.Sleep(5);
                        comport.WriteSerialString(works);
                    }
                }
                else
                {
                    return -1;
                }
            }
            return ha;
        }

        /// <summary>
        /// No height is read from this instrument: DATAREC 6 sets Error, and 0 is returned in every
        /// case.
        /// </summary>
        public override double GetInstrumentHeightLine(SerialDataCommand glb, SerialPortManager comport, object sender)
        {
            double ht = 0;
            BackgroundWorker bgWorker = GetBackgroundWorker(sender);

            if (glb.DATAREC == 6)
            {
                glb.Error = true;
            }
            return ht;
        }

        /// <summary>
        /// Polls the instrument for a finished operation, for up to five rounds. Each round writes
        /// TMS074 and waits for a reply over up to five reads 150 ms apart. It then takes one more
        /// read after 50 ms and sends acknowledgements until a read comes back empty, which drains
        /// pending replies. Returns 0 for TMS0000, TMS8003 or TMS8004, each setting its own status.
        /// Returns -1 when no round brings a recognised code; with no replies at all, the sleeps
        /// alone add up to 29 s.
        /// </summary>
        private int CheckForCompletion(SerialDataCommand glb, SerialPortManager comport, object sender)
        {
            BackgroundWorker bgWorker = GetBackgroundWorker(sender);
            string works1 = "";
            string works2 = "";
            int rc = -1;

            // Flushing first drops stale replies, so the first read belongs to this poll.
            comport.Flush();

            for (int x = 0; x < 5; x++)
            {
                Tools.sprintf(ref works, "TMS074%c%c%c", 3, 13, 10);
                comport.WriteSerialString(works);

                for (int y = 5; y > 0; y--)
                {
                    System.Threading.Thread.Sleep(150);
                    comport.ReadData(ref works1, bgWorker, ref glb.Cancel, false);

                    if (!string.IsNullOrEmpty(works1))
                    {
                        break;
                    }
                }

                System.Threading.Thread.Sleep(50);
                comport.ReadData(ref works2, bgWorker, ref glb.Cancel, false);

                for (int y = 5; y > 0; y--)
                {
                    Tools.sprintf(ref works, "%c006%c%c%c", 6, 3, 13, 10);
                    comport.WriteSerialString(works);
                    comport.ReadData(ref works, bgWorker, ref glb.Cancel, false);
                    if (string.IsNullOrEmpty(works))
                    {
                        break;
                    }
                }

                works = "";
                // A reply starting with T is taken from the first read, otherwise from the late
                // read. If neither starts with T, works stays empty and the round counts as
                // unfinished.
                if (!string.IsNullOrEmpty(works1) || !string.IsNullOrEmpty(works2))
                {
                    if (!string.IsNullOrEmpty(works1) && works1[0] == 'T')
                    {
                        works = works1;
                    }
                    else if (!string.IsNullOrEmpty(works2) && works2[0] == 'T')
                    {
                        works = works2;
                    }
                }
                // TMS0001 and unknown codes leave rc at -1, so the loop sleeps 5 s and polls
                // again. Cancel and timeout also return 0, so callers must read the status to tell
                // them from success.
                if (!string.IsNullOrEmpty(works) && works.Length > 6 && works.Substring(0, 7) != "TMS0001")
                {
                    if (works.Substring(0, 7) == "TMS0000")
                    {
                        glb.SetStatus(SerialDeviceResponse.StatusOk);
                        rc = 0;
                    }
                    else if (works.Substring(0, 7) == "TMS8003")
                    {
                        glb.SetStatus(SerialDeviceResponse.StatusCollimationCancel);
                        rc = 0;
                    }
                    else if (works.Substring(0, 7) == "TMS8004")
                    {
                        glb.SetStatus(SerialDeviceResponse.StatusCollimationTimeout);
                        rc = 0;
                    }
                }

                if (rc == 0)
                {
                    break;
                }

                System.Threading.Thread.Sleep(5000);
            }

            return rc;
        }
    }
}
