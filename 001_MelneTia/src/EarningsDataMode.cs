/*
 * Holds the payment and commission state of the client in one lazily created instance.
 * InitPayConfig starts independent web requests that fill the recharge configs, the withdrawal
 * config and the bound bank cards from JSON replies. Bank icons come from two places: a local
 * config file, which may be DES-decrypted, and the named children of a UI transform. Commission
 * records arrive in pages over the socket: a Get…Req call sends a page request, and the matching
 * Exccute…Resp handler passes the page to SetData. SetData appends the records and asks for the
 * next page until the count reported by the server is reached, then queues UIGetEarningData.
 */
using Framework;
using MelneTia.UI;
using LitJson;
using R_Tools;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class EarningsDataMode
    {
    /// <summary>
    /// Created on the first GetInstance call; the private constructor leaves that call as the only
    /// way to get an instance.
    /// </summary>
    private static EarningsDataMode instance = null;

    //充值Id, RechargeOnelineConfig
    public Dictionary<int, RechargeOnelineConfig> rechargeConfigDic = new Dictionary<int, RechargeOnelineConfig>();

    /// <summary>
    /// Stays null until a withdrawal-config reply arrives with status "0" and a "data" key.
    /// </summary>
    public CashMoneyConfigInfo mCashMoneyConfigInfo;
    public List<BinBankInfo> binBankInfoList = new List<BinBankInfo>();
    /// <summary>
    /// Keyed by the name of each child transform passed to InitBankIconList.
    /// </summary>
    public Dictionary<string, Sprite> bankIconDic = new Dictionary<string, Sprite>();
    public List<BankIconData> bankIconDataList = new List<BankIconData>();

    public List<EarningsRecordData> todayEaringList = new List<EarningsRecordData>();//今日返佣
    public List<EarningsRecordData> yesterdayOneEaringList = new List<EarningsRecordData>();//隔天获得
    public List<EarningsRecordData> yesterdaySecEaringList = new List<EarningsRecordData>();//隔二天获得

    /// <summary>
    /// Paging target for today's records, taken from the reply's infoCount; SetData keeps
    /// requesting until todayEaringList reaches it.
    /// </summary>
    public int totalTodayNum = 0;
    public int totalYesterdayNum = 0;
    /// <summary>
    /// Page size used when SetData asks for the next page.
    /// </summary>
    public int getBrokerageNum = 50;

    private EarningsDataMode() { }

    public static EarningsDataMode GetInstance()
    {
        if (instance == null)
        {
            instance = new EarningsDataMode();
        }
        return instance;
    }

    /// <summary>
    /// The three web loads run as separate coroutines, so their callbacks can finish in any order.
    /// GetBankcardsList reads mLoginResponse, so the login reply must already be stored.
    /// </summary>
    public void InitPayConfig()
    {
        GetRechargeOnelineConfig();
        GetBankcardsList();
        GetCashMoneyConfig();

        LoginDataMode.GetInstance().GetNormalNoticeList();//下载通告
        LoginDataMode.GetInstance().GetSpecialNoticeList();//下载特殊通告

        //下载一次好友信息
        GroupDataMode.GetInstance().SendReqFriendGroupOneMemberInfoList(false);
    }

    /// <summary>
    /// 获得充值配置
    /// </summary>
    public void GetRechargeOnelineConfig()
    {
        var codeUrl = AppConst.GetRechargeOnelineConfig();
        Debuger.Log("请求连接codeUrl：" + codeUrl);
        // Cleared before the request is sent, so the dictionary stays empty until the reply
        // callback runs.
        rechargeConfigDic.Clear();
        TTUIRoot.Instance.StartCoroutine(CommonTool.RequestWWW(codeUrl, (WWW www) =>
        {
            string text = www.text.Trim();
            Debuger.Log("RequestWWW www.text.Trim()>>" + text);
            JsonData json = JsonMapper.ToObject(text);
            if (json.Keys.Contains("data"))
            {
                JsonData tmpJson = json["data"];
                int tmpConut = tmpJson.Count;
                for (int i = 0; i < tmpConut; i++)
                {
                    RechargeOnelineConfig config = new RechargeOnelineConfig(tmpJson[i]);
                    rechargeConfigDic[config.id] = config;
                }
            }
        }));

    }

    public void GetCurrBrokerageReq(int start, int end)
    {
        LogonGetCurrBrokerageReq req = new LogonGetCurrBrokerageReq();
        req.startflag = start;
        // endflag carries a page length, not an end index: callers pass start + getBrokerageNum,
        // so start 100, end 150 gives endflag 50.
        req.endflag = end - start;
        SendMessage(req.GetByteBuffer());
    }

    /// <summary>
    /// Works like GetCurrBrokerageReq: endflag is the page length, not an end index.
    /// </summary>
    public void GetYesterdayBrokerageReq(int start, int end)
    {
        LogonGetDaysBrokerageReq req = new LogonGetDaysBrokerageReq();
        req.startflag = start;
        req.endflag = end - start;
        SendMessage(req.GetByteBuffer());
    }

    /// <summary>
    /// 今日获得返佣
    /// </summary>
    /// <param name="buffer"></param>
    public void ExccuteGetCurrBrokerageResp(MySocket.ByteBuffer buffer)
    {
        Debuger.Log("===========收到实时返佣===============");
        // A buffer that holds only the header has no body to read, so the handler closes the
        // loading page and leaves all state unchanged.
        if (buffer.GetBufferLenght() == MySocket.NetworkConstant.HEAD_LENGTH)
        {
            TTUIPageManager.GetInstance().ClosePage("UILoading");
            return;
        }
        LogonGetBrokerageResp resp = new LogonGetBrokerageResp();
        resp.Read(buffer);

        // A zero count means there are no records. After 0.5 s the amount is shown on the
        // UIWalletEarnings page, which is looked up by key from GetAllPages.
        if (resp.infoCount != 0)
        {
            this.totalTodayNum = resp.infoCount;
        }
        else
        {//刚注册时
            CommonTool.DelayExcuteCallBack(.5f,()=> 
            {
                UIWalletEarnings walletEarnings = TTUIPageManager.GetInstance().GetAllPages()["UIWalletEarnings"] as UIWalletEarnings;
                walletEarnings.totalMoneyText.text = CommonTool.ShowMoneyFenToYuan(resp.amount);
            });
            TTUIPageManager.GetInstance().ClosePage("UILoading");
            return;
        }

        string inf = CommonTool.GetStringByCharArray(resp.info);
        // The literal text "null" is treated the same as no data.
        if (inf != null && inf != "null")
        {
            SetData(inf, resp.amount, true);
        }
    }

    /// <summary>
    /// Each JSON element is a positional array: [id, name, grade, money, time]. Every record also
    /// receives the page's total amount.
    /// </summary>
    private void SetData(string inf, int amount, bool realTime)
    {
        JsonData json = JsonMapper.ToObject(inf);
        for (int i = 0; i < json.Count; i++)
        {
            EarningsRecordData data = new EarningsRecordData();
            data.getId = int.Parse(json[i][0].ToString()); 
            data.name = json[i][1].ToString();
            data.grade = int.Parse(json[i][2].ToString());//——等级
            data.money = int.Parse(json[i][3].ToString());//——金额
            data.dataTime = int.Parse(json[i][4].ToString());

            data.amount = amount;
            if (realTime)
            {
                // In real-time mode, the first record not dated today ends the run. The handler
                // queues the event, closes the loading page and returns without asking for more
                // pages. Records added earlier from the same page are kept.
                if (CommonTool.IsToDay((uint)data.dataTime))
                {
                    this.todayEaringList.Add(data);
                }
                else
                {
                    EventMgr.Instance.QueueEvent(EventConst.UIGetEarningData, true);
                    TTUIPageManager.GetInstance().ClosePage("UILoading");
                    return;
                }
            }
            else
            {
                // Records from the days-based request are all added here, with no date check.
                yesterdayOneEaringList.Add(data);
            }
        }

        if (realTime)
        {
            // Example: totalTodayNum is 120. After the first page the count is 50, so it requests
            // start 50, end 100. After 100 records it requests start 100. At 120 it stops and
            // queues the event with true. Each reply comes back through
            // ExccuteGetCurrBrokerageResp, which closes the loop.
            if (todayEaringList.Count < this.totalTodayNum)
            {
                int start = this.todayEaringList.Count;
                GetCurrBrokerageReq(start, start + this.getBrokerageNum);
            }
            else
            {
                EventMgr.Instance.QueueEvent(EventConst.UIGetEarningData, true);
            }
        }
        else
        {
            if (yesterdayOneEaringList.Count < this.totalYesterdayNum)
            {
                int start = this.yesterdayOneEaringList.Count;
                GetYesterdayBrokerageReq(start, start + this.getBrokerageNum);
            }
            else
            {
                EventMgr.Instance.QueueEvent(EventConst.UIGetEarningData, false);
            }
        }
    }

    /// <summary>
    /// 获得隔天记录
    /// </summary>
    /// <param name="buffer"></param>
    public void ExccuteGetYesterdayBrokerageResp(MySocket.ByteBuffer buffer)
    {
        Debuger.Log("===========收到隔天返佣记录===============");
        if (buffer.GetBufferLenght() == MySocket.NetworkConstant.HEAD_LENGTH)
        {
            TTUIPageManager.GetInstance().ClosePage("UILoading");
            return;
        }
        LogonGetBrokerageResp resp = new LogonGetBrokerageResp();
        resp.Read(buffer);
        // Unlike the today handler, a zero count does not return early, so totalYesterdayNum keeps
        // its earlier value.
        if (resp.infoCount != 0)
        {
            this.totalYesterdayNum = resp.infoCount;
        }

        string inf = CommonTool.GetStringByCharArray(resp.info);
        if (inf != null && inf != "null")
        {
            SetData(inf, resp.amount, false);
        }

    }

    /// <summary>
    /// The buffer and isMain flag are passed on to the NetworkManager fetched from AppFacade.
    /// </summary>
    public void SendMessage(MySocket.ByteBuffer buffer, bool isMain = true)
    {
        (AppFacade.Instance.GetManager("NetworkManager") as NetworkManager).SendMessage(buffer, isMain);
    }

    /// <summary>
    /// 提现配置
    /// </summary>
    public void GetCashMoneyConfig()
    {
        string codeUrl = AppConst.GetcashMoneyConfigAddress();
        Debuger.Log("提现配置>>" + codeUrl);
        TTUIRoot.Instance.StartCoroutine(CommonTool.RequestWWW(codeUrl, (WWW www) =>
        {
            Debuger.Log("提现配置 RequestWWW www.text.Trim()>>" + www.text.Trim());
            JsonData json = JsonMapper.ToObject(www.text);
            string msg = string.Empty;
            if (json.Keys.Contains("msg"))
            {
                msg = json["msg"].ToString();
            }

            // The status is compared as the string "0". Any other value, or a missing status, goes
            // to the tip branch.
            if (json.Keys.Contains("status") && json["status"].ToString() == "0")
            {
                if (json.Keys.Contains("data"))
                {
                    JsonData tmpJson = json["data"];
                    mCashMoneyConfigInfo = new CashMoneyConfigInfo(tmpJson);
                }
            }
            else
            {
                // A tip is shown only when the reply included a non-empty msg.
                if (msg != string.Empty)
                {
                    UIBoxPanel.Instance.ShowTip(msg, FlyType.Fly_Down2Up);
                }
            }
        }));
    }

    /// <summary>
    /// 获得银行卡列表
    /// </summary>
    public void GetBankcardsList()
    {
        int logonUserID = LoginDataMode.GetInstance().mLoginResponse.userId;
        string logonPhone = CommonTool.GetStringByCharArray(LoginDataMode.GetInstance().mLoginResponse.phone);

        // Only the user id goes into the request URL.
        string codeUrl = AppConst.GetbankcardsListAddress(logonUserID);
        Debuger.Log("GetBankcardsList请求连接codeUrl：" + codeUrl);
        binBankInfoList.Clear();
        // Queued right after the clear, so listeners see an empty list first. It is queued again
        // only when a successful reply contains "data".
        EventMgr.Instance.QueueEvent(EventConst.BinkCard_List);
        TTUIRoot.Instance.StartCoroutine(CommonTool.RequestWWW(codeUrl, (WWW www) =>
        {
            Debuger.Log("RequestWWW www.text.Trim()>>" + www.text.Trim());
            JsonData json = JsonMapper.ToObject(www.text.Trim());
            string msg = string.Empty;
            if (json.Keys.Contains("msg"))
            {
                msg = json["msg"].ToString();
            }

            if (json.Keys.Contains("status") && json["status"].ToString() == "0")
            {
                if (json.Keys.Contains("data"))
                {
                    JsonData tmpJson = json["data"];
                    int tmpConut = tmpJson.Count;
                    for (int i = 0; i < tmpConut; i++)
                    {
                        BinBankInfo info = new BinBankInfo(tmpJson[i]);
                        binBankInfoList.Add(info);
                    }
                    EventMgr.Instance.QueueEvent(EventConst.BinkCard_List);
                }
            }
            else
            {
                if (msg != string.Empty)
                {
                    UIBoxPanel.Instance.ShowTip(msg, FlyType.Fly_Down2Up);
                }
            }
        }));
    }

    /// <summary>
    /// Returns GameDate.iconDefault for any code not registered by InitBankIconList.
    /// </summary>
    public Sprite GetBankIcon(string bankCode)
    {
        if (bankIconDic.ContainsKey(bankCode))
        {
            return bankIconDic[bankCode];
        }
        return GameDate.iconDefault;
    }

    public void InitBankIconDataDic()
    {
        // With no file present, the method returns before bankIconDataList is cleared, so its old
        // contents remain.
        string path = Util.DataPath + "Config/BankIconConfig.txt";
        if (!File.Exists(path))
        {
            Debug.Log(path + "======= is none ======= ");
            return;
        }
        string json = File.ReadAllText(path);
        // When DesMode is on, the file text is decrypted with Des_Key before it is parsed.
        if (AppConst.DesMode)
        {
            json = StringEncryption.DecryptDES(json, AppConst.Des_Key);
        }

        byte[] stringToBytes = Encoding.UTF8.GetBytes(json);
        string tmp = Encoding.UTF8.GetString(stringToBytes);
        bankIconDataList.Clear();
        JsonData data = JsonMapper.ToObject(tmp);
        // Without a "list" key, bankIconDataList stays empty after the clear above.
        if (data.Keys.Contains("list"))
        {
            JsonData tmpJson = data["list"];
            int tmpConut = tmpJson.Count;
            for (int i = 0; i < tmpConut; i++)
            {
                BankIconData info = new BankIconData(tmpJson[i]);
                bankIconDataList.Add(info);
            }
        }
    }

    /// <summary>
    /// Each child's name is used as the bank code, and each child needs an Image component.
    /// Children with the same name overwrite one another, so the last one wins.
    /// </summary>
    public void InitBankIconList(Transform bankTran)
    {
        int bankCount = bankTran.childCount;
        for (int i = 0; i < bankCount; i++)
        {
            Transform tran = bankTran.GetChild(i);
            bankIconDic[tran.name] = tran.GetComponent<Image>().sprite;
        }
    }

}
