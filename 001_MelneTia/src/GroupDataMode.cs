/*
 * Keeps the client's state for the user's current group: the group record, its play sessions
 * fetched over HTTP, cached member records, pending join checks and a buffer of received chat
 * notices. Server replies arrive as ByteBuffers at the Excute and Init handlers. Each handler
 * reads one message, updates these collections and the login response's iGroupID and iPower, then
 * queues UI events or opens pages. Outgoing requests build a message and pass it to SendMessage.
 * Member records from chat history, chat notices and server lists mostly pass through
 * AddChatMemberInfos, which merges them with what is cached. ClearData resets the group state
 * after the user leaves or is removed.
 */
using System.Collections.Generic;
using MySocket;
using MelneTia.UI;
using UnityEngine;
using Framework;
using LitJson;
using R_Tools;
using System.Collections;

public class GroupDataMode
{


    /// <summary>
    /// Created on the first GetInstance call; nothing in this class resets it.
    /// </summary>
    static GroupDataMode _instance;
    /// <summary>
    /// Play sessions keyed by session id. InitGetGroupPlayList replaces the whole dictionary, and
    /// ExcuteUserGroupList and ClearData empty it.
    /// </summary>
    public Dictionary<int,GroupPlayInfo> groupPlayInfoDic;
    /// <summary>
    /// Session the user picked. SendEnterGroup reads its groupid and id, and LogicChangeRedSession
    /// does nothing while it is null.
    /// </summary>
    public GroupPlayInfo  selectGroupPlayInfo;
    /// <summary>
    /// Current group. SetCurrentGroupInfo copies fields into this object once it exists, so
    /// anything holding a reference to it sees later updates.
    /// </summary>
    public FriendGroupOneInfo currentGroupInfo;
    /// <summary>
    /// Join notices keyed by the joined group id; a later notice for the same group overwrites the
    /// earlier one.
    /// </summary>
    public Dictionary<int, FriendGroupJoinSuccessNotify> friendSuccessNotifyDic;
    /// <summary>
    /// Members seen in the current group's chat, keyed by user id. The logged-in user's own entry
    /// is written directly, not through AddChatMemberInfos.
    /// </summary>
    public Dictionary<int, FriendGroupOneMemberInfo> chatMemberInfoDic;
    public GroupDeleteResult groupDeleteResult;
    /// <summary>
    /// Pending join checks keyed by user id, rebuilt from scratch by each ExcuteEnterGroupCheck
    /// call.
    /// </summary>
    public Dictionary<int, GroupEnterManagerCheck> groupEnterManagerCheckList;
    /// <summary>
    /// Records for users who left, kept so GetLeaveGroupPlayer can still give a name and head URL
    /// after they drop out of chatMemberInfoDic.
    /// </summary>
    public Dictionary<int, FriendInfoData> outCrowFriendInfos;
    public Dictionary<int, int> reqNoHeadUrlIdDic;
    /// <summary>
    /// Filled only by InitGroupUserInfoRes with members whose power is non-zero;
    /// ExcuteGroupMemberPower and InitGroupNewMaster change powers in place.
    /// </summary>
    public Dictionary<int, FriendGroupOneMemberInfo> crowMemberList;//群成员数据
    public Queue<QueueReceiveData> receiveDataQueue; //因为增加后处理 暂时这样存信息 缓冲
    /// <summary>
    /// A non-null value marks that the pending member-list request came from OpenCrowdList;
    /// ExcuteUserGroupList clears it and then opens a page or shows a tip.
    /// </summary>
    public ReqFriendGroupOneMemberInfoList reqGroupMbList;
    /// <summary>
    /// Last enter-session message sent; a SessionID of 0 is the form SendLeaveGroupSession uses for
    /// leaving.
    /// </summary>
    public LogonEnterSession mLogonEnterSession;
    /// <summary>
    /// Every collection is created here so callers can use them without null checks; the object
    /// fields start as null.
    /// </summary>
    public GroupDataMode()
    {
        groupPlayInfoDic = new Dictionary<int, GroupPlayInfo>();
        friendSuccessNotifyDic = new Dictionary<int, FriendGroupJoinSuccessNotify>();
        chatMemberInfoDic = new Dictionary<int, FriendGroupOneMemberInfo>();
        groupEnterManagerCheckList = new Dictionary<int, GroupEnterManagerCheck>();
        outCrowFriendInfos = new Dictionary<int, FriendInfoData>();
        reqNoHeadUrlIdDic = new Dictionary<int, int>();
        crowMemberList = new Dictionary<int, FriendGroupOneMemberInfo>();
        receiveDataQueue = new Queue<QueueReceiveData>();


    }


    #region Model and Cache get ‘ method



    /// <summary>
    /// Returns the shared instance, building it on the first call.
    /// </summary>
    public static GroupDataMode GetInstance()
    {
        if (_instance == null)
        {

            _instance = new GroupDataMode();

        }
        return _instance;
    }

    /// <summary>
    /// 设置当前群信息
    /// </summary>
    /// <param name="info">Info.</param>
    public void SetCurrentGroupInfo(FriendGroupOneInfo info)
    {

        // For an existing group only id, name, notice and master id are copied, so
        // currentSessionId and count on the held object survive a refresh. With no group yet, info
        // itself becomes current, and later edits to that object change the current group.
        if (currentGroupInfo != null)
        {

            currentGroupInfo.iFriendGroupID = info.iFriendGroupID;
            currentGroupInfo.FriendGroupName = info.FriendGroupName;
            currentGroupInfo.FriendGroupNotice = info.FriendGroupNotice;
            currentGroupInfo.iMasterID = info.iMasterID;


        }
        else
        {

            currentGroupInfo = info;

        }

    }

    /// <summary>
    /// Records the session id on the current group so GetCurrentGroupPlayInfo can find it in
    /// groupPlayInfoDic; data must be non-null whenever a current group exists.
    /// </summary>
    public void SetSelectGroupPlayInfo(GroupPlayInfo data){
        selectGroupPlayInfo = data;
        if (currentGroupInfo != null) {
            currentGroupInfo.currentSessionId = data.id;
        }
    }


    /// <summary>
    /// 取得当前群id
    /// </summary>
    /// <returns>The current group identifier.</returns>
    public int GetCurrentGroupId()
    {

        // With no group this returns 0 after logging an error; callers such as SendGroupKick treat
        // only ids above 0 as a group.
        if (currentGroupInfo != null)
        {


            return currentGroupInfo.iFriendGroupID;

        }
        else
        {
            Debuger.LogError("currentGroupInfo is error !!");
            return 0;

        }


    }


    /// <summary>
    /// Finds the session by currentGroupInfo.currentSessionId, not by selectGroupPlayInfo. It
    /// returns null when there is no group or when a refreshed groupPlayInfoDic no longer holds
    /// that id.
    /// </summary>
    public GroupPlayInfo GetCurrentGroupPlayInfo(){

        if (currentGroupInfo != null)
        {
            if (groupPlayInfoDic.ContainsKey (currentGroupInfo.currentSessionId)) {
                return groupPlayInfoDic [currentGroupInfo.currentSessionId];
            }

        }

        return null;
    }

    public GroupPlayInfo GetGroupPlayInfoById(int id){

        if (groupPlayInfoDic.ContainsKey (id)) {
            return groupPlayInfoDic [id];
        }
        return null;
    }


    /// <summary>
    /// 当前群成员 list
    /// </summary>
    /// <returns>The crow member list.</returns>
    public Dictionary<int, FriendGroupOneMemberInfo> GetCrowMemberList()
    {

        // Returns the live dictionary, not a copy, so changes made by the caller change the cache.
        return crowMemberList;
    }

    /// <summary>
    /// Builds a leaver record with sex 0, a fixed address text and the user id as account, each cut
    /// by Util.GetStringLenght to 64. Only the first departure of a user is stored and announced; a
    /// repeat call for the same id has no visible effect.
    /// </summary>
    public void AddOutCrowFriendInfos(FriendGroupOneMemberInfo info)
    {

        FriendInfoData friend = new FriendInfoData();
        friend.iUserID = info.iUserID;
        friend.bySex = 0;
        friend.name = info.name;
        friend.headURL = info.headURL;
        friend.address = Util.GetStringLenght("未填写", 64);
        friend.account = Util.GetStringLenght(friend.iUserID.ToString(), 64);
        if (!outCrowFriendInfos.ContainsKey(info.iUserID))
        {

            outCrowFriendInfos[friend.iUserID] = friend;
            UIBoxPanel.Instance.ShowTip(CommonTool.GetStringByCharArray(friend.name) + "已经离开了群", FlyType.Fly_Down2Up);
        }



    }

    /// <summary>
    /// 更新用户头像信息
    /// </summary>
    /// <param name="frData">Fr data.</param>
    public void UpdateHeadUrl(FriendInfoData frData)
    {
        // Only users already cached are touched, and both head URL and name are overwritten;
        // unknown ids are ignored.
        if (chatMemberInfoDic.ContainsKey(frData.iUserID))
        {

            chatMemberInfoDic[frData.iUserID].headURL = frData.headURL;
            chatMemberInfoDic[frData.iUserID].name = frData.name;

        }

    }

    /// <summary>
    /// Each lucky-money record becomes a normal-power member. Because realPower stays false, users
    /// already cached keep their stored power.
    /// </summary>
    public void AddChatMemberInfosByLuckRd (Dictionary<int, LuckyMoneyRecord> userGetRecords) {

        foreach (var item in userGetRecords) {

            LuckyMoneyRecord temRdInfo = item.Value;
            FriendGroupOneMemberInfo mbInfo = new  FriendGroupOneMemberInfo();
            mbInfo.InitMemberInfo(temRdInfo.userId, temRdInfo.name, temRdInfo.heardUrl, (int)(CrowdMemberPower.MemberPower_Normal));
            AddChatMemberInfos(mbInfo);
        }

    }

    /// <summary>
    /// Merges one member into chatMemberInfoDic. For an id already cached, a blank head URL, the
    /// power (unless realPower), the online flag and sometimes the name are taken from the old
    /// entry. The incoming object then replaces the old one.
    /// </summary>
    public void AddChatMemberInfos(FriendGroupOneMemberInfo mbInfo, bool realPower = false)
    {
        LoginResponse login = LoginDataMode.GetInstance().mLoginResponse;
        // Skips the logged-in user, whose entry InitChatMemberInfos and
        // ExcutefriendGroupJoinSuccess write directly, and any id of 0 or below.
        if (login.userId == mbInfo.iUserID || mbInfo.iUserID <= 0)

        {
            return;

        }
        if (chatMemberInfoDic.ContainsKey(mbInfo.iUserID))
        {
            FriendGroupOneMemberInfo oldMbInfo = chatMemberInfoDic[mbInfo.iUserID];
            // An empty incoming head URL never wipes a known one.
            if (CommonTool.GetStringByCharArray(mbInfo.headURL) == string.Empty && CommonTool.GetStringByCharArray(oldMbInfo.headURL) != string.Empty)
            {
                mbInfo.headURL = oldMbInfo.headURL;
            }
            // The stored power always wins over the incoming one. Rights change only through
            // ExcuteGroupMemberPower, InitGroupNewMaster and the two member lists, which bring each
            // member's real power (realPower), not through other member refreshes.
            if (!realPower) mbInfo.iPower = oldMbInfo.iPower;


            string oldName = CommonTool.GetStringByCharArray(oldMbInfo.name);
            string newName = CommonTool.GetStringByCharArray(mbInfo.name);
            int oldId = 0;
            bool isIdName = false;

            // Keeps a real stored name from being replaced by a numeric placeholder. Stored "abc"
            // with incoming "10023" keeps "abc"; stored "10023" with incoming "abc" takes "abc";
            // if both are numeric the incoming one wins. oldId is only a scratch out value.
            if (int.TryParse(oldName, out oldId)) { 
            
                //old name 是id
                isIdName = true;
            }
            if(int.TryParse(newName,out oldId) && !isIdName){
                
                mbInfo.name = oldMbInfo.name;
            }

            // The online flag always comes from the cached entry, never from the incoming data.
            mbInfo.isOnline = chatMemberInfoDic[mbInfo.iUserID].isOnline;



        }

        // The entry is replaced by the new object rather than updated in place, so references to
        // the old object keep their old values.
        chatMemberInfoDic[mbInfo.iUserID] = mbInfo;



    }

   /// <summary>
   /// 初始化 GroupOneMemberInfo
   /// </summary>
   /// <param name="hisInfo">His info.</param>
    public void InitGroupOneMemberInfoByRedInfo(HistoryOneChatMsgInfo hisInfo)
    {
        // Reads a red-packet history message whose content is JSON. The sender's name falls back
        // to the sender id, and the head URL falls back to empty.
        FriendGroupOneMemberInfo mbInfo = new FriendGroupOneMemberInfo();
        string content = CommonTool.GetStringByCharArray(hisInfo.content);
        // The text goes through MiniJSON decode and encode before LitJson builds the JsonData that
        // is read below.
        object obj = MiniJSON.jsonDecode(content);
        JsonData jd = JsonMapper.ToObject(MiniJSON.jsonEncode(obj));

        string name = hisInfo.senderid.ToString();
        if (jd.Keys.Contains("name"))
        {
            name = jd["name"].ToString();
        }
        string url = string.Empty;
        if (jd.Keys.Contains("url"))
        {
            url = jd["url"].ToString();
        }
        mbInfo.InitMemberInfo(hisInfo.senderid, name, url, (int)(CrowdMemberPower.MemberPower_Normal));
        AddChatMemberInfos(mbInfo);


        // "info" is a list of rows laid out as user id, two counts, power and an optional name.
        // Each row with a positive user id is merged as a normal-power member whose name defaults
        // to the id string when the row has fewer than five entries. A value that does not parse
        // stays 0, so a row with a bad id is skipped.
        if (jd.Keys.Contains("info") && jd["info"].ToString()!= string.Empty)
        {
            JsonData infoList = jd["info"];
            for (int j = 0; j < infoList.Count; j++)
            {
                int iUserId = 0;
                string niceName = string.Empty;
                int iBureauCount = 0, iJoinCount = 0, iPower = 0;
                JsonData data = infoList[j];
                int.TryParse(data[0].ToString(), out iUserId);
                int.TryParse(data[1].ToString(), out iBureauCount);
                int.TryParse(data[2].ToString(), out iJoinCount);
                int.TryParse(data[3].ToString(), out iPower);
                if (data.Count >= 5)
                {
                    niceName = data[4].ToString();
                }
                else
                {
                    niceName = iUserId.ToString();
                }
                if ( iUserId > 0)
                {

                    FriendGroupOneMemberInfo otherMbInfo = new FriendGroupOneMemberInfo();
                    otherMbInfo.InitMemberInfo(iUserId, niceName, string.Empty, (int)(CrowdMemberPower.MemberPower_Normal));
                    AddChatMemberInfos(otherMbInfo);

                }


            }

        }
        

    }

    /// <summary>
    /// 初始化当前群聊成员信息
    /// </summary>
    /// <param name="hisList">His list.</param>
    public void InitChatMemberInfos(List<HistoryOneChatMsgInfo> hisList)
    {
        // Rebuilds the chat member cache. The logged-in user is added first with their login
        // power, then only red-packet and red-packet output messages contribute their senders and
        // listed users.
        chatMemberInfoDic.Clear();
        LoginResponse login = LoginDataMode.GetInstance().mLoginResponse;
        FriendGroupOneMemberInfo oneMember = new FriendGroupOneMemberInfo();
        oneMember.InitMemberInfo(login.userId, login.name, CommonTool.GetStringByCharArray(login.headURL), login.iPower);
        chatMemberInfoDic[oneMember.iUserID] = oneMember;
        int count = hisList.Count;
        for (int i = 0; i < count; i++)
        {

            HistoryOneChatMsgInfo hisInfo = hisList[i];
            if (hisInfo.type == (int)GameChatMsgType.Chat_Type_Rd || 
                hisInfo.type == (int)GameChatMsgType.Chat_Type_RD_OutPut)
            {
                InitGroupOneMemberInfoByRedInfo(hisInfo);
            }


        }
        Debuger.LogError("chatMemberInfoDic Count>>>" + chatMemberInfoDic.Count);

    }

    public void AddreceiveDataQueue(QueueReceiveData data){

        receiveDataQueue.Enqueue (data);
    }

    /// <summary>
    /// 处理缓冲队列中的一条数据
    /// </summary>
    public void ExcuteReceiveDataQueue()
    {

        // Takes at most one item per call; an empty queue does nothing.
        if (receiveDataQueue.Count > 0)
        {

           
            SubQueueReceiveData(receiveDataQueue.Dequeue());



        }

    }

    public void SubQueueReceiveData(QueueReceiveData data){

        // Routes by cmdId and then subId. Any other pair is dropped once dequeued. For the chat
        // sub-id, obj must be a LogonSendChatMsgNotify or the cast throws.
        switch (data.cmdId)
        {

            case (int)CommandID.CID_LogonAndGameService:

                switch (data.subId)
                {
                  
                    case (int)LogonAndGameSubCMD.SUB_SC_S2C_GetRedPacketNotify:
                        ChatGameDataMode.GetInstance().SubExcuteGetRedPacketNotify(data.obj);


                        break;

                }




                break;
            case (int)CommandID.CID_LogonAndSocket:

                switch(data.subId)
                {

                    case (int)LogonAndSocketSubCMD.SUB_SC_S2C_ChatMsgMingCue:
                        ToCrowdLogonSendChatMsgNotify((LogonSendChatMsgNotify)data.obj);
                        break;
                        
                }


                break;

        }



    }

    /// <summary>
    /// Wraps the notice under the chat command pair so a later SubQueueReceiveData call passes it
    /// to ToCrowdLogonSendChatMsgNotify.
    /// </summary>
    public void AddServerChatNotify(LogonSendChatMsgNotify msg){

        QueueReceiveData data = new QueueReceiveData ();
        data.InitData ((int)CommandID.CID_LogonAndSocket, (int)LogonAndSocketSubCMD.SUB_SC_S2C_ChatMsgMingCue, msg);
        GetInstance ().AddreceiveDataQueue (data);

    }


    /// <summary>
    /// 获取离开的用户name   icon 信息
    /// </summary>
    /// <returns>The leave group friend info data.</returns>
    /// <param name="userId">User identifier.</param>
    FriendInfoData GetLeaveGroupFriendInfoData(int userId)
    {

        // Returns null for users not recorded as having left.
        if (outCrowFriendInfos.ContainsKey(userId))
        {
            return outCrowFriendInfos[userId];

        }
        return null;


    }

    /// <summary>
    /// 获取当前群信息
    /// </summary>
    /// <returns>The current friend group one info.</returns>
    public FriendGroupOneInfo GetCurrentFriendGroupOneInfo()
    {

        return currentGroupInfo;

    }

    /// <summary>
    /// 加入群成功通知
    /// </summary>
    /// <param name="buffer">Buffer.</param>
    public void ExcutefriendGroupJoinSuccess(ByteBuffer buffer)
    {

        // Handles a join notice. It records the notice, updates or creates the current group, and
        // then treats the joiner as the logged-in user or as another member.
        FriendGroupJoinSuccessNotify success = new FriendGroupJoinSuccessNotify();
        success.Read(buffer);
        friendSuccessNotifyDic[success.iSuccessFriendGroupID] = success;
        FriendGroupOneMemberInfo memberInfo = new FriendGroupOneMemberInfo();
        memberInfo.iUserID = success.iUserID;
        memberInfo.name = success.name;
        memberInfo.headURL = success.headURL;
        memberInfo.iPower = (int)(CrowdMemberPower.MemberPower_Normal);
        // An existing group is updated in place with id, name and notice, and its master id is
        // left as it was. Otherwise a new group with those three fields becomes current.
        if (currentGroupInfo != null)
        {
            currentGroupInfo.iFriendGroupID = success.iSuccessFriendGroupID;
            currentGroupInfo.FriendGroupName = success.FriendGroupName;
            currentGroupInfo.FriendGroupNotice = success.FriendGroupNotice;

        

        }
        else
        {

            FriendGroupOneInfo newgroup = new FriendGroupOneInfo();
            newgroup.iFriendGroupID = success.iSuccessFriendGroupID;
            newgroup.FriendGroupName = success.FriendGroupName;
            newgroup.FriendGroupNotice = success.FriendGroupNotice;
      

            SetCurrentGroupInfo(newgroup);

        }

        // When the logged-in user joined, their entry is written directly because
        // AddChatMemberInfos skips them. Login power becomes normal, the login group id is set,
        // and UIGameCircle opens if UIGame is active.
        if (LoginDataMode.GetInstance().IsMySelfUserId(success.iUserID))
        {
            chatMemberInfoDic[memberInfo.iUserID] = memberInfo;
            LoginResponse login = LoginDataMode.GetInstance().mLoginResponse;

            login.iPower = memberInfo.iPower;
            login.iGroupID = success.iSuccessFriendGroupID;
            if (TTUIPageManager.GetInstance().IsActive("UIGame"))
            {
                TTUIPageManager.GetInstance().ShowPage("UIGameCircle");
            }


        }
        else
        {
            // For another user the record is merged without realPower, so an already cached power
            // is kept, then a tip and a member-list refresh event follow.
            AddChatMemberInfos(memberInfo);

            Debuger.Log(CommonTool.GetStringByCharArray(memberInfo.name) + "加入群>>");

             UIBoxPanel.Instance.ShowTip(CommonTool.GetStringByCharArray(memberInfo.name) + "加入游戏", FlyType.Fly_Down2UpScale);

            EventMgr.Instance.QueueEvent<FriendGroupOneMemberInfo>(EventConst.UICrowMemberList_RefreshData, memberInfo);

        }

    }

    /// <summary>
    /// 请求入退群列表
    /// </summary>
    public void ReqGroupEnterManagerCheckList(int iGroupID)
    {
        // Only sends the request; this method does not wait for or read the reply.
        GroupEnterManagerCheckList msg = new GroupEnterManagerCheckList();
        msg.iGroupID = iGroupID;
        SendMessage(msg.GetByteBuffer(), true);
    }

    /// <summary>
    /// 获取已经离开的游戏者信息
    /// </summary>
    /// <returns>The leave group player.</returns>
    /// <param name="userId">User identifier.</param>
    public LeaveGroupPlayer GetLeaveGroupPlayer(int userId)
    {
        // Prefers the current chat member record and falls back to the leaver record; sex is
        // always 0. Returns null with an error log when neither exists.
        LeaveGroupPlayer one = new LeaveGroupPlayer();
        FriendGroupOneMemberInfo mbInfo = GetCurrentCrowdMemberInfo(userId);
        FriendInfoData fInfo = GetLeaveGroupFriendInfoData(userId);
        if (mbInfo != null)
        {

            one.userId = mbInfo.iUserID;
            one.headUrl = CommonTool.GetStringByCharArray(mbInfo.headURL);
            one.niceName = CommonTool.GetStringByCharArray(mbInfo.name);
            one.sex = 0;
            return one;
        }
        else
        {
            if (fInfo != null)
            {

                one.userId = fInfo.iUserID;
                one.headUrl = CommonTool.GetStringByCharArray(fInfo.headURL);
                one.niceName = CommonTool.GetStringByCharArray(fInfo.name);
                one.sex = 0;
                return one;

            }

            Debuger.LogError("GetLeaveGroupPlayer error>>" + userId);
        }
        return null;
    }


    /// <summary>
    /// 取得当前群人员信息 
    /// </summary>
    /// <returns>The crow member info.</returns>
    /// <param name="userId">User identifier.</param>
    public FriendGroupOneMemberInfo GetCrowMemberInfo(int userId)
    {

        // Reads crowMemberList, which is filled separately from the chat cache read by
        // GetCurrentCrowdMemberInfo.
        if (crowMemberList.ContainsKey(userId))
        {
            return crowMemberList[userId];

        }


        return null;

    }

    /// <summary>
    /// Reads chatMemberInfoDic and returns null for unknown ids.
    /// </summary>
    public FriendGroupOneMemberInfo GetCurrentCrowdMemberInfo(int userId){
        
        Dictionary<int,FriendGroupOneMemberInfo> temDic = GetCurrentCrowdMembersDic ();
        if (temDic.ContainsKey (userId)) {
            return temDic [userId];
        }

        return null;
    }

    /// <summary>
    /// 清除CrowCache ChatData
    /// </summary>
    public void ClearCrownCacheChatData()
    {

        // All lucky-money responses are dropped, not just this group's. Chat caches are cleared
        // only under the current group id, which is 0 when there is no group.
        ChatGameDataMode.GetInstance().getLuckyMoneyRespDict.Clear();


		ChatGameDataMode chatDM = ChatGameDataMode.GetInstance ();

		int currentGroupId = GroupDataMode.GetInstance().GetCurrentGroupId();

		if(chatDM.gameChatMsgNotifyMsg.ContainsKey(currentGroupId)){
			
			chatDM.gameChatMsgNotifyMsg [currentGroupId].Clear ();


		}
		if(chatDM.gameChatMsgNotifyMsgDic.ContainsKey(currentGroupId)){
			
			chatDM.gameChatMsgNotifyMsgDic [currentGroupId].Clear ();
			


		}
        // The group record, selected session and mLogonEnterSession are left untouched.
        chatMemberInfoDic.Clear();
        receiveDataQueue.Clear();


    }

    /// <summary>
    /// 返回当前群信息列表
    /// </summary>
    /// <returns>The current crowd members dic.</returns>
    public Dictionary<int, FriendGroupOneMemberInfo> GetCurrentCrowdMembersDic()
    {

        return chatMemberInfoDic;

    }

    /// <summary>
    /// Runs after a play-list refresh and acts only when a session was selected and the current
    /// session id is still in the fresh list. A disabled session closes the chat page, keeping
    /// UIGame and UILobby, and shows a notice. An enabled one, with the chat page open, replaces
    /// selectGroupPlayInfo with the fresh object.
    /// </summary>
    public void LogicChangeRedSession()
    {

        if (selectGroupPlayInfo != null)
        {
            GroupPlayInfo playInfo = GetCurrentGroupPlayInfo();
            if (playInfo != null)
            {
                if (!playInfo.enable)
                {

                    if (TTUIPageManager.GetInstance().IsActive("UIChatGame"))
                    {
                        Dictionary<string, string> hideFilter = new Dictionary<string, string>();
                        hideFilter.Add("UIGame", "UIGame");
                        hideFilter.Add("UILobby", "UILobby");
                        TTUIPageManager.GetInstance().HideAllUIPage(hideFilter);
                        UIHintPanel.Instance.ShowBox(HintType.Hint_Yes, "该场次已经关闭");
                    }

                    return;

                }
                if (TTUIPageManager.GetInstance().IsActive("UIChatGame"))
                {

                    selectGroupPlayInfo = playInfo;

                    // The event carries a successful GroupName-type result with no group id or
                    // names set, so listeners refresh their info display.
                    ModifGroupInfoRes serverMsg = new ModifGroupInfoRes();
                    serverMsg.bSuccess = true;
                    serverMsg.iType = (int)eModifGroupInfoType.GroupName;

                    EventMgr.Instance.QueueEvent<ModifGroupInfoRes>(EventConst.UIFreshCrowInfoList, serverMsg);

                }




            }

        }




    }

    /// <summary>
    /// Refreshes the session list and re-checks the selected session only after the HTTP reply
    /// arrives.
    /// </summary>
    public void ExcuteChangeRedSession()
    {

        InitGetGroupPlayList(()=>{

            LogicChangeRedSession();
        });

    }

    /// <summary>
    /// 初始化加载 当前 游戏数据
    /// </summary>
    public void InitGetGroupPlayList(System.Action callBack)
    {

        // The request runs as a coroutine on TTUIRoot. Entries are parsed into a temporary
        // dictionary, so a duplicate session id makes Add throw before groupPlayInfoDic is
        // touched. The callback runs only when the reply has a "data" key.
        int userId = LoginDataMode.GetInstance().mLoginResponse.userId;
        string url = AppConst.GetGroupPlayList(userId);
        Dictionary<int,GroupPlayInfo> temPlayInfoDic = new Dictionary<int, GroupPlayInfo>();
        Debuger.LogError("请求场次列表>>>");
        TTUIRoot.Instance.StartCoroutine(CommonTool.RequestWWW(url, (WWW www) =>
                {
                    JsonData jd = JsonMapper.ToObject(www.text);
                    if(jd.Keys.Contains("data")){

                        JsonData listDatas = jd ["data"];
                        int count= listDatas.Count;

                        
                        GroupPlayInfo one = null;
                        for (int j = 0; j < count; j++) {

                            one = new GroupPlayInfo();
                            one.InitJsonData (listDatas [j]);
                            temPlayInfoDic.Add (one.id, one);
                        
                        }

                        // The old dictionary is emptied before the swap, so anyone still holding
                        // it sees no sessions.
                        groupPlayInfoDic.Clear();

                        groupPlayInfoDic = temPlayInfoDic;
                        if(callBack != null){
                            callBack();
                        }
                       
                                        


                    }




                }));



    }

    #endregion


    #region Request server


    /// <summary>
    /// 发送 请求 群成员列表
    /// </summary>
    public void SendReqFriendGroupOneMemberInfoList(bool fromItem)
    {
        // Passing true sets the marker that ExcuteUserGroupList checks; passing false leaves any
        // earlier marker in place.
        ReqFriendGroupOneMemberInfoList msg = new ReqFriendGroupOneMemberInfoList();
        if (fromItem)
        {
            reqGroupMbList = msg;
        }
        SendMessage(msg.GetByteBuffer(), true);
    }

    /// <summary>
    /// 离开群 返回值
    /// </summary>
    /// <param name="buffer">Buffer.</param>
    public void ExcuteLeaveCrowd(ByteBuffer buffer)
    {

        // Only reads the message; no state changes here.
        FriendGroupLeave serverMsg = new FriendGroupLeave();
        serverMsg.Read(buffer);
      


    }
    public void ExcuteEnterCrowd(ByteBuffer buffer)
    {

        FriendGroupEnter serverMsg = new FriendGroupEnter();
        serverMsg.Read(buffer);
     


    }



    /// <summary>
    /// 请求邀请列表 返回值
    /// </summary>
    /// <param name="buffer">Buffer.</param>
    public void ExcuteCrowdInviteMemberDataList(ByteBuffer buffer)
    {

        // Handles the invite-list reply. The group info is set first, then each listed member is
        // merged with their real power.
        CrowdInviteMemberDataList serverMsg = new CrowdInviteMemberDataList();
        serverMsg.Read(buffer);

        SetCurrentGroupInfo(serverMsg.groupInfo);

        LoginResponse login = LoginDataMode.GetInstance().mLoginResponse;

        if (serverMsg.iCount > 0)
        {

            for (int i = 0; i < serverMsg.iCount; i++)
            {


                FriendGroupOneMemberInfo memberInfo = serverMsg.memberList[i];

                AddChatMemberInfos(memberInfo, true);

                // The login group and power are taken from the list only while the user has no
                // group yet, that is while iGroupID is below 0.
                if (login.userId == memberInfo.iUserID && login.iGroupID < 0)
                {


                    login.iGroupID = serverMsg.groupInfo.iFriendGroupID;
                    login.iPower = memberInfo.iPower;

                }


            }


        }


        // Feedback appears only while the invite page is open; an iCount of 0 is reported as a
        // failed invite.
        if (TTUIPageManager.GetInstance().IsActive("UICrowInviteList"))
        {
            if(serverMsg.iCount > 0){
                UIBoxPanel.Instance.ShowTip("邀请入群成功",FlyType.Fly_Down2Up);
            }else{
                UIBoxPanel.Instance.ShowTip("邀请入群失败",FlyType.Fly_Down2Up);
            }

            EventMgr.Instance.QueueEvent(EventConst.UICrowInviteList_UpdateList);

        }

    }



    /// <summary>
    /// 执行更改权限
    /// </summary>
    /// <param name="buffer">Buffer.</param>
    public void ExcuteGroupMemberPower(ByteBuffer buffer)
    {

        // Applies a power change to the login response (if it is the user's own), to
        // crowMemberList with a refresh event, and to chatMemberInfoDic in place. Users absent
        // from both dictionaries change nothing else.
        GroupMemberPowerUpdate serverMsg = new GroupMemberPowerUpdate();
        serverMsg.Read(buffer);

        if (LoginDataMode.GetInstance().IsMySelfUserId(serverMsg.iSetUserID))
        {
            LoginResponse login = LoginDataMode.GetInstance().mLoginResponse;
            login.iPower = serverMsg.iPower;

        }
        if (crowMemberList.ContainsKey(serverMsg.iSetUserID))
        {

            FriendGroupOneMemberInfo member = crowMemberList[serverMsg.iSetUserID];
            member.iPower = serverMsg.iPower;
            EventMgr.Instance.QueueEventData(EventConst.UICrowMemberList_RefreshData, member);
        }

        if (chatMemberInfoDic.ContainsKey(serverMsg.iSetUserID))
        {

            chatMemberInfoDic[serverMsg.iSetUserID].iPower = serverMsg.iPower;


        }


    }

    /// <summary>
    /// 踢人 退群 结果
    /// </summary>
    /// <param name="buffer">Buffer.</param>
    public void ExcuteGroupDeleteResult(ByteBuffer buffer)
    {

        // Someone was kicked or left. They are removed from both member caches, and Remove does
        // nothing for ids that are absent.
        GroupDeleteResult serverMsg = new GroupDeleteResult();
        serverMsg.Read(buffer);

        groupDeleteResult = serverMsg;
        LoginResponse login = LoginDataMode.GetInstance().mLoginResponse;
        FriendGroupOneMemberInfo info = null;
        crowMemberList.Remove(serverMsg.iUserID);
        if (chatMemberInfoDic.ContainsKey(serverMsg.iUserID))
        {
            info = chatMemberInfoDic[serverMsg.iUserID];
            chatMemberInfoDic.Remove(serverMsg.iUserID);

        }
        // When the logged-in user is the one removed, a notice is shown, all group and chat state
        // is cleared, and login group and power go to 0. The chat page is closed, keeping UIGame
        // and UILobby.
        if (login.userId == groupDeleteResult.iUserID)
        {

            // The group name must be read here, before ClearData sets currentGroupInfo to null.
            if (GetInstance().currentGroupInfo != null)
            {
                string groupName = CommonTool.GetStringByCharArray(GetInstance().currentGroupInfo.FriendGroupName);
                UIHintPanel.Instance.ShowBox(HintType.Hint_Yes, "您已经退出<color=#FF0000>" + groupName + "</color>群");
            }
            else
            {
                UIHintPanel.Instance.ShowBox(HintType.Hint_Yes, "您已经退出游戏群");
            }
            ClearData();
            login.iGroupID = 0;
            login.iPower = 0;

            ChatGameDataMode.GetInstance().ClearData();

							if (TTUIPageManager.GetInstance().IsActive("UIChatGame")) {

								Dictionary<string,string> hideFilter = new Dictionary<string, string>();
								hideFilter.Add("UIGame","UIGame");
								hideFilter.Add("UILobby","UILobby");
								TTUIPageManager.GetInstance().HideAllUIPage(hideFilter);

							}

        }
        else
        {

            // For another user, the refresh event is sent only if they were in the chat cache; the
            // online-list delete event is always sent.
            if(info != null){
                EventMgr.Instance.QueueEvent<FriendGroupOneMemberInfo>(EventConst.UICrowMemberList_RefreshData,info);
            }
            EventMgr.Instance.QueueEventData(EventConst.UICrowOnlineMemberList_DelMember, serverMsg.iUserID);

        }





    }

    /// <summary>
    /// 请求用户群数据
    /// </summary>
    /// <param name="buffer">Buffer.</param>
    public void ExcuteUserGroupList(ByteBuffer buffer)
    {
        
                // Rebuilds the current group from the user's group list. The group and the session
                // list are reset before the message is read.
                FriendGroupOneInfoList msg = new FriendGroupOneInfoList();

				currentGroupInfo = null;
				groupPlayInfoDic.Clear();

        msg.Read(buffer);
        if (msg.count > 0)
        {
            for (int i = 0; i < msg.count; i++)
            {
                // Each group with an id above 0 goes through SetCurrentGroupInfo. The first one
                // becomes current, and later ones overwrite its fields. With groups 5 and 8,
                // currentGroupInfo is the first list object but holds group 8's values.
                if (msg.groupInfos[i].iFriendGroupID > 0)
                {
                    SetCurrentGroupInfo(msg.groupInfos[i]);

   

                }

            }
            // A request from OpenCrowdList opens UIGameCircle whenever the list is non-empty, even
            // when no group id was above 0.
            if(reqGroupMbList != null)
            {

                reqGroupMbList = null;
                TTUIPageManager.GetInstance().ShowPage("UIGameCircle");

            }
            // Only the group master gets the login group id and master power set here, then the
            // session list is fetched with no callback.
            if (currentGroupInfo != null)
            {

                LoginResponse login = LoginDataMode.GetInstance().mLoginResponse;
                if (login.userId == currentGroupInfo.iMasterID)
                {

                    login.iGroupID = currentGroupInfo.iFriendGroupID;

                    login.iPower = (int)CrowdMemberPower.MemberPower_Master;
                }
                InitGetGroupPlayList(null);

            }
        }
        else
        {
            // An empty list produces a tip only for a request from OpenCrowdList.
            if(reqGroupMbList != null)
            {
                reqGroupMbList = null;
                UIBoxPanel.Instance.ShowTip("你不在游戏群中，无法访问！", FlyType.Fly_Down2Up);
            }
        }
    }





    /// <summary>
    /// 清除当前群信息
    /// </summary>
    public void ClearCurrentCrowdData()
    {

        // Acts only when there is a group with an id above 0. It drops lucky-money and chat
        // caches, sends the leave messages and clears the receive queue.
        int currentGrouId = GetInstance().GetCurrentGroupId();
        if (currentGrouId > 0)
        {


            ChatGameDataMode.GetInstance().getLuckyMoneyRespDict.Clear();
            if (ChatGameDataMode.GetInstance().gameChatMsgNotifyMsg.ContainsKey(currentGrouId))
            {

                ChatGameDataMode.GetInstance().gameChatMsgNotifyMsg[currentGrouId].Clear ();

            }

            SendLeaveGroup(currentGrouId);
            receiveDataQueue.Clear();

    		// Runs after SendLeaveGroup, whose session-leave step stores its own message in
    		// mLogonEnterSession, so that message is discarded here.
    		mLogonEnterSession = null;
        }


    }
    /// <summary>
    /// 当时群聊 的 发消息
    /// </summary>
    /// <param name="chatMsg">Chat MSG.</param>
    public void ToCrowdLogonSendChatMsgNotify(LogonSendChatMsgNotify chatMsg)
    {

        int currentGroupId = GetInstance().GetCurrentGroupId();


   


        // The echo is sent for every notice before any checks, including duplicates and notices
        // for other groups.
        ChatGameDataMode.GetInstance().SendLogonSendChatMsgNotifyEcho(chatMsg.msgId, chatMsg.targettype);


        string chatMsgId = CommonTool.GetStringByCharArray(chatMsg.msgId);


		Dictionary<int, Dictionary<string, LogonSendChatMsgNotify>> data = ChatGameDataMode.GetInstance ().gameChatMsgNotifyMsgDic;

		// A message id already cached for the current group is dropped.
		if (data.ContainsKey (currentGroupId) && data[currentGroupId].ContainsKey(chatMsgId)) {

			Debuger.LogError("还有相同 msgId>>" + chatMsgId);

			return;

		}

        FriendGroupOneMemberInfo mbInfo = null;
        // An unknown sender is built from the message's JSON content in the same way as in
        // InitGroupOneMemberInfoByRedInfo.
        if (!chatMemberInfoDic.ContainsKey(chatMsg.senderid))
        {


            string content = CommonTool.GetStringByCharArray(chatMsg.content);
            object obj = MiniJSON.jsonDecode(content);
            JsonData jd = JsonMapper.ToObject(MiniJSON.jsonEncode(obj));
            Debuger.LogError("jsStr>>" + content);


            string name = chatMsg.senderid.ToString();
            if (jd.Keys.Contains("name"))
            {
                name = jd["name"].ToString();
            }
            string url = string.Empty;
            if (jd.Keys.Contains("url"))
            {
                url = jd["url"].ToString();
            }
            mbInfo = new FriendGroupOneMemberInfo();
            mbInfo.InitMemberInfo(chatMsg.senderid, name, url, (int)(CrowdMemberPower.MemberPower_Normal));
            AddChatMemberInfos(mbInfo);

        }

        // Only messages for the group that is still current get filled in with cached name and
        // head URL, then stored and announced.
        if (currentGroupInfo != null && currentGroupInfo.iFriendGroupID == chatMsg.targetId)
        {

            // The block above adds the sender when missing. AddChatMemberInfos skips the logged-in
            // user and ids of 0 or below, so such a sender missing here takes the info read above.
            FriendGroupOneMemberInfo oneInfo = chatMemberInfoDic.ContainsKey(chatMsg.senderid) ? chatMemberInfoDic[chatMsg.senderid] : mbInfo;
            chatMsg.name = CommonTool.GetStringByCharArray(oneInfo.name);
            chatMsg.headURL = CommonTool.GetStringByCharArray(oneInfo.headURL);
            chatMsg.targetId = currentGroupId;
            ChatGameDataMode.GetInstance().AddLogonSendChatMsgNotify(currentGroupId, chatMsg);
            // The stored message is also set as currentChatMsg before the notify event is queued.
            ChatGameDataMode.GetInstance().currentChatMsg = chatMsg;
			EventMgr.Instance.QueueEvent(EventConst.UIChatGame_UIChatFriend_Notify);

        }


    }

    /// <summary>
    /// 请求当前群用户信息  
    /// </summary>
    public void ReqShowMemberList()
    {
        // Shows the loading page and requests the member list with the fixed arguments 1 and 20;
        // currentGroupInfo must be non-null here. The loading page closes as soon as the reply
        // arrives.
        TTUIPageManager.GetInstance().ShowPage("UILoading");

        Dictionary<int, FriendGroupOneMemberInfo> memberInfoDict = GetInstance().chatMemberInfoDic;
        int userId = LoginDataMode.GetInstance().mLoginResponse.userId;
        int iFriendGroupID = GetInstance().currentGroupInfo.iFriendGroupID;
        string url = AppConst.GetgrowMemberList(userId, 1, 20, iFriendGroupID);

        TTUIRoot.Instance.StartCoroutine(CommonTool.RequestWWW(url, (WWW www) =>
                {
                    TTUIPageManager.GetInstance().ClosePageHide("UILoading");
                    JsonData jd = JsonMapper.ToObject(www.text);
                    if (jd.Keys.Contains("data"))
                    {
                        JsonData data = jd["data"];
                        if (data.Keys.Contains("pagetotal"))
                        {

                            int pagetotal = 0;
							int currentPage = 0;
							int count = 0;
                            int.TryParse(data["pagetotal"].ToString(), out pagetotal);
							int.TryParse(data["currentPage"].ToString(),out currentPage);
							// The group's count becomes 0 when the reply has no "count" key.
							if(data.Keys.Contains("count")){

								int.TryParse(data["count"].ToString(),out count);

							}

							GetInstance().currentGroupInfo.count = count;
							Debuger.LogError("请求页数反馈 currentPage>>>>>>>>>>>" + currentPage + ",pagetotal:" + pagetotal + ",count:" + count);
							JsonData listData = data["list"];
							int count1 = listData.Count;


							if (count1 > 0) {

								currentPage ++;
								// Each listed member is merged with realPower true, so server
								// powers override cached ones. UICrowdInfo opens only when the
								// reply has "data" with "pagetotal".
								for (int i = 0; i < count1; i++) {

									FriendGroupOneMemberInfo oneInfo = new FriendGroupOneMemberInfo ();
									oneInfo.InitByJsonData (listData [i]);
									AddChatMemberInfos (oneInfo, true);

								}
							}
							TTUIPageManager.GetInstance().ShowPage("UICrowdInfo");
                            




                        }


                    }


                }));




    }

    #region friend chat
    /// <summary>
    /// 请求 发送 添加好友
    /// </summary>
    public void SendFriendGroupAddMemberReq(int groupId)
    {
        FriendGroupAddMemberReq msg = new FriendGroupAddMemberReq();
        msg.iFriendGroupID = groupId;
        SendMessage(msg.GetByteBuffer(), true);
    }

    /// <summary>
    /// 打开群列表
    /// </summary>
    public void OpenCrowdList()
    {

        // A known group opens its page directly; otherwise the member-list request is marked so
        // that its reply opens the page or shows a tip.
        if (currentGroupInfo != null)
        {
            TTUIPageManager.GetInstance().ShowPage("UIGameCircle");
        }
        else
        {

            SendReqFriendGroupOneMemberInfoList(true);

        }


    }



    /// <summary>
    /// 初始化 请求到的 组员信息
    /// </summary>
    /// <param name="buffer">Buffer.</param>
    public void InitGroupUserInfoRes(ByteBuffer buffer)
    {

        // Stores the member and raises the search event only when power is non-zero; a power of 0
        // is ignored.
        GroupUserInfoRes serverMsg = new GroupUserInfoRes();
        serverMsg.Read(buffer);
        FriendGroupOneMemberInfo memberInfo = new FriendGroupOneMemberInfo();
        memberInfo.iUserID = serverMsg.iUserID;
        memberInfo.name = serverMsg.name;
        memberInfo.headURL = serverMsg.headURL;
        memberInfo.iPower = serverMsg.iPower;
        if (memberInfo.iPower == 0)
        {

        }
        else
        {

            crowMemberList[memberInfo.iUserID] = memberInfo;
            EventMgr.Instance.QueueEventData(EventConst.UICrowMemberList_SeachMbInfo, memberInfo);
        }



    }

    /// <summary>
    /// 请求进入群
    /// </summary>
    public void SendEnterGroup()
    {
        // Sends the group enter, records the session id on currentGroupInfo (which must be
        // non-null), then sends the session enter, in that order.
        if (selectGroupPlayInfo != null) {

            FriendGroupEnter msg = new FriendGroupEnter();

            msg.iFriendGroupID = selectGroupPlayInfo.groupid;
            SendMessage(msg.GetByteBuffer(), true);
            currentGroupInfo.currentSessionId = selectGroupPlayInfo.id;
            SendEnterGroupSession (selectGroupPlayInfo.groupid, selectGroupPlayInfo.id);
        } else {
            UIBoxPanel.Instance.ShowTip("该群已经不存在",FlyType.Fly_Down2Up);
        }

    }

	/// <summary>
	/// 请求进入群 场
	/// </summary>
	/// <param name="groupId">Group identifier.</param>
	/// <param name="sessionId">Session identifier.</param>
	public void SendEnterGroupSession(int groupId, int sessionId){

		// Keeps the sent message as the current session request.
		LogonEnterSession msg = new LogonEnterSession ();
		msg.GroupID = groupId;
		msg.SessionID = sessionId;
		SendMessage (msg.GetByteBuffer (), true);

		this.mLogonEnterSession = msg;

	}

	/// <summary>
	/// Uses session id 0 to leave the group's session and keeps that message as well.
	/// </summary>
	public void SendLeaveGroupSession(int groupId){

		LogonEnterSession msg = new LogonEnterSession ();
		msg.GroupID = groupId;
		msg.SessionID = 0;
		SendMessage (msg.GetByteBuffer (), true);

		this.mLogonEnterSession = msg;
	}


    /// <summary>
    /// Clears the selected session and the current group's session id, then sends the group leave
    /// followed by the session leave.
    /// </summary>
    public void SendLeaveGroup(int groupId)
    {

        if (currentGroupInfo != null)
        {

            currentGroupInfo.currentSessionId = 0;

        }
        selectGroupPlayInfo = null;
        FriendGroupLeave msg = new FriendGroupLeave();
        msg.iFriendGroupID = groupId;
        SendMessage(msg.GetByteBuffer(), true);
		SendLeaveGroupSession (groupId);

    }

    /// <summary>
    /// 清除 聊天  和群信息
    /// </summary>
    public void ClearData()
    {

        // Resets all group, member and session state; the login response's group and power are
        // left for the caller to reset.
        friendSuccessNotifyDic.Clear();
        currentGroupInfo = null;
        groupEnterManagerCheckList.Clear();
        reqNoHeadUrlIdDic.Clear();
        outCrowFriendInfos.Clear();
        receiveDataQueue.Clear();
        reqGroupMbList = null;

        chatMemberInfoDic.Clear();
        crowMemberList.Clear();

	    mLogonEnterSession = null;
        
		selectGroupPlayInfo=null;
		groupPlayInfoDic.Clear();

    }

    /// <summary>
    /// 请求 设置消息
    /// </summary>
    /// <param name="userId">User identifier.</param>
    /// <param name="ipower">Ipower.</param>
    public void SendGroupSetMemberPower(int userId, int ipower)
    {

        GroupSetMemberPower serverMsg = new GroupSetMemberPower();

        // Sends only when there is a group with an id above 0; otherwise nothing is sent and
        // GetCurrentGroupId logs an error.
        if (GetInstance().GetCurrentGroupId() > 0)
        {

            serverMsg.iGroupID = GetInstance().GetCurrentGroupId();
            serverMsg.iPower = ipower;
            serverMsg.iSetUserID = userId;
            SendMessage(serverMsg.GetByteBuffer(), true);

        }





    }

    /// <summary>
    /// 请求踢人  该离开房间
    /// </summary>
    /// <param name="userId">User identifier.</param>
    public void SendGroupKick(int userId)
    {
        // Like SendGroupSetMemberPower, sends only with a current group whose id is above 0.
        if (GetInstance().GetCurrentGroupId() > 0)
        {
            GroupKick serverMsg = new GroupKick();
            serverMsg.iKickGroupID = GetInstance().GetCurrentGroupId();
            serverMsg.iKickUserID = userId;
            SendMessage(serverMsg.GetByteBuffer(), true);

        }
    }
    /// <summary>
    /// 请求 删除好友
    /// </summary>
    /// <param name="iFriendID">I friend I.</param>
    public void SendFriendDelete(int iFriendID)
    {

        ReqFriendDelete msg = new ReqFriendDelete();

        msg.iFriendID = iFriendID;

        SendMessage(msg.GetByteBuffer(), true);


    }

    /// <summary>
    /// 群主更改 变更处理
    /// </summary>
    /// <param name="buffer">Buffer.</param>
    public void InitGroupNewMaster(ByteBuffer buffer){

        // Applies a new group master. The group's master id changes only for the matching current
        // group. Login power and cached member powers change only when the login group id matches.
        GroupNewMaster serverMsg = new GroupNewMaster();
        serverMsg.Read(buffer);
        LoginResponse login = LoginDataMode.GetInstance().mLoginResponse;

        if (currentGroupInfo != null && currentGroupInfo.iFriendGroupID == serverMsg.iGroupID)
        {

            currentGroupInfo.iMasterID = serverMsg.iNewMasterID;

        }

        if (login.iGroupID > 0 && login.iGroupID == serverMsg.iGroupID)
        {


            // The user becomes master if named; a former master is demoted to normal, and other
            // powers are unchanged.
            if (login.userId == serverMsg.iNewMasterID)
            {

                login.iPower = (int)CrowdMemberPower.MemberPower_Master;
            }else if(login.iPower == (int)CrowdMemberPower.MemberPower_Master){

                login.iPower = (int)CrowdMemberPower.MemberPower_Normal;
            }

            // Any cached master is demoted first and then the new master is promoted, so if the
            // new master already had master power they still end with it.
            foreach (var item in chatMemberInfoDic)
            {

                FriendGroupOneMemberInfo mb = item.Value;
                if (mb.iPower == (int)CrowdMemberPower.MemberPower_Master)
                {

                    mb.iPower = (int)CrowdMemberPower.MemberPower_Normal;


                }
                if (mb.iUserID == serverMsg.iNewMasterID)
                {

                    mb.iPower = (int)CrowdMemberPower.MemberPower_Master;


                }



            }

            foreach (var item in crowMemberList)
            {

                FriendGroupOneMemberInfo mb = item.Value;
                if (mb.iPower == (int)CrowdMemberPower.MemberPower_Master)
                {

                    mb.iPower = (int)CrowdMemberPower.MemberPower_Normal;


                }
                if (mb.iUserID == serverMsg.iNewMasterID)
                {

                    mb.iPower = (int)CrowdMemberPower.MemberPower_Master;

                }



            }


        }


    }


    /// <summary>
    /// 发出群解散 请求
    /// </summary>
    public void SendGroupDelete(int iGroupID)
    {

        ReqGroupDelete msg = new ReqGroupDelete();

        msg.iGroupID = iGroupID;

        SendMessage(msg.GetByteBuffer(), true);


    }

    /// <summary>
    /// 处理入退群返回
    /// </summary>
    /// <param name="buffer">Descbuffer.</param>
    public void ExcuteEnterGroupCheck(ByteBuffer buffer)
    {

        // The buffer holds a count followed by that many records. The list is rebuilt, and for a
        // repeated user id the last record wins.
        int count = buffer.ReadInt();
        groupEnterManagerCheckList.Clear();
        Debuger.Log("待审核个数：" + count);
        for (int i = 0; i < count; i++)
        {

            GroupEnterManagerCheck serverMsg = new GroupEnterManagerCheck();
            serverMsg.Read(buffer);
            if (!groupEnterManagerCheckList.ContainsKey(serverMsg.iUserID))
            {

                groupEnterManagerCheckList.Add(serverMsg.iUserID, serverMsg);
            }
            else
            {

                groupEnterManagerCheckList[serverMsg.iUserID] = serverMsg;

            }


        }
        // The update event is raised only while the check page is open.
        if (TTUIPageManager.GetInstance().IsActive("UICrowCheckMbList"))
        {
            EventMgr.Instance.QueueEvent(EventConst.UICrowCheckMbList_UpdateList);
        }
    }

    /// <summary>
    /// 请求 进入管理 list 授权处理
    /// </summary>
    /// <param name="iCheckGroupID">I check group I.</param>
    /// <param name="iCheckUserID">I check user I.</param>
    /// <param name="isAgree">If set to <c>true</c> is agree.</param>
    public void ReqGroupEnterManagerCheckResult(int iCheckGroupID, int iCheckUserID, bool isAgree)
    {
        GroupEnterManagerCheckResult msg = new GroupEnterManagerCheckResult();
        msg.iCheckGroupID = iCheckGroupID;
        msg.iCheckUserID = iCheckUserID;
        msg.bAgree = isAgree;
        SendMessage(msg.GetByteBuffer(), true);

    }


    /// <summary>
    /// 修改收到的信息反馈群消息
    /// </summary>
    public void ModifiedFriendGroupOneInfo(ModifGroupInfoRes msg)
    {
      
        // Changes apply only to the current group and only on success; any type other than
        // GroupName is treated as a notice change.
        if (currentGroupInfo != null && currentGroupInfo.iFriendGroupID == msg.GroupID)
        {

            if (msg.bSuccess)
            {

                if (msg.iType == (int)eModifGroupInfoType.GroupName)
                {

                    currentGroupInfo.FriendGroupName = msg.NewGroupName;

                }
                else
                {

                    currentGroupInfo.FriendGroupNotice = msg.NewGroupNotice;

                }


            }


        }
        else
        {

            Debuger.LogError("没有此群" + msg.GroupID);

        }


    }

    /// <summary>
    /// 请求修改 公告信息
    /// </summary>
    public void ModifGroupInfos(int type, string info)
    {



        // The name is cut by Util.GetStringLenght to 64 and the notice to 256. An unknown type is
        // logged but the message is still sent with neither field set.
        if (currentGroupInfo == null)
        {

            UIBoxPanel.Instance.ShowTip("没有此群!", FlyType.Fly_Down2Up);
            return;

        }

        ModifGroupInfo msg = new ModifGroupInfo();
        msg.iType = type;
        msg.iGroupID = currentGroupInfo.iFriendGroupID;

        if (type == (int)eModifGroupInfoType.GroupName)
        {

            msg.NewGroupName = Util.GetStringLenght(info, 64);



        }
        else if (type == (int)eModifGroupInfoType.Notice)
        {

            msg.NewGroupNotice = Util.GetStringLenght(info, 256);



        }
        else
        {


            Debuger.LogError("错误修改类型" + type);
        }

        SendMessage(msg.GetByteBuffer(), true);


    }

    public void ExcuteModifGroupInfoRes(ByteBuffer buffer)
    {

        // Applies the result and raises the refresh event, also for failed changes.
        ModifGroupInfoRes serverMsg = new ModifGroupInfoRes();
        serverMsg.Read(buffer);

        ModifiedFriendGroupOneInfo(serverMsg);
        EventMgr.Instance.QueueEvent<ModifGroupInfoRes>(EventConst.UIFreshCrowInfoList, serverMsg);
    }

#endregion

    /// <summary>
    /// 查询当前群成员用户信息
    /// </summary>
    public void SendGetGroupUserInfo(int groupid, int userId)
    {

        GetGroupUserInfo msg = new GetGroupUserInfo();
        msg.iGroupID = groupid;
        msg.iUserID = userId;
        SendMessage(msg.GetByteBuffer(), true);

    }




    /// <summary>
    /// All outgoing messages here go through the NetworkManager fetched from AppFacade on each
    /// call; every caller in this class passes true for isMain.
    /// </summary>
    public void SendMessage(ByteBuffer buffer, bool isMain)
    {

        (AppFacade.Instance.GetManager("NetworkManager") as NetworkManager).SendMessage(buffer, isMain);


    }


    /// <summary>
    /// Gets the thunder number.
    /// </summary>
    /// <returns>The thunder number.</returns>
    /// <param name="redCount">Red count.</param>
    /// <param name="mine">Mine.</param>
    /// <param name="userGetRecords">User get records.</param>
    public int GetThunderNum(int redCount, int[] mine, Dictionary<int, LuckyMoneyRecord> userGetRecords)
    {


		// Counts hits between the grabbed packet amounts and the mine values. It needs the current
		// session's settings and returns 0 without them.
		GroupPlayInfo playInfo = GroupDataMode.GetInstance().GetCurrentGroupPlayInfo();
		if (playInfo == null) {

			Debuger.LogError ("没有找到场次配置信息......");
			return 0;

		}

        Dictionary<int, int> mineDic = new Dictionary<int, int>();
        // One counter per distinct mine value, starting at 0.
        for (int j = 0; j < mine.Length; j++)
        {

            mineDic[mine[j]] = 0;
        }



        foreach (var item in userGetRecords.Values)
        {
            
			// Records with a user id of 0 or below are skipped only for a 7-packet round without
			// sevenDeathHitMine or a 9-packet round without nineDeathHitMine; otherwise they
			// count.
			if (redCount == 7 && !playInfo.sevenDeathHitMine) {

				if (item.userId <= 0) {
					continue;
				}

			} else if (redCount == 9 && !playInfo.nineDeathHitMine) {

				if(item.userId <= 0){
					continue;
				}
			}

            for (int j = 0; j < mine.Length; j++)
            {

                int mineValue = mine[j];
                // The IndexOf check counts a repeated mine value once per record. With mine {3, 3}
                // a matching record adds 1 to key 3, not 2.
                if (CommonTool.IsBombMoney(mineValue, item.money) && System.Array.IndexOf(mine, mineValue) == j)
                {

                    mineDic[mineValue]++;

                }


            }


        }
        int allThuerNum = 0;
        // For 9 packets, one mine value with no hits makes the total 0. With hits 3→2 and 5→0 the
        // result is 0 for 9 packets and 2 for any other count.
        if (redCount == 9) {

            foreach (var item in mineDic.Values)
            {

                if (item == 0) {
                    allThuerNum = 0;
                    break;
                }
                allThuerNum += item;

            }

        } else {

            foreach (var item in mineDic.Values)
            {


                allThuerNum += item;

            }
        }


        return allThuerNum;


    }



    /// <summary>
    /// True only when a login response exists and the current group's master id equals the user id.
    /// </summary>
    public bool isCurrentGroupMaster(){

        if (LoginDataMode.GetInstance ().mLoginResponse != null) {
            int userId = LoginDataMode.GetInstance ().mLoginResponse.userId;
            if (currentGroupInfo != null && currentGroupInfo.iMasterID == userId) {
                return true;
            }
        }
        return false;

    }

    #endregion


}
