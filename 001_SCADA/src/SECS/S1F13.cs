/*
 * Reuses S1F2's MDLN/SOFTREV layout but requires a reply, overriding the flag S1F2's constructor
 * clears.
 */
using System.Collections.Generic;

namespace SCADA.SECS
{
    public class S1F13 : S1F2
    {
        public S1F13() : base()
        {
            Header.RequireReply = true;
        }

        public S1F13(List<byte> bytes) : base(bytes)
        {

        }
    }
}
