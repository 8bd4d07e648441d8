/*
 * Adds no fields; both constructors defer to BaseSxFx for parsing and encoding.
 */
using System.Collections.Generic;


namespace SCADA.SECS
{
    public class S3F3:BaseSxFx
    {
        public S3F3()
        {
        }

        public S3F3(List<byte> bytes) : base(bytes)
        {
        }
    }
}
