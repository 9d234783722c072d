/// <summary>
/// Numbering differs from LogonType: WeChat is 3 here but 2 there.
/// </summary>
public enum AccountLoginType
{
    /// <summary>
    ///  未登录
    /// </summary>
    LOGIN_NONE = 0,

    /// <summary>
    /// 用户名登录
    /// </summary>
    LOGIN_ACCOUNT = 1,

    /// <summary>
    /// 手机登录
    /// </summary>
    LOGIN_PHONE = 2,

    /// <summary>
    /// 微信登录
    /// </summary>
    LOGIN_WECHAT = 3,

    /// <summary>
    /// qq登录
    /// </summary>
    LOGIN_QQ = 4,
}
