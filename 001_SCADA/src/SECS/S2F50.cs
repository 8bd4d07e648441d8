/*
 * Reuses the HCACK and HCA list layout of S2F42 for both decoding and encoding.
 */
using System.Collections.Generic;

namespace SCADA.SECS
{
    public class S2F50 : S2F42
    {
        public S2F50()
        { }
        public S2F50(List<byte> bytes) : base(bytes)
        { }
    }
}
