/*
 * Polls a robot controller over a text channel. Each scan sends "jnt_trq\r" and then "jnt_pos\r",
 * reads each reply up to a carriage return, splits it on commas, and writes the first six values,
 * with timestamps, into the torque and angle listen registers. Connection state follows both the
 * channel's state-change event and the outcome of each poll.
 */
using System;
using SCADA;
using SCADA.Comm;
using System.ComponentModel;
using SCADA.Drive;
using SCADA.Attr;
using System.Linq;
using System.Text;
using System.Collections.Generic;

namespace SCADA.Robot
{
    /// <summary>
    /// 珞石机器人类(珞石机器人Titanite控制系统)
    /// </summary>
    [DisplayName("珞石机器人系统")]
    [Description("此协议支持珞石机器人Titanite控制系统通信,默认端口8080")]
    [DefaultCommWay(typeof(TcpComm), Port = 8080)]
    public class Rokae : BaseRobot
    {
        public Rokae(IComm comm, int addr) : base(comm)
        {
            // Subscribing here keeps ConnectState in step with the channel even between scans.
            comm.ConnectStateChanged += Comm_ConnectStateChanged;
        }

        private void Comm_ConnectStateChanged(object sender, ConnectStateChangedEventArgs e)
        {
            // The state is read back from Comm rather than from the event arguments.
            ConnectState = Comm.ConnectState;
        }

        public Rokae(IComm comm, string addr) : this(comm, string.IsNullOrEmpty(addr) ? 0 : int.Parse(addr))
        {
        }
        public override ExecuteResult<bool> WriteReg(string regName, params int[] @params)
        {
            return false;
        }
        protected override bool OnScan()
        {
            try
            {
                List<byte> data = Comm.ReadBytes(Encoding.ASCII.GetBytes("jnt_trq\r").ToList(), new ResponseInfo(ResponseType.EndFlag) { EndFlags = new byte[] { 0x0D } });
                // The outcome is saved now because data is reused for the position read.
                bool torqueArrived = data != null;
                if (data != null)
                {
                    var arr = data.ListToString().Trim().Split(',');
                    // At least six comma-separated numbers are needed: "1.5,2,3,4,5,6" sets J1 to
                    // 1.5 through J6 to 6. Fewer fields or non-numeric text throws, and the catch
                    // turns that into false.
                    var vals = Enumerable.Range(0, 6).Select(k => double.Parse(arr[k])).ToArray();
                    for (int i = 0; i < 6; i++)
                    {
                        ListenReg[$"J{i + 1}Torque"].Double = vals[i];
                        ListenReg[$"J{i + 1}Torque"].LastUpdateTime = DateTime.Now;
                    }
                    ConnectState = ConnectStates.Connected;

                }
                else
                {
                    ConnectState = ConnectStates.UnConnect;
                }

                data = Comm.ReadBytes(Encoding.ASCII.GetBytes("jnt_pos\r").ToList(), new ResponseInfo(ResponseType.EndFlag) { EndFlags = new byte[] { 0x0D } });
                if (data != null)
                {
                    var arr = data.ListToString().Trim().Split(',');
                    var vals = Enumerable.Range(0, 6).Select(k => double.Parse(arr[k])).ToArray();
                    for (int i = 0; i < 6; i++)
                    {
                        ListenReg[$"J{i + 1}Angle"].Double = vals[i];
                        ListenReg[$"J{i + 1}Angle"].LastUpdateTime = DateTime.Now;
                    }
                    ConnectState = ConnectStates.Connected;
                }
                else
                {
                    // The position result overwrites whatever state the torque read set.
                    ConnectState = ConnectStates.UnConnect;
                }
                // A scan counts as successful only when both replies arrived.
                return torqueArrived && data != null;
            }
            catch(Exception ex)
            {
                // Registers already updated before the exception keep their new values.
                ScadaExtersion.Print(ex);
            }
            return false;
        }
    }
}
