namespace SCADA.Drive.Koyo
{
    public class SJEtherNetCmd : BaseCmd
    {
        #region Properties

        public int CommandIndex { get; set; }

        #endregion
    }
}
