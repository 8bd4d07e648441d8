/*
 * Carries no fields of its own, so decoding and encoding rely entirely on BaseSxFx.
 */
using System.Collections.Generic;

namespace SCADA.SECS
{
    public class S4F28 : BaseSxFx
    {
        public S4F28() { }

        public S4F28(List<byte> bytes) : base(bytes)
        {

        }
    }
}
