/*
 * Adds nothing to S3F6, so it parses and encodes with the layout of S3F6.
 */
using System.Collections.Generic;

namespace SCADA.SECS
{
    public class S3F10 : S3F6
    {
        public S3F10()
        { }
        public S3F10(List<byte> bytes) : base(bytes)
        { }
    }
}
