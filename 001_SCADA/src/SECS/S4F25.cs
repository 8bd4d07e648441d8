/*
 * Shares every field, decoding step and encoding step with S2F39, unchanged.
 */
using System.Collections.Generic;

namespace SCADA.SECS
{
    public class S4F25 : S2F39
    {
        public S4F25() { }

        public S4F25(List<byte> bytes) : base(bytes)
        {

        }
    }
}
