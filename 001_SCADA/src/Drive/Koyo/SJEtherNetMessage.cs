namespace SCADA.Drive.Koyo
{
    internal class SJEtherNetMessage : BaseMessage
    {
        public SJEtherNetMessage(BaseProtocol protocol, RegArea regArea)
            : base(protocol, regArea) { }
    }
}
