/*
 * Shares the S3F18 reply layout: a CAACK byte plus an error list.
 */
using System.Collections.Generic;


namespace SCADA.SECS
{
    public class S3F20:S3F18
    {
        public S3F20()
        {
        }

        public S3F20(List<byte> bytes) : base(bytes)
        {
        }
    }
}
