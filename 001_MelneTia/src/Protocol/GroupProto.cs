/*
 * Group-chat messages under main id 106, plus three record types with no MessageId
 * (FriendGroupOneInfo, FriendGroupOneMemberInfo and GroupEnterManagerCheck) that sit inside other
 * messages. Fixed fields are left to NetMessage. The two list messages override Read and Write to
 * handle a count followed by that many records, so the count field has to match the array before
 * Write. Member records can also be filled from web JSON through InitByJsonData. Several requests
 * and their replies share one id, such as GroupSetMemberPower and GroupMemberPowerUpdate on
 * 106/20.
 */
using LitJson;
using MySocket;
using System;

/// <summary>一个群（FriendGroupOneInfoList、CrowdInviteMemberDataList 中的记录）</summary>
public class FriendGroupOneInfo : NetMessage
{
    public int iFriendGroupID;
    public int iMasterID;
    public char[] FriendGroupName = new char[64];
    public char[] FriendGroupNotice = new char[256];
    [NonSerialized] public int currentSessionId;
    [NonSerialized] public int count;
}

/// <summary>群成员（记录）；iPower 3 群主 2 管理员 1 普通</summary>
public class FriendGroupOneMemberInfo : NetMessage
{
    public int iUserID;
    public char[] name = new char[32];
    public char[] headURL = new char[128];
    public int iPower;
    [NonSerialized] public bool isOnline;

    /// <summary>
    /// Replaces name and headURL with arrays exactly as long as the given strings, so they no
    /// longer keep the 32 and 128 widths. A null string becomes an empty array.
    /// </summary>
    public void InitMemberInfo(int userId, string name, string url, int power)
    {
        iUserID = userId;
        this.name = (name ?? string.Empty).ToCharArray();
        headURL = (url ?? string.Empty).ToCharArray();
        iPower = power;
    }

    /// <summary>群成员列表网页接口的一项：userID、name、headURL、power</summary>
    public void InitByJsonData(JsonData jd)
    {
        // Every value goes through ToString, and userID and power also go through int.Parse. A
        // non-numeric userID or power therefore throws.
        InitMemberInfo(int.Parse(jd["userID"].ToString()), jd["name"].ToString(), jd["headURL"].ToString(), int.Parse(jd["power"].ToString()));
    }
}

/// <summary>请求加入群聊（106/9）</summary>
[MessageId(106, 9)]
public class FriendGroupAddMemberReq : NetMessage
{
    public int iFriendGroupID;
}

/// <summary>加入群聊成功（106/10）</summary>
[MessageId(106, 10)]
public class FriendGroupJoinSuccessNotify : NetMessage
{
    public int iSuccessFriendGroupID;
    public int iUserID;
    public char[] name = new char[32];
    public char[] headURL = new char[128];
    public char[] FriendGroupName = new char[64];
    public char[] FriendGroupNotice = new char[256];
}

[MessageId(106, 12)]
public class FriendGroupEnter : NetMessage
{
    public int iFriendGroupID;
}

[MessageId(106, 13)]
public class FriendGroupLeave : NetMessage
{
    public int iFriendGroupID;
}

/// <summary>请求自己加入的群列表（106/14）</summary>
[MessageId(106, 14)]
public class ReqFriendGroupOneMemberInfoList : NetMessage
{
}

/// <summary>群列表（106/14）：个数，再是各群</summary>
[MessageId(106, 14)]
public class FriendGroupOneInfoList : NetMessage
{
    public int count;
    /// <summary>
    /// NonSerialized, so base.Read does not touch this array. Read rebuilds it from count instead.
    /// </summary>
    [NonSerialized] public FriendGroupOneInfo[] groupInfos = new FriendGroupOneInfo[0];

    public override void Read(ByteBuffer buffer)
    {
        base.Read(buffer);
        // Allocated after base.Read, so count already holds the value from the buffer. For
        // example, count 3 reads three FriendGroupOneInfo records back to back.
        groupInfos = new FriendGroupOneInfo[count];
        for (int i = 0; i < count; i++)
        {
            groupInfos[i] = new FriendGroupOneInfo();
            groupInfos[i].Read(buffer);
        }
    }

    public override void Write(ByteBuffer buffer)
    {
        base.Write(buffer);
        // Writes count records taken from groupInfos. The default pairing of count 0 with an empty
        // array writes no records.
        for (int i = 0; i < count; i++) groupInfos[i].Write(buffer);
    }
}

/// <summary>推荐好友进群（106/15），szUserList 以 | 分隔</summary>
[MessageId(106, 15)]
public class SendRecommendEnterGroup : NetMessage
{
    public int iFriendGroupID;
    public char[] szUserList = new char[512];
}

/// <summary>邀请进群结果（106/16）：群信息、人数，再是各成员</summary>
[MessageId(106, 16)]
public class CrowdInviteMemberDataList : NetMessage
{
    public FriendGroupOneInfo groupInfo = new FriendGroupOneInfo();
    public int iCount;
    [NonSerialized] public FriendGroupOneMemberInfo[] memberList = new FriendGroupOneMemberInfo[0];

    public override void Read(ByteBuffer buffer)
    {
        base.Read(buffer);
        // Same pattern as the group list: iCount comes from base.Read, then that many member
        // records follow in the buffer.
        memberList = new FriendGroupOneMemberInfo[iCount];
        for (int i = 0; i < iCount; i++)
        {
            memberList[i] = new FriendGroupOneMemberInfo();
            memberList[i].Read(buffer);
        }
    }

    public override void Write(ByteBuffer buffer)
    {
        base.Write(buffer);
        // Writes iCount entries of memberList, so the two have to be set together before sending.
        for (int i = 0; i < iCount; i++) memberList[i].Write(buffer);
    }
}

/// <summary>退群（106/18）</summary>
[MessageId(106, 18)]
public class ReqGroupDelete : NetMessage
{
    public int iGroupID;
}

/// <summary>踢人（106/19）</summary>
[MessageId(106, 19)]
public class GroupKick : NetMessage
{
    public int iKickGroupID;
    public int iKickUserID;
}

/// <summary>退群或被踢的结果（106/18、106/19）</summary>
[MessageId(106, 19)]
public class GroupDeleteResult : NetMessage
{
    public int iUserID;
}

[MessageId(106, 20)]
public class GroupSetMemberPower : NetMessage
{
    public int iGroupID;
    public int iPower;
    public int iSetUserID;
}

[MessageId(106, 20)]
public class GroupMemberPowerUpdate : NetMessage
{
    public int iSetUserID;
    public int iPower;
}

/// <summary>待审核进群者（106/21 回应中个数后的记录）</summary>
public class GroupEnterManagerCheck : NetMessage
{
    public int iGroupID;
    public int iUserID;
    public int iReferee;
    public char[] name = new char[32];
    public char[] headURL = new char[128];
}

/// <summary>管理员审核进群（106/22）</summary>
[MessageId(106, 22)]
public class GroupEnterManagerCheckResult : NetMessage
{
    public int iCheckGroupID;
    public int iCheckUserID;
    public bool bAgree;
}

/// <summary>获取审核列表（106/23），回应为 106/21</summary>
[MessageId(106, 23)]
public class GroupEnterManagerCheckList : NetMessage
{
    public int iGroupID;
}

/// <summary>修改群信息（106/25）：iType 1 群名 2 公告</summary>
[MessageId(106, 25)]
public class ModifGroupInfo : NetMessage
{
    public int iType;
    public int iGroupID;
    /// <summary>
    /// Both the name and the notice fields are sent whatever iType is set to.
    /// </summary>
    public char[] NewGroupName = new char[64];
    public char[] NewGroupNotice = new char[256];
}

[MessageId(106, 25)]
public class ModifGroupInfoRes : NetMessage
{
    public int GroupID;
    public bool bSuccess;
    public int iType;
    public char[] NewGroupName = new char[64];
    public char[] NewGroupNotice = new char[256];
}

[MessageId(106, 27)]
public class GetGroupUserInfo : NetMessage
{
    public int iGroupID;
    public int iUserID;
}

/// <summary>群用户信息（106/27），iPower 0 表示不在群中</summary>
[MessageId(106, 27)]
public class GroupUserInfoRes : NetMessage
{
    public int iUserID;
    public char[] name = new char[32];
    public char[] headURL = new char[128];
    public int iPower;
}

/// <summary>新群主（106/28）</summary>
[MessageId(106, 28)]
public class GroupNewMaster : NetMessage
{
    public int iGroupID;
    public int iNewMasterID;
}
