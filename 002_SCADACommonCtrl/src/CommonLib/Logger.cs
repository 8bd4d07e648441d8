/*
 * SCADA.CommonLib.LoggerHelper members that 002's log appenders call: the row a DataGrid shows for
 * a log event, and the logger factory over log4net.
 */
using System;
using log4net;

namespace SCADA.CommonLib.LoggerHelper
{
    /// <summary>One log event as a DataGrid row.</summary>
    public class LogEntry
    {
        public DateTime DateTime { get; set; }
        public string Thread { get; set; }
        public string Type { get; set; }
        public string Description { get; set; }
        public string Source { get; set; }
        public string LoggerName { get; set; }
        public string MethodName { get; set; }
    }

    public static class Logger
    {
        /// <summary>The log4net logger of that name in this library's repository, where LoggerEx adds its appenders.</summary>
        public static ILog CreateLogger(string logName) => LogManager.GetLogger(typeof(Logger).Assembly, logName);

        public static ILog CreateLogger(Type logType) => LogManager.GetLogger(typeof(Logger).Assembly, logType.FullName);
    }
}
