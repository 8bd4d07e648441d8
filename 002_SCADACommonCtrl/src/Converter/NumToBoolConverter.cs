/*
 * Converts a bound value to bool for WPF bindings and back again. Any value whose text parses as
 * an integer gives true unless it is zero, and anything else gives false. In the back direction
 * true and false become 1 and 0, and a non-bool becomes -1.
 */
using SCADA.CommonLib;
using System;
using System.Globalization;
using System.Windows.Data;

namespace SCADA.CommonCtrl.Converter
{
    /// <summary>
    /// 数字到bool转换器
    /// </summary>
    public class NumToBoolConverter : IValueConverter
    {
        /// <summary>
        /// 数字到bool的转换
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int intResult = 0;
            // The value is formatted to text first. Null becomes "" and gives false, "-5" gives
            // true, and the double 2.0 formats as "2" and gives true. "1.5", "abc" and 3000000000
            // (out of int range) fail to parse and give false.
            if (int.TryParse(string.Format("{0}", value), out intResult))
            {
                if (intResult == 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// bool到数字
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a boxed bool is accepted. Null or any other type gives -1, which is non-zero,
            // so converting it forward again gives true.
            if (value is bool)
            {
                bool isChecked = (bool)value;
                if (isChecked)
                {
                    // A boxed int is returned whatever targetType asks for.
                    return (int)1;
                }
                else
                {
                    return (int)0;
                }
            }
            else
            {
                return (int)-1;
            }
        }
    }
}
