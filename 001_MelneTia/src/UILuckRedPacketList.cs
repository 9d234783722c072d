/*
 * Shows one red packet's details and builds one row per claim record under QiangPanel from the
 * baseQiangItem template through CommonTool. Active expects Data to hold a LogonSendChatMsgNotify.
 * When ChatGameDataMode has a cached LogonGetLuckyMoneyResp for the packet id, the amount, claim
 * rows, best-luck mark and claimed count all come from it. Otherwise only the header and a zero
 * claimed count are shown. The record button is then moved after the rows. Active and Hide both
 * hide the rows and restore the scroll content's saved position.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Framework;
using MelneTia.UI;

public class UILuckRedPacketList : TTUIPage
{
    public Button BtnBack;
    public CircleImage headIcon;
    public Text nameText;
    public GameObject pingImg;
    public Vector3 pingImgPos;
    public Text moneyText;
    public Text qiangShowText;

    public GameObject QiangPanel;
    //抢的显示
    public GameObject baseQiangItem;

    public Button BtnRecord;

    /// <summary>
    /// This is the scroll content. Its position at Awake is saved in tranPos, and ResetButtonPanel
    /// restores it so that each opening starts from the same scroll position.
    /// </summary>
    public RectTransform tranGrid;
    public Vector3 tranPos;

    //过滤不用的信息
    [HideInInspector]
    public Dictionary<string, string> fileterCellNameDic = new Dictionary<string, string>()
        {
            {"baseQiangItem","baseQiangItem"},
            {"BtnRecord","BtnRecord"},
        };

    /// <summary>
    /// A fixed page that moves in from right to left; uiPath names its prefab.
    /// </summary>
    public UILuckRedPacketList() :
		base(UIType.Fixed, UIMode.DoNothing, UICollider.Normal,UIMove.RightToLeft)
	{
        uiPath = "GameCentre.UILuckRedPacketList.prefab";
    }
    public override void Awake(GameObject go)
    {
        base.Awake(go);
        InitComment();
    }

    /// <summary>
    /// Resolves the widgets by prefab path once from Awake, so the button listeners are never added
    /// twice across activations.
    /// </summary>
    void InitComment()
    {
        string contentPath = "Bg/ScrollPanel/Viewport/Content/";


        tranGrid = Util.Get("RectTransform", gameObject, "Bg/ScrollPanel/Viewport/Content") as RectTransform;
        tranPos = tranGrid.anchoredPosition3D;

        BtnBack = Util.Get("Button", gameObject, "Bg/TopPanel/BtnBack") as UnityEngine.UI.Button;
        headIcon = Util.Get("CircleImage", gameObject, contentPath + "TopPanel/HeadIcon/Img") as CircleImage;
        nameText = Util.Get("Text", gameObject, contentPath + "TopPanel/nameText") as UnityEngine.UI.Text;

        pingImg = Util.Get("Transform", gameObject, contentPath + "TopPanel/pingImg").gameObject;
        pingImgPos = pingImg.transform.localPosition;

        moneyText = Util.Get("Text", gameObject, contentPath + "TopPanel/moneyText") as UnityEngine.UI.Text;
        qiangShowText = Util.Get("Text", gameObject, contentPath + "RecordPanel/QiangTitleBg/qiangShowText") as UnityEngine.UI.Text;

        QiangPanel = Util.Get("Transform", gameObject, contentPath + "RecordPanel/QiangPanel").gameObject;
        baseQiangItem = Util.Get("Transform", gameObject, contentPath + "RecordPanel/QiangPanel/baseQiangItem").gameObject;
        BtnRecord = Util.Get("Button", gameObject, contentPath + "RecordPanel/QiangPanel/BtnRecord") as UnityEngine.UI.Button;

        BtnBack.onClick.AddListener(() => 
        {
            OnClickBtnBack();
        });

        BtnRecord.onClick.AddListener(() => 
        {
            OnClickCheckRedPacketRecord();
        });
    }

    public void OnClickCheckRedPacketRecord()
    {
        TTUIPageManager.GetInstance().ShowPage("UITotalRedPacket");
    }

    public override void Active()
    {
        base.Active();

        ResetButtonPanel();

        // Data must be a LogonSendChatMsgNotify set before the page is shown, or the cast throws.
        LogonSendChatMsgNotify msg = (LogonSendChatMsgNotify)Data;

        nameText.text = CommonTool.GetShortNiceIDName(msg.name, 4) + "的红包";

        float halfNameWidth = nameText.preferredWidth / 2;
        // Same placement rule as in the name layout: half the preferred width plus 15, so a width
        // of 120 gives x = 75.
        pingImg.transform.localPosition = new Vector3(halfNameWidth + 15,pingImgPos.y, pingImgPos.z);

        string bagID = CommonTool.GetStringByCharArray(msg.msgId);

        if (ChatGameDataMode.GetInstance().getLuckyMoneyRespDict.ContainsKey(bagID))
        {
            LogonGetLuckyMoneyResp luckyResp = ChatGameDataMode.GetInstance().getLuckyMoneyRespDict[bagID];
            InitLogonGetLuckyMoneyResp(luckyResp);

        }
        else
        {
            // With no cached response, the rows stay hidden and the header comes from the message.
            // redpkData is dereferenced here without a check, so it must be non-null.
            CommonTool.HideAllUIGridChild(QiangPanel);
            TTUIRoot.Instance.StartCoroutine(PlayerDataMode.GetHead(msg.headURL, msg.senderid, headIcon.gameObject));

            string showMoneyText = string.Empty;

            if (msg.redpkData.isFuLi)
            {
                showMoneyText = CommonTool.ShowMoneyFenToYuan(msg.redpkData.money);
            }
            else
            {
                showMoneyText = CommonTool.ShowMoneyFenToYuan(msg.redpkData.money) + " - " + msg.redpkData.GetShowMines();
            }

            moneyText.text = showMoneyText;

            qiangShowText.text = "已领取0/"+msg.redpkData.count;

        }

        // The button is shown again and moved to the last sibling so that it comes after every
        // claim row in QiangPanel.
        BtnRecord.gameObject.SetActive(true);
        BtnRecord.transform.SetAsLastSibling();

    }

    /// <summary>
    /// The amount comes from mnResp rather than from the message. Records are sorted newest first,
    /// with the userId ≤ 0 record appended last, and each record gets one row in that order.
    /// </summary>
    void InitLogonGetLuckyMoneyResp(LogonGetLuckyMoneyResp mnResp)
    {
        LogonSendChatMsgNotify msg = (LogonSendChatMsgNotify)Data;

        string showMoneyText =CommonTool.ShowMoneyFenToYuan(mnResp.money);

        string tempMoneyText = string.Empty;

        if (msg.redpkData.isFuLi)
        {
            tempMoneyText = showMoneyText;
        }
        else {
            tempMoneyText = showMoneyText + " - " + mnResp.GetShowMines();
        }

        moneyText.text = tempMoneyText;

        int playerID = LoginDataMode.GetInstance().mLoginResponse.userId;

        TTUIRoot.Instance.StartCoroutine(PlayerDataMode.GetHead(msg.headURL, msg.senderid, headIcon.gameObject));

        //对记录进行排序  
        List<LuckyMoneyRecord> showRobInfoList = new List<LuckyMoneyRecord>();
        LuckyMoneyRecord mianSiRecord = null;

        foreach (var item in mnResp.userGetRecords.Values)
        {
            // Only one record with userId 0 or below is kept, and it is listed last.
            if (item.userId <= 0)
            {
                mianSiRecord = item;
            }
            else
            {
                showRobInfoList.Add(item);
            }
        }

        // Sorting by descending getTime puts the latest claim first.
        showRobInfoList.Sort((a, b) => { return b.getTime - a.getTime; });

        if (mianSiRecord != null)
        {
            showRobInfoList.Add(mianSiRecord);
        }

        bool qiangEnd = false;
        if (showRobInfoList.Count >= mnResp.count)
        {//抢完领取的显示
            int temCount = showRobInfoList.Count;
            // Takes the spread between the first and last rows; for example, 130 and 100 give 30.
            // Zero or a negative value is shown as 1.
            int ycMiao = showRobInfoList[0].getTime - showRobInfoList[temCount - 1].getTime;
            if (ycMiao <= 0)
            {
                ycMiao = 1;
            }

            qiangShowText.text = mnResp.count + "个红包" + showMoneyText +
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

        // These are tracked while the rows are filled, so tempIndexMost is an index into
        // childList.
        int maxMoney = 0;
        int tempIndexMost = -1;

        CommonTool.HideAllUIGridChild(QiangPanel);
        // The loop below indexes showRobInfoList by the child index, so the returned list must not
        // be longer than the record count passed in.
        List<GameObject> childList = CommonTool.GetUIGridChildListButFilter(QiangPanel, baseQiangItem, fileterCellNameDic, showRobInfoList.Count);

        for (int i = 0; i < childList.Count; i++)
        {
            GameObject tem_cell = childList[i];

            tem_cell.SetActive(true);

            // Each row starts with all its variants hidden. Exactly one of normalGet or mianSiGet
            // is then shown, and BestLuck is set after the loop.
            tem_cell.transform.Find("BestLuck").gameObject.SetActive(false);
            GameObject normalGet = tem_cell.transform.Find("normalGet").gameObject;
            GameObject mianSiGet = tem_cell.transform.Find("mianSiGet").gameObject;
            normalGet.SetActive(false);
            mianSiGet.SetActive(false);
            GameObject showMiaoSi = null;

            LuckyMoneyRecord record = showRobInfoList[i];

            // With >=, a tie goes to the later row; for example, amounts 50, 80, 80 mark index 2.
            if (record.money >= maxMoney)
            {
                maxMoney = record.money;
                tempIndexMost = i;
            }

            string tempHeadUrl = string.Empty;
            string tempName = record.userId.ToString();

            // Records with userId 0 or below get the fixed name '免死' and an empty head URL. State
            // 1 uses the mianSiGet variant; any other state uses normalGet.
            if (record.userId <= 0)
            {//----免死金牌
                tempName = "免死";

                showMiaoSi = mianSiGet;

                TTUIRoot.Instance.StartCoroutine(PlayerDataMode.GetHead(tempHeadUrl,
                record.userId, tem_cell.transform.Find("HeadIcon/Img").gameObject));

                if(record.state ==1)
                {
                    showMiaoSi = mianSiGet;
                }
                else {

                    showMiaoSi = normalGet;
                }

                showMiaoSi.gameObject.SetActive(true);
                showMiaoSi.transform.Find("NameText").GetComponent<Text>().text = CommonTool.GetShortNiceIDName(tempName,4);
                showMiaoSi.transform.Find("moneyText").GetComponent<Text>().text = CommonTool.ShowMoneyFenToYuan(record.money) + "元";
                showMiaoSi.transform.Find("timeText").GetComponent<Text>().text =CommonTool.GetQiangShowTime((uint)record.getTime);

               

                // While claiming is still open the amount is written again. When the packet count
                // is 7, its last character becomes '*', so '1.23' turns into '1.2*'. Only rows in
                // this branch are changed.
                if (qiangEnd == false)
                {
                    char[] moneyTextChar = CommonTool.ShowMoneyFenToYuan(record.money).ToCharArray();

                    if (mnResp.count == 7)
                    {
                        moneyTextChar[moneyTextChar.Length - 1] = '*';
                    }

                    showMiaoSi.transform.Find("moneyText").GetComponent<Text>().text = new string(moneyTextChar) + "元";
                }

            }
            else {

                // A player found among those who left the group supplies the name and head URL.
                // Otherwise the name is the userId as text and the head URL stays empty.
                LeaveGroupPlayer leaveGroupPlayer = GroupDataMode.GetInstance().GetLeaveGroupPlayer(record.userId);

                if (leaveGroupPlayer != null)
                {
                    tempHeadUrl = leaveGroupPlayer.headUrl; 
                    tempName = leaveGroupPlayer.niceName;
                }

                TTUIRoot.Instance.StartCoroutine(PlayerDataMode.GetHead(tempHeadUrl,
               record.userId, tem_cell.transform.Find("HeadIcon/Img").gameObject));

                // State 1 shows the mianSiGet variant, unless the record belongs to the sender,
                // which uses normalGet.
                if (record.state == 1)
                {
                    showMiaoSi = mianSiGet;

                    if (record.userId == msg.senderid)
                    {
                        showMiaoSi = normalGet;
                    }
                }
                else {

                    showMiaoSi = normalGet;
                }

                showMiaoSi.SetActive(true);
                showMiaoSi.transform.Find("NameText").GetComponent<Text>().text = CommonTool.GetShortNiceIDName(tempName,4);
                showMiaoSi.transform.Find("timeText").GetComponent<Text>().text =CommonTool.GetQiangShowTime((uint)record.getTime);
                showMiaoSi.transform.Find("moneyText").GetComponent<Text>().text = CommonTool.ShowMoneyFenToYuan(record.money) + "元";

            }
        }

        // BestLuck is marked only when claiming is over. The '秒被抢光' text is then kept if every
        // share was claimed, and replaced by the claimed count otherwise. While claiming is not
        // over, the count always overwrites it.
        if (qiangEnd == true && tempIndexMost >= 0)
        {
            childList[tempIndexMost].transform.Find("BestLuck").gameObject.SetActive(true);

            if (showRobInfoList.Count < mnResp.count)
            {
                qiangShowText.text = "已领取" + showRobInfoList.Count +"/"+mnResp.count;
            }
        }
        else {

            qiangShowText.text = "已领取" + showRobInfoList.Count + "/" + mnResp.count;
        }

    }

    /// <summary>
    /// Called from both Active and Hide. It hides all rows and moves the scroll content back to the
    /// position captured in InitComment.
    /// </summary>
    void ResetButtonPanel()
    {
        CommonTool.HideAllUIGridChild(QiangPanel);
        tranGrid.anchoredPosition3D = tranPos;
    }

    private void OnClickBtnBack()
    {
        Hide();
    }

    public override void Hide()
    {
        base.Hide();

        ResetButtonPanel();
    }
}//end class
