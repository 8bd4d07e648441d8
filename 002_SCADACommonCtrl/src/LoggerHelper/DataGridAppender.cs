/*
 * A log4net appender that shows logging events as rows in a WPF DataGrid. Append only puts the
 * event in a concurrent queue and starts a one-shot 500 ms timer, so logging threads never touch
 * the UI. When the timer fires, the queue is drained on the grid's dispatcher thread into an
 * ObservableCollection that is bound as the grid's ItemsSource. The collection is trimmed so that
 * it stays bounded.
 */
using log4net.Appender;
using log4net.Core;
using log4net.Repository.Hierarchy;
using log4net.Util;
using SCADA.CommonLib.LoggerHelper;
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Timers;
using System.Windows.Controls;
using System.Windows.Threading;

/*
 * 命名空间是：LoggerHelper
 * 目标是：将log4net的日志记录数据，反向输出到界面。
 * 方法是：编写一个appender的子类，输出日志。
*/
namespace SCADA.CommonCtrl.LoggerHelper
{
    /// <summary>
    /// 配置信息是 
    /// <layout type="log4net.Layout.PatternLayout">
    /// <param name="ConversionPattern" value="%date [%thread] %-5level %logger [%ndc] - %message%newline" />
    /// </layout>
    /// 设计是： 后台循环，将log4net的日志记录数据，添加到小表中
    /// </summary>
    internal class DataGridAppender : AppenderSkeleton
    {
        private DataGrid dataGrid;

        protected override void Append(LoggingEvent loggingEvent)
        {
            LogBuffer.Enqueue(loggingEvent);
            // The timer does not auto-reset, so it stays enabled until it fires once, and events
            // arriving in the meantime join the same batch.
            if (!checkCountTime.Enabled)
            {
                checkCountTime.Enabled = true;
            }
        }

        /// <summary>
        /// 历史日志
        /// </summary>
        private ObservableCollection<LogEntry> HistoryLogs { get; set; } = new ObservableCollection<LogEntry>();

        private ConcurrentQueue<LoggingEvent> LogBuffer { get; set; } = new ConcurrentQueue<LoggingEvent>();

        /// <summary>
        /// The 500 ms interval is the longest delay before a queued event shows up in the grid.
        /// </summary>
        private readonly System.Timers.Timer checkCountTime = new System.Timers.Timer(500);

        public DataGridAppender(DataGrid grid)
        {
            dataGrid = grid;
            // The grid binds to the collection itself, so later Add and RemoveAt calls reach the
            // grid through change notifications; these calls must run on the UI thread, which is
            // why draining is marshalled to the dispatcher.
            dataGrid.SetBinding(DataGrid.ItemsSourceProperty, new System.Windows.Data.Binding() { Source = HistoryLogs });
            checkCountTime.Elapsed += CheckCountTime_Elapsed;
            checkCountTime.AutoReset = false;
        }
        private void CheckCountTime_Elapsed(object sender, ElapsedEventArgs e)
        {
            CheckLogCount();
        }

        private void CheckLogCount()
        {
            // Any exception from the dispatcher or from the drain is discarded, so the timer
            // thread keeps running.
            try
            {
                var ui = dataGrid.Dispatcher;
                // Once the dispatcher has started shutting down it can no longer run work, so the
                // queued events are left where they are.
                if (ui.HasShutdownStarted)
                {
                    return;
                }
                if (ui.CheckAccess())
                {
                    AppendLog();
                }
                else
                {
                    // Invoke blocks the timer thread until the drain has finished on the UI
                    // thread.
                    ui.Invoke(() =>
                    {
                        AppendLog();
                    });
                }

            }
            catch (Exception)
            {
                // ignored
            }
        }

        private void AppendLog()
        {
            // Trimming happens before the new rows are added. Above 5000 rows, the oldest are
            // removed until 4000 remain: with 5001 rows, 1001 are removed from the front. The
            // batch that follows can take the count past 5000 again until the next drain.
            if (HistoryLogs.Count > 5000)
            {
                while (HistoryLogs.Count > 4000)
                {
                    HistoryLogs.RemoveAt(0);
                }
            }
            // The loop keeps going until the queue is empty, so it also takes events enqueued
            // while it runs.
            while (LogBuffer.TryDequeue(out var loggingEvent))
            {
                HistoryLogs.Add(new LogEntry
                {
                    /*记录生成日志的时间   */
                    DateTime = loggingEvent.TimeStamp,
                    /*记录引发方法调用的线程标识 */
                    Thread = loggingEvent.ThreadName,
                    /*级别*/
                    Type = $"{loggingEvent.Level}",
                    /*记录与日志事件关联的消息 */
                    Description = loggingEvent.RenderedMessage,
                    /*记录应用域的名称  */
                    Source = loggingEvent.Domain,
                    /*获取创建LoggingEvent时使用的Logger的名称 */
                    LoggerName = loggingEvent.LoggerName,
                    /*获取调用日志的原始方法名  */
                    MethodName = loggingEvent.LocationInformation.MethodName,
                });
            }
        }
    }
}
