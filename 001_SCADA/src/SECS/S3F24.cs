/*
 * Shares the S3F18 reply layout of a CAACK byte and an error list.
 */
using System.Collections.Generic;


namespace SCADA.SECS
{
    public class S3F24:S3F18
    {

        public S3F24()
        {
        }

        public S3F24(List<byte> bytes) : base(bytes)
        {
        }
    }
}
