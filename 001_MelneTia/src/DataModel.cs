/// <summary>
/// Starts at 1 with no zero member, so default(BankRecordType) matches no named record type.
/// </summary>
public enum BankRecordType
{   /// <summary>
    /// 充值记录
    /// </summary>
    RECHARGE = 1,

    /// <summary>
    /// 赠送记录
    /// </summary>
    TRANSFER = 2,

    /// <summary>
    /// 提现记录
    /// </summary>
    CASHMONEY = 3,

    /// <summary>
    /// 负盈利记录
    /// </summary>
    BALANCE = 4,
}
/// <summary>
/// Values are implicit, 0 to 6 in declaration order; inserting or reordering members shifts every
/// later number, e.g. RedPacketFuLi is 6.
/// </summary>
public enum CHAT_Content
{
    /// <summary>
    /// 文字
    /// </summary>
    Word = 0,

    /// <summary>
    /// 语音
    /// </summary>
    Audio,

    /// <summary>
    /// 照片
    /// </summary>
    Image,

    /// <summary>
    /// 红包
    /// </summary>
    RedPacket,

    /// <summary>
    /// 转账
    /// </summary>
    Transfer,

    /// <summary>
    /// 已经收取转账
    /// </summary>
    TransferHadGet,

    /// <summary>
    /// 福利红包
    /// </summary>
    RedPacketFuLi
}
/// <summary>
/// Person (0) is also the value an unset field holds.
/// </summary>
public enum CHAT_TYPE
{
    /// <summary> 
    /// 个人单聊
    /// </summary>
    Person = 0,

    /// <summary>
    /// 群聊
    /// </summary>
    Crowd = 1
}
/// <summary>
/// Each non-zero value is a separate bit, so 0x03 would carry both; without [Flags], ToString does
/// not name such combinations.
/// </summary>
public enum ConfigChangedType
{
    Config_None = 0x00,   //  数据改变
    Config_RedSession = 0x01,   //  红包控制开关
    Config_GroupFuLiRed = 0x02,   //  群组福利红包
}
/// <summary>
/// Implicit values 0, 1, 2; DISMISS_TYPE_DEFAULT is also what an unset field holds.
/// </summary>
public enum DismissType
{
    /// <summary>
    /// 解散类型：退出
    /// </summary>
    DISMISS_TYPE_DEFAULT,

    /// <summary>
    /// 解散类型：同意 
    /// </summary>
    DISMISS_TYPE_AGREE,

    /// <summary>
    /// 解散类型：不同意
    /// </summary>
    DISMISS_TYPE_DISAGREE
}
public enum FlyType
{
    Fly_Down2Up = 0,
    Fly_Down2UpScale = 1,
    Fly_Scale = 2
}
/// <summary>
/// Values rise with rank: Common 1, Manager 2, Master 3; 0 marks an error and is the default.
/// </summary>
public enum GroupPower
{
    Power_Error = 0,
    Power_Common = 1,     //  普通群员

    Power_Manager = 2,     //  管理员

    Power_Master = 3,     //  群主

}
/// <summary>
/// Implicit values 0, 1, 2; Hint_None is the default.
/// </summary>
public enum HintType
{
    Hint_None,
    Hint_Yes,       //  只有是
    Hint_YesAndNo,  //  是和否
}
public enum LogonStatus
{
    LOGON_REGISTER = 0x00,
    LOGON_LOGIN = 0x01,
}
/// <summary>
/// Codes run 0 to 6 without gaps; the hex and decimal literals belong to one numbering.
/// </summary>
public enum LogonType
{
    /// <summary>
    /// 快速登录
    /// </summary>
    LOGON_QUICK = 0x00,

    /// <summary>
    /// 普通登录 
    /// </summary>
    LOGON_NORMAL = 0x01,

    /// <summary>
    /// 微信登录
    /// </summary>
    LOGON_WEICHAT = 2,

    /// <summary>
    /// QQ登录
    /// </summary>
    LOGON_QQ = 3,

    /// <summary>
    /// 手机登录
    /// </summary>
    LOGON_TEL_PHONE = 4,

    /// <summary>
    /// 极简化账户登录
    /// </summary>
    LOGON_ACCOUNT = 5,

    /// <summary>
    /// 重置密码
    /// </summary>
    LOGON_NR = 6

}
/// <summary>
/// Codes start at 1; zero has no name here.
/// </summary>
public enum MSG_ASS_LOADER_REQ_Desk
{ //开始结束

    //请求解散一局游戏
    MSG_ASS_LOADER_REQ_DESKDISSMISS = 0x01,

    //用户响应解散请求
    MSG_ASS_LOADER_ANSWER_DESKDISMISS = 0x02,
}
/// <summary>
/// COUNT is one past the last code, 0x02; a new code goes before it and COUNT moves up.
/// </summary>
public enum MSG_ASS_LOGON_DESK_SUB : uint
{

    NONE = 0x00,

    MSG_ASS_LOGON_BUY_DESK = 0x01,

    MSG_ASS_LOGON_ENTER_DESK = 0x02,

    COUNT = 0x03
}
/// <summary>
/// No NONE member; codes run 1 to 6, so zero is not a bank operation here.
/// </summary>
public enum MSG_Bank_SUB : uint
{
    /// <summary>
    /// 存钱
    /// </summary>
    MSG_ASS_LOGON_BANK_SAVE_MONEY = 0x01,

    /// <summary>
    /// 取钱
    /// </summary>
    MSG_ASS_LOGON_BANK_TAKE_MONEY = 0x02,

    /// <summary>
    /// 转账
    /// </summary>
    MSG_ASS_LOGON_BANK_TRANSFER = 0x03,

    /// <summary>
    /// 设置保险柜密码
    /// </summary>
    MSG_ASS_LOGON_BANK_SETPASSWD = 0x04,

    /// <summary>
    /// 修改保险柜密码
    /// </summary>
    MSG_ASS_LOGON_BANK_RESETPASSWD = 0x05,

    /// <summary>
    /// 保险柜记录
    /// </summary>
    MSG_ASS_LOGON_BANK_RECORD = 0x06,
}
/// <summary>
/// Main command codes. Lobby commands run 0x64 to 0x6e (100 to 110) and desk commands 0x1f4 to
/// 0x1fc (500 to 508); each value must match the server's.
/// </summary>
public enum MSG_CMD : uint
{

    /// <summary>
    /// 未知消息
    /// </summary>
    NONE = 0x00,

    /// <summary>
    /// 连接服务器
    /// </summary>
    MDM_CONNECT = 0x01,


    /// <summary>
    /// 注册
    /// </summary>
    MSG_MAIN_REGISTER_REQUST = 0x64,

    /// <summary>
    /// 登录
    /// </summary>
    MSG_MAIN_LOGON_REQUST = 0x65,

    /// <summary>
    /// 登录房间
    /// </summary>
    MSG_ASS_LOGON_DESK = 0x66,

    /// <summary>
    /// 登录通知
    /// </summary>
    MSG_MAIN_LOGON_NOTIFY = 0x67,

    /// <summary>
    /// 其他登录操作
    /// </summary>
    MSG_MAIN_LOGON_OTHER = 0x68,

    /// <summary>
    /// 银行操作
    /// </summary>
    MSG_MAIN_LOGON_BANK = 0x69,

    /// <summary>
    /// 好友模块
    /// </summary>
    MSG_MAIN_FRIEND = 0x6a,

    /// <summary>
    /// 好友分组
    /// </summary>
    MSG_MAIN_LOGON_FRIENDSGROUP = 0x6b,

    /// <summary>
    /// 好友分组通知
    /// </summary>
    MSG_MAIN_FRIENDSGROUP_NOTIFY = 0x6c,

    /// <summary>
    /// 聊天消息
    /// </summary>
    MSG_MAIN_LOGON_MSG_CHAT = 0x6d,

    /// <summary>
    /// 红包
    /// </summary>
    MSG_MAIN_LOGON_LUCKY_MONEY = 0x6e,

    /// <summary>
    /// 桌子消息模块
    /// </summary>
    MSG_MAIN_LOADER_LOGON = 0x01f4,

    /// <summary>
    /// 游戏界面动作 指1.玩家控制游戏进程 2和UI界面交互
    /// </summary>
    MSG_MAIN_LOADER_ACTION = 0x01f5,

    /// <summary>
    /// 游戏界面
    /// </summary>
    MSG_MAIN_LOADER_FRAME = 0x01f6,

    /// <summary>
    /// 游戏过程
    /// </summary>
    MSG_MAIN_LOADER_GAME = 0x01f7,

    /// <summary>
    /// 桌子解散
    /// </summary>
    MSG_MAIN_LOADER_DESKDISSMISS = 0x01f8,

    /// <summary>
    /// 桌子状态通知
    /// </summary>
    MSG_MAIN_LOADER_NOTIFY = 0x01f9,

    /// <summary>
    /// 桌子相关通知
    /// </summary>
    MSG_MAIN_LOADER_NOTIFY_USER = 0x01fA,

    /// <summary>
    /// 语音聊天
    /// </summary>
    MSG_MAIN_LOADER_VOICEANDTALK = 0x01fB,

    /// <summary>
    /// 资源改变
    /// </summary>
    MSG_MAIN_LOADER_RESOURCE_CHANGE = 0x01fC,

    /// <summary>
    /// One past the highest code (509), not the number of members.
    /// </summary>
    COUNT = 0x01fd,
}
/// <summary>
/// Codes are sparse: 0x02 and 0x04 to 0x65 have no name.
/// </summary>
public enum MSG_CONNECT_SUB : uint
{
    /// <summary>
    /// 无信息
    /// </summary>
    NONE = 0x00,

    /// <summary>
    /// UDG网络测试
    /// </summary>
    ASS_NET_TEST = 0x01,

    /// <summary>
    /// 连接成功
    /// </summary>
    ASS_CONNECT_SUCCESS = 0x03,

    /// <summary>
    /// 连接异常
    /// </summary>
    ASS_CONNECT_EXCEPTION = 0x66,

    /// <summary>
    /// 断开
    /// </summary>
    ASS_CONNECT_DISCONNECT = 0x67,

    /// <summary>
    /// One past the highest code, 0x67; because of the gaps it is not a member count.
    /// </summary>
    COUNT = 0x68,
}
/// <summary>
/// NONE (0) means success; any other value names the failure.
/// </summary>
public enum MSG_ERROR_CODE : uint
{
    /// <summary>
    /// 无错误
    /// </summary>
    NONE = 0x00,

    /// <summary>
    /// 账户已存在
    /// </summary>
    ERROR_ACCOUNT_EXISTS = 0x01,

    /// <summary>
    /// 账户不存在
    /// </summary>
    ERROR_ACCOUNT_NOTEXISTS = 0x02,

    /// <summary>
    /// 密码错误
    /// </summary>
    ERROR_PASSWD_FALSE = 0x03,

    /// <summary>
    /// 没有用户数据
    /// </summary>
    ERROR_NO_USER_DATA = 0x04,

    /// <summary>
    ///  重复登录
    /// </summary>
    ERROR_ALREADY_LOGON = 0x05,

    /// <summary>
    ///  桌子已满
    /// </summary>
    ERROR_DESK_FULL = 0x06,

    /// <summary>
    /// 没有这个桌子
    /// </summary>
    ERROR_NO_THIS_DESK = 0x07,

    /// <summary>
    ///  此位置上有人了
    /// </summary>
    ERROR_DESKSTATION_HAVENOUSER = 0x08,

    /// <summary>
    /// 无效的操作
    /// </summary>
    ERROR_INVALID_DESK = 0x09,

    /// <summary>
    ///  桌子没有处于解散区间
    /// </summary>
    ERROR_DESK_NOT_INDISMISSS = 0x0A,

    /// <summary>
    /// 没有购买桌子的配置
    /// </summary>
    ERROR_NO_BUY_DESK_CONFIG = 0x0B,

    /// <summary>
    /// 账户已经登录了
    /// </summary>
    ERROR_USER_ALREADY_LOGON = 0x0C,

    /// <summary>
    /// One past the last error code, 0x0C.
    /// </summary>
    COUNT = 0x0D,
}
/// <summary>
/// No COUNT member here, unlike the other sub-code enums; codes run 0x01 to 0x12 without gaps.
/// </summary>
public enum MSG_LOADER_DESK_NOTIFY_SUB : uint
{
    /// <summary>
    /// 无通知消息
    /// </summary>
    NONE = 0x00,

    /// <summary>
    /// 已经开始游戏
    /// </summary>
    MSG_NTF_LOADER_DESK_GAMEBEGIN = 0x01,

    /// <summary>
    /// 房间配置信息
    /// </summary>
    MSG_NTF_LOADER_DESK_BASEINFO = 0x02,

    /// <summary>
    /// 解散结果
    /// </summary>
    MSG_NTF_LOADER_DESK_DISMISS_OK = 0x03,

    /// <summary>
    /// 解散失败
    /// </summary>
    MSG_NTF_LOADER_DESK_DISMISS_FAILED = 0x04,

    /// <summary>
    /// 所有用户的详细信息
    /// </summary>
    MSG_NTF_LOADER_DESK_ALL_USERINFO = 0x05,

    /// <summary>
    /// 通知解散信息
    /// </summary>
    MSG_NTF_LOADER_DESK_DISMISS_INFO = 0x06,

    /// <summary>
    /// 文字聊天
    /// </summary>
    MSG_NTF_LOADER_DESK_TALK = 0x07,

    /// <summary>
    /// 语音信息
    /// </summary>
    MSG_NTF_LOADER_DESK_VOICE = 0x08,

    /// <summary>
    /// 一局游戏结束
    /// </summary>
    MSG_NTF_LOADER_DESK_GAMEFINISH = 0x09,

    /// <summary>
    /// 查看每个人的输赢情况
    /// </summary>
    MSG_NTF_LOADER_DESK_GRADE = 0x0a,

    /// <summary>
    /// 每个人的输赢情况
    /// </summary>
    MSG_NTF_LOADER_DESK_MONEY = 0x0b,

    /// <summary>
    /// 各个玩家的等待时间
    /// </summary>
    MSG_NTF_LOADER_DESK_LEFT_WAITAGREE_TIME = 0x0c,

    /// <summary>
    /// 通知客户端是否设置是托管
    /// </summary>
    MSG_NTF_LOADER_DESK_ISAUTO = 0x0d,

    /// <summary>
    /// 玩家魔法表情
    /// </summary>
    MSG_MAGICEXPRESS = 0x0e,

    /// <summary>
    /// 桌子人满了
    /// </summary>
    MSG_NTF_LOADER_DESK_SITFULL = 0x0f,

    /// <summary>
    /// 准备就绪，通知客户端
    /// </summary>
    MSG_NTF_LOADER_DESK_CANBEGIN = 0x10,

    /// <summary>
    /// 通知客户端，清空插入准备状态
    /// </summary>
    MSG_NTF_LOADER_DESK_STOP_JOIN = 0x11,

    /// <summary>
    /// 广东麻将百局结算
    /// </summary>
    MSG_NTF_LOADER_DESK_HUNDRED_ALL_USER = 0x12,
}
/// <summary>
/// Frame sub-codes run 0x01 to 0x05 without gaps.
/// </summary>
public enum MSG_LOADER_FRAME_SUB : uint
{
    /// <summary>
    /// none
    /// </summary>
    NONE = 0x00,

    /// <summary>
    /// 用户获取桌子和玩家信息
    /// </summary>
    MSG_ASS_LOADER_DESK_INFO = 0x01,

    /// <summary>
    /// 游戏配置相关信息
    /// </summary>
    MSG_ASS_LOADER_GAME_INFO = 0x02,

    /// <summary>
    /// 请求游戏状态信息
    /// </summary>
    MSG_ASS_LOADER_GAME_STATION = 0x03,

    /// <summary>
    /// 请求桌子上所有玩家信息
    /// </summary>
    MSG_ASS_LOADER_DESK_USERINFO = 0x04,

    /// <summary>
    /// 请求桌子上某个玩家的信息
    /// </summary>
    MSG_ASS_LOADER_DESK_ONE_USERINFO = 0x05,

    /// <summary>
    /// One past the last frame sub-code, 0x05.
    /// </summary>
    COUNT = 0x06,
}
/// <summary>
/// Ranges by direction: 0x01 to 0x04 general, 0x32 to 0x35 client to server, 0x64 to 0x6C server to
/// client; 0x6A has no name.
/// </summary>
public enum MSG_LOADER_GAME_SUB : uint
{
    NONE = 0x00,

    /// <summary>
    /// 下一局动作
    /// </summary>
    MSG_ASS_LOADER_GAME_AGREE = 0x01,

    /// <summary>
    /// 玩家置托管手动托管
    /// </summary>
    C_S_TRUSTEE = 0x02,

    /// <summary>
    /// 玩家取消托管手动托管
    /// </summary>
    MSG_ASS_LOADER_GAME_CANCEL_AUTO = 0x03,

    /// <summary>
    /// 玩家魔法表情
    /// </summary>
    MSG_ASS_LOADER_GAME_MAGICEXPRESS = 0x04,

    /// <summary>
    /// 客户端请求出牌
    /// </summary>
    C_S_OUT_CARD = 0x32,

    /// <summary>
    /// 客户端操作牌
    /// </summary>
    C_S_OPERATE_CARD = 0x33,

    /// <summary>
    /// 客户端准备就绪
    /// </summary>
    C_S_GET_READY = 0x34,

    /// <summary>
    /// 客户端调换位置
    /// </summary>
    C_S_SET_SITE = 0x35,

    /// <summary>
    /// 游戏开始
    /// </summary>
    S_C_GAME_START = 0x64,

    /// <summary>
    /// 用户出牌
    /// </summary>
    S_C_OUT_CARD = 0x65,

    /// <summary>
    /// 发公共牌
    /// </summary>
    S_C_SEND_CARD = 0x66,

    /// <summary>
    /// 用户动作通知
    /// </summary>
    S_C_OPERATE_NOTIFY = 0x67,

    /// <summary>
    /// 用户动作结果
    /// </summary>
    S_C_OPERATE_RESULT = 0x68,

    /// <summary>
    /// 通知客户端单局游戏结束
    /// </summary>
    S_C_GAME_END = 0x69,

    /// <summary>
    /// 通知客户端游戏结束
    /// </summary>
    S_C_GAME_END_ALL = 0x6B,

    /// <summary>
    /// 服务端换牌通知客户端
    /// </summary>
    S_C_SET_SITE = 0x6c,

    /// <summary>
    /// One past S_C_SET_SITE (0x6c); not a member count.
    /// </summary>
    COUNT = 0x6d,
}
public enum MSG_LOADER_VOICEANDTALK_SUB : uint
{
    NONE = 0x00,

    MSG_ASS_LOADER_TALK = 0x01,

    MSG_ASS_LOADER_VOICE = 0x02,
}
public enum MSG_LOGIN_SUB : uint
{

    NONE = 0x00,

    /// <summary>
    /// 使用帐户和密码来登录
    /// </summary>
    MSG_ASS_LOGON_LOGON_BY_NAME = 0x01,

    /// <summary>
    /// One past the only login sub-code, 0x01.
    /// </summary>
    COUNT = 0x02,
}
