/*
 * Draws one red-packet chat message and keeps its list row sized. InitContent stores the chat
 * notify and sets the packet image, header texts and click handler. It then builds rows under the
 * packet from the cached LogonGetLuckyMoneyResp for the message id: normal grab rows first, then
 * luck rows, together capped at ChatGameDataMode.maxScrollCount. GetTalkBgHeigh and the static
 * GetStaticCellHeigh turn the response counts and the fixed heights into a row height, which
 * SendUpdateCellRect writes into the parent ChatGameCell's DynamicRect. Clicking the row area
 * opens the UIGetRedPacketMoney page when the cached data shows the packet settled, or else sends
 * a new request.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MelneTia.UI;
/// <summary>
/// 红包
/// </summary>
public class RedPacketField : MonoBehaviour
{
    public CircleImage headIcon;
    public Text niceNameText;
    public Image img_normal;
    public Image img_press;
    public Image img_graped;
    public Button BtnRedPacket;
    public Text showText;
    public Text tipText;
    [HideInInspector]
    public LogonSendChatMsgNotify chatData;
    public Transform scrollPanel;//滚动区域父对象
    public GameObject RedPacketExtraCell;//其他人抢到红包的对象
    public GameObject RedPacketGetCell;//抢到红包的对象
    public Button BtnScrollPanel;//点击显示抢红包信息

    /// <summary>
    /// The normal-row lookup passes fileterRewardGetCellDic and the luck-row lookup passes
    /// fileterNormalGetCellDic, so each fetch carries the other kind's cell name. Each fetched row
    /// is then renamed to its own kind.
    /// </summary>
    [HideInInspector]
    public Dictionary<string, string> fileterNormalGetCellDic = new Dictionary<string, string>()
    { { "NormalGetCell","NormalGetCell"} };
    public Dictionary<string, string> fileterRewardGetCellDic = new Dictionary<string, string>()
    { { "RewardGetCell","RewardGetCell"} };
    /// <summary>
    /// The height methods add timeBgBorder, or notimeBgBorder when the message isSameMinute, to
    /// RedPacketHeigh and the row heights. With the default values and no rows this gives 100 + 175
    /// = 275, or 235.
    /// </summary>
    [HideInInspector]
    public static int timeBgBorder =100;
    [HideInInspector]
    public static int notimeBgBorder=60;
    [HideInInspector]
    public static int RedPacketHeigh=175;//红包图片高度
    [HideInInspector]
    public static int RewardGetHeigh=80;//额外红包对象高度
    /// <summary>
    /// Each row costs its height plus NormalSpaceHeigh: 40 + 10 = 50 for a normal row, 80 + 10 = 90
    /// for a luck row.
    /// </summary>
    [HideInInspector]
    public static int NormalGetHeiht=40;//普通红包对象高度
    [HideInInspector]
    public static int NormalSpaceHeigh=10;//控件间隔高度
    [HideInInspector]
    public static string NormalGetCellName="NormalGetCell";
    [HideInInspector]
    public static string RewardGetCellName="RewardGetCell";


    /// <summary>
    /// InitContent picks noTimePos when chatData isSameMinute and haveTimelPos otherwise, matching
    /// the smaller border used in the height.
    /// </summary>
    public Vector3 haveTimelPos = new Vector3(0f, -100f, 0f);//有时间的对话框位置
    public Vector3 noTimePos= new Vector3(0f, -50f, 0f);//无时间的对话框位置
    
    ///不同的红包对象list
    public List<GameObject> normalGetList = new List<GameObject>();
    /// <summary>
    /// Both lists hold the rows built by the last InitContent and are emptied by it and by
    /// ClearData.
    /// </summary>
    public List<GameObject> rewardGetList = new List<GameObject>();

    public void Awake()
    {
        // This handler is added once per component; BtnRedPacket is wired in InitContent instead,
        // after its old listeners are removed.
        BtnScrollPanel.onClick.AddListener(() =>
        {
            OnClickBtnScrollPanel();
        });
    }
  /// <summary>
  /// 点击查看抢到宝箱
  /// </summary>
    private void OnClickBtnScrollPanel()
    {
        R_Tools.Debuger.Log("点击处理>>>>");
        int userId = LoginDataMode.GetInstance().mLoginResponse.userId;
        // Nothing happens until InitContent has set chatData.
        if (chatData != null)
        {
            ChatGameDataMode.GetInstance().mLogonGetLuckyMoneyReq = null;

            LogonGetLuckyMoneyResp logonResp = ChatGameDataMode.GetInstance().GetLogonGetLuckyMoneyResp(chatData.msgId);
            bool handleMsg = false;
            if (logonResp != null)
            {
                //已经抢完

                if (logonResp.userGetRecords.Count >= logonResp.count)//抢完即发送
                {
                    // Reached when userGetRecords holds at least count entries, meaning every
                    // share is taken; both branches open the same page with chatData.
                    if (logonResp.userGetRecords.ContainsKey(userId))
                    {
                        TTUIPageManager.GetInstance().ShowPageByNameAndData("UIGetRedPacketMoney", chatData);
                    }
                    else
                    {
                        TTUIPageManager.GetInstance().ShowPageByNameAndData("UIGetRedPacketMoney", chatData);
                    }
                    // handleMsg set here skips the ended-state check and the request below.
                    handleMsg = true;
                }

                //已经结束
                if (handleMsg == false)
                {
                    // A packet that is not fully grabbed still counts as settled when chatData is
                    // in Logon_Get_End or Logon_Get_Timeout.
                    if (chatData.byState == (int)QiangHongBaoState.Logon_Get_End
                        || chatData.byState == (int)QiangHongBaoState.Logon_Get_Timeout)
                    {
                        if (logonResp.userGetRecords.ContainsKey(userId))
                        {
                            TTUIPageManager.GetInstance().ShowPageByNameAndData("UIGetRedPacketMoney", chatData);
                        }
                        else
                        {
                            TTUIPageManager.GetInstance().ShowPageByNameAndData("UIGetRedPacketMoney", chatData);
                        }
                        handleMsg = true;
                    }
                }
            }
            //其他情况，服务器请求
            if (handleMsg == false)
            {
                // Runs when no cached response exists, or when the cached one shows neither a full
                // nor an ended packet.
                ChatGameDataMode.GetInstance().SendLogonGetLuckyMoneyReq(chatData.msgId, false);
            }
        }

    }
    /// <summary>
    /// Prepares the object for another message; the row lists only lose their references and the
    /// grid children are hidden.
    /// </summary>
    public void ClearData()
    {
        this.chatData = null;
        this.normalGetList.Clear();
        this.rewardGetList.Clear();
        CommonTool.HideAllUIGridChild(scrollPanel.gameObject);
    }
    /// <summary>
    /// 设置红包状态
    /// </summary>
    /// <param name="status">0 正常，1 按下 2 抢完</param>
    public void SetRedPacketImagState(int status)
    {
        // At most one image is shown; a status outside 0 to 2 leaves all three hidden.
        img_normal.gameObject.SetActive(false);
        img_press.gameObject.SetActive(false);
        img_graped.gameObject.SetActive(false);
        switch (status)
        {
            case 0:
                img_normal.gameObject.SetActive(true);
                break;
            case 1:
                img_press.gameObject.SetActive(true);
                break;
            case 2:
                img_graped.gameObject.SetActive(true);
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// 点击图片发送
    /// </summary>
    public void OnClickBtnRedPacket()
    {
        // Needs chatData set by InitContent; the click only sends a show request for the message
        // id.
        ChatGameDataMode.GetInstance().SendLogonShowLuckyMoneyReq(chatData.msgId);
    }
    public void InitContent(LogonSendChatMsgNotify _data)
    {
        this.chatData = _data;
        // Rows from any earlier message are hidden before new ones are fetched from the same grid.
        CommonTool.HideAllUIGridChild(scrollPanel.gameObject);
        SetRedPacketImagState(0);

        // Only the Logon_Get state keeps the normal image; every other state shows the grabbed
        // one.
        if (chatData.byState == (int)QiangHongBaoState.Logon_Get)
        {
            SetRedPacketImagState(0);
        }
        else
        {
            SetRedPacketImagState(2);
        }

        TTUIRoot.Instance.StartCoroutine(PlayerDataMode.GetHead(chatData.headURL, chatData.senderid, headIcon.gameObject));

        // A type other than these two leaves showText and tipText with whatever they held before.
        if (chatData.type == (int)LOGON_SEND_CHAT_TYPE_TAG.Logon_chat_type_LuckMessage)
        {
            //显示钱和雷公数
            showText.text = CommonTool.ShowMoneyFenToYuan(chatData.redpkData.money) + " - "
                 + chatData.redpkData.GetShowMines();
            tipText.text = "领取红包";
        }
        else if (chatData.type == (int)LOGON_SEND_CHAT_TYPE_TAG.Logon_chat_type_WelfareMessage)
        {
            //显示钱
            showText.text = CommonTool.ShowMoneyFenToYuan(chatData.redpkData.money);
            tipText.text = "福利红包";
        }

        niceNameText.text = CommonTool.GetShortNiceName(chatData.name, 4);

        // Old listeners are removed first so repeated InitContent calls on this object do not
        // stack click handlers.
        BtnRedPacket.onClick.RemoveAllListeners();
        BtnRedPacket.onClick.AddListener(() =>
        {
            OnClickBtnRedPacket();
        });

        normalGetList.Clear();
        rewardGetList.Clear();

        // rowCount is shared by both loops, so luck rows only fill what normal rows leave under
        // the cap. With a cap of 10 and 7 normal rows, at most 3 luck rows appear.
        int rowCount = 0;
        LogonGetLuckyMoneyResp logonResp = ChatGameDataMode.GetInstance().GetLogonGetLuckyMoneyResp(chatData.msgId);
        if (logonResp != null)
        {
            //显示正常抢到红包信息
            int userId = LoginDataMode.GetInstance().mLoginResponse.userId;

            if (logonResp.userGetRecords.Count > 0)
            {
                // Normal rows need at least one record and a viewer who grabbed or sent the
                // packet, or an isFuliRed packet; otherwise only luck rows are built.
                if (logonResp.userGetRecords.ContainsKey(userId) || (userId == logonResp.senderID) || logonResp.isFuliRed)
                {
                    //显示正常抢到的红包
                    foreach (KeyValuePair<int, string> data in logonResp.normalRobMoneyDic)
                    {
                        //预制cell名字以itemType区分
                        GameObject normalGetIns = CommonTool.GetUIGridChildByChildPrefabButNameDic(scrollPanel.gameObject, RedPacketGetCell, fileterRewardGetCellDic);
                        normalGetIns.name = RedPacketField.NormalGetCellName;
                        (normalGetIns.transform.Find("Text")).GetComponent<Text>().text = data.Value;

                        // Each normal row is as wide as its text plus 40, so text 60 wide gives a
                        // row 100 wide.
                        float moneyWith = (normalGetIns.transform.Find("Text")).GetComponent<Text>().preferredWidth + 40;
                        Vector2 temp = normalGetIns.transform.GetComponent<RectTransform>().sizeDelta;
                        temp.x = moneyWith;
                        normalGetIns.transform.GetComponent<RectTransform>().sizeDelta = temp;
                        normalGetList.Add(normalGetIns);
                        rowCount++;
                        if (rowCount >= ChatGameDataMode.maxScrollCount)
                        {
                            break;
                        }
                    }
                }
            }
            #region 显示雷公飞手机抢到的钱数

            // Luck rows are built whatever the viewer's own records are, limited only by the
            // remaining cap.
            int luckyCount = logonResp.luckRobMoneyList.Count;
            if (luckyCount > 0)
            {
                // If normal rows already reached the cap, the loop condition stops before any luck
                // row is added.
                for (int j = 0; j < luckyCount && rowCount < ChatGameDataMode.maxScrollCount; j++)
                {
                    GameObject rewardGetIns = CommonTool.GetUIGridChildByChildPrefabButNameDic(scrollPanel.gameObject, RedPacketExtraCell, fileterNormalGetCellDic);
                    //预制cell名字以itemType区分
                    rewardGetIns.name = RedPacketField.RewardGetCellName;
                    (rewardGetIns.transform.Find("Text")).GetComponent<Text>().text = logonResp.luckRobMoneyList[j];
                    rewardGetIns.gameObject.SetActive(true);
                    // Luck rows are moved behind all siblings so they follow the normal rows;
                    // UpdateRewardGetListAsLastSibling repeats this later.
                    rewardGetIns.transform.SetAsLastSibling();
                    rewardGetList.Add(rewardGetIns);
                    rowCount++;
                    if (rowCount >= ChatGameDataMode.maxScrollCount)
                    {
                        break;
                    }
                }
            }
            #endregion
        }

        //动态居中对话框
        if (this.chatData != null && this.chatData.isSameMinute == true)
        {
            (this.transform.GetComponent<RectTransform>()).anchoredPosition3D = noTimePos;
        }
        else
        {
            (this.transform.GetComponent<RectTransform>()).anchoredPosition3D = haveTimelPos;
        }


        //发送通知去刷新数据
        this.SendUpdateCellRect();
    }
    /// <summary>
    /// 有雷公抢完时更新
    /// </summary>
    public void UpdateRewardGetListAsLastSibling()
    {
        // Moving them in list order keeps the luck rows in their order at the end, after any child
        // added since InitContent.
        if (this.rewardGetList.Count > 0)
        {
            for (int i = 0; i < this.rewardGetList.Count; i++)
            {
                this.rewardGetList[i].transform.SetAsLastSibling();
            }
        }
    }


    /// <summary>
    /// 通知去刷新数据，防止抢到包后不刷新；最后安静显示一次刷新的
    /// </summary>
    public void SendUpdateCellRect()
    {
        // Does nothing once chatData.initFlag is true. Otherwise the parent must carry a
        // ChatGameCell, whose rect gets the new height before the list resizes.
        if (this.chatData.initFlag == false)
        {
            int bgHeigh = GetTalkBgHeigh();
            ChatGameCell talkCell = this.transform.parent.GetComponent<ChatGameCell>();
            DynamicRect chatDr = talkCell.GetDRect();
            chatDr.mRect.height = bgHeigh;
            // The end rect starts one height below the top: mRect.y 0 and height 335 give
            // mEndRect.y -335.
            chatDr.mEndRect.y = chatDr.mRect.y - bgHeigh;
            chatDr.mEndRect.height = bgHeigh;
            ChatGameInfinityList.Instance.DelayUpdateListSizeDelta(talkCell);
        }
    }
    /// <summary>
    /// 获取背景高度
    /// </summary>
    /// <returns></returns>
    public int GetTalkBgHeigh()
    {
        // compHeight stays 0 when no response is cached, giving 275 with the default values, or
        // 235 when isSameMinute.
        float compHeight = 0;
        LogonGetLuckyMoneyResp logonResp = ChatGameDataMode.GetInstance().GetLogonGetLuckyMoneyResp(chatData.msgId);
        if (logonResp != null)
        {
            int itemLuckCount = logonResp.luckRobMoneyList.Count;
            int itemNormalCount = logonResp.normalRobMoneyDic.Count;
            //显示正常抢到红包信息
            int userId = LoginDataMode.GetInstance().mLoginResponse.userId;

            // isFuliRed packets count normal rows for every viewer, without the grabber or sender
            // check used for other packets.
            if (logonResp.isFuliRed)
            {
                //福利红包
                if (itemLuckCount + itemNormalCount <= ChatGameDataMode.maxScrollCount)
                {
                    if (itemNormalCount > 0)
                    {
                        compHeight += itemNormalCount * (NormalGetHeiht + NormalSpaceHeigh);
                    }
                    if (itemLuckCount > 0)
                    {
                        compHeight += itemLuckCount * (RewardGetHeigh + NormalSpaceHeigh);
                    }
                }
                else
                {
                    // Normal rows take up to the cap and luck rows fill the rest. With a cap of
                    // 10, 7 normal and 5 luck rows give 7 × 50 + 3 × 90 = 620.
                    int itemRewardCount = 0;
                    //人数超过ChatGameDataMode.maxScrollCount自动截断
                    if (itemNormalCount < ChatGameDataMode.maxScrollCount)
                    {
                        compHeight += itemNormalCount * (NormalGetHeiht + NormalSpaceHeigh);
                        itemRewardCount = ChatGameDataMode.maxScrollCount - itemNormalCount;
                    }
                    else if (itemNormalCount >= ChatGameDataMode.maxScrollCount)
                    {
                        // With normal rows at or over the cap, itemRewardCount becomes 0 and no
                        // luck row is counted.
                        itemNormalCount = ChatGameDataMode.maxScrollCount;
                        compHeight += itemNormalCount * (NormalGetHeiht + NormalSpaceHeigh);
                        itemRewardCount = ChatGameDataMode.maxScrollCount - itemNormalCount;
                    }

                    //计算剩余的雷公个数
                    if (itemRewardCount > 0)
                    {
                        compHeight += itemRewardCount * (RewardGetHeigh + NormalSpaceHeigh);

                    }
                }
            }
            else
            {
                // Non-welfare packets show normal rows only to a grabber or the sender, and both row
                // kinds share the cap, as the rows under the packet do.
                if (!logonResp.userGetRecords.ContainsKey(userId) && userId != logonResp.senderID)
                {
                    itemNormalCount = 0;
                }
                itemNormalCount = System.Math.Min(itemNormalCount, ChatGameDataMode.maxScrollCount);
                // Luck rows get only what normal rows leave: 12 normal rows under a cap of 10 give
                // 10 normal rows and 0 luck rows.
                itemLuckCount = System.Math.Min(itemLuckCount, ChatGameDataMode.maxScrollCount - itemNormalCount);
                if (itemLuckCount > 0)
                {
                    compHeight += itemLuckCount * (RewardGetHeigh + NormalSpaceHeigh);
                }
                if (itemNormalCount > 0)
                {
                    compHeight += itemNormalCount * (NormalGetHeiht + NormalSpaceHeigh);
                }
            }
        }
        // Continuing the 620 example: 100 + 175 + 620 = 895, or 855 when isSameMinute.
        float bgHeightUnion = timeBgBorder + RedPacketHeigh + compHeight;
        if (chatData != null && chatData.isSameMinute == true)
        {
            bgHeightUnion = notimeBgBorder + RedPacketHeigh + compHeight;
        }

        // Every part is a whole number, so the cast loses nothing.
        return (int)(bgHeightUnion);
    }
    /// <summary>
    /// 静态获取控件高度，这里有点重复代码
    /// </summary>
    /// <param name="msgId"></param>
    /// <returns></returns>
    public static int GetStaticCellHeigh(char[] msgId)
    {
        // Uses the same arithmetic as GetTalkBgHeigh for callers without an instance. It looks up
        // the response by msgId and takes isSameMinute from the chat notify found for the
        // response's msgId.
        float compHeight = 0;
        int userId = LoginDataMode.GetInstance().mLoginResponse.userId;

        LogonGetLuckyMoneyResp logonResp = ChatGameDataMode.GetInstance().GetLogonGetLuckyMoneyResp(msgId);

        LogonSendChatMsgNotify chat = null;
        if (logonResp != null)
        {
            int itemLuckCount = logonResp.luckRobMoneyList.Count;
            int itemNormalCount = logonResp.normalRobMoneyDic.Count;
            if (logonResp.isFuliRed)
            {
                //福利红包
                if (itemLuckCount + itemNormalCount <= ChatGameDataMode.maxScrollCount)
                {
                    if (itemNormalCount > 0)
                    {
                        compHeight += itemNormalCount * (NormalGetHeiht + NormalSpaceHeigh);
                    }
                    if (itemLuckCount > 0)
                    {
                        compHeight += itemLuckCount * (RewardGetHeigh + NormalSpaceHeigh);
                    }
                }
                else
                {
                    int itemRewardCount = 0;
                    //人数超过ChatGameDataMode.maxScrollCount自动截断
                    if (itemNormalCount < ChatGameDataMode.maxScrollCount)
                    {
                        compHeight += itemNormalCount * (NormalGetHeiht + NormalSpaceHeigh);
                        itemRewardCount = ChatGameDataMode.maxScrollCount - itemNormalCount;
                    }
                    else if (itemNormalCount >= ChatGameDataMode.maxScrollCount)
                    {
                        itemNormalCount = ChatGameDataMode.maxScrollCount;
                        compHeight += itemNormalCount * (NormalGetHeiht + NormalSpaceHeigh);
                        itemRewardCount = ChatGameDataMode.maxScrollCount - itemNormalCount;
                    }

                    //计算剩余的雷公个数
                    if (itemRewardCount > 0)
                    {
                        compHeight += itemRewardCount * (RewardGetHeigh + NormalSpaceHeigh);

                    }
                }
            }
            else
            {
                // Non-welfare packets show normal rows only to a grabber or the sender, and both row
                // kinds share the cap, as the rows under the packet do.
                if (!logonResp.userGetRecords.ContainsKey(userId) && userId != logonResp.senderID)
                {
                    itemNormalCount = 0;
                }
                itemNormalCount = System.Math.Min(itemNormalCount, ChatGameDataMode.maxScrollCount);
                itemLuckCount = System.Math.Min(itemLuckCount, ChatGameDataMode.maxScrollCount - itemNormalCount);
                if (itemNormalCount > 0)
                {
                    compHeight += itemNormalCount * (NormalGetHeiht + NormalSpaceHeigh);
                }
                if (itemLuckCount > 0)
                {
                    compHeight += itemLuckCount * (RewardGetHeigh + NormalSpaceHeigh);
                }
            }
            // chat is only looked up when a response exists, so without one the height always uses
            // the with-time border, 275 with the default values.
            chat = ChatGameDataMode.GetInstance().GetCurrentLogonSendChatMsgNotify(logonResp.msgId);
        }
        float bgHeightUnion = timeBgBorder + RedPacketHeigh + compHeight;
        if (chat != null && chat.isSameMinute == true)
        {
            bgHeightUnion = notimeBgBorder + RedPacketHeigh + compHeight;
        }

        return (int)(bgHeightUnion);
    }
}
