/*
 * Drives an instrument over a serial port with text commands ending in CR LF, each answered by a
 * single reply. Every exchange happens only when glb.DATAREC is 4. SendStationCommands and
 * SendSetoutCommands build WG and WS commands and pass them to WriteCommandLine, which writes
 * them, reads the reply and stores it in glb.command2. GetObservationLine requests a measurement
 * with TG and reads two RG values into va and sd. It then calls GetObservationHA for the value it
 * returns. Results travel through the SerialDataCommand as well as through the return value.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Base;

namespace JaltaRa.DataRecorder
{
    public class InstrumentTrimble : InstrumentBase
    {
        public InstrumentTrimble(object owner, int model) : base(owner, model)
        {
        }

        /// <summary>
        /// Follows the same flow as the Topcon station setup, but the command is WG,21= with the
        /// bearing and CR LF, and it is built only for DATAREC 4. Otherwise works1 stays empty;
        /// with "send", WriteCommandLine is still called and returns 1 without writing.
        /// </summary>
        public override int SendStationCommands(SerialDataCommand glb, SerialPortManager comport, string func, object sender)
        {
            BackgroundWorker bgWorker = GetBackgroundWorker(sender);
            string works1 = "";
            double brg, deg = 0, min = 0, sec = 0;
            bool ResponseReceived = true;

            brg = glb.brg;

            SurveyMaths.dms(brg, ref deg, ref min, ref sec);

            if (!comport.InstrumentDisabled)
            {
                if (glb.DATAREC == 4)
                {
                    // The bearing is rebuilt from its dms parts by dmsjoin and printed with
                    // %07.4lf, so a rebuilt 5.5 becomes WG,21=05.5000.
                    brg = SurveyMaths.dmsjoin(deg, min, sec);
                    Tools.StrCopy(ref works1, Tools.MCsprintf("WG,21=", "%07.4lf", brg, "\r\n"));
                    glb.command2 = GetMessageLine("setup", glb);
                }

                if (comport.IsNMEADevice())
                {
                    Tools.StrCopy(ref glb.command2, Tools.GetStringResource(GetMsg("DRString120C"), 0, 0));
                }
            }

            if (ResponseReceived)
            {
                if (comport.InstrumentDisabled)
                {
                    if (func == "alert" && comport.InstrumentDisabled)
                    {
                        Tools.StrCopy(ref glb.command2, Tools.GetStringResource(GetMsg("Point instrument to backsight and manually set "), 0, 0));
                        Tools.StrCat(ref glb.command2, Tools.MCsprintf("", "%8.4lf", SurveyMaths.dmsjoin(deg, min, sec), ""));
                        DisplayUserAlert(glb, 0);
                    }
                }
                else if (func == "alert" && !DisplayUserAlert(glb, 0) && !glb.PromptNo)
                {
                    // For "alert", DisplayUserAlert runs inside the condition; a declined prompt
                    // fails the call unless PromptNo is set.
                    ResponseReceived = false;
                }
                else if (func == "send")
                {
                    if (WriteCommandLine(works1, comport, glb, sender) == -1)
                    {
                        ResponseReceived = false;
                    }
                }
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
        /// Sends the setout direction and returns 1 unless a write fails. Bearing and va are
        /// derived as in the Topcon driver. Both then pass through dms and dmsjoin, and va also
        /// through SurveyMaths.degrees. The rebuilt bearing is written back to glb.brg.
        /// </summary>
        public override int SendSetoutCommands(SerialDataCommand glb, SerialPortManager comport, string func, object sender)
        {
            BackgroundWorker bgWorker = GetBackgroundWorker(sender);
            string works1 = "";
            double deg = 0, min = 0, sec = 0;
            double va = 0, hd = 0;
            bool ResponseReceived = true;

            if (func == "sendScan")
            {
                glb.brg = glb.ha;
                va = glb.va;
            }
            else
            {
                SurveyMaths.polar((glb.h + glb.instrumentHeight) - (glb.ht + glb.prismht), glb.dst, ref va, ref hd);
                va += 90;
            }

            SurveyMaths.dms(glb.brg, ref deg, ref min, ref sec);
            glb.brg = SurveyMaths.dmsjoin(deg, min, sec);
            SurveyMaths.dms(va, ref deg, ref min, ref sec);
            va = SurveyMaths.degrees(SurveyMaths.dmsjoin(deg, min, sec));

            // Commands are sent only when DATAREC is 4, pentax is 3 and glb.position is set.
            // DATAREC 4 with pentax 3 but no position sends nothing and still returns 1; the other
            // combinations set msg01 for a manual prompt.
            if (glb.DATAREC == 4)
            {
                if (glb.pentax == 3)
                {
                    if (glb.position)
                    {
                        // WG,27= carries glb.brg and WG,26= carries va, each printed with %lf and
                        // ending in CR LF. The va command is skipped when observation2d is not 0.
                        Tools.StrCopy(ref works1, Tools.MCsprintf("WG,27=", "%lf", glb.brg, "\r\n"));
                        if (WriteCommandLine(works1, comport, glb, sender) == -1)
                        {
                            ResponseReceived = false;
                        }
                        else if (glb.observation2d == 0)
                        {
                            Tools.StrCopy(ref works1, Tools.MCsprintf("WG,26=", "%lf", va, "\r\n"));
                            if (WriteCommandLine(works1, comport, glb, sender) == -1)
                            {
                                ResponseReceived = false;
                            }
                        }
                        else
                        {
                            va = 90.0;
                        }

                        // WS=PH01V01 follows only if the earlier writes succeeded. The prism
                        // prompt is set even when this last write fails.
                        if (ResponseReceived)
                        {
                            Tools.sprintf(ref works1, "WS=PH01V01%c%c", 13, 10);
                            if (WriteCommandLine(works1, comport, glb, sender) == -1)
                            {
                                ResponseReceived = false;
                            }
                            Tools.StrCopy(ref glb.command2, Tools.MCsprintf("Put prism on line at ", "%-8.3lf", glb.dst, ""));
                        }
                    }
                }
                else
                {
                    glb.msg01 = true;
                }
            }
            else
            {
                glb.msg01 = true;
            }

            // msg01 with position set replaces command2 with the manual turn-and-place prompt.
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
        /// Writes data and reads one reply only when DATAREC is 4, returning -1 if either step
        /// fails. For any other DATAREC nothing is sent, 1 is returned and command2 gets whatever
        /// works last held.
        /// </summary>
        public override int WriteCommandLine(string data, SerialPortManager comport, SerialDataCommand glb, object sender)
        {
            BackgroundWorker bgWorker = GetBackgroundWorker(sender);

            if (glb.DATAREC == 4)
            {
                if (comport.WriteSerialString(data) == -1)
                {
                    return -1;
                }

                if (comport.ReadData(ref works, bgWorker, ref glb.Cancel) == 0)
                {
                    return -1;
                }

                glb.RecordReceivedCommand(works);
            }

            Tools.StrCopy(ref glb.command2, works);
            return 1;
        }

        /// <summary>
        /// Requests a measurement for DATAREC 4, filling va from RG,8 and sd from RG,9. A
        /// two-character prefix is stripped when the reply's second character is =, so X=12.5 reads
        /// as 12.5. The return value comes from GetObservationHA. For any other DATAREC nothing is
        /// read and the result depends on the sd passed in: nonzero returns 0, zero returns -1 with
        /// Error set.
        /// </summary>
        public override double GetObservationLine(SerialDataCommand glb, ref double va, ref double sd, SerialPortManager comport, object sender)
        {
            string works2;
            double hd = 0;
            BackgroundWorker bgWorker = GetBackgroundWorker(sender);

            try
            {
                if (glb.DATAREC == 4)
                {
                    // The TG reply is only recorded; its content is not tested.
                    Tools.sprintf(ref works, "TG%c%c", 13, 10);
                    Tools.StrCopy(ref glb.command1, works);
                    if (comport.WriteSerialString(works) == -1)
                    {
                        return -1;
                    }

                    if (comport.ReadData(ref works, bgWorker, ref glb.Cancel) == 0)
                    {
                        return -1;
                    }
                    glb.RecordReceivedCommand(works);

                    Tools.sprintf(ref works, "RG,8%c%c", 13, 10);
                    comport.WriteSerialString(works);

                    if (comport.ReadData(ref works, bgWorker, ref glb.Cancel) == 0)
                    {
                        return -1;
                    }
                    glb.RecordReceivedCommand(works);
                    if (works[1] == '=')
                    {
                        works2 = works.Substring(2);
                        Tools.StrCopy(ref works, works2);
                    }
                    va = Tools.MCatof(works);

                    Tools.sprintf(ref works, "RG,9%c%c", 13, 10);
                    comport.WriteSerialString(works);

                    if (comport.ReadData(ref works, bgWorker, ref glb.Cancel) == 0)
                    {
                        return -1;
                    }
                    glb.RecordReceivedCommand(works);

                    // An empty RG,9 reply sets TimeOut, and the sd test below then decides the
                    // result.
                    if (Tools.StrLen(works) == 0)
                    {
                        glb.TimeOut = true;
                    }
                    else if (!string.IsNullOrEmpty(works) && works[1] == '=')
                    {
                        works2 = works.Substring(2);
                        Tools.StrCopy(ref works, works2);
                    }
                    sd = Tools.MCatof(works);

                    hd = GetObservationHA(glb, comport, sender);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the exchange set Error, Cancel and ErrorText, and the method
                // goes on to the sd test.
                glb.Error = true;
                glb.Cancel = true;
                glb.ErrorText = ex.Message;
            }

            Tools.StrCopy(ref glb.command2, works);

            if (!SurveyMaths.iszero(sd))
            {
                return hd;
            }

            glb.Error = true;
            return -1;
        }

        /// <summary>
        /// Reads RG,7 for DATAREC 4, strips an X= prefix as GetObservationLine does, and returns
        /// the parsed value. A failed read returns -1, and any other DATAREC returns 0.
        /// </summary>
        public override double GetObservationHA(SerialDataCommand glb, SerialPortManager comport, object sender)
        {
            string works2;
            double ha = 0;
            BackgroundWorker bgWorker = GetBackgroundWorker(sender);

            if (glb.DATAREC == 4)
            {
                Tools.sprintf(ref works, "RG,7%c%c", 13, 10);
                comport.WriteSerialString(works);
                if (comport.ReadData(ref works, bgWorker, ref glb.Cancel) == 0)
                {
                    return -1;
                }

                glb.RecordReceivedCommand(works);
                if (!string.IsNullOrEmpty(works) && works.Length > 1 && works[1] == '=')
                {
                    works2 = works.Substring(2);
                    Tools.StrCopy(ref works, works2);
                }

                ha = Tools.MCatof(works);
            }

            return ha;
        }

        /// <summary>
        /// No height is read: DATAREC 4 sets Error, and 0 is returned in every case.
        /// </summary>
        public override double GetInstrumentHeightLine(SerialDataCommand glb, SerialPortManager comport, object sender)
        {
            double ht = 0;
            BackgroundWorker bgWorker = GetBackgroundWorker(sender);

            if (glb.DATAREC == 4)
            {
                glb.Error = true;
            }
            return ht;
        }
    }
}
