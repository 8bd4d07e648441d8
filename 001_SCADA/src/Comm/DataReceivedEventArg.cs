/*
 * Event data for DataReceived: one extracted frame and the ResponseInfo that matched it, plus a
 * text form of the frame built on demand.
 */
using System;
using System.Collections.Generic;

namespace SCADA.Comm
{
    public class DataReceivedEventArg : EventArgs
    {
        [Obsolete]
        public CommEndFlag EF { get; set; }

        public ResponseInfo ResponseInfo { get; set; }

        public List<byte> ReceivedData { get; set; }

        private string _receiveMsg;

        public string ReceiveMsg
        {
            get
            {
                // Built on the first read when ReceivedData is set and cached after that, so later
                // changes to ReceivedData are not reflected.
                if (_receiveMsg == null && ReceivedData != null)
                {
                    _receiveMsg = ReceivedData.ListToString();
                }
                return _receiveMsg;
            }
        }

        public IComm Comm { get; set; }
    }
}
