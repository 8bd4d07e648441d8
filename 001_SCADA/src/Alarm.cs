/*
 * Alarm record whose properties raise change notifications through OnPropertyChanged, and only
 * when a value really changes. A new alarm starts open, with a fresh GUID Id and the local
 * creation time as TriggedTime. While the alarm is open, Duration is measured live on each read.
 * Close stamps RecoverTime and freezes the span. DurationTicks lets a caller restore a stored
 * span. Alarm<T> adds a typed payload.
 */
using Newtonsoft.Json;
using System;

namespace SCADA
{
    /// <summary>
    /// Tag carries a caller-chosen payload of type T and, unlike the base properties, raises no
    /// change notification.
    /// </summary>
    public class Alarm<T> : Alarm
    {
        public T Tag { get; set; }
    }

    public class Alarm : BaseNotifyPropertyChanged
    {
        /// <summary>
        /// Each new alarm gets a new GUID string as its Id unless a caller replaces it.
        /// </summary>
        private string _Id=Guid.NewGuid().ToString();

        /// <summary>
        /// 报警类型
        /// </summary>
        private string _AlarmType;
        public string AlarmType
        {
            get
            {
                return _AlarmType;
            }
            set
            {
                // Each setter here skips the notification when the value is unchanged, so
                // reassigning the same text raises nothing.
                if (value != _AlarmType)
                {
                    _AlarmType = value;
                    OnPropertyChanged("AlarmType");
                }
            }
        }

        public string Id
        {
            get
            {
                return _Id;
            }
            set
            {
                if (value != _Id)
                {
                    _Id = value;
                    OnPropertyChanged("Id");
                }
            }
        }

        /// <summary>
        /// 报警代码
        /// </summary>
        private string _AlarmCode;
        public string AlarmCode
        {
            get
            {
                return _AlarmCode;
            }
            set
            {
                if (value != _AlarmCode)
                {
                    _AlarmCode = value;
                    OnPropertyChanged("AlarmCode");
                }
            }
        }

        /// <summary>
        /// 报警描述
        /// </summary>
        private string _Desc;
        public string Desc
        {
            get
            {
                return _Desc;
            }
            set
            {
                if (value != _Desc)
                {
                    _Desc = value;
                    OnPropertyChanged("Desc");
                }
            }
        }

        /// <summary>
        /// 报警触发时间
        /// </summary>
        private DateTime _TriggedTime=DateTime.Now;
        /// <summary>
        /// Changing this while the alarm is open shifts Duration, which is measured from here.
        /// </summary>
        public DateTime TriggedTime
        {
            get
            {
                return _TriggedTime;
            }
            set
            {
                if (value != _TriggedTime)
                {
                    _TriggedTime = value;
                    OnPropertyChanged("TriggedTime");
                }
            }
        }

        /// <summary>
        /// 报警恢复时间
        /// </summary>
        private DateTime _RecoverTime;
        /// <summary>
        /// Stays default(DateTime) until Close sets it to the local time.
        /// </summary>
        public DateTime RecoverTime
        {
            get
            {
                return _RecoverTime;
            }
            set
            {
                if (value != _RecoverTime)
                {
                    _RecoverTime = value;
                    OnPropertyChanged("RecoverTime");
                }
            }
        }

        private int _Level;
        public int Level
        {
            get
            {
                return _Level;
            }
            set
            {
                if (value != _Level)
                {
                    _Level = value;
                    OnPropertyChanged("Level");
                }
            }
        }

        private TimeSpan _duration;
        
        /// <summary>
        /// While the alarm is open, each read subtracts TriggedTime from now and caches the result
        /// in _duration and _DurationTicks without notifying. Once the alarm is closed, it returns
        /// the frozen value. Example: triggered at 10:00:00 and read at 10:05:30 gives 00:05:30.
        /// </summary>
        public TimeSpan Duration
        {
            get {
                if (IsClosed == false)
                {
                    _duration = DateTime.Now - TriggedTime;
                    _DurationTicks = _duration.Ticks;
                    return DateTime.Now - TriggedTime;
                }
                else
                {
                    return _duration;
                }
            }
        }

        private long _DurationTicks;
        /// <summary>
        /// Setting ticks also rebuilds _duration, so a closed alarm can carry a stored span; on an
        /// open alarm the next Duration read overwrites both. Example: 3,000,000,000 ticks gives 5
        /// minutes.
        /// </summary>
        public  long DurationTicks
        {
            get { return _DurationTicks; }
            set
            {
                if (value != _DurationTicks)
                {
                    _DurationTicks = value;
                    _duration = TimeSpan.FromTicks(value);
                    OnPropertyChanged("DurationTicks");                    
                }
            }
        }


            private bool _IsClosed;
        public bool IsClosed

        {
            get
            {
                return _IsClosed;
            }
            // Only Close sets this, and nothing here sets it back to false.
            private set
            {
                if (value != _IsClosed)
                {
                    _IsClosed = value;
                    OnPropertyChanged("IsClosed");
                }
            }
        }

        /// <summary>
        /// IsClosed is set first so that later Duration reads return the frozen span, and
        /// RecoverTime is set before the span is taken from it. Duration has no setter, so its
        /// notification is raised by hand, while _DurationTicks is written directly and raises
        /// none. A second call moves RecoverTime and recomputes the span.
        /// </summary>
        public void Close()
        {
            IsClosed = true;
            RecoverTime = DateTime.Now;
            _duration = RecoverTime - TriggedTime;
            _DurationTicks = _duration.Ticks;
            OnPropertyChanged("Duration");
        }

        /// <summary>
        /// Prints the trigger time to the second, the code in brackets, then the description; a
        /// null code or description prints as empty text.
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0:yyyy-MM-dd HH:mm:ss} [{1}] {2}", TriggedTime, AlarmCode, Desc);
        }
    }
}
