/*
 * Plain data types for login, password reset, avatar caching, third-party auth replies and a prize
 * wheel. LoginAccountSave stamps the login time, and for WeChat or QQ logins copies the current
 * SDKInfo profile into its nested ThirdLoginData, so SDKInfo must be filled before it is built.
 * The other types hold only what their constructors receive or what callers set.
 */
using System;

/// <summary>本地保存的登录方式（PlayerPrefs 中的 JSON）</summary>
public class LoginAccountSave
{
    public int loginTime;
    public AccountLoginType loginType;
    public string account;
    public string password;
    /// <summary>
    /// Allocated up front, so account-password saves also carry an empty ThirdLoginData.
    /// </summary>
    public ThirdLoginData thirdLoginData = new ThirdLoginData();

    /// <summary>
    /// Leaves loginTime at 0 and the strings null, for code that builds the object field by field,
    /// such as a JSON mapper.
    /// </summary>
    public LoginAccountSave()
    {
    }

    public LoginAccountSave(AccountLoginType loginType, string account, string password)
    {
        // Seconds since the Unix epoch in UTC, cast to int.
        loginTime = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        this.loginType = loginType;
        this.account = account;
        this.password = password;
        // Only WeChat and QQ logins copy profile data: token, nickname, openID, icon, gender,
        // country and unionid. SDKInfo's expires, province and city are not kept.
        if (loginType == AccountLoginType.LOGIN_WECHAT || loginType == AccountLoginType.LOGIN_QQ)
        {
            thirdLoginData.token = SDKInfo.token;
            thirdLoginData.nickname = SDKInfo.nickname;
            thirdLoginData.openID = SDKInfo.openID;
            thirdLoginData.icon = SDKInfo.icon;
            thirdLoginData.gender = SDKInfo.gender;
            thirdLoginData.country = SDKInfo.country;
            thirdLoginData.unionid = SDKInfo.unionid;
        }
    }

    /// <summary>第三方登录得到的资料</summary>
    public class ThirdLoginData
    {
        public string token;
        public string nickname;
        public string openID;
        public string icon;
        public string gender;
        public string country;
        public string unionid;
    }
}

/// <summary>短信验证通过的手机号与验证码，及随后输入的新密码</summary>
public class ShortCodeInfo
{
    public string phone;
    public string code;
    /// <summary>
    /// The constructor sets only phone and code; the three password fields stay null until the
    /// caller sets them.
    /// </summary>
    public string showPwd;
    public string md5Pwd;
    public string confirmMd5Pwd;

    public ShortCodeInfo(string phone, string code)
    {
        this.phone = phone;
        this.code = code;
    }
}

/// <summary>缓存的头像</summary>
public class LoadImgInfo
{
    public int userId;
    public UnityEngine.Sprite imgSp;
    public int createTime;

    public LoadImgInfo(int userId, UnityEngine.Sprite imgSp)
    {
        this.userId = userId;
        this.imgSp = imgSp;
        // Records when the sprite entered the cache, in UTC Unix seconds.
        createTime = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }
}

/// <summary>通讯录联系人</summary>
public class PhoneContacts
{
    public string phone;
}

public class QQData
{
    public string token;
}

public class WechatData
{
    public string token;
    public string openID;
    public string unionID;
}

public class QQWebAuthData
{
    public string openid;
    public string unionid;
}

public class QQWebAuthError
{
    public string error;
    public string error_description;
}

/// <summary>转盘的一格</summary>
public class LuckItem
{
    public string info;
    public float endRotateVec;
    public float amount;
    public int rate;
    public int angle;

    /// <summary>
    /// amount, rate and angle stay 0 until they are set after construction.
    /// </summary>
    public LuckItem(float endRotateVec, string info)
    {
        this.endRotateVec = endRotateVec;
        this.info = info;
    }
}

/// <summary>转盘中奖记录</summary>
public class LuckRecordItem
{
    public string name;
    public string prize;
    public int userId;
    public string time;
    public float amount;
    public string headUrl;

    /// <summary>
    /// userId, time, amount and headUrl keep their defaults until set by the caller.
    /// </summary>
    public LuckRecordItem(string name, string prize)
    {
        this.name = name;
        this.prize = prize;
    }
}
