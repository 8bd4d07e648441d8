/*
 * Base for instrument requests, each of which serialises itself into the bytes sent to the device.
 */
using System.Collections.Generic;
using System.Text;

namespace SCADA.Instrument
{
    public abstract class InstrumentRequestPara
    {
        public abstract List<byte> Encoding();

        protected InstrumentRequestPara()
        {
        }
    }
}
