/*
 * Shows the bound Source image inside an Xceed Zoombox and drives its zoom, centering and rotation
 * from button and mouse handlers. Zoom steps change the scale by a tenth of its current value,
 * reset sets it to 1, and rotation swaps Source for a new rotated bitmap before recentering. The
 * previous and next buttons hold no picture logic; they raise events so the host can supply a new
 * Source.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Effects;
using SCADA.CommonCtrl.WpfControl;

namespace SCADA.CommonCtrl.WpfControl
{
    /// <summary>
    /// ImgViewer.xaml 的交互逻辑
    /// </summary>
    public partial class ImgViewer : UserControl
    {
        public ImgViewer()
        {
            InitializeComponent();
            // Centering waits for Loaded, when the control has been laid out.
            Loaded += ImgViewer_Loaded;
        }
        public ImageSource Source
        {
            get { return (ImageSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(ImageSource), typeof(ImgViewer), new PropertyMetadata(null));
        public event EventHandler<RoutedEventArgs> PreClicked;
        public event EventHandler<RoutedEventArgs> NexClicked;

        private void ImgViewer_Loaded(object sender, RoutedEventArgs e)
        {
            MainZoom.CenterContent();
        }
        private void MainZoom_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            MainZoom.CenterContent();
        }

        private void Btn_revolve_Click(object sender, RoutedEventArgs e)
        {
            // Only a bitmap source rotates; any other image source makes this a no-op.
            if (Source is BitmapSource src)
            {
                var rotateTransform = new RotateTransform();
                BitmapSource baseBitmap = src;
                // An existing rotation is rebuilt on its inner source with the summed angle, so
                // transforms never nest: 90 becomes 180 over the original bitmap. Any other
                // bitmap is wrapped as is with 90.
                if (src is TransformedBitmap b && b.Transform is RotateTransform t)
                {
                    rotateTransform.Angle = t.Angle + 90;
                    baseBitmap = b.Source;
                }
                else
                {
                    rotateTransform.Angle = 90;
                }
                Source = new TransformedBitmap(baseBitmap, rotateTransform);
                MainZoom.CenterContent();
            }

        }

        private void Btn_Max_Click(object sender, RoutedEventArgs e)
        {
            // Growing by a tenth of the current scale takes 1.0 to 1.1, then to 1.21.
            MainZoom.Scale += MainZoom.Scale * 0.1;
        }

        private void Btn_Min_Click(object sender, RoutedEventArgs e)
        {
            // Max followed by Min gives 1.1 × 0.9 = 0.99, not 1.
            MainZoom.Scale -= MainZoom.Scale * 0.1;
        }

        private void Btn_Resize_Click(object sender, RoutedEventArgs e)
        {
            MainZoom.Scale = 1;
        }

        private void MainZoom_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Only deltas beyond ±100 count, so a 120 wheel notch zooms one step and smaller
            // deltas do nothing.
            if (e.Delta > 100)
            {
                MainZoom.Scale += MainZoom.Scale * 0.1;
            }
            else if (e.Delta < -100)
            {
                MainZoom.Scale -= MainZoom.Scale * 0.1;
            }
        }

        private void Btn_Next_Click(object sender, RoutedEventArgs e)
        {
            // The sender is the viewer, not the button, and nothing happens when there is no
            // subscriber.
            NexClicked?.Invoke(this, e);
        }

        private void Btn_Pre_Click(object sender, RoutedEventArgs e)
        {
            PreClicked?.Invoke(this, e);
        }
    }
}
