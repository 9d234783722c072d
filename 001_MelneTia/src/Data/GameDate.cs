/*
 * Process-wide static state: the logged-in user and session flags, and the third-party login
 * profile with a gender-to-code mapping. Also shared enums, and a lazily built holder for the game
 * server address read from AppConst.Settings. Static fields are shared by every caller and start
 * at their type defaults.
 */
using UnityEngine;

/// <summary>
/// 运行时的全局数据
/// </summary>
public static class GameDate
{
    public static int userId;
    public static char[] token;
    /// <summary>
    /// 账号密码登录（非三方）
    /// </summary>
    public static bool normalLogin;
    /// <summary>
    /// 三方登录是微信（否则QQ）
    /// </summary>
    public static bool wxLogin;
    /// <summary>
    /// 被另一台设备登录顶号
    /// </summary>
    public static bool isLoginOnOther;
    public static bool isforbigChatToFriend;
    public static int mainHeart;
    public static int gameHeart;
    public static Sprite iconDefault;
}

/// <summary>
/// 三方登录得到的用户信息
/// </summary>
public static class SDKInfo
{
    public static string token;
    public static string expires;
    public static string openID;
    public static string unionid;
    public static string nickname;
    public static string icon;
    public static string gender;
    public static string province;
    public static string city;
    public static string country;

    /// <summary>
    /// 性别：1男 2女 0未知（微信给 1/2，QQ给 男/女）
    /// </summary>
    public static int GetSex()
    {
        switch (gender)
        {
            // A null gender, like any text not listed, falls through to 0.
            case "1":
            case "男":
                return 1;
            case "2":
            case "女":
                return 2;
            default:
                return 0;
        }
    }
}

/// <summary>
/// CommonTool.GetLocalCatchDir uses CatchType names as folder names, and TargetType values match
/// the targettype byte in LogonSendChatMsgReq.
/// </summary>
public class EnumManager
{
    /// <summary>
    /// 地区弹窗：只选地址，或全部显示
    /// </summary>
    public enum DirType { OnlyShowDir, ShowAll }

    public enum MenueType { OnlyShowMenue, OnlyShowShare }

    /// <summary>
    /// 本地缓存目录
    /// </summary>
    public enum CatchType { All, Chat, Sprit }

    /// <summary>
    /// 聊天对象
    /// </summary>
    public enum TargetType { Friend = 0, Crowd = 1 }
}

public class GameConfigInfo
{
    public string ip;
    public int port;
}

/// <summary>
/// 游戏服务器地址，读自配置文件
/// </summary>
public class GameConfigDataMode
{
    private static GameConfigDataMode instance;

    /// <summary>
    /// The holder is built on the first call, so AppConst.Settings must already hold gameHost and
    /// gamePort by then. Later changes to Settings are not seen.
    /// </summary>
    public static GameConfigDataMode GetInstance()
    {
        if (instance == null)
        {
            instance = new GameConfigDataMode();
        }
        return instance;
    }

    public GameConfigInfo currentGame;

    private GameConfigDataMode()
    {
        currentGame = new GameConfigInfo();
        currentGame.ip = Framework.AppConst.Settings["gameHost"].ToString();
        // The explicit cast needs gamePort to be stored as an integer.
        currentGame.port = (int)Framework.AppConst.Settings["gamePort"];
    }
}
