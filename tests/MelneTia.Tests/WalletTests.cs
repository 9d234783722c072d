using System;
using System.Collections.Generic;
using System.Linq;
using Framework;
using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>Wallet records (J18), bank cards, real name and commission (J19), the shop and paying (J20).</summary>
public class WalletTests
{
    static TTUIPageManager Pages => TTUIPageManager.GetInstance();

    static void LoggedIn(string id, Action<Store> seed = null)
    {
        Game.Start(seed);
        Game.Until(() => Game.Shown("UILogin"));
        Game.Type("Bg/IDLogin/id", id);
        Game.Type("Bg/IDLogin/password", "123456");
        Game.Click("Bg/LoginBut");
        Game.Until(() => Game.Shown("UILobby") && !Game.Shown("UILoading"));
    }

    const string Cells = "UIWalletRecord(Clone)/Bg/Record/ScrollPanel/Viewport/Content/";

    static void ShowRecords(int kind, string shown)
    {
        Pages.ShowPageByNameAndData("UIWalletRecord", kind);
        if (shown != null) Game.Until(() => Game.Node(Cells + "Cell0/" + shown) != null); else Game.Settle(0.5f);
    }

    [Fact]
    public void WalletRecordsOfEachKindPageOnAndOpenTheirDetail()
    {
        LoggedIn("10001", s => s.transferRecords.AddRange(Enumerable.Range(0, 33).Select(i =>
            new Dictionary<string, object> { ["userId"] = 10001, ["userBeID"] = 10100 + i, ["changeMoney"] = 100, ["money"] = 0, ["time"] = 1709500000 })));
        ShowRecords(2, "TransferObj");
        Assert.Equal("转账记录", Game.Text("UIWalletRecord(Clone)/Bg/TopPanel/TextTitle"));
        Assert.Equal(new[] { "转账-转给10002", "-20.00", "转账-收到10003", "+15.00" },
            new[] { Game.Text(Cells + "Cell0/titleText"), Game.Text(Cells + "Cell0/TransferObj/descTip"), Game.Text(Cells + "Cell1/titleText"), Game.Text(Cells + "Cell1/TransferObj/descTip") });
        var content = Game.Node(Cells.TrimEnd('/')).GetComponent<RectTransform>();
        Assert.Equal(30 * 130, content.sizeDelta.y);
        Pointer.Drag(Game.Node("UIWalletRecord(Clone)/Bg/Record/ScrollPanel"), 0, 3900);
        Game.Until(() => content.sizeDelta.y == 35 * 130);
        Game.Click("UIWalletRecord(Clone)/Bg/TopPanel/BtnBack");

        ShowRecords(3, "CashObj");
        Assert.Equal("提现失败", Game.Text(Cells + "Cell0/CashObj/descTip"));
        Assert.False(Game.Node(Cells + "Cell0/TransferObj") != null);
        Game.Click(Cells + "Cell0");
        const string cash = "UITransactionDetail(Clone)/Bg/Record/ScrollPanel/Viewport/Content/CashPanel/";
        Assert.Equal(new[] { "提现详情", "-30.00元", "提现失败", "C20240303001", "银行卡信息有误" },
            new[] { Game.Text("UITransactionDetail(Clone)/Bg/TopPanel/TextTitle"), Game.Text(cash + "CellMoney/moneyText"), Game.Text(cash + "CellStatus/statusText"), Game.Text(cash + "CellOrder/orderText"), Game.Text(cash + "MaskDesc/maskText") });
        Game.Click("UITransactionDetail(Clone)/Bg/TopPanel/BtnBack");
        Game.Click("UIWalletRecord(Clone)/Bg/TopPanel/BtnBack");

        ShowRecords(1, "RechargeObj");
        Assert.Equal("待支付", Game.Text(Cells + "Cell1/RechargeObj/descTip"));
        Assert.Null(Game.Node("UIWalletRecord(Clone)/Bg/TopPanel/nonRecordImg"));
        Game.Click(Cells + "Cell0");
        Assert.Null(Game.Node("CashPanel"));
        Assert.Equal(new[] { "充值成功", "R20240301001", "100.00" }, new[] { "statusText", "orderText", "moneyText" }.Select(t => Game.Text("RechargePanel/Cell" + (t == "statusText" ? "Status/" : t == "orderText" ? "Order/" : "Money/") + t)));
        Game.Click("UITransactionDetail(Clone)/Bg/TopPanel/BtnBack");
        Game.Click("UIWalletRecord(Clone)/Bg/TopPanel/BtnBack");

        // Closing empties the list; with no records the no-record image stays.
        Game.Server.store.rechargeRecords.Clear();
        ShowRecords(1, null);
        Assert.NotNull(Game.Node("UIWalletRecord(Clone)/Bg/TopPanel/nonRecordImg"));
        Assert.Null(Game.Node(Cells + "Cell0"));
    }
}
