/*
 * Equipment acknowledgement of an enable/disable alarm request that inherits S5F2's single-byte
 * body. ACKC5 holds the code, and the default constructor also clears the reply flag.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

namespace SCADA.SECS
{
    [Description("Enable/Disable Alarm Acknowledge (EAA) (E->H)")]
    public class S5F4 : S5F2
    {
        public S5F4()
        {
        }

        public S5F4(List<byte> bytes) : base(bytes)
        {
        }

        public override List<byte> Encoding()
        {
            return base.Encoding();
        }
    }
}
