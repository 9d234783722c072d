/*
 * The earnings page. Active clears both lists and totals in EarningsDataMode, attaches the data
 * event and sends the today and previous-day requests. Each UIGetEarningData event rebuilds the
 * list from both lists and sets the total text, and Hide detaches the handler.
 */
using System.Collections.Generic;
using Framework;
using MelneTia.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 返佣页：显示时向 EarningsDataMode 请求今日和隔天返佣；今日没有返佣时 EarningsDataMode 只写它的总额
/// </summary>
public class UIWalletEarnings : TTUIPage
{
    public Text totalMoneyText;
    EarningsInfinityList earningsList;

    /// <summary>
    /// Fixed page that slides in from the right and leaves other pages as they are.
    /// </summary>
    public UIWalletEarnings() : base(UIType.Fixed, UIMode.DoNothing, UICollider.Normal, UIMove.RightToLeft)
    {
        uiPath = "UserCentre.UIWalletEarnings.prefab";
    }

    public override void Awake(GameObject go)
    {
        base.Awake(go);
        totalMoneyText = Util.Get<Text>(gameObject, "Bg/totalMoneyText");
        earningsList = Util.Get<EarningsInfinityList>(gameObject, "Bg/Earnings/Content");
        Util.Get<Button>(gameObject, "Bg/TopPanel/BtnBack").onClick.AddListener(Hide);
    }

    public override void Active()
    {
        base.Active();
        EarningsDataMode mode = EarningsDataMode.GetInstance();
        // Clearing before the requests keeps records from an earlier showing out of the new list.
        mode.todayEaringList.Clear();
        mode.yesterdayOneEaringList.Clear();
        mode.totalTodayNum = mode.totalYesterdayNum = 0;
        EventMgr.Instance.AttachListener(EventConst.UIGetEarningData, EventGetEarningData);
        // Both requests pass 0 and getBrokerageNum from the data mode.
        mode.GetCurrBrokerageReq(0, mode.getBrokerageNum);
        mode.GetYesterdayBrokerageReq(0, mode.getBrokerageNum);
    }

    /// <summary>
    /// 今日的在前，隔天的在后；总额为今日返佣
    /// </summary>
    bool EventGetEarningData(EventData data)
    {
        EarningsDataMode mode = EarningsDataMode.GetInstance();
        // A new list each time, so later changes to the mode's lists do not reach the shown list
        // until the next event. Each event also resets the scroll position.
        List<EarningsRecordData> list = new List<EarningsRecordData>(mode.todayEaringList);
        list.AddRange(mode.yesterdayOneEaringList);
        earningsList.InitFirstDataProvider(list, true);
        if (mode.todayEaringList.Count > 0)
        {
            // Shows the first today record's amount, converted from fen to yuan. With no today
            // records the text keeps its last value.
            totalMoneyText.text = CommonTool.ShowMoneyFenToYuan(mode.todayEaringList[0].amount);
        }
        return false;
    }

    public override void Hide()
    {
        // Detached before the base hide.
        EventMgr.Instance.DetachListener(EventConst.UIGetEarningData, EventGetEarningData);
        base.Hide();
    }
}
