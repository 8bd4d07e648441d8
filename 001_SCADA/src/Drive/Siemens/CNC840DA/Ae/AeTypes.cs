/*
 * OPC Alarms & Events types the browser and the list wrappers use, valued as the OPC AE enums
 * (OPC_SIMPLE_EVENT..OPC_ALL_EVENTS, OPCAE_BROWSE_UP..TO, OPC_AREA/OPC_SOURCE).
 */
using System;

namespace SCADA.Drive.Siemens.CNC840DA.Ae
{
    /// <summary>
    /// 事件属性
    /// </summary>
    public class Attribute
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public Type DataType { get; set; }
    }

    /// <summary>
    /// 事件类别
    /// </summary>
    public class Category
    {
        public int ID { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// 事件类型
    /// </summary>
    [Flags]
    public enum EventType
    {
        Simple = 0x01,
        Tracking = 0x02,
        Condition = 0x04,
        All = 0x07
    }

    /// <summary>
    /// 区域浏览方向,与 OPCAEBROWSEDIRECTION 取值一致
    /// </summary>
    public enum BrowseDirection
    {
        Up = 1,
        Down = 2,
        To = 3
    }

    /// <summary>
    /// 浏览节点类型,与 OPCAEBROWSETYPE 取值一致
    /// </summary>
    public enum BrowseFilterType
    {
        Area = 1,
        Source = 2
    }

    /// <summary>
    /// 浏览得到的区域或事件源
    /// </summary>
    public class BrowseElement
    {
        public string Name { get; set; }
        public BrowseFilterType NodeType { get; set; }
    }
}
