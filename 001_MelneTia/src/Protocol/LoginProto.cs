/*
 * Login and account messages. They cover registration (100/0), login (101/1), pushed notices under
 * 103 for resource changes, broadcasts, system notices and config changes, and a local
 * ConnectSuccess with no body. Most are fixed layouts left to NetMessage. LoginResponse adds
 * trimmed string copies of four char arrays after reading. LogonNotifyNotice carries a
 * variable-length body whose length comes from the sizeCount field that precedes it.
 */
using MySocket;
using System;

/// <summary>注册/登录请求（byFastRegister 为登录方式）</summary>
[MessageId(100, 0)]
public class LogonRequestRegister : NetMessage
{
    public byte byFastRegister;
    public byte byStatus;
    public byte byFromPhone;
    public byte bySex;
    public int iUserID;
    public char[] szAccount = new char[32];
    public char[] szPswd = new char[32];
    public char[] authCode = new char[32];
    public char[] szHeadUrl = new char[128];
    public char[] szAccountInfo = new char[64];
}

[MessageId(100, 0)]
public class LogonResponseRegister : NetMessage
{
    public int userID;
    public char[] szToken = new char[32];
}

[MessageId(101, 1)]
public class LoginRequest : NetMessage
{
    public char[] machineCode = new char[64];
    public int userID;
    public char[] token = new char[32];
    public char[] versions = new char[24];
    public byte byPlatformType;
}

/// <summary>登录成功后的玩家信息；字符串字段由对应的字符数组读出</summary>
[MessageId(101, 1)]
public class LoginResponse : NetMessage
{
    public int userId;
    public char[] nickName = new char[32];
    public char[] headURL = new char[128];
    public char[] phone = new char[32];
    public long money;
    public int jewels;
    public char[] realName = new char[32];
    public char[] payPassWord = new char[64];
    public char[] logonPassWord = new char[64];
    public int iPower;
    public int iGroupID;
    [NonSerialized] public string name;
    [NonSerialized] public string trueName;
    [NonSerialized] public string payPwd;
    [NonSerialized] public string logonPwd;

    public override void Read(ByteBuffer buffer)
    {
        base.Read(buffer);
        // The strings are built right after base.Read, with trailing '\0' padding dropped. For
        // example, a 32-char nickName holding 5 letters gives a 5-char name. Later edits to the
        // arrays do not update these strings.
        name = new string(nickName).TrimEnd('\0');
        trueName = new string(realName).TrimEnd('\0');
        payPwd = new string(payPassWord).TrimEnd('\0');
        logonPwd = new string(logonPassWord).TrimEnd('\0');
    }
}

/// <summary>资源变化：resourceType 1 金币 2 积分，value 为新值</summary>
[MessageId(103, 5)]
public class LogonNotifyResourceChange : NetMessage
{
    public int resourceType;
    public long value;
    public int reason;
}

/// <summary>广播（103/17 多雷广告、103/18 红包中奖公告），msgData 为 JSON</summary>
[MessageId(103, 18)]
public class LogonBroadcastMsg : NetMessage
{
    public char[] msgData = new char[512];
}

/// <summary>系统公告：标题后是内容长度，再是该长度的内容</summary>
[MessageId(103, 2)]
public class LogonNotifyNotice : NetMessage
{
    public int interval;
    public int times;
    public int type;
    public char[] tile = new char[24];
    public int sizeCount;
    [NonSerialized] public char[] content;
    [NonSerialized] public string contentStr;

    public override void Read(ByteBuffer buffer)
    {
        base.Read(buffer);
        // sizeCount was set by base.Read, so exactly that many chars are read here as the body.
        content = buffer.ReadChars(sizeCount);
        contentStr = new string(content).TrimEnd('\0');
    }

    public override void Write(ByteBuffer buffer)
    {
        base.Write(buffer);
        // The body is padded with '\0' or cut to sizeCount, so it always matches the length field.
        // For example, 10 chars with sizeCount 4 writes the first 4. Null content writes sizeCount
        // zero chars.
        char[] chars = content ?? new char[0];
        Array.Resize(ref chars, sizeCount);
        buffer.WriteChars(chars);
    }
}

/// <summary>配置更改：1 群发红包场次 2 福利红包</summary>
[MessageId(103, 19)]
public class LogonNotifyConfigChanged : NetMessage
{
    public int configType;
}

/// <summary>连接成功（1/3，本地消息，无消息体）</summary>
[MessageId(1, 3)]
public class ConnectSuccess : NetMessage
{
}
