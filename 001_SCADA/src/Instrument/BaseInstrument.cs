/*
 * Common base for request/response instruments. It takes an IComm and an address and listens to
 * the connection's DataReceived event through an overridable handler. Read, start, stop and write
 * operations are virtuals whose defaults return null, default or false. Decoded parameters reach
 * listeners through ParaReceived, which OnParaReceived raises. Dispose detaches the handler before
 * the base cleanup runs.
 */
using SCADA.Comm;
using System;

namespace SCADA.Instrument
{
    /// <summary>
    /// 参数接收事件参数
    /// </summary>
    public class InstrumentParaReceivedEventArgs : EventArgs
    {
        public InstrumentResponsePara Response { get; set; }
    }

    /// <summary>
    /// 表示一个带有类型的参数接收事件参数
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class InstrumentParaReceivedEventArgs<T> : EventArgs where T : InstrumentResponsePara
    {
        public T Response { get; set; }
    }

    /// <summary>
    /// 一般测试设备
    /// 支持的功能有
    /// 1.读参数        ReadParameter 默认实现，具体子类的读参数的实现应根据具体仪器实现
    /// 2.读出数        ReadResult
    /// 3.写参数        WritePara 默认实现
    /// 4.向设备发开始命令(设备清零) Start 默认实现
    /// 5.向设备发结束命令(设备停止检测) Stop
    /// 
    /// </summary>
    public abstract class BaseInstrument : BaseDevice
    {
        protected bool IsDisposed;

        /// <summary>
        /// The subscription happens here, so comm must not be null: adding the handler dereferences
        /// it and throws for a null connection.
        /// </summary>
        public BaseInstrument(IComm comm, int address)
        {
            Comm = comm;
            DeviceAddress = address;
            comm.DataReceived += Comm_DataReceived;
        }

        protected virtual void Comm_DataReceived(object sender, DataReceivedEventArg e)
        {
        }

        /// <summary>
        /// 设备参数接收事件
        /// </summary>
        public event EventHandler<InstrumentParaReceivedEventArgs> ParaReceived;

        /// <summary>
        /// Wraps the typed parameter in the non-generic args, so subscribers receive it as
        /// InstrumentResponsePara and must cast it to the concrete type.
        /// </summary>
        protected virtual void OnParaReceived<T>(T parameter) where T : InstrumentResponsePara
        {
            ParaReceived?.Invoke(this, new InstrumentParaReceivedEventArgs(){Response = parameter});
        }

        /// <summary>
        /// 读取仪器的参数
        /// </summary>
        /// <returns></returns>
        public virtual InstrumentResponsePara ReadParameter(InstrumentRequestPara para)
        {
            return null;
        }

        /// <summary>
        /// 读取仪器的测试结果
        /// </summary>
        /// <param name="para"></param>
        /// <returns></returns>
        public virtual InstrumentResponsePara ReadResult(InstrumentRequestPara para)
        {
            return null;
        }

        /// <summary>
        /// 读取仪器的参数
        /// </summary>
        /// <returns></returns>
        public virtual TResponse ReadParameter<TResponse>()
        {
            return default(TResponse);
        }

        /// <summary>
        /// Sets IsDisposed first, then unsubscribes from the stored Comm so the connection no
        /// longer calls back into this object, and only then runs the base disposal.
        /// </summary>
        public override void Dispose()
        {
            IsDisposed = true;
            if (Comm != null)
                Comm.DataReceived -= Comm_DataReceived;
            base.Dispose();
        }

        public virtual bool Start(InstrumentRequestPara para)
        {
            return false;
        }

        public virtual bool Stop(InstrumentRequestPara para)
        {
            return false;
        }

        public virtual bool WritePara(InstrumentRequestPara para)
        {
            return false;
        }

        /// <summary>
        /// Unlike BaseFlowAndRpmMeter, this default answers every register write with true.
        /// </summary>
        public override ExecuteResult<bool> WriteReg(string regName, params int[] @params)
        {
            return true;
        }
    }
}
