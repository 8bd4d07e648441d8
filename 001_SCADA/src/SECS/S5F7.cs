/*
 * Host request for the list of enabled alarms, with no body fields; both constructors and Encoding
 * pass straight through to the base class.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

namespace SCADA.SECS
{
    [Description("List Enabled Alarm Request (LEAR) （H->E[replay]")]
    public class S5F7 : BaseSxFx
    {
        public S5F7()
        {
        }

        public S5F7(List<byte> bytes) : base(bytes)
        {
        }

        public override List<byte> Encoding()
        {
            return base.Encoding();
        }
    }
}
