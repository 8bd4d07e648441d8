/*
 * Static entry points that send log4net output to WPF controls: a DataGrid, a RichTextBox, a
 * TextBlock or an AvalonEdit editor. Each setup path creates an appender for the control, sets its
 * filters and pattern layout, and registers it with log4net through BasicConfigurator. The
 * RichTextBox, TextBlock and AvalonEdit paths also record the appender in a dictionary keyed by
 * the control, so RemoveLogContainer can close it later. With a logger name, an appender accepts
 * only that logger's events; without one, it filters by a minimum level. The CreatLogger overloads
 * attach a control and then return a logger from the shared Logger helper.
 */
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using log4net.Filter;
using log4net.Layout;
using SCADA.CommonCtrl.LoggerHelper;
using SCADA.CommonLib.LoggerHelper;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml;

namespace SCADA.CommonCtrl.Loggerhelper;

public static class LoggerEx
{
    /// <summary>
    /// Keyed by the control instance. TryAdd leaves an existing entry in place, so only the first
    /// appender registered for a control is tracked for removal.
    /// </summary>
    private static ConcurrentDictionary<object, AppenderSkeleton> appnderManage = new ConcurrentDictionary<object, AppenderSkeleton>();

    /// <summary>
    /// Routed commands for the RichTextBox context menu; the same gestures are also added as
    /// InputBindings when the menu is built.
    /// </summary>
    private static RoutedUICommand DeleteAll { get; } = new RoutedUICommand(
        "DeleteAll",
        "DeleteAll",
        typeof(RichTextBox),
        new InputGestureCollection { new KeyGesture(Key.D, ModifierKeys.Control) }
    );

    private static RoutedUICommand OpenLogPath { get; } = new RoutedUICommand(
        "OpenLogPath",
        "OpenLogPath",
        typeof(RichTextBox),
        new InputGestureCollection { new KeyGesture(Key.O, ModifierKeys.Alt | ModifierKeys.Control) }
    );

    private static RoutedUICommand OpenLog { get; } = new RoutedUICommand(
        "OpenLog",
        "OpenLog",
        typeof(RichTextBox),
        new InputGestureCollection { new KeyGesture(Key.O, ModifierKeys.Control) }
    );

    /// <summary>
    /// 初始化数据响应绑定
    /// </summary>
    /// <param name="logName"></param>
    /// <param name="dataGrid"></param>
    /// <returns></returns>
    public static ILog CreatLogger(string logName, DataGrid dataGrid)
    {
        // A null grid skips the output setup, but the named logger is still returned.
        if (dataGrid != null)
        {
            // Because a name is passed, only the name filter decides what is shown; the Info level
            // only picks the non-error layout.
            LoadDataGridAppender(dataGrid, Level.Info, logName);
        }

        return Logger.CreateLogger(logName);
    }

    /// <summary>
    /// 加载DataGird
    /// </summary>
    /// <param name="dataGrid"></param>
    /// <param name="level"></param>
    /// <param name="logName"></param>
    private static void LoadDataGridAppender(DataGrid dataGrid, Level level, string? logName = null)
    {
        // This appender is not added to the dictionary, so RemoveLogContainer cannot detach it.
        DataGridAppender gridAppender = new DataGridAppender(dataGrid);
        LogFilterConfig(level, logName, gridAppender);
    }

    public static void PutToRichTextBox(RichTextBox richTextBox, string? logName = null)
    {
        LoadRichTextBoxAppender(richTextBox, Level.Info, logName);
    }

    /// <summary>
    /// 加载输出框-用于显示文本
    /// </summary>
    /// <param name="text"></param>
    /// <param name="logName"></param>
    public static void PutToTextBlock(TextBlock text, string logName)
    {
        LoadTextViewAppender(text, new TextBlockAppender(text), Level.Info, logName);
    }

    /// <summary>
    /// 加载输出框
    /// </summary>
    /// <param name="textEditor"></param>
    /// <param name="logName"></param>
    public static void PutToAvalonEdit(ICSharpCode.AvalonEdit.TextEditor textEditor, string? logName = null)
    {
        LoadAvalonEditAppender(textEditor, Level.Info, logName);
    }

    /// <summary>
    /// 加载输出框
    /// </summary>
    /// <param name="container"></param>
    /// <param name="textAppender"></param>
    /// <param name="level"></param>
    /// <param name="logName"></param>
    private static void LoadTextViewAppender(object container,
        AppenderSkeleton textAppender, Level level, string? logName = null)
    {
        // Unlike LogFilterConfig, this path always installs the name filter and never falls back
        // to a level filter.
        appnderManage.TryAdd(container, textAppender);
        DenyAllFilter denyAllFilter = new DenyAllFilter();

        LoggerMatchFilter loggerMatchFilter = new LoggerMatchFilter
        {
            AcceptOnMatch = true, LoggerToMatch = logName
        };

        PatternLayout patternLayout = new PatternLayout();
        // Both patterns show month-day and time with no year or level; the Error variant only
        // drops the space after the full-width colon.
        if (level == Level.Error)
        {
            patternLayout.ConversionPattern = "%date{MM-dd HH:mm:ss}：%message";
        }
        else
        {
            patternLayout.ConversionPattern = "%date{MM-dd HH:mm:ss}： %message";
        }

        // Filters run in the order they are added. Events whose logger name starts with logName
        // are accepted, and everything else falls through to DenyAllFilter and is dropped;
        // reversing the order would deny every event.
        textAppender.AddFilter(loggerMatchFilter);
        textAppender.AddFilter(denyAllFilter);
        // ActivateOptions parses ConversionPattern, and the appender is activated only after its
        // layout and filters are set.
        patternLayout.ActivateOptions();
        textAppender.Layout = patternLayout;
        textAppender.ActivateOptions();
        // BasicConfigurator.Configure attaches the appender to the root logger, so it sees events
        // from every logger and relies on its own filters to select them.
        BasicConfigurator.Configure(textAppender);
    }

    /// <summary>
    /// 清除日志输出容器
    /// </summary>
    /// <param name="container"></param>
    /// <returns></returns>
    public static void RemoveLogContainer(object container)
    {
        // An unknown container is ignored; only an appender tracked for this container is closed.
        if (appnderManage.TryRemove(container, out AppenderSkeleton? textAppender))
        {
            textAppender.Close();
        }
    }

    /// <summary>
    /// 加载富文本框
    /// </summary>
    /// <param name="richTextBox"></param>
    /// <param name="level"></param>
    /// <param name="logName"></param>
    private static void LoadRichTextBoxAppender(RichTextBox richTextBox,
        Level level, string? logName = null)
    {
        RichTextBoxAppender richTextBoxAppender = new RichTextBoxAppender(richTextBox);
        // The appender is recorded before it is configured, so RemoveLogContainer can close it.
        appnderManage.TryAdd(richTextBox, richTextBoxAppender);
        richTextBox.Document.LineHeight = 1.0;
        richTextBox.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
        richTextBox.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
        LogFilterConfig(level, logName, richTextBoxAppender);

        // Menu items and bindings are added only if no existing context-menu item already uses
        // DeleteAll, so setting up the same box again does not duplicate them.
        if (richTextBox.ContextMenu == null ||
            richTextBox.ContextMenu.Items.OfType<MenuItem>().Any(t => t.Command == DeleteAll) == false)
        {
            MenuItem menuItem = new MenuItem
            {
                Header = "全部清除"
            };
            menuItem.Command = DeleteAll;
            if (richTextBox.ContextMenu == null)
            {
                richTextBox.ContextMenu = new ContextMenu();
            }

            richTextBox.ContextMenu.Items.Add(menuItem);
            // Clearing removes every paragraph already shown; the appender keeps queuing, so new
            // events still appear.
            richTextBox.CommandBindings.Add(new CommandBinding(DeleteAll,
                (s, e) => { richTextBox.Document.Blocks.Clear(); }, (s, e) => { e.CanExecute = true; }));
            richTextBox.InputBindings.Add(new InputBinding(DeleteAll,
                new KeyGesture(Key.D, ModifierKeys.Control)));

            MenuItem menuItem1 = new MenuItem
            {
                Header = "打开日志"
            };
            menuItem1.Command = OpenLog;
            richTextBox.ContextMenu.Items.Add(menuItem1);
            richTextBox.CommandBindings.Add(new CommandBinding(OpenLog,
                (s, e) =>
                {
                    // The command looks for a FileAppender on the root logger whose file ends with
                    // INFO.txt and does nothing if there is none; any failure to start the
                    // external editor is swallowed.
                    string path = ((log4net.Repository.Hierarchy.Hierarchy)LogManager.GetRepository()).Root.Appenders.OfType<FileAppender>().FirstOrDefault(t =>
                        t.File.EndsWith("INFO.txt"))?.File;
                    if (path == null) return;
                    try
                    {
                        System.Diagnostics.Process.Start("notepad++", "\"" + path + "\"");
                    }
                    catch (Exception)
                    {
                    }
                }, (s, e) => { e.CanExecute = true; }));

            richTextBox.InputBindings.Add(new InputBinding(OpenLog,
                new KeyGesture(Key.O, ModifierKeys.Control)));

            MenuItem menuItem2 = new MenuItem
            {
                Header = "打开日志目录"
            };
            menuItem2.Command = OpenLogPath;
            richTextBox.ContextMenu.Items.Add(menuItem2);
            // The folder is the application base directory with LOG appended directly, since
            // BaseDirectory normally ends with a separator.
            richTextBox.CommandBindings.Add(new CommandBinding(OpenLogPath,
                (s, e) => { System.Diagnostics.Process.Start(AppDomain.CurrentDomain?.BaseDirectory + "LOG"); },
                (s, e) => { e.CanExecute = true; }));

            richTextBox.InputBindings.Add(new InputBinding(OpenLogPath,
                new KeyGesture(Key.O, ModifierKeys.Alt | ModifierKeys.Control)));
        }
    }

    private static void LoadAvalonEditAppender(ICSharpCode.AvalonEdit.TextEditor logEditor,
        Level level, string? logName = null)
    {
        // If the embedded .xshd resource is missing, the method returns quietly and the editor
        // gets no appender.
        using (Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream("SCADA.CommonCtrl.Loggerhelper.Log.xshd"))
        {
            if (s == null) return;
            try
            {
                ICSharpCode.AvalonEdit.Highlighting.IHighlightingDefinition highlightingDefinition;
                using (XmlTextReader reader = new XmlTextReader(s))
                {
                    highlightingDefinition =
                        ICSharpCode.AvalonEdit.Highlighting.Xshd.HighlightingLoader.Load(reader,
                            ICSharpCode.AvalonEdit.Highlighting.HighlightingManager.Instance);
                }

                // The definition is registered globally under a fixed name with a .log extension,
                // and it is also set directly on this editor.
                ICSharpCode.AvalonEdit.Highlighting.HighlightingManager.Instance.RegisterHighlighting("CustomLanguage",
                    new[] { ".log" }, highlightingDefinition);

                logEditor.SyntaxHighlighting = highlightingDefinition;

                TextEditorAppender textEditorAppender = new TextEditorAppender(logEditor);

                // The appender is recorded before filter setup, so a later exception can still
                // leave it tracked without it being attached to log4net.
                appnderManage.TryAdd(logEditor, textEditorAppender);

                logEditor.ShowLineNumbers = true;
                ICSharpCode.AvalonEdit.Search.SearchPanel.Install(logEditor);
                LogFilterConfig(level, logName, textEditorAppender);
            }
            catch (Exception ex)
            {
                // Failures are written only to trace output; no exception reaches the caller.
                Trace.TraceError($"{ex}");
            }
        }
    }

    /// <summary>
    /// With a logger name, the match-then-deny filter pair limits output to that logger; without
    /// one, a minimum-level filter is used. Both branches then activate the appender and attach it
    /// to the root logger.
    /// </summary>
    private static void LogFilterConfig(Level level, string? logName, AppenderSkeleton richTextBoxAppender)
    {
        if (!string.IsNullOrEmpty(logName))
        {
            DenyAllFilter denyAllFilter = new DenyAllFilter();

            LoggerMatchFilter loggerMatchFilter = new LoggerMatchFilter
            {
                AcceptOnMatch = true, LoggerToMatch = logName
            };

            // CreatePatternLayout has already activated the layout.
            PatternLayout patternLayout = LoggerEx.CreatePatternLayout(level);

            richTextBoxAppender.AddFilter(loggerMatchFilter);
            richTextBoxAppender.AddFilter(denyAllFilter);
            richTextBoxAppender.Layout = patternLayout;
        }
        else
        {
            LevelRangeFilter logFilter = new LevelRangeFilter();
            if (level == Level.Error)
            {
                // 错误日志异常时 追踪问题代码行所以选择显示Warn
                logFilter.LevelMin = Level.Warn;
            }
            else
            {
                // With All as the minimum and no maximum set, every event passes.
                logFilter.LevelMin = Level.All;
            }

            PatternLayout patternLayout = LoggerEx.CreatePatternLayout(level);

            richTextBoxAppender.AddFilter(logFilter);
            patternLayout.ActivateOptions();
            richTextBoxAppender.Layout = patternLayout;
        }

        richTextBoxAppender.ActivateOptions();
        BasicConfigurator.Configure(richTextBoxAppender);
    }

    /// <summary>
    /// 故障日志
    /// </summary>
    /// <returns></returns>
    private static PatternLayout CreatePatternLayout(Level level)
    {
        PatternLayout patternLayout = new PatternLayout();
        // The Error layout adds the source file (%F) and line (%L) on a second line, which makes
        // log4net gather caller location information for each event.
        if (level == Level.Error)
        {
            patternLayout.ConversionPattern =
                "%date{yyyy-MM-dd HH:mm:ss.fff} %-5level %logger [%thread] %message\r\nfile:%F, line:%L %n";
        }
        else
        {
            // The trailing spaces and newline are trimmed by the text appenders before display.
            patternLayout.ConversionPattern =
                @"%date{yyyy-MM-dd HH:mm:ss.fff} %-5level %logger [%thread] %message  %newline";
        }

        patternLayout.ActivateOptions();
        return patternLayout;
    }

    /// <summary>
    /// No logger name is passed, so the box shows events from every logger at any level, not only
    /// from the returned logger.
    /// </summary>
    public static ILog CreatLogger(Type logType, RichTextBox richTextBox)
    {
        if (richTextBox != null)
        {
            LoadRichTextBoxAppender(richTextBox, Level.Info);
        }

        return Logger.CreateLogger(logType);
    }

    /// <summary>
    /// A non-empty name limits the box to events from loggers whose name starts with logName.
    /// </summary>
    public static ILog CreatLogger(string logName, RichTextBox richTextBox)
    {
        if (richTextBox != null)
        {
            LoadRichTextBoxAppender(richTextBox, Level.Info, logName);
        }

        return Logger.CreateLogger(logName);
    }
}
