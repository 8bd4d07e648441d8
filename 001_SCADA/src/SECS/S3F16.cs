/*
 * Reuses the S2F2 layout; both constructors just forward to S2F2.
 */
using System.Collections.Generic;


namespace SCADA.SECS
{
    public class S3F16:S2F2
    {
        public S3F16()
        {
        }

        public S3F16(List<byte> bytes) : base(bytes)
        {
        }
    }
}
