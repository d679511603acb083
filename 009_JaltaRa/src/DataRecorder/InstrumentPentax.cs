/*
 * Drives a Pentax total station over a serial link for station setup, set-out prompts and
 * observation reads, and turns its replies into angles and distances. SendStationCommands builds a
 * horizontal-angle command and sends it through WriteCommandLine, or shows it to the user when
 * func is "alert". The Get methods send one request character, read the reply into the inherited
 * works buffer and split it with strtok. Each exchange is logged through glb.RecordSentCommand and
 * glb.RecordReceivedCommand, and results go back through glb fields (command1, command2, Error,
 * ResponseReceived) as well as return values.
 */
using System;
using System.ComponentModel;
using Base;

namespace JaltaRa.DataRecorder
{
    public class InstrumentPentax : InstrumentBase
    {
        public InstrumentPentax(object owner, int model)
            : base(owner, model)
        {
        }

        /// <summary>
        /// Returns 1 and sets glb.ResponseReceived when every step succeeds, or 0 when a write
        /// fails, the alert is declined or the command line cannot be sent; command1 always ends up
        /// holding the built command, which stays empty for the PENTAX model.
        /// </summary>
        public override int SendStationCommands(SerialDataCommand glb,
                                                       SerialPortManager comport,
                                                       string func, object sender)
        {
            var bw = GetBackgroundWorker(sender);
            string workcom = "";
            int comcode = '1';
            double hd = 0, dd = 0, mm = 0, ss = 0;
            int k = 0;
            const int PENTAX = 1;
            const int PENTAXR300N = 3;
            bool blnResponseReceived = true;

            // Splits the bearing into three parts (hd, dd, mm), which feed both the instrument
            // command and the manual-set prompt below.
            SurveyMaths.dms(glb.brg, ref hd, ref dd, ref mm);
            if (!comport.InstrumentDisabled)
            {
                // Only models other than PENTAX get an automatic command; PENTAX falls through to
                // the manual prompt near the end.
                if (glb.pentax != PENTAX)
                {
                    comcode = '1';
                    if (func == "send")
                    {
                        // For "send" the instrument is queried with 'r' first; a write result of
                        // zero or less marks the exchange as failed, and nothing further is sent.
                        k = comport.WriteSerialChar('r');
                        glb.RecordSentCommand(comport.glastdatain);
                        if (k <= 0)
                            blnResponseReceived = false;
                        else
                        {
                            comport.ReadData(ref works, bw, ref glb.Cancel);
                            // Replies of three characters or fewer are ignored, so comcode keeps
                            // its default of '1'.
                            if ((!string.IsNullOrEmpty(works)) && (Tools.StrLen(works) > 3))
                            {
                                glb.RecordReceivedCommand(works);
                                // Index 9 is read only when the reply is longer than 9 characters,
                                // so it exists.
                                if (Tools.StrLen(works) > 9)
                                    comcode = works[9];
                                else
                                {
                                    // For a reply of 4 to 9 characters, bit value 8 of the
                                    // character at index 4 switches comcode to '2'.
                                    if ((works[4] & 8) == 8)
                                        comcode = '2';
                                }
                            }
                        }
                    }
                    if (blnResponseReceived)
                    {
                        // Picks the step value: PENTAXR300N uses 10 when comcode is '1' and 5
                        // otherwise; other models use 5 and 1.
                        if (glb.pentax == PENTAXR300N)
                        {
                            if (comcode == '1')
                                ss = 10;
                            else
                                ss = 5;
                        }
                        else
                        {
                            if (comcode == '1')
                                ss = 5;
                            else
                                ss = 1;
                        }
                        // The chosen step goes to SurveyMaths.dmssplit with the three parts before
                        // they are formatted.
                        SurveyMaths.dmssplit(ss, ref hd, ref dd, ref mm);
                        // The command is "HHD +", the zero-padded parts joined by dots, and CRLF;
                        // for parts 45, 7 and 30 it reads "HHD +045.07.30" followed by "\r\n".
                        Tools.StrCopy(ref workcom, (Tools.MCsprintf("HHD +", "%03.0lf", hd, "")));
                        Tools.StrCat(ref workcom, (Tools.MCsprintf(".", "%02.0lf", dd, "")));
                        Tools.StrCat(ref workcom, (Tools.MCsprintf(".", "%02.0lf", mm, "\r\n")));
                        // command2 takes the setup message line before the branch, so the alert
                        // shows it and the send path starts from it.
                        glb.command2 = this.GetMessageLine("setup", glb);
                        if (func == "alert")
                        {
                            // A declined alert counts as a failure unless glb.PromptNo is set.
                            if ( ! ( DisplayUserAlert(glb, 0) || glb.PromptNo))
                                blnResponseReceived = false;
                        }
                        else if (func == "send")
                        {
                            if (WriteCommandLine(workcom, comport, glb, sender) == -1)
                                blnResponseReceived = false;
                        }
                    }
                }
                // For an NMEA device command2 is replaced with a fixed resource message, whichever
                // branch ran above.
                if (comport.IsNMEADevice())
                    Tools.StrCopy(ref glb.command2, Tools.GetStringResource(this.GetMsg("DRString120C"),
                                                                            0, 0));
            }
            if ((blnResponseReceived) && ( func == "alert"))
            {
                // The manual prompt appears for the PENTAX model or a disabled instrument, with
                // the rejoined bearing appended in %8.4lf form.
                if (glb.pentax == PENTAX || comport.InstrumentDisabled)
                {
                    Tools.StrCopy(ref glb.command2,
                                  Tools.GetStringResource(this.GetMsg("Point instrument to backsight and manually set "),
                                                          0, 0));
                    Tools.StrCat(ref glb.command2, (Tools.MCsprintf("", "%8.4lf",
                                                                    SurveyMaths.dmsjoin(hd, dd, mm), "")));
                    DisplayUserAlert(glb, 0);
                }
            }
            Tools.StrCopy(ref glb.command1, workcom);
            glb.ResponseReceived = blnResponseReceived;
            if (!blnResponseReceived)
                return 0;
            return 1;
        }

        public override int SendSetoutCommands(SerialDataCommand glb, SerialPortManager comport,
                                                      string func, object sender)
        {
            BackgroundWorker bw = GetBackgroundWorker(sender);
            string workcom = "";
            double hd = 0, dd = 0, mm = 0, ss = 0, lt = 0;
            bool blnResponseReceived = true;

            if (func == "sendScan")
            {
                glb.brg = glb.ha;
                ss = glb.va;
            }
            else
            {
                SurveyMaths.polar((glb.h + glb.instrumentHeight - (glb.ht + glb.prismht)),
                                  glb.dst, ref ss, ref lt);
                ss = ss + 90;
            }
            SurveyMaths.dms(glb.brg, ref hd, ref dd, ref mm);
            glb.brg = SurveyMaths.dmsjoin(hd, dd, mm);
            SurveyMaths.dms(ss, ref hd, ref dd, ref mm);
            ss = SurveyMaths.degrees(SurveyMaths.dmsjoin(hd, dd, mm));

            glb.msg01 = true;
            if ((glb.msg01) && (glb.position))
            {
                Tools.StrCopy(ref glb.command2, Tools.MCsprintf("Turn to bearing ",
                                                                "%8.4lf", glb.brg, ""));
                Tools.StrCat(ref glb.command2, Tools.MCsprintf(
                    ", put prism on line at ", "%-8.3lf", glb.dst, ""));
            }
            Tools.StrCopy(ref glb.command1, workcom);
            glb.ResponseReceived = blnResponseReceived;
            if (!blnResponseReceived)
                return 0;
            return 1;
        }

        /// <summary>
        /// Sends data inside a fixed sequence: 'l', "p60", 'l', 'q', then the data followed by
        /// character 0x03, then 'l' and "p;0", reading one reply after each step. Any read that
        /// returns 0 aborts with -1 and skips the remaining steps.
        /// </summary>
        public override int WriteCommandLine(string data, SerialPortManager comport, SerialDataCommand glb, object sender)
        {
            int k;
            var bw = GetBackgroundWorker(sender);

            if (glb.DATAREC == 1)
            {
                k = comport.WriteSerialChar('l');
                // Only this first write is checked for -1; later writes rely on the following read
                // to detect failure.
                if (k == -1)
                    return -1;
                glb.RecordSentCommand(comport.glastdatain);
                if (comport.ReadData(ref works, bw, ref glb.Cancel) == 0)
                    return -1;
                glb.RecordReceivedCommand(works);

                comport.WriteSerialString("p60");
                if (comport.ReadData(ref works, bw, ref glb.Cancel) == 0)
                    return -1;
                glb.RecordReceivedCommand(works);
                k = comport.WriteSerialChar('l');
                glb.RecordSentCommand(comport.glastdatain);
                if (comport.ReadData(ref works, bw, ref glb.Cancel) == 0)
                    return -1;
                glb.RecordReceivedCommand(works);

                k = comport.WriteSerialChar('q');
                glb.RecordSentCommand(comport.glastdatain);
                if (comport.ReadData(ref works, bw, ref glb.Cancel) == 0)
                    return -1;
                glb.RecordReceivedCommand(works);

                comport.WriteSerialString(data);
                comport.WriteSerialChar('\x03');
                glb.RecordSentCommand(comport.glastdatain);
                if (comport.ReadData(ref works, bw, ref glb.Cancel) == 0)
                    return -1;
                glb.RecordReceivedCommand(works);

                k = comport.WriteSerialChar('l');
                glb.RecordSentCommand(comport.glastdatain);
                if (comport.ReadData(ref works, bw, ref glb.Cancel) == 0)
                    return -1;
                glb.RecordReceivedCommand(works);

                comport.WriteSerialString("p;0");
                if (comport.ReadData(ref works, bw, ref glb.Cancel) == 0)
                    return -1;
                glb.RecordReceivedCommand(works);
            }
            // command2 receives the last reply read, or whatever works already held when DATAREC
            // is not 1.
            Tools.StrCopy(ref glb.command2, works);
            return 1;
        }

        /// <summary>
        /// Returns the horizontal angle and fills va and sd from the reply to 'a'; returns -1 with
        /// glb.Error set when sd is zero. Because sd is a ref parameter, it keeps the caller's
        /// value when no reply is parsed.
        /// </summary>
        public override double GetObservationLine(SerialDataCommand glb, ref double va, ref double sd,
                                                         SerialPortManager comport, object sender)
        {
            string Wcom;
            double ha = 0, hd = 0, dd = 0, mm = 0;
            var bw = GetBackgroundWorker(sender);

            try
            {
                if (glb.DATAREC == 1)
                {
                    Tools.StrCopy(ref glb.command1, "a");
                    glb.RecordSentCommand(glb.command1);
                    if (comport.WriteSerialChar('a') == -1) // ok this is inside the try cos lots of error checking happening
                        return -1;
                    glb.RecordSentCommand(comport.glastdatain);
                    if (comport.ReadData(ref works, bw, ref glb.Cancel) == 0)
                        return -1;
                    glb.RecordReceivedCommand(works);
                    // An empty reply sets TimeOut and leaves va and sd unchanged.
                    if (Tools.StrLen(works) == 0)
                        glb.TimeOut = true;
                    else
                    {
                        // The reply is read as a leading token, two angles as dot-separated parts
                        // ending in a space, then the slope distance up to the newline. Parts 123,
                        // 45 and 30, for example, become dmsjoin(123, 45, 30).
                        Wcom = strtok(works, " ");	//* skip MR */
                        Wcom = strtok(null, ".");	//* hd */
                        hd = Tools.MCatof(Wcom);
                        Wcom = strtok(null, ".");	//* dd */
                        dd = Tools.MCatof(Wcom);
                        Wcom = strtok(null, " ");	//* mm */
                        mm = Tools.MCatof(Wcom);
                        ha = SurveyMaths.dmsjoin(hd, dd, mm);
                        Wcom = strtok(null, ".");	//* hd va */
                        hd = Tools.MCatof(Wcom);
                        Wcom = strtok(null, ".");	//* dd va */
                        dd = Tools.MCatof(Wcom);
                        Wcom = strtok(null, " ");	//* mm va */
                        mm = Tools.MCatof(Wcom);
                        va = SurveyMaths.dmsjoin(hd, dd, mm);
                        Wcom = strtok(null, "\n");	//* sd */
                        sd = Tools.MCatof(Wcom);
                    }
                }
            }
            catch (Exception ex)
            {
                glb.Error = true;
                glb.Cancel = true;
                glb.ErrorText = ex.Message;
            }
            Tools.StrCopy(ref glb.command2, works);
            if (SurveyMaths.iszero(sd) == false)
                return ha;
            glb.Error = true;
            return -1;
        }

        /// <summary>
        /// Sends 'e' and reads the first angle after the leading token in the same dot-separated
        /// form used by GetObservationLine. Returns 0 when DATAREC is not 1 and -1 when the read
        /// fails.
        /// </summary>
        public override double GetObservationHA(SerialDataCommand glb, SerialPortManager comport, object sender)
        {
            double ha = 0;
            var bw = GetBackgroundWorker(sender);
            if (glb.DATAREC == 1)
            {
                comport.WriteSerialChar('e');
                glb.RecordSentCommand(comport.glastdatain);
                if (comport.ReadData(ref works, bw, ref glb.Cancel) == 0)
                    return -1;
                glb.RecordReceivedCommand(works);
                strtok(works, " ");
                double hd = Tools.MCatof(strtok(null, "."));
                double dd = Tools.MCatof(strtok(null, "."));
                double mm = Tools.MCatof(strtok(null, " "));
                ha = SurveyMaths.dmsjoin(hd, dd, mm);
            }
            return ha;
        }

        /// <summary>
        /// Reads nothing: it returns 0 in every case and sets glb.Error when DATAREC is 1.
        /// </summary>
        public override double GetInstrumentHeightLine(SerialDataCommand glb, SerialPortManager comport, object sender)
        {
            double ih = 0;
            var bw = GetBackgroundWorker(sender);
            if (glb.DATAREC == 1)
                glb.Error = true;
            return ih;
        }
    }
}
