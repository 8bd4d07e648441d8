/*
 * Passive driver for a serial weighing indicator: it never sends requests, but tells the comm that
 * responses end at CR LF and parses each received line into a gross or net weight register with
 * its unit. Connection state starts from the comm's and then follows its change events.
 */
using SCADA.Attr;
using SCADA.Comm;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Ports;

namespace SCADA.Drive.YaoHua
{
    [DisplayName("上海耀华(XK3190)")]
    [Description("此协议支持上海耀华XK3190系列电子地磅,默认参数1200,N,8,1")]
    [DefaultCommWay(typeof(SerialComm),BaudRate = 1200,DataBits =8, Parity = Parity.None,StopBits = StopBits.One)]
    public class XK3190 : BaseDevice
    {
        public XK3190(IComm comm, int addr)
        {
            this.Comm = comm;
            this.DeviceAddress = addr;
           
            //新增协议解析项
            ListenReg.Add("GrossWeight", new RegInfo()
            {
                RegName = "GrossWeight",
                Comment = new RegAnnotation()
                {
                    ViewType = RegViewType.Float,
                    Annotation = "毛重"
                }
            });

            ListenReg.Add("NetWeight", new RegInfo()
            {
                RegName = "NetWeight",
                Comment = new RegAnnotation()
                {
                    ViewType = RegViewType.Float,
                    Annotation = "净重"
                }
            });

            if (comm != null)
            {
                // Only one response type is registered: input ending in 0x0D 0x0A, which
                // DataReceived below handles one line at a time.
                comm.ResponseInfos = new List<ResponseInfo>()
                {
                   new ResponseInfo( ResponseType.EndFlag)
                   {
                        EndFlags=new byte[]{ 0x0d, 0x0a },
                   }
                };
                this.ConnectState = comm.ConnectState;
                comm.ConnectStateChanged += Comm_ConnectStateChanged;
                comm.DataReceived += Comm_DataReceived;
            }
        }

        public XK3190(IComm comm, string addr) : this(comm, string.IsNullOrEmpty(addr) ? 0 : int.Parse(addr))
        {
        }

        private void Comm_DataReceived(object sender, DataReceivedEventArg e)
        {
            // WWWW1857.0  kg净重
            // WNWW 0000.0 kg 毛重
            var msg = e.ReceiveMsg.Trim();
            // Line layout is two flag characters, the number padded with W or spaces, then two
            // unit characters. For WWWW1857.0  kg the flag WW selects NetWeight, the unit is kg,
            // and the middle WW1857.0 trimmed of W and spaces parses to 1857.0; WNWW 0000.0 kg
            // goes to GrossWeight as 0. A trimmed line shorter than two characters makes Substring
            // throw.
            string typeFlage = msg.Substring(0,2);
            string unit = msg.Substring(msg.Length-2);
            RegInfo reg;
            if (typeFlage.ToUpper() == "WW")
            {
                //净重
                reg = ListenReg["NetWeight"];
            }
            else
            {
                reg = ListenReg["GrossWeight"];
            }
            reg.Float = float.Parse(msg.Substring(2, msg.Length - 4).Trim('W', ' '));
            reg.Comment.Unit =unit;
        }

        private void Comm_ConnectStateChanged(object sender, ConnectStateChangedEventArgs e)
        {
            this.ConnectState = e.ConnectState;
        }
        #region 读取功能码
        #endregion
        #region 写功能码
        /// <summary>
        /// 写寄存器
        /// </summary>
        /// <param name="regName">寄存器名称</param>
        /// <param name="params">除DeviceID和寄存器地址外的必要参数 写比特时参数设置：true、false、1、0等，非0值为真，等于0的值为假，写整数时给出对应范围的整数即可</param>
        /// <returns></returns>
        public override ExecuteResult<bool> WriteReg(string regName, params int[] @params)
        {
            // Nothing is sent to the scale; every write reports true.
            return true;
        }
        #endregion
    }
}
