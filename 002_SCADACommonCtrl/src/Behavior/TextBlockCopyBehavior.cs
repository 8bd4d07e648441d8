/*
 * Copies a TextBlock's text to the clipboard when it is left-clicked and shows a short toast
 * through the application. A left press sets a flag, and a left release copies only when that flag
 * is set and the text is not empty. A TextBlock that has no Style gets one that turns its text
 * blue under the mouse.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Xaml.Behaviors;
using SCADA.CommonLib;

namespace SCADA.CommonCtrl.Behavior
{
    public class TextBlockCopyBehavior : Behavior<TextBlock>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.PreviewMouseLeftButtonDown += AssociatedObject_PreviewMouseDown;
            this.AssociatedObject.PreviewMouseLeftButtonUp += AssociatedObject_PreviewMouseUp;
            #region TextBlock 样式
            // An existing Style is never replaced, so styled TextBlocks get no hover colour.
            if(this.AssociatedObject.Style == null)
            {
                var trg = new Trigger()
                {
                    Property = UIElement.IsMouseOverProperty,
                    Value = true
                };
                trg.Setters.Add(new Setter()
                {
                    Property = TextBlock.ForegroundProperty,
                    Value = Brushes.Blue
                });
                var style = new Style()
                {
                    TargetType = typeof(TextBlock)
                };
                style.Triggers.Add(trg);
                this.AssociatedObject.Style = style as System.Windows.Style;
            }
            #endregion
        }

        private void AssociatedObject_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // The flag is cleared only when a copy happens, so with empty text it stays set from
            // the press.
            if (_isMouseDown && !String.IsNullOrEmpty(this.AssociatedObject.Text))
            {
                _isMouseDown = false;
                // The toast needs Application.Current to implement IApp; it is shown for 2000,
                // with the Primary style.
                Clipboard.SetDataObject(this.AssociatedObject.Text);
                (Application.Current as IApp).ShowToast("已复制", ControlStyle.Primary, 2000);
            }
        }

        private void AssociatedObject_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            _isMouseDown = true;

        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            this.AssociatedObject.PreviewMouseLeftButtonDown -= AssociatedObject_PreviewMouseDown;
            this.AssociatedObject.PreviewMouseLeftButtonUp -= AssociatedObject_PreviewMouseUp;
        }

        /// <summary>
        /// Set by the left press and cleared after a copy.
        /// </summary>
        private bool _isMouseDown = false;
    }
}
