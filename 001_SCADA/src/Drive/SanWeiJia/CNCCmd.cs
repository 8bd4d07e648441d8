using System.Collections.Generic;

namespace SCADA.Sampling.SanWeiJia.Model
{
    /// <summary>
    /// 三维家驱动器读命令: %%{Group}{Type},{Addr}%%,例如 X3 为 %%50,3%%, ALARM 为 %%1,4%%。
    /// 应答为 %%值%%,值中的逗号由 CNCDevice 去掉。
    /// </summary>
    public class CNCCmd : BaseCmd
    {
        /// <summary>分组(X/Y 为 5,其它为空)</summary>
        public string Group { get; set; }

        /// <summary>类型</summary>
        public string Type { get; set; }

        /// <summary>地址</summary>
        public int Addr { get; set; }

        public override List<byte> Encoding()
        {
            SendByte = $"%%{Group}{Type},{Addr}%%".ToByteList();
            return SendByte;
        }
    }
}
