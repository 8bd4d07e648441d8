/*
 * Carries no fields of its own, so decoding and encoding rely entirely on BaseSxFx.
 */
using System.Collections.Generic;

namespace SCADA.SECS
{
    public class S4F24 : BaseSxFx
    {
        public S4F24() { }

        public S4F24(List<byte> bytes) : base(bytes)
        {

        }
    }
}
