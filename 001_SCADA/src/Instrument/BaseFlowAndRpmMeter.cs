/*
 * Base for meters that report supply frequency, speed, rotor frequency, slip ratio, flow and flow
 * frequency as doubles. Each reading is held twice: once in a property that raises change
 * notification, and once in a ListenReg entry of view type Double that the constructor registers.
 * This class neither subscribes to the connection nor decodes any frames. Filling both copies is
 * left to derived classes, as FlowAndRpmMetter does in its OnScan poll. Writes are refused for
 * every register name.
 */
using SCADA.Comm;
using SCADA.Drive;
using System;

namespace SCADA.Instrument
{
    /// <summary>
    ///     流量计，转速仪
    /// </summary>
    public abstract class BaseFlowAndRpmMeter : BaseDevice
    {
        #region property

        private double _Frequncy;

        private double _Rpm;

        private double _RotorFrequency;

        private double _SlipRatio;

        private double _Flow;

        private double _FlowFrequency;

        /// <summary>
        /// PropertyChanged is raised only on a real change; because NaN never equals itself,
        /// assigning NaN raises it on every set. The property keeps this spelling while its
        /// register key is "Frequency", so code going through ListenReg must use the key, not
        /// nameof.
        /// </summary>
        public double Frequncy
        {
            get => _Frequncy;
            set
            {
                if (value != _Frequncy)
                {
                    _Frequncy = value;
                    OnPropertyChanged(nameof(Frequncy));
                }
            }
        }

        public double Rpm
        {
            get => _Rpm;
            set
            {
                if (value != _Rpm)
                {
                    _Rpm = value;
                    OnPropertyChanged(nameof(Rpm));
                }
            }
        }

        public double RotorFrequency
        {
            get => _RotorFrequency;
            set
            {
                if (value != _RotorFrequency)
                {
                    _RotorFrequency = value;
                    OnPropertyChanged(nameof(RotorFrequency));
                }
            }
        }

        public double SlipRatio
        {
            get => _SlipRatio;
            set
            {
                if (value != _SlipRatio)
                {
                    _SlipRatio = value;
                    OnPropertyChanged(nameof(SlipRatio));
                }
            }
        }

        public double Flow
        {
            get => _Flow;
            set
            {
                if (value != _Flow)
                {
                    _Flow = value;
                    OnPropertyChanged(nameof(Flow));
                }
            }
        }

        public double FlowFrequency
        {
            get => _FlowFrequency;
            set
            {
                if (value != _FlowFrequency)
                {
                    _FlowFrequency = value;
                    OnPropertyChanged(nameof(FlowFrequency));
                }
            }
        }

        #endregion property

        #region ctor

        /// <summary>
        /// Stores the connection and address without attaching to any Comm event, then adds the six
        /// registers. These keys are the ones derived OnScan code looks up, so renaming one here
        /// means renaming it there too.
        /// </summary>
        protected BaseFlowAndRpmMeter(IComm comm, int addr)
        {
            Comm = comm;
            DeviceAddress = addr;
            ListenReg.Add("Frequency", new RegInfo()
            {
                RegName = "Frequency",
                Comment = new RegAnnotation()
                {
                    ViewType = RegViewType.Double,
                    Annotation = "电源频率"
                }
            });
            ListenReg.Add("Rpm", new RegInfo()
            {
                RegName = "Rpm",
                Comment = new RegAnnotation()
                {
                    ViewType = RegViewType.Double,
                    Annotation = "转速"
                }
            });
            ListenReg.Add("RotorFrequency", new RegInfo()
            {
                RegName = "RotorFrequency",
                Comment = new RegAnnotation()
                {
                    ViewType = RegViewType.Double,
                    Annotation = "转子频率"
                }
            });
            ListenReg.Add("SlipRatio", new RegInfo()
            {
                RegName = "SlipRatio",
                Comment = new RegAnnotation()
                {
                    ViewType = RegViewType.Double,
                    Annotation = "转差率"
                }
            });
            ListenReg.Add("Flow", new RegInfo()
            {
                RegName = "Flow",
                Comment = new RegAnnotation()
                {
                    ViewType = RegViewType.Double,
                    Annotation = "流量(立方米/小时)"
                }
            });
            ListenReg.Add("FlowFrequency", new RegInfo()
            {
                RegName = "FlowFrequency",
                Comment = new RegAnnotation()
                {
                    ViewType = RegViewType.Double,
                    Annotation = "流量频率"
                }
            });
        }

        #endregion ctor

        #region method

        /// <summary>
        /// Every write is answered with false whatever the register or values, through an implicit
        /// conversion from bool to ExecuteResult&lt;bool&gt;.
        /// </summary>
        public override ExecuteResult<bool> WriteReg(string regName, params int[] @params)
        {
            return false;
        }

        #endregion method
    }
}
