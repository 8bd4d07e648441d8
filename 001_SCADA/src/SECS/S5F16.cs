/*
 * Host-to-equipment confirmation that exception recovery is complete, with no body fields of its
 * own; both constructors and Encoding defer entirely to the base class.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

namespace SCADA.SECS
{
    [Description("Exception Recovery Complete Confirm (EXRCC) (H->E)")]
    public class S5F16 : BaseSxFx
    {
        public S5F16()
        {

        }

        public S5F16(List<byte> bytes) : base(bytes)
        {
        }

        public override List<byte> Encoding()
        {
            return base.Encoding();
        }
    }
}
