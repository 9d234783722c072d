/*
 * Holds the client's login session as one lazily created instance: it sends register and login
 * requests, parses the server's replies and notices from byte buffers, and keeps the latest login
 * reply, the last notice and the last used account, which it stores in PlayerPrefs as JSON. A
 * login runs in order: SendLogonRequestRegister sends the register request, HandleRequst parses
 * the register reply and sends a LoginRequest, and HandleLogin parses the LoginResponse and queues
 * the jump to the lobby. HandleLoginNotify routes money changes, notices and broadcasts, and a
 * kick or a server shutdown clears every data mode, closes both connections and returns to the
 * login page. The CheckHeart coroutine counts seconds since the last heartbeat and calls
 * ConnectMain on a timeout, or while the main server is not logged in. It gives up after more than
 * five failed rounds.
 */
using System.Collections;
using System.Collections.Generic;
using Framework;
using MelneTia.UI;
using LitJson;
using MySocket;
using R_Tools;
using UnityEngine;
using System;
using DG.Tweening;

public class LoginDataMode
{
    private static LoginDataMode _instance;//单例对象

    /// <summary>
    /// Both flags are only read in this class: ClientCloseSoket skips a connection whose flag is
    /// false, and CheckHeart uses isLoginMainServer to choose between counting heartbeats and
    /// reconnecting.
    /// </summary>
    public bool isLoginGameServer;// 是否登录过游戏服
    public bool isLoginMainServer;//是否登录过主服务器
    public int heartOutTime = 8;
    /// <summary>
    /// Filled by InitLoginWayInfo from PlayerPrefs and by SaveLoginWayInfo; read through
    /// LoginAccountSavePro, which drops it once it is a week old.
    /// </summary>
    public LoginAccountSave loginAccountSave;  /// <summary>
                                               /// 针对密码修改重新验证账号使用
                                               /// </summary>
    public bool startAppLogin;
    /// <summary>
    /// Set to true by the kick, shutdown and ConnectMain paths.
    /// </summary>
    public bool canClearHeadIcon = false; // 当前账号能否清除头像缓存
    ///存储登录ui时的各种登录规则

    //登录回复
    public LoginResponse mLoginResponse;



    /// <summary>
    /// 注册回复
    /// </summary>
    private LogonResponseRegister mRespRegister;

    //修改币,实时更改资源
    public LogonNotifyResourceChange mResourceChange;

    //游戏请求注册
    public LogonRequestRegister mLogonRequestRegister;
    /// <summary>
    /// CheckHeart loops only while this is true, and ConnectMain reconnects only when it is true;
    /// the kick, shutdown and ClearSaveData paths set it to false, which ends the loop.
    /// </summary>
    public bool needAutoLogin = false; //断线重连

    //用于存储全部广播消息
    public List<LogonBroadcastMsg> logonBroadcastMsgs = new List<LogonBroadcastMsg>();

    /// <summary>
    /// 	通知消息
    /// </summary>
    public LogonNotifyNotice mLogonNotifyNotice;
    /// <summary>
    /// PlayerPrefs key for the saved account JSON; InitLoginWayInfo reads "0" as the default,
    /// meaning nothing is saved.
    /// </summary>
    public static string Key_AccountLoain = "Key_AccountLoain";
    /// <summary>
    /// Counts reconnect rounds in a row that end without a main server login; it is reset whenever
    /// the main server is logged in.
    /// </summary>
    private float tryConnectNum = 0f;

    public bool isCanConnect = true;
    /// <summary>
    /// Refreshed from the page manager on each reconnect round in CheckHeart.
    /// </summary>
    private Dictionary<string, TTUIPage> allPages;
    /// <summary>
    /// Assigned when CheckHeart starts and set back to null when its loop ends because
    /// needAutoLogin is false; the early exit after failed retries leaves it set.
    /// </summary>
    public IEnumerator enCheckHeart;

    public LoginDataMode()
    {
        return;
    }
    //取得单例对象
    public static LoginDataMode GetInstance()
    {
        // Creates the instance on the first call; every handler here also reaches the shared state
        // through this method.
        if (_instance == null)
        {
            _instance = new LoginDataMode();
        }
        return _instance;
    }
    /// <summary>
    /// Clears only the four stored server replies; the login flags, the saved account and the
    /// broadcast list are kept.
    /// </summary>
    public void ClearData()
    {
        mLoginResponse = null;
        mRespRegister = null;
        mResourceChange = null;
        mLogonNotifyNotice = null; ;

    }

    /// <summary>
    /// Returns false when there is no login reply, so a logged out state counts as not enough
    /// money; with money 500, a check for 500 returns true.
    /// </summary>
    public bool IsEnouchMoney(long money)
    {
        if (mLoginResponse != null) { return mLoginResponse.money >= money; }
        return false;
    }

    public bool IsExistRealName()
    {
        // True only when a login reply exists and its trueName is non-null and not empty; the two
        // methods below test payPwd and logonPwd the same way.
        if (mLoginResponse != null && mLoginResponse.trueName != null && mLoginResponse.trueName != string.Empty) { return true; }
        return false;
    }

    public bool IsExistPayPassWord()
    {
        if (mLoginResponse != null && mLoginResponse.payPwd != null && mLoginResponse.payPwd != string.Empty) { return true; }
        return false;
    }
    public bool IsExistLoginPassWord()
    {
        if (mLoginResponse != null && mLoginResponse.logonPwd != null && mLoginResponse.logonPwd != string.Empty) { return true; }
        return false;
    }

    public bool IsMySelfUserId(int userId)
    {
        // Returns false when not logged in, whatever id is passed.
        if (mLoginResponse != null) { return mLoginResponse.userId == userId; }
        return false;
    }
    // 初始化其他数据
    public void InitOtherData()
    {
        // For now this only loads the saved login way.
        InitLoginWayInfo(); // 登录方式初始化
        Debug.Log("InitOtherData >>>>>>");
    }

    public LoginAccountSave LoginAccountSavePro
    {
        get
        {
            // Local time in seconds, compared with the saved loginTime.
            int currentTime = CommonTool.GetLocSystemTime();
            if (loginAccountSave == null) { return loginAccountSave; }
            // 604800 seconds is 7 × 24 × 3600, seven days. With a save at 1000 and a current time
            // of 605800, the difference is 604800 and the account is dropped. The getter clears
            // the field itself, but the PlayerPrefs entry stays.
            if (currentTime - loginAccountSave.loginTime >= 604800)   //超过共计天后再显示容易取得登录数据,之后需要自己登录验证
            {
                loginAccountSave = null;
            }
            return loginAccountSave;
        }
    }
    public void ClearLoginAccount()
    {
        loginAccountSave = null;
    }
    // 登录方式初始化  只返回 登录账号保存 密码账号登录  微信登录
    public void InitLoginWayInfo()
    {
        // "0" is the default returned when the key is missing, so it marks a first launch.
        string data = PlayerPrefs.GetString(Key_AccountLoain, "0");
        if (data == "0")  //第1次
        {
            Debug.Log("第一次登陆：没数据");
            loginAccountSave = null;
            return;
        }
        loginAccountSave = JsonMapper.ToObject<LoginAccountSave>(data);
        // For WeChat and QQ logins the saved third-party data is copied into SDKInfo;
        // GetLocalLoginData returns false only when loginAccountSave is null.
        if (loginAccountSave.loginType == AccountLoginType.LOGIN_WECHAT || loginAccountSave.loginType == AccountLoginType.LOGIN_QQ)
        {
            if (!GetLocalLoginData()) { loginAccountSave = null; }
        }

    }
    // 获得本地登录各种数据
    public bool GetLocalLoginData()
    {
        bool data = false;
        // Expects thirdLoginData to be set whenever loginAccountSave is set, then copies its seven
        // fields into the static SDKInfo.
        if (loginAccountSave != null)
        {
            SDKInfo.token = loginAccountSave.thirdLoginData.token;
            SDKInfo.nickname = loginAccountSave.thirdLoginData.nickname;
            SDKInfo.openID = loginAccountSave.thirdLoginData.openID;
            SDKInfo.icon = loginAccountSave.thirdLoginData.icon;
            SDKInfo.gender = loginAccountSave.thirdLoginData.gender;
            SDKInfo.country = loginAccountSave.thirdLoginData.country;
            SDKInfo.unionid = loginAccountSave.thirdLoginData.unionid;
            data = true;
        }
        return data;
    }


    /**
     * 富豪连接大厅后，服务器回复信息
     * */
    public void HandleRequst(MsgHead _head, MySocket.ByteBuffer _buffer)
    {
        // A handle code of 0 means success, and only sub id 0 (the register reply) is handled. Any
        // non-zero code deletes the saved account, closes the main connection and shows the login
        // page through ClearSaveData.
        AppFacade.CheckErorrCode(_head);
        Debuger.LogError(_head.uAssistantID);

        if (_head.uHandleCode == 0)   //  0表成功返回
        {
            switch (_head.uAssistantID)
            {
                case 0:
                    ExcuteLogonResponseRegister(_buffer);
                    break;
                default:
                    break;
            }
        }
        else
        {
            ClearSaveData();
            Debuger.LogErrorColor("登陆错误码==" + _head.uHandleCode + ",_head.uAssistantID:" + _head.uAssistantID);
        }
    }

    public void ExcuteLogonResponseRegister(MySocket.ByteBuffer buffer)
    {
        LogonResponseRegister resp = new LogonResponseRegister();
        resp.Read(buffer);
        // The reply is kept until ExcuteLoginResponse takes its user id, and GameDate gets the
        // user id and token right away.
        mRespRegister = resp;
        GameDate.userId = resp.userID;
        GameDate.token = resp.szToken;
        //注册
        char[] tmp = new char[64];
        string mac = NetWorkInfo.GetMacAddress();
        Debuger.LogError("===macs==" + mac);
        // An empty or null address is replaced by a fixed placeholder, so the field is never all
        // zeros.
        if (mac == null || mac == string.Empty || mac == string.Empty)
        {
            mac = "NetWorkInfoGetMacAddress";
        }
        for (int i = 0; i < mac.Length; i++)
        {
            tmp[i] = mac[i];
        }
        // The version field is sent as 24 zero chars.
        char[] ver = new char[24]; //固定24
        for (int i = 0; i < 24; i++)
        {
            ver[i] = '\0';
        }
        Debug.Log("**********注册成功************");
        LoginRequest request = new LoginRequest();
        request.machineCode = tmp;
        request.userID = resp.userID;
        request.token = resp.szToken;
        request.versions = ver;
        request.byPlatformType = 0; //byte
        // The login request goes out on the main connection (true), and its reply arrives through
        // HandleLogin.
        SendMessage(request.GetByteBuffer(), true);
    }

    public void ExcuteLoginResponse(MySocket.ByteBuffer buffer)
    {
        LoginResponse resp = new LoginResponse();
        resp.Read(buffer);
        mLoginResponse = resp;
        // mRespRegister is set only when this login follows a register reply. The user id is taken
        // from that reply, and it is then cleared so later login replies skip this block. Chat
        // records are set up, the friend list is requested with argument 1, and the account is
        // saved as LOGIN_ACCOUNT with the user id as the account name.
        if (mRespRegister != null)
        {
            mLoginResponse.userId = mRespRegister.userID;
            mRespRegister = null;
            ChatSystemDataMode.GetInstance().InitChatRecordsList();
            FriendDataMode.GetInstance().GetFriendList(1);
            GetInstance().SaveLoginWayInfo(AccountLoginType.LOGIN_ACCOUNT, mLoginResponse.userId.ToString(), mLoginResponse.logonPwd);
        }
        Debuger.Log("**********跳转大厅************ GameDate.normalLogin：" + GameDate.normalLogin);
        // Queued on every login reply, whether or not a register reply came first.
        EventMgr.Instance.QueueEvent(EventConst.UILogin_JumpToLobby);
    }

    /// <summary>
    /// 登录通知
    /// </summary>
    public void HandleLoginNotify(MsgHead _head, MySocket.ByteBuffer _buffer)
    {
        AppFacade.CheckErorrCode(_head);
        // Routes by sub id and ignores unknown ids. The handle code is not checked here, except
        // that the resource change handler gets the head and checks it itself.
        switch (_head.uAssistantID)
        {
            case 1: //回复用户队号， 用户在另外一处登录
                ExcuteLogonUserSqueeze();
                break;
            case 2:
                //系统通知
                ExcuteSystemNotice(_buffer);
                break;
            case 5://资源变化通知
                HandleResourceChange(_head, _buffer);
                break;
            case 14: //服务器关闭通知
                HandleLogonCloseServer(_head, _buffer);
                break;
            case 17: //多雷广告通知
                Debuger.LogErrorColor("====================多雷广告通知==============================");
                ExcuteAdNotice(_buffer);
                break;
            case 18://红包广播 
                Debuger.LogErrorColor("====================红包中奖奖励公告==============================");
                ExcuteRedPacketNotice(_buffer);
                break;
            case 19://配置信息更改通知
                Debuger.LogErrorColor("====================配置信息更改通知==============================");
                ExcuteConfigChange(_buffer);
                break;
        }
    }
    /// <summary>
    /// 配置信息更改通知
    /// </summary>
    public void ExcuteConfigChange(MySocket.ByteBuffer buffer)
    {
        LogonNotifyConfigChanged resp = new LogonNotifyConfigChanged();
        resp.Read(buffer);
        // configType 1 refreshes the group red packet data, 2 queues a config update event, and
        // any other value is ignored.
        switch (resp.configType)
        {
            case 1://群发红包更改
                GroupDataMode.GetInstance().ExcuteChangeRedSession();
                break;
            case 2:
                EventMgr.Instance.QueueEvent(EventConst.Update_FuLiConfig);
                break;
        }
    }
    public void HandleLogonCloseServer(MsgHead head, MySocket.ByteBuffer buffer)
    {
        // Does the same teardown as ExcuteLogonUserSqueeze and differs only in the hint text, so a
        // change to one usually belongs in both.
        Debuger.LogError("HandleLogonCloseServer ");
        GroupDataMode.GetInstance().ClearData();//清除群数据
        GetInstance().ClearData();//清除登录数据
        ChatGameDataMode.GetInstance().ClearData();//清除聊天数据
        ChatSystemDataMode.GetInstance().ClearData();//清除聊天数据
        PlayerDataMode.GetInstance().ClearData();//清除玩家数据
        // Pages whose names are keys here stay visible when all other pages are hidden.
        Dictionary<string, string> keepPages = new Dictionary<string, string>();
        keepPages.Add("UILogin", "UILogin");
        keepPages.Add("UILoading", "UILoading");
        TTUIPageManager.GetInstance().HideAllUIPage(keepPages);
        PlayerDataMode.GetInstance().allLoadImgInfos.Clear();  //清除头像加载数据
        GetInstance().canClearHeadIcon = true; // 清除头像
        // With auto login off, CheckHeart's loop ends and ConnectMain does not reconnect after the
        // connections are closed below.
        GetInstance().needAutoLogin = false; // 不允许断线重连

        // Clearing the account and the SDK token keeps the login page from logging in again with
        // the old data.
        GetInstance().ClearLoginAccount();   // 清除账户信息
        SDKInfo.token = string.Empty; // 清除token
        Framework.NetworkManager networkMgr = AppFacade.Instance.GetManager<Framework.NetworkManager>("NetworkManager");
        // true closes the main connection and false closes the game connection.
        networkMgr.CloseConnect(true);
        networkMgr.CloseConnect(false);
        TTUIPageManager.GetInstance().ShowPage("UILoading");
        TTUIPageManager.GetInstance().ShowPage("UILogin");

        UIHintPanel.Instance.ShowBox(HintType.Hint_Yes, "服务器已经停服维护,请耐心等待");
    }

    /// <summary>
    /// 踢掉用户
    /// </summary>
    public void ExcuteLogonUserSqueeze()
    {
        // Mirrors HandleLogonCloseServer step by step for a login from another device.
        Debuger.LogError("ExcuteLogonUserSqueeze>>:ExcuteLogonUserSqueeze ");
        GroupDataMode.GetInstance().ClearData();//清除群数据
        GetInstance().ClearData();//清除登录数据
        ChatGameDataMode.GetInstance().ClearData();//清除聊天数据
        ChatSystemDataMode.GetInstance().ClearData();//清除聊天数据
        PlayerDataMode.GetInstance().ClearData();//清除玩家数据
        Dictionary<string, string> keepPages = new Dictionary<string, string>();
        keepPages.Add("UILogin", "UILogin");
        keepPages.Add("UILoading", "UILoading");
        TTUIPageManager.GetInstance().HideAllUIPage(keepPages);
        PlayerDataMode.GetInstance().allLoadImgInfos.Clear();  //清除头像加载数据
        GetInstance().canClearHeadIcon = true; // 清除头像
        GetInstance().needAutoLogin = false; // 不允许断线重连
        GetInstance().ClearLoginAccount();   // 清除账户信息
        SDKInfo.token = string.Empty; // 清除token
        Framework.NetworkManager networkMgr = AppFacade.Instance.GetManager<Framework.NetworkManager>("NetworkManager");
        networkMgr.CloseConnect(true);
        networkMgr.CloseConnect(false);
        TTUIPageManager.GetInstance().ShowPage("UILoading");
        TTUIPageManager.GetInstance().ShowPage("UILogin");

        UIHintPanel.Instance.ShowBox(HintType.Hint_Yes, "你的众信账号已在其他设备上登录,如果这不是你的操作,你的账号已经被盗号者登录,请尽快登录众信修改登录密码。");
    }
    /// <summary>
    /// 红包广播
    /// </summary>
    public void ExcuteRedPacketNotice(MySocket.ByteBuffer buffer)
    {
        LogonBroadcastMsg logonBroadcast = new LogonBroadcastMsg();
        // msgData holds a JSON text whose "info" array is read by position: 0 name, 1 packet
        // money, 2 mine values, 3 special number, 4 reward, 5 time.
        logonBroadcast.Read(buffer);
        logonBroadcastMsgs.Add(logonBroadcast);
        //三维结构！：广播类型 1-多雷广告 2-红包中奖奖励公告
        JsonData jsonData = JsonMapper.ToObject(CommonTool.GetStringByCharArray(logonBroadcast.msgData));
        JsonData array = jsonData["info"];
        Debug.Log(array.ToString());
        RedPacketRewardNotic logonBroadcastRedPacket = new RedPacketRewardNotic();
        logonBroadcastRedPacket.name = array[0].ToString();
        // int.Parse throws if a position does not hold an integer, and the notice event is then
        // never queued.
        logonBroadcastRedPacket.redPacketMoney = int.Parse(array[1].ToString());
        string mine = string.Empty;
        JsonData strs = array[2];
        // Position 2 may be an array or a single value. An array such as [3,7] is joined into
        // "3,7"; a scalar "5" becomes "5", and a non-numeric scalar becomes "0" because TryParse
        // leaves strI at 0.
        if (strs.IsArray)
        {
            if (strs.Count > 0)
            {
                int n = strs.Count;
                for (int i = 0; i < n; i++)
                {
                    mine += strs[i].ToString();
                    if (i < n - 1)
                    {
                        mine += ",";
                    }
                }
            }
        }
        else
        {
            int strI = 0;
            int.TryParse(strs.ToString(), out strI);
            mine = strI.ToString();
        }
        logonBroadcastRedPacket.mine = mine;
        logonBroadcastRedPacket.specialNum = int.Parse(array[3].ToString());
        logonBroadcastRedPacket.reward = int.Parse(array[4].ToString());
        logonBroadcastRedPacket.time = int.Parse(array[5].ToString());
        Debuger.LogWarningColor("========1=======");
        // Listeners get the parsed notice through the ReceiveNotice event, the same event the ad
        // broadcast uses with a different type.
        EventMgr.Instance.QueueEvent<RedPacketRewardNotic>(EventConst.ReceiveNotice, logonBroadcastRedPacket);
    }

    //多雷广告接收通知
    public void ExcuteAdNotice(MySocket.ByteBuffer buffer)
    {
        // The "info" array for an ad is read by position: 0 message id, 1 name, 2 thunder count, 3
        // reward, 4 time, 5 group id.
        LogonBroadcastMsg logonBroadcast = new LogonBroadcastMsg();
        logonBroadcast.Read(buffer);
        logonBroadcastMsgs.Add(logonBroadcast);
        //三维结构！：广播类型 1-多雷广告 2-红包中奖奖励公告
        JsonData jsonData = JsonMapper.ToObject(CommonTool.GetStringByCharArray(logonBroadcast.msgData));
        JsonData array = jsonData["info"];
        MoreThunderRemader thunderRemader = new MoreThunderRemader();
        // Double quotes are removed from the message id because ShowMoreThundes uses it as the key
        // into getLuckyMoneyRespDict.
        thunderRemader.msgId = array[0].ToString().Replace("\"", string.Empty);
        thunderRemader.name = array[1].ToString();
        thunderRemader.thunderNum = array[2].ToString();
        thunderRemader.reward = int.Parse(array[3].ToString());
        thunderRemader.time = int.Parse(array[4].ToString());
        thunderRemader.iFriendGroupID = int.Parse(array[5].ToString());
        Debuger.LogWarningColor("========0=======");
        EventMgr.Instance.QueueEvent<MoreThunderRemader>(EventConst.ReceiveNotice, thunderRemader);
        ShowMoreThundes(thunderRemader);
    }
    /// <summary>
    /// 显示多雷广告
    /// </summary>
    /// <param name="moreThunderRemader"></param>
    public void ShowMoreThundes(MoreThunderRemader moreThunderRemader)
    {
        // Builds a rich text line with red highlights, the name shortened by GetShortNiceName to
        // 4, and the reward converted by ShowMoneyFenToYuan.
        string strShow = "<color=#FF0000>恭喜（" + CommonTool.GetShortNiceName(moreThunderRemader.name, 4) + "）</color>获得多雷奖励（<color=#FF0000>" + moreThunderRemader.thunderNum + "雷:+" + CommonTool.ShowMoneyFenToYuan(moreThunderRemader.reward) + "元 </color> ）";
        Debug.Log(moreThunderRemader.msgId);
        Debug.Log("群id" + moreThunderRemader.iFriendGroupID);

        // Only acts when the red packet result for this message id is already stored in the chat
        // data.
        if (ChatGameDataMode.GetInstance().getLuckyMoneyRespDict.ContainsKey(moreThunderRemader.msgId))
        {
            LogonGetLuckyMoneyResp getLuckyMoneyResp = ChatGameDataMode.GetInstance().getLuckyMoneyRespDict[moreThunderRemader.msgId];
            LogonSendChatMsgNotify logonSendChatMsgNotify = ChatGameDataMode.GetInstance().GetCurrentLogonSendChatMsgNotify(moreThunderRemader.msgId.ToCharArray());
            logonSendChatMsgNotify.initFlag = false;
            // addThunder makes sure the line is added to a result once, even if the same broadcast
            // arrives again, before the result is queued for the chat page.
            if (!getLuckyMoneyResp.addThunder)
            {
                getLuckyMoneyResp.luckRobMoneyList.Add(strShow);
                getLuckyMoneyResp.addThunder = true;
                EventMgr.Instance.QueueEventData(EventConst.UIChatGame_LuckMoney, getLuckyMoneyResp);
            }

        }
    }
    private void ExcuteSystemNotice(MySocket.ByteBuffer buffer)
    {//广播公告
        LogonNotifyNotice resp = new LogonNotifyNotice();  //通知
        resp.Read(buffer);
        mLogonNotifyNotice = resp;
        TTUIPageManager pageManager = TTUIPageManager.GetInstance();
        // The notice is always stored, but the notice page is shown only when neither chat page is
        // active.
        if (pageManager.IsActive("UIChatGame") == false && pageManager.IsActive("UIChatFriend") == false)
        {
            TTUIPageManager.GetInstance().ShowPage("UISystemNotice");
        }
    }

    public void HandleLogin(MsgHead _head, MySocket.ByteBuffer _buffer)
    {
        AppFacade.CheckErorrCode(_head);
        // Sub id 1 is the login reply; a non-zero code takes the same cleanup path as a register
        // error.
        if (_head.uHandleCode == 0)   //  0表成功返回
        {
            switch (_head.uAssistantID)
            {
                case 1:
                    ExcuteLoginResponse(_buffer);
                    break;
                default:
                    break;
            }
        }
        else
        {
            ClearSaveData();

            Debuger.LogErrorColor("注册错误码==" + _head.uHandleCode + ",_head.uAssistantID:" + _head.uAssistantID);
        }
    }
    public void LoginServe()
    {
        // Hiding the loading page is scheduled one second later, before the check below, so it
        // runs even when the method returns early.
        CommonTool.DelayExcuteCallBack(1f, () =>
        {
            TTUIPageManager.GetInstance().ClosePageHide("UILoading");
        });

        if (GameDate.isLoginOnOther)   //在另外一台设备登录
        {
            Debuger.LogError("在其他设备上登录");
            return;
        }
        SendHeartBeat();
    }
    private void SendHeartBeat()
    {
        // A heartbeat is a bare header: its size is the header length, with main id 1 and sub id
        // 1.
        MsgHead head = new MsgHead();
        head.uMessageSize = NetworkConstant.HEAD_LENGTH;
        head.uMainID = 1;
        head.uAssistantID = 1;
        head.uHandleCode = 0;
        head.uReserve = 0;
        // The same header is sent on the main connection and then on the game connection, building
        // the buffer separately for each.
        AppFacade.Instance.GetManager<Framework.NetworkManager>("NetworkManager").SendMessage(head.GetByteBuffer(), true);
        AppFacade.Instance.GetManager<Framework.NetworkManager>("NetworkManager").SendMessage(head.GetByteBuffer(), false);
    }

    public void ClearAllModeData()
    {//清除全部数据
        // Unlike ConnectMain, this leaves FriendDataMode, the pages, the token and the connections
        // as they are.
        ClearData();
        GroupDataMode.GetInstance().ClearData();//清除群数据
        ChatGameDataMode.GetInstance().ClearData();//清除聊天数据
        ChatSystemDataMode.GetInstance().ClearData();//清除聊天数据
        PlayerDataMode.GetInstance().ClearData();//清除玩家数据
    }
    public void ConnectMain()
    {
        // Resets all data modes and the UI to the login page, then either sets up a login with the
        // saved account or shows the login page, and reconnects only when needAutoLogin is true;
        // CheckHeart and ExcuteConnectSock call this.
        GroupDataMode.GetInstance().ClearData();//清除群数据
        GetInstance().ClearData();//清除登录数据
        ChatGameDataMode.GetInstance().ClearData();//清除聊天数据
        ChatSystemDataMode.GetInstance().ClearData();//清除聊天数据
        FriendDataMode.GetInstance().ClearData();//清除聊天数据
        PlayerDataMode.GetInstance().ClearData();//清除玩家数据
        // Only UILogin is kept here, while the kick and shutdown paths also keep UILoading.
        Dictionary<string, string> keepPages = new Dictionary<string, string>();
        keepPages.Add("UILogin", "UILogin");
        TTUIPageManager.GetInstance().HideAllUIPage(keepPages);
        PlayerDataMode.GetInstance().allLoadImgInfos.Clear();  //清除头像加载数据
        GetInstance().canClearHeadIcon = true; // 清除头像
        SDKInfo.token = string.Empty; // 清除token
        // The getter drops an account older than seven days. A recent account attaches UILogin's
        // handlers for the connect and jump-to-lobby events; otherwise the login page is shown if
        // it is not active.
        if (LoginAccountSavePro != null)
        {
            EventMgr.Instance.AttachListener(EventConst.ConnectNetToLogin, UILogin.ConnectToEvent);
            EventMgr.Instance.AttachListener(EventConst.UILogin_JumpToLobby, UILogin.EventJumpToLobby);
        }
        else
        {
            if (TTUIPageManager.GetInstance().IsActive("UILogin") == false)
            {
                TTUIPageManager.GetInstance().ShowPage("UILogin");
            }
        }
        if (needAutoLogin)
        {
            PurityConnectMain();
        }
    }
    public void PurityConnectMain()
    {
        TTUIPageManager.GetInstance().ShowPage("UILoading");
        Framework.NetworkManager networkMgr = AppFacade.Instance.GetManager<Framework.NetworkManager>("NetworkManager");
        // The game connection and then the main connection are closed, each only if its login flag
        // is set, before a new main connection is opened to the current game config's ip and port.
        ClientCloseSoket(false);
        ClientCloseSoket(true);
        Debuger.Log(" 单纯性的连接服务器");
        GameConfigInfo gameConfig = GameConfigDataMode.GetInstance().currentGame;
        networkMgr.SendConnect(gameConfig.ip, gameConfig.port, true);
    }
    /// <summary>
    /// 断掉连接
    /// </summary>
    public void ClientCloseSoket(bool ismain)
    {
        // Skips the close when the chosen server was never logged in. The flags are not reset
        // here.
        if (ismain)
        {
            if (!isLoginMainServer) { return; }
        }
        else
        {
            if (!isLoginGameServer) { return; }
        }
        Framework.NetworkManager networkMgr = AppFacade.Instance.GetManager<Framework.NetworkManager>("NetworkManager");
        networkMgr.CloseConnect(ismain);
    }
    /// <summary>
    /// 监听心跳
    /// </summary>
    public IEnumerator CheckHeart()
    {
        enCheckHeart = CheckHeart();
        // Runs while auto login is on. When the main server is logged in, each pass waits 1 second
        // and raises the heartbeat counters. They are not reset in this class, so the 31st second
        // with no reset elsewhere passes 30 and triggers ConnectMain.
        while (needAutoLogin == true)
        {
            if (isLoginMainServer == true)
            {
                tryConnectNum = 0;
                yield return new WaitForSeconds(1);
                GameDate.mainHeart += 1;
                if (GameDate.mainHeart > 30)
                {
                    Debuger.LogWarningColor("断大厅心跳" + GameDate.mainHeart, Color.red);
                    ConnectMain();
                }
                // The game counter is raised and checked only while the game server is logged in.
                if (isLoginGameServer == true)
                {
                    GameDate.gameHeart += 1;
                    if (GameDate.gameHeart > 30)
                    {
                        Debuger.LogColor("游戏心跳断了", Color.red);
                        ConnectMain();
                    }
                }
            }
            else
            {
                // Either branch shows the loading page before the reconnect attempt.
                allPages = TTUIPageManager.GetInstance().GetAllPages();
                if (allPages.ContainsKey("UIDisplayTips") && allPages["UIDisplayTips"].isActive() == false)
                {
                    TTUIPageManager.GetInstance().ShowPage("UILoading");
                }
                else
                {
                    TTUIPageManager.GetInstance().ShowPage("UILoading");
                }
                ConnectMain();
                // Waits 2 seconds, then counts a failure if the main server is still not logged
                // in. The sixth failure in a row (tryConnectNum 6 > 5) closes the loading page,
                // shows the tips page with tips code 33 and ends the coroutine.
                yield return new WaitForSeconds(2); //连接2秒以上
                if (isLoginMainServer == false)
                {
                    tryConnectNum += 1;
                    if (tryConnectNum > 5)
                    {// 显示断网 panle
                        TTUIPageManager.GetInstance().ClosePage("UILoading");
                        TTUIPageManager.GetInstance().ShowPageByNameAndData("UIDisplayTips", ConfigManager.GetTipsCode()[33].erorrCode);
                        Debuger.LogErrorColor("5次都没有连接上网络");
                        yield break;
                    }
                }
            }
        }
        enCheckHeart = null;
    }
    /// <summary>
    ///处理修改 资源
    /// </summary>
    private void HandleResourceChange(MsgHead _head, MySocket.ByteBuffer _buffer)
    {
        Debuger.Log("资源变化////");
        LogonNotifyResourceChange resp = new LogonNotifyResourceChange();  //资源变化通知
        resp.Read(_buffer);
        mResourceChange = resp;
        // value becomes the change between the new total and the old one. For example, money 1000
        // with a new value of 1500 gives 500 and stores 1500. Without a login reply the change
        // stays 0.
        long value = 0;
        if (resp.resourceType == 1)
        {
            if (mLoginResponse != null)
            {
                value = resp.value - mLoginResponse.money;
                mLoginResponse.money = resp.value;
            }
        }
        else if (resp.resourceType == 2)
        {
            if (mLoginResponse != null)
            {
                value = resp.value - mLoginResponse.jewels;
                // Jewels are kept as int, so the long value is narrowed here.
                mLoginResponse.jewels = (int)resp.value;
            }
        }
        ResourceChangeInfo resourceChangeInfo = new ResourceChangeInfo(resp, value);
        // The stored totals are updated whatever the handle code, but the money update event is
        // queued only on code 0.
        if (_head.uHandleCode == 0)
        {
            EventMgr.Instance.QueueEventData(EventConst.Update_Money, resourceChangeInfo);
        }
        // Of all the reasons, only 21 has an effect: it plays the cash received sound.
        switch (resp.reason)
        {
            case 0:
                break;
            case 1:
                break;
            case 2:
                break;
            case 3:
                break;
            case 4:
                break;
            case 5:
                break;
            case 6:
                break;
            case 7:
                break;
            case 8:
                break;
            case 9:
                break;
            case 10:
                break;
            case 11:
                break;
            case 12:
                break;
            case 13:
                break;
            case 14:
                break;
            case 15:
                break;
            case 16:
                break;
            case 17:
                break;
            case 18:
                break;
            case 19:
                break;
            case 20:
                break;
            case 21:
                Framework.SoundManager.Instance.SoundPlay("cash_received_1.mp3", 1f, false);
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// 处理断线重连 正常断线返回 103 和异常断线 102 都调用
    /// </summary>
    /// <param name="_head"></param>
    /// <param name="_buffer"></param>
    public void HandleConnect(MsgHead _head, MySocket.ByteBuffer _buffer)
    {
        AppFacade.CheckErorrCode(_head);
        // Sub id 1 answers with a heartbeat. For 102 the payload's first byte names the server
        // type that dropped, and the other handled ids only log or do nothing.
        switch (_head.uAssistantID)
        {
            case 0:
                Debuger.Log("本地返回链接失败");
                break;
            case 1:
                SendHeartBeat();
                break;
            case 3:
                break;
            case 103:    //正常断线
                Debuger.LogError("正常断线");
                break;
            case 102:  //异常断线
                Debuger.LogError("异常断线");
                ExcuteConnectSock(_buffer.ReadByte());
                break;
        }
    }

    public void ExcuteConnectSock(byte serverType)
    {
        Debuger.LogError("===服务类型 0：游戏 1：大厅 断线 ==" + serverType);
        // Type 0 (game) takes no action here; any other value reconnects through ConnectMain.
        if (serverType == 0)
        {
            //游戏连接服务器
        }
        else
        {
            ConnectMain();
        }
    }
    /// <summary>
    /// 发送登录请求
    /// </summary>
    /// <param name="userId"></param>
    /// <param name="pwd"></param>
    /// <param name="byFastRegister">登录方式:0-智能识别 1-帐号密码 2-设备号 3-QQ授权 4-微博授权 5-小雷号+密码 6-微信登录 7-手机号+验证码登录 8-担保账号+密码</param>
    /// <param name="byStatus">登录设备状态，0微信登录1QQ登录</param>
    /// <param name="isPhone">是否手机登录</param>
    public void SendLogonRequestRegister(string userId, string pwd, byte byFastRegister, byte byStatus, bool isPhone)
    {
        LogonRequestRegister request = new LogonRequestRegister(); //请求
        request.byFastRegister = byFastRegister;
        request.byStatus = byStatus;
        // byFromPhone is always 1 and the sex comes from SDKInfo; each text is fitted to its
        // fixed-length field by Util.GetStringLenght.
        request.byFromPhone = 1;
        request.bySex = (byte)SDKInfo.GetSex();
        request.szAccount = Util.GetStringLenght(userId, request.szAccount.Length);
        // For a phone login pwd is sent as the auth code, otherwise as the password.
        if (isPhone)
        {
            request.authCode = Util.GetStringLenght(pwd, request.authCode.Length);
        }
        else
        {
            request.szPswd = Util.GetStringLenght(pwd, request.szPswd.Length);
        }
        //小雷号+密码登录时填写用户uid
        if (byFastRegister == 5)
        {
            // For mode 5 the account text is also parsed as the numeric user id, and a non-numeric
            // value gives 0.
            int id = 0;
            int.TryParse(userId, out id);
            request.iUserID = id;
        }
        // The request is kept and sent on the main connection; HandleRequst handles the reply.
        mLogonRequestRegister = request;
        SendMessage(request.GetByteBuffer(), true);
    }
    /// <summary>
    /// 发送消息
    /// </summary>
    /// <param name="buffer"></param>
    /// <param name="isMain"></param>
    public void SendMessage(MySocket.ByteBuffer buffer, bool isMain)
    {
        // Sends the buffer to the main connection when isMain is true and to the game connection
        // when it is false.
        Framework.NetworkManager networkMgr = AppFacade.Instance.GetManager("NetworkManager") as Framework.NetworkManager;
        networkMgr.SendMessage(buffer, isMain);
    }
    //主体登录方式数据存储
    /// <summary>
    /// loginType账号保存规则  如果没有登录过保存 别的登录方式登录后再次登录都保存最后一次登录账号
    /// </summary>
    public void SaveLoginWayInfo(AccountLoginType loginType, string account, string password)
    {
        // An account login with an empty or null account deletes the saved entry. WeChat and QQ
        // logins are always saved, and the new save replaces the previous one.
        if (loginType != AccountLoginType.LOGIN_WECHAT && loginType != AccountLoginType.LOGIN_QQ && (account == null || account == string.Empty))// 账号密码登录没有账号
        {
            PlayerPrefs.DeleteKey(Key_AccountLoain);
        }
        else
        {
            //登录账号信息记录
            loginAccountSave = new LoginAccountSave(loginType, account, password);
            PlayerPrefs.SetString(Key_AccountLoain, JsonMapper.ToJson(loginAccountSave));
        }
        // Writes the PlayerPrefs change to disk right away.
        PlayerPrefs.Save();

    }
    /// <summary>
    /// 清除登录数据
    /// </summary>
    public void ClearSaveData()
    {
        // Only the main connection is closed here, and the loginAccountSave field itself is not
        // cleared.
        PlayerPrefs.DeleteKey(Key_AccountLoain);
        ClientCloseSoket(true);// 断线连接
        // Shows the login page when it is not loaded yet or is hidden.
        if (TTUIPageManager.GetInstance().GetAllPages().ContainsKey("UILogin") == true)// 进入登录界面
        {
            if (TTUIPageManager.GetInstance().GetAllPages()["UILogin"].gameObject.activeSelf == false)
            {
                TTUIPageManager.GetInstance().ShowPage("UILogin");
            }
        }
        else
        {
            TTUIPageManager.GetInstance().ShowPage("UILogin");
        }
        GetInstance().needAutoLogin = false;
    }


    public void GetSpecialNoticeList()
    {
        string notice = Framework.AppConst.GetspecialNoticeAddress();
        Debuger.Log("请求公告内容>>" + notice);
        // The request runs as a coroutine on TTUIRoot, and the callback parses the reply as JSON
        // with a "data" array.
        TTUIRoot.Instance.StartCoroutine(CommonTool.RequestWWW(notice, (WWW www) =>
        {
            Debuger.Log("特殊公告内容RequestWWW www.text.Trim()>>" + www.text);
            JsonData jsd = JsonMapper.ToObject(www.text);
            if (jsd.Keys.Contains("data"))
            {
                JsonData arry = jsd["data"];
                int cnt = arry.Count;
                if (cnt > 0)
                {
                    for (int i = 0; i < cnt; i++)
                    {
                        // The first entry with a "content" key becomes a notice with fixed
                        // interval 15, times 3, type 2, a 24-char title and a 512-char buffer; the
                        // loop then breaks, so later entries are ignored.
                        if (arry[i].Keys.Contains("content"))
                        {
                            string content = arry[i]["content"].ToString();
                            LogonNotifyNotice resp = new LogonNotifyNotice();
                            resp.interval = 15;
                            resp.times = 3;
                            resp.type = 2;
                            resp.tile = Util.GetStringLenght("系统公告", 24);
                            resp.sizeCount = 512;
                            // Content is cut to 500 chars to fit the 512-char buffer; a 620-char
                            // text keeps its first 500.
                            if (content.ToCharArray().Length>500)
                            {
                                content = content.Substring(0, 500);
                            }
                            resp.content = Util.GetStringLenght(content, resp.sizeCount);
                            resp.contentStr = content;
                            // Shown through the same stored notice and page check as
                            // ExcuteSystemNotice.
                            mLogonNotifyNotice = resp;
                            TTUIPageManager pageManager = TTUIPageManager.GetInstance();
                            if (pageManager.IsActive("UIChatGame") == false && pageManager.IsActive("UIChatFriend") == false)
                            {
                                TTUIPageManager.GetInstance().ShowPage("UISystemNotice");
                            }
                            break;
                        }
                    }
                }
            }
        }));
    }
    public void GetNormalNoticeList()
    {
        string notice = Framework.AppConst.GetNoticeAddress();
        Debuger.Log("请求公告内容>>" + notice);
        TTUIRoot.Instance.StartCoroutine(CommonTool.RequestWWW(notice, (WWW www) =>
        {
            Debuger.Log("公告内容RequestWWW www.text.Trim()>>" + www.text.Trim());
            // The parsed result is not kept; the call only logs the reply and parses it.
            JsonMapper.ToObject(www.text);
        }));
    }

    public void JumpToKeFuService()
    {
        #region 打开网页
        // Builds a customer service chat link from a fixed base plus the user's avatar, id and
        // nickname, URL-escaped, and opens it in the system browser.
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        sb.Append("https://www.v5kf.com/public/chat/chat?sid=YOUR_V5KF_SID&entry=5&ref=link&group_id=0&worker_id=YOUR_V5KF_WORKER_ID&human=0&lang=zh&magic=[{\"key\":\"%E5%8F%82%E6%95%B0%E5%90%8D\",\"val\":\"%E5%8F%82%E6%95%B0%E5%80%BC\"}]");
        // Needs a login reply; the fields read below come from it.
        LoginResponse user = GetInstance().mLoginResponse;
        string userId = user.userId.ToString();
        string headUrl = CommonTool.GetStringByCharArray(user.headURL);
        string name = CommonTool.GetStringByCharArray(user.name.ToCharArray());
        sb.Append("&avatar=").Append(WWW.EscapeURL(headUrl));
        sb.Append("&oid=").Append(userId);
        sb.Append("&nickname=").Append(WWW.EscapeURL(name));
        string v5Url = sb.ToString();
        Debuger.LogError("v5Url>>" + v5Url);
        Application.OpenURL(v5Url);
        #endregion
    }
}
