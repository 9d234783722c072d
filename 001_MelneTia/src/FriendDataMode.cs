/*
 * Keeps the client's friend state and turns replies from the lobby connection into it. Requests go
 * out through NetworkManager on the main socket. Replies come in through the Excute methods, which
 * update friendList and friendsDic together and track pending friend requests by applicant ID.
 * Each then either queues an event or redraws the open address book. ClearData resets every field.
 */
using System.Collections.Generic;
using Framework;
using MySocket;

/// <summary>
/// 好友数据：好友列表、加好友申请，以及 106 号消息中与好友有关的处理
/// </summary>
public class FriendDataMode
{
    private static FriendDataMode _instance;

    //好友列表
    public List<FriendInfoData> friendList = new List<FriendInfoData>();
    /// <summary>
    /// Indexed by iUserID. AddFriend, the delete handler and the clears keep it in step with
    /// friendList, so both hold the same objects.
    /// </summary>
    public Dictionary<int, FriendInfoData> friendsDic = new Dictionary<int, FriendInfoData>();

    //要显示资料的玩家
    public FriendInfoData showFriendInfoData;
    //当前聊天的好友
    public FriendInfoData currentchatFriend;

    //加好友申请 [申请人Id, 申请]
    public Dictionary<int, FriendAddNotify> mFriendAddNfDic = new Dictionary<int, FriendAddNotify>();
    public FriendAddNotify mFriendAddNotify;

    public static FriendDataMode GetInstance()
    {
        if (_instance == null)
        {
            _instance = new FriendDataMode();
        }

        return _instance;
    }

    public FriendInfoData GetFriendInfoData(int userId)
    {
        FriendInfoData data;
        friendsDic.TryGetValue(userId, out data);
        return data;
    }

    //请求好友列表，从第1页起
    public void GetFriendList(int page)
    {
        ReqFriendInfoDataList req = new ReqFriendInfoDataList();
        req.page = page;
        SendMessage(req.GetByteBuffer(), true);
    }

    //查询玩家信息，回应发 UISanReq_FriendInfo
    public void SendReqFriendInfo(int userId, REQ_FRIEND_TYPE type)
    {
        ReqFriendInfo req = new ReqFriendInfo();
        req.iUserID = userId;
        req.reqType = type;
        SendMessage(req.GetByteBuffer(), true);
    }

    //同意或拒绝加好友申请
    public void IsAddFriendReq(bool agree, int userId)
    {
        FriendAddReply reply = new FriendAddReply();
        reply.iUserID = userId;
        reply.bAgree = agree;
        SendMessage(reply.GetByteBuffer(), true);

        // The pending request is dropped locally right after sending, without waiting for the
        // server's answer.
        mFriendAddNfDic.Remove(userId);
    }

    //106/1 玩家信息
    public void ExcuteRespFriendInfo(ByteBuffer buffer)
    {
        FriendInfoData data = new FriendInfoData();
        data.Read(buffer);
        EventMgr.Instance.QueueEventData(EventConst.UISanReq_FriendInfo, data);
    }

    //106/5 互加好友成功
    public void ExcuteFriendAddSuccess(ByteBuffer buffer)
    {
        FriendInfoData data = new FriendInfoData();
        data.Read(buffer);
        AddFriend(data);
        mFriendAddNfDic.Remove(data.iUserID);
        RefreshAddrBook();
    }

    //106/8 好友列表的一页，没收完就请求下一页
    public void ExcuteFriendInfoDataList(ByteBuffer buffer)
    {
        FriendInfoDataList list = new FriendInfoDataList();
        list.Read(buffer);
        R_Tools.Debuger.Log("好友列表 page:" + list.page + "/" + list.pageTotal + " count:" + list.friends.Count);

        // Page 1 or lower starts a fresh load. With pageTotal 3, page 1 clears and asks for page
        // 2, page 2 asks for page 3, and page 3 refreshes the address book. With pageTotal 0 on
        // page 1, nothing more is requested and the book refreshes.
        if (list.page <= 1)
        {
            friendList.Clear();
            friendsDic.Clear();
        }
        for (int i = 0; i < list.friends.Count; i++)
        {
            AddFriend(list.friends[i]);
        }

        if (list.page < list.pageTotal)
        {
            GetFriendList(list.page + 1);
        }
        else
        {
            RefreshAddrBook();
        }
    }

    //106/17 删除好友（自己删或被删）
    public void ExcuteFriendDeleteResult(ByteBuffer buffer)
    {
        FriendDeleteResult result = new FriendDeleteResult();
        result.Read(buffer);

        FriendInfoData data = GetFriendInfoData(result.iFriendID);
        // An ID not in the list is ignored, and the address book is not redrawn.
        if (data != null)
        {
            friendList.Remove(data);
            friendsDic.Remove(result.iFriendID);
            RefreshAddrBook();
        }
    }

    //106/24 加好友申请列表
    public void ExcuteAddFriendUserInfoList(ByteBuffer buffer)
    {
        FriendAddNotifyList list = new FriendAddNotifyList();
        list.Read(buffer);
        for (int i = 0; i < list.notifies.Count; i++)
        {
            FriendAddNotify nt = list.notifies[i];
            // A repeated applicant overwrites its earlier entry. mFriendAddNotify ends as the last
            // notify in the batch, and an empty batch leaves it unchanged while the event is still
            // queued.
            mFriendAddNfDic[nt.iUserID] = nt;
            mFriendAddNotify = nt;
        }
        EventMgr.Instance.QueueEvent(EventConst.UILogin_ADDfRDNotify);
    }

    public void ClearData()
    {
        friendList.Clear();
        friendsDic.Clear();
        mFriendAddNfDic.Clear();
        mFriendAddNotify = null;
        showFriendInfoData = null;
        currentchatFriend = null;
    }

    private void AddFriend(FriendInfoData data)
    {
        FriendInfoData old = GetFriendInfoData(data.iUserID);
        if (old != null)
        {
            // Replacing in place keeps a known friend at its old position in the list instead of
            // moving it to the end.
            friendList[friendList.IndexOf(old)] = data;
        }
        else
        {
            friendList.Add(data);
        }
        friendsDic[data.iUserID] = data;
    }

    //通讯录打开着就重新显示好友
    public void RefreshAddrBook()
    {
        // Only redraws when the list exists and is active; otherwise the new data just waits in
        // friendList.
        if (AddrBookInfinityList.Instance != null && AddrBookInfinityList.Instance.gameObject.activeInHierarchy)
        {
            AddrBookInfinityList.Instance.InitFirstDataProvider(friendList);
        }
    }

    /// <summary>
    /// Looks the manager up by name on every send and casts it with as.
    /// </summary>
    public void SendMessage(ByteBuffer buffer, bool isMain)
    {
        (AppFacade.Instance.GetManager("NetworkManager") as Framework.NetworkManager).SendMessage(buffer, isMain);
    }
}
