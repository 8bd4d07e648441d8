/*
 * Equipment acknowledgement of a recovery abort that adds no members and reuses the parsing and
 * encoding inherited from S5F14 unchanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace SCADA.SECS
{
    [Description("Exception Recovery Abort Acknowledge (EXRAA) (E->H)")]
    public class S5F18 : S5F14
    {
        public S5F18()
        {
        }

        public S5F18(List<byte> bytes) : base(bytes)
        {
        }
    }
}
