/*
 * Carries no fields of its own, so decoding and encoding rely entirely on BaseSxFx.
 */
using System.Collections.Generic;

namespace SCADA.SECS
{
    public class S4F30 : BaseSxFx
    {
        public S4F30() { }

        public S4F30(List<byte> bytes) : base(bytes)
        {

        }
    }
}
