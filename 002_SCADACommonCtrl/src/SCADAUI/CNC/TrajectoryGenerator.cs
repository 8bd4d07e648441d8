/*
 * Turns parsed G-code commands into a dense list of 3D points by interpolating straight moves and
 * circular arcs in the XY plane. Generate walks the commands in order and carries each target
 * forward as the start of the next move. It hands each motion to GenerateLinePoints or
 * GenerateArcPoints and appends their points.
 */
using System;
using System.Collections.Generic;

namespace SCADA.CommonCtrl.SCADAUI.CNC
{
    // 轨迹生成器
    public class TrajectoryGenerator
    {
        /// <summary>
        /// Splits each linear move into 50 steps, which gives 51 points including both ends.
        /// </summary>
        private const int InterpolationPrecision = 50; // 直线插值等分数

        public List<TrajectoryPoint> Generate(List<GCodeCommand> commands)
        {
            List<TrajectoryPoint> trajectoryPoints = new List<TrajectoryPoint>();
            // The path starts at the origin (0, 0, 0) before the first command.
            TrajectoryPoint currentPoint = new TrajectoryPoint();

            // A command passes only if it begins with G and its first number is 3 or less. G01 and
            // G02 are kept, while G04 or G90 are skipped and leave currentPoint where it was.
            foreach (var cmd in commands)
            {
                // 仅处理运动指令
                if (string.IsNullOrEmpty(cmd.GCode) || !cmd.GCode.StartsWith("G") ||
                    !int.TryParse(System.Text.RegularExpressions.Regex.Match(cmd.GCode, @"(?<=G)\d+").Value, out int gCodeNum)
                    || gCodeNum > 3)
                    continue;

                // 读取目标点（缺失坐标用当前点补齐）
                double x = cmd.AxisValues.ContainsKey("X") ? cmd.AxisValues["X"] : currentPoint.X;
                double y = cmd.AxisValues.ContainsKey("Y") ? cmd.AxisValues["Y"] : currentPoint.Y;
                double z = cmd.AxisValues.ContainsKey("Z") ? cmd.AxisValues["Z"] : currentPoint.Z;
                TrajectoryPoint targetPoint = new TrajectoryPoint
                {
                    X = x, Y = y, Z = z,
                    CommandLine = cmd.LineNumber, GCode = cmd.GCode
                };

                // 区分直线(G01/G00)和圆弧(G02/G03)
                if (cmd.GCodeIndex == 0 || cmd.GCodeIndex == 1)
                {
                    // The branch tests GCodeIndex, not the number parsed above. Another index adds
                    // no points but still updates currentPoint.
                    var linePoints = GenerateLinePoints(currentPoint, targetPoint);
                    trajectoryPoints.AddRange(linePoints);
                }
                else if (cmd.GCodeIndex == 2 || cmd.GCodeIndex == 3)
                {
                    // 读取圆心偏移量I（X方向）、J（Y方向）
                    double i = cmd.AxisValues.ContainsKey("I") ? cmd.AxisValues["I"] : 0.0;
                    double j = cmd.AxisValues.ContainsKey("J") ? cmd.AxisValues["J"] : 0.0;
                    // GCodeIndex 2 is treated as clockwise and 3 as counter-clockwise.
                    var arcPoints = GenerateArcPoints(currentPoint, targetPoint, i, j, cmd.GCodeIndex == 2);
                    trajectoryPoints.AddRange(arcPoints);
                }
                // G04(暂停指令不处理)
                currentPoint = targetPoint;
            }
            return trajectoryPoints;
        }
        // 直线插值（赋值增加LineNumber/GCode）
        private List<TrajectoryPoint> GenerateLinePoints(TrajectoryPoint start, TrajectoryPoint end)
        {
            var points = new List<TrajectoryPoint>();
            // A zero-length move adds only its end point instead of 51 identical ones.
            if (start.X == end.X && start.Y == end.Y && start.Z == end.Z)
            {
                points.Add(end);
                return points;
            }
            // The points include t = 0, so each segment repeats the previous segment's last point.
            // From (0,0,0) to (10,0,0), x runs 0, 0.2, ... up to 10.
            for (int i = 0; i <= InterpolationPrecision; i++)
            {
                double t = i / (double)InterpolationPrecision;
                points.Add(new TrajectoryPoint
                {
                    X = start.X + (end.X - start.X) * t,
                    Y = start.Y + (end.Y - start.Y) * t,
                    Z = start.Z + (end.Z - start.Z) * t,
                    CommandLine = end.CommandLine,
                    GCode = end.GCode
                });
            }
            return points;
        }

        // 圆弧插值（赋值增加LineNumber/GCode）
        private List<TrajectoryPoint> GenerateArcPoints(TrajectoryPoint start, TrajectoryPoint end, double i, double j, bool isClockwise)
        {
            var points = new List<TrajectoryPoint>();
            double centerX = start.X + i;
            double centerY = start.Y + j;
            double radius = Math.Sqrt(Math.Pow(start.X - centerX, 2) + Math.Pow(start.Y - centerY, 2));
            // Atan2 gives angles in (-π, π]. For example, start (10, 0) with I = -10 gives center
            // (0, 0) and start angle 0.
            double startAngle = Math.Atan2(start.Y - centerY, start.X - centerX);
            double endAngle = Math.Atan2(end.Y - centerY, end.X - centerX);

            // 角度校准（顺/逆时针）
            if (isClockwise)
            {
                // Forces a negative sweep: an end at (0, 10), angle π/2, becomes -3π/2, a 270°
                // clockwise arc. Counter-clockwise keeps π/2, a 90° arc.
                if (endAngle > startAngle) endAngle -= 2 * Math.PI;
            }
            else
            {
                if (endAngle < startAngle) endAngle += 2 * Math.PI;
            }
            // 归一化360度圆弧
            double angleStep = (endAngle - startAngle) / 150;
            // Equal start and end angles mean a full circle, so the sweep is set to ±2π.
            if (endAngle == startAngle)
            {
                endAngle = startAngle + (isClockwise ? -2 : 2) * Math.PI;
                angleStep = (endAngle - startAngle) / 150;
            }

            // Every arc yields 151 points whatever its length, with Z interpolated linearly across
            // them.
            for (int a = 0; a <= 150; a++)
            {
                double angle = startAngle + angleStep * a;
                points.Add(new TrajectoryPoint
                {
                    X = centerX + radius * Math.Cos(angle),
                    Y = centerY + radius * Math.Sin(angle),
                    Z = start.Z + (end.Z - start.Z) * a / 150.0,
                    CommandLine = end.CommandLine,
                    GCode = end.GCode
                });
            }
            return points;
        }
    }
}
