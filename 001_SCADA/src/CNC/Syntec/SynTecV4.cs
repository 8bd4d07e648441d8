using SCADA.Attr;
using SCADA.Comm;
using System.ComponentModel;

namespace SCADA.CNC.Syntec
{
    /// <summary>
    /// 新代控制器此协议支持新代CNC 10.116.10x以上版本的控制器
    /// </summary>
    [DisplayName("新代控制器V4")]
    [Description("此协议支持新代CNC 10.116.10x以上版本的控制器")]
    [DefaultCommWay(typeof(TcpComm), Port = 5566)]
    public class SynTecV4 : Syntec
    {
        /// <summary>
        /// 新代
        /// </summary>
        /// <param name="comm">通讯方式</param>
        /// <param name="addr">通讯地址</param>
        public SynTecV4(IComm comm, int addr) : base(comm, SyntecVersion.V4, addr) { }
        /// <summary>
        /// 新代
        /// </summary>
        /// <param name="comm">通讯方式</param>
        /// <param name="addr">通讯地址</param>
        public SynTecV4(IComm comm, string addr) : this(comm, string.IsNullOrEmpty(addr) ? 0 : int.Parse(addr)) { }
    }
}
