/*
 * Shows bound values in read-only text boxes whose border flashes red whenever their text changes,
 * and uses a plain editable text box with the same binding while a cell is being edited. The
 * display box gets its flash behaviour from SetTextBoxNotify, which runs each time the box's data
 * context changes and installs a style with a TextChanged trigger.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace SCADA.CommonCtrl.WpfControl
{
    public class DataGridNotifyColumn : DataGridBoundColumn
    {
        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            TextBox tb = new TextBox();
            tb.SetBinding(TextBox.TextProperty, Binding);
            return tb;
        }

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            TextBox tb = new TextBox();
            tb.SetBinding(TextBox.TextProperty, Binding);

            tb.IsReadOnly = true;
            tb.TextChanged += Tb_TextChanged;
            // Each data-context change builds and assigns a brand-new Style, replacing any style
            // the box already had.
            tb.DataContextChanged += Tb_DataContextChanged;

            cell.Background = Brushes.Transparent;
            
            return tb;
        }

        private void Tb_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            TextBox tb = (TextBox)sender;
            SetTextBoxNotify(tb);
        }

        private void Tb_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        private void SetTextBoxNotify(TextBox textBox)
        {
            // The border starts transparent, so the animation goes from an invisible border to red
            // and back.
            textBox.BorderBrush = Brushes.Transparent;

            Style transitionStyle = new Style();
            transitionStyle.TargetType = typeof(TextBox);

            EventTrigger textChanged = new EventTrigger { RoutedEvent = TextBoxBase.TextChangedEvent };

            BeginStoryboard beginAnimationAction = new BeginStoryboard();

            // The colour animation runs 100 ms to red and then auto-reverses, lasting 200 ms. The
            // storyboard's own AutoReverse then plays that timeline backwards, so one text change
            // gives two red pulses over about 400 ms.
            Storyboard highlightStoryboard = new Storyboard { AutoReverse = true };
            ColorAnimation highlightColorAnimation = new ColorAnimation(Colors.Red, new Duration(new System.TimeSpan(0, 0, 0, 0, 100)))
            {
                AutoReverse = true
            };
            Storyboard.SetTargetProperty(highlightColorAnimation,
                new PropertyPath("(BorderBrush).(SolidColorBrush.Color)"));
            highlightStoryboard.Children.Add(highlightColorAnimation);


            beginAnimationAction.Storyboard = highlightStoryboard;
            textChanged.Actions.Add(beginAnimationAction);


            transitionStyle.Triggers.Add(textChanged);
            textBox.Style = transitionStyle;
        }

    }


}
