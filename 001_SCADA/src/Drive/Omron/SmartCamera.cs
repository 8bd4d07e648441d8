/*
 * Triggers an inspection on a smart camera over TCP and publishes the measured values. The
 * constructor creates twenty float registers, Item0 to Item19, and mirrors the channel's connect
 * state. Start sends the trigger on a background task and waits for an OK line, then one line of
 * comma-separated numbers. It stores those numbers by position in the registers and raises
 * TestCompleted with the same values. Writes are always refused.
 */
using SCADA.Comm;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace SCADA.Drive.Omron
{
    [DisplayName("欧姆龙智能相机")]
    [Description("欧姆龙FH系列智能相机")]
    [Attr.DefaultCommWay(typeof(Comm.TcpComm), Port = 9600)]
    public class FxxxSmartCamera : BaseDevice
    {
        /// <summary>
        /// 测试完成事件
        /// </summary>
        public event EventHandler<SmartCameraTestComplted> TestCompleted;

        /// <summary>
        /// 测试开始事件
        /// </summary>
        public event EventHandler<EventArgs> TestStart;
        public FxxxSmartCamera(IComm comm, int addr)
        {
            Comm = comm;
            DeviceAddress = addr;
            // The registers exist before any test so listeners can bind to them, and a reply's
            // fields fill them by position.
            for (int i = 0; i < 20; i++)
            {
                ListenReg.Add($"Item{i}", new RegInfo()
                {
                    RegName = $"Item{i}",
                    Comment = new RegAnnotation { ViewType = RegViewType.Float }

                });
            }
            if (comm != null)
            {
                comm.ConnectStateChanged += Comm_ConnectStateChanged;
                ConnectState = Comm.ConnectState;
            }
        }

        private void Comm_ConnectStateChanged(object sender, ConnectStateChangedEventArgs e)
        {
            this.ConnectState = e.ConnectState;
        }

        public FxxxSmartCamera(IComm comm, string addr) : this(comm, string.IsNullOrEmpty(addr) ? 0 : int.Parse(addr))
        { }


        public override ExecuteResult<bool> WriteReg(string regName, params int[] @params)
        {
            return false;
        }


        /// <summary>
        /// 如果要拿到测试结果需要绑定 TestCompleted 事件
        /// </summary>
        public bool Start()
        {
            // True only means the task was started while connected; the outcome of the test
            // reaches callers solely through TestCompleted.
            if (Comm?.ConnectState == ConnectStates.Connected)
            {
                Task.Factory.StartNew(() =>
                {
                    // The lock keeps the trigger and both reply lines together, so no other user
                    // of the channel interleaves its own traffic.
                    lock (Comm)
                    {
                        TestStart?.Invoke(this, new EventArgs());
                        //发送 M , CR , LF
                        List<byte> recvData = Comm.ReadBytes(new List<byte>() { 0x4D, 0x0D, 0x0A }, CreateResponseFlag());
                        // Any reply other than OK ends the test without raising TestCompleted.
                        if (recvData != null && ASCIIEncoding.ASCII.GetString(recvData.ToArray()).Trim() == "OK")
                        {
                            SmartCameraTestComplted testComplted = new SmartCameraTestComplted();
                            recvData = Comm.ReadBytes(CreateResponseFlag());
                            if (recvData?.Count > 0)
                            {
                                var recvStr = ASCIIEncoding.ASCII.GetString(recvData.ToArray()).Trim();
                                recvStr = ASCIIEncoding.ASCII.GetString(recvData.ToArray()).Trim();
                                ProcessStrMsg(recvStr, testComplted);//  normal,1, 0.000, 0.000, 0.025,45.007
                            }
                            // TestCompleted is raised after an OK even when no measurement line
                            // arrives, in which case TestItem is empty.
                            TestCompleted?.Invoke(this, testComplted);
                            return true;
                        }
                        return false;
                    }
                });
                return true;
            }
            return false;
        }

        /// <summary>
        ///  normal，0，0.025，0.025，0.025
        ///     逗号分割值
        /// </summary>
        /// <param name="str"></param>
        private void ProcessStrMsg(string str, SmartCameraTestComplted testComplted)
        {
            // The first field is the status word; value field i goes to register Item{i} and to
            // TestItem in the same order, with the update time set to now.
            var recv = str.Trim().Split(',').Skip(1).ToArray();
            for (int i = 0; i < recv.Length; i++)
            {
                float val;
                if (!float.TryParse(recv[i], out val))
                    val = float.NaN;
                //更新内部变量
                if (i < 20)
                {
                    ListenReg[$"Item{i}"].Float = val ;
                    ListenReg[$"Item{i}"].LastUpdateTime = DateTime.Now;
                }
                testComplted.TestItem.Add(val);
            }
        }

        private ResponseInfo CreateResponseFlag()
        {
            // Each reply is read up to a carriage return, and the callers trim surrounding
            // whitespace such as the line feed.
            return new ResponseInfo(ResponseType.EndFlag) { EndFlags = new byte[] { 0x0D } };
        }
    }

    /// <summary>
    /// 测试完成返回的信息
    /// </summary>
    public class SmartCameraTestComplted : EventArgs
    {
        /// <summary>
        /// 测试结果
        /// </summary>
        public List<float> TestItem { get; set; } = new List<float>();
    }
}
