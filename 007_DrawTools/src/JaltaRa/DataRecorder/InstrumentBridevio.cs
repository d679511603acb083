/*
 * Defines an instrument type that adds no behaviour of its own and passes owner and model straight
 * to InstrumentBase.
 */
using System.Data.Common;
using System.IO.Ports;
using System.Runtime.InteropServices;

namespace JaltaRa.DataRecorder
{
    [ComVisible(false)]
    public class InstrumentBridevio : InstrumentBase
    {
        public InstrumentBridevio(object owner, int model) : base(owner, model) {}
    }
}
