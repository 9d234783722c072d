/// <summary>群红包消息的领取状态（LogonSendChatMsgNotify.byState）：1 为自己已领</summary>
public enum QiangHongBaoState
{
    /// <summary>
    /// No member has the value 1, so that state must be compared as a number.
    /// </summary>
    Logon_Get = 0,
    Logon_Get_End = 2,
    Logon_Get_Timeout = 3,
}

/// <summary>聊天消息类型中的红包（与 CHAT_Content 同值）</summary>
public enum LOGON_SEND_CHAT_TYPE_TAG
{
    Logon_chat_type_LuckMessage = 3,
    Logon_chat_type_WelfareMessage = 6,
}

/// <summary>
/// Uses the same values, 3 and 6, as LOGON_SEND_CHAT_TYPE_TAG and GameChatMsgType, so casting a
/// value between these enums keeps its number.
/// </summary>
public enum ChatSendRedPacketType
{
    ChaTianLeiPacket = 3,
    LuckyMoneyPacket = 6,
}

public enum GameChatMsgType
{
    Chat_Type_Rd = 3,
    Chat_Type_RD_OutPut = 6,
}

/// <summary>群成员权限（FriendGroupOneMemberInfo.iPower）</summary>
public enum CrowdMemberPower
{
    MemberPower_Normal = 1,
    MemberPower_Master = 3,
}

public enum eCrowdHeadState
{
    /// <summary>
    /// Boss shares the value 3 with CrowdMemberPower.MemberPower_Master.
    /// </summary>
    Manager = 2,
    Boss = 3,
}

public enum eModifGroupInfoType
{
    GroupName = 1,
    Notice = 2,
}

/// <summary>排队处理的服务器消息：主 ID</summary>
public enum CommandID
{
    /// <summary>
    /// 109 is also the main id on the chat request messages in CSProtocol.
    /// </summary>
    CID_LogonAndSocket = 109,
    CID_LogonAndGameService = 110,
}

/// <summary>CID_LogonAndGameService 的子 ID</summary>
public enum LogonAndGameSubCMD
{
    SUB_SC_S2C_GetRedPacketNotify = 3,
}

/// <summary>CID_LogonAndSocket 的子 ID</summary>
public enum LogonAndSocketSubCMD
{
    SUB_SC_S2C_ChatMsgMingCue = 3,
}

/// <summary>查询玩家信息的来源</summary>
public enum REQ_FRIEND_TYPE : byte
{
    /// <summary>
    /// Zero is also the default of this byte-backed enum, so an unset field reads as PLAYER_NORMAL.
    /// </summary>
    PLAYER_NORMAL = 0,
}
