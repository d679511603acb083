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

namespace JaltaRa.DataRecorder
{
    public class InstrumentGarminGPS : InstrumentBase
    {
        public InstrumentGarminGPS(object owner, int model) : base(owner, model)
        {
        }

        public override int GetGPSCommands(GPSData gdata, SerialDataCommand glb, SerialPortManager comport, string func, object sender)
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
    }
}
