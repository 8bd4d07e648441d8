/*
 * Launches WinMerge to compare two or three text files, each pane labeled with a caption. The
 * executable path is fixed once and checked for existence before each launch. The process is
 * started and not waited on. A missing tool only produces a trace warning and never throws.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace SCADA.CommonCtrl.WpfHelper
{
    public static class CompareHelper
    {
        /// <summary>
        /// On a 64-bit OS the path is the literal C:\Program Files. Otherwise it uses the
        /// ProgramFilesX86 special folder, which is the ordinary Program Files folder on a 32-bit
        /// system.
        /// </summary>
        static readonly string toolPath =
     $"{(Environment.Is64BitOperatingSystem ? @"C:\Program Files" : Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86))}\\WinMerge\\WinMergeU.exe";

        /// <summary>
        /// 比较两个文本文件
        /// </summary>
        /// <param name="leftDesc">左侧文本片段</param>
        /// <param name="leftFile">左侧文件</param>
        /// <param name="rightDesc">右侧文本片段</param>
        /// <param name="rightFile">右侧文件</param>
        public static void CompareFile(string leftDesc, string leftFile, string rightDesc, string rightFile)
        {
            if (File.Exists(toolPath))
            {
                Process p = new Process();
                p.StartInfo.FileName = toolPath;

                // /dl and /dr set the left and right pane captions, and the two file paths follow
                // last. The other switches control the window and its behavior, such as opening
                // the left side read-only.
                p.StartInfo.Arguments = " /s /e /x /ul /ur /wl /dl " + Quote(leftDesc) + " /dr " + Quote(rightDesc) + " " + Quote(leftFile) + " " + Quote(rightFile);
                p.Start();
            }
            else
            {
                Trace.TraceWarning($"{toolPath} 文件不存在");
            }
        }
        /// <summary>
        /// 比较三个文本文件
        /// </summary>
        /// <param name="leftDesc">左侧文本片段</param>
        /// <param name="leftFile">左侧文件</param>
        /// <param name="midDesc">中间文本片段</param>
        /// <param name="midFile">中间文件</param>
        /// <param name="rightDesc">右侧文本片段</param>
        /// <param name="rightFile">右侧文件</param>
        public static void CompreFile(string leftDesc, string leftFile, string midDesc, string midFile, string rightDesc, string rightFile)
        {
            if (File.Exists(toolPath))
            {
                Process p = new Process();
                p.StartInfo.FileName = toolPath;
                // Same switches as the two-file case, plus /dm for the middle caption. The files
                // are listed in left, middle, right order.
                p.StartInfo.Arguments = " /s /e /x /ul /ur /wl /dl " + Quote(leftDesc) + "  /dm " + Quote(midDesc) + " /dr " + Quote(rightDesc) + " " + Quote(leftFile) + " " + Quote(midFile) + " " + Quote(rightFile);
                p.Start();
            }
            else
            {
                Trace.TraceWarning($"{toolPath} 文件不存在");
            }
        }

        /// <summary>
        /// Removes embedded double quotes so a value cannot end the quoted argument early, then
        /// wraps it in quotes. Null becomes an empty quoted argument, so "a\"b" becomes "ab" in
        /// quotes.
        /// </summary>
        private static string Quote(string value)
        {
            return "\"" + (value ?? string.Empty).Replace("\"", string.Empty) + "\"";
        }
    }
}
