/*
 * Common base for scales. It wires a link's connection changes into ConnectState, registers six
 * listen registers, and offers a protected hook that raises DataReceived. The register names are
 * the keys under which their values are looked up in ListenReg.
 */
using SCADA.Attr;
using SCADA.Comm;
using SCADA.Drive;
using System;

namespace SCADA.Instrument.Base
{
    /// <summary>
    /// 电子秤基类
    /// </summary>
    public abstract class BaseScale : BaseDevice
    {
        /// <summary>
        /// 接收到数据事件
        /// </summary>
        public event EventHandler<EventArgs> DataReceived;
        /// <summary>
        /// 收到数据
        /// </summary>
        protected void OnDataReceived()
        {
            // Raises DataReceived with empty EventArgs and does nothing when no handler is
            // attached. Being protected, it can only be called from this class and its subclasses.
            DataReceived?.Invoke(this, new EventArgs());
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="comm"></param>
        /// <param name="addr"></param>
        public BaseScale(IComm comm, int addr)
        {
            // A null comm is accepted; no handler is attached, but the registers are still
            // created.
            Comm = comm;
            if (comm != null)
                comm.ConnectStateChanged += Comm_ConnectStateChanged;
            DeviceAddress = addr;
            // Each register carries only a name, a view type and an annotation: Float for the two
            // weights and Data, String for State, Model and Unit.
            ListenReg.Add("GrossWeight", new RegInfo
            {
                RegName = "GrossWeight",
                Comment = new RegAnnotation
                {
                    ViewType = RegViewType.Float,
                    Annotation = "毛重"
                }
            });
            ListenReg.Add("NetWeight", new RegInfo
            {
                RegName = "NetWeight",
                Comment = new RegAnnotation
                {
                    ViewType = RegViewType.Float,
                    Annotation = "净重"
                }
            });
            ListenReg.Add("State", new RegInfo
            {
                RegName = "State",
                Comment = new RegAnnotation
                {
                    ViewType = RegViewType.String,
                    Annotation = "状态"
                }
            });
            ListenReg.Add("Model", new RegInfo
            {
                RegName = "Model",
                Comment = new RegAnnotation
                {
                    ViewType = RegViewType.String,
                    Annotation = "模式"
                }
            });
            ListenReg.Add("Data", new RegInfo
            {
                RegName = "Data",
                Comment = new RegAnnotation
                {
                    ViewType = RegViewType.Float,
                    Annotation = "数据"
                }
            });
            ListenReg.Add("Unit", new RegInfo
            {
                RegName = "Unit",
                Comment = new RegAnnotation
                {
                    ViewType = RegViewType.String,
                    Annotation = "单位"
                }
            });
        }

        private void Comm_ConnectStateChanged(object sender, ConnectStateChangedEventArgs e)
        {
            // Keeps ConnectState in step with the link after construction; the constructor does
            // not copy the link's initial state.
            ConnectState = e.ConnectState;
        }

        /// <summary>
        /// 写寄存器
        /// </summary>
        /// <param name="regName"></param>
        /// <param name="params"></param>
        /// <returns></returns>
        public override ExecuteResult<bool> WriteReg(string regName, params int[] @params)
        {
            // Writes are reported as successful without any device traffic.
            return (ExecuteResult<bool>)true;
        }

        /// <summary>
        /// A null or empty address means 0; other text must be an integer, or int.Parse throws
        /// before the chained constructor runs.
        /// </summary>
        public BaseScale(IComm comm, string addr) : this(comm, string.IsNullOrEmpty(addr) ? 0 : int.Parse(addr))
        {
        }
    }
}
