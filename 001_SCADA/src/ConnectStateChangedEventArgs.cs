/*
 * Event data reporting a connection's new state, its previous state and a reason text.
 */
using SCADA.Comm;
using System;

namespace SCADA
{
    public class ConnectStateChangedEventArgs : EventArgs
    {
        public ConnectStates ConnectState { get; set; }
        public ConnectStates OldState { get; set; }
        public string Reason { get; set; }
    }
}
