/*
 * A binding converter that turns any bound value into a boxed bool that is true when the value is
 * not null; converting back throws.
 */
using System;
using System.Windows.Data;

namespace SCADA.CommonCtrl.Converter;

public class IsNotNullConverter : System.Windows.Data.IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        return value != null;
    }

    public object ConvertBack(object value, Type targetType, object parameter,
        System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
