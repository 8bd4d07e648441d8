/*
 * Event data for BeginDataReceive: the buffered bytes seen just before a new arrival is appended.
 */
using System;
using System.Collections.Generic;

namespace SCADA.Comm
{
    public class BeginDataReceiveEventArg : EventArgs
    {
        public List<byte> BufferData { get; set; }
    }
}
