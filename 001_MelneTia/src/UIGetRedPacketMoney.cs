/*
 * Shows the details of one red packet from a chat message: the sender's name and head icon, the
 * packet amount, the viewer's own share, and a list of who claimed how much. Active expects Data
 * to hold a LogonSendChatMsgNotify. It clears the claim list, fills the header from the message,
 * and then builds the list. For a packet with isFuLi it first fetches the claim records over HTTP
 * and replaces the records in the cached LogonGetLuckyMoneyResp. Otherwise it builds straight from
 * the response cached in ChatGameDataMode under the packet id.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Framework;
using MelneTia.UI;
using R_Tools;

public class UIGetRedPacketMoney : TTUIPage
{
    public Button BtnBack;
    public CircleImage headIcon;
    public Text nameText;
    public GameObject pingImg;
    public Vector3 pingImgPos;
    public Text moneyText;
    public Text getMoneyText;
    public Text qiangShowText;

    public GameObject listContent;

    public Button BtnRecord;

    public RedPacketRobInfinityList mInfinity;
    /// <summary>
    /// Registers the page as fixed with no move animation and sets the prefab path for this page.
    /// </summary>
    public UIGetRedPacketMoney() :
		base(UIType.Fixed, UIMode.DoNothing, UICollider.Normal,UIMove.None)
	{
        uiPath = "GameCentre.UIGetRedPacketMoney.prefab";
    }
    public override void Awake(GameObject go)
    {
        base.Awake(go);

        InitComment();
    }

    /// <summary>
    /// Runs once from Awake, so the two click listeners are added only once per page. Every path
    /// must match the prefab hierarchy under gameObject, because each field is used later without a
    /// null check.
    /// </summary>
    void InitComment()
    {
        string contentPath = "Bg/ScrollPanel/Viewport/Content/";

        BtnBack = Util.Get("Button", gameObject, "Bg/TopPanel/BtnBack") as UnityEngine.UI.Button;
        headIcon = Util.Get("CircleImage", gameObject, contentPath + "TopPanel/HeadIcon/Img") as CircleImage;
        nameText = Util.Get("Text", gameObject, contentPath + "TopPanel/nameText") as UnityEngine.UI.Text;

        pingImg = Util.Get("Transform", gameObject, contentPath + "TopPanel/pingImg").gameObject;
        // Saved once so that InitBaseInfo can move only the x position on each activation and keep
        // the prefab's y and z.
        pingImgPos = pingImg.transform.localPosition;

        moneyText = Util.Get("Text", gameObject, contentPath + "TopPanel/moneyText") as UnityEngine.UI.Text;
        getMoneyText = Util.Get("Text", gameObject, contentPath + "TopPanel/getMoneyText") as UnityEngine.UI.Text;
        qiangShowText = Util.Get("Text", gameObject, contentPath + "RecordPanel/QiangTitleBg/qiangShowText") as UnityEngine.UI.Text;

        listContent = Util.Get("Transform", gameObject, contentPath + "RecordPanel/QiangPanel/Viewport/Content").gameObject;
        // The list component sits on the content node itself; InitNormalRobRedList feeds it the
        // sorted records.
        mInfinity = listContent.GetComponent<RedPacketRobInfinityList>();

        BtnRecord = Util.Get("Button", gameObject, contentPath + "RecordPanel/BtnRecord") as UnityEngine.UI.Button;

        BtnBack.onClick.AddListener(() => 
        {
             OnClickBtnBack();
        });

        BtnRecord.onClick.AddListener(() => {

            OnClickCheckRedPacketRecord();
        });
    }

    public void OnClickCheckRedPacketRecord()
    {
        TTUIPageManager.GetInstance().ShowPage("UITotalRedPacket");
    }

    /// <summary>
    /// The order matters. The list is cleared and the header is set to zero-claim defaults before
    /// any records load, so a packet with no cached response still shows an empty list and
    /// '已领取0/count'.
    /// </summary>
    public override void Active()
    {
        base.Active();

        ResetButtonPanel();
        InitBaseInfo();

        DelayShowInitRobList();
    }

    public void DelayShowInitRobList()
    {
        // When redpkData is null the list part is skipped entirely; InitBaseInfo already handles
        // that case.
        LogonSendChatMsgNotify record = (LogonSendChatMsgNotify)Data;
        if (record.redpkData != null)
        {
            if (record.redpkData.isFuLi)
            {
                InitFuLiRobRedList();
            }
            else {
                InitNormalRobRedList();
            }
        }
    }

    //官方消息列表在这之前有拉取福利红包的记录
    public void InitFuLiRobRedList()
    {
        // The request is asynchronous, so the callback runs after Active has returned, and only
        // then is InitNormalRobRedList called. The list stays as InitBaseInfo left it in three
        // cases: the reply has no data, the list is empty, or the packet id has no cached
        // response.
        LogonSendChatMsgNotify redData = (LogonSendChatMsgNotify)Data;
        string bagID = CommonTool.GetStringByCharArray(redData.msgId);

        string url = Framework.AppConst.GetRedBagDetail(LoginDataMode.GetInstance().mLoginResponse.userId, bagID);
        Debuger.LogError("aa请求红包详情 url>>"+url);
        TTUIRoot.Instance.StartCoroutine(CommonTool.RequestWWW(url, (www)=>
        {
            Debuger.Log("aa请求红包详情 返回>>" + www.text.Trim());

            LitJson.JsonData redJson = LitJson.JsonMapper.ToObject(www.text);
            if (redJson.Keys.Contains("data"))
            {
                LitJson.JsonData data = redJson["data"];
                if (data.Keys.Contains("list") && data["list"].Count > 0)
                {
                    LitJson.JsonData bagInfoList = data["list"];
                    int count = bagInfoList.Count;

                    // The number of claim records returned by the server is written back onto the
                    // message's packet data.
                    redData.redpkData.fuliGet = count;

                    List<LuckyMoneyRecord> getMoneyRecrodList = new List<LuckyMoneyRecord>();
                    for (int i = 0; i < count; i++)
                    {
                        LitJson.JsonData orderData = bagInfoList[i];

                        LuckyMoneyRecord record = new LuckyMoneyRecord();
                        record.InitBagDetail(orderData);

                        getMoneyRecrodList.Add(record);
                    }

                    if (ChatGameDataMode.GetInstance().getLuckyMoneyRespDict.ContainsKey(bagID))
                    {
                        LogonGetLuckyMoneyResp luckyResp = ChatGameDataMode.GetInstance().getLuckyMoneyRespDict[bagID];
                        if (getMoneyRecrodList.Count > 0) {

                            //清空原先的红包数据，添加新的数据
                            luckyResp.userGetRecords.Clear();

                            int getMoneyRecrodListCount = getMoneyRecrodList.Count;
                            for (int i = 0; i < getMoneyRecrodListCount; i++)
                            {
                                // A repeated userId in the reply makes Dictionary.Add throw, which
                                // stops the rest of this callback.
                                luckyResp.userGetRecords.Add(getMoneyRecrodList[i].userId, getMoneyRecrodList[i]);
                            }

                            //查询红包领取的新的信息
                            GroupDataMode.GetInstance().AddChatMemberInfosByLuckRd(luckyResp.userGetRecords);

                            luckyResp.InitGetMoneyRecrods();

                            //嗯嗯，拉取完福利红包了，现在可以开始算吉尼。。。
                            InitNormalRobRedList();
                        }
                    }
                }
            }
        }));
    }

    //不是福利红包
    public void InitNormalRobRedList()
    {
        // Builds everything from the LogonGetLuckyMoneyResp cached for this packet id; if none is
        // cached, nothing on the page changes here.
        LogonSendChatMsgNotify msg = (LogonSendChatMsgNotify)Data;
        string bagID = CommonTool.GetStringByCharArray(msg.msgId);

        if (ChatGameDataMode.GetInstance().getLuckyMoneyRespDict.ContainsKey(bagID))
        {
            LogonGetLuckyMoneyResp luckyResp = ChatGameDataMode.GetInstance().getLuckyMoneyRespDict[bagID];
            int playerID = LoginDataMode.GetInstance().mLoginResponse.userId;
            // The viewer's own share is shown only if their userId has a record; otherwise the
            // text is reset and hidden.
            if (luckyResp.userGetRecords.ContainsKey(playerID))
            {
                getMoneyText.text = CommonTool.ShowMoneyFenToYuan(luckyResp.userGetRecords[playerID].money);
                getMoneyText.gameObject.SetActive(true);
            }
            else
            {
                getMoneyText.text = "0.00";
                getMoneyText.gameObject.SetActive(false);
            }

            //对记录进行排序  
            List<LuckyMoneyRecord> showRobInfoList = new List<LuckyMoneyRecord>();
            LuckyMoneyRecord mianSiRecord = null;
            int mostMoneyID = -1;
            int mostMoney = 0;

            foreach (var item in luckyResp.userGetRecords.Values)
            {
                // Records with userId 0 or below are held back and appended after the sort, so at
                // most one such record is listed, and it comes last. If several exist, the last
                // one enumerated is the one kept.
                if (item.userId <= 0)
                {
                    mianSiRecord = item;
                }
                else
                {
                    showRobInfoList.Add(item);
                }

                // The top amount is tracked over all records, including the held-back one, and >=
                // gives a tie to the record enumerated later. If the winner has userId 0 or below,
                // mostMoneyID stays at 0 or below and the check further down takes the else
                // branch.
                if (item.money >= mostMoney)
                {
                    mostMoney = item.money;
                    mostMoneyID = item.userId;
                }
            }

            // Sorting by descending getTime puts the latest claim first.
            showRobInfoList.Sort((a, b) => { return b.getTime - a.getTime; });

            if (mianSiRecord != null)
            {
                showRobInfoList.Add(mianSiRecord);
            }

            bool qiangEnd = false;
            if (showRobInfoList.Count >= luckyResp.count)
            {//抢完领取的显示
                int temCount = showRobInfoList.Count;
                // Takes the first minus the last getTime of the sorted list; for example, 130,
                // 120, 100 gives 30. When the appended held-back record is last, its time is used
                // instead. A result of 0 or less is shown as 1.
                int ycMiao = showRobInfoList[0].getTime - showRobInfoList[temCount - 1].getTime;
                if (ycMiao <= 0)
                {
                    ycMiao = 1;
                }

                qiangShowText.text = luckyResp.count + "个红包" + CommonTool.ShowMoneyFenToYuan(luckyResp.money) +
             "元," + ycMiao + "秒被抢光";

                qiangEnd = true;
            }

            if (qiangEnd == false)
            {
                //红包到期后，显示领完，无最佳手气。
                if (msg.byState == (int)QiangHongBaoState.Logon_Get_Timeout || msg.byState == (int)QiangHongBaoState.Logon_Get_End)//已经到期的红包和领完的红包
                {
                    qiangEnd = true;
                }
            }

            //子项对赋予一些属性值
            int showRobInfoListCount = showRobInfoList.Count;
            for (int i = 0; i < showRobInfoListCount; i++)
            {
                // Each row reads these shared values: the top amount, whether claiming is over,
                // the packet size and the isFuLi flag.
                showRobInfoList[i].maxMoney = mostMoney;
                showRobInfoList[i].qiangEnd = qiangEnd;
                showRobInfoList[i].count = msg.redpkData.count;
                showRobInfoList[i].isFuLi = msg.redpkData.isFuLi;
            }

            //赋值到infiniList，并初始化所有数据
            mInfinity.InitFirstDataProvider(showRobInfoList, true);

            // When claiming is over and the top record has a positive userId, the '秒被抢光' text set
            // above is kept if every share was claimed. It is replaced by claimed/total only when
            // the packet ended with shares left. In every other case the count text overwrites it.
            if (qiangEnd == true && mostMoneyID > 0)
            {//不显示显示未领取的相关信息
                if (showRobInfoList.Count < luckyResp.count)
                {
                    qiangShowText.text = "已领取" + showRobInfoList.Count + "/" + luckyResp.count;
                }
            }
            else
            {
                //显示领取的人数
                qiangShowText.text = "已领取" + showRobInfoList.Count + "/" + luckyResp.count;
            }
        }
    }

    /// <summary>
    /// Fills the header from the message alone, so it works before any claim records exist.
    /// </summary>
    public void InitBaseInfo()
    {
        LogonSendChatMsgNotify msg = (LogonSendChatMsgNotify)Data;

        nameText.text =CommonTool.GetShortNiceIDName(msg.name,4)+ "的红包";

        float halfNameWidth = nameText.preferredWidth / 2;
        // The icon's x is half the name's preferred width plus 15; for example, a width of 120
        // puts it at x = 75.
        pingImg.transform.localPosition = new Vector3(halfNameWidth + 15, pingImgPos.y, pingImgPos.z);

        string showMoneyText = string.Empty;

        // isFuLi packets show only the amount, while others append GetShowMines after ' - '.
        // Without redpkData the amount text stays empty.
        if (msg.redpkData != null && msg.redpkData.isFuLi)
        {
            showMoneyText = CommonTool.ShowMoneyFenToYuan(msg.redpkData.money);
        }
        else if (msg.redpkData != null)
        {
            showMoneyText = CommonTool.ShowMoneyFenToYuan(msg.redpkData.money) + " - " + msg.redpkData.GetShowMines();
        }

        moneyText.text = showMoneyText;

        getMoneyText.text = "0.00";
        // When redpkData is missing, the fallback shows '已领取0/0'.
        qiangShowText.text = "已领取0/" + (msg.redpkData?.count ?? 0);

        TTUIRoot.Instance.StartCoroutine(PlayerDataMode.GetHead(msg.headURL, msg.senderid, headIcon.gameObject));

        CommonTool.HideAllUIGridChild(listContent);
    }

    void InitLogonGetLuckyMoneyResp(LogonGetLuckyMoneyResp mnResp)
    {
    }

    void ResetButtonPanel()
    {
        CommonTool.HideAllUIGridChild(listContent);
    }

    private void OnClickBtnBack()
    {
        Hide(); 
    }

    /// <summary>
    /// Hiding also hides the list rows.
    /// </summary>
    public override void Hide()
    {
        base.Hide();

        ResetButtonPanel();
    }
}
