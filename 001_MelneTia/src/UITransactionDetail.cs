/*
 * Shows the detail page for one bank record. The constructor fixes the page's base behaviour and
 * prefab path, and Awake resolves every widget by hierarchy path once. Each Active call hides all
 * three panels and restores the scroll position. It then casts the page's Data to DealRecordInfo
 * and fills only the panel matching the record type: recharge, withdrawal or transfer. Title and
 * description are set by whichever panel is filled.
 */
using UnityEngine;
using UnityEngine.UI;
using MelneTia.UI;
using LitJson;
using System;
using Framework;
using R_Tools;

public class UITransactionDetail : TTUIPage
{
    #region UI变量
    public Button BtnBack;
    public Text TextTitle;
    public Text descText;

    public Transform Content;
    /// <summary>
    /// Captured once in InitComponent; HideAllPanel writes it back so every showing starts at the
    /// same scroll position.
    /// </summary>
    public Vector3 contentPos;
    //充值
    public Transform RechargePanel;
    public Text rctypeText;
    public Text rcmoneyText;
    public Text rcstatusText;
    public Text rcorderText;
    public Text rctimeText;
    public Button rcButCopy;

    //转账
    public Transform TransferPanel;
    public Text tftypeText;
    public Text tfmoneyText;
    public Text tfbalanceText;
    public Text tfmarkText;
    public Text tftimeText;
    //提现
    public Transform CashPanel;
    public Text cstypeText;
    public Text csmoneyText;
    public Text csstatusText;
    public Text csorderText;
    public Text cstimeText;
    public Text csmaskText;
    #endregion

    public UITransactionDetail()
        : base(UIType.Fixed, UIMode.DoNothing, UICollider.Normal, UIMove.RightToLeft)
    {
        // Prefab asset name handed to the base page.
        uiPath = "GameCentre.UITransactionDetail.prefab";
    }

    #region 生命周期
    public override void Awake(GameObject go)
    {
        base.Awake(go);
        // InitComponent searches this page's gameObject, so it runs after base.Awake(go).
        InitComponent();
    }

    public void InitComponent()
    {
        // Shared prefix under the scroll content; its trailing slash lets panel names be appended
        // directly, as in ".../Content/RechargePanel".
        string str = "Bg/Record/ScrollPanel/Viewport/Content/";
        Content = Util.Get<Transform>(this.gameObject, str);
        contentPos = Content.GetComponent<RectTransform>().anchoredPosition3D;
        BtnBack = Util.Get<Button>(gameObject, "Bg/TopPanel/BtnBack");
        // Registered once here rather than in Active, so re-showing the page does not add
        // duplicate back handlers.
        BtnBack.onClick.AddListener(() =>
        {
            OnClickBtnBack();
        });

        TextTitle = Util.Get<Text>(gameObject, "Bg/TopPanel/TextTitle");
        descText = Util.Get<Text>(gameObject, "Bg/TopPanel/Img/descText");
        //充值
        RechargePanel = Util.Get<Transform>(this.gameObject, str + "RechargePanel");
        rctypeText = Util.Get<Text>(RechargePanel.gameObject, "CellType/typeText");
        rcmoneyText = Util.Get<Text>(RechargePanel.gameObject, "CellMoney/moneyText");
        rcstatusText = Util.Get<Text>(RechargePanel.gameObject, "CellStatus/statusText");
        rcorderText = Util.Get<Text>(RechargePanel.gameObject, "CellOrder/orderText");
        rctimeText = Util.Get<Text>(RechargePanel.gameObject, "CellTime/timeText");
        rcButCopy = Util.Get<Button>(RechargePanel.gameObject, "CellOrder/ButCopy");
        //转账
        TransferPanel = Util.Get<Transform>(this.gameObject, str + "TransferPanel");
        tftypeText = Util.Get<Text>(TransferPanel.gameObject, "CellType/typeText");
        tfmoneyText = Util.Get<Text>(TransferPanel.gameObject, "CellMoney/moneyText");
        tfbalanceText = Util.Get<Text>(TransferPanel.gameObject, "CellBalance/balanceText");
        tfmarkText = Util.Get<Text>(TransferPanel.gameObject, "CellMark/markText");
        tftimeText = Util.Get<Text>(TransferPanel.gameObject, "CellTime/timeText");
        //提现
        CashPanel = Util.Get<Transform>(this.gameObject, str + "CashPanel");
        cstypeText = Util.Get<Text>(CashPanel.gameObject, "CellType/typeText");
        csmoneyText = Util.Get<Text>(CashPanel.gameObject, "CellMoney/moneyText");
        csstatusText = Util.Get<Text>(CashPanel.gameObject, "CellStatus/statusText");
        csorderText = Util.Get<Text>(CashPanel.gameObject, "CellOrder/orderText");
        cstimeText = Util.Get<Text>(CashPanel.gameObject, "CellTime/timeText");
        csmaskText = Util.Get<Text>(CashPanel.gameObject, "MaskDesc/maskText");
    }

    #endregion

    public void HideAllPanel()
    {
        RechargePanel.gameObject.SetActive(false);
        TransferPanel.gameObject.SetActive(false);
        CashPanel.gameObject.SetActive(false);
        // Resets the scroll content offset along with hiding, so a long previous record does not
        // leave the view scrolled.
        Content.GetComponent<RectTransform>().anchoredPosition3D = contentPos;
    }

    private void OnClickBtnBack()
    {
        Hide();
    }

    public override void Active()
    {
        base.Active();
        // Hiding first keeps a panel from the previously shown record from staying visible beside
        // the new one.
        HideAllPanel();
        InitDealRecordInfo();
    }

    public void InitDealRecordInfo()
    {
        // Data must be a DealRecordInfo. A type matching none of the three branches leaves every
        // panel hidden and the title and description from the last showing.
        DealRecordInfo info = (DealRecordInfo)Data;
        if (info.type == BankRecordType.RECHARGE)
        {
            InitRechargePanel(info);
        }
        else if (info.type == BankRecordType.CASHMONEY)
        {
            InitCashPanel(info);
        }
        else if (info.type == BankRecordType.TRANSFER)
        {
            InitTransferPanel(info);
        }
    }

    private void InitTransferPanel(DealRecordInfo info)
    {
        descText.text = "众信社交游戏转账详情";
        TextTitle.text = "转账详情";
        TransferPanel.gameObject.SetActive(true);

        tftypeText.text = "转账";
        // The plain formatted amount covers zero and negative changes, and only a positive change
        // is rewritten with a leading "+". For example, changeMoney 500 gets the "+" prefix, while
        // 0 and -500 keep the plain text.
        tfmoneyText.text = CommonTool.ShowMoneyFenToYuan(info.transferData.changeMoney) + "元";
        if (info.transferData.changeMoney > 0)
        {
            tfmoneyText.text = "+" + CommonTool.ShowMoneyFenToYuan(info.transferData.changeMoney) + "元";
        }
        // The balance after the transfer comes from money, not changeMoney.
        tfbalanceText.text = CommonTool.ShowMoneyFenToYuan(info.transferData.money) + "元";
        tfmarkText.text = "一般转账";
        // The stored time is cast to uint before conversion and shown as "yyyy-MM-dd HH:mm:ss".
        DateTime dt = CommonTool.GetDataTime((uint)info.transferData.time);
        tftimeText.text = dt.ToString("yyyy-MM-dd HH:mm:ss");
    }

    private void InitCashPanel(DealRecordInfo info)
    {
        TextTitle.text = "提现详情";
        descText.text = "众信社交游戏提现详情";
        CashPanel.gameObject.SetActive(true);

        cstypeText.text = "提现";

        csmoneyText.text = CommonTool.ShowMoneyFenToYuan(info.cashData.changeMoney) + "元";
        // Uses the same sign rule as the transfer amount: only positive changes get a "+".
        if (info.cashData.changeMoney > 0)
        {
            csmoneyText.text = "+" + CommonTool.ShowMoneyFenToYuan(info.cashData.changeMoney) + "元";
        }
        csstatusText.text = CommonTool.GetWithdrawStatusTip(info.cashData.status);
        csorderText.text = info.cashData.orderNo;
        DateTime dt = CommonTool.GetDataTime((uint)info.cashData.time);
        cstimeText.text = dt.ToString("yyyy-MM-dd HH:mm:ss");
        // The mask area shows the record's reason text as-is.
        csmaskText.text = info.cashData.reason_text;
    }

    private void InitRechargePanel(DealRecordInfo info)
    {
        TextTitle.text = "交易详情";
        descText.text = "众信社交游戏交易详情";
        RechargePanel.gameObject.SetActive(true);
        // The payment type label is fixed here rather than read from the record.
        rctypeText.text = "支付宝";
        // Unlike the other two panels, the amount gets no "元" suffix and no "+" prefix.
        rcmoneyText.text = CommonTool.ShowMoneyFenToYuan(info.rechargeData.amount);
        rcstatusText.text = CommonTool.GetOrderStatusTip(info.rechargeData.status);
        rcorderText.text = info.rechargeData.orderNo;
        // The time is the record's update_at string shown as-is, without the uint conversion and
        // formatting used by the other panels.
        rctimeText.text = info.rechargeData.update_at;
    }

    public override void Hide()
    {
        base.Hide();
    }
}
