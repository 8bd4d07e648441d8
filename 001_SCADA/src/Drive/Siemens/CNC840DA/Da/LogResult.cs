/*
 * Appends one timestamped line per call to a per-day text file in the folder of the running
 * assembly. BuildLogLine prefixes the time from LogFileEntryDateTime, and LogFileName sets the
 * file name, so one day's calls share a file. One lock serializes writes, and any failure is
 * swallowed and shown only as a false result.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;

namespace SCADA.Drive.Siemens.CNC840DA.Da
{
    /// <summary>
    /// Class to log calls from driver
    /// </summary>
    public class LogResult
    {
        /// <summary>
        /// Function to write log
        /// </summary>
        /// <param name="LogMessage"></param>
        /// <returns></returns>
        public bool WriteLog(string LogMessage)
        {
            // Initialize
            bool Result = false;

            // Assembly dll path
            string LogPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            DateTime CurrentDateTime = DateTime.Now;

            string Nowit = CurrentDateTime.ToString();

            // Try to create log directory if needed
            CheckCreateLogDirectory(LogPath);

            // Line to log
            string LineToLog = BuildLogLine(CurrentDateTime, LogMessage);

            // Build final path + name
            LogPath += "\\Log_" + LogFileName(DateTime.Now) + ".txt";

            // Locking on the type object keeps threads holding different LogResult instances from
            // writing the same file at once.
            lock (typeof(LogResult))
            {
                StreamWriter StreamLog = null;

                try
                {
                    // Open stream
                    StreamLog = new StreamWriter(LogPath, true);
                    // Append mode creates the file if it is missing and keeps earlier lines of the
                    // day.
                    StreamLog.WriteLine(LineToLog);
                    //Set the return value.
                    Result = true;
                }
                catch
                {
                    // Trap any exception and ignore it!
                }
                finally
                {
                    if (StreamLog != null)
                    {
                        // Closing in finally releases the file handle even when WriteLine throws,
                        // so later calls can open the file.
                        StreamLog.Close();
                    }
                }
            }

            // False means the line was not written; the caller never gets an exception.
            return Result;
        }

        /// <summary>
        /// Function to create Log directory if not exists
        /// </summary>
        /// <param name="LogPath"></param>
        /// <returns></returns>
        private bool CheckCreateLogDirectory(string LogPath)
        {
            // Initialize
            bool Result = false;

            DirectoryInfo di = new DirectoryInfo(LogPath);
            // Directory exists?
            if (di.Exists == true)
            {
                Result = true;
            }
            else
            {
                try
                {
                    // Try to create it
                    Directory.CreateDirectory(LogPath);
                    Result = true;
                }
                catch
                {
                    // Error - not logging will be available
                }
            }
            // True when the directory already existed or was created.
            return Result;
        }

        /// <summary>
        /// Function to create log line to store
        /// </summary>
        /// <param name="CurrentDateTime"></param>
        /// <param name="LogMessage"></param>
        /// <returns></returns>
        private string BuildLogLine(DateTime CurrentDateTime, string LogMessage)
        {
            StringBuilder LogLine = new StringBuilder();
            LogLine.Append(LogFileEntryDateTime(CurrentDateTime));
            LogLine.Append(" \t");
            LogLine.Append(LogMessage);

            return LogLine.ToString();
        }

        /// <summary>
        /// Log file datetime
        /// </summary>
        /// <param name="CurrentDateTime"></param>
        /// <returns></returns>
        public string LogFileEntryDateTime(DateTime CurrentDateTime)
        {
            // The 24-hour HH keeps afternoon entries distinct from morning ones, e.g. 14:07:09
            // rather than 02:07:09.
            return CurrentDateTime.ToString("dd-MM-yyyy HH:mm:ss");
        }

        /// <summary>
        /// Log file name
        /// </summary>
        /// <param name="CurrentDateTime"></param>
        /// <returns></returns>
        private string LogFileName(DateTime CurrentDateTime)
        {
            // Only day, month and year are used, so each day gets its own Log_dd_MM_yyyy.txt file.
            return CurrentDateTime.ToString("dd_MM_yyyy");
        }
    }
}
