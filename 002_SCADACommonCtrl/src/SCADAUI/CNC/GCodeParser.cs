/*
 * Turns G-code program text into a list of GCodeCommand records, one per meaningful line, each
 * with its line number, first G word, feed rate and axis words. Parse runs the line loop and owns
 * two pieces of state that ParseSingleLine reads and writes: the current distance mode (G90 or
 * G91) and the last known value of each axis. Parse resets both at the start of every call, so
 * each program is parsed from G90 with an empty axis table. Lines must be handled in program
 * order, because incremental values are built on the lines before them.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace SCADA.CommonCtrl.SCADAUI.CNC
{
    public class GCodeCommand
    {
        public string GCode { get; set; }
        public Dictionary<string, double> AxisValues { get; set; }
        public int LineNumber { get; set; }
        public double? FeedRate { get; set; }
        public bool IsGCode { get; set; }
        public int GCodeIndex { get; set; }

        public GCodeCommand() { AxisValues = new Dictionary<string, double>(); }
    }

    public class GCodeParser
    {
        private string _currentModalGCode = "G90";
        /// <summary>
        /// Latest value per axis letter, which Parse updates after every returned command; G91 axis
        /// words are added to these values.
        /// </summary>
        private Dictionary<string, double> _lastAxisValues = new Dictionary<string, double>();

        public List<GCodeCommand> Parse(string gCodeText)
        {
            List<GCodeCommand> commands = new List<GCodeCommand>();
            // 每次解析整段程序：模态与上次坐标从 G90、原点重新开始
            _currentModalGCode = "G90";
            _lastAxisValues.Clear();
            string[] lines = gCodeText.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);
            int lineNum = 0;
            // Last command whose first G word is G0 to G3; axis-only lines that follow it inherit
            // its code.
            GCodeCommand lastGCommand = null;

            foreach (string line in lines)
            {
                lineNum++;
                string cleanLine = line.Trim();
                // Skipped lines are still counted, so LineNumber matches the line in the text
                // unless an N word overrides it.
                if (string.IsNullOrEmpty(cleanLine) || cleanLine.StartsWith("//") || cleanLine.StartsWith(";")) continue;

                var cmd = ParseSingleLine(cleanLine, lineNum, lastGCommand);
                if (cmd != null && cmd.IsGCode && cmd.GCodeIndex < 4)
                {
                    lastGCommand = cmd;
                }
                
                if (cmd != null)
                {
                    commands.Add(cmd);
                    // Stores the values after conversion: under G90 "G01 X10" leaves X at 10, and
                    // after a "G91" line, "G01 X5" gives 15.
                    foreach (var kv in cmd.AxisValues)
                    {
                        if (_lastAxisValues.ContainsKey(kv.Key)) _lastAxisValues[kv.Key] = kv.Value;
                        else _lastAxisValues.Add(kv.Key, kv.Value);
                    }
                }
            }
            return commands;
        }

        private GCodeCommand ParseSingleLine(string line, int lineNumber, GCodeCommand lastGCommand)
        {
            var cmd = new GCodeCommand { LineNumber = lineNumber };

            // 1. 提取行号 N (如果存在)
            var nMatch = Regex.Match(line, @"N(\d+)");
            if (nMatch.Success) cmd.LineNumber = int.Parse(nMatch.Groups[1].Value);

            // 2. 提取 G指令
            var gMatches = Regex.Matches(line, @"G(\d+)");
            if (gMatches.Count > 0)
            {
                cmd.IsGCode = true;
                // Only the first G word counts, so a line like "G91 G01 X5" is recorded as G91
                // with index 91 and does not become lastGCommand.
                cmd.GCode = "G" + gMatches[0].Groups[1].Value;
                cmd.GCodeIndex = int.Parse(gMatches[0].Groups[1].Value);
                
                if (cmd.GCode == "G90" || cmd.GCode == "G91")
                {
                    _currentModalGCode = cmd.GCode;
                }
            }

            // 3. 提取进给速度 F
            var fMatch = Regex.Match(line, @"F([-+]?\d*\.?\d+)");
            if (fMatch.Success) cmd.FeedRate = double.Parse(fMatch.Groups[1].Value);

            // 4. 提取运动轴 X, Y, Z, A, B, C, I, J
            var axisMatches = Regex.Matches(line, @"([XYZABCIJ])([-+]?\d*\.?\d+)");
            foreach (Match m in axisMatches)
            {
                string axis = m.Groups[1].Value;
                double val = double.Parse(m.Groups[2].Value);
                
                // 增量模式（I、J 本就是相对起点的圆心偏移，不累加）
                if (_currentModalGCode == "G91" && axis != "I" && axis != "J" && _lastAxisValues.ContainsKey(axis))
                {
                    val = _lastAxisValues[axis] + val;
                }
                cmd.AxisValues[axis] = val;
            }
            
            // 识别辅助指令 M
            var mMatch = Regex.Match(line, @"M(\d+)");
            
            // 如果这一行既没有G指令，也没有F、M指令，且之前 G00~G03 有效，本行可能是参数补充行
            if (gMatches.Count == 0 && !fMatch.Success && !mMatch.Success && lastGCommand != null && cmd.AxisValues.Count > 0)
            {
                cmd.GCode = lastGCommand.GCode;
                cmd.IsGCode = lastGCommand.IsGCode;
                cmd.GCodeIndex = lastGCommand.GCodeIndex;
            }

            // A line with no G code and no axis word, such as "M03" or "F100" alone, returns null
            // and Parse drops it.
            if (string.IsNullOrEmpty(cmd.GCode) && cmd.AxisValues.Count == 0) return null;
            return cmd;
        }
    }
}
