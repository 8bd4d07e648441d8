/*
 * Connects a communication channel to the application. The constructor makes the channel accept
 * responses of unknown type and subscribes to its data and connection events. Each received
 * message is traced and raised as PrintRequest carrying the raw text, and connection changes are
 * copied into ConnectState. SendPrintContent sends a string as ASCII bytes, and WriteReg returns
 * false.
 */
using SCADA.Comm;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

namespace SCADA.Drive.LaserPrinter
{
    public class Ezcad2 : BaseDevice
    {
        public event EventHandler<PrintRequestEventArgs> PrintRequest;
        public Ezcad2(IComm comm, int addr)
        {
            this.Comm = comm;
            if (comm != null)
            {
                comm.ResponseInfos = new List<ResponseInfo>() { new ResponseInfo(ResponseType.UnKnown) };
                comm.DataReceived += Comm_DataReceived;
                comm.ConnectStateChanged += Comm_ConnectStateChanged;
            }
        }
        private void Comm_DataReceived(object sender, DataReceivedEventArg e)
        {
            Trace.WriteLine("收到打印请求,请求内容是:" + e.ReceiveMsg);
            PrintRequest?.Invoke(this, new PrintRequestEventArgs()
            {
                RequestContent = e.ReceiveMsg
            });
        }
        public void SendPrintContent(string content)
        {
            // This does nothing when Comm is null. Encoding.ASCII replaces characters outside
            // ASCII with '?'.
            Comm?.SendBytes(Encoding.ASCII.GetBytes(content));
        }

        /// <summary>
        /// A null address maps to 0, and non-numeric text throws from int.Parse. The int
        /// constructor does not store the address.
        /// </summary>
        public Ezcad2(IComm comm, string addr) : this(comm, addr == null ? 0 : int.Parse(addr))
        {

        }
        public override ExecuteResult<bool> WriteReg(string regName, params int[] @params)
        {
            return false;
        }
        private void Comm_ConnectStateChanged(object sender, ConnectStateChangedEventArgs e)
        {
            ConnectState = e.ConnectState;
        }
    }

    public class PrintRequestEventArgs : EventArgs
    {
        public string RequestContent { get; set; }
    }
}
