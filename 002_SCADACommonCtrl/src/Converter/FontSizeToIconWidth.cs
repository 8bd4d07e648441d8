/*
 * Converts a double font size to an icon width of 90% of it and converts back by dividing by 0.9,
 * so bound icons scale with the text; any input that is not a double gives null.
 */
using System;
using System.Windows.Data;

namespace SCADA.CommonCtrl.Converter;

public class FontSizeToIconWidth : System.Windows.Data.IValueConverter
{
    public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if (value is double fontSize)
        {
            // Example: a font size of 20.0 gives a width of 18.0.
            return fontSize * 0.9;
        }
        return null;
    }

    public object ConvertBack(object value, System.Type targetType, object parameter,
        System.Globalization.CultureInfo culture)
    {
        if (value is double width)
        {
            return width / 0.9;
        }
        return null;
    }
}
