/*
 * Request with no body; constructors only forward to BaseSxFx.
 */
using System.Collections.Generic;

namespace SCADA.SECS
{
    public class S1F17 : BaseSxFx
    {
        public S1F17() : base()
        {

        }

        public S1F17(List<byte> bytes) : base(bytes)
        {

        }
    }
}
