using System;
#if MONODROID
using Platform = Android.OS;
using ApplicationException = System.Exception;
#else
using Platform = Base.Platform;
#endif
using System.ComponentModel;
using System.Security.Cryptography;
using Microsoft.Win32;
using JaltaRa.GPS;
using Base;

namespace JaltaRa.DataRecorder
{
    public class InstrumentNikon : InstrumentBase
    {
        public InstrumentNikon(object owner, int model) : base(owner, model)
        {
        }

        public override int SendStationCommands(SerialDataCommand glb, SerialPortManager comport, string func, object sender)
        {
            BackgroundWorker worker = GetBackgroundWorker(sender);
            string cmd = "";
            double deg = 0, min = 0, sec = 0;
            double ang = 0.0;
            bool ok = true;
            ang = glb.brg;
            SurveyMaths.dms(ang, ref deg, ref min, ref sec);
            if (!comport.InstrumentDisabled)
            {
                switch (glb.DATAREC)
                {
                    case 2:
                        ang = SurveyMaths.dmsjoin(deg, min, sec);
                        Tools.StrCopy(ref cmd, Tools.MCsprintf("!HAN", "%07.0lf", ang * 10000d, ""));
                        glb.command2 = GetMessageLine("setup", glb);
                        break;
                    default:
                        break;
                }
                if (comport.IsNMEADevice())
                {
                    Tools.StrCopy(ref glb.command2, Tools.GetStringResource(GetMsg("DRString120C"), 0.0, 0.0));
                }
            }
            if (ok)
            {
                if (comport.InstrumentDisabled)
                {
                    if (func == "alert" && comport.InstrumentDisabled)
                    {
                        Tools.StrCopy(ref glb.command2, Tools.GetStringResource(GetMsg("Point instrument to backsight and manually set "), 0.0, 0.0));
                        Tools.StrCat(ref glb.command2, Tools.MCsprintf("", "%8.4lf", SurveyMaths.dmsjoin(deg, min, sec), ""));
                        DisplayUserAlert(glb, 0);
                    }
                }
                else if (func == "alert" && !DisplayUserAlert(glb, 0) && !glb.PromptNo)
                    ok = false;
                else if (func == "send" && WriteCommandLine(cmd, comport, glb, sender) == -1)
                    ok = false;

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
                glb.brg=glb.ha;
                th=glb.va;
            }
            else
            {
                SurveyMaths.polar((glb.h + glb.instrumentHeight) - (glb.ht + glb.prismht), glb.dst, ref th, ref ang);
                th = th + 90.0;
            }
            SurveyMaths.dms(glb.brg, ref deg, ref min, ref sec);
            glb.brg = SurveyMaths.dmsjoin(deg, min, sec);
            SurveyMaths.dms(th, ref deg, ref min, ref sec);
            th =SurveyMaths.degrees( SurveyMaths.dmsjoin(deg, min, sec));
            switch (glb.DATAREC)
            {
                case 2:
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
                case 2:
                    if (comport.WriteSerialString(rcc(data, glb)) == -1)
                        return -1;
                    if (comport.ReadData(ref works, worker, ref glb.Cancel) == 0)
                        return -1;
                    glb.RecordReceivedCommand(works);
                    comport.WriteSerialString(rcc("$DNX", glb));
                    if (comport.ReadData(ref works, worker, ref glb.Cancel) == 0)
                        return -1;
                    glb.RecordReceivedCommand(works);
                    comport.WriteSerialString(rcc("!AVE01", glb));
                    if (comport.ReadData(ref works, worker, ref glb.Cancel) == 0)
                        return -1;
                    glb.RecordReceivedCommand(works);
                    comport.WriteSerialString(rcc("$ANG", glb));
                    if (comport.ReadData(ref works, worker, ref glb.Cancel) == 0)
                        return -1;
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
            BackgroundWorker worker = GetBackgroundWorker(sender);

            try
            {
                switch (glb.DATAREC)
                {
                    case 2:
                        Tools.StrCopy(ref glb.command1, "$MSR");
                        if (comport.WriteSerialString(rcc("$MSR", glb)) == -1)
                            return -1.0;
                        if (comport.ReadData(ref works, worker, ref glb.Cancel) == 0)
                            return -1.0;
                        glb.RecordReceivedCommand(works);
                        comport.ReadData(ref works, worker, ref glb.Cancel);
                        glb.RecordReceivedCommand(works);
                        if (Tools.StrLen(works) == 0)
                            glb.TimeOut = true;
                        else
                        {
                            cmd = Tools.strstr(works, "H", 4);
                            ha = Tools.MCatof(cmd) / 100000d;
                            cmd = Tools.strstr(works, "VA", 4);
                            va = Tools.MCatof(cmd) / 100000d;
                            cmd = Tools.strstr(works, "SD", 4);
                            sd = Tools.MCatof(cmd) / 10000d;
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
                case 2:
                    comport.WriteSerialString(rcc("?HAN", glb));
                    if (comport.ReadData(ref works, worker, ref glb.Cancel) == 0)
                        return -1.0;
                    glb.RecordReceivedCommand(works);
                    comport.ReadData(ref works, worker, ref glb.Cancel);
                    cmd = Tools.strstr(works, "HA", 4);
                    ha = Tools.MCatof(cmd) / 100000d;
                    comport.WriteSerialString(rcc("$ANG", glb));
                    comport.ReadData(ref works, worker, ref glb.Cancel);
                    glb.RecordReceivedCommand(works);
                    break;
                default:
                    break;
            }
            return ha;
        }

        public override double GetInstrumentHeightLine(SerialDataCommand glb, SerialPortManager comport, object sender)
        {
            double ih = 0.0;
            BackgroundWorker worker = GetBackgroundWorker(sender);

            switch (glb.DATAREC)
            {
                case 2:
                    glb.Error = true;
                    break;
                default:
                    break;
            }
            return ih;
        }
    }
}
