/*
 * Instrument subclass whose constructor hands owner and model unchanged to InstrumentBase.
 */
namespace JaltaRa.DataRecorder
{
    public class InstrumentBridevio : InstrumentBase
    {
        public InstrumentBridevio(object owner, int model)
            : base(owner, model)
        {
        }
    }

}
