/*
 * Keeps the client's chat and red-packet state per group as a lazily created singleton, and sends
 * the related requests. History lists and server pushes become LogonSendChatMsgNotify entries,
 * stored per group id both as an ordered list and as a dictionary keyed by message id. Red-packet
 * messages also get a LogonGetLuckyMoneyResp, cached by message-id string, whose claim records
 * decide the message's byState. Server replies come through HandleRedPacket, and claim
 * notifications are queued on GroupDataMode. Most lookups use the group id that GroupDataMode
 * reports as current, so a group must be selected before messages can be found.
 */
using System.Collections.Generic;
using Framework;
using LitJson;
using MySocket;
using R_Tools;
using UnityEngine;

public class ChatGameDataMode
{
    /// <summary>
    /// Pending show requests keyed by message-id string. SendLogonShowLuckyMoneyReq adds an entry
    /// and ExcuteLogonShowLuckyMoneyResp removes it, so a reply with no entry is ignored.
    /// </summary>
    public Dictionary<string, LogonShowLuckyMoneyReq> mLogonShowLuckyMoneyReq;//发送看红包

    /// <summary>
    /// Red-packet data keyed by the message id converted from its char array. History parsing, get
    /// replies and claim notifications all write here with the indexer, so a later write replaces
    /// an earlier one.
    /// </summary>
    public Dictionary<string,LogonGetLuckyMoneyResp> getLuckyMoneyRespDict;

    /// <summary>
    /// Per group id, messages in the order they were added. AddLogonSendChatMsgNotify compares each
    /// new message only with the last entry here.
    /// </summary>
    public Dictionary<int, List<LogonSendChatMsgNotify>> gameChatMsgNotifyMsg;


    /// <summary>
    /// The same messages as gameChatMsgNotifyMsg, indexed by message id. AddLogonSendChatMsgNotify
    /// keeps both in step. If a message id repeats, the list holds both copies and the dictionary
    /// only the later one.
    /// </summary>
    public Dictionary<int, Dictionary<string,LogonSendChatMsgNotify>> gameChatMsgNotifyMsgDic;
    //用于红包的过期Time
    public LogonSendChatMsgNotify currentChatMsg;

    //领取红包
    public LogonGetLuckyMoneyReq mLogonGetLuckyMoneyReq;

    private static ChatGameDataMode _instance;

    public static int maxScrollCount = 8;


    public ChatGameDataMode()
    {
        mLogonShowLuckyMoneyReq = new Dictionary<string, LogonShowLuckyMoneyReq>();

        getLuckyMoneyRespDict = new Dictionary<string, LogonGetLuckyMoneyResp>();

        gameChatMsgNotifyMsg = new Dictionary<int, List<LogonSendChatMsgNotify>>();

        gameChatMsgNotifyMsgDic = new Dictionary<int, Dictionary<string, LogonSendChatMsgNotify>>();
    }

    /// <summary>
    /// Created on first call and shared by every caller afterwards.
    /// </summary>
    public static ChatGameDataMode GetInstance()
    {
        if (_instance == null)
        {
            _instance = new ChatGameDataMode();
        }
        return _instance;
    }

    /// <summary>
    /// Returns null when no group is selected (id 0 or less) or when the message is not cached for
    /// that group, so every caller checks for null.
    /// </summary>
    public LogonSendChatMsgNotify GetCurrentLogonSendChatMsgNotify(char[] msgId)
    {
        var msg = CommonTool.GetStringByCharArray(msgId);
        var groupId = GroupDataMode.GetInstance().GetCurrentGroupId();
        if (groupId > 0)
        {
            if (gameChatMsgNotifyMsgDic.ContainsKey(groupId)
               && gameChatMsgNotifyMsgDic[groupId].ContainsKey(msg))
            {
                return gameChatMsgNotifyMsgDic[groupId][msg];
            }
        }
        return null;
    }

    /// <summary>
    /// 是否领取过红包
    /// </summary>
    /// <param name="msgId"></param>
    /// <returns></returns>
    public bool IsGetMoneyFromMsgId(string msgId)
    {
        // True only when the packet is cached and has a claim record for the logged-in user. A
        // packet that is not cached counts as not claimed.
        if (getLuckyMoneyRespDict.ContainsKey(msgId))
        {
            var info = getLuckyMoneyRespDict[msgId];
            var userId = LoginDataMode.GetInstance().mLoginResponse.userId;
            if (info.userGetRecords.ContainsKey(userId))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 历史纪录获取
    /// </summary>
    /// <param name="hisList"></param>
    public void NormalExcuteHistoryRecord(List<HistoryOneChatMsgInfo> hisList)
    {
        // When the list is empty, the caches are left as they were, but the group is still entered
        // and the page is still shown.
        var count = hisList.Count;
        if (count > 0)
        {
            var mineData = LoginDataMode.GetInstance().mLoginResponse;
            var groupId = GroupDataMode.GetInstance().GetCurrentGroupId();
            if (!gameChatMsgNotifyMsg.ContainsKey(groupId))
            {
                gameChatMsgNotifyMsg[groupId] = new List<LogonSendChatMsgNotify>();
            }
            // Both caches for the group are emptied before the loop, so a history replaces the
            // group's messages rather than adding to them.
            gameChatMsgNotifyMsg[groupId].Clear();
            if (!gameChatMsgNotifyMsgDic.ContainsKey(groupId))
            {
                gameChatMsgNotifyMsgDic.Add(groupId, new Dictionary<string, LogonSendChatMsgNotify>());
            }
            gameChatMsgNotifyMsgDic[groupId].Clear();
            for (int i = 0; i < count; i++)
            {

                HistoryOneChatMsgInfo item = hisList[i];
                LogonSendChatMsgNotify msg = new LogonSendChatMsgNotify();
                // Sender display data comes from the login profile for the user's own messages,
                // otherwise from the group's player lookup. If the player is not found, the sender
                // id becomes the name and the head URL is empty.
                if (LoginDataMode.GetInstance().IsMySelfUserId(item.senderid))
                {
                    msg.InitByHistoryOneChatMsgInfo(item, mineData.name, CommonTool.GetStringByCharArray(mineData.headURL));
                }
                else
                {
                    var player = GroupDataMode.GetInstance().GetLeaveGroupPlayer(item.senderid);
                    if (player != null)
                    {
                        msg.InitByHistoryOneChatMsgInfo(item, player.niceName, player.headUrl);

                    }
                    else
                    {
                        msg.InitByHistoryOneChatMsgInfo(item, item.senderid.ToString(), string.Empty);
                    }
                }
                // The message is added before CreateLogonGetLuckyMoneyResp runs, because that
                // method finds the message by id in order to set its state.
                AddLogonSendChatMsgNotify(groupId, msg);
                //检查红包
                if (item.type == (int)GameChatMsgType.Chat_Type_Rd || item.type == (int)GameChatMsgType.Chat_Type_RD_OutPut)
                {
                    CreateLogonGetLuckyMoneyResp(item);
                }

            }
        }
        // Runs whether or not any history arrived.
        GroupDataMode.GetInstance().SendEnterGroup();
        TTUIPageManager.GetInstance().ShowPage("UIChatGame");
    }


    //大群会话group_member中的没头像的玩家ID
    public Dictionary<int, int> GetNoHeadUrlUserIdDic()
    {
        // Reuses and clears GroupDataMode's own dictionary, so the caller gets that same object
        // back, not a copy. Key and value are both the user id.
        var noHeadUrlIdDic = GroupDataMode.GetInstance().reqNoHeadUrlIdDic;
        noHeadUrlIdDic.Clear();
        var enumerator = GroupDataMode.GetInstance().chatMemberInfoDic.GetEnumerator();
        while (enumerator.MoveNext())
        {
            var info = enumerator.Current.Value;
            if (CommonTool.GetStringByCharArray(info.headURL) == string.Empty)
            {
                noHeadUrlIdDic.Add(info.iUserID, info.iUserID);
            }
        }
        return noHeadUrlIdDic;
    }

    //处理历史纪录
    public void ExcuteCrowdHistory(List<HistoryOneChatMsgInfo> hisList)
    {
        // Crowd history first clears GroupDataMode's crowd cache, then initialises member infos
        // from the same list, and only then builds the messages.
        GroupDataMode.GetInstance().ClearCrownCacheChatData();
        //初始化信息
        GroupDataMode.GetInstance().InitChatMemberInfos(hisList);
        NormalExcuteHistoryRecord(hisList);
    }

    //生成领取聊天信息和红包信息
    public LogonGetLuckyMoneyResp CreateLogonGetLuckyMoneyResp(HistoryOneChatMsgInfo info)
    {
        // Content is a char array, and the trailing NUL padding is cut off before the JSON is
        // parsed. "money" and "count" are read without a key check, while "invalid" is optional
        // and defaults to false.
        var str = CommonTool.GetStringByCharArray(info.content);
        str = str.TrimEnd('\0');
        var jsdata = JsonMapper.ToObject(str);
        var keys = jsdata.Keys;
        var money = 0;
        var moneyString = jsdata["money"].ToString();
        // A non-numeric value leaves money at 0; the result of TryParse is not checked.
        int.TryParse(moneyString, out money);
        var countString = jsdata["count"].ToString();
        var count = 0;
        int.TryParse(countString, out count);
        var isInvalid = false;
        if (jsdata.Keys.Contains("invalid"))
        {
            bool.TryParse(jsdata["invalid"].ToString(), out isInvalid);
        }

        var isFuliRed = false;
        int[] mineNumArray = null;
        // For a normal packet, "mine" may be an array or a single value. For example [3,7] gives
        // {3,7} and 5 gives {5}. An array element that fails to parse stays 0.
        if (info.type == (int)GameChatMsgType.Chat_Type_Rd)
        {
            var mineData = jsdata["mine"];
            if (mineData.IsArray)
            {
                if (mineData.Count > 0)
                {
                    var len = mineData.Count;
                    mineNumArray = new int[len];
                    for (var i = 0; i < len; i++)
                    {
                        int index = 0;
                        if (int.TryParse(mineData[i].ToString(), out index))
                        {
                            mineNumArray[i] = index;
                        }
                    }
                }
            }
            else
            {
                // A single mine value that fails to parse becomes 0, not the -1 marker a welfare
                // packet uses.
                int index = -1;
                int.TryParse(mineData.ToString(), out index);
                mineNumArray = new int[] { index };
            }
        }
        else if (info.type == (int)GameChatMsgType.Chat_Type_RD_OutPut)
        {
            // A welfare packet uses the marker {-1} and is flagged so that the thunder dialog is
            // skipped below.
            mineNumArray = new int[] { -1 };
            isFuliRed = true;
            //福利红包不显示多雷
        }

        LogonGetLuckyMoneyResp logonGetLuckyMoneyResp = new LogonGetLuckyMoneyResp();
        logonGetLuckyMoneyResp.msgId = info.msgId;
        logonGetLuckyMoneyResp.senderID = info.senderid;
        logonGetLuckyMoneyResp.content = info.content;
        logonGetLuckyMoneyResp.isFuliRed = isFuliRed;
        // count, mine and userGetRecords, used below, are not set by this method. They are read
        // from the response after InitExtraContent.
        logonGetLuckyMoneyResp.InitExtraContent();
        // Cached before any state is set, even if the message is not in the current group.
        getLuckyMoneyRespDict[CommonTool.GetStringByCharArray(logonGetLuckyMoneyResp.msgId)] = logonGetLuckyMoneyResp;
        // Message state is only updated when the message is cached for the current group.
        var msg = GetCurrentLogonSendChatMsgNotify(logonGetLuckyMoneyResp.msgId);
        if (msg != null)
        {
            //属于自己的红包历史
            if (info.isGetLuckyMoney)
            {
                msg.byState = 1;
            }
            // An "info" key marks a packet that already has claim data. Its checks run in order,
            // and a later check overwrites an earlier state: own claim gives 1, then full gives
            // Logon_Get_End, then invalid gives Logon_Get_Timeout.
            if (jsdata.Keys.Contains("info"))
            {
                //领取完毕
                if (logonGetLuckyMoneyResp.userGetRecords.ContainsKey(LoginDataMode.GetInstance().mLoginResponse.userId))
                {
                    msg.byState = 1;
                }
                var isCanStaryGame = false;
                // For example, count 7 with 7 records gives Logon_Get_End even if this user
                // claimed one of them.
                if (logonGetLuckyMoneyResp.userGetRecords.Count >= logonGetLuckyMoneyResp.count)
                {
                    msg.byState = (int)QiangHongBaoState.Logon_Get_End;
                    isCanStaryGame = true;
                }
                //无效
                if (isInvalid)
                {
                    msg.byState = (int)QiangHongBaoState.Logon_Get_Timeout;
                    isCanStaryGame = true;
                }
                //是否展示大出多雷界面
                if (!isFuliRed && isCanStaryGame)
                {
                    var thunderNum = GroupDataMode.GetInstance().GetThunderNum(logonGetLuckyMoneyResp.count, logonGetLuckyMoneyResp.mine, logonGetLuckyMoneyResp.userGetRecords);
                    ShowMoreThunder(logonGetLuckyMoneyResp.count, thunderNum, logonGetLuckyMoneyResp.mine.Length, CommonTool.GetStringByCharArray(info.msgId), info.senderid);
                }

            }
            else
            {
                //待领取
                msg.byState = (int)QiangHongBaoState.Logon_Get;
                //无效
                if (isInvalid)
                {
                    msg.byState = (int)QiangHongBaoState.Logon_Get_Timeout;
                }
            }
        }
        return logonGetLuckyMoneyResp;
    }

    //获取雷个数
    private int GetThunderNum(JsonData jsdata, int mine)
    {
        // Counts entries whose third element ends in the digit mine. For example, 123 with mine 3
        // counts. int.Parse throws on non-numeric text, and a negative value gives a negative
        // remainder that never matches 0 to 9.
        int num = 0;
        for (int i = 0; i < jsdata.Count; i++)
        {
            JsonData v = jsdata[i];
            int index = int.Parse(v[2].ToString());
            if (index % 10 == mine)
            {
                num++;
            }
        }
        return num;
    }




    //展示多雷界面
    public void ShowMoreThunder(int redCount, int thunderNum, int mineType, string msgId, int senderID)
    {
        // Nothing happens when the group has no play info. A redCount of 7 selects the seven
        // tables, and any other count selects the nine tables.
        var playInfo = GroupDataMode.GetInstance().GetCurrentGroupPlayInfo();
        if (playInfo != null)
        {
            Dictionary<int, MoreMineReward> moreMineRewardDict = null;
            Dictionary<int, MineCompensateMult> mineNumDict = null;
            //区分7/9
            if (redCount == 7)
            {
                mineNumDict = playInfo.sevenCompen;
                moreMineRewardDict = playInfo.sevenMoreReward;

            }
            else
            {
                mineNumDict = playInfo.nineCompen;
                moreMineRewardDict = playInfo.nineMoreReward;
            }



            // mineType is the number of mines and is used as the key. The dialog needs thunderNum
            // to reach startMoreMineNum and an exact reward entry for thunderNum. For example, 2
            // mines, start 3 and thunderNum 4 with a reward at 4 show the dialog, while thunderNum
            // 5 with no entry shows nothing.
            if (mineNumDict.ContainsKey(mineType))
            {
                MineCompensateMult mineCompensateMult = mineNumDict[mineType];
                if (thunderNum >= mineCompensateMult.startMoreMineNum)
                {
                    if (moreMineRewardDict.ContainsKey(thunderNum))
                    {
                        var targetPlayer = GroupDataMode.GetInstance().GetLeaveGroupPlayer(senderID);
                        //大出了多雷
                        MoreThunderRemader moreThunderRemader = new MoreThunderRemader();
                        moreThunderRemader.msgId = msgId;
                        // Falls back to the sender id as the name when the player is not found.
                        moreThunderRemader.name = targetPlayer != null ? targetPlayer.niceName : senderID.ToString();
                        moreThunderRemader.thunderNum = thunderNum.ToString();
                        moreThunderRemader.reward = moreMineRewardDict[thunderNum].reward;
                        moreThunderRemader.iFriendGroupID = GroupDataMode.GetInstance().GetCurrentGroupId();
                        LoginDataMode.GetInstance().ShowMoreThundes(moreThunderRemader);
                    }
                }
            }
            else
            {
                Debuger.LogError("没有该类型多雷" + mineType);
            }

        }
    }
    //获取红包数据
    public LogonGetLuckyMoneyResp GetLogonGetLuckyMoneyResp(char[] msgId)
    {
        // Returns null when the packet is not cached.
        var msg = CommonTool.GetStringByCharArray(msgId);
        if (getLuckyMoneyRespDict.ContainsKey(msg))
        {
            return getLuckyMoneyRespDict[msg];
        }
        return null;
    }

    public bool IsCanGetRedPacketFromMsgId(string msgId)
    {
        // A packet that is not cached yet counts as claimable.
        if (!getLuckyMoneyRespDict.ContainsKey(msgId))
        {
            return true;
        }
        var info = getLuckyMoneyRespDict[msgId];
        // For example, count 9 with 5 records and none for this user returns true. A full packet,
        // or one this user already claimed, returns false.
        if (info.userGetRecords.Count < info.count)
        {
            var userId = LoginDataMode.GetInstance().mLoginResponse.userId;
            if (!info.userGetRecords.ContainsKey(userId))
            {
               
                return true;
            }
            return false;
        }

        return false;
    }

    //用于多雷重新计算
    public List<LogonSendChatMsgNotify> GetCurrentChatMsgNotifyList()
    {
        // Creates the group's list when it is missing, so the result is never null. It is the live
        // cached list, not a copy.
        var groupId = GroupDataMode.GetInstance().GetCurrentGroupId();
        if (!gameChatMsgNotifyMsg.ContainsKey(groupId))
        {
            gameChatMsgNotifyMsg[groupId] = new List<LogonSendChatMsgNotify>();
        }
        return gameChatMsgNotifyMsg[groupId];
    }

    /// <summary>
    /// Resets both caches, both pending requests and the current message.
    /// </summary>
    public void ClearData()
    {
        getLuckyMoneyRespDict.Clear();
        mLogonShowLuckyMoneyReq.Clear();
        currentChatMsg = null;
        mLogonGetLuckyMoneyReq = null;
        gameChatMsgNotifyMsgDic.Clear();
        gameChatMsgNotifyMsg.Clear();
    }

    public void ExcuteFriendGroupJoin(ByteBuffer buffer)
    {
       
    }

    public void HandleRedPacket(MsgHead _head, ByteBuffer buffer)
    {
        // Replies are only dispatched when uHandleCode is 0. uAssistantID 1 is a get reply and 2
        // is a show reply.
        AppFacade.CheckErorrCode(_head);
        if (_head.uHandleCode == 0)
        {
            switch (_head.uAssistantID)
            {
                case 1://领取红包
                    ExcuteLogonGetLuckyMoneyResp(buffer);
                    break;
                case 2://发送看红包
                    ExcuteLogonShowLuckyMoneyResp(buffer);
                    break;
                case (int)LogonAndGameSubCMD.SUB_SC_S2C_GetRedPacketNotify:
                    ExcuteGetRedPacketNotify(buffer);
                    break;
                default:
                    break;
            }
        }
    }
    //发送看红包响应
    public void ExcuteLogonShowLuckyMoneyResp(ByteBuffer buffer)
    {
        // The reply is handled only if a matching show request is pending. Its entry is removed
        // first, so a repeated reply is ignored.
        var info = new LogonShowLuckyMoneyResp();
        info.Read(buffer);
        var msgId = CommonTool.GetStringByCharArray(info.msgId);
        if (mLogonShowLuckyMoneyReq.ContainsKey(msgId))
        {
            mLogonShowLuckyMoneyReq.Remove(msgId);
            var msg = GetCurrentLogonSendChatMsgNotify(info.msgId);
            if (msg != null)
            {
                // The server's state is copied onto the message before the page opens and the
                // update event is queued.
                msg.byState = info.byState;
                TTUIPageManager.GetInstance().ShowPageByNameAndData("UIOpenRedPacket", msg);
                EventMgr.Instance.QueueEvent<LogonSendChatMsgNotify>(EventConst.UIChatGame_UpdateRedPacketState, msg);
            }
        }
    }

    public void AddLogonSendChatMsgNotify(int groupId, LogonSendChatMsgNotify msg)
    {
        if (!gameChatMsgNotifyMsg.ContainsKey(groupId))
        {
            gameChatMsgNotifyMsg.Add(groupId, new List<LogonSendChatMsgNotify>());
        }
        if (!gameChatMsgNotifyMsgDic.ContainsKey(groupId))
        {
            gameChatMsgNotifyMsgDic.Add(groupId, new Dictionary<string, LogonSendChatMsgNotify>());
        }
        // isSameMinute is set true only when the previous message in this group falls in the same
        // day and minute per CommonTool.IsSameDayMinute. The result therefore depends on the order
        // of the adds.
        msg.isSameMinute = false;
        var cList = gameChatMsgNotifyMsg[groupId];
        if (cList.Count > 0)
        {
            var lastMsg = cList[cList.Count - 1];
            if (CommonTool.IsSameDayMinute((uint)lastMsg.sendtime, (uint)msg.sendtime))
            {
                msg.isSameMinute = true;
            }
        }
        cList.Add(msg);
        var msgId = CommonTool.GetStringByCharArray(msg.msgId);
        // The indexer replaces a duplicate id instead of throwing, while the list above keeps both
        // copies.
        gameChatMsgNotifyMsgDic[groupId][msgId] = msg;
    }


    public void SubExcuteGetRedPacketNotify(object obj)
    {
        // Takes the UserGetMoneyInfo that ExcuteGetRedPacketNotify queues, passed as object.
        UserGetMoneyInfo info = (UserGetMoneyInfo)obj;
        var redPacket = GetLogonGetLuckyMoneyResp(info.msgId);
        var chatMsgNotify = GetCurrentLogonSendChatMsgNotify(info.msgId);
        if (chatMsgNotify != null)
        {
            // With no cached packet, a new one is built from the chat message and this first claim
            // record. Its state is 1 when the user id is 0 or equals the sender.
            if (redPacket == null)
            {
                chatMsgNotify.initFlag = false;
                //create
                redPacket = new LogonGetLuckyMoneyResp();
                redPacket.msgId = chatMsgNotify.msgId;
                redPacket.senderID = chatMsgNotify.senderid;
                redPacket.content = chatMsgNotify.content;
                redPacket.isFuliRed = chatMsgNotify.redpkData.isFuLi;
                redPacket.InitExtraContent();
                //领取记录
                LuckyMoneyRecord luckyMoneyRecord = new LuckyMoneyRecord();
                luckyMoneyRecord.userId = info.userID;
                luckyMoneyRecord.getTime = info.getTime;
                luckyMoneyRecord.money = info.getMoney;
                luckyMoneyRecord.name = CommonTool.GetStringByCharArray(info.name);
                if (luckyMoneyRecord.userId == 0 || luckyMoneyRecord.userId == info.senderID)
                {
                    luckyMoneyRecord.state = 1;
                }
                else
                {
                    luckyMoneyRecord.state = 0;
                }
                // Records are keyed by user id, so a repeated notification for the same user
                // replaces the earlier record.
                redPacket.userGetRecords[luckyMoneyRecord.userId] = luckyMoneyRecord;
                GroupDataMode.GetInstance().AddChatMemberInfosByLuckRd(redPacket.userGetRecords);
                redPacket.InitGetMoneyRecrods();
                getLuckyMoneyRespDict[CommonTool.GetStringByCharArray(redPacket.msgId)] = redPacket;
            }
            else
            {
                chatMsgNotify.initFlag = false;
                //领取记录
                LuckyMoneyRecord luckyMoneyRecord = new LuckyMoneyRecord();
                luckyMoneyRecord.userId = info.userID;
                luckyMoneyRecord.getTime = info.getTime;
                luckyMoneyRecord.money = info.getMoney;
                // For a packet that is already cached, the record state is always 0.
                luckyMoneyRecord.state = 0;
                luckyMoneyRecord.name = CommonTool.GetStringByCharArray(info.name);
                redPacket.userGetRecords[luckyMoneyRecord.userId] = luckyMoneyRecord;
                GroupDataMode.GetInstance().AddChatMemberInfosByLuckRd(redPacket.userGetRecords);
                redPacket.InitGetMoneyRecrods();
                var userId = LoginDataMode.GetInstance().mLoginResponse.userId;
                // Own claim sets 1, and then a full packet overrides that with Logon_Get_End.
                if (redPacket.userGetRecords.ContainsKey(userId))
                {
                    chatMsgNotify.byState = 1;
                }
                if (redPacket.userGetRecords.Count >= redPacket.count)
                {
                    chatMsgNotify.byState = (int)QiangHongBaoState.Logon_Get_End;

                }
            }
        }
        // The event is queued even when the message is not in the current group, as long as the
        // packet is cached.
        if (redPacket != null)
        {
            EventMgr.Instance.QueueEventData(EventConst.UIChatGame_LuckMoney, redPacket);
        }
    }
    //缓存数据
    public void ExcuteGetRedPacketNotify(ByteBuffer buffer)
    {
        // The notification is not applied here. It is wrapped with its command and sub-command ids
        // and queued on GroupDataMode.
        UserGetMoneyInfo info = new UserGetMoneyInfo();
        info.Read(buffer);
        QueueReceiveData queueReceiveData = new QueueReceiveData();
        queueReceiveData.InitData((int)CommandID.CID_LogonAndGameService, (int)LogonAndGameSubCMD.SUB_SC_S2C_GetRedPacketNotify, info);
        GroupDataMode.GetInstance().AddreceiveDataQueue(queueReceiveData);
    }
    //领取红包
    public void ExcuteLogonGetLuckyMoneyResp(ByteBuffer buffer)
    {
        var info = new LogonGetLuckyMoneyResp();
        info.Read(buffer);
        // A reply with count 0 only raises UIFreshDealPacket and is neither cached nor applied to
        // any message.
        if (info.count == 0)
        {
            EventMgr.Instance.QueueEvent<LogonGetLuckyMoneyResp>(EventConst.UIFreshDealPacket, info);
            return;
        }
        var content = CommonTool.GetStringByCharArray(info.content);
        var jsdata = JsonMapper.ToObject(content);
        if (jsdata.Keys.Contains("invalid"))
        {
            var msg = GetCurrentLogonSendChatMsgNotify(info.msgId);
            if (msg != null)
            {
                var invalid = false;
                bool.TryParse(jsdata["invalid"].ToString(), out invalid);
                if (invalid)
                {
                    msg.byState = (int)QiangHongBaoState.Logon_Get_Timeout;
                }
            }
        }

        // Cached after the invalid check. The states set below can overwrite Logon_Get_Timeout, so
        // an invalid packet that is also full ends as Logon_Get_End.
        getLuckyMoneyRespDict[CommonTool.GetStringByCharArray(info.msgId)] = info;
        var msg2 = GetCurrentLogonSendChatMsgNotify(info.msgId);
        if (msg2 != null)
        {
            msg2.initFlag = false;
            var userId = LoginDataMode.GetInstance().mLoginResponse.userId;
            //领取的状态
            if (info.userGetRecords.ContainsKey(userId))
            {
                msg2.byState = 1;
            }
            else if (info.userGetRecords.Count >= info.count)
            {
                msg2.byState = (int)QiangHongBaoState.Logon_Get_End;
            }
            // The UI depends on the last get request. With bGet set, only the money event is
            // queued. Otherwise UIGetRedPacketMoney opens, and the money event is added only if
            // this user already claimed.
            if (mLogonGetLuckyMoneyReq != null)
            {
                if (mLogonGetLuckyMoneyReq.bGet)
                {
                    //toGetMoney
                    EventMgr.Instance.QueueEventData(EventConst.UIOpenRedPacket_LuckMoney, info);
                }
                else if (info.userGetRecords.ContainsKey(userId))
                {
                    TTUIPageManager.GetInstance().ShowPageByNameAndData("UIGetRedPacketMoney", msg2);
                    EventMgr.Instance.QueueEventData(EventConst.UIOpenRedPacket_LuckMoney, info);
                }
                else
                {
                    TTUIPageManager.GetInstance().ShowPageByNameAndData("UIGetRedPacketMoney", msg2);
                }
                EventMgr.Instance.QueueEvent<LogonSendChatMsgNotify>(EventConst.UIChatGame_UpdateRedPacketState, msg2);
            }
            //处理红包金额
            EventMgr.Instance.QueueEventData(EventConst.UIChatGame_LuckMoney, info);
        }
    }
    //发送看红包
    public void SendLogonShowLuckyMoneyReq(char[] msgId)
    {
        var info = new LogonShowLuckyMoneyReq();
        info.msgId = msgId;
        // Recorded before sending, so the reply can be matched by message id.
        mLogonShowLuckyMoneyReq[CommonTool.GetStringByCharArray(info.msgId)] = info;
        SendMessage(info.GetByteBuffer(), true);
    }
    //群聊推荐入群
    public void SendRecommendEnterGroup(List<string> nameList)
    {
        var id = GroupDataMode.GetInstance().GetCurrentGroupId();
        // Only sent when a group is selected. Names are joined with "|", so ["a","b","c"] becomes
        // "a|b|c", then fitted to the length of szUserList by Util.GetStringLenght.
        if (id > 0)
        {
            SendRecommendEnterGroup data = new SendRecommendEnterGroup();
            data.iFriendGroupID = id;
            var sb = new System.Text.StringBuilder();
            for (int i = 0; i < nameList.Count; i++)
            {
                sb.Append(nameList[i]);
                if (i < nameList.Count - 1)
                {
                    sb.Append("|");
                }
            }
            Debug.Log("bud>>>" + sb.ToString());
            data.szUserList = Util.GetStringLenght(sb.ToString(), data.szUserList.Length);
            SendMessage(data.GetByteBuffer(), true);
        }


    }

    public void SendLogonSendChatMsgNotifyEcho(char[] msgId, byte targetType)
    {
        var info = new LogonSendChatMsgNotifyEcho();
        // The senderid field carries the current group id.
        info.senderid = GroupDataMode.GetInstance().GetCurrentGroupId();
        info.msgId = msgId;
        info.targettype = targetType;
        SendMessage(info.GetByteBuffer(), true);
    }

    //领取红包
    //领取福利
    public void SendLogonGetLuckyMoneyReq(char[] msgId, bool bGet)
    {
        var info = new LogonGetLuckyMoneyReq();
        info.msgId = msgId;
        info.bGet = bGet;
        // Replaces any earlier request. The reply handler reads its bGet.
        mLogonGetLuckyMoneyReq = info;
        SendMessage(info.GetByteBuffer(), true);
    }





    /// <summary>
    /// Passes the buffer to the NetworkManager found on AppFacade. Every send in this class passes
    /// isMain true.
    /// </summary>
    public void SendMessage(ByteBuffer buffer, bool isMain)
    {
        (AppFacade.Instance.GetManager("NetworkManager") as NetworkManager).SendMessage(buffer, isMain);
    }
}
