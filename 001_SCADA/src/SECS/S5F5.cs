/*
 * Alarm-list request message whose bytes constructor copies the top-level body's Message into
 * ALIDs; Encoding defers to the base class.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

namespace SCADA.SECS
{
    [Description("")]
    public class S5F5 : BaseSxFx
    {
        public List<object> ALIDs { get; set; } = new List<object>();

        public S5F5()
        {
        }

        public S5F5(List<byte> bytes)
            : base(bytes)
        {
            ALIDs = MessageBody.Message;
        }

        public override List<byte> Encoding()
        {
            return base.Encoding();
        }
    }
}
