/*
 * Defines the payloads passed with bit-change and custom-trigger events, plus a timestamped
 * old/new value pair that raises change notifications through the inherited OnPropertyChanged. The
 * event-args classes are plain holders. RegHistoryValue notifies only when a setter receives a
 * value that differs from the stored one.
 */
using System;
using System.ComponentModel;

namespace SCADA.Drive
{
    /// <summary>
    /// Holds one bit's name and address together with both its previous and its current state.
    /// </summary>
    public class RegBitChangeEventArgs : EventArgs
    {
        public string BitName { get; set; }

        public int BitAddr { get; set; }

        public bool Value { get; set; }

        public bool OldValue { get; set; }
    }

    public class RegCustomerEventTriggerEventArgs : EventArgs
    {
        /// <summary>
        /// NewValue and OldValue are typed as object, so handlers must cast them to the register's
        /// actual value type.
        /// </summary>
        public RegInfo Reg { get; set; }

        public object NewValue { get; set; }

        public object OldValue { get; set; }

        public string RegName { get; set; }

        public string Variable { get; set; }

        public int TriggerModel { get; set; }
    }




    public class RegHistoryValue : BaseNotifyPropertyChanged
    {
        private DateTime _TimeSanp;
        /// <summary>
        /// 时间戳
        /// </summary>
        [DisplayName("时间戳")]
        [ReadOnly(true)]
        public DateTime TimeStamp
        {
            get { return _TimeSanp; }
            set
            {
                if (value != _TimeSanp)
                {
                    _TimeSanp = value;
                    OnPropertyChanged("TimeStamp");
                }
            }
        }
        private int? _OldValue;
        /// <summary>
        /// 老值
        /// </summary>
        [DisplayName("旧值")]
        [ReadOnly(true)]
        public int? OldValue
        {
            get { return _OldValue; }
            set
            {
                // The lifted != on int? treats two nulls as equal but null and 0 as different, so
                // clearing a value to null still raises the notification.
                if (value != _OldValue)
                {
                    _OldValue = value;
                    OnPropertyChanged("OldValue");
                }
            }
        }

        private int? _NewValue;
        /// <summary>
        /// 新值
        /// </summary>
        [DisplayName("新值")]
        [ReadOnly(true)]
        public int? NewValue
        {
            get { return _NewValue; }
            set
            {
                if (value != _NewValue)
                {
                    _NewValue = value;
                    OnPropertyChanged("NewValue");
                }
            }
        }

    }
}
