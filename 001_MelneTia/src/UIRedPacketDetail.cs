/*
 * Shows the detail page of one red packet from the BagDetailRobRecord passed in as page data.
 * Awake binds the widgets by hierarchy path once. Each Active clears the grab list, writes
 * placeholder texts, then rebuilds everything from the record: the sender, the local user's own
 * share, the grab records sorted for the list, and whether grabbing has ended. Hide clears the
 * list again, so rows never carry over between packets.
 */
using System;
using System.Linq;
using Framework;
using R_Tools;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using MelneTia.UI;

public class UIRedPacketDetail : TTUIPage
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

    public RedPacketRobInfinityList mInfinity;

    public UIRedPacketDetail() : base(MelneTia.UI.UIType.Fixed, UIMode.DoNothing, UICollider.Normal, UIMove.None)
    {
        this.uiPath = "GameCentre.UIRedPacketDetail.prefab";
    }

    public override void Awake(GameObject go)
    {
        base.Awake(go);
        InitComment();
    }

    //绑定组件
    private void InitComment()
    {
        string pre = "Bg/ScrollPanel/Viewport/Content/";
        BtnBack = Util.Get("Button", gameObject, "Bg/TopPanel/BtnBack") as Button;
        headIcon = Util.Get("CircleImage", gameObject, pre + "TopPanel/HeadIcon/Img") as CircleImage;
        nameText = Util.Get("Text", gameObject, pre + "TopPanel/nameText") as Text;
        pingImg = Util.Get("Transform", gameObject, pre + "TopPanel/pingImg").gameObject;
        // The prefab's own position is cached once, so each Active places pingImg from the same y
        // and z instead of moving it further each time.
        pingImgPos = pingImg.transform.localPosition;
        moneyText = Util.Get("Text", gameObject, pre + "TopPanel/moneyText") as Text;
        getMoneyText = Util.Get("Text", gameObject, pre + "TopPanel/getMoneyText") as Text;
        qiangShowText = Util.Get("Text", gameObject, pre + "RecordPanel/QiangTitleBg/qiangShowText") as Text;
        listContent = Util.Get("Transform", gameObject, pre + "RecordPanel/QiangPanel/Viewport/Content").gameObject;
        this.BtnBack.onClick.AddListener(()=> 
        {
            OnClickBtnBack();
        });
        mInfinity = listContent.GetComponent<RedPacketRobInfinityList>();
    }

    public override void Active()
    {
        base.Active();
        ResetButtonPanel();
        InitBaseInfo();
        InitLogonGetLuckyMoneyResp();
    }

    public void InitBaseInfo()
    {
        // Data must be a BagDetailRobRecord, or this cast throws.
        BagDetailRobRecord data = (BagDetailRobRecord)this.Data;
        string money0 = string.Empty;
        if (data.redData.fuLiRed)
        {
            money0 = CommonTool.ShowMoneyFenToYuan(data.redmoney);
        }
        else
        {
            money0 = CommonTool.ShowMoneyFenToYuan(data.redmoney) + " - " + data.redData.GetShowMines();//分到元
        }
        moneyText.text = money0;
        // These placeholder values are replaced by InitLogonGetLuckyMoneyResp, which Active calls
        // right after.
        getMoneyText.text = "0.00";
        qiangShowText.text = "已领取0/" + data.redData.count;
    }

    private void InitLogonGetLuckyMoneyResp()
    {
        BagDetailRobRecord data = (BagDetailRobRecord)this.Data;
        int localUserId = LoginDataMode.GetInstance().mLoginResponse.userId;

        // userGetRecords is keyed by user id, so the local user's share is found directly; when
        // they took nothing, the amount is hidden.
        if (data.userGetRecords.ContainsKey(localUserId))
        {
            this.getMoneyText.gameObject.SetActive(true);
            this.getMoneyText.text = CommonTool.ShowMoneyFenToYuan(data.userGetRecords[localUserId].money);
        }
        else
        {
            this.getMoneyText.gameObject.SetActive(false);
            this.getMoneyText.text = "0.00";
        }

        string sendName = string.Empty;
        string sendTouXiang = string.Empty;
        int sendUserId = 0;
        // For a packet the local user sent, the sender comes from the login response; otherwise it
        // comes from the packet data.
        if (data.redData.isSendRed)
        {
            LoginResponse login = LoginDataMode.GetInstance().mLoginResponse;
            sendTouXiang = CommonTool.GetStringByCharArray(login.headURL);
            sendName = login.name;
            sendUserId = login.userId;
        }
        else
        {
            sendTouXiang = data.redData.headURL;
            sendName = data.redData.name;
            sendUserId = data.redData.userID;
        }
        TTUIRoot.Instance.StartCoroutine(PlayerDataMode.GetHead(sendTouXiang, sendUserId, this.headIcon.gameObject));

        this.nameText.text = CommonTool.GetShortNiceIDName(sendName, 4) + "的红包";
        // pingImg sits half the name's preferred width plus 15 from the centre; e.g. a preferred
        // width of 200 gives x = 115.
        float wideth = this.nameText.preferredWidth / 2;
        this.pingImg.transform.localPosition = new Vector3(wideth + 15f, pingImgPos.y, pingImgPos.z);

        string money0 = CommonTool.ShowMoneyFenToYuan(data.redmoney);
        // Every minus sign is removed from the formatted amount, so "-12.00" shows as "12.00".
        money0 = money0.Replace("-", string.Empty);
        string moneyinfo = string.Empty;
        if (data.redData.fuLiRed)
        {
            moneyinfo = money0;
        }
        else
        {
            moneyinfo = money0 + " - " + data.redData.GetShowMines();
        }

        moneyText.text = moneyinfo;

        List<LuckyMoneyRecord> tempRecords = new List<LuckyMoneyRecord>();
        LuckyMoneyRecord mianSiRecord = null;
        int luckyId = -1;
        int maxMoney = 0;
        // Records with user id <= 0 are held apart and only the last one seen is kept. The >= test
        // lets a later tie take the lucky id: moneys 50, 80, 80 pick the second 80. With no
        // records, luckyId stays -1.
        foreach (var item in data.userGetRecords.Values)
        {
            if (item.userId <= 0)
            {
                mianSiRecord = item;
            }
            else
            {
                tempRecords.Add(item);
            }
            if (item.money >= maxMoney)
            {
                maxMoney = item.money;
                luckyId = item.userId;
            }
        }
        // This sorts newest first. The held-apart record is appended afterwards, so it always ends
        // the list whatever its time.
        tempRecords.Sort((a, b) =>
        {
            return b.getTime - a.getTime;
        });
        if (mianSiRecord != null)
        {
            tempRecords.Add(mianSiRecord);
        }
        bool isJieShu = false;
        // Grabbing has ended once the list holds at least as many records as the packet has
        // shares.
        if (tempRecords.Count >= data.redData.count)
        {
            //结束
            // Time from first grab to last grab: newest time minus oldest. It is clamped to at
            // least 1 second so the text never says "0 seconds".
            int grabSeconds = tempRecords[0].getTime - tempRecords.Min(r => r.getTime);
            if (grabSeconds <= 0)
            {
                grabSeconds = 1;
            }
            
            this.qiangShowText.text = data.redData.count + "个红包" + CommonTool.ShowMoneyFenToYuan(data.redData.changeMoney) + "元," + grabSeconds + "秒被抢光";
            isJieShu = true;
        }

        // If not every share is taken, grabbing still counts as ended once more than 183 seconds
        // have passed since the send time, or 303 for a welfare packet. For example, a normal
        // packet sent 200 seconds ago has ended.
        if (!isJieShu)
        {
            int sendSecond = CommonTool.GetDateTimeIntByFormatString("yyyy-MM-dd HH:mm:ss", data.redData.time);
            int now = CommonTool.GetLocSystemTime();
            int passingSecond = 183;
            if (data.redData.fuLiRed)
            {
                passingSecond = 303;
            }
            if (now - sendSecond > passingSecond)
            {
                isJieShu = true;
            }
        }

        // Each record gets the values shared by the whole packet before the list is built.
        for(int i = 0, leng = tempRecords.Count; i < leng; i ++)
        {
            tempRecords[i].maxMoney = maxMoney;
            tempRecords[i].qiangEnd = isJieShu;
            tempRecords[i].count = data.redData.count;
            tempRecords[i].isFuLi = data.redData.fuLiRed;
        }

        mInfinity.InitFirstDataProvider(tempRecords, true);

        // When all shares are taken and luckyId > 0, the "grabbed out" summary stays. In every
        // other case the text shows the taken/total count, and this includes a full packet whose
        // largest share has user id <= 0.
        if (isJieShu && luckyId > 0)
        {
            if (tempRecords.Count < data.redData.count)
            {
                this.qiangShowText.text = "已领取" + tempRecords.Count + "/" + data.redData.count;
            }
        }
        else
        {
            this.qiangShowText.text = "已领取" + tempRecords.Count + "/" + data.redData.count;
        }
    }
    
    //清空按钮Button
    private void ResetButtonPanel()
    {
        // The grid's children are cleared both before a rebuild and on Hide.
        CommonTool.HideAllUIGridChild(listContent);
    }

    /// <summary>
    /// 返回按钮
    /// </summary>
    private void OnClickBtnBack()
    {
        Hide();
    }

    /// <summary>
    /// 重写隐藏接口
    /// </summary>
    public override void Hide()
    {
        base.Hide();
        ResetButtonPanel();
    }

    
}
