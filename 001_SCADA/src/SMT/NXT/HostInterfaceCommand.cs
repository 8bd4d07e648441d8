namespace SCADA.SMT.NXT
{
    /// <summary>
    /// 上位机接口
    /// </summary>
    public class HostInterfaceCommand : BaseCmd
    {
        protected HostInterfaceCommand()
        {
            CommandName = GetType().Name;
        }        

        public string CommandName { get; set; }

        public int SeqID { get; set; }
    }
}
