/*
 * Inherits S2F5 unchanged, so it carries one String item, SPID.
 */
using System.Collections.Generic;

namespace SCADA.SECS
{
    public class S2F7 : S2F5
    {
        public S2F7()
        { }
        public S2F7(List<byte> bytes) : base(bytes)
        { }
    }
}
