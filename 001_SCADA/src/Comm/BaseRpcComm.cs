/*
 * Base for channels that call remote methods through RpcCall instead of exchanging bytes.
 * SendBytes reports success without sending anything, and Pause and Resume do nothing.
 */
using System.Collections.Generic;

namespace SCADA.Comm
{
    public abstract class BaseRpcComm:BaseComm
    { 
        public string IPAddress { get; set; } 
        public int Port { get; set; } 

        public BaseRpcComm()
        {

        }
        public override void Pause()
        {

        }

        /// <summary>
        /// Always reports success, so the byte-level ReadBytes paths go on to the receive step.
        /// </summary>
        public override bool SendBytes(IEnumerable<byte> bytes)
        {
            return true;
        }

        public override void Resume()
        {
        }

        /// <summary>
        /// 让远程方法方法执行
        /// </summary>
        public abstract T RpcCall<T>(string methodName, object[] paras = null, int timeout = 3000)   ;
    }
}
