/*
 * Renders one wallet record row in the infinite list and opens its detail page when clicked.
 * OnRenderer casts the cell's bound data to DealRecordInfo, and InitData hides all three type
 * panels before showing the one for the record's type and filling the shared title and time texts.
 * The clicked record is passed as data to the UITransactionDetail page.
 */
using ProtoBuf;
using UnityEngine;
using System;
using Framework;
using MelneTia.UI;
using UnityEngine.UI;
using MelneTia.DataLayer;

public class WalletRecordCell : DynamicInfinityItem
{
    //充值
    public Text titleText;
    public Text timeText;

    public GameObject RechargeObj;
    public GameObject TransferObj;
    public GameObject CashObj;    

    public DealRecordInfo dealInfo;

    // Use this for initialization
    public void Awake()
    {
        // The handler reads dealInfo at click time, so a reused cell opens the record it last
        // rendered.
        transform.GetComponent<Button>().onClick.AddListener(delegate ()
        {
            OnClickShowDetail();
        });
    }
    void OnClickShowDetail()
    {
        TTUIPageManager.GetInstance().ShowPageByNameAndData("UITransactionDetail", dealInfo);
    }

    public void HideAllObj()
    {
        RechargeObj.SetActive(false);
        TransferObj.SetActive(false);
        CashObj.SetActive(false);
    }
    /// <summary>
    /// 初始化充值记录cell
    /// </summary>
    public void InitRechargeCell(RechargeRecordInfo info)
    {
        // Depends on InitData having hidden the other panels first; the status text comes from
        // CommonTool.GetOrderStatusTip.
        RechargeObj.SetActive(true);
        titleText.text = info.name;
        timeText.text = info.update_at;
        //获取状态（错误状态）

        RechargeObj.transform.Find("descTip").GetComponent<Text>().text = CommonTool.GetOrderStatusTip(info.status);
    }
    /// <summary>
    /// 初始化转账记录cell
    /// </summary>
    public void InitTransferCell(TransferRecordInfo info)
    {
        HideAllObj();
        TransferObj.SetActive(true);
        // time is cast to uint for CommonTool.GetDataTime and shown as year-month-day with a
        // 24-hour clock.
        DateTime dt = CommonTool.GetDataTime((uint)info.time);
        timeText.text = dt.ToString("yyyy-MM-dd HH:mm:ss");
        // The sign of changeMoney sets the direction: a negative amount reads as sent to userBeID,
        // zero or positive as received from it.
        if (info.changeMoney < 0)
        {
            titleText.text = "转账-转给" + info.userBeID.ToString();
        }
        else
        {
            titleText.text = "转账-收到" + info.userBeID.ToString();
        }
        TransferObj.transform.Find("descTip").GetComponent<Text>().text = CommonTool.ShowMoneyFenToYuan(info.changeMoney);
        // Only positive amounts get a leading plus; zero is shown unsigned.
        if (info.changeMoney > 0)
            TransferObj.transform.Find("descTip").GetComponent<Text>().text = "+" + CommonTool.ShowMoneyFenToYuan(info.changeMoney);
    }
    /// <summary>
    /// 初始化提现记录cell
    /// </summary>
    public void InitCashRecordCell(CashRecordInfo info)
    {
        CashObj.SetActive(true);
        DateTime dt = CommonTool.GetDataTime((uint)info.time);
        timeText.text = dt.ToString("yyyy-MM-dd HH:mm:ss");
        titleText.text = info.userID.ToString() + "提现记录";
        CashObj.transform.Find("descTip").GetComponent<Text>().text = CommonTool.GetWithdrawStatusTip(info.status);
    }

    public void InitData(DealRecordInfo info)
    {
        // Every panel is hidden first because cells are reused for records of different types; a
        // type matching none of the three leaves all panels hidden.
        HideAllObj();
        dealInfo = info;
        if (dealInfo.type == BankRecordType.RECHARGE)
        {
            InitRechargeCell(dealInfo.rechargeData);
        }
        else if (dealInfo.type == BankRecordType.TRANSFER)
        {
            InitTransferCell(dealInfo.transferData);
        }
        else if (dealInfo.type == BankRecordType.CASHMONEY)
        {
            InitCashRecordCell(dealInfo.cashData);
        }
    }

    protected override void OnRenderer()
    {
        base.OnRenderer();
        InitData((DealRecordInfo)mData);
    }
}
