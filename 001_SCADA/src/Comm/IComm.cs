/*
 * Declares the channel contract that drivers talk through, plus the enums for link state, channel
 * health, error codes and reply framing. A channel raises events on connect, on received data and
 * on state changes, and exposes the send and read calls drivers use. Several ConnectStates names
 * are aliases of the same two values, so code may compare against any of them interchangeably.
 */
using System;
using System.Collections.Generic;

namespace SCADA.Comm
{
    /// <summary>
    /// 通讯方式接口
    /// </summary>
    public interface IComm : IDisposable
    {
        event EventHandler Connected;
        event EventHandler<DataReceivedEventArg> DataReceived;
        event EventHandler<ConnectStateChangedEventArgs> ConnectStateChanged;
        ConnectStates ConnectState { get; set; }
        int MinInterval { get; set; }
        string CommInfo { get; }
        CommWayState State { get; }
        bool IsDisposed { get; set; }
        int FailCode { get; }
        List<ResponseInfo> ResponseInfos { get; set; }
        List<CommEndFlag> EFs { get; set; }
        bool Simulated { get; set; }
        /// <summary>
        /// The ReadBytes overloads differ only in how the end of a reply is described: a single
        /// ResponseInfo, an end flag, or a list of ResponseInfo; the overload without bytesToSend
        /// takes no bytes to send.
        /// </summary>
        List<byte> ReadBytes(List<byte> bytesToSend, ResponseInfo responseInfo);
        List<byte> ReadBytes(List<byte> bytesToSend, CommEndFlag ef);
        List<byte> ReadBytes(List<byte> bytesToSend, List<ResponseInfo> responseInfos);
        List<byte> ReadBytes(ResponseInfo responseInfo);
        bool SendBytes(IEnumerable<byte> bytes);
        void Pause();
        void Resume();
    }

    public enum ConnectStates
    {
        /// <summary>
        /// UnKonwn is 0, so it is the value of an uninitialised ConnectStates field.
        /// </summary>
        UnKonwn = 0,
        Connected = 1,
        UnConnect = 2,
        /// <summary>
        /// The aliases share the values 1 and 2, so ToString on such a value may print any of the
        /// names bound to it.
        /// </summary>
        Succeed = Connected,
        Failed = UnConnect,
        Disconnect = UnConnect,
        Disconnected = UnConnect
    }

    public enum CommWayState
    {
        Good,
        Bad,
        Start,
        Stop
    }

    /// <summary>
    /// 通讯错误码,与 SerialComm 的错误表对应
    /// </summary>
    public enum CommErrors
    {
        /// <summary>
        /// The values are fixed numbers rather than sequential, so they can be compared with the
        /// FailCode integer of the same table.
        /// </summary>
        ComCloseError = 11,
        ComWriteError = 12,
        ComReadError = 13,
        ComNoDefineFail = 240,
        ComNotExists = 241,
        ComIsUsed = 242,
        ComIsOpen = 243
    }

    public enum ResponseType
    {
        UnKnown,
        Length,
        EndFlag,
        FlagAndKnownLength,
        FlagAndUnknownLength,
        LengthAndUnknownLength,
        LengthAndUnknownFlag,
        FlagAndUnknownFlag
    }
}
