/*
 * Defines a content control that shows a value as a filled share of a range. It exposes the value,
 * the range bounds, an offset, a fill direction and a background content as dependency properties,
 * so they can be bound and styled. Drawing comes entirely from the theme style chosen by the
 * default style key. This class computes nothing itself.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace SCADA.CommonCtrl.WpfControl
{
    /// <summary>
    /// 变化率显示控件（val大于Max最大值、小于min最小值、当当前值大于max或小于等于min后,依据offest偏移-读取的数据会延迟，延迟时间为offset/(max-min)-建议不设置该属性
    /// <para> 示例代码：</para>
    /// <code> <![CDATA[ 
    ///    <wpfControl:ProgressRatePannel  MinValue="0" MaxValue="320"  Progress="{Binding LowGasReceiveA.DataValue.Data}" 
    ///                                        ProgressRatePannelFillModel="ButtomToTop" Height="100" Width="20" HorizontalAlignment="Left">
    ///                            </wpfControl:ProgressRatePannel>
    /// ]]>
    /// </code>
    /// </summary>
    public class ProgressRatePannel : ContentControl
    {
        static ProgressRatePannel()
        {
            // Without this override the control would take ContentControl's style, and none of the
            // properties below would be drawn.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ProgressRatePannel), new FrameworkPropertyMetadata(typeof(ProgressRatePannel)));
        }

        /// <summary>
        /// Upper bound of the range, default 100. A value at or above it counts as full.
        /// </summary>
        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register("MaxValue", typeof(double), typeof(ProgressRatePannel), new PropertyMetadata(100.0));

        public double MaxValue
        {
            get { return (double)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        /// <summary>
        /// Added share of the range, default 0. It lifts the fill so that a value just above the
        /// minimum already shows offset/(max-min) of the length.
        /// </summary>
        public static readonly DependencyProperty OffSetProperty = DependencyProperty.Register("OffSet", typeof(double), typeof(ProgressRatePannel), new PropertyMetadata(0.0));

        public double OffSet
        {
            get { return (double)GetValue(OffSetProperty); }
            set { SetValue(OffSetProperty, value); }
        }

        /// <summary>
        /// Lower bound of the range, default 0. A value at or below it counts as empty.
        /// </summary>
        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register("MinValue", typeof(double), typeof(ProgressRatePannel), new PropertyMetadata(0.0));

        public double MinValue
        {
            get { return (double)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        /// <summary>
        /// Current value to display, default 50. With the default range that is half full.
        /// </summary>
        public static readonly DependencyProperty ProgressProperty = DependencyProperty.Register("Progress", typeof(double), typeof(ProgressRatePannel), new PropertyMetadata(50.0));

        public double Progress
        {
            get { return (double)GetValue(ProgressProperty); }
            set { SetValue(ProgressProperty, value); }
        }


        /// <summary>
        /// Direction in which the fill grows; the default is ButtomToTop.
        /// </summary>
        public static readonly DependencyProperty ProgressRatePannelFillModelProperty = DependencyProperty.Register("ProgressRatePannelFillModel", typeof(ProgressRatePannelFillModel), typeof(ProgressRatePannel), new PropertyMetadata(ProgressRatePannelFillModel.ButtomToTop));

        public ProgressRatePannelFillModel ProgressRatePannelFillModel
        {
            get { return (ProgressRatePannelFillModel)GetValue(ProgressRatePannelFillModelProperty); }
            set { SetValue(ProgressRatePannelFillModelProperty, value); }
        }



        /// <summary>
        /// Any object, such as an element or data, that the template can place behind the fill.
        /// </summary>
        public static readonly DependencyProperty BacakgroundContentProperty = DependencyProperty.Register("BacakgroundContent", typeof(object), typeof(ProgressRatePannel), new PropertyMetadata(null));
        /// <summary>
        /// 背景内容
        /// </summary>
        public object BacakgroundContent
        {
            get { return GetValue(BacakgroundContentProperty); }
            set { SetValue(BacakgroundContentProperty, value); }
        }



    }
}
