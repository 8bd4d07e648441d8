/*
 * Converts a font size to a content width of sixteen times the size, and back by dividing by
 * sixteen; a value that is not a double yields null.
 */
using System;
using System.Windows.Data;

namespace SCADA.CommonCtrl.WpfControl.AutoViewConvert
{
    public class FontSizeToAutoViewContentWidth : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is double)
            {
                double _value = (double)value;
                // A size of 12 gives a width of 192.
                return _value * 16;
            }
            return null;

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is double)
            {
                double _value = (double)value;
                return _value / 16;
            }
            return null;

        }
    }
}
