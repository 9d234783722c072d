/*
 * Message classes for the friend protocol under main id 106, each a fixed layout of ints, bytes
 * and fixed-width char arrays that NetMessage reads and writes. A request and its reply share one
 * MessageId pair: ReqFriendInfo and FriendInfoData are both 106/1, and ReqFriendDelete and
 * FriendDeleteResult are both 106/17. FriendInfoData and FriendAddNotify also serve as records
 * inside FriendInfoDataList and FriendAddNotifyList.
 */
using MySocket;
using System;

/// <summary>好友信息（106/1 回应、106/5 互加成功，以及好友列表中的记录）</summary>
[MessageId(106, 1)]
public class FriendInfoData : NetMessage
{
    public int iUserID;
    public byte bySex;
    /// <summary>
    /// Array lengths are the field widths. Elsewhere in the protocol, such arrays are trimmed of
    /// trailing '\0', so the unused chars are zero.
    /// </summary>
    public char[] name = new char[32];
    public char[] headURL = new char[128];
    public char[] address = new char[64];
    public char[] account = new char[64];
    /// <summary>
    /// Marked NonSerialized, so index is local bookkeeping and is not part of the message layout.
    /// </summary>
    [NonSerialized] public int index;
}

/// <summary>查询玩家信息（106/1）</summary>
[MessageId(106, 1)]
public class ReqFriendInfo : NetMessage
{
    public int iUserID;
    public REQ_FRIEND_TYPE reqType;
}

/// <summary>加好友申请（106/3 推送，106/24 申请列表中的记录）</summary>
[MessageId(106, 3)]
public class FriendAddNotify : NetMessage
{
    public int iUserID;
    public char[] name = new char[32];
    public char[] headURL = new char[128];
}

/// <summary>回应加好友申请（106/4）</summary>
[MessageId(106, 4)]
public class FriendAddReply : NetMessage
{
    public int iUserID;
    public bool bAgree;
}

/// <summary>请求好友列表（106/8），page 从 1 起</summary>
[MessageId(106, 8)]
public class ReqFriendInfoDataList : NetMessage
{
    public int page;
}

/// <summary>好友列表（106/8）</summary>
[MessageId(106, 8)]
public class FriendInfoDataList : NetMessage
{
    public int page;
    public int pageTotal;
    /// <summary>
    /// This class has no Read or Write override, so how the friends list is sent is left entirely
    /// to NetMessage.
    /// </summary>
    public System.Collections.Generic.List<FriendInfoData> friends = new System.Collections.Generic.List<FriendInfoData>();
}

/// <summary>删除好友（106/17）</summary>
[MessageId(106, 17)]
public class ReqFriendDelete : NetMessage
{
    public int iFriendID;
}

/// <summary>删除好友的结果（106/17），也通知被删的一方</summary>
[MessageId(106, 17)]
public class FriendDeleteResult : NetMessage
{
    public int iFriendID;
}

/// <summary>加好友申请列表（106/24）</summary>
[MessageId(106, 24)]
public class FriendAddNotifyList : NetMessage
{
    public System.Collections.Generic.List<FriendAddNotify> notifies = new System.Collections.Generic.List<FriendAddNotify>();
}
