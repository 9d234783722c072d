using System.Linq;
using System.Reflection;
using MelneTia.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The game hall, group sessions, the group red-packet chat, sending packets, detail pages and the lucky dial (J7 to J12, J22).</summary>
public class GroupGameTests
{
    /// <summary>Stands for UIPayPwdPanel, which is not this code's: keeps the payment handed to it.</summary>
    class PayPanel : TTUIPage { public PayPanel() : base(UIType.PopUp, UIMode.DoNothing, UICollider.None) { } }

    static TTUIPageManager Pages => TTUIPageManager.GetInstance();
    static PayInfoData Paid => (PayInfoData)Pages.GetAllPages()["UIPayPwdPanel"].Data;

    /// <summary>
    /// Logs in and opens the game hall, returning once the first game tile's open button is drawn.
    /// </summary>
    static void InHall(string id = "10001", System.Action<StandIn.Store> seed = null)
    {
        // Account 10003 is the one seeded with password "abc123"; every other id logs in with
        // "123456".
        Game.LogIn(id, id == "10003" ? "abc123" : "123456", seed);
        Game.Click("Bg/BtnGame");
        Game.Until(() => Game.Node("SubtItem0/Bg/ButOpen") != null);
    }

    /// <summary>
    /// Starts afresh and enters the session shown by the given cell of the session list, as the
    /// given account, after an optional change to the seed data.
    /// </summary>
    internal static void InSession(string id = "10001", string cell = "Cell0", System.Action<StandIn.Store> seed = null)
    {
        InHall(id, seed);
        Game.Click("SubtItem0/Bg/ButOpen");
        // The session list fills from a network reply, so the cell is awaited before it is
        // clicked.
        Game.Until(() => Game.Node("UIGameCircle(Clone)/Bg/ScrollView/Viewport/Content/" + cell) != null);
        Game.Click("UIGameCircle(Clone)/Bg/ScrollView/Viewport/Content/" + cell);
        Game.Until(() => Game.Shown("UIChatGame") && !Game.Shown("UILoading"));
        Pages.GetAllPages()["UIPayPwdPanel"] = new PayPanel();
    }

    /// <summary>
    /// The drawn red-packet bubble of a chat message, looked up by its message id.
    /// </summary>
    static RedPacketField Bubble(string msgId)
    {
        var cell = ChatGameInfinityList.Instance.GetActiveItemCell(msgId);
        // A cell holds two bubble layouts and shows only one of them; the active one is returned.
        return cell.selfField.gameObject.activeSelf ? cell.selfField : cell.otherField;
    }
    /// <summary>
    /// Texts of the claim rows listed under a bubble, in drawn order.
    /// </summary>
    static string[] Rows(RedPacketField f) => f.scrollPanel.GetComponentsInChildren<Text>().Select(t => t.text).ToArray();
    /// <summary>
    /// The newest floating tip, or null when none is floating.
    /// </summary>
    static string Tip() => Game.Tips().LastOrDefault();

    [Fact]
    public void HallShowsBannersKeepsFiveWinnersAndOpensRulesOrTips()
    {
        InHall();
        Game.Until(() => Game.Node("ActivityPanel/ScrollView/Viewport/Content/ImageItem(Clone)") != null);
        var ads = Game.Node("ActivityPanel/ScrollView/Viewport/Content").GetComponent<RectTransform>();
        // The banner strip is expected to hold three images.
        Assert.Equal(3, ads.childCount);
        Player.Run(7.5f);
        // After 7.5 seconds the banner strip has moved on two steps of 750 to -1500, and a 400
        // drag to the right takes it back one step to -750.
        Assert.Equal(-1500, ads.anchoredPosition.x, 1);
        UnityEngine.EventSystems.Pointer.Drag(Game.Node("ActivityPanel/ScrollView"), 400, 0);
        Player.Run(0.5f);
        Assert.Equal(-750, ads.anchoredPosition.x, 1);
        // Six prize notices and one thunder notice make seven in all; the hall keeps five, so the
        // first two are dropped, leaving player 3 first and the thunder notice last.
        for (int i = 1; i <= 6; i++) Game.Server.Command("prize [\"玩家" + i + "\",1000,[3],5,200,1700000000]");
        Game.Server.Command("thunder [\"p1002\",\"王五\",3,888,1700000000,501]");
        // The hall's kept notices live in a private list on the UIGame page, so they are read by
        // reflection from the page instance.
        var kept = (System.Collections.Generic.List<string>)typeof(UIGame).GetField("noticLis", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Pages.GetAllPages()["UIGame"]);
        // 888 fen shows as 8.88 yuan, the same fen-to-yuan scaling that turns 1000 into 10.00 in
        // the prize notice.
        Game.Until(() => kept.Count == 5 && kept[4].Contains("3雷:8.88元"));
        // The notice bar still shows the first prize notice it received, even though that notice
        // is no longer kept.
        Assert.StartsWith("恭喜玩家：玩家1 10.00-3 中奖", Game.Text("NoticePanel/Text"));
        Assert.Contains("恭喜玩家：玩家3 ", kept[0]);

        // The second game tile is not open yet and answers only with a tip.
        Game.Click("SubtItem1/Bg/ButOpen");
        Assert.Equal("暂未开放，敬请期待！", Tip());
        Game.Click("SubtItem0/Bg/BtnRuler");
        Game.Until(() => Game.Node("fanyongGrid/fanyongText6") != null);
        // The rules page of the first game fills a rebate grid; its second entry is expected to
        // read 12%.
        Assert.Equal("12%", Game.Text("fanyongGrid/fanyongText1"));
    }

    [Fact]
    public void GroupGameListsEnabledSessionsByIdAndEnteringOneShowsItsPackets()
    {
        // With no groups seeded, opening the game list is refused with a tip.
        InHall(seed: s => s.groups.Clear());
        Game.Click("SubtItem0/Bg/ButOpen");
        Game.Until(() => Tip() == "你不在游戏群中，无法访问！");

        InSession(cell: "Cell1");
        Assert.Equal("高手场次 - <color=#FF0000>禁抢</color>", Game.Text("gameName"));
        // Both sessions are listed, ordered by id, with the disabled one marked as closed to
        // grabs.
        Assert.Equal(new[] { "新手场次", "高手场次 - <color=#FF0000>禁抢</color>" }, Object.FindObjectsOfType<CrowdItemCell>().Where(c => c.gameObject.activeInHierarchy).OrderBy(c => c.data.id).Select(c => c.CrowdName.text));
        // The second session is expected to start with no chat messages and to show no
        // welfare-packet button.
        Assert.Empty(ChatGameDataMode.GetInstance().GetCurrentChatMsgNotifyList());
        Assert.Null(Game.Node("BtnRedPkFuLi"));

        Game.Click("UIChatGame(Clone)/Bg/TopPanel/BtnBack");
        // Leaving the chat clears the selected session.
        Assert.Null(GroupDataMode.GetInstance().selectGroupPlayInfo);
        Game.Click("SubtItem0/Bg/ButOpen");
        Game.Until(() => Game.Node("UIGameCircle(Clone)/Bg/ScrollView/Viewport/Content/Cell0") != null);
        Game.Click("UIGameCircle(Clone)/Bg/ScrollView/Viewport/Content/Cell0");
        // The first session is expected to load four chat messages.
        Game.Until(() => Game.Shown("UIChatGame") && ChatGameDataMode.GetInstance().GetCurrentChatMsgNotifyList().Count == 4);
        Assert.Equal("新手", Game.Text("gameName"));
        Assert.StartsWith("欢迎来到扫雷一群", Game.Text("broadText"));
    }

    [Fact]
    public void GroupChatShowsStatesClaimsAndPushedClaimsAndPackets()
    {
        InSession();
        Game.Until(() => ChatGameInfinityList.Instance.GetActiveItemCell("p1004") != null);
        var view = Game.Node("UIChatGame(Clone)/Bg/ContentPanel").transform;
        // The newest message, p1004, is scrolled into view once the chat opens.
        Assert.True(Game.InView(ChatGameInfinityList.Instance.GetActiveItemCell("p1004").transform, view));
        Assert.True(Bubble("p1002").img_graped.gameObject.activeSelf);
        Assert.True(Bubble("p1004").img_graped.gameObject.activeSelf);
        Assert.True(Bubble("p1003").img_normal.gameObject.activeSelf);
        // p1002 lists eight claims, and its last row is the claim by player 10009.
        Assert.Equal(8, Rows(Bubble("p1002")).Length);
        Assert.Equal("玩家10009抢到3.13元", Rows(Bubble("p1002")).Last());
        var rows = Bubble("p1002").scrollPanel.Cast<Transform>().Where(t => t.gameObject.activeSelf).ToArray();
        // The packet button and each claim row below it are expected at least 10 units apart.
        Stacked(10, new[] { Bubble("p1002").BtnRedPacket.transform }.Concat(rows).ToArray());
        // The last claim row stays inside its cell.
        Assert.True(Game.Bottom(rows.Last()) >= Game.Bottom(ChatGameInfinityList.Instance.GetActiveItemCell("p1002").transform));

        Pointer(Bubble("p1002").BtnScrollPanel);
        Game.Until(() => Game.Node("QiangPanel/Viewport/Content/Cell0") != null);
        // Opening p1002's claims shows the summary of nine packets of 20.00 yuan and the amount
        // this user got; only the first claim row is marked as the best luck.
        Assert.Equal("9个红包20.00元,11秒被抢光", Game.Text("qiangShowText"));
        Assert.Equal("2.23", Game.Text("TopPanel/getMoneyText"));
        Assert.True(Game.Node("QiangPanel/Viewport/Content/Cell0/BestLuck") != null);
        Assert.Null(Game.Node("QiangPanel/Viewport/Content/Cell1/BestLuck"));
        ClaimsScrollToTheEnd("免死");
        SpringsBack("UIGetRedPacketMoney");
        Game.Click("UIGetRedPacketMoney(Clone)/Bg/TopPanel/BtnBack");

        // A claim pushed by the server adds a third row to p1003's bubble without a reload.
        Game.Server.Command("claim p1003 10004");
        Game.Until(() => Rows(Bubble("p1003")).Length == 3);
        Assert.StartsWith("玩家10004抢到", Rows(Bubble("p1003"))[2]);
        var chat = ChatGameDataMode.GetInstance().GetCurrentChatMsgNotifyList();
        // Two packets are pushed, but only one is expected to join this chat, taking it from four
        // messages to five; p1006 shows 2000 fen as 20.00 and the mine 4.
        Game.Server.Command("packet 10002 2000 7 4 2");
        Game.Server.Command("packet 10002 2000 7 4 1");
        Game.Until(() => chat.Count == 5 && ChatGameInfinityList.Instance.GetActiveItemCell("p1006") != null);
        Assert.Equal("20.00 - 4", Bubble("p1006").showText.text);
        // A claim by the logged-in user is expected to raise the logged-in balance above 100000
        // fen.
        Game.Server.Command("claim p1006 10001");
        Game.Until(() => LoginDataMode.GetInstance().mLoginResponse.money > 100000);
        // Message ids are padded with '\0' to 20 characters, the way the lookups elsewhere trim
        // them; a message aimed at group 999 is ignored, so the count stays five.
        GroupDataMode.GetInstance().ToCrowdLogonSendChatMsgNotify(new LogonSendChatMsgNotify { msgId = "x1".PadRight(20, '\0').ToCharArray(), senderid = 10002, targettype = 1, targetId = 999 });
        Assert.Equal(5, chat.Count);
        // A type 3 message with sender 0 for group 501 is appended, and its name comes from its
        // JSON content.
        GroupDataMode.GetInstance().ToCrowdLogonSendChatMsgNotify(new LogonSendChatMsgNotify { msgId = "x2".PadRight(20, '\0').ToCharArray(), senderid = 0, targettype = 1, targetId = 501, type = 3, content = "{\"name\":\"系统\",\"money\":1000,\"count\":7,\"mine\":[3]}".ToCharArray() });
        Assert.Equal("系统", chat.Last().name);
        var list = ChatGameInfinityList.Instance;
        // A long drag down reaches the oldest message, p1001, and settling lets the list come to
        // rest before its position is measured.
        UnityEngine.EventSystems.Pointer.Drag(view.gameObject, 0, -3000);
        Game.Until(() => list.GetActiveItemCell("p1001") != null);
        Game.Settle();
        // The first cell rests 20 units below the view's top.
        Assert.Equal(Game.Top(view) - 20, Game.Top(list.GetActiveItemCell("p1001").transform), 1);
        Assert.Empty(Rows(Bubble("p1001")));
        // With no claim rows, the bubble ends at its packet button.
        Assert.Equal(Game.Bottom(Bubble("p1001").BtnRedPacket.transform), Game.Bottom(list.GetActiveItemCell("p1001").transform), 1);
        Pointer(Bubble("p1001").BtnScrollPanel);
        Game.Until(() => Game.Shown("UIGetRedPacketMoney"));
        // p1001's detail reads one of seven claimed and shows no amount of the user's own.
        Assert.Equal("已领取1/7", Game.Text("qiangShowText"));
        Assert.Null(Game.Node("TopPanel/getMoneyText"));
        Game.Click("UIGetRedPacketMoney(Clone)/Bg/TopPanel/BtnBack");


        Game.Click("BtnBalance");
        Game.Until(() => Game.Node("UIAccountMoney(Clone)/Bg/TopPanel/moneyText") != null);
        // The balance page shows the server's stored money for 10001, in the same fen-to-yuan
        // form, and a score of 0.
        Assert.Equal("账户余额:" + CommonTool.ShowMoneyFenToYuan(Game.Server.store.User(10001).money) + "元，账户积分:0分", Game.Text("UIAccountMoney(Clone)/Bg/TopPanel/moneyText"));
        Game.Click("UIAccountMoney(Clone)/Bg/TopPanel/BtnBack");
        Game.Click("BtnKefu");
        // The customer-service button opens a web page whose address carries the user's id.
        Assert.Contains("oid=10001", Player.OpenedUrls.Last());
        Game.Click("UIChatGame(Clone)/Bg/TopPanel/BtnBack");
        // Leaving the chat does not return to the session list.
        Assert.False(Game.Shown("UIGameCircle"));
    }

    /// <summary>Each node lies at least gap below the one before it.</summary>
    static void Stacked(float gap, params Transform[] nodes)
    {
        // Half a unit of slack allows for rounding in layout positions.
        for (int i = 1; i < nodes.Length; i++) Assert.True(Game.Top(nodes[i]) <= Game.Bottom(nodes[i - 1]) - gap + 0.5f, nodes[i].name + " overlaps " + nodes[i - 1].name);
    }

    /// <summary>A detail page's panels stack from the top, and its outer content, no taller than its view, springs back to the top after a drag.</summary>
    static void SpringsBack(string page)
    {
        // Panels a page lacks are skipped, since Find returns null for them.
        var content = Game.Node(page + "(Clone)/Bg/ScrollPanel/Viewport/Content").GetComponent<RectTransform>();
        Stacked(0, new[] { "TopPanel", "RecordPanel/QiangTitleBg", "RecordPanel/QiangPanel", "RecordPanel/BtnRecord" }.Select(n => content.Find(n)).Where(t => t != null).ToArray());
        UnityEngine.EventSystems.Pointer.Drag(content.Find("TopPanel").gameObject, 0, 100);
        Game.Frames(10);
        // Ten frames after an upward drag of 100, the content is back at its top.
        Assert.Equal(0, content.anchoredPosition.y, 1);
    }

    /// <summary>A detail page's claim list starts at its view's top, and a drag to its end brings the claim that shows last, its last row, wholly into view.</summary>
    static void ClaimsScrollToTheEnd(string last)
    {
        // Before scrolling, the first claim row sits at the view's top and the last claim is not
        // yet drawn.
        Game.AtTop("QiangPanel/Viewport/Content/Cell0", "QiangPanel/Viewport");
        Assert.Null(ClaimRow(last));
        Assert.True(UnityEngine.EventSystems.Pointer.Drag(Game.Node("QiangPanel/Viewport/Content/Cell0"), 0, 600));
        // The list draws rows as they come into view, so the last row is awaited and then settled
        // before its bounds are checked.
        Game.Until(() => ClaimRow(last) != null);
        Game.Settle();
        Assert.True(Game.InView(ClaimRow(last), Game.Node("QiangPanel/Viewport").transform));
    }
    /// <summary>
    /// The drawn claim row that shows the text, or null while it is not drawn.
    /// </summary>
    static Transform ClaimRow(string text) => Game.Row("QiangPanel/Viewport/Content", text);

    /// <summary>
    /// Clicks a button, failing when the click reaches nothing, and runs one frame so the click
    /// takes effect.
    /// </summary>
    static void Pointer(Button b) { Assert.True(UnityEngine.EventSystems.Pointer.Click(b.gameObject)); Game.Frames(1); }

    [Fact]
    public void SendingARedPacketChecksAmountPasswordAndMinesThenHandsOverThePayment()
    {
        InSession();
        Game.Click("BtnRedPk");
        Game.Until(() => Game.Node("UISendRedPacket(Clone)/Bg/ContentPanel/BtnSend") != null);
        const string send = "UISendRedPacket(Clone)/Bg/ContentPanel/BtnSend";
        Game.Click(send);
        // An empty amount is refused first, then an amount below the 10 to 500 yuan range.
        Assert.Equal("输入的金额数量有误", Tip());
        Game.Type("MoneyInput/InputField", "5");
        Game.Click(send);
        Assert.Equal("红包发布范围10-500元", Tip());
        Game.Type("MoneyInput/InputField", "");
        Game.Click("BtnMoneyInpt");
        Game.Until(() => Game.Node("KeyPar/Button1") != null);
        // The keypad's Button10 enters the point; the six keys give "12.55", so a third decimal
        // digit is refused.
        foreach (var k in new[] { 1, 2, 10, 5, 5, 5 }) Game.Click("KeyPar/Button" + k);
        Assert.Equal("12.55", Game.Node("MoneyInput/InputField").GetComponent<InputField>().text);
        Game.Click(send);
        // A missing mine count and a count of 11 are each refused with their own tip.
        Assert.Equal("输入的雷数量有误", Tip());
        Game.Type("MineInput/InputField", "11");
        Game.Click(send);
        Assert.Equal("输入的雷数有误", Tip());
        Game.Type("MineInput/InputField", "7");
        Game.Click(send);
        // 12.55 yuan is handed over as 1255 fen, with seven packets and mine 7.
        Assert.Equal((1255, 7, "7"), (Paid.money, Paid.count, Paid.GetShowMines()));
        Game.Type("MoneyInput/InputField", "10.11");
        Game.Click(send);
        // 10.11 is converted to exactly 1011 fen.
        Assert.Equal(1011, Paid.money);

        // The other mode hides the seven-packet panel and picks mines from toggles.
        Game.Click("Toggle1");
        Assert.Null(Game.Node("Red7Panel"));
        Game.Click("MineGroup/tog8");
        Game.Click(send);
        // One mine alone is refused; two to six mines are required.
        Assert.Equal("请设置雷数在2-6个", Tip());
        foreach (int m in new[] { 2, 5, 1, 3, 4, 6 }) Game.Click("MineGroup/tog" + m);
        // After 8, 2, 5, 1, 3 and 4 are on, six mines are picked, so the sixth toggle cannot be
        // turned on.
        Assert.False(Game.Node("MineGroup/tog6").GetComponent<Toggle>().isOn);
        Game.Click(send);
        // This mode hands over nine packets, with the mines listed in ascending order.
        Assert.Equal((9, "1,2,3,4,5,8"), (Paid.count, Paid.GetShowMines()));

        InSession("10003");
        Game.Click("BtnRedPk");
        Game.Until(() => Game.Node("PopupRoot/UIHintPanel/Bg") != null);
        // Account 10003 has no payment password, so opening the send page offers to set one.
        Assert.Equal("还未设置支付密码,是否去设置", Game.HintText());
    }

    [Fact]
    public void WelfarePacketIsTheOwnersWithTheWebLimitsAndACount()
    {
        InSession();
        Game.Click("BtnRedPkFuLi");
        // The range comes from the web reply, so its text is awaited before any input.
        Game.Until(() => Game.Node("MoneyInput/scopeText")?.GetComponent<Text>().text == "红包发布范围10-2000元");
        const string send = "UISendFuLiRedPacket(Clone)/Bg/ContentPanel/BtnSend";
        Game.Type("MoneyInput/InputField", "5");
        Game.Click(send);
        Assert.Equal("红包发布范围10-2000元", Tip());
        Game.Type("MoneyInput/InputField", "50");
        Game.Click(send);
        Assert.Equal("输入的红包个数有误", Tip());
        Game.Type("CountInput/InputField", "500");
        // A count of 500 is cut to 100 as it is typed.
        Assert.Equal("100", Game.Node("CountInput/InputField").GetComponent<InputField>().text);
        Game.Type("CountInput/InputField", "12");
        Game.Click(send);
        // 50 yuan is handed over as 5000 fen in 12 welfare packets.
        Assert.Equal((true, 5000, 12), (Paid.isFuLi, Paid.money, Paid.count));
        Game.Type("MoneyInput/InputField", "10.11");
        Game.Click(send);
        Assert.Equal(1011, Paid.money);

        InSession("10002");
        // Account 10002 sees no welfare button; opening the page directly shows its own range of
        // 30 to 20000 yuan, and sending is refused because the user is not the group owner.
        Assert.Null(Game.Node("BtnRedPkFuLi"));
        Pages.ShowPage("UISendFuLiRedPacket");
        Game.Until(() => Game.Node("MoneyInput/scopeText")?.GetComponent<Text>().text.Length > 0);
        Assert.Equal("红包发布范围30-20000元", Game.Text("MoneyInput/scopeText"));
        Game.Click("UISendFuLiRedPacket(Clone)/Bg/ContentPanel/BtnSend");
        Game.Until(() => Game.Node("PopupRoot/UIHintPanel/Bg") != null);
        Assert.Equal("不是群主没有权限", Game.HintText());
    }

    [Fact]
    public void DetailPagesShowTheClaimsTheirCallersBuild()
    {
        InSession();
        // Message ids are '\0'-padded char arrays, so they are trimmed before they are compared.
        var msg = ChatGameDataMode.GetInstance().GetCurrentChatMsgNotifyList().First(m => new string(m.msgId).TrimEnd('\0') == "p1002");
        Pages.ShowPageByNameAndData("UILuckRedPacketList", msg);
        Game.Until(() => Game.Node("QiangPanel/baseQiangItem(Clone)") != null);
        var rows = Game.Node("RecordPanel/QiangPanel").GetComponentsInChildren<Transform>().Where(t => t.name == "baseQiangItem(Clone)").ToArray();
        Assert.Equal(9, rows.Length);
        // The ninth and last row is the claim marked as exempt.
        Assert.Equal("免死", rows[8].Find("mianSiGet/NameText").GetComponent<Text>().text);
        Assert.True(rows[0].Find("BestLuck").gameObject.activeSelf);
        Assert.Equal("9个红包20.00元,11秒被抢光", Game.Text("UILuckRedPacketList(Clone)/Bg/ScrollPanel/Viewport/Content/RecordPanel/QiangTitleBg/qiangShowText"));
        var content = Game.Node("UILuckRedPacketList(Clone)/Bg/ScrollPanel/Viewport/Content").GetComponent<RectTransform>();
        UnityEngine.EventSystems.Pointer.Drag(content.Find("TopPanel").gameObject, 0, 600);
        Game.Frames(30);
        // A 600 drag past the end leaves the content at its lowest stop, which is its height less
        // 1200.
        Assert.Equal(content.rect.height - 1200, content.anchoredPosition.y, 1);
        Game.Click("UILuckRedPacketList(Clone)/Bg/TopPanel/BtnBack");

        var bag = new BagDetailRobRecord { redmoney = 5000, redData = new BagDetailRobRecord.RedData { isSendRed = true, fuLiRed = true, count = 10, changeMoney = 5000, time = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") } };
        // The claims for p1003 are read from the server's web detail address and keyed by user id,
        // so a repeated user keeps only their last claim.
        var list = LitJson.JsonMapper.ToObject(new System.Net.Http.HttpClient().GetStringAsync(Framework.AppConst.GetRedBagDetail(10001, "p1003")).Result)["data"]["list"];
        for (int i = 0; i < list.Count; i++) { var r = new LuckyMoneyRecord(); r.InitBagDetail(list[i]); bag.userGetRecords[r.userId] = r; }
        // Four added claims of 100 to 400 fen raise the header to six of ten claimed, and the
        // 400-fen claim is the one that shows as "4.00元".
        for (int i = 1; i <= 4; i++) bag.userGetRecords[20000 + i] = new LuckyMoneyRecord { userId = 20000 + i, money = 100 * i, getTime = 5 - i };
        Pages.ShowPageByNameAndData("UIRedPacketDetail", bag);
        Game.Until(() => Game.Node("UIRedPacketDetail(Clone)/Bg/ScrollPanel/Viewport/Content/RecordPanel/QiangPanel/Viewport/Content/Cell1") != null);
        Assert.Equal("张三的红包", Game.Text("UIRedPacketDetail(Clone)/Bg/ScrollPanel/Viewport/Content/TopPanel/nameText"));
        Assert.Equal("已领取6/10", Game.Text("UIRedPacketDetail(Clone)/Bg/ScrollPanel/Viewport/Content/RecordPanel/QiangTitleBg/qiangShowText"));
        // A sent packet's detail shows no amount of the user's own.
        Assert.Null(Game.Node("UIRedPacketDetail(Clone)/Bg/ScrollPanel/Viewport/Content/TopPanel/getMoneyText"));
        ClaimsScrollToTheEnd("4.00元");
        SpringsBack("UIRedPacketDetail");
    }

    [Fact]
    public void LuckyDialSpinsToTheDrawnPrizeAndRefusesFewerThanTenPrizes()
    {
        InSession();
        Game.Click("BtnZhuan");
        // Opening the dial waits for both the remaining-draws text and the drawn winners list,
        // since they arrive separately.
        Game.Until(() => Game.Node("Concent/RemainText")?.GetComponent<Text>().text == "剩余抽奖次数：2次" && Game.Node("Viewport/Content/Item(Clone)") != null);
        // The tenth prize reads 100 yuan; only some prizes have an image.
        Assert.Equal("100元", Game.Text("Luck/Bg/Item9/InfoText"));
        Assert.True(Game.Node("Luck/Bg/Item3/InfoImg") != null);
        Assert.Null(Game.Node("Luck/Bg/Item4/InfoImg"));
        Game.Click("Luck/bg2");
        Game.Until(() => Game.Node("PopupRoot/UIHintPanel/Bg") != null, 15);
        string prize = Game.HintText();
        // The hint names the prize the server recorded for this draw, and the remaining draws fall
        // from two to one.
        Assert.Equal(Game.Server.store.luckRecords[0]["prize"].ToString(), prize);
        Assert.NotEqual(0f, Game.Node("Luck/Bg").transform.localEulerAngles.z + Game.Server.store.luckItems.FindIndex(x => x["name"].ToString() == prize));
        Game.Until(() => Game.Text("Concent/RemainText") == "剩余抽奖次数：1次");
        // The winners list then holds the draw under the user's name.
        Assert.Contains(Game.Node("Viewport/Content").GetComponentsInChildren<LuckDialItem>(), i => i.nameText.text == "张三" && i.money.text == prize);

        // With one prize fewer than the seed, the dial is refused and closes once the hint is
        // confirmed.
        InSession(seed: s => s.luckItems.RemoveAt(0));
        Game.Click("BtnZhuan");
        Game.Until(() => Game.Node("PopupRoot/UIHintPanel/Bg") != null);
        Assert.Equal("奖品信息有误", Game.HintText());
        Game.Click("PopupRoot/UIHintPanel/Bg/bg/SureSingleBtn");
        Assert.False(Game.Shown("UILuckDial"));

        // A failed prize-info reply shows a hint and leaves no loading page behind.
        InSession(seed: s => s.downloads["/api/luckdraw/info"] = "{\"status\":1,\"msg\":\"没有奖品\"}");
        Game.Click("BtnZhuan");
        Game.Until(() => Game.Node("PopupRoot/UIHintPanel/Bg") != null);
        Assert.False(Game.Shown("UILoading"));
    }

    [Fact]
    public void DetailPagesFillTheHeaderOfAPacketWithNoCachedClaimsOrOfAMessageWithNoPacket()
    {
        InSession();
        var chat = ChatGameDataMode.GetInstance().GetCurrentChatMsgNotifyList();
        LogonSendChatMsgNotify Msg(string id) => chat.First(m => new string(m.msgId).TrimEnd('\0') == id);
        var face = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
        // A face cached for user 10003 is expected on p1002's header.
        PlayerDataMode.GetInstance().AddCacheHeadSprite(10003, face, null);
        Pages.ShowPageByNameAndData("UILuckRedPacketList", Msg("p1002"));
        Game.Until(() => Game.Node("UILuckRedPacketList(Clone)/Bg/ScrollPanel/Viewport/Content/TopPanel/HeadIcon/Img") != null);
        var head = Game.Node("UILuckRedPacketList(Clone)/Bg/ScrollPanel/Viewport/Content/TopPanel/HeadIcon/Img").GetComponent<CircleImage>();
        Assert.Same(face, head.overrideSprite);
        // With p1001's cached claim reply removed, the header reads none of seven claimed and no
        // longer shows the cached face.
        ChatGameDataMode.GetInstance().getLuckyMoneyRespDict.Remove("p1001");
        Pages.ShowPageByNameAndData("UILuckRedPacketList", Msg("p1001"));
        Assert.Equal("已领取0/7", Game.Text("UILuckRedPacketList(Clone)/Bg/ScrollPanel/Viewport/Content/RecordPanel/QiangTitleBg/qiangShowText"));
        Assert.NotSame(face, head.overrideSprite);

        // A message with no packet still names its sender and reads none of none claimed.
        Pages.ShowPageByNameAndData("UIGetRedPacketMoney", new LogonSendChatMsgNotify { name = "李四", senderid = 10002 });
        Game.Until(() => Game.Node("UIGetRedPacketMoney(Clone)/Bg/ScrollPanel/Viewport/Content/TopPanel/nameText") != null);
        Assert.Equal("李四的红包", Game.Text("UIGetRedPacketMoney(Clone)/Bg/ScrollPanel/Viewport/Content/TopPanel/nameText"));
        Assert.Equal("已领取0/0", Game.Text("UIGetRedPacketMoney(Clone)/Bg/ScrollPanel/Viewport/Content/RecordPanel/QiangTitleBg/qiangShowText"));
    }
}
