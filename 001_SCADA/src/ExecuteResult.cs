/*
 * A success flag with an optional error object, plus a generic form that carries a return value.
 * Implicit conversions let code return a plain bool or T and test a result directly in an if.
 */
namespace SCADA
{
    /// <summary>
    /// 异步执行结果的类型
    /// </summary>
    /// <typeparam name="T">执行结果的类型</typeparam>
    public class ExecuteResult<T> : ExecuteResult
    {
        public ExecuteResult() { }

        public ExecuteResult(T returnValue) { ReturnValue = returnValue; }

        /// <summary>
        /// 异步返回值
        /// </summary>
        public T ReturnValue { get; set; }

        /// <summary>
        /// 允许用返回结果类型到结果类型T的隐式转换。
        /// </summary>
        public static implicit operator T(ExecuteResult<T> result)
        {
            // A null result converts to default(T) rather than throwing.
            if (result == null)
                return default(T);
            else
                return result.ReturnValue;
        }

        /// <summary>
        /// 允许结果类型T到结果类型的隐式转换。
        /// </summary>
        public static implicit operator ExecuteResult<T>(T returnValue)
        {
            // Only null marks failure, so for value types such as int every value, 0 included,
            // gives IsSucceed true.
            if (returnValue == null)
                return new ExecuteResult<T>()
                {
                    IsSucceed = false,
                    ReturnValue = default(T)
                };
            else
                return new ExecuteResult<T>()
                {
                    IsSucceed = true,
                    ReturnValue = returnValue
                };
        }
    }

    /// <summary>
    /// 异步执行结果的类型
    /// </summary>
    public class ExecuteResult
    {
        /// <summary>
        /// 返回执行是否成功的状态。
        /// </summary>
        public bool IsSucceed { get; set; }
        /// <summary>
        /// 额外的错误反馈类型。
        /// </summary>
        public object ErrorMessage { get; set; }


        /// <summary>
        /// 允许用结果类型到bool类型的隐式转换。
        /// </summary>
        public static implicit operator bool(ExecuteResult result)
        {
            // Because ExecuteResult<T> derives from this class, this conversion also tests a typed
            // result for success.
            return result.IsSucceed;
        }

        /// <summary>
        /// 允许bool类型到bool结果类型的隐式转换。
        /// </summary>
        public static implicit operator ExecuteResult(bool value)
        {
            // ErrorMessage stays null in the created result.
            return new ExecuteResult()
            {
                IsSucceed = value
            };
        }
    }
}
