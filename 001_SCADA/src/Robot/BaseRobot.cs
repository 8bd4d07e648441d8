/*
 * Provides a robot base device that pre-registers twelve listen registers: an angle and a torque
 * for each of joints J1 to J6, each shown as a double with an annotation. Subclasses fill these
 * registers while scanning. Writes are refused by returning false, and ReadNReg passes straight
 * through to BaseDevice.
 */
using System;
using System.Collections.Generic;
using SCADA;
using SCADA.Drive;
using SCADA.Comm;
using SCADA.Attr;
using SCADA.Robot;
namespace SCADA.Robot
{
    /// <summary>
    /// 机器人基类
    /// </summary>
    public abstract class BaseRobot:BaseDevice
    {
        /// <summary>
        /// Each constant serves as both the ListenReg key and the RegName. Rokae builds the same
        /// keys by text, as "J{n}Angle" and "J{n}Torque", so renaming a constant breaks those
        /// lookups.
        /// </summary>
        internal const string J1Angle= "J1Angle";
        internal const string J2Angle= "J2Angle";
        internal const string J3Angle= "J3Angle";
        internal const string J4Angle= "J4Angle";
        internal const string J5Angle= "J5Angle";
        internal const string J6Angle= "J6Angle";

        /// <summary>
        /// The torque names follow the same "J{n}Torque" pattern that subclasses rebuild with
        /// string interpolation.
        /// </summary>
        internal const string J1Torque = "J1Torque";
        internal const string J2Torque = "J2Torque";
        internal const string J3Torque = "J3Torque";
        internal const string J4Torque = "J4Torque";
        internal const string J5Torque = "J5Torque";
        internal const string J6Torque = "J6Torque";
        /// <summary>
        /// 机器人设备写入 保持带反馈状态字暂不开放
        /// </summary>
        /// <param name="regName"></param>
        /// <param name="params"></param>
        /// <returns></returns>
        public override ExecuteResult<bool> WriteReg(string regName, params int[] @params)
        {
            // Robot registers are read-only here: every write reports false without touching the
            // channel.
            return false;
        }
        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so each name is registered once per instance.
        /// All twelve registers use the Double view type and an empty unit.
        /// </summary>
        protected BaseRobot(IComm comm)
        {
            Comm = comm;
            ListenReg.Add(J1Angle, new RegInfo() { Comment = new RegAnnotation() { ViewType = RegViewType.Double, Unit = "", Annotation = "J1角度" }, RegName= J1Angle});
            ListenReg.Add(J2Angle, new RegInfo() { Comment = new RegAnnotation() { ViewType = RegViewType.Double, Unit = "", Annotation = "J2角度" }, RegName = J2Angle });
            ListenReg.Add(J3Angle, new RegInfo() { Comment = new RegAnnotation() { ViewType = RegViewType.Double, Unit = "", Annotation = "J3角度" }, RegName = J3Angle });
            ListenReg.Add(J4Angle, new RegInfo() { Comment = new RegAnnotation() { ViewType = RegViewType.Double, Unit = "", Annotation = "J4角度" }, RegName = J4Angle });
            ListenReg.Add(J5Angle, new RegInfo() { Comment = new RegAnnotation() { ViewType = RegViewType.Double, Unit = "", Annotation = "J5角度" }, RegName = J5Angle });
            ListenReg.Add(J6Angle, new RegInfo() { Comment = new RegAnnotation() { ViewType = RegViewType.Double, Unit = "", Annotation = "J6角度" }, RegName = J6Angle });
            ListenReg.Add(J1Torque, new RegInfo() { Comment = new RegAnnotation() { ViewType = RegViewType.Double, Unit = "", Annotation = "J1力矩" }, RegName= J1Torque });
            ListenReg.Add(J2Torque, new RegInfo() { Comment = new RegAnnotation() { ViewType = RegViewType.Double, Unit = "", Annotation = "J2力矩" }, RegName= J2Torque });
            ListenReg.Add(J3Torque, new RegInfo() { Comment = new RegAnnotation() { ViewType = RegViewType.Double, Unit = "", Annotation = "J3力矩" }, RegName= J3Torque });
            ListenReg.Add(J4Torque, new RegInfo() { Comment = new RegAnnotation() { ViewType = RegViewType.Double, Unit = "", Annotation = "J4力矩" }, RegName= J4Torque });
            ListenReg.Add(J5Torque, new RegInfo() { Comment = new RegAnnotation() { ViewType = RegViewType.Double, Unit = "", Annotation = "J5力矩" }, RegName= J5Torque });
            ListenReg.Add(J6Torque, new RegInfo() { Comment = new RegAnnotation() { ViewType = RegViewType.Double, Unit = "", Annotation = "J6力矩" }, RegName= J6Torque });
        }


        /// <summary>
        /// 一次读取一组状态字带返回值
        /// </summary>
        /// <param name="regName">一个或者多个状态字</param>
        /// <param name="length">组长度</param>
        /// <returns>一组状态字的返回值</returns>
        public override Dictionary<string, RegInfo> ReadNReg(string regName, int length = 1)
        {
            // Kept as an override only to forward to BaseDevice unchanged.
            return base.ReadNReg(regName, length);
        }
    }
}
