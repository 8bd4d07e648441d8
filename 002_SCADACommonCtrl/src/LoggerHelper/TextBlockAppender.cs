/*
 * Shows the most recent log4net event in a WPF TextBlock and colours it by level. The constructor
 * binds the block's text to LogContent and its foreground to LogLevel through style triggers, then
 * makes this appender the block's DataContext. Append updates both properties, and each setter
 * raises PropertyChanged so the bindings refresh.
 */
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using log4net.Appender;
using log4net.Core;

namespace SCADA.CommonCtrl.LoggerHelper
{
    public class TextBlockAppender : AppenderSkeleton, INotifyPropertyChanged
    {
        /// <summary>
        /// Gets or sets the TextBox.
        /// </summary>
        /// <value>The TextBox.</value>
        private TextBlock TextBox { get; set; }

        public TextBlockAppender(TextBlock textbox)
        {
            TextBox = textbox;
            // The path is resolved against the DataContext, which is assigned to this appender at
            // the end of the constructor.
            TextBox.SetBinding(TextBlock.TextProperty, "LogContent");

            // Levels without a trigger, such as Info, keep the block's default or inherited
            // foreground.
            Style style = new()
            {
                TargetType = typeof(TextBlock)
            };

            var fatalTrigger = new DataTrigger { Binding = new Binding("LogLevel"), Value = Level.Fatal };
            fatalTrigger.Setters.Add(new Setter { Property = TextBlock.ForegroundProperty, Value = Brushes.Red });

            var errorTrigger = new DataTrigger { Binding = new Binding("LogLevel"), Value = Level.Error };
            errorTrigger.Setters.Add(new Setter { Property = TextBlock.ForegroundProperty, Value = Brushes.Red });

            var warnTrigger = new DataTrigger { Binding = new Binding("LogLevel"), Value = Level.Warn };
            warnTrigger.Setters.Add(new Setter { Property = TextBlock.ForegroundProperty, Value = Brushes.Goldenrod });

            var debugTrigger = new DataTrigger { Binding = new Binding("LogLevel"), Value = Level.Debug };
            debugTrigger.Setters.Add(new Setter { Property = TextBlock.ForegroundProperty, Value = Brushes.Gray });

            style.Triggers.Add(fatalTrigger);
            style.Triggers.Add(errorTrigger);
            style.Triggers.Add(warnTrigger);
            style.Triggers.Add(debugTrigger);

            // Assigning the style replaces any style the block already had.
            textbox.Style = style;
            textbox.DataContext = this;
        }

        private Level _LogLevel;
        public Level LogLevel
        {
            get => _LogLevel;
            set
            {
                if (value != _LogLevel)
                {
                    _LogLevel = value;
                    OnPropertyChanged("LogLevel");
                }
            }
        }

        private string _logContent;
        public string LogContent
        {
            get => _logContent;
            set
            {
                // Repeating the same text raises no notification, so a duplicate message leaves
                // the display as it is.
                if (value != _logContent)
                {
                    _logContent = value;
                    OnPropertyChanged("LogContent");
                }
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }


        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged; // 인터페이스 구현

        protected override void Append(LoggingEvent loggingEvent)
        {
            // The level is assigned before the text, so the colour trigger is re-evaluated before
            // the new message appears.
            LogLevel = loggingEvent.Level;
            using StringWriter stringWriter = new StringWriter();
            Layout.Format(stringWriter, loggingEvent);
            // The configured Layout writes the event into the writer. Trim removes the trailing
            // newline that layouts often add, so "Pump stopped\r\n" is shown as "Pump stopped".
            var content = stringWriter.ToString().Trim();
            LogContent = content;
        }

    }
}
