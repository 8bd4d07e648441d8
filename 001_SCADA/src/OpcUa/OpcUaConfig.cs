/*
 * Holds OPC UA connection settings: the login mode with its credentials, the security mode and
 * policy, the endpoint URL, the timeout and the logging options. Host, timeout and log folder have
 * defaults. The device and the static connect helper read these to build a client, and ToString
 * turns them into a label whose content depends on the login mode.
 */
using System;

namespace SCADA.OpcUa
{
    public class OpcUaConfig
    {
        /// <summary>
        /// 登录模式
        /// </summary>
        public LoginMode LoginMode { get; set; }
        /// <summary>
        /// 用户名
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// 密钥
        /// </summary>
        public string Password { get; set; }
        /// <summary>
        /// 证书
        /// </summary>
        public string CertPath { get; set; }
        /// <summary>
        /// 证书密钥
        /// </summary>
        public string CertKey { get; set; }
        /// <summary>
        /// 通信安全模式
        /// </summary>
        public bool UseSecurity { get; set; }
        /// <summary>
        /// 信息安全方式
        /// </summary>
        public Opc.Ua.MessageSecurityMode MessageSecurityMode { get; set; }
        /// <summary>
        /// 信息安全策略
        /// </summary>
        public Policy SecurityPolicy { get; set; }
        /// <summary>
        /// 开放端口
        /// </summary>
        public string Port { get; set; }
        /// <summary>
        /// Url
        /// </summary>
        public string UAUrl { get; set; }
        /// <summary>
        /// 服务器名称
        /// </summary>
        public string UAServerName { get; set; } = String.Empty;
        /// <summary>
        /// 服务器主机
        /// </summary>
        public string ServerHost { get; set; } = "127.0.0.1";
        /// <summary>
        /// 超时
        /// </summary>
        public int Timeout { get; set; } = 1000;
        /// <summary>
        /// 是否输出日志
        /// </summary>
        public bool OutputLog { get; set; }
        /// <summary>
        /// 路径
        /// </summary>
        public string LogPath { get; set; } = System.IO.Path.GetTempPath();

        /// <summary>
        /// Only the branch matching LoginMode appends anything, so a mode outside the three listed
        /// gives just ",". Every result ends with a comma; for example, Anonymous with UAUrl "U"
        /// gives "U,".
        /// </summary>
        public override string ToString()
        {
            var name = new System.Text.StringBuilder();
            if(LoginMode == LoginMode.Anonymous)
            {
                name.Append(UAUrl);
            }
            if(LoginMode == LoginMode.Certificate)
            {
                // The four conditions cover every empty/non-empty pairing of path and key, so
                // exactly one runs and the URL is written once.
                if(String.IsNullOrEmpty(CertPath) && !String.IsNullOrEmpty(CertKey))
                {
                    name.Append(UAUrl);
                    name.Append(",");
                    name.Append(CertKey);
                }
                if (String.IsNullOrEmpty(CertKey) && !String.IsNullOrEmpty(CertPath))
                {
                    name.Append(UAUrl);
                    name.Append(",");
                    name.Append(CertPath);
                }
                if (!String.IsNullOrEmpty(CertKey) && !String.IsNullOrEmpty(CertPath))
                {
                    name.Append(UAUrl);
                    name.Append(",");
                    name.Append(CertPath);
                    name.Append(",");
                    name.Append(CertKey);
                }
                if (String.IsNullOrEmpty(CertPath) && String.IsNullOrEmpty(CertKey))
                {
                    name.Append(UAUrl);
                }
            }
            if (LoginMode == LoginMode.User)
            {
                // As with certificates, exactly one of these four conditions holds, so the URL
                // appears once, ahead of whichever fields are set.
                if (String.IsNullOrEmpty(UserName) && !String.IsNullOrEmpty(Password))
                {
                    name.Append(UAUrl);
                    name.Append(",");
                    name.Append(Password);
                }
                if (String.IsNullOrEmpty(Password) && !String.IsNullOrEmpty(UserName))
                {
                    name.Append(UAUrl);
                    name.Append(",");
                    name.Append(UserName);
                }
                if (!String.IsNullOrEmpty(UserName) && !String.IsNullOrEmpty(Password))
                {
                    name.Append(UAUrl);
                    name.Append(",");
                    name.Append(UserName);
                    name.Append(",");
                    name.Append(Password);
                }
                //全空
                if (String.IsNullOrEmpty(UserName) && String.IsNullOrEmpty(Password))
                {
                    name.Append(UAUrl);
                }
            }
            // Appended in every case, even when nothing else was.
            name.Append(",");
            return name.ToString();
        }
    }
}
