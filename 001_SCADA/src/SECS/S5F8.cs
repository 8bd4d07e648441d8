/*
 * Equipment reply to the enabled-alarm request that adds no members and reuses S5F6's LAD list
 * layout for both parsing and encoding.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

namespace SCADA.SECS
{
    [Description("List Enabled Alarm Request (LEAR) (E->H)")]
    public class S5F8 : S5F6
    {
        public S5F8()
        {
        }

        public S5F8(List<byte> bytes) : base(bytes)
        {
        }

        public override List<byte> Encoding()
        {
            return base.Encoding();
        }
    }
}
