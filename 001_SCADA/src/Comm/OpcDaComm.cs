/*
 * An OPC DA channel that stores its configuration but does no byte I/O. Pause and Resume do
 * nothing, RouteOK always reports a good route, and SendBytes reports success without sending.
 */
using System.Collections.Generic;

namespace SCADA.Comm
{
    [System.ComponentModel.DisplayName("OpcDa(OpcDa通道)")]
    [System.ComponentModel.Description("OPCDA通信方式")]
    public class OpcDaComm : BaseComm
    {
        public OpcDa.OpcDaConfig OpcDaConfig { get; internal set; }

        /// <summary>
        /// The base constructor still starts the route-check timer; since RouteOK returns true,
        /// State becomes Good.
        /// </summary>
        public OpcDaComm(OpcDa.OpcDaConfig config)
        {
            OpcDaConfig = config;
        }

        public override void Pause()
        {
        }

        public override void Resume()
        {
        }

        public override bool RouteOK()
        {
            return true;
        }

        public override bool SendBytes(IEnumerable<byte> bytes)
        {
            return true;
        }
    }
}
