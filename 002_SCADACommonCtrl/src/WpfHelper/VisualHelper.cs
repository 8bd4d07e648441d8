/*
 * Static extension helpers over WPF's visual tree and imaging. They hit-test an ItemsControl for
 * the container or element under a point, search descendants and ancestors depth-first by type and
 * name, convert files, byte arrays, streams and GDI+ bitmaps to ImageSource, and render an element
 * to a 96-DPI bitmap or PNG. The file and byte overloads funnel into the Stream overload. The tree
 * searches see only the visual tree, so elements not yet generated or templated are not found.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace SCADA.CommonCtrl.WpfHelper
{
    public static class VisualHelper
    {

        /// <summary>
        /// 找到点击处的元素
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="itemsControl"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        public static T GetElementFromPoint<T>(this ItemsControl itemsControl, Point point) where T : class
        {
            // This walks up from the hit element toward the ItemsControl, and reaching the control
            // itself means the point is not on any item. For example, clicking a TextBlock inside
            // a ListBoxItem with T as ListBoxItem skips the TextBlock and returns the container
            // one level up.
            for (UIElement element = itemsControl.InputHitTest(point) as UIElement; element != null; element = (UIElement)VisualTreeHelper.GetParent(element))
            {
                if (element == itemsControl)
                {
                    return null;
                }
                object obj = itemsControl.ItemContainerGenerator.ItemFromContainer(element);
                // ItemFromContainer returns DependencyProperty.UnsetValue for elements that are
                // not item containers. A container is returned cast to T, which gives null if the
                // container is not a T.
                if (!obj.Equals(DependencyProperty.UnsetValue))
                {
                    return element as T;
                }
                if (element is T)
                {
                    return element as T;
                }
            }
            return null;
        }

        [Obsolete("已被ImageToImageSource取代")]
        public static ImageSource ImageFileToSource(string filePath) {
            if (System.IO.File.Exists(filePath))
            {
                //不用 File.OpenRead(filePath)来打开图片，图片打开后不能删除
                return ImageToImageSource(new MemoryStream(File.ReadAllBytes(filePath)));
            }
            return null;
        }

        public static ImageSource ImageToImageSource(string filePath)
        {
            if (System.IO.File.Exists(filePath))
            {
                //不用 File.OpenRead(filePath)来打开图片，图片打开后不能删除
                return ImageToImageSource(new MemoryStream(File.ReadAllBytes(filePath)));
            }
            // GetFullPath resolves a relative path against the current directory, so the log shows
            // the exact location that was checked.
            try
            {
                Trace.TraceInformation("没有找到图片文件 " + Path.GetFullPath(filePath));
            }
            catch (Exception)
            {
                Trace.TraceInformation("没有找到图片文件 " + filePath);
            }
            return null;
        }

        /// <summary>
        /// 用byte[]的图片转换为ImageSource
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static ImageSource ImageToImageSource(byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0)
                return null;
            return ImageToImageSource(new MemoryStream(bytes));
        }

        public static ImageSource ImageToImageSource(Stream stream)
        {
            if (stream != null)
            {
                var bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                // With the default cache option, BitmapImage can read the stream lazily, so the
                // stream must stay open and unchanged while the image may still decode.
                bitmapImage.StreamSource = stream;
                bitmapImage.EndInit();
                return bitmapImage;
            }
            return null;
        }

        public static ImageSource ImageToImageSource(System.Drawing.Bitmap bmp, System.Drawing.Imaging.ImageFormat imageFormat)
        {
            BitmapSource bitmapImage;
            // The bitmap is re-encoded in imageFormat into memory and decoded again as a
            // BitmapImage, and any exception along the way yields null.
            try
            {
                //转换的时候不能用原来的，有可能抛出参数异常（暂时不知道为啥）
                using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(bmp))
                using (MemoryStream stream = new MemoryStream())
                {
                    bitmap.Save(stream, imageFormat);
                    var bytes = stream.GetBuffer();
                    BitmapImage myBitmapImage = new BitmapImage();
                    myBitmapImage.BeginInit();
                    //如果直接用stream作为StreamSource，stream是另一个流，myBitmapImage.StreamSource.Close()不会删除流，会导致资源一直占用，GC.Collect都没用，必须内存清空新开一个流
                    //这么写，PixelFormat为Indexed8的图片保存时用repayBitmap.Save(memStream, imageFormat);会抛出异常
                    //""创建编码器失败，可能由于指定的图像编解码器/格式的类型和实际提供的未知或未预期”
                    //通用方法无此问题，故新开一个流存储图片
                    using (var stream2 = new MemoryStream(bytes))
                    {
                        myBitmapImage.StreamSource = new MemoryStream(bytes);
                        myBitmapImage.EndInit();
                        bitmapImage = myBitmapImage;
                    }
                }
            }
            catch
            {
                bitmapImage = null;
            }
            return bitmapImage;
        }

        public static ImageSource ImageToImageSource(System.Drawing.Bitmap bmp)
        {
            // The default format is BMP, which encodes without loss.
            return ImageToImageSource(bmp, System.Drawing.Imaging.ImageFormat.Bmp);
        }

        #region Visual
        /// <summary>
        /// 获取子级的元素
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static List<T> GetChildObjects<T>(this DependencyObject obj) where T : FrameworkElement
        {
            return GetChildObjects<T>(obj, false);
        }

        /// <summary>
        /// 获取子级的元素
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <param name="includeInheritance">是否包括继承关系，以链表中的元素类型作为条件</param>
        /// <returns></returns>
        public static List<T> GetChildObjects<T>(this DependencyObject obj, bool includeInheritance) where T : FrameworkElement
        {
            List<T> lst = new List<T>();
            var type = typeof(T);
            for (int i = 0; i <= VisualTreeHelper.GetChildrenCount(obj) - 1; i++)
            {
                var child = VisualTreeHelper.GetChild(obj, i);
                // Without includeInheritance only the exact type matches: with T as Control, a
                // TextBox child is skipped, while with it every T-derived child is added. The
                // recursion runs for every child, matched or not, so nested matches follow their
                // parent in depth-first order.
                if (child?.GetType() == type || includeInheritance && child is T)
                {
                    lst.Add((T)child);
                }
                lst.AddRange(GetChildObjects<T>(child, includeInheritance));
            }
            return lst;
        }

        /// <summary>
        /// 获取子级的元素
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static List<T> GetChildObjects<T>(this DependencyObject obj, string name) where T : FrameworkElement
        {
            List<T> lst = new List<T>();
            for (int i = 0; i <= VisualTreeHelper.GetChildrenCount(obj) - 1; i++)
            {
                var child = VisualTreeHelper.GetChild(obj, i);
                // Because | binds tighter than &&, the test reads child is T && (Name == name |
                // name empty), so a null or empty name collects every T.
                if (child is T && ((T)child).Name == name | string.IsNullOrEmpty(name))
                {
                    lst.Add((T)child);
                }
                lst.AddRange(GetChildObjects<T>(child, name));
            }
            return lst;
        }

        public static T GetChildObject<T>(this DependencyObject obj, string name) where T : FrameworkElement
        {
            DependencyObject child = null;
            T grandChild = null;
            for (int i = 0; i <= VisualTreeHelper.GetChildrenCount(obj) - 1; i++)
            {
                child = VisualTreeHelper.GetChild(obj, i);
                // The first match in depth-first pre-order is returned, so a match deep inside the
                // first child's subtree wins over a direct match in the second child.
                if (child is T && (((T)child).Name == name | string.IsNullOrEmpty(name)))
                {
                    return (T)child;
                }
                else
                {
                    grandChild = GetChildObject<T>(child, name);
                    if (grandChild != null)
                        return grandChild;
                }
            }
            return null;
        }

        /// <summary>
        /// 获取父级
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static T GetParentObject<T>(this DependencyObject obj) where T : FrameworkElement
        {
            // The search starts at the parent, so obj itself is never returned even if it is a T,
            // and the as cast also accepts types derived from T.
            for (DependencyObject parent = VisualTreeHelper.GetParent(obj); parent != null; parent = VisualTreeHelper.GetParent(parent))
            {
                T result = parent as T;
                if (result != null)
                {
                    return result;
                }
            }
            return null;
        }

        public static T GetParentObject<T>(this DependencyObject obj, string name) where T : FrameworkElement
        {
            for (DependencyObject parent = VisualTreeHelper.GetParent(obj); parent != null; parent = VisualTreeHelper.GetParent(parent))
            {
                T result = parent as T;
                // A null or empty name accepts the nearest T ancestor, the same as the overload
                // without a name.
                if (result != null && (result.Name == name | string.IsNullOrEmpty(name)))
                {
                    return result;
                }
            }
            return null;
        }
        #endregion

        #region 截图
        public static void ElementToImage(this FrameworkElement element, string fileName)
        {
            if (element == null) return;
            // FileMode.Create overwrites an existing file, and the stream is closed once encoding
            // finishes or throws.
            using (FileStream outStream = new FileStream(fileName, FileMode.Create))
            {
                ElementToImage(element, outStream);
            }
        }

        public static void ElementToImage(this FrameworkElement element, Stream stream)
        {
            if (element == null) return;
            //render为空时代码如下
            if (element.ActualWidth <= 0 || element.ActualHeight <= 0)
            {
                if (double.IsNaN(element.Width) || double.IsNaN(element.Height))
                    element.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                var desiredSize = new Size
                {
                    Width = double.IsNaN(element.Width) ? element.DesiredSize.Width : (int)element.Width,
                    Height = double.IsNaN(element.Height) ? element.DesiredSize.Height : (int)element.Height
                };
                element.Arrange(new Rect(new Point(0, 0), desiredSize));
            }
            else
            {
                element.Arrange(new Rect(new Point(0, 0), element.RenderSize));
            }

            //仅第一次截Grid有效
            RenderTargetBitmap render = new RenderTargetBitmap(
                (int)element.ActualWidth, (int)element.ActualHeight,
                96d, 96d, PixelFormats.Default);
            // The bitmap was sized at 96 DPI, one pixel per device-independent unit, with the size
            // truncated: a 200.6 × 100 element becomes 200 × 100 pixels. A size that truncates to
            // zero makes its constructor throw.
            render.Render(element);
            BitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(render));
            encoder.Save(stream);
        }


        public static BitmapSource ElementToImage(this FrameworkElement element)
        {
            double baseWidth = element.ActualWidth;
            double baseHeight = element.ActualHeight;
     
            // This overload rounds instead of truncating, so a 200.6 × 100 element gives 201 × 100
            // pixels.
            RenderTargetBitmap render = new RenderTargetBitmap(Convert.ToInt32(Math.Round(baseWidth)), Convert.ToInt32(Math.Round(baseHeight)),
            96d, 96d, PixelFormats.Default);
            // Arranging at the origin sets the element's layout offset to (0, 0), so the render is
            // not shifted by its position in the parent. The bitmap is sized from the size read
            // before this step.
            element.Arrange(new Rect(new Point(), element.RenderSize));

            render.Render(element);
            return render;
        }
        #endregion

    }
}
