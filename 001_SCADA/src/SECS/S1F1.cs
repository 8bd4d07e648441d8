/*
 * Are You There request with no body of its own; both constructors just hand off to BaseSxFx.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SCADA.SECS
{
    [Description("Are You There Request(R)")]
    public class S1F1 : BaseSxFx
    {
        public S1F1() : base()
        {

        }

        public S1F1(List<byte> bytes) : base(bytes)
        {

        }
    }
}
