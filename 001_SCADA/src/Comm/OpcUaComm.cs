using System.Collections.Generic;
using System.ComponentModel;

namespace SCADA.Comm
{
    /// <summary>
    /// OpcUa用途的通讯方式
    /// </summary>
    [DisplayName("OpcUa(OpcUa通道)")]
    [Description("OPCUA通信方式")]
    public class OpcUaComm : BaseComm
    {
        /// <summary>
        /// 配置
        /// </summary>
        public SCADA.OpcUa.OpcUaConfig UaConfing { get; private set; }
        /// <summary>
        /// 初始化对象
        /// </summary>
        /// <param name="config"></param>
        public OpcUaComm(SCADA.OpcUa.OpcUaConfig config)
        {
            UaConfing = config;
        }
        /// <summary>
        /// 暂停工作
        /// </summary>
        public override void Pause()
        {

        }

        /// <summary>
        /// 恢复工作
        /// </summary>
        public override void Resume()
        {
  
        }
        /// <summary>
        /// 通常是否正常.通常是所用端口存在.可用.
        /// </summary>
        /// <returns></returns>
        public override bool RouteOK()
        {
            return true;
        }

        /// <summary>
        /// 发送字节
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public override bool SendBytes(IEnumerable<byte> bytes)
        {
            
            return true;
        }
    }
}
