/*
 * Lets subclasses announce property changes: a setter calls OnPropertyChanged with the property's
 * name, and every PropertyChanged subscriber is told that this object changed.
 */
using System.ComponentModel;
namespace SCADA
{
    /// <summary>
    /// 通知属性值改变的类
    /// </summary>
    public class BaseNotifyPropertyChanged : INotifyPropertyChanged
    {
        /// <summary>
        /// Notifies clients that a property value has changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// 触发 PropertyChanged 事件
        /// </summary>
        /// <param name="propertyName">属性名</param>
        protected void OnPropertyChanged(
            string propertyName)
        {
            // The ?. call skips raising when nobody has subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

}
