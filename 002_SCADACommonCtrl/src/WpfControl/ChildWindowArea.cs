/*
 * Declares the ways a group of child windows can be closed, and the contract that child window
 * content implements to be closed and to report closing.
 */
using SCADA.CommonCtrl.Wpf;
using System;
using System.Drawing.Text;

namespace SCADA.CommonCtrl.WpfControl
{
    public enum ChildCloseModel
    {
        CloseMe,
        CloseLeft,
        CloseRight,
        CloseAll,
        CLoseAllButMe,
    }

    /// <summary>
    /// Both actions are read-write properties, so any holder of the interface can replace them.
    /// </summary>
    public interface IChildWindowContent
    {
        /// <summary>
        /// 关闭窗口的反馈动作
        /// </summary>
        Action CloseCallBack { get; set; }

        /// <summary>
        /// 退出窗口
        /// </summary>
        /// <returns></returns>
        bool Close();

        /// <summary>
        /// 窗口确定关闭
        /// </summary>
        Action OnOkClose { get; set; }
    }
}
