// Stand-in for the OPC UA stack (Opc.Ua): only the members that SCADA calls.
namespace Opc.Ua
{
    public enum MessageSecurityMode
    {
        Invalid = 0,
        None = 1,
        Sign = 2,
        SignAndEncrypt = 3
    }
}
