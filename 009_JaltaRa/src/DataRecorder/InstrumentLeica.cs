using System;
#if MONODROID
using Platform = Android.OS;
using ApplicationException = System.Exception;
#else
using Platform = Base.Platform;
#endif
using System.ComponentModel;
using System.Threading;
using System.Text;
using System.Security.Cryptography;
using Microsoft.Win32;
using JaltaRa.GPS;
using Base;

namespace JaltaRa.DataRecorder
{
    public class InstrumentLeica : InstrumentBase
    {
        public InstrumentLeica(object owner, int model) : base(owner, model)
        {
        }

        public override int SendStationCommands(SerialDataCommand glb, SerialPortManager comport, string func, object sender)
        {
            BackgroundWorker worker = GetBackgroundWorker(sender);
            int j;
            string cmd = "";
            double deg = 0, min = 0, sec = 0;
            double ang = 0.0;
            bool ok = true;
            ang=glb.brg;
            SurveyMaths.dms(ang, ref deg, ref min, ref sec);
            if (!comport.InstrumentDisabled)
            {
                switch (glb.DATAREC)
                {
                    case 5:
                        if (glb.pentax != 1)
                        {
                            switch (glb.pentax)
                            {
                                case 2:
                                    ang = SurveyMaths.dmsjoin(deg, min, sec);
                                    Tools.StrCopy(ref cmd, Tools.MCsprintf("", "%8.4lf", ang, ""));
                                    StringBuilder sb = new StringBuilder();
                                    for (j = 0; j < cmd.Length; ++j)
                                    {
                                        if (cmd[j] == '.')
                                            sb.Append((char)(cmd[j] + 29d));
                                        else
                                            sb.Append((char)(cmd[j] + 17d));
                                    }
                                    Tools.sprintf(ref cmd, "KA%sM%c%c", sb.ToString(), 13, 10);
                                    break;
                                default:
                                    Tools.StrCopy(ref cmd, Tools.MCsprintf("PUT/21.024+", "%03.0lf", deg, ""));
                                    Tools.StrCat(ref cmd, Tools.MCsprintf("", "%02.0lf", min, ""));
                                    Tools.StrCat(ref cmd, Tools.MCsprintf("", "%02.0lf", sec, "0 \r\n"));
                                    break;
                            }

                            glb.command2 = GetMessageLine("setup", glb);
                            if (func == "alert" && !DisplayUserAlert(glb, 0) && !glb.PromptNo)
                                ok = false;
                            else
                            {
                                Tools.StrCopy(ref glb.command2, "");
                                if (func == "send" && WriteCommandLine(cmd, comport, glb, sender) == -1)
                                    ok = false;
                                else if (func == "send")
                                    comport.Flush();
                            }
                        }
                        if (comport.IsNMEADevice())
                        {
                            Tools.StrCopy(ref glb.command2, Tools.GetStringResource(GetMsg("DRString120C"), 0.0, 0.0));
                        }
                        break;
                    default:
                        if (comport.IsNMEADevice())
                        {
                            Tools.StrCopy(ref glb.command2, Tools.GetStringResource(GetMsg("DRString120C"), 0.0, 0.0));
                        }
                        break;
                }
            }
            if (ok)
            {
                if (func == "alert" && (glb.pentax == 1 || comport.InstrumentDisabled))
                {
                    Tools.StrCopy(ref glb.command2, Tools.GetStringResource(GetMsg("Point instrument to backsight and manually set "), 0.0, 0.0));
                    Tools.StrCat(ref glb.command2, Tools.MCsprintf("", "%8.4lf", SurveyMaths.dmsjoin(deg, min, sec), ""));
                    DisplayUserAlert(glb, 0);
                }
            }
            Tools.StrCopy(ref glb.command1, cmd);
            glb.ResponseReceived = ok ? true : false;
            if (!ok)
                return 0;
            return 1;
        }

        public override int SendSetoutCommands(SerialDataCommand glb, SerialPortManager comport, string func, object sender)
        {
            BackgroundWorker worker = GetBackgroundWorker(sender);
            string cmd = "";
            double deg = 0.0, min = 0.0, sec = 0.0;
            double ang = 0.0;
            double th = 0.0;
            bool ok = true;
            if (func == "sendScan")
            {
                glb.brg = glb.ha;
                th = glb.va;
            }
            else
            {
                SurveyMaths.polar(glb.h + glb.instrumentHeight - (glb.ht + glb.prismht), glb.dst, ref th, ref ang);
                th = th + 90.0;
            }
            SurveyMaths.dms(glb.brg, ref deg, ref min, ref sec);
            glb.brg = SurveyMaths.dmsjoin(deg, min, sec);
            SurveyMaths.dms(th, ref deg, ref min, ref sec);
            th =SurveyMaths.degrees( SurveyMaths.dmsjoin(deg, min, sec));
            switch (glb.pentax)
            {
                case 4:
                    if (glb.position == true)
                    {
                        if (glb.observation2d == 0)
                        {
                            Tools.StrCopy(ref cmd, Tools.MCsprintf("PASSWORD\r\nPOSIT/A/", "%08.4lf", glb.brg, ""));
                            Tools.StrCat(ref cmd, Tools.MCsprintf("/", "%08.4lf", th, "\r\n"));
                        }
                        else
                        {
                            Tools.StrCopy(ref cmd, Tools.MCsprintf("PASSWORD\r\nPOSIT/A/", "%08.4lf", glb.brg, "/\r\n"));
                            th = 90;
                        }
                        if (WriteCommandLine(cmd, comport, glb, sender) == -1)
                            ok = false;
                        if (ok)
                        {
                            if (comport.ReadData(ref cmd, worker, ref glb.Cancel) == 0)
                                ok = false;
                            Tools.StrCopy(ref glb.command2, Tools.MCsprintf("Put prism on line at ", "%-8.3lf", glb.dst, ""));
                        }
                    }
                    break;
                default:
                    glb.msg01 = true;
                    break;
            }
            if (glb.msg01 && glb.position == true)
            {
                Tools.StrCopy(ref glb.command2, Tools.MCsprintf("Turn to bearing ", "%8.4lf", glb.brg, ""));
                Tools.StrCat(ref glb.command2, Tools.MCsprintf(", put prism on line at ", "%-8.3lf", glb.dst, ""));
            }

            Tools.StrCopy(ref glb.command1, cmd);
            glb.ResponseReceived = ok ? true : false;
            if (!ok)
                return 0;
            return 1;
        }

        public override int WriteCommandLine(string data, SerialPortManager comport, SerialDataCommand glb, object sender)
        {
            BackgroundWorker worker = GetBackgroundWorker(sender);
            switch (glb.DATAREC)
            {
                case 5:
                    if (comport.WriteSerialString(data) == -1)
                        return -1;
                    Platform.DoEvents();
                    Thread.Sleep(150);
                    comport.ReadData(ref works, worker, ref glb.Cancel, false);
                    glb.RecordReceivedCommand(works);
                    break;
                default:
                    break;
            }
            Tools.StrCopy(ref glb.command2, works);
            return 1;
        }

        public override double GetObservationLine(SerialDataCommand glb, ref double va, ref double sd, SerialPortManager comport, object sender)
        {
            string cmd;
            double ha = 0.0;
            int j;
            int[] n_l = new int[10];
            int[] tps = new int[8];
            BackgroundWorker worker = GetBackgroundWorker(sender);
            for (j = 0; j < 10; ++j)
                n_l[j] = 0;
            n_l[5] = 5;

            try
            {
                switch (glb.DATAREC)
                {
                    case 5:
                        if (glb.pentax == 1)
                            Tools.sprintf(ref works, "B%c%c", 13, 10);
                        else if (glb.pentax == 2)
                            Tools.sprintf(ref works, "u%c%c", 13, 10);
                        else
                            Tools.sprintf(ref works, "GET/M/WI21/WI22/WI31%c%c", 13, 10);
                        Tools.StrCopy(ref glb.command1, works);
                        if (comport.WriteSerialString(works) == -1)
                            return -1.0;
                        Platform.DoEvents();
                        Thread.Sleep(150);
                        if (comport.ReadData(ref works, worker, ref glb.Cancel) == 0)
                            return -1.0;
                        glb.RecordReceivedCommand(works);
                        if (Tools.StrLen(works) == n_l[glb.DATAREC])
                        {
                            Tools.StrCopy(ref glb.command2, "Data?: ");
                            glb.command2 += works;
                            DisplayUserAlert(glb, 1);
                            return -1.0;
                        }
                        if (glb.pentax == 1)
                        {
                            if (comport.ReadData(ref works, worker, ref glb.Cancel) == 0)
                                return -1.0;
                            glb.RecordReceivedCommand(works);
                            string qry = "";
                            Tools.sprintf(ref qry, "?%c%c", 13, 10);
                            comport.WriteSerialString(qry);
                        }
                        else if (glb.pentax == 2)
                        {
                            cmd = works.Substring(16);
                            Tools.StrCopy(ref works, cmd);
                        }
                        if (Tools.StrLen(works) == 0)
                            glb.TimeOut = true;
                        else if (Tools.StrLen(works) > 10)
                        {
                            if (works[0] == '*')
                            {
                                tps[1] = 7;
                                tps[2] = 31;
                                tps[3] = 55;
                            }
                            else
                            {
                                tps[1] = 6;
                                tps[2] = 22;
                                tps[3] = 38;
                            }

                            cmd = works.Substring(tps[1]);
                            ha = Tools.MCatof(cmd) / 100000d;
                            cmd = works.Substring(tps[2]);
                            va = Tools.MCatof(cmd) / 100000d;
                            cmd = works.Substring(tps[3]);
                            sd = Tools.MCatof(cmd) / 1000d;
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                glb.Error = true;
                glb.Cancel = true;
                glb.ErrorText = ex.Message;
            }
            Tools.StrCopy(ref glb.command2, works);
            if (!SurveyMaths.iszero(sd))
                return ha;
            glb.Error = true;
            return -1.0;
        }

        public override double GetObservationHA(SerialDataCommand glb, SerialPortManager comport, object sender)
        {
            string cmd;
            double ha = 0.0;
            BackgroundWorker worker = GetBackgroundWorker(sender);
            switch (glb.DATAREC)
            {
                case 5:
                    if (glb.pentax >= 3)
                        Tools.sprintf(ref works, "GET/M/WI21%c%c", new object[2] { 13, 10 });
                    else
                        Tools.sprintf(ref works, "o%c%c", new object[2] { 13, 10 });
                    comport.WriteSerialString(works);
                    Platform.DoEvents();
                    Thread.Sleep(150);
                    if (comport.ReadData(ref works, worker, ref glb.Cancel) == 0)
                        return -1.0;
                    glb.RecordReceivedCommand(works);
                    if (!string.IsNullOrEmpty(works))
                    {
                        if (works.Length > 7)
                        {
                            if (works[0] == '*')
                                cmd = works.Substring(7);
                            else
                                cmd = works.Substring(6);
                            ha = Tools.MCatof(cmd) / 100000d;
                        }
                    }
                    break;
                default:
                    break;
            }
            return ha;
        }

        public override double GetInstrumentHeightLine(SerialDataCommand glb, SerialPortManager comport, object sender)
        {
            string cmd;
            double ih = 0.0;
            BackgroundWorker worker = GetBackgroundWorker(sender);

            switch (glb.DATAREC)
            {
                case 5:
                    if (glb.pentax >= 3)
                        Tools.sprintf(ref works, "GET/I/WI88%c%c", new object[2] { 13, 10 });
                    else
                    {
                        glb.Error = true;
                        break;
                    }
                    comport.WriteSerialString(works);
                    Platform.DoEvents();
                    Thread.Sleep(150);
                    if (comport.ReadData(ref works, worker, ref glb.Cancel) == 0)
                        return -1.0;
                    glb.RecordReceivedCommand(works);
                    if (!string.IsNullOrEmpty(works))
                    {
                        if (works.Length > 7)
                        {
                            if (works[0] == '*')
                                cmd = works.Substring(7);
                            else
                                cmd = works.Substring(6);
                            ih = Tools.MCatof(cmd) / 1000d;
                        }
                    }
                    break;
                default:
                    break;
            }
            return ih;
        }
    }
}
