/*
 * Holds an OPC DA server's host, display name, CLSID and program id, and turns them into a short
 * label whose form depends on which of host and program id are set.
 */
using SCADA.Drive;
using System;

namespace SCADA.OpcDa
{
    /// <summary>
    /// Opc协议配置
    /// </summary>
    public class OpcDaConfig
    {
        public String ServerHost { get; set; }
        /// <summary>
        /// 服务器名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 服务编号
        /// </summary>
        public Guid CLSID { get; set; }
        /// <summary>
        /// 服务程序ID（存放于注册表）
        /// </summary>
        public string ProgramId { get; set; }

        public override string ToString()
        {
            // Both set gives "Name,Host"; only a host gives an IP label; only a program id gives a
            // server-name label built from Name; neither gives null.
            if (!(String.IsNullOrEmpty(ServerHost) || String.IsNullOrEmpty(ProgramId)))
                return Name + ',' + ServerHost;
            if (String.IsNullOrEmpty(ProgramId) && !String.IsNullOrEmpty(ServerHost))
            {
                return "IP: " + ServerHost;
            }
            if (String.IsNullOrEmpty(ServerHost) && !String.IsNullOrEmpty(ProgramId))
            {
                return "服务器名:" + Name;
            }

            return null;
        }
    }
}
