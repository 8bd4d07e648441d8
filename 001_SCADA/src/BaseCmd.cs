/*
 * Base for device commands: a subclass implements Encoding to build the outgoing bytes. Assigning
 * SendByte marks the command as coded. SendStr and SendHexStr are recomputed from SendByte through
 * ScadaExtersion on every read. ResponseMessage holds the reply attached to this command.
 */
using System;
using System.Collections.Generic;

namespace SCADA
{
    public abstract class BaseCmd
    {
        /// <summary>
        /// Becomes true whenever SendByte is assigned, even to null, and is never reset here.
        /// </summary>
        protected bool IsCoded { get; set; }

        public int DeviceAddress { get; set; }
        public RegArea RegArea { get; set; }        
        public DataDirect DataDirect { get; set; }
        public int Address { get; set; }

        List<int> _WriteParams;
        public List<int> WriteParams
        {
            get
            {
                return _WriteParams;
            }
            set
            {
                _WriteParams = value;
            }
        }

        private List<byte> _sendByte;
        /// <summary>  对应数据地址 / One Address One Char  </summary>
        public string SendStr
        {
            get
            {
                // Reads SendByte on every call, so the result reflects the latest assigned bytes.
                return ScadaExtersion.ListToString( SendByte);
            }
        }

        /// <summary> 编译后的字节码发送值 </summary>
        public List<byte> SendByte
        {
            get { return _sendByte; }
            set
            {
                _sendByte = value;
                IsCoded = true;
            }
        }
        /// <summary>
        /// 发送内容长度
        /// </summary>
        public Int32 DataLength
        {
            get;
            set;
        }

        public string SendHexStr
        {
            get
            {
                return ScadaExtersion.ByteToHexStr( SendByte);
            }
        }

        public RegRange RegRange { get; set; }

        public SCADA.Drive.BaseMessage ResponseMessage { get; set; }

        /// <summary>
        /// 编码成字节数组
        /// </summary>
        /// <returns></returns>
        public abstract List<byte> Encoding();
    }
}
