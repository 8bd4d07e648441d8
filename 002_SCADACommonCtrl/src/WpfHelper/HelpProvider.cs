/*
 * Lets any FrameworkElement carry help text in an attached HelpString property, and answers the
 * Help command (F1 by default) by showing that text in a message box. The static constructor
 * registers both the property and a class-wide command binding, so neither exists until the class
 * is first used, for example through SetHelpString.
 */
using System.Windows;
using System.Windows.Input;

namespace SCADA.CommonCtrl.WpfHelper
{
    internal static class HelpProvider
    {
        public static readonly DependencyProperty HelpStringProperty;

        static HelpProvider()
        {
            // Register the attached property for controls to store their help text.
            HelpStringProperty = DependencyProperty.RegisterAttached("HelpString", typeof(string), typeof(HelpProvider));

            // Register our Executed and CanExecute handlers to listen for Help on
            // the FrameworkElement class.
            CommandManager.RegisterClassCommandBinding(typeof(FrameworkElement), new CommandBinding(ApplicationCommands.Help, new ExecutedRoutedEventHandler(Executed), new CanExecuteRoutedEventHandler(CanExecute)));
        }

        /// <param name="sender">The element on which the Help command is being executed.</param>
        /// <param name="e">Empty event argument.</param>
        private static void CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Leaving CanExecute false for elements without text lets the query bubble to their
            // ancestors, so the nearest element that has help text answers. An empty string still
            // counts as text.
            FrameworkElement senderElement = sender as FrameworkElement;
            // Only elements that register help strings will allow the command to be executed.
            if (GetHelpString(senderElement) != null)
                e.CanExecute = true;
        }

        /// <param name="sender">The element on which the Help command is being executed.</param>
        /// <param name="e">Empty event argument.</param>
        private static void Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The text is shown in a modal message box, so the UI thread waits until the box is
            // dismissed.
            MessageBox.Show(GetHelpString(sender as FrameworkElement), "帮助");
        }

        /// <param name="obj">The attached object see HelpString property</param>
        public static string GetHelpString(DependencyObject obj)
        {
            // Passing null for obj throws.
            return (string)obj.GetValue(HelpStringProperty);
        }

        /// <param name="obj">The attached object see HelpString property</param>
        /// <param name="value">desired help text</param>
        public static void SetHelpString(DependencyObject obj, string value)
        {
            obj.SetValue(HelpStringProperty, value);
        }
    }
}
