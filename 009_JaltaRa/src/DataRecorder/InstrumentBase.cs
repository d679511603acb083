using System;
using System.Collections.Generic;
#if MONODROID
using Platform = Android.OS;
using ApplicationException = System.Exception;
#else
#if __IOS__
using Platform = UIKit;
#else
using Platform = Base.Platform;
#endif
#endif
using System.ComponentModel;
using System.Security.Cryptography;
using Microsoft.Win32;
using JaltaRa.GPS;
using Base;

namespace JaltaRa.DataRecorder
{
    public class InstrumentBase
    {
        public int Model = -1;
        public bool DistanceSurveyFeet;
        public bool DistanceFeet;
        protected object parent;
        protected string works = "";
        protected string works2 = "";
        protected string activestring = "";
        protected int activeposition = -1;
        protected Dictionary<string, string> messages = new Dictionary<string, string>();

        public InstrumentBase(object owner, int model)
        {
            parent = owner;
            Model = model;
        }

        public void Dispose()
        {
        }

        public void CommandNotSupported(SerialDataCommand glbin, bool display)
        {
            glbin.ErrorText = Tools.GetStringResource(this.GetMsg("Instrument Disabled. Enter Observations manually."), 0.0, 0.0);
            glbin.Error = true;
        }

        public void CommandError(SerialDataCommand glbin, bool display)
        {
            if (string.IsNullOrEmpty(glbin.ErrorText))
                glbin.ErrorText = Tools.GetStringResource(this.GetMsg("Function is not yet supported by this instrument. Enter Observations manually."), 0.0, 0.0);
        }

        public virtual int GetGPSCommands(GPSData gdata, SerialDataCommand glb, SerialPortManager comport, string func, object sender)
        {
            BackgroundWorker worker = GetBackgroundWorker(sender);
            bool ok = false;
            DateTime tstart = DateTime.Now;
            for (int j = 0; j < 3; j++)
            {
                if (comport.ReadData(ref works, worker, ref glb.Cancel) == 0)
                {
                    if (ok)
                        break;
                    continue;
                }
                if (glb.Cancel)
                    break;
                gdata.NMEAStrings.Add(works);
                if (ok)
                {
                    if ((DateTime.Now.Ticks - tstart.Ticks) / TimeSpan.TicksPerMillisecond > comport.WaitMilliSeconds)
                        break;
                    j = 0;
                }
                else
                {
                    tstart = DateTime.Now;
                    ok = true;
                }
            }
            return gdata.NMEAStrings.Count;
        }

        public virtual int SendStationCommands(SerialDataCommand glb, SerialPortManager comport, string func, object sender)
        {
            return 0;
        }

        public virtual int SendTrackingCommands(SerialDataCommand glb, SerialPortManager comport, string func, object sender)
        {
            return 0;
        }

        public virtual int SendSetoutCommands(SerialDataCommand glb, SerialPortManager comport, string func, object sender)
        {
            return 0;
        }

        public virtual int WriteCommandLine(string data, SerialPortManager comport, SerialDataCommand glb, object sender)
        {
            return 1;
        }

        public virtual double GetObservationLine(SerialDataCommand glb, ref double va, ref double sd, SerialPortManager comport, object sender)
        {
            return -1.0;
        }

        public virtual double GetObservationHA(SerialDataCommand glb, SerialPortManager comport, object sender)
        {
            return 0.0;
        }

        public virtual double GetInstrumentHeightLine(SerialDataCommand glb, SerialPortManager comport, object sender)
        {
            return 0.0;
        }

        public double ConvertDistance(double dbl)
        {
            if (DistanceSurveyFeet)
                return UnitConversions.ConvertDistanceFromUser(dbl, "USSurveyFoot", UnitConversions.unit.metre);
            if (DistanceFeet)
                return UnitConversions.ConvertDistanceFromUser(dbl, "foot", UnitConversions.unit.metre);
            return dbl;
        }

        protected string GetMessageLine(string func, SerialDataCommand glb)
        {
            string message = "";
            if (func == "setup")
            {
                message = Tools.GetStringResource(this.GetMsg("DRString120"), glb.instrumentHeight);
                if (glb.observation2d == 1)
                    message = message + "\r\n" + Tools.GetStringResource(this.GetMsg("DRString120B"));
            }
            return message;
        }

        public bool DisplayUserAlert(SerialDataCommand glbin, ushort error, string key)
        {
            glbin.command2 = Tools.GetStringResource(this.GetMsg(key), 0.0, 0.0);
            return this.DisplayUserAlert(glbin, error);
        }

        public bool DisplayUserAlert(SerialDataCommand glbin, ushort error)
        {
            bool ok = true;
            bool no = false;
            bool cancel = false;
            if (error == 1)
                ok = Tools.FrmCustomAlert(this.parent, "Communications Error", glbin.command2, false, ref no, ref cancel);
            else
                ok = Tools.FrmCustomAlert(this.parent, "Data Recorder Alert", glbin.command2, false, ref no, ref cancel);
            glbin.PromptNo = no;
            glbin.PromptCancel = cancel;
            return ok;
        }

        public void LoadStringResources(string[] data, string[] msgs)
        {
            this.messages.Clear();
            int n = 0;
            foreach (string str in data)
                this.messages.Add(str, msgs[n++]);
        }

        protected string GetMsg(string key)
        {
            if (this.messages.ContainsKey(key))
                return this.messages[key];
            return key;
        }

        protected BackgroundWorker GetBackgroundWorker(object sender)
        {
            if (sender != null)
                return sender as BackgroundWorker;
            return null;
        }

        public int calcBCC(object str, int brand)
        {
            int bc = 0;
            int temp = 0;
            int str_len = 0;
            char[] chars = null;
            int i = 0;
            if (str.GetType() == typeof (string))
            {
                string text = (string) str;
                str_len = Tools.StrLen(text);
                chars = new char[str_len];
                string source = text;
                int index = 0;
                for (; index < source.Length; ++index)
                {
                    char ch = source[index];
                    chars[i] = ch;
                    ++i;
                }
            }
            else if (str.GetType() == typeof (char[]))
            {
                char[] charArray = (char[]) str;
                str_len = Tools.StrLen(charArray);
                chars = new char[str_len];
                foreach (char ch in charArray)
                {
                    if (i >= str_len)
                        break;
                    chars[i] = ch;
                    ++i;
                }
            }
            if (str_len > 0)
            {
                switch (brand)
                {
                    case 2:
                        i = 1;
                        for (; i < str_len; ++i)
                            temp += chars[i];
                        int bcc = temp % 64 + 32;
                        return bcc;
                    case 6:
                        i = 0;
                        for (; i < str_len; ++i)
                            temp ^= chars[i];
                        return temp;
                    case 8:
                        temp = chars[0];
                        i = 1;
                        for (; i < str_len; ++i)
                            temp += chars[i];
                        return temp;
                    case 110:
                        temp = chars[0];
                        i = 1;
                        for (; i < str_len; ++i)
                            temp += chars[i];
                        return temp;
                }
            }
            return bc;
        }

        protected string rcc(string str, SerialDataCommand glb)
        {
            Tools.sprintf(ref this.works2, "%cCT%c%s%c", new object[4]
            {
        1,
        2,
        str,
        3
            });
            Tools.sprintf(ref this.works, "%s%c%c\r\n", new object[3]
            {
        this.works2,
        this.calcBCC(this.works2, glb.DATAREC),
        4
            });
            return this.works;
        }

        protected string ACK()
        {
            Tools.sprintf(ref this.works, "%cCT%c=%c", new object[3]
            {
        1,
        6,
        4
            });
            return this.works;
        }

        protected string strtok(string stringtotokenize, string delimiters)
        {
            if (stringtotokenize != null)
            {
                this.activestring = stringtotokenize;
                this.activeposition = -1;
            }
            return Tools.StrTok(this.activestring, delimiters, ref this.activeposition);
        }
    }
}
