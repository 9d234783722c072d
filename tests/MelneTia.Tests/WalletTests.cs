/*
 * Drives the wallet pages of the larger program through TTUIPageManager as a logged-in user. Each
 * test can seed the test server's store at login, then opens a page by name and clicks and types
 * into nodes found by path. Game.Until waits for replies and frames, after which the test checks
 * shown texts, tips, log lines and what the store holds. Pages are reused between shows, so
 * several checks open a page again to see what it keeps and what it resets. The record helper
 * tells record kinds apart by the child node the first cell gets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Framework;
using MelneTia.UI;
using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>Wallet records (J18), bank cards, real name and commission (J19), the shop and paying (J20).</summary>
public class WalletTests
{
    static TTUIPageManager Pages => TTUIPageManager.GetInstance();

    /// <summary>
    /// The optional seed edits the server's store as part of logging in.
    /// </summary>
    static void LoggedIn(string id, Action<Store> seed = null) => Game.LogIn(id, seed: seed);

    /// <summary>
    /// Path prefix of the list's cells, which are named Cell0, Cell1 and so on in list order.
    /// </summary>
    const string Cells = "UIWalletRecord(Clone)/Bg/Record/ScrollPanel/Viewport/Content/";

    /// <summary>
    /// kind is passed to the page as its data and picks the record type (1 recharge, 2 transfer, 3
    /// cash in these tests). shown names the child the first cell gets for that type. A null shown
    /// means no cell is expected, so the helper only lets half a second pass.
    /// </summary>
    static void ShowRecords(int kind, string shown)
    {
        Pages.ShowPageByNameAndData("UIWalletRecord", kind);
        if (shown != null) Game.Until(() => Game.Node(Cells + "Cell0/" + shown) != null); else Game.Settle(0.5f);
    }

    [Fact]
    public void WalletRecordsOfEachKindPageOnAndOpenTheirDetail()
    {
        // Adds 33 transfer rows for user 10001 on top of the records the store already holds.
        LoggedIn("10001", s => s.transferRecords.AddRange(Enumerable.Range(0, 33).Select(i =>
            new Dictionary<string, object> { ["userId"] = 10001, ["userBeID"] = 10100 + i, ["changeMoney"] = 100, ["money"] = 0, ["time"] = 1709500000 })));
        ShowRecords(2, "TransferObj");
        Assert.Equal("转账记录", Game.Text("UIWalletRecord(Clone)/Bg/TopPanel/TextTitle"));
        // The first two cells are records the store already held; amounts show two decimals and a
        // sign for paid out or received.
        Assert.Equal(new[] { "转账-转给10002", "-20.00", "转账-收到10003", "+15.00" },
            new[] { Game.Text(Cells + "Cell0/titleText"), Game.Text(Cells + "Cell0/TransferObj/descTip"), Game.Text(Cells + "Cell1/titleText"), Game.Text(Cells + "Cell1/TransferObj/descTip") });
        var content = Game.Node(Cells.TrimEnd('/')).GetComponent<RectTransform>();
        // The first page loads 30 rows of 130 units each.
        Assert.Equal(30 * 130, content.sizeDelta.y);
        // A 3900 drag, the height of the whole first page, reaches the end and loads the rest, 35
        // rows in all.
        Pointer.Drag(Game.Node("UIWalletRecord(Clone)/Bg/Record/ScrollPanel"), 0, 3900);
        Game.Until(() => content.sizeDelta.y == 35 * 130);
        Game.Click("UIWalletRecord(Clone)/Bg/TopPanel/BtnBack");

        // A list shorter than its view asks for no next page on a click.
        var log = Engine.CaptureLog();
        // Cash rows show their status in descTip and have no transfer child.
        ShowRecords(3, "CashObj");
        Assert.Equal("提现失败", Game.Text(Cells + "Cell0/CashObj/descTip"));
        Assert.False(Game.Node(Cells + "Cell0/TransferObj") != null);
        // Clicking a cash cell opens the detail page with its cash panel.
        Game.Click(Cells + "Cell0");
        const string cash = "UITransactionDetail(Clone)/Bg/Record/ScrollPanel/Viewport/Content/CashPanel/";
        Assert.Equal(new[] { "提现详情", "-30.00元", "提现失败", "C20240303001", "银行卡信息有误" },
            new[] { Game.Text("UITransactionDetail(Clone)/Bg/TopPanel/TextTitle"), Game.Text(cash + "CellMoney/moneyText"), Game.Text(cash + "CellStatus/statusText"), Game.Text(cash + "CellOrder/orderText"), Game.Text(cash + "MaskDesc/maskText") });
        Game.Click("UITransactionDetail(Clone)/Bg/TopPanel/BtnBack");
        Game.Click("UIWalletRecord(Clone)/Bg/TopPanel/BtnBack");

        ShowRecords(1, "RechargeObj");
        // The second recharge row is still unpaid, and a list that has rows hides the no-record
        // image.
        Assert.Equal("待支付", Game.Text(Cells + "Cell1/RechargeObj/descTip"));
        Assert.Null(Game.Node("UIWalletRecord(Clone)/Bg/TopPanel/nonRecordImg"));
        Game.Click(Cells + "Cell0");
        // A recharge detail shows only its recharge panel.
        Assert.Null(Game.Node("CashPanel"));
        Assert.Equal(new[] { "充值成功", "R20240301001", "100.00" }, new[] { "statusText", "orderText", "moneyText" }.Select(t => Game.Text("RechargePanel/Cell" + (t == "statusText" ? "Status/" : t == "orderText" ? "Order/" : "Money/") + t)));
        Game.Click("UITransactionDetail(Clone)/Bg/TopPanel/BtnBack");
        Game.Click("UIWalletRecord(Clone)/Bg/TopPanel/BtnBack");
        // The log was captured before the cash list opened, so this covers both the cash and the
        // recharge list.
        Assert.DoesNotContain(log, l => l.text.Contains("page=2"));

        // Closing empties the list; with no records the no-record image stays.
        Game.Server.store.rechargeRecords.Clear();
        // With the recharge rows cleared no cell will appear, so the helper only settles.
        ShowRecords(1, null);
        Assert.NotNull(Game.Node("UIWalletRecord(Clone)/Bg/TopPanel/nonRecordImg"));
        Assert.Null(Game.Node(Cells + "Cell0"));
    }

    /// <summary>
    /// The most recent tip shown.
    /// </summary>
    static string LastTip() => Game.Tips().Last();

    [Fact]
    public void BankCardsListAndABindThatPassesEveryCheckOfItsForm()
    {
        // User 10002 already has a card ending 1234 and a real name, which the name check below
        // compares against.
        LoggedIn("10002");
        Game.Server.store.User(10002).payPassword = Util.md5("112233"); // reset on another phone since this login
        Pages.ShowPage("UIBankCardList");
        const string list = "UIBankCardList(Clone)/Bg/", add = list + "AddBankPanel/", code = add + "DuanXinInputCell/InptCode";
        Game.Until(() => Game.Node("Content/Card0") != null);
        Assert.Equal("**** **** **** 1234", Game.Text("Card0/accountText"));
        Game.Click("Content/BankCardAdd");
        // Adding a card first asks for the pay password on the keypad; a wrong one gives an error
        // tip.
        foreach (var k in "654321") Game.Click("KeyPar/Button" + k);
        Game.Until(() => Game.Tips().Contains("你输入的支付密码有误"));
        // Six presses of Button11 come before the second entry, after which the right password
        // passes.
        for (int i = 0; i < 6; i++) Game.Click("KeyPar/Button11");
        foreach (var k in "112233") Game.Click("KeyPar/Button" + k);
        Game.Until(() => Game.Tips().Contains("支付密码验证通过"));
        // Bind stays disabled until the identity field has text.
        Assert.False(Game.Node(add + "BtnBind").GetComponent<Button>().interactable);
        Game.Type(add + "InptIdentity", "11010519900307123");
        // Each Bind clicks the button and expects the given tip as the newest one. The calls below
        // therefore follow the form's checks in order: name, real-name match, account, identity,
        // bank name, bank choice, then code.
        void Bind(string tip) { Game.Click(add + "BtnBind"); Assert.Equal(tip, LastTip()); }
        Game.Type(add + "InptName", "");
        Bind("持卡人姓名不能为空");
        Game.Type(add + "InptName", "王五");
        Bind("持卡人和账号真实名字不一致");
        Game.Type(add + "InptName", "李四");
        // A too-short account is refused as it is typed, and Bind then reports the account as
        // empty, so the refused value does not count.
        Game.Type(add + "InptAccount", "12345");
        Assert.Equal("账号有误,请重新输入", LastTip());
        Bind("账号不能为空");
        Game.Type(add + "InptAccount", "6222020200001111");
        // The 17-digit identity typed earlier fails the format check; the 18-digit one passes.
        Bind("身份证号码格式有误");
        Game.Type(add + "InptIdentity", "110105199003071239");
        Bind("开户行名称不能为空");
        Game.Type(add + "InptBankName", "工商银行");
        // A typed bank name alone is not enough: a bank must also be chosen in the select panel.
        Bind("请选择一家银行");
        Game.Click(add + "BtnBankName");
        var bank = Game.Node(list + "SelectBankPanel/Record").GetComponentsInChildren<SelectBankCardCell>().Single(c => c.nameText.text == "工商银行");
        // Confirming before picking a bank gives the same tip.
        Game.Click(list + "SelectBankPanel/BtnSelect");
        Assert.Equal("请选择一家银行", LastTip());
        Pointer.Click(bank.gameObject);
        // One frame passes between picking the bank and picking the credit-card toggle.
        Game.Frames(1);
        Pointer.Click(bank.togXinYongKa.gameObject);
        Game.Click(list + "SelectBankPanel/BtnSelect");
        // Confirming the choice raises a hint, and its Sure button writes the bank and the card
        // type into the bank-name field.
        Game.Until(() => Game.Node("PopupRoot/UIHintPanel/Bg/bg/SureBtn") != null);
        Game.Click("PopupRoot/UIHintPanel/Bg/bg/SureBtn");
        Assert.Equal("工商银行-信用卡", Game.Node(add + "InptBankName").GetComponent<InputField>().text);
        Bind("请输入手机验证码");
        Game.Type(code, "000000");
        // A code typed before one has been requested is refused.
        Bind("请点击获取验证码");
        Game.Click(code + "/BtnGetCode");
        // The page's getCode flag turns true once the code request is answered.
        Game.Until(() => ((UIBankCardList)Pages.GetAllPages()["UIBankCardList"]).getCode);
        Game.Click(add + "BtnBind");
        // With a code now sent, 000000 is checked against it and refused.
        Game.Until(() => Game.Tips().Contains("验证码错误"));
        // Game.Code gives the code the server sent to this user's phone.
        Game.Type(code, Game.Code("13800000002"));
        Game.Click(add + "BtnBind");
        Game.Until(() => Game.Tips().Contains("绑定成功"));
        Game.Until(() => Game.Node("Content/Card1") != null);
        Assert.Equal(new[] { "工商银行-信用卡", "信用卡", "**** **** **** 1111" }, new[] { "nameText", "typeText", "accountText" }.Select(t => Game.Text("Card1/" + t)));
        // The store keeps only the typed branch name, not the combined label shown on the card.
        Assert.Equal("工商银行", Game.Server.store.bankCards.Last()["bankBranch"]);
    }

    [Fact]
    public void WithoutARealNameAddingACardLeadsToTheRealNamePageWhichTakesOnlyChinese()
    {
        // User 10001 has no real name, so adding a card asks to set one first.
        LoggedIn("10001");
        Pages.ShowPage("UIBankCardList");
        Game.Until(() => Game.Node("Content/BankCardAdd") != null);
        Game.Click("Content/BankCardAdd");
        Game.Until(() => Game.Node("PopupRoot/UIHintPanel/Bg/bg/SureBtn") != null);
        Assert.Equal("还未设置真实姓名,是否去设置", Game.HintText());
        Game.Click("PopupRoot/UIHintPanel/Bg/bg/SureBtn");
        Game.Until(() => Game.Node("UIRealName(Clone)/Bg/BtnSure") != null);
        // Going to the real-name page closes the card list.
        Assert.False(Game.Shown("UIBankCardList"));
        var sure = Game.Node("UIRealName(Clone)/Bg/BtnSure").GetComponent<Button>();
        Assert.False(sure.interactable);
        // A Latin name is refused with a tip.
        Game.Type("UIRealName(Clone)/Bg/InputField", "Tom");
        Game.Click("UIRealName(Clone)/Bg/BtnSure");
        Assert.Equal("名字不是汉字，请重新输入名字", LastTip());
        Game.Type("UIRealName(Clone)/Bg/InputField", "张三");
        Game.Click("UIRealName(Clone)/Bg/BtnSure");
        Game.Until(() => !Game.Shown("UIRealName"));
        // A Chinese name is stored as the user's true name, and the page closes.
        Assert.Equal("张三", Game.Server.store.User(10001).trueName);
        Assert.Contains("成功修改名字", Game.Tips());

        // Reopened with a name set, the page shows it read-only and has no confirm button.
        Pages.ShowPage("UIRealName");
        Game.Until(() => Game.Node("UIRealName(Clone)/Bg/InputField") != null);
        var field = Game.Node("UIRealName(Clone)/Bg/InputField").GetComponent<InputField>();
        Assert.Equal("张三", field.text);
        Assert.False(field.interactable);
        Assert.Null(Game.Node("UIRealName(Clone)/Bg/BtnSure"));
    }

    [Fact]
    public void TodaysAndEarlierCommissionArePagedInAndShownInTheirLists()
    {
        // Adds 60 commission rows for user 10002, all with ago 300 and money 1.
        LoggedIn("10002", s => s.brokerage.AddRange(Enumerable.Range(0, 60).Select(i =>
            new Dictionary<string, object> { ["userId"] = 10002, ["id"] = 20000 + i, ["name"] = "用户" + i, ["grade"] = 3, ["money"] = 1, ["ago"] = 300 })));
        var earnings = EarningsDataMode.GetInstance();
        const string page = "UIWalletEarnings(Clone)/Bg/";
        Pages.ShowPage("UIWalletEarnings");
        Game.Until(() => Game.Node(page + "Earnings/Content") != null);
        var list = Game.Node(page + "Earnings/Content").GetComponent<EarningsInfinityList>();
        // There are 63 rows: 62 from today (the 60 seeded plus two the store already held) and one
        // earlier row.
        Game.Until(() => list.GetDataProvider()?.Count == 63);
        Assert.Equal(62, earnings.todayEaringList.Count);
        Assert.Equal(62, earnings.totalTodayNum);
        Assert.Equal("2.15", Game.Text(page + "totalMoneyText"));
        // Index 62 is the earlier row, placed after all of today's rows.
        Assert.Equal(500, ((EarningsRecordData)list.GetDataProvider()[62]).money);
        Game.Frames(1);
        // The first cell is a store row, with a coloured plus sign before its amount and today's
        // date.
        Assert.Equal(new[] { "王五", "<color=#FF6B6DFF>+</color>1.20", "1", DateTime.Now.ToString("yyyy-MM-dd") },
            new[] { "NameText", "MoneyText", "gradeText", "dateText" }.Select(t => Game.Text("Earnings/Content/Cell0/" + t)));

        // With no commission today the data mode writes only the page's total, half a second later.
        Game.Click(page + "TopPanel/BtnBack");
        Assert.False(Game.Shown("UIWalletEarnings"));
        // Keeps only the rows whose ago is 172800, so none are from today.
        Game.Server.store.brokerage.RemoveAll(x => x["ago"].ToString() != "172800");
        Pages.ShowPage("UIWalletEarnings");
        Game.Until(() => Game.Text(page + "totalMoneyText") == "0.00" && list.GetDataProvider().Count == 1);

        // Places the wallet lists prefab under the UI root and gives it a frame before use.
        var lists = UnityEngine.Object.Instantiate(AssetBundle.LoadFromFile(Application.dataPath + "/Art/HotPrefab/UserCentre/WalletLists.prefab").mainAsset as GameObject, TTUIRoot.Instance.transform);
        Game.Frames(1);
        // Amounts are in hundredths: 500 shows as +5.00元, -200 as -2.00元 and 35 as +0.35元. userID
        // 0, userID 1 and a grade each pick a different row name.
        lists.GetComponentInChildren<MianSiBanlanceDetailInfinityList>().InitFirstDataProvider(new List<MianSiBanlanceRecord>
        {
            new MianSiBanlanceRecord { userID = 0, changeMoney = 500, time = "09:30" },
            new MianSiBanlanceRecord { userID = 1, changeMoney = -200 },
            new MianSiBanlanceRecord { userID = 10003, grade = 2, changeMoney = 35 },
        });
        lists.GetComponentInChildren<DetailInfinityList>().InitFirstDataProvider(new object[] { 1, 2, 3 });
        Game.Frames(2);
        Assert.Equal(new[] { "领取红包", "+5.00元", "红包结算", "-2.00元", "2级返佣", "+0.35元" },
            new[] { 0, 1, 2 }.SelectMany(i => new[] { Game.Text("MianSi/Viewport/Content/Cell" + i + "/NameText"), Game.Text("MianSi/Viewport/Content/Cell" + i + "/totalMoney") }));
        // Three data items make three active cells.
        Assert.Equal(3, lists.transform.Find("Detail/Viewport/Content").Cast<Transform>().Count(c => c.gameObject.activeSelf));
    }

    [Fact]
    public void ShopTilesBannerAndBuyListThenPurchasesThatTheBillingLeavesUnpaid()
    {
        // A seed's paid order is not taken: orders come only from the pay order address.
        string seed = Path.Combine(Engine.Folder, "paid-order.json");
        // The seed writes a paid order to a file and loads it into the store.
        LoggedIn("10001", s =>
        {
            File.WriteAllText(seed, "{\"payOrders\": [{\"sn\": \"P000001\", \"userId\": 10001, \"money\": 600, \"paid\": true}]}");
            s.payOrders.AddRange(Store.Load(seed).payOrders);
        });
        var log = Engine.CaptureLog();
        Pages.ShowPage("UIShoping");
        const string content = "UIShoping(Clone)/Bg/ContenPanel/Viewport/Content";
        // Waits for the goods row to appear and the loading page to close.
        Game.Until(() => Game.Node(content + "/SubtItem(Clone)") != null && !Game.Shown("UILoading"));
        // Three goods, each name followed by its price.
        Assert.Equal(new[] { "保温杯", "1200积分", "蓝牙耳机", "5800积分", "雨伞", "800积分" }, Game.Node(content).GetComponentsInChildren<Text>().Select(t => t.text));
        Assert.Equal(200, Game.Node(content + "/SubtItem(Clone)/Item0/BgMask/bg").GetComponent<Image>().sprite.texture.width);
        var banner = Game.Node("Activity/ScrollView").GetComponent<PageView>();
        int page = 0;
        banner.OnPageChanged = i => page = i;
        // The banner must reach its second page with every image loaded.
        Game.Until(() => page == 1 && Game.Node("Activity/ScrollView/Viewport/Content").GetComponentsInChildren<Image>().All(i => i.sprite != null));
        Game.Click(content + "/SubtItem(Clone)/Item0/BgMask/bg");
        // Clicking a goods tile only logs that its info page is missing.
        Assert.Contains(log, l => l.text == "没有页面：UIShopingInfo");

        // Shown again, the goods list is back at its start and the banner keeps its page.
        var goods = Game.Node(content).GetComponent<RectTransform>();
        var ads = Game.Node("Activity/ScrollView/Viewport/Content").GetComponent<RectTransform>();
        Pointer.Drag(Game.Node("UIShoping(Clone)/Bg/ContenPanel"), 0, 200);
        Game.Frames(1);
        Vector2 adsAt = ads.anchoredPosition;
        // The banner has already moved off its first page, and the drag has scrolled the goods
        // list up.
        Assert.True(adsAt.x < 0);
        Assert.True(goods.anchoredPosition.y > 100);
        // Showing the page again resets the goods scroll to 0 and leaves the banner where it was.
        Pages.ShowPage("UIShoping");
        Assert.Equal(0, goods.anchoredPosition.y);
        Assert.Equal(adsAt, ads.anchoredPosition);

        Pages.ShowPage("UIBuyInfo");
        Game.Until(() => Game.Node("Content/Item(Clone)") != null);
        Game.Click("Item(Clone)/Image/AddBtn");
        Game.Click("Item(Clone)/Image/AddBtn");
        // An item starts at 1, so two adds make 3, and three removes take it off the list.
        Assert.Equal("3", Game.Text("Item(Clone)/Image/Text"));
        for (int i = 0; i < 3; i++) Game.Click("Item(Clone)/Image/MinusBtn");
        Assert.Null(Game.Node("Content/Item(Clone)"));
        Game.Click("Content/Dir/Button");
        Game.Until(() => Game.Node("UIDir(Clone)/Bg/Dir/Button") != null);
        // The address page opens without its province list.
        Assert.Null(Game.Node("UIDir(Clone)/Bg/ProvinceScrollView"));

        // consumeNum becomes money times 100, so 6 makes an order of 600, opened as an H5 pay page
        // for order P000001.
        PayManager.Instance.BuyGoodInfo(new GoodInfo { consumeNum = "6", buyGoods = "保温杯" });
        Game.Until(() => Player.OpenedUrls.Count > 0);
        Assert.Equal("http://127.0.0.1:" + Game.Server.WebPort + "/pay/h5?order_sn=P000001", Player.OpenedUrls.Last());
        // Channel 0 pays through an AndroidJavaObject RequestPay call, with total_fee 1800 for a
        // consumeNum of 18.
        PayManager.Instance.and_buy_channel = 0;
        PayManager.Instance.BuyGoodInfo(new GoodInfo { consumeNum = "18", buyGoods = "蓝牙耳机" });
        Game.Until(() => AndroidJavaObject.Calls.Any(c => c.Contains("RequestPay")));
        string pay = AndroidJavaObject.Calls.Last(c => c.Contains("RequestPay"));
        Assert.Contains("\"total_fee\":\"1800\"", pay);
        Assert.Contains("\"order_sn\":\"P000002\"", pay);
        // Both orders are still unpaid here, and the seeded paid order is not among them.
        Assert.Equal(new[] { (10001, 600L, "Order", false), (10001, 1800L, "Order_15173", false) }, Game.Server.store.payOrders.Select(o => (o.userId, o.money, o.action, o.paid)));
        // The pay callback with "0" logs success.
        GameObject.Find("GameManager").SendMessage("WeiXinPayBack", "0", SendMessageOptions.RequireReceiver);
        Assert.Contains(log, l => l.text == "支付成功...");
    }
}
