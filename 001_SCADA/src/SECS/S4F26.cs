/*
 * Shares every field and all behaviour of S2F2 under a distinct type.
 */
using System.Collections.Generic;

namespace SCADA.SECS
{
    public class S4F26 : S2F2
    {
        public S4F26() { }

        public S4F26(List<byte> bytes) : base(bytes)
        {

        }
    }
}
