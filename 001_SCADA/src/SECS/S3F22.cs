/*
 * Shares the S3F18 reply layout of a CAACK byte and an error list.
 */
using System.Collections.Generic;


namespace SCADA.SECS
{
    public class S3F22:S3F18
    {

        public S3F22()
        {
        }

        public S3F22(List<byte> bytes) : base(bytes)
        {
        }
    }
}
