/*
 * Hands the frame text to the LOADCOMP string constructor and adds nothing of its own.
 */
namespace SCADA.SMT.NXT
{
    public class UNLOADCOMP : LOADCOMP
    {
        public UNLOADCOMP()
        {

        }

        public UNLOADCOMP(string str) : base(str)
        {

        }


    }


}
