/*
 * Holds one power meter reading as eight double properties that notify on change. Each setter
 * compares the new value with its backing field and calls OnPropertyChanged with the property's
 * own name only when they differ. The constructor just passes the owning instrument to
 * InstrumentResponsePara.
 */
namespace SCADA.Instrument.InstrumentType.Power
{
    public class PoweMeterReuslt : InstrumentResponsePara
    {

        #region **  数据  **

        /// <summary>
        /// Backing fields start at 0.0, so assigning 0 to a fresh object raises no notification.
        /// </summary>
        private double _Voltage;
        private double _Current;
        private double _Frequency;
        private double _Phase;
        /// <summary>
        /// ActivePower, ReactivePower and Power are stored independently, and nothing here derives
        /// one from another or from Voltage and Current; e.g. setting Voltage to 230 and Current to
        /// 2 leaves Power unchanged.
        /// </summary>
        private double _ActivePower;
        private double _ReactivePower;
        private double _Power;
        private double _PoweFactor;

        #endregion

        #region **  属性  **

        /// <summary>
        /// 电压
        /// </summary>
        public double Voltage
        {
            get { return _Voltage; }
            set
            {
                // The comparison is plain != on doubles. NaN never equals itself, so assigning NaN
                // notifies every time, while 0.0 and -0.0 compare equal and raise nothing.
                if (value != _Voltage)
                {
                    _Voltage = value;
                    this.OnPropertyChanged("Voltage");
                }
            }
        }

        /// <summary>
        /// 电流
        /// </summary>
        public double Current
        {
            get { return _Current; }
            set
            {
                if (value != _Current)
                {
                    _Current = value;
                    this.OnPropertyChanged("Current");
                }
            }
        }

        /// <summary>
        /// 频率
        /// </summary>
        public double Frequency
        {
            get { return _Frequency; }
            set
            {
                if (value != _Frequency)
                {
                    _Frequency = value;
                    this.OnPropertyChanged("Frequency");
                }
            }
        }

        /// <summary>
        /// 相位
        /// </summary>
        public double Phase
        {
            get { return _Phase; }
            set
            {
                if (value != _Phase)
                {
                    _Phase = value;
                    this.OnPropertyChanged("Phase");
                }
            }
        }

        /// <summary>
        /// 有功功率
        /// </summary>
        public double ActivePower
        {
            get { return _ActivePower; }
            set
            {
                if (value != _ActivePower)
                {
                    _ActivePower = value;
                    this.OnPropertyChanged("ActivePower");
                }
            }
        }

        /// <summary>
        /// 无功功率
        /// </summary>
        public double ReactivePower
        {
            get { return _ReactivePower; }
            set
            {
                if (value != _ReactivePower)
                {
                    _ReactivePower = value;
                    this.OnPropertyChanged("ReactivePower");
                }
            }
        }

        /// <summary>
        /// 视在功率
        /// </summary>
        public double Power
        {
            get { return _Power; }
            set
            {
                if (value != _Power)
                {
                    _Power = value;
                    this.OnPropertyChanged("Power");
                }
            }
        }

        /// <summary>
        /// 功率因素
        /// </summary>
        public double PoweFactor
        {
            get { return _PoweFactor; }
            set
            {
                if (value != _PoweFactor)
                {
                    _PoweFactor = value;
                    // The notification uses the property's own spelling, PoweFactor, so a listener
                    // must filter on exactly that name.
                    this.OnPropertyChanged("PoweFactor");
                }
            }
        }

        #endregion

        /// <summary>
        /// The instrument is only forwarded to the base constructor; nothing in this class reads
        /// it.
        /// </summary>
        public PoweMeterReuslt(BaseInstrument instrument) : base(instrument)
        {
        }
    }
}
