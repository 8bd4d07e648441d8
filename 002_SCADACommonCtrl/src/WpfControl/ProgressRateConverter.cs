/*
 * Maps a current value onto a pixel length, such as the filled part of a bar, for a multi-binding.
 * It takes a width, a value, a range and an offset, and returns a length between 0 and the width.
 * Converting back is not supported.
 */
using System;
using System.Windows.Data;

namespace SCADA.CommonCtrl.WpfControl
{
    public class ProgressRateConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Binding order must be width, current value, max, min, offset, all as double. Any
            // other count or type falls through to 0.
            if (values.Length == 5)
            {
                if (values[0] is double width)
                {
                    if (values[1] is double crtValue)
                    {
                        if (values[2] is double maxValue)
                        {
                            if (values[3] is double minValue)
                            {
                                if (values[4] is double offset)
                                {

                                    // 计算偏移量
                                    if (crtValue >= maxValue || offset >= maxValue) return width;     // 高于max值，表示满
                                    // At or below min the bar is empty, even when an offset is
                                    // set.
                                    if (crtValue <= minValue) return width * 0;


                                    // Guards the divisions below against a zero-width range.
                                    if (maxValue == minValue) return width;

                                    // The offset becomes a fixed starting fraction, and the rest
                                    // of the length grows linearly from there. With width 100, min
                                    // 0, max 320 and value 160: offset 0 gives 100*0.5 = 50, and
                                    // offset 32 gives a fraction of 0.1, so 100*(0.9*0.5+0.1) =
                                    // 55.
                                    return width * ((1 - offset / (maxValue - minValue)) * (crtValue - minValue) / (maxValue - minValue) + offset / (maxValue - minValue));
                                }
                            }
                        }
                    }


                }


            }
            return 0;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
