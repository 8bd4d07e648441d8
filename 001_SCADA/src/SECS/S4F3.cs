/*
 * Adds nothing to S4F1; the byte constructor passes straight through to its decoding.
 */
using System.Collections.Generic;

namespace SCADA.SECS
{
    public class S4F3 : S4F1
    {
        public S4F3() { }

        public S4F3(List<byte> bytes) : base(bytes)
        {
  
        }
    }
}
