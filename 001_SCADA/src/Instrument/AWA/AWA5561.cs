/*
 * Polls a sound level meter over a serial link and publishes the instantaneous level and a
 * connection flag as two listen registers. The constructor registers Decibel and ConnectState and
 * follows the link's connection state through ConnectStateChanged. Each scan, OnScan sends one
 * fixed request, parses the reply and updates both registers. Register writes are not supported.
 */
using SCADA.Attr;
using SCADA.Comm;
using SCADA.Drive;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace SCADA.Instrument.AWA
{
    /// <summary>
    /// 杭州爱华AWA5561分贝仪
    /// </summary>
    [DisplayName("杭州爱华(AWA5561)")]
    [Description("此协议支持杭州爱华AWA5561分贝仪,默认参数19200,N,8,1")]
    [DefaultCommWay(typeof(SerialComm),BaudRate =19200,DataBits = 8,Parity = System.IO.Ports.Parity.None, StopBits = System.IO.Ports.StopBits.One)]
    public class AWA5561 : BaseDevice
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="comm">通信方式</param>
        /// <param name="addr">寄存器</param>
        public AWA5561(IComm comm, string addr) : this(comm, 0)
        {

        }
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="comm">通信方式</param>
        /// <param name="addr">寄存器</param>
        public AWA5561(IComm comm, int addr)
        {
            // Both registers must be in ListenReg before OnScan runs, because OnScan looks them up
            // by name.
            Comm = comm;
            DeviceAddress = addr;
            RegInfo Decibel = new RegInfo
            {
                RegName = "Decibel",
                Comment = new RegAnnotation
                {
                    ViewType = RegViewType.Float,
                    Annotation = "瞬时分贝"
                }
            };
            ListenReg.Add(Decibel.RegName, Decibel);
            RegInfo ConnectStateReg = new RegInfo
            {
                RegName = "ConnectState",
                Comment = new RegAnnotation
                {
                    ViewType = RegViewType.Default,
                    Annotation = "连接状态"
                }
            };
            ListenReg.Add(ConnectStateReg.RegName, ConnectStateReg);
            if (comm != null)
            {
                // The link's current state is copied once so ConnectState is correct before the
                // first change event. Later changes arrive through Comm_ConnectStateChanged.
                ConnectState = comm.ConnectState;
                comm.ConnectStateChanged += Comm_ConnectStateChanged;
            }
        }

        /// <summary>
        /// 扫描仪器返回数据
        /// </summary>
        /// <returns>是否成功</returns>
        protected override bool OnScan()
        {
            // If the link is missing or not in the Good state, the exchange is skipped and both
            // registers are left untouched.
            if (Comm?.State == CommWayState.Good)
            {
                // The request is the four ASCII bytes 'A', 'W', 'A', '0', and the reply is read
                // until an 0x03 byte.
                List<byte> Response = Comm.ReadBytes(new List<byte>() { (byte)'A', (byte)'W', (byte)'A', (byte)'0' }, new ResponseInfo(ResponseType.EndFlag) { EndFlags = new byte[] { 0x03 } });
                if (Response?.Count > 0)
                {
                    float Data = 0;
                    // The value is the first five characters of the second comma-separated field;
                    // e.g. a reply "X,062.5,..." gives 62.5. The reply needs a comma and at least
                    // five characters after it to reach TryParse. If parsing fails, no register is
                    // touched and the method returns false.
                    if (float.TryParse(Response.ListToString().Split(',')[1].Substring(0, 5), out Data))
                    {
                        ListenReg["Decibel"].Float = Data;
                        ListenReg["Decibel"].State = RegState.Good;
                        ListenReg["Decibel"].LastUpdateTime = DateTime.Now;
                        //连接状态
                        ListenReg["ConnectState"].Value = 1;
                        ListenReg["ConnectState"].State = RegState.Good;
                        ListenReg["ConnectState"].LastUpdateTime = DateTime.Now;
                        ConnectState = ConnectStates.Connected;
                        return true;
                    }
                }
                else
                {
                    //连接状态
                    ListenReg["ConnectState"].Value = 0;
                    // An empty or null reply is treated as disconnected: the ConnectState register
                    // is set to 0 while its own state stays Good, and Decibel is marked Bad but
                    // keeps its last value.
                    ListenReg["ConnectState"].State = RegState.Good;
                    ListenReg["ConnectState"].LastUpdateTime = DateTime.Now;

                    ScadaExtersion.PrintDebugLine(string.Format("{0} 没有收到数据", GetType()));
                    ListenReg["Decibel"].State = RegState.Bad;
                    return false;
                }
            }
            return false;
        }

        private void Comm_ConnectStateChanged(object sender, ConnectStateChangedEventArgs e)
        {
            ConnectState = e.ConnectState;
        }
        private void Comm_Connected(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// 执行功能
        /// </summary>
        /// <param name="regName"></param>
        /// <param name="params"></param>
        /// <returns></returns>
        public override ExecuteResult<bool> WriteReg(string regName, params int[] @params)
        {
            // This device is read-only, and any write throws NotSupportedException.
            throw new NotSupportedException();
        }
    }
}
