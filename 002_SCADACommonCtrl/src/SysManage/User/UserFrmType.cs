/*
 * Two user-module form kinds: UserLog is 0 and PasswordRevise is 1.
 */
namespace SysManage.User
{
    /// <summary>
    /// 用户模块功能窗体类型
    /// </summary>
    public enum UserFrmType
    {
        UserLog,
        PasswordRevise
    }
}
