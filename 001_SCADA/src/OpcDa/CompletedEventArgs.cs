using System;
using OPC.Data.Struct;

namespace SCADA.OpcDa
{
    /// <summary>
    /// 组消息
    /// </summary>
    public class CompleteEventArgs : EventArgs
    {
        /// <summary>
        /// 当前组客户端标记
        /// </summary>
        public int GroupClientId { get; set; }

        /// <summary>
        /// 当前事务标记
        /// </summary>
        public int TranscationId { get; set; }

        public CompleteEventArgs( int groupClientId,  int transcationId)
        {
            GroupClientId = groupClientId;
            TranscationId = transcationId;
        }
    }

    /// <summary>
    /// 数据更改通知
    /// </summary>
    public class DataChangeEventArgs : CompleteEventArgs
    {
       /// <summary>
        /// 质量
        /// </summary>
        public int Quality { get; set; }

        /// <summary>
        /// 错误码
        /// </summary>
        public int Error { get; set; }

        /// <summary>
        /// 数据值
        /// </summary>
        public OPCItemValue[] Values { get; set; }

        /// <summary>
        /// 数据变化通知事件参数构造函数
        /// </summary>
        /// <param name="groupId">分组客户端标记</param>
        /// <param name="transactionId">当前处理事务事件ID</param>
        /// <param name="quality">质量</param>
        /// <param name="error">错误代码</param>
        /// <param name="values">读取到的数据项</param>
        public DataChangeEventArgs(int groupId,  int transactionId,
                                   int quality, int error, OPCItemValue[] values):base(groupId,transactionId)
        {
            Quality = quality;
            Error = error;
            Values = values;
        }
    }

    /// <summary>
    /// 写操作完成通知参数
    /// </summary>
    public class WriteCompleteEventArgs : CompleteEventArgs
    {

        /// <summary>
        /// 错误码
        /// </summary>
        public int Error { get; set; }

        /// <summary>
        /// 写操作结果集
        /// </summary>
        public System.Collections.Generic.Dictionary<int, int> Results { get; set; }

        /// <summary>
        /// 异步写操作完成回调通知事件参数构造
        /// </summary>
        /// <param name="groupId">分组客户端ID</param>
        /// <param name="transactionId">事务ID</param>
        /// <param name="error">错误提示</param>
        /// <param name="results">执行结果</param>
        public WriteCompleteEventArgs(int groupId, int transactionId,
                                      int error, System.Collections.Generic.Dictionary<int, int> results):base(groupId,transactionId)
        {
            Error = error;
            Results = results;
        }
    }
}
