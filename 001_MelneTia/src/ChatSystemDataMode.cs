/*
 * Holds the client's one-to-one chat state as a lazily created singleton. It keeps a recent-chat
 * list of partners, saved as JSON in a per-user cache file. It also keeps per-partner message
 * queues and a lookup of messages by id. At login, InitChatRecordsList reads the cache into
 * tempRecordsDic and then pages through the server's friend history over HTTP. Once every page has
 * arrived, RealHistoryPersonChat merges the two into chatRecordsList and seeds the queues. Socket
 * replies come through HandleChatMsg and HandleFriend. Chat replies and history reports depend on
 * sendChatMsgReq and mLogonGetChatMsgReq, which are stored just before each request is sent.
 */
using com.talnotia.protocol;
using CSProtocol;
using MelneTia.UI;
using LitJson;
using MySocket;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Framework;

public class ChatSystemDataMode
{
    /// <summary>
    /// Backing field for GetInstance. It is only assigned there, so state is reset through
    /// ClearData rather than by creating a new instance.
    /// </summary>
    private static ChatSystemDataMode _instance;

    /// <summary>
    /// Partner ids whose friend history has already been fetched. ExcutePersonHistory stores each
    /// id as both key and value, and SendPersonHistoryGetChatMsgReq only checks the key to skip a
    /// repeat request.
    /// </summary>
    public Dictionary<int, int> reqHistoryChatUserIdDic = new Dictionary<int, int>();

    //本地缓存
    public Dictionary<int, ChatRecordUserData> tempRecordsDic = new Dictionary<int, ChatRecordUserData>();

    //最近聊天玩家记录
    public List<ChatRecordUserData> chatRecordsList = new List<ChatRecordUserData>();
    /// <summary>
    /// Index over chatRecordsList by chatUserId. Both collections hold the same objects, so every
    /// method that adds a record adds it to both, and an edit made through one is seen in the
    /// other.
    /// </summary>
    public Dictionary<int, ChatRecordUserData> chatRecordsDic = new Dictionary<int, ChatRecordUserData>();

    //当前选中的聊天记录
    public ChatRecordUserData currtchatRecord;

    //聊天消息列表 [聊天着Id, 聊天消息]
    public Dictionary<int, List<LogonSendChatMsgNotify>> chatToFriendsMsg = new Dictionary<int, List<LogonSendChatMsgNotify>>();

    //聊天信息的Id [msgId, 聊天消息]
    public Dictionary<string, LogonSendChatMsgNotify> chatToFirendsNotifyDic = new Dictionary<string, LogonSendChatMsgNotify>();

    //发送聊天信息请求
    public LogonSendChatMsgReq sendChatMsgReq;

    //服务器通知收到聊天信息通知
    public LogonSendChatMsgNotify currentChatMsg;

    //聊天验证加好友成功
    public LogonSendChatMsgNotify currentAddSuccMsg;

    //请求历史聊天记录（好友对话）
    private LogonGetChatMsgReq mLogonGetChatMsgReq;
    //历史聊天记录的消息队列
    List<HistoryOneChatMsgInfo> historyChatInfoList;



    //请求历史聊天分页记录
    public int hisoryChatPage = 0;
    //历史聊天记录 (key:好友ID ALL)
    public Dictionary<int, HistoryPersonChat> hisChatContentList = new Dictionary<int, HistoryPersonChat>();


    /// <summary>
    /// Creates the instance on the first call and returns that same object on every later call.
    /// </summary>
    public static ChatSystemDataMode GetInstance()
    {
        if (_instance == null)
        {
            _instance = new ChatSystemDataMode();
        }

        return _instance;
    }


    //设置已读状态
    public void SetReadChatRecord(int senduserId)
    {
        if (chatRecordsDic.ContainsKey(senduserId))
        {
            chatRecordsDic[senduserId].isRead = true;
        }
        // The red-point event is queued and the cache file rewritten even when the id has no
        // record.
        EventMgr.Instance.QueueEvent(EventConst.UILogin_RedPoint);

        SaveChatRecordsList();
    }

    /// <summary>
    /// Counts records whose isRead is false; an empty list gives 0.
    /// </summary>
    public int GetNoReadChatRecord()
    {
        int result = 0;

        if (this.chatRecordsList.Count > 0)
        {
            for (int i = 0; i < chatRecordsList.Count; i++)
            {
                if (!chatRecordsList[i].isRead)
                    result++;
            }
        }

        return result;
    }

    /// <summary>
    /// Returns null for a partner with no recent-chat record.
    /// </summary>
    public ChatRecordUserData GetChatRecordUserData(int userId)
    {
        if (chatRecordsDic.ContainsKey(userId))
        {
            return chatRecordsDic[userId];
        }

        return null;
    }


    //聊天好友消息
    public void AddChatRecordUserData(ChatRecordUserData chatRecord)
    {
        // An existing partner's record is updated in place rather than replaced. It keeps its
        // position in chatRecordsList, and both collections keep pointing at the same object.
        if (chatRecordsDic.ContainsKey(chatRecord.chatUserId))
        {
            ChatRecordUserData record = chatRecordsDic[chatRecord.chatUserId];
            record.chatUserId = chatRecord.chatUserId;
            record.niceName = chatRecord.niceName;
            record.sendHeadUrl = chatRecord.sendHeadUrl;
            record.content = chatRecord.content;
            record.type = chatRecord.type;
            record.sex = chatRecord.sex;
            record.address = chatRecord.address;
            record.receiveTime = chatRecord.receiveTime;
            record.isRead = chatRecord.isRead;
            record.msgId = chatRecord.msgId;

            // currtchatRecord is set to the incoming object, not to the stored record that was
            // just updated.
            currtchatRecord = chatRecord;
            EventMgr.Instance.QueueEvent(EventConst.UIChatRecord_UpdateChatRecord);
        }
        else
        {
            currtchatRecord = chatRecord;
            // New partners go to the front of the list while updated ones stay where they are, so
            // the list is not kept in time order until RealHistoryPersonChat sorts it.
            chatRecordsList.Insert(0, chatRecord);
            chatRecordsDic.Add(chatRecord.chatUserId, chatRecord);
            EventMgr.Instance.QueueEvent(EventConst.UIChatRecord_AddChatRecord);
        }

        // Both branches raise the red-point event and persist the whole list, so every change
        // rewrites the cache file.
        EventMgr.Instance.QueueEvent(EventConst.UILogin_RedPoint);
        SaveChatRecordsList();
    }



    //清空缓存
    public void ClearData()
    {
        // Resets in-memory chat state only. The cache file written by SaveChatRecordsList stays on
        // disk, and InitChatRecordsList reads it back on the next call.
        chatToFriendsMsg.Clear();
        chatToFirendsNotifyDic.Clear();
        sendChatMsgReq = null;
        currentAddSuccMsg= null;
        currentChatMsg = null;

        reqHistoryChatUserIdDic.Clear();
        chatRecordsList.Clear();
        chatRecordsDic.Clear();

        tempRecordsDic.Clear();
        currtchatRecord = null;
        historyChatInfoList = null;
        hisChatContentList.Clear();
        hisoryChatPage = 0;
    }

    //获取私聊的消息
    public LogonSendChatMsgNotify GetChatToFirendsNotify(string msgId)
    {
        // Keys are the text form made by CommonTool.GetStringByCharArray in
        // AddLogonSendChatMsgNotify. A miss logs an error and returns null.
        if (chatToFirendsNotifyDic.ContainsKey(msgId))
        {
            return chatToFirendsNotifyDic[msgId];
        }

        UnityEngine.Debug.LogError("没有这条消息：" + msgId);
        return null;
    }

    //初始化聊天记录缓存
    public void InitChatRecordsList()
    {
        // Local records are loaded into tempRecordsDic only. chatRecordsList and chatRecordsDic
        // stay empty until RealHistoryPersonChat merges them with the server history.
        chatRecordsList.Clear();
        chatRecordsDic.Clear();
        tempRecordsDic.Clear();

        // The cache file name is the logged-in user's id followed by _ChatRecord.txt, so each
        // account on the device keeps its own list.
        string idStr = LoginDataMode.GetInstance().mLoginResponse.userId.ToString();
        string dirPath = CommonTool.GetLocalCatchDir(EnumManager.CatchType.Chat) + "/";
        R_Tools.Debuger.Log("InitChatRecordsList dir>>>" + dirPath);

        // A missing directory means there is no cache. It is created with an empty file and
        // nothing is loaded.
        if (!Directory.Exists(dirPath))
        {
            Directory.CreateDirectory(dirPath);
            File.WriteAllText(dirPath + idStr + "_ChatRecord.txt", string.Empty);
        }
        else
        {
            if (File.Exists(dirPath + idStr + "_ChatRecord.txt"))
            {
                byte[] read = File.ReadAllBytes(dirPath + idStr + "_ChatRecord.txt");
                var str = Encoding.UTF8.GetString(read);
                // A file holding only whitespace counts as empty. Otherwise it must hold a JSON
                // array, as written by SaveChatRecordsList.
                if (str != null && str.TrimEnd() != string.Empty)
                {
                    JsonData lstArray = JsonMapper.ToObject(str);
                    for (int i = 0; i < lstArray.Count; i++)
                    {
                        ChatRecordUserData chatRecord = new ChatRecordUserData();
                        chatRecord.InitUserData(lstArray[i]);
                        // Indexer assignment means a chatUserId repeated in the file keeps its
                        // last entry instead of throwing.
                        tempRecordsDic[chatRecord.chatUserId] = chatRecord;
                    }
                }
            }
        }

        //再从服务端加载数据到你本地，对比时间节点做拼接
        hisChatContentList.Clear();
        // The collected history and the page counter are reset before the first request, because
        // GetChatToFriendHistory compares hisoryChatPage against the page total.
        hisoryChatPage = 0;
        // Fetches page 1 of the server history. RealHistoryPersonChat runs when every page has
        // arrived and merges it with tempRecordsDic.
        GetChatToFriendHistory(1);
    }

    /// <summary>
    /// Builds the recent-chat list only from partners in hisChatContentList. A partner already in
    /// tempRecordsDic keeps its cached read flag, time and type, but takes content, name and head
    /// URL from the server. Other partners are built from the history entry alone. Cached partners
    /// absent from the server history are not added.
    /// </summary>
    public void RealHistoryPersonChat()
    {
        // With no collected history, nothing happens, not even the red-point event.
        if (hisChatContentList.Count > 0)
        {
            var emr = hisChatContentList.GetEnumerator();
            while (emr.MoveNext())
            {
                var info = emr.Current;
                var his = info.Value;

                if (tempRecordsDic.ContainsKey(his.friendId))
                {
                    ChatRecordUserData chatRecord = tempRecordsDic[his.friendId];
                    chatRecord.content = his.content;
                    chatRecord.niceName = his.friendName;
                    chatRecord.sendHeadUrl = his.headUrl;

                    chatRecordsList.Add(chatRecord);
                    // Add throws on a key already present, so this expects chatRecordsDic to start
                    // empty, as InitChatRecordsList leaves it.
                    chatRecordsDic.Add(chatRecord.chatUserId, chatRecord);
                }
                else
                {
                    ChatRecordUserData tmp = new ChatRecordUserData();
                    tmp.InitHistoryPersonChat(his);
                    chatRecordsList.Add(tmp);
                    chatRecordsDic.Add(tmp.chatUserId, tmp);
                }
            }

            int count = chatRecordsList.Count;

            if (count > 0)
            {
                // The comparator b minus a sorts newest first. For receiveTime 100 and 200 it
                // returns 100, so the record at 200 comes first.
                chatRecordsList.Sort(
                    delegate (ChatRecordUserData a, ChatRecordUserData b)
                    {
                        return b.receiveTime - a.receiveTime;
                    });

                R_Tools.Debuger.Log("初始化聊天记录>>" + count);
                // Each record seeds its partner's queue in chatToFriendsMsg with one message. The
                // message carries the record's last content, time and type, is marked as a friend
                // message and is addressed to the logged-in user.
                for (int i = 0; i < count; i++)
                {
                    ChatRecordUserData rec = chatRecordsList[i];

                    LogonSendChatMsgNotify seedMsg = new LogonSendChatMsgNotify();
                    seedMsg.msgId = Framework.Util.GetStringLenght("1", 20);
                    seedMsg.sendtime = rec.receiveTime;
                    seedMsg.senderid = rec.chatUserId;
                    seedMsg.content = Framework.Util.GetStringLenght(rec.content, 1024);
                    seedMsg.targettype = (byte)EnumManager.TargetType.Friend;
                    seedMsg.targetId = LoginDataMode.GetInstance().mLoginResponse.userId;
                    seedMsg.type = rec.type;

                    AddLogonSendChatMsgNotify(
                        seedMsg.senderid,
                        seedMsg);
                }
            }

            EventMgr.Instance.QueueEvent(EventConst.UILogin_RedPoint);
        }
    }

    /// <summary>
    /// Requests one page of the friend history list through a coroutine on TTUIRoot. The reply adds
    /// partners to hisChatContentList and calls RealHistoryPersonChat once collection is complete.
    /// </summary>
    public void GetChatToFriendHistory(int page)
    {
        int userId = LoginDataMode.GetInstance().mLoginResponse.userId;
        string url = Framework.AppConst.GetchatToFriendHistory(userId, page, 300);

        R_Tools.Debuger.LogError("请求历史聊天数据>>>"+url);

        TTUIRoot.Instance.StartCoroutine(
            CommonTool.RequestWWW(url, (www) =>
            {
                UnityEngine.Debug.Log("请求历史聊天数据 返回>>" + www.text.Trim());
                // A reply without a data object, or with data but no pagetotal, ends here, and
                // this reply does not reach RealHistoryPersonChat.
                JsonData jd = JsonMapper.ToObject(www.text);
                if (jd.Keys.Contains("data"))
                {
                    JsonData jdata = jd["data"];
                    if (jdata.Keys.Contains("pagetotal"))
                    {
                        int pagetotal = 0;
                        int currentPage = 0;
                        int count = 0;
                        // TryParse leaves 0 when a field does not parse, so an unreadable
                        // pagetotal or currentPage is treated as 0.
                        int.TryParse(jdata["pagetotal"].ToString(), out pagetotal);
                        int.TryParse(jdata["currentPage"].ToString(), out currentPage);
                        if (jdata.Keys.Contains("count"))
                        {
                            int.TryParse(jdata["count"].ToString(), out count);
                        }

                        R_Tools.Debuger.LogError("请求页数反馈 currentPage>>>>>>>>>>>" + currentPage+ ",pagetotal:"+ pagetotal);

                        // A missing or zero count ends the reply before any merge, so the cached
                        // records in tempRecordsDic stay out of chatRecordsList.
                        if (count <= 0)
                            return;

                        // count is the total number of partners. Once that many have been
                        // collected, the merge runs without reading this page's list.
                        if (hisChatContentList.Count >= count)
                        {
                            RealHistoryPersonChat();
                            return;
                        }

                        int selfId = LoginDataMode.GetInstance().mLoginResponse.userId;
                        JsonData list = jdata["list"];
                        if (list.Count > 0)
                        {
                            int len = list.Count;

                            // hisoryChatPage counts replies whose list was not empty, not page
                            // numbers, and it is this count that is compared with pagetotal.
                            hisoryChatPage++;

                            for (int i = 0; i < len; i++)
                            {
                                HistoryPersonChat his = new HistoryPersonChat();
                                his.InitJsonData(list[i]);

                                // A partner already collected from an earlier page, or the
                                // logged-in user's own id, is skipped. This keeps the Add below
                                // from hitting a duplicate key.
                                if (hisChatContentList.ContainsKey(his.friendId) || selfId == his.friendId)
                                {
                                    R_Tools.Debuger.LogError("有相同的聊天记录玩家ID have the same userId:" + his.friendId);
                                    continue;
                                }

                                hisChatContentList.Add(his.friendId, his);
                            }
                        }

                        // Only the reply for page 1 starts the requests for the other pages. A
                        // later page finishes the list once every page has replied, in whatever
                        // order they arrive.
                        if (currentPage == 1)
                        {
                            if (currentPage < pagetotal)
                            {
                                // For pagetotal 3, the page-1 reply requests pages 2 and 3 at
                                // once. Once both reply with entries, hisoryChatPage reaches 3,
                                // and the later of the two runs the merge.
                                for(int i= currentPage+1;i <= pagetotal; i++)
                                {
                                    this.GetChatToFriendHistory(i);
                                }
                            }
                            else
                            {
                                // With a single page, the page-1 reply merges right away.
                                RealHistoryPersonChat();
                            }
                        }
                        else
                        {
                            if (hisoryChatPage >= pagetotal)
                            {
                                RealHistoryPersonChat();
                            }
                        }
                    }
                }
            })
        );
    }

    //保存聊天缓存
    public void SaveChatRecordsList()
    {
        // Writes every record, in list order, as one JSON array to the per-user file that
        // InitChatRecordsList reads. The whole file is replaced each time.
        string dirPath = CommonTool.GetLocalCatchDir(EnumManager.CatchType.Chat)+"/";
        string idStr = LoginDataMode.GetInstance().mLoginResponse.userId.ToString();
        if (chatRecordsList.Count > 0)
        {
            JsonData lstArray = new JsonData();
            for (int i = 0; i < chatRecordsList.Count; i++)
            {
                lstArray.Add(chatRecordsList[i].CreateJsonData());
            }

            string _str = lstArray.ToJson();
            if (!Directory.Exists(dirPath))
            {
                Directory.CreateDirectory(dirPath);
            }
            File.WriteAllText(dirPath + idStr + "_ChatRecord.txt", _str);
            R_Tools.Debuger.Log("写入聊天缓存成功>>" + dirPath + idStr + "_ChatRecord.txt");
        }
        else
        {
            R_Tools.Debuger.Log("写入聊天缓存成功>>" + dirPath + idStr + "_ChatRecord.txt==空");
            // An empty list writes an empty file, which InitChatRecordsList treats as no cache.
            // This branch does not create the directory first.
            File.WriteAllText(dirPath + idStr + "_ChatRecord.txt", string.Empty);
        }
    }



    //增加聊天记录
    //聊天消息列表 [聊天着Id, 聊天消息]
    public void AddLogonSendChatMsgNotify(int chatUserId, LogonSendChatMsgNotify msg)
    {
        // Queues a message under chatUserId, which is the partner's id for both sent and received
        // messages. The queue is created on first use.
        if (!chatToFriendsMsg.ContainsKey(chatUserId))
        {
            chatToFriendsMsg.Add(chatUserId, new List<LogonSendChatMsgNotify>());
        }

        // The id is looked up as text. If it is already registered, the message first stored under
        // it stays in the lookup.
        string msgId = CommonTool.GetStringByCharArray(msg.msgId);
        if (!chatToFirendsNotifyDic.ContainsKey(msgId))
        {
            //聊天信息的Id [msgId, 聊天消息]
            chatToFirendsNotifyDic.Add(msgId, msg);
        }

        List<LogonSendChatMsgNotify> cacheMsgList = chatToFriendsMsg[chatUserId];
        bool isCache = false;
        if (cacheMsgList.Count > 0)
        {
            int indexnum = cacheMsgList.Count;
            for (int i = 0; i < indexnum; i++)
            {
                LogonSendChatMsgNotify cache = cacheMsgList[i];
                // A matching maxIndex means the message is already queued. The incoming object is
                // overwritten with the queued copy's fields and is not added a second time.
                if (msg.maxIndex == cache.maxIndex)
                {
                    msg.msgId = cache.msgId;
                    msg.content = cache.content;
                    msg.sendtime = cache.sendtime;
                    msg.senderid = cache.senderid;
                    msg.targettype = cache.targettype;
                    msg.type = cache.type;
                    msg.maxIndex = cache.maxIndex;
                    msg.targetId = cache.targetId;
                    msg.initFlag = cache.initFlag;
                    msg.redpkData = cache.redpkData;

                    msg.name = cache.name;
                    msg.headURL = cache.headURL;
                    msg.byState = cache.byState;

                    isCache = true;
                    break;
                }
            }
        }

        if (!isCache)
        {
            msg.isSameMinute = false;
            if (cacheMsgList.Count > 0)
            {
                LogonSendChatMsgNotify lastMsg = cacheMsgList[cacheMsgList.Count - 1];
                // isSameMinute is decided only against the last queued message, using
                // CommonTool.IsSameDayMinute on the two send times cast to uint.
                if (CommonTool.IsSameDayMinute((uint)lastMsg.sendtime, (uint)msg.sendtime))
                {
                    msg.isSameMinute = true;
                }
            }

            cacheMsgList.Add(msg);
        }
    }

    //收到消息
    public void HandleRequst(MsgHead _head, ByteBuffer _buffer)
    {

    }

    public void SendMessage(ByteBuffer buffer, bool isMain)
    {
        (AppFacade.Instance.GetManager("NetworkManager") as Framework.NetworkManager).SendMessage(buffer, isMain);
    }


    /// <summary>
    /// 处理聊天消息
    /// </summary>
    /// <param name="_head"></param>
    /// <param name="buffer"></param>
    public void HandleChatMsg(MsgHead _head, ByteBuffer buffer)
    {
        // CheckErorrCode runs for every head. The switch is entered only when uHandleCode is 0,
        // and an unlisted assistant id is ignored.
        AppFacade.CheckErorrCode(_head);
        
        if (_head.uHandleCode == 0)
        {
            //assistId
            switch (_head.uAssistantID)
            {

                case 1://发送聊天信息_resp
                    // Reply to SendLogonSendChatMsgReq; it relies on the sendChatMsgReq stored
                    // there.
                    ExcuteLogonSendChatMsgResp(buffer);
                    break;

                case 2://请求聊天历史_报告
                    // History arrives in several reports; ExcuteHistoryChatMsg gathers them before
                    // acting.
                    ExcuteHistoryChatMsg(buffer);
                    break;

                case (int)LogonAndSocketSubCMD.SUB_SC_S2C_ChatMsgMingCue://推送聊天消息
                    ExcuteLogonSendChatMsgNotify(buffer);
                    break;

                case 4://发送目标消息收取回应--收到消息回复
                    UnityEngine.Debug.Log("发送目标消息收取回应--收到服务端反馈");
                    break;

            }
        }

    }




    //处理个人聊天历史记录
    private void ExcutePersonHistory(List<HistoryOneChatMsgInfo> hisList)
    {
        // The stored request names the partner. Without it, nothing is recorded and the chat page
        // is not opened.
        if (mLogonGetChatMsgReq == null)
            return;

        R_Tools.Debuger.Log("个人聊天记录数>>>" + hisList.Count);
        LoginResponse data = LoginDataMode.GetInstance().mLoginResponse;

        //记录该号码已获取历史记录
        reqHistoryChatUserIdDic[mLogonGetChatMsgReq.targeterid] = mLogonGetChatMsgReq.targeterid;

        if (hisList.Count > 0)
        {
            //清除之前所有的记录
            if (chatToFriendsMsg.ContainsKey(mLogonGetChatMsgReq.targeterid))
                chatToFriendsMsg[mLogonGetChatMsgReq.targeterid].Clear();

            FriendInfoData friendInfoData = FriendDataMode.GetInstance().GetFriendInfoData(mLogonGetChatMsgReq.targeterid);
            ChatRecordUserData userchat = GetInstance().GetChatRecordUserData(mLogonGetChatMsgReq.targeterid);

            LogonSendChatMsgNotify msg = null;
            for (int i = 0; i < hisList.Count; i++)
            {
                HistoryOneChatMsgInfo his = hisList[i];
                msg = new LogonSendChatMsgNotify();

                // Own messages take name and head from the login data. Other messages prefer the
                // friend list, then the recent-chat record, and finally use the sender id as the
                // name with an empty head URL.
                if (LoginDataMode.GetInstance().IsMySelfUserId(his.senderid))
                {
                    msg.InitByHistoryOneChatMsgInfo(his, data.name, CommonTool.GetStringByCharArray(data.headURL));
                }
                else
                {
                    if (friendInfoData != null)
                    {
                        msg.InitByHistoryOneChatMsgInfo(
                            his,
                            CommonTool.GetStringByCharArray(friendInfoData.name),
                            CommonTool.GetStringByCharArray(friendInfoData.headURL)
                        );
                    }
                    else if (userchat != null)
                    {
                        msg.InitByHistoryOneChatMsgInfo(
                        his,
                        userchat.niceName,
                        userchat.sendHeadUrl
                        );
                    }
                    else
                    {
                        msg.InitByHistoryOneChatMsgInfo(his, his.senderid.ToString(), string.Empty);
                    }
                }

                // hisList arrives sorted oldest first from ExcuteHistoryChatMsg. The queue is
                // therefore filled in time order, and msg ends up as the newest message.
                AddLogonSendChatMsgNotify(mLogonGetChatMsgReq.targeterid, msg);
            }

            if (msg != null)
            {
                //增加聊天记录
                #region chat record
                string _name = string.Empty;
                byte _sex = 0;
                string _sendHeadUri = string.Empty;
                string _address = string.Empty;
                int _userId = 0;

                if (friendInfoData != null)
                {
                    _name = CommonTool.GetStringByCharArray(friendInfoData.name);
                    _sex = friendInfoData.bySex;
                    _sendHeadUri = CommonTool.GetStringByCharArray(friendInfoData.headURL);
                    _address = CommonTool.GetStringByCharArray(friendInfoData.address);
                    _userId = friendInfoData.iUserID;
                }
                else if (userchat != null)
                {
                    _name = userchat.niceName;
                    _sex = userchat.sex;
                    _sendHeadUri = userchat.sendHeadUrl;
                    _address = userchat.address;
                    _userId = userchat.chatUserId;

                }

                // A record is written only when the partner is a friend or already has a record,
                // so a stranger with history gets none. The record is saved as read.
                if (_userId > 0)
                {
                    ChatRecordUserData chatRecord = new ChatRecordUserData();
                    chatRecord.InitUserDataSecond(
                      _userId,
                      _name,
                      msg.content,
                      msg.type,
                      msg.sendtime,
                      msg.msgId,
                      msg.maxIndex,
                      _sex,
                      _sendHeadUri,
                      _address,
                      true
                      );

                    AddChatRecordUserData(chatRecord);
                }
                #endregion
            }
            TTUIPageManager.GetInstance().ShowPage("UIChatFriend");
        }
        else
        {
            //没有历史不记录不跳转
            TTUIPageManager.GetInstance().ShowPage("UIChatFriend");
        }
    }

    //获取聊天信息历史记录
    private void ExcuteHistoryChatMsg(ByteBuffer buffer)
    {
        // Reports for one request arrive in chunks. Each chunk's messages are appended to
        // historyChatInfoList, which is cleared only by the two history request methods.
        HistoryOneChatMsgInfoList historyChatInfoListObj = new HistoryOneChatMsgInfoList();
        historyChatInfoListObj.Read(buffer);

        if (historyChatInfoList == null)
            historyChatInfoList = new List<HistoryOneChatMsgInfo>();

        if (historyChatInfoListObj.count > 0)
        {
            for (int i = 0; i < historyChatInfoListObj.count; i++)
            {
                //初始化消息
                historyChatInfoList.Add(historyChatInfoListObj.chatMsgInfos[i]);
            }
        }

        // A restMsgNum at or below zero marks the last chunk. Only then is the list sorted and
        // passed on.
        if (historyChatInfoListObj.restMsgNum <= 0)
        {
            //接受完了
            if (historyChatInfoList.Count > 0)
            {
                //时间排序
                historyChatInfoList.Sort(
                    delegate (HistoryOneChatMsgInfo a, HistoryOneChatMsgInfo b)
                    {
                        // Sorts ascending by sendtime: a minus b is negative when a is older, so
                        // the oldest message comes first.
                        return a.sendtime - b.sendtime;
                    });
            }

            // Routing follows the target type of the last request sent, and any other type is
            // ignored.
            if (mLogonGetChatMsgReq != null)
            {
                //找到对应的人
                if (mLogonGetChatMsgReq.targettype == (byte)EnumManager.TargetType.Friend)
                {
                    ExcutePersonHistory(historyChatInfoList);
                }
                else if (mLogonGetChatMsgReq.targettype == (byte)EnumManager.TargetType.Crowd)
                {
                    //处理群聊历史记录
                    ChatGameDataMode.GetInstance().ExcuteCrowdHistory(historyChatInfoList);
                }
            }
        }
    }


    //重新加载历史聊天数据返回到ui
    public void ResetExcuteHistoryChatInfoList()
    {
        // Replays the history gathered by the last history request to ChatGameDataMode. It does
        // nothing before any history request has been sent.
        if (historyChatInfoList != null)
        {
            ChatGameDataMode.GetInstance().NormalExcuteHistoryRecord(historyChatInfoList);
        }
    }

    //发送目标消息收到回应
    public void SendLogonSendChatMsgNotifyEcho(char[] msgId, byte targetType)
    {
        // Acknowledges a message to the server over the main connection, with the logged-in user
        // as sender.
        LogonSendChatMsgNotifyEcho echo = new LogonSendChatMsgNotifyEcho();
        echo.senderid = LoginDataMode.GetInstance().mLoginResponse.userId;
        echo.msgId = msgId;
        echo.targettype = targetType;

        SendMessage(echo.GetByteBuffer(), true);
    }

    //单聊
    public void ToPersonLogonSendChatMsgNotify(LogonSendChatMsgNotify msg)
    {
        //1.消息放到该聊天对象的队列中
        AddLogonSendChatMsgNotify(msg.senderid, msg);

        //2.发送服务器回应这个消息收到了
        SendLogonSendChatMsgNotifyEcho(msg.msgId, msg.targettype);

        //3.刷新UI
        bool isRead = false;
        // The message counts as read only when currentchatFriend is its sender. Only in that case
        // is it stored in currentChatMsg and the chat-page notify event raised.
        FriendDataMode FriendMode = FriendDataMode.GetInstance();
        if (FriendMode.currentchatFriend != null)
        {
            if (FriendMode.currentchatFriend.iUserID == msg.senderid)
            {
                isRead = true;
                currentChatMsg = msg;
                EventMgr.Instance.QueueEvent(EventConst.UIChatFriend_Notify);
            }
        }

        // Only senders found in friendsDic get a recent-chat record. Messages from the user's own
        // id or from non-friends are queued but not recorded.
        if (!LoginDataMode.GetInstance().IsMySelfUserId(msg.senderid))
        {
            if (FriendMode.friendsDic.ContainsKey(msg.senderid))
            {
                //friend search
                FriendInfoData friend = FriendMode.friendsDic[msg.senderid];
                //friend chat record
                ChatRecordUserData chatRecord = new ChatRecordUserData();
                chatRecord.InitUserDataSecond(
                    msg.senderid,
                    CommonTool.GetStringByCharArray(friend.name),
                    msg.content,
                    msg.type,
                    msg.sendtime,
                    msg.msgId,
                    msg.maxIndex,
                    friend.bySex,
                    CommonTool.GetStringByCharArray(friend.headURL),
                    CommonTool.GetStringByCharArray(friend.address),
                    isRead
                    );

                // The notification sound below plays for every friend message, recorded or not.
                AddChatRecordUserData(chatRecord);
            }
        }


        //聊天有信息时提示音
        Framework.SoundManager.Instance.SoundPlay("message_received.mp3", 1f, false);
    }

    //收到聊天消息通知
    public void ExcuteLogonSendChatMsgNotify(ByteBuffer buffer)
    {
        R_Tools.Debuger.Log("收到聊天消息");
        LogonSendChatMsgNotify msg = new LogonSendChatMsgNotify();
        msg.Read(buffer);

        // Friend messages go through ToPersonLogonSendChatMsgNotify and crowd messages go to
        // GroupDataMode. Any other target type is read and then dropped.
        if (msg.targettype == (byte)EnumManager.TargetType.Friend)
        {
            //处理单聊
            ToPersonLogonSendChatMsgNotify(msg);
        }
        else if(msg.targettype == (byte)EnumManager.TargetType.Crowd)
        {
            GroupDataMode.GetInstance().AddServerChatNotify(msg);
        }
    }

    //发送聊天信息返回
    public void ExcuteChatToPerson(LogonSendChatMsgResp msg)
    {
        // The reply supplies the id, time and maxIndex. Content, target and type come from
        // sendChatMsgReq, the last request sent, so the reply is paired with the most recent send.
        LogonSendChatMsgNotify newMsg = new LogonSendChatMsgNotify();
        newMsg.msgId = msg.msgId;
        newMsg.sendtime = msg.sendtime;
        newMsg.senderid = LoginDataMode.GetInstance().mLoginResponse.userId;
        newMsg.content = sendChatMsgReq.content;
        newMsg.targettype = sendChatMsgReq.targettype;
        newMsg.targetId = sendChatMsgReq.targeterid;
        newMsg.type = sendChatMsgReq.type;
        newMsg.maxIndex = msg.maxIndex;

        // Sent messages are queued under the target's id, the same key used for incoming messages
        // from that partner.
        AddLogonSendChatMsgNotify(newMsg.targetId,newMsg);

        SendLogonSendChatMsgNotifyEcho(msg.msgId, msg.targettype);

        //刷新UI
        bool isRead = false;
        FriendDataMode FriendMode = FriendDataMode.GetInstance();
        if (FriendMode.currentchatFriend != null)
        {
            // The recent-chat record is updated only when currentchatFriend is the target.
            // Otherwise the sent message is queued but no record changes.
            if (FriendMode.currentchatFriend.iUserID == newMsg.targetId)
            {
                currentChatMsg = newMsg;
                EventMgr.Instance.QueueEvent(EventConst.UIChatFriend_SendResp);

                FriendInfoData friend = FriendMode.currentchatFriend;
                isRead = true;
                ChatRecordUserData chatRecord = new ChatRecordUserData();
                chatRecord.InitUserDataSecond(
                    friend.iUserID,
                    CommonTool.GetStringByCharArray(friend.name),
                    newMsg.content,
                    newMsg.type,
                    newMsg.sendtime,
                    newMsg.msgId,
                    newMsg.maxIndex,
                    friend.bySex,
                    CommonTool.GetStringByCharArray(friend.headURL),
                    CommonTool.GetStringByCharArray(friend.address),
                    isRead
                    );

                AddChatRecordUserData(chatRecord);
            }
        }
    }

    //发送聊天信息的返回
    public void ExcuteLogonSendChatMsgResp(ByteBuffer buffer)
    {
        LogonSendChatMsgResp msg = new LogonSendChatMsgResp();
        msg.Read(buffer);

        // A reply with no earlier send only logs an error. Crowd replies need nothing further
        // here.
        if (sendChatMsgReq != null)
        {
            if (sendChatMsgReq.targettype == (byte)EnumManager.TargetType.Friend)
            {
                //单聊
                ExcuteChatToPerson(msg);
            }
            else if (sendChatMsgReq.targettype == (byte)EnumManager.TargetType.Crowd)
            {
                //群聊，已经处理
            }

        }
        else
        {
            R_Tools.Debuger.LogError("竟然没有发送聊天内容就收到信息？");
        }
    }

    //根据输入框的长度字符串截取一定的字符
    public string GetEnoughString(string cstr, int nsize)
    {
        // Measures the string in code page 936 bytes, where one character may take more than one
        // byte. It drops the last character until the byte count is at most nsize minus 2. For
        // example, nsize 10 allows 8 bytes, so five two-byte characters (10 bytes) are cut to
        // four.
        int curLength = System.Text.Encoding.GetEncoding(936).GetBytes(cstr).Length;
        nsize = nsize - 2;
        while (curLength > nsize)
        {
            int getLength = cstr.ToCharArray().Length;
            cstr = cstr.Substring(0, getLength - 1);
            curLength = System.Text.Encoding.GetEncoding(936).GetBytes(cstr).Length;
        }
        return cstr;
    }

    //聊天
    //发送聊天请求
    public void SendLogonSendChatMsgReq(string content, int userId, CHAT_TYPE chatType,CHAT_Content contype)
    {
        // This local shadows the field. The new request's content length serves as the size limit,
        // and the request is stored in the field before sending so ExcuteLogonSendChatMsgResp can
        // rebuild the sent message.
        LogonSendChatMsgReq sendChatMsgReq = new LogonSendChatMsgReq();
        content = GetEnoughString(content, sendChatMsgReq.content.Length);
        sendChatMsgReq.content = Framework.Util.GetStringLenght(content, sendChatMsgReq.content.Length);
        sendChatMsgReq.targeterid = userId;
        sendChatMsgReq.targettype = (byte)chatType;
        sendChatMsgReq.type = (byte)contype;

        this.sendChatMsgReq = sendChatMsgReq;
        SendMessage(sendChatMsgReq.GetByteBuffer(), true);
    }

    //处理聊天系统的好友
    public void HandleFriend(MsgHead _head, ByteBuffer buffer)
    {
        // Uses the same gate as HandleChatMsg. Assistant ids are routed to FriendDataMode,
        // GroupDataMode or ChatGameDataMode; ids 2, 4, 6, 7 and 11, and any unlisted id, do
        // nothing.
        AppFacade.CheckErorrCode(_head);

        if (_head.uHandleCode == 0)
        {

            //assistId
            switch (_head.uAssistantID)
            {
                case 1://获取好友信息-resp
                    FriendDataMode.GetInstance().ExcuteRespFriendInfo(buffer);
                    break;

                case 2:
                    break;

                case 3://增加好友-notice
                    FriendAddNotify addNotify = new FriendAddNotify();
                    addNotify.Read(buffer);
                    // Add-friend notices are kept per requesting user id, with a repeat from the
                    // same user replacing the earlier one. The latest notice is also kept on its
                    // own.
                    FriendDataMode.GetInstance().mFriendAddNfDic[addNotify.iUserID] = addNotify;
                    FriendDataMode.GetInstance().mFriendAddNotify = addNotify;
                    EventMgr.Instance.QueueEvent(EventConst.UILogin_ADDfRDNotify);
                    break;

                case 4:
                    break;

                case 5://添加好友同意反馈-feedback
                    FriendDataMode.GetInstance().ExcuteFriendAddSuccess(buffer);
                    break;

                case 6:
                    break;

                case 7:
                    break;

                case 8://获取好友列表-report 
                    FriendDataMode.GetInstance().ExcuteFriendInfoDataList(buffer);
                    break;

                case 9://请求加入群聊
                    ChatGameDataMode.GetInstance().ExcuteFriendGroupJoin(buffer);
                    break;

                case 10://请求加入群聊-反馈
                    GroupDataMode.GetInstance().ExcutefriendGroupJoinSuccess(buffer);
                    break;

                case 11:
                    break;

                case 12://请求进入群聊
                    GroupDataMode.GetInstance().ExcuteEnterCrowd(buffer);
                    break;

                case 13://请求退出群聊
                    GroupDataMode.GetInstance().ExcuteLeaveCrowd(buffer);
                    break;

                case 14://请求加入的群聊列表
                    GroupDataMode.GetInstance().ExcuteUserGroupList(buffer);
                    break;

                case 16://获取群聊邀请名单列表
                    GroupDataMode.GetInstance().ExcuteCrowdInviteMemberDataList(buffer);
                    break;

                case 17://请求解除好友
                    FriendDataMode.GetInstance().ExcuteFriendDeleteResult(buffer);
                    break;

                case 18://角色退出群
                    GroupDataMode.GetInstance().ExcuteGroupDeleteResult(buffer);
                    break;

                case 19://移出群成员
                    // Removing a member uses the same handler as case 18.
                    GroupDataMode.GetInstance().ExcuteGroupDeleteResult(buffer);
                    break;

                case 20://修改群成员权限
                    GroupDataMode.GetInstance().ExcuteGroupMemberPower(buffer);
                    break;

                case 21://群聊入群检查
                    GroupDataMode.GetInstance().ExcuteEnterGroupCheck(buffer);
                    break;

                case 24:
                    FriendDataMode.GetInstance().ExcuteAddFriendUserInfoList(buffer);
                    break;

                case 25://更改群资料
                    GroupDataMode.GetInstance().ExcuteModifGroupInfoRes(buffer);
                    break;

                case 27://拉取群数据
                    GroupDataMode.GetInstance().InitGroupUserInfoRes(buffer);
                    break;

                case 28://转让群主
                     GroupDataMode.GetInstance().InitGroupNewMaster(buffer);
                    break;
            }
        }
    }

    //请求历史聊天记录（好友对话）
    public void SendPersonHistoryGetChatMsgReq(int targetId, FriendInfoData data)
    {
        // The target becomes currentchatFriend before any reply arrives.
        // ToPersonLogonSendChatMsgNotify and ExcuteChatToPerson compare against this value.
        FriendDataMode.GetInstance().showFriendInfoData = data;
        FriendDataMode.GetInstance().currentchatFriend = data;

        if (this.reqHistoryChatUserIdDic.ContainsKey(targetId))
        {
            //已从服务器请求消息记录
            TTUIPageManager.GetInstance().ShowPage("UIChatFriend");
        }
        else
        {
            //清掉之前的
            if (historyChatInfoList != null)
                historyChatInfoList.Clear();

            LogonGetChatMsgReq report = new LogonGetChatMsgReq();
            report.targeterid = targetId;
            report.targettype = (byte)EnumManager.TargetType.Friend;
            report.msgIndex = 0;
            report.flag = 10;

            // Kept so ExcuteHistoryChatMsg and ExcutePersonHistory know the target and its type
            // when the reports arrive; a newer request replaces it.
            mLogonGetChatMsgReq = report;
            SendMessage(mLogonGetChatMsgReq.GetByteBuffer(), true);
        }
    }
    //群聊历史记录
    public void SendCrowdHistoryGetChatMsgReq(int groupId, int sessionId)
    {
        // Sends nothing unless GroupDataMode reports a current group id above 0. The groupId and
        // sessionId are passed through as given.
        if(GroupDataMode.GetInstance().GetCurrentGroupId() > 0)
        {
            //清掉之前的
            if (historyChatInfoList != null)
                historyChatInfoList.Clear();

            LogonGetChatMsgReq report = new LogonGetChatMsgReq();
            report.targeterid = groupId;
            report.sessionID = sessionId;
            report.targettype = (byte)EnumManager.TargetType.Crowd;
            report.msgIndex = 0;
            report.flag = 10;

            mLogonGetChatMsgReq = report;
            SendMessage(mLogonGetChatMsgReq.GetByteBuffer(), true);
        }
       
    }

}
