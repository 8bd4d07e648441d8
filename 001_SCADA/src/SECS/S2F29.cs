/*
 * Adds nothing to S2F13. Both constructors forward to it, so parsing and encoding are handled
 * there.
 */
using System.Collections.Generic;
namespace SCADA.SECS
{
    /// <summary>
    /// 刀具壽命歸零
    /// </summary>
    public class S2F29 : S2F13
    {
        public S2F29(List<byte> bytes) : base(bytes)
        {
        }

        public S2F29()
        {
        }
    }
}
