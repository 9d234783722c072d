/*
 * Checks single UI pages shown through TTUIPageManager under TTUIRoot: message-reminder toggles
 * kept in PlayerPrefs, the digit keyboard, the province and city picker, the hint and tip panels,
 * the tips-code page, the loading spinner, the page registry, Lua file loading through HotFixLua,
 * and event dispatch. Each test restarts the engine. Show opens a page and runs one frame so its
 * setup has finished, and Click asserts that the pointer click landed before the test moves on.
 */
using System;
using System.IO;
using System.Linq;
using Framework;
using MelneTia.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class PageTests
{
    static TTUIPageManager Pages => TTUIPageManager.GetInstance();
    static void Show(string page, object data = null)
    {
        // Pages with data go through ShowPageByNameAndData and the rest through ShowPage. The
        // following frame is needed before the page's objects can be found.
        if (data == null) Pages.ShowPage(page); else Pages.ShowPageByNameAndData(page, data);
        Player.Frame();
    }
    /// <summary>
    /// Paths are relative to the UI root and start at a layer such as FixedRoot or PopupRoot. Find
    /// returns null for a missing path, and reading .gameObject from that null then throws.
    /// </summary>
    static GameObject Node(string path) => TTUIRoot.Instance.transform.Find(path).gameObject;
    static T Get<T>(string path) => Node(path).GetComponent<T>();
    /// <summary>
    /// Lists the texts of the active Text components under a node, the node's own included, in
    /// hierarchy order.
    /// </summary>
    static string[] Texts(string path) =>
        Node(path).GetComponentsInChildren<Text>().Select(t => t.text).ToArray();
    static void Click(string path) => Assert.True(Pointer.Click(Node(path)));
    /// <summary>
    /// Clicks the first Text under the node whose text matches exactly; First throws if none
    /// matches.
    /// </summary>
    static void ClickText(string path, string text) =>
        Assert.True(Pointer.Click(Node(path).GetComponentsInChildren<Text>().First(t => t.text == text).gameObject));

    [Fact]
    public void NewMsgReminderSavesTheTogglesAndReadsThemBackOnTheNextStart()
    {
        Engine.Start();
        PlayerPrefs.DeleteKey("MsgReminder");
        const string content = "FixedRoot/UINewMsgReminder(Clone)/Bg/Record/ScrollPanel/Viewport/Content/";
        Show("UINewMsgReminder");
        Click(content + "TogVoice");
        Click(content + "TogIsReceiveMsg");
        // One character per toggle is saved. After turning off voice and message receipt the
        // string is "0101", and turning receipt back on changes only the first character, giving
        // "1101".
        Assert.Equal("0101", PlayerPrefs.GetString("MsgReminder"));
        // While receipt is off, the toggles that depend on it are hidden.
        Assert.False(Node(content + "TogShake").activeSelf);

        // The second start reads the saved string back into the toggles.
        Engine.Start();
        Show("UINewMsgReminder");
        Assert.False(Get<Toggle>(content + "TogIsReceiveMsg").isOn);
        Assert.False(Get<Toggle>(content + "TogVoice").isOn);
        Assert.True(Get<Toggle>(content + "TogShake").isOn);
        Assert.False(Node(content + "TogMsgParticulars").activeSelf);
        Click(content + "TogIsReceiveMsg");
        Assert.Equal("1101", PlayerPrefs.GetString("MsgReminder"));
        Assert.True(Node(content + "TogVoice").activeSelf);
    }

    [Fact]
    public void DigitKeyboardTypesIntoTheFieldGivenAsData()
    {
        Engine.Start();
        Show("UIChangePhone");
        var field = Get<InputField>("FixedRoot/UIChangePhone(Clone)/Bg/InputFieldAuthCode");
        // The keyboard gets the input field as data and selects that field.
        Show("UIDigitKeyboard", field);
        const string keys = "FixedRoot/UIDigitKeyboard(Clone)/Bg/FillDigitPanel/";
        Assert.Equal("请输入验证码", Get<Text>(keys + "topImg/TipText").text);
        Assert.Same(field.gameObject, EventSystem.current.currentSelectedGameObject);
        Click(keys + "KeyCode/KeyPar/Button11");
        foreach (var k in new[] { 4, 2, 10, 7, 11, 5 }) Click(keys + "KeyCode/KeyPar/Button" + k);
        Assert.Equal("42.5", field.text);
        // The top text button closes the keyboard page.
        Click(keys + "topImg/BtnText");
        Assert.False(Pages.IsActive("UIDigitKeyboard"));
    }

    [Fact]
    public void AddressPickerShowsTheProvincesThenTheirCities()
    {
        Engine.Start();
        const string bg = "PopupRoot/UIDir(Clone)/Bg/";
        // OnlyShowDir hides the province list once a province is picked and closes the picker once
        // a city is picked.
        Show("UIDir", EnumManager.DirType.OnlyShowDir);
        Assert.Equal(new[] { "湖北省", "广东省", "北京市" }, Texts(bg + "ProvinceScrollView/Viewport/Content"));
        ClickText(bg + "ProvinceScrollView", "广东省");
        Assert.False(Node(bg + "ProvinceScrollView").activeSelf);
        Assert.Equal(new[] { "广州市", "深圳市", "珠海市", "佛山市" }, Texts(bg + "CityScrollView/Viewport/Content"));
        ClickText(bg + "CityScrollView", "深圳市");
        Assert.False(Pages.IsActive("UIDir"));

        // Shown for the whole buy page: lists hidden until the address button; pooled city rows.
        Show("UIDir", EnumManager.DirType.ShowAll);
        Assert.False(Node(bg + "ProvinceScrollView").activeSelf);
        Click(bg + "Dir/Button");
        Assert.Equal(3, Texts(bg + "ProvinceScrollView/Viewport/Content").Length);
        ClickText(bg + "ProvinceScrollView", "北京市");
        Assert.Equal(new[] { "北京市" }, Texts(bg + "CityScrollView/Viewport/Content"));
        ClickText(bg + "CityScrollView", "北京市");
        // Under ShowAll the picker stays open after a city is picked, and only the city list
        // closes.
        Assert.True(Pages.IsActive("UIDir"));
        Assert.False(Node(bg + "CityScrollView").activeSelf);

        // Shown with no Data: a city closes the city list alone, as for the buy page.
        Click(bg + "Top/CancelBtn");
        Show("UIDir");
        Click(bg + "Dir/Button");
        ClickText(bg + "ProvinceScrollView", "北京市");
        ClickText(bg + "CityScrollView", "北京市");
        Assert.True(Pages.IsActive("UIDir"));
    }

    [Fact]
    public void HintPanelShowsTheButtonsOfItsTypeAndRunsTheMatchingCallback()
    {
        Engine.Start();
        var hint = UIHintPanel.Instance;
        string called = "";
        // The cancel callback is passed before the sure callback.
        hint.ShowBox(HintType.Hint_YesAndNo, "离开本群？", () => called += "cancel", () => called += "sure");
        // Asked for before the first box has had a frame, this box is expected to be dropped, so
        // the first box's text and two buttons are what show.
        hint.ShowBox(HintType.Hint_Yes, "dropped while loading");
        Player.Frame();
        const string bg = "PopupRoot/UIHintPanel/Bg/bg/";
        Assert.True(Node(bg + "CancelBtn").activeSelf && Node(bg + "SureBtn").activeSelf);
        Assert.False(Node(bg + "SureSingleBtn").activeSelf);
        Assert.Equal("离开本群？", Get<Text>(bg + "contentText").text);
        Click(bg + "SureBtn");
        Assert.Equal("sure", called);
        Assert.False(Node("PopupRoot/UIHintPanel").activeSelf);

        // Hint_Yes shows only the single sure button.
        hint.ShowBox(HintType.Hint_Yes, "该场次已经关闭");
        Assert.True(Node(bg + "SureSingleBtn").activeSelf);
        Assert.False(Node(bg + "CancelBtn").activeSelf);
        Click(bg + "SureSingleBtn");
        Assert.False(Node("PopupRoot/UIHintPanel").activeSelf);

        // Sixty repeats make the content long enough to grow the box past 300 high. The title
        // shows its default text, and the single button takes the given label.
        hint.ShowTitle(HintType.Hint_Yes, string.Concat(Enumerable.Repeat("很长的提示", 60)), null, () => called += "+", "", "知道了");
        Assert.Equal("提示", Get<Text>(bg + "titleText").text);
        Assert.Equal("知道了", Get<Text>(bg + "SureSingleBtn").text);
        Assert.True(Get<RectTransform>(bg).sizeDelta.y > 300);
        Click(bg + "SureSingleBtn");
        // The callback appends to the earlier "sure", giving "sure+".
        Assert.Equal("sure+", called);

        // A flying tip shows one frame later and is gone after 1.6 seconds.
        UIBoxPanel.Instance.ShowTip("验证码已发出", FlyType.Fly_Down2Up);
        Player.Frame();
        Assert.Equal(new[] { "验证码已发出" }, Texts("PopupRoot/UIBoxPanel"));
        Player.Run(1.6f);
        Assert.Empty(Texts("PopupRoot/UIBoxPanel"));
    }

    [Fact]
    public void HintPanelShowsATitledBoxFirstAndABoxOpenedFromACallback()
    {
        Engine.Start();
        var hint = UIHintPanel.Instance;
        const string bg = "PopupRoot/UIHintPanel/Bg/bg/";
        // The sure callback opens a new box, which must show even though it is requested while the
        // titled box is closing.
        hint.ShowTitle(HintType.Hint_YesAndNo, "今晚八点福利包", null, () => hint.ShowBox(HintType.Hint_Yes, "已领取"), "", "", "群公告");
        Player.Frame();
        Assert.Equal("群公告", Get<Text>(bg + "titleText").text);
        Click(bg + "SureBtn");
        Assert.True(Node("PopupRoot/UIHintPanel").activeSelf);
        Assert.Equal("已领取", Get<Text>(bg + "contentText").text);
    }

    [Fact]
    public void DisplayTipsActsByItsTipsCode()
    {
        Engine.Start();
        var tips = UIDisplayTips.GetTipsCode();
        const string root = "PopupRoot/UIDisplayTips(Clone)/";
        // Codes are entries of the table GetTipsCode returns, and each one acts differently.
        // tips[9] closes at once. tips[29] shows its text with sure only, and sure opens loading.
        // tips[17] adds a cancel button, and its sure requests quit.
        Show("UIDisplayTips", tips[9]);
        Assert.False(Pages.IsActive("UIDisplayTips"));

        Show("UIDisplayTips", tips[29]);
        Assert.Equal(tips[29], Get<Text>(root + "tipText").text);
        Assert.False(Node(root + "BtnCance").activeSelf);
        Click(root + "BtnSure");
        Player.Frame();
        Assert.False(Pages.IsActive("UIDisplayTips"));
        Assert.True(Pages.IsActive("UILoading"));

        Show("UIDisplayTips", tips[17]);
        Assert.True(Node(root + "BtnCance").activeSelf);
        Click(root + "BtnSure");
        Assert.True(Player.QuitRequested);
    }

    [Fact]
    public void LoadingSpinsAndClosesItselfAfterTenSeconds()
    {
        Engine.Start();
        Show("UILoading");
        var circle = Node("PopupRoot/UILoading(Clone)/Circle").transform;
        Player.Run(0.5f);
        // Within half a second the circle has turned away from 0 degrees.
        Assert.NotEqual(0f, circle.localEulerAngles.z, 1);
        Player.Run(6f);
        // Showing the page again at 6.5 seconds restarts its ten-second timer. It is still active
        // 9 seconds later and closed after 10.5.
        Show("UILoading");
        Player.Run(9f);
        Assert.True(Pages.IsActive("UILoading"));
        Player.Run(1.5f);
        Assert.False(Pages.IsActive("UILoading"));
    }

    [Fact]
    public void PageManagerKnowsPagesByShortNameOnly()
    {
        Engine.Start();
        var log = Engine.CaptureLog();
        // A name that is not a known short page name logs an error and adds no page, so only the
        // two pages shown next are in the registry, in show order.
        Show("UIOpenRedPacket");
        Assert.Contains(log, e => e.type == LogType.Error && e.text.Contains("UIOpenRedPacket"));
        Show("UIGameRuler");
        Show("UILoading");
        Assert.Equal(new[] { "UIGameRuler", "UILoading" }, Pages.GetAllPages().Keys.ToArray());
        // The dictionary lists the pages to keep; every other page is hidden.
        Pages.HideAllUIPage(new System.Collections.Generic.Dictionary<string, string> { { "UILoading", "UILoading" } });
        Assert.False(Pages.IsActive("UIGameRuler"));
        Assert.True(Pages.IsActive("UILoading"));
    }

    [Fact]
    public void HotFixRunsEachListedLuaFileInOrder()
    {
        Engine.Start();
        var log = Engine.CaptureLog();
        string dir = Path.Combine(Engine.Folder, "lua");
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "a.lua"), "fixed = { 'a' }");
        File.WriteAllText(Path.Combine(dir, "b.lua"), "table.insert(fixed, 'b') print(table.concat(fixed, ','))");
        // The file list is comma-separated, and the empty entries from ",," and the trailing comma
        // are skipped. a.lua runs before b.lua, so fixed holds a then b, and DoString returns its
        // length 2 as a long.
        new HotFixLua().SetHotFixLua(Path.Combine(dir, "a.lua") + ",," + Path.Combine(dir, "b.lua") + ",");
        Assert.Contains(("LUA: a,b", LogType.Log), log);
        Assert.Equal(2L, LuaManager.GetInstance().DoString("return #fixed")[0]);
    }

    [Fact]
    public void EventsArriveNextFrameByPriorityAndTrueStopsThem()
    {
        Engine.Start();
        var mgr = EventMgr.Instance;
        string got = "";
        EventDispatcherNode.EventListenerDele low = d => { got += "low" + d.value; return false; };
        // Returns true only for value 2, which stops the event from reaching lower-priority
        // listeners.
        EventDispatcherNode.EventListenerDele high = d => { got += "high"; return (int)d.value == 2; };
        EventDispatcherNode.EventListenerDele once = d => { got += "once"; return false; };
        mgr.AttachListener("test", low);
        // The third argument is the priority, so high runs before low. once is attached with the
        // flag set, so it is removed after its first delivery.
        mgr.AttachListener("test", high, 1, false);
        mgr.AttachListener("test", once, 0, true);
        // Queued events are delivered on the next frame, not at the call.
        mgr.QueueEvent("test", 1);
        Assert.Equal("", got);
        Player.Frame();
        Assert.Equal("highlow1once", got);
        got = "";
        // With value 2, high returns true, so low never runs; once had already been removed after
        // the first event.
        mgr.QueueEventData("test", 2);
        Player.Frame();
        Assert.Equal("high", got);
        mgr.DetachListener("test", high);
        mgr.DetachListener("test", low);
        got = "";
        // Only once is left attached, and it has already been removed, so nothing runs.
        mgr.QueueEvent("test", 3);
        Player.Frame();
        Assert.Equal("", got);
    }
}
