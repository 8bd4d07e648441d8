/*
 * Loads an image file from the application's base folder into the Image declared in the markup,
 * which the surrounding Viewbox scales to fit the control.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using SCADA.CommonCtrl.WpfHelper;

namespace SCADA.CommonCtrl.WpfControl
{
	public  partial class WelComePage : UserControl
	{
        public WelComePage()
        {
            this.InitializeComponent();
            img.Visibility = Visibility.Visible;
            var path = AppDomain.CurrentDomain.BaseDirectory + @"Content\Img\SCADA2.png";
            img.Source = VisualHelper.ImageToImageSource(path);
        }
    }
}
