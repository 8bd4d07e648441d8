/*
 * Inherits S2F5 unchanged, encoding and decoding one String item, SPID.
 */
using System.Collections.Generic;

namespace SCADA.SECS
{
    public class S2F9 : S2F5
    {
        public S2F9()
        { }
        public S2F9(List<byte> bytes) : base(bytes)
        { }
    }
}
