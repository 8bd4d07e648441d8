/*
 * Adds no fields or overrides, so parsing and encoding are left entirely to BaseSxFx.
 */
using System.Collections.Generic;

namespace SCADA.SECS
{
    public class S3F1 : BaseSxFx
    {
        public S3F1()
        { }
        public S3F1(List<byte> bytes) : base(bytes)
        { }
    }
}
