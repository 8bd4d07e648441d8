namespace SCADA.SMT.NXT
{
    class UNLOADCOMP : LOADCOMP
    {
        public UNLOADCOMP()
        {

        }

        public UNLOADCOMP(string str) : base()
        {

        }


    }


}
