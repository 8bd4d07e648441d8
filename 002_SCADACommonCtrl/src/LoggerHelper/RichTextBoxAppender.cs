/*
 * A log4net appender that writes formatted events into a WPF RichTextBox, one paragraph per event,
 * colored by level. Append only queues the event and starts a one-shot 500 ms timer. When the
 * timer fires, a work item is posted to the box's dispatcher; it formats the batch with the
 * appender's layout, adds all paragraphs in one AddRange, and trims the document to a bounded
 * number of paragraphs. The view scrolls to the end unless the mouse is over the box.
 */
using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Repository.Hierarchy;
using log4net.Util;
using SCADA.CommonCtrl.Loggerhelper;
using SCADA.CommonLib.LoggerHelper;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace SCADA.CommonCtrl.LoggerHelper
{
    /// <summary>
    /// 配置信息是
    /// <layout type="log4net.Layout.PatternLayout">
    /// <param name="ConversionPattern" value="%date [%thread] %-5level %logger [%ndc] - %message%newline" />
    /// </layout>
    /// </summary>
    internal class RichTextBoxAppender : AppenderSkeleton
    {
        public RichTextBox RichTexBox { get; private set; }

        /// <summary>
        /// MaxShowLine limits how many queued events are rendered in one batch and sets the
        /// paragraph count kept after trimming.
        /// </summary>
        public readonly int MaxShowLine = 1000;
        private ConcurrentQueue<LoggingEvent> LogBuffer { get; set; } = new ConcurrentQueue<LoggingEvent>();

        private readonly System.Timers.Timer checkCountTime = new System.Timers.Timer(500);

        public RichTextBoxAppender(RichTextBox richTextBox)
        {
            RichTexBox = richTextBox;
            checkCountTime.Elapsed += CheckCountTime_Elapsed;
            // With AutoReset off, each start of the timer gives exactly one drain.
            checkCountTime.AutoReset = false;
        }

        private void CheckCountTime_Elapsed(object sender, ElapsedEventArgs e)
        {

            CheckLogCount();
        }

        protected override void Append(LoggingEvent loggingEvent)
        {
            LogBuffer.Enqueue(loggingEvent);

            if (!checkCountTime.Enabled)
            {
                checkCountTime.Enabled = true;
            }
        }

        private void CheckLogCount()
        {
            // The lock covers only posting the work item. BeginInvoke returns at once, so the
            // dequeue and document changes run later on the UI thread, outside the lock.
            lock (RichTexBox)
            {
                // Only exceptions from posting are caught here; exceptions thrown inside the
                // posted delegate are raised on the dispatcher.
                try
                {
                    RichTexBox.Dispatcher.BeginInvoke(() =>
                    {
                        List<Paragraph> paragraphs = new List<Paragraph>();
                        // If more than MaxShowLine events are waiting, the existing text is
                        // cleared first, since the batch alone fills the view.
                        if (LogBuffer.Count > MaxShowLine)
                        {
                            RichTexBox.Document.Blocks.Clear();
                        }
                        while (LogBuffer.TryDequeue(out LoggingEvent loggingEvent))
                        {
                            // Events are skipped while more than MaxShowLine remain after
                            // dequeuing. Example: with 1500 queued, the count left after the k-th
                            // dequeue is 1500−k, so 499 are dropped and the last 1001 are
                            // rendered.
                            if (LogBuffer.Count > MaxShowLine)
                            {
                                continue;
                            }
                            using StringWriter stringWriter = new StringWriter();
                            // The Layout has to be set before events arrive; LoggerEx sets it in
                            // LogFilterConfig.
                            this.Layout.Format(stringWriter, loggingEvent);
                            var paragraph = new Paragraph(new Run(stringWriter.ToString().Trim()));
                            // Levels compare by value: Error and above get red, Warn up to Error
                            // gets goldenrod, Debug and below get gray, and Info keeps the default
                            // colors.
                            if (loggingEvent.Level >= Level.Error)
                            {
                                paragraph.Background = Brushes.Red;
                                paragraph.Foreground = Brushes.White;
                            }
                            else if (loggingEvent.Level >= Level.Warn)
                            {
                                paragraph.Background = Brushes.Goldenrod;
                                paragraph.Foreground = Brushes.White;
                            }
                            else if (loggingEvent.Level <= Level.Debug)
                            {
                                paragraph.Foreground = Brushes.Gray;
                            }
                            paragraphs.Add(paragraph);
                        }
                        RichTexBox.Document.Blocks.AddRange(paragraphs);
                        // Trimming starts only above twice MaxShowLine and cuts back to
                        // MaxShowLine: with 2001 blocks, the 1001 oldest are removed and 1000
                        // remain.
                        if (RichTexBox.Document.Blocks.Count > 2 * MaxShowLine)
                        {
                            int deleteCount = RichTexBox.Document.Blocks.Count - MaxShowLine;
                            for (int i = 0; i < deleteCount; i++)
                            {
                                RichTexBox.Document.Blocks.Remove(RichTexBox.Document.Blocks.FirstBlock);
                            }
                        }

                        // Scrolling is skipped while the mouse is over the box, so the user can
                        // read earlier entries without being pulled to the bottom.
                        if (!RichTexBox.IsMouseOver)
                        {
                            RichTexBox.ScrollToEnd();
                        }
                    });
                }
                catch (Exception)
                {
                    // ignored
                }
            }
        }
    }
}
