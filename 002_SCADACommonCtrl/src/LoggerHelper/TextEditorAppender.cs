/*
 * A log4net appender that writes each event as one line into an AvalonEdit editor. Formatting and
 * trimming happen on the logging thread. The append is posted to the editor's dispatcher at
 * SystemIdle priority, so lines appear only when the UI is otherwise idle. When the text grows
 * past a character limit, it is cut from the front.
 */
using log4net.Appender;
using log4net.Core;
using log4net.Repository.Hierarchy;
using SCADA.CommonLib.LoggerHelper;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Timers;
using System.Windows.Controls;
using System.Windows.Threading;

namespace SCADA.CommonCtrl.Loggerhelper;

internal class TextEditorAppender : AppenderSkeleton
{
    public ICSharpCode.AvalonEdit.TextEditor TextEditor { get; private set; }

    /// <summary>
    /// Compared with Text.Length, so this caps characters.
    /// </summary>
    public readonly int MaxShowLine = 204800;

    private readonly int RecycleSize = 20480;

    public TextEditorAppender(ICSharpCode.AvalonEdit.TextEditor textEditor)
    {
        TextEditor = textEditor;
    }

    private void CheckCountTime_Elapsed(object sender, ElapsedEventArgs e)
    {
    }

    protected override void Append(LoggingEvent loggingEvent)
    {
        using (StringWriter stringWriter = new StringWriter())
        {
            this.Layout.Format(stringWriter, loggingEvent);
            string logStr = stringWriter.ToString().Trim();
            this.TextEditor.Dispatcher.BeginInvoke(new Action(() =>
            {
                while (TextEditor.Text.Length > MaxShowLine)
                {
                    // The first newline at or after offset RecycleSize marks the cut, so roughly
                    // the first 20480 characters go per pass. start + 2 skips a two-character CRLF
                    // newline, and assigning Text replaces the whole document each pass.
                    var start = TextEditor.Text.IndexOf(Environment.NewLine, RecycleSize);
                    TextEditor.Text = TextEditor.Text.Substring(start + 2);
                }
                TextEditor.AppendText(logStr);
                TextEditor.AppendText(Environment.NewLine);

            }), DispatcherPriority.SystemIdle);
        }
    }

}
