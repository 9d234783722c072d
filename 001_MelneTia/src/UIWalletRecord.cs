/*
 * Shows a paged list of one kind of wallet record (recharge, transfer or withdrawal), chosen by
 * the page's Data value cast to int. Active shows a loading page, requests the first page through
 * InitNextRecord, and subscribes to the next-page event so that each later event fetches the
 * following page. Each request's callback parses the JSON reply and hands its "data" array to the
 * matching Init...RecordInfo method, which appends rows to infoList, advances currentPage and
 * refreshes rdInfinityList. Hide undoes Active by resetting the page counter and the list and
 * detaching the listener, so the next opening starts again from page one.
 */
using UnityEngine;
using System.Collections.Generic;
using Framework;
using MelneTia.UI;
using System;
using UnityEngine.Events;
using UnityEngine.UI;
using LitJson;

using MelneTia.DataLayer;

public class UIWalletRecord : TTUIPage
{
    private Transform contentTran;

    private Text TextTitle;
    private Button BtnBack;

    private GameObject nonRecordPanel;    //没有记录时则显示的图片

    public Transform tranGrid;

    public WalletRecordInfinityList rdInfinityList;

    /// <summary>
    /// Accumulates rows from every page fetched so far; the whole list, not just the new page, is
    /// handed to rdInfinityList after each response.
    /// </summary>
    List<DealRecordInfo> infoList = new List<DealRecordInfo>();

    /// <summary>
    /// Count of pages already loaded. Requests ask for currentPage + 1, so server pages are
    /// numbered from 1, and the counter only advances when a response carries rows.
    /// </summary>
    int currentPage = 0;
    /// <summary>
    /// Rows asked for in each request.
    /// </summary>
    int pageSize = 30;


    public UIWalletRecord() :
        base(UIType.Fixed, UIMode.DoNothing, UICollider.Normal, UIMove.RightToLeft)
    {
        uiPath = "UserCentre.UIWalletRecord.prefab";
    }

    public override void Awake(GameObject go)
    {
        base.Awake(go);
        InitComponent();
    }

    public void InitComponent()
    {
        contentTran = Util.Get<Transform>(this.gameObject, "Bg/Record/ScrollPanel/Viewport/Content");
        BtnBack = Util.Get<Button>(this.gameObject, "Bg/TopPanel/BtnBack");
        BtnBack.onClick.AddListener(Hide);

        TextTitle = Util.Get<Text>(this.gameObject, "Bg/TopPanel/TextTitle");

        nonRecordPanel = Util.Get<Transform>(this.gameObject, "Bg/TopPanel/nonRecordImg").gameObject;

        tranGrid = Util.Get<Transform>(this.gameObject, "Bg/Record/ScrollPanel/Viewport/Content");
        // The list component is looked up on the content transform itself, since the path is
        // empty.
        rdInfinityList = Util.Get<WalletRecordInfinityList>(tranGrid, string.Empty);
    }

    public override void Active()
    {
        base.Active();
        // Shown up front so the empty-state image stays visible until a response with rows hides
        // it.
        nonRecordPanel.SetActive(true);

        TTUIPageManager.GetInstance().ShowPage("UILoading");

        // The loading page closes after 2 seconds even if no reply has come; each response
        // callback also closes it, whichever happens first.
        CommonTool.DelayExcuteCallBack(2.0f, delegate ()
        {
            TTUIPageManager.GetInstance().ClosePageHide("UILoading");
        });


        InitNextRecord();

        // Attached on every Active and detached in Hide, so each opening pairs with exactly one
        // detach.
        EventMgr.Instance.AttachListener(Framework.EventConst.UIWalletRecord_NextPage, EventDownNextPage);
    }

    void InitNextRecord()
    {
        // Data holds the record kind as a BankRecordType value; any other value requests nothing
        // and leaves the empty-state image shown.
        switch ((int)this.Data)
        {
            case (int)BankRecordType.RECHARGE://充值记录
                InitChargeData();
                break;
            case (int)BankRecordType.TRANSFER://转账记录
                InitTransferData();
                break;
            case (int)BankRecordType.CASHMONEY://提币
                InitCashData();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 接受广播和方法
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    bool EventDownNextPage(Framework.EventData data) {
        // Fetches the page after the last one loaded, for the same record kind.
        InitNextRecord();
        return false;
    }

    void InitRecord()
    {
        switch ((int)this.Data)
        {
            case (int)BankRecordType.RECHARGE://充值记录
                InitChargeData();
                break;
            case (int)BankRecordType.TRANSFER://转账记录
                InitTransferData();
                break;
            case (int)BankRecordType.CASHMONEY://提币
                InitCashData();
                break;
            default:
                break;
        }
    }

    void InitChargeData()
    {
        TextTitle.text = "充值记录";
        int userId = LoginDataMode.GetInstance().mLoginResponse.userId;
        // Example: on the first request currentPage is 0, so page 1 of 30 rows is asked for; after
        // it loads with rows, the next event asks for page 2.
        string codeUrl = AppConst.GetrecordRechargeMoney(userId, currentPage + 1, pageSize);
        Debug.Log("充值记录请求连接codeUrl：" + codeUrl);
        TTUIRoot.Instance.StartCoroutine(CommonTool.RequestWWW(codeUrl, (www) =>
        {
            Debug.Log("RequestWWW www.text.Trim()>>" + www.text.Trim());
            JsonData jd = LitJson.JsonMapper.ToObject(www.text);

            // Closing here covers replies that arrive before the 2-second timer fires.
            TTUIPageManager.GetInstance().ClosePageHide("UILoading");
            string msg = string.Empty;
            if (jd.Keys.Contains("msg"))
                msg = jd["msg"].ToString();
            // Only a reply with a "data" key updates the list; without it, the list and the
            // empty-state image stay as they were.
            if (jd.Keys.Contains("data"))
            {

                InitRechargeRecordInfo(jd["data"]);
            }
        }));
    }

    void InitTransferData()
    {
        TextTitle.text = "转账记录";
        int userId = LoginDataMode.GetInstance().mLoginResponse.userId;
        string codeUrl = AppConst.GetrecordTransferMoney(userId, currentPage + 1, pageSize);
        Debug.Log("转账记录请求连接codeUrl：" + codeUrl);
        TTUIRoot.Instance.StartCoroutine(CommonTool.RequestWWW(codeUrl, (www) =>
        {
            Debug.Log("RequestWWW www.text.Trim()>>" + www.text.Trim());
            JsonData jd = LitJson.JsonMapper.ToObject(www.text);

            TTUIPageManager.GetInstance().ClosePageHide("UILoading");
            string msg = string.Empty;
            if (jd.Keys.Contains("msg"))
                msg = jd["msg"].ToString();
            if (jd.Keys.Contains("data"))
            {

                InitTransferRecordInfo(jd["data"]);
            }
        }));
    }

    void InitCashData()
    {
        TextTitle.text = "提现记录";
        int userId = LoginDataMode.GetInstance().mLoginResponse.userId;
        string codeUrl = AppConst.GetrecordCashMoney(userId, currentPage + 1, pageSize);
        Debug.Log("提现记录请求连接codeUrl：" + codeUrl);
        TTUIRoot.Instance.StartCoroutine(CommonTool.RequestWWW(codeUrl, (www) =>
        {
            Debug.Log("RequestWWW www.text.Trim()>>" + www.text.Trim());
            JsonData jd = LitJson.JsonMapper.ToObject(www.text);

            TTUIPageManager.GetInstance().ClosePageHide("UILoading");
            string msg = string.Empty;
            if (jd.Keys.Contains("msg"))
                msg = jd["msg"].ToString();
            if (jd.Keys.Contains("data"))
            {
                InitCashRecordInfo(jd["data"]);
            }
        }));
    }

    public void InitTransferRecordInfo(JsonData infoData)
    {
        // Number of rows in this reply's data array.
        int count = infoData.Count;
        if (count > 0)
        {
            // Trace: a first reply with 30 rows moves currentPage from 0 to 1 and passes true
            // below; a later reply with rows moves it to 2 and passes false. An empty reply leaves
            // currentPage unchanged, so the same page is requested next time.
            currentPage++;
            for (int i = 0; i < count; i++)
            {
                var data = new TransferRecordInfo(infoData[i]);
                infoList.Add(new DealRecordInfo(BankRecordType.TRANSFER, data));
            }
        }

        // True only when the first page has just arrived; if the first reply is empty, currentPage
        // stays 0 and false is passed.
        if (currentPage == 1)
        {
            rdInfinityList.InitFirstDataProvider(infoList, true);
        }
        else
        {
            rdInfinityList.InitFirstDataProvider(infoList, false);
        }

        // The empty-state image depends on the total accumulated rows, not on this reply alone.
        if (infoList.Count > 0)
        {
            nonRecordPanel.SetActive(false);
        }
        else
        {
            nonRecordPanel.SetActive(true);
        }
    }

    public void InitCashRecordInfo(JsonData infoData)
    {
        int count = infoData.Count;
        if (count > 0)
        {
            currentPage++;
            for (int i = 0; i < count; i++)
            {
                // Unlike the other record kinds, this one is filled through InitData after
                // construction instead of by its constructor.
                var data = new CashRecordInfo();
                data.InitData(infoData[i]);
                infoList.Add(new DealRecordInfo(BankRecordType.CASHMONEY, data));
            }
        }

        if (currentPage == 1)
        {
            rdInfinityList.InitFirstDataProvider(infoList, true);
        }
        else
        {
            rdInfinityList.InitFirstDataProvider(infoList, false);
        }
        if (infoList.Count > 0)
        {
            nonRecordPanel.SetActive(false);
        }
        else
        {
            nonRecordPanel.SetActive(true);
        }
    }

    public void InitRechargeRecordInfo(JsonData infoData)
    {
        int count = infoData.Count;
        if (count > 0)
        {
            currentPage++;
            for (int i = 0; i < count; i++)
            {
                var data = new RechargeRecordInfo(infoData[i]);
                infoList.Add(new DealRecordInfo(BankRecordType.RECHARGE, data));
            }
        }
        if (currentPage == 1)
        {
            rdInfinityList.InitFirstDataProvider(infoList, true);
        }
        else
        {
            rdInfinityList.InitFirstDataProvider(infoList, false);
        }
        if (infoList.Count > 0)
        {
            nonRecordPanel.SetActive(false);
        }
        else
        {
            nonRecordPanel.SetActive(true);
        }
    }
    public override void Hide()
    {
        //当关闭页面的时候清空数据并关闭监听
        currentPage = 0;
        infoList.Clear();
        EventMgr.Instance.DetachListener(Framework.EventConst.UIWalletRecord_NextPage, EventDownNextPage);
        // Hides the grid's child cells along with clearing the data, so the next opening starts
        // from an empty grid.
        CommonTool.HideAllUIGridChild(tranGrid.gameObject);
        base.Hide();
    }
}
