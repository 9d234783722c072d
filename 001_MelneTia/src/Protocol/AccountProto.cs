/*
 * Account messages for password, real-name, nickname and avatar changes, password checks,
 * brokerage records and session entry. Each request shares its MessageId with its response class;
 * only GetByteBuffer reads the attribute, when sending, so it does not limit which replies a class
 * parses. Every char[] here is a fixed UTF-8 byte field, so a length-32 field holds at most 32
 * bytes, which means fewer characters when they take several bytes.
 */
using MySocket;

[MessageId(104, 18)]
public class ModifLogonPw : NetMessage
{
    public char[] szLogonPw = new char[32];
}

[MessageId(104, 18)]
public class ModifLogonPwRes : NetMessage
{
    public bool bSuccess;
}

[MessageId(104, 19)]
public class ModifPayPw : NetMessage
{
    public char[] szPayPw = new char[32];
    public char[] phone = new char[32];
    public char[] authCode = new char[32];
}

[MessageId(104, 19)]
public class ModifPayPwRes : NetMessage
{
    public bool bSuccess;
}

/// <summary>验证密码：iType 1 登录密码 2 支付密码</summary>
[MessageId(104, 20)]
public class VerifyPassword : NetMessage
{
    public int iType;
    public char[] szOldPw = new char[32];
}

[MessageId(104, 20)]
public class VerifyPasswordRes : NetMessage
{
    public bool bSuccess;
    public int iType;
}

/// <summary>实时返佣记录（104/21），endflag 为条数</summary>
[MessageId(104, 21)]
public class LogonGetCurrBrokerageReq : NetMessage
{
    public int startflag;
    public int endflag;
}

/// <summary>隔天返佣记录（104/22）</summary>
[MessageId(104, 22)]
public class LogonGetDaysBrokerageReq : NetMessage
{
    public int startflag;
    public int endflag;
}

/// <summary>返佣记录回应（104/21 与 104/22），info 为记录数组的 JSON</summary>
[MessageId(104, 21)]
public class LogonGetBrokerageResp : NetMessage
{
    public int infoCount;
    public int amount;
    /// <summary>
    /// This field is fixed at 4096 bytes, so the body is 4104 bytes whatever the record count, and
    /// JSON longer than 4096 bytes does not fit.
    /// </summary>
    public char[] info = new char[4096];
}

[MessageId(104, 23)]
public class ModifUserRealName : NetMessage
{
    public char[] realName = new char[32];
}

[MessageId(104, 23)]
public class ModifUserRealNameRes : NetMessage
{
    public bool bSuccess;
    public char[] realName = new char[32];
}

/// <summary>iType 1 改昵称 2 改头像</summary>
[MessageId(104, 24)]
public class ModifUserNickNameHeadUrl : NetMessage
{
    public int iType;
    public char[] nickName = new char[32];
    /// <summary>
    /// The body is 4 + 32 + 128 = 164 bytes.
    /// </summary>
    public char[] headUrl = new char[128];
}

[MessageId(104, 24)]
public class ModifUserNickNameHeadUrlRes : NetMessage
{
    public bool bSuccess;
    public char[] nickName = new char[32];
    public char[] headUrl = new char[128];
}

/// <summary>进入场次（SessionID 为 0 时离开）</summary>
[MessageId(104, 25)]
public class LogonEnterSession : NetMessage
{
    public int GroupID;
    public int SessionID;
}
