/*
 * Loads widget prefabs and drives each one in turn. The floating button is dragged and clicked,
 * and its snapped position is checked. The banner page view is filled from image addresses the
 * server serves and stepped through time and drags while its dots and scroll position are checked.
 * The status bar's ping check runs against changing reachability, battery and ping answers. Time
 * passes only through Player.Run and frames, and the static device values are set back in a
 * finally block.
 */
using System.Linq;
using MelneTia.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>The floating button, the banner pages and the status bar on their views (J25).</summary>
public class WidgetTests
{
    /// <summary>
    /// Each call makes a new copy of the named prefab.
    /// </summary>
    static GameObject View(string name) =>
        (GameObject)Object.Instantiate(AssetBundle.LoadFromFile(Application.dataPath + "/Art/HotPrefab/Widgets/" + name + ".prefab").mainAsset);

    /// <summary>The status bar page of the larger program, open, on the status bar view.</summary>
    class UISignal : TTUIPage
    {
        /// <summary>
        /// A fixed page that does nothing on show and uses the given view as its gameObject.
        /// </summary>
        public UISignal(GameObject view) : base(UIType.Fixed, UIMode.DoNothing, UICollider.None) { gameObject = view; }
    }

    [Fact]
    public void FloatButtonDragsWithinItsParentSnapsToTheNearestEdgeAndKnowsADoubleClick()
    {
        Engine.Start();
        var button = View("FloatButton").transform.Find("FloatButton").GetComponent<FloatButton>();
        var rect = (RectTransform)button.transform;
        int doubles = 0;
        button.doubleClick = () => doubles++;
        // The default position is at the right edge, at y -500.25.
        button.SetDefaultPos();
        Player.Run(0.3f);
        Assert.Equal(new Vector2(325, -500.25f), rect.anchoredPosition);

        // Moved 600 up, y goes to -500.25 + 600 = 99.75, and the button snaps back to the nearer
        // right edge at x 325.
        Pointer.Drag(button.gameObject, -300, 600);
        Player.Run(0.3f);
        Assert.Equal(new Vector2(325, 99.75f), rect.anchoredPosition);
        // A 2000 drag up stops at the top limit, y 499.75, and the drags count no double click.
        Pointer.Drag(button.gameObject, 0, 2000);
        Player.Run(0.3f);
        Assert.Equal(new Vector2(325, 499.75f), rect.anchoredPosition);
        Assert.Equal(0, doubles);

        // At 325 - 700 = -375 the left edge is nearer, so the button snaps to -325.
        Pointer.Drag(button.gameObject, -700, 0);
        Player.Run(0.3f);
        Assert.Equal(new Vector2(-325, 499.75f), rect.anchoredPosition);
        // Three clicks count as one double click; the third does not pair with the second.
        Pointer.Click(button.gameObject);
        Pointer.Click(button.gameObject);
        Pointer.Click(button.gameObject);
        Assert.Equal(1, doubles);
    }

    [Fact]
    public void PageViewShowsThePagesOfItsAddressesAdvancesAndSnapsToTheNearestPage()
    {
        // The server answers each of the three banner addresses with its own page data.
        Game.Start(seed: s => { for (int i = 1; i <= 3; i++) s.downloads["/download/gameshow/" + i + ".png"] = "page" + i; });
        var banner = View("PageView");
        var view = banner.GetComponent<PageView>();
        var scroll = banner.GetComponent<ScrollRect>();
        var templates = banner.transform.Find("Templates");
        // Builds the address of image i from the gameshow template.
        string Url(int i) => Framework.AppConst.gameshowWeb.Replace("{0}", i + ".png");
        void Init(int n) => view.InitCellCountByImageUrl(Enumerable.Range(1, n).Select(Url).ToArray(), templates.Find("Page").gameObject,
            view.content, templates.Find("Dot").gameObject, banner.transform.Find("Dots"));
        Toggle[] Dots() => banner.transform.Find("Dots").GetComponentsInChildren<Toggle>();
        Init(3);
        Assert.Equal(new[] { true, false, false }, Dots().Select(t => t.isOn));
        Game.Until(() => view.showImages.All(i => i.sprite != null));
        Init(3);
        int changes = 0;
        view.OnPageChanged = i => changes++;
        // Within 4.1 s the view advances to the second of three pages, at normalized position 1 /
        // (3 - 1) = 0.5.
        Player.Run(4.1f);
        Assert.Equal(new[] { false, true, false }, Dots().Select(t => t.isOn));
        Assert.Equal(0.5f, scroll.horizontalNormalizedPosition, 2);

        // A 50-unit drag falls short and snaps back to the same page, while 200 reaches the third
        // page at 1.
        Pointer.Drag(banner, -50, 0);
        Player.Run(0.5f);
        Assert.Equal(0.5f, scroll.horizontalNormalizedPosition, 2);
        Pointer.Drag(banner, -200, 0);
        Player.Run(0.5f);
        Assert.Equal(1f, scroll.horizontalNormalizedPosition, 2);
        Assert.Equal(new[] { false, false, true }, Dots().Select(t => t.isOn));
        // From the last page the view wraps to the first. The three changes are the advance, the
        // drag and the wrap.
        Player.Run(3.1f);
        Assert.Equal(0f, scroll.horizontalNormalizedPosition, 2);
        Assert.Equal(3, changes);

        Player.Run(4.1f);
        // Two addresses rebuild the dots down to two, with the first on.
        Init(2);
        Assert.Equal(2, Dots().Length);
        Assert.Equal(new[] { true, false }, Dots().Select(t => t.isOn));
        Player.Run(6.2f);
        Assert.Equal(0f, scroll.horizontalNormalizedPosition, 2);
        Assert.Equal(new[] { true, false }, Dots().Select(t => t.isOn));
        Player.Run(3.1f);
        Init(1);
        Assert.Equal(new[] { true }, Dots().Select(t => t.isOn));
        // With no addresses no dots remain.
        Init(0);
        Assert.Empty(Dots());
    }

    [Fact]
    public void StatusBarShowsClockBatteryNetworkAndPingBarsFromTheDevice()
    {
        Engine.Start();
        var log = Engine.CaptureLog();
        // Reachability, battery and ping answers are static device values shared by later tests.
        Player.Reachability = NetworkReachability.NotReachable;
        SystemInfo.batteryLevel = 0.4f;
        SystemInfo.batteryStatus = BatteryStatus.Charging;
        var bar = View("CheckPing");
        var ping = bar.GetComponent<CheckPing>();
        TTUIPageManager.GetInstance().GetAllPages()["UISignal"] = new UISignal(bar);
        Transform Node(string path) => bar.transform.Find(path);
        // The on-states of the first three children of a signal icon.
        bool[] Bars(string set) => Enumerable.Range(0, 3).Select(i => Node(set).GetChild(i).gameObject.activeSelf).ToArray();
        int lines = 0;
        // Ends a frame that keeps logging by throwing on the thousandth line.
        Application.LogCallback endless = (text, stack, type) => { if (++lines == 1000) throw new System.Exception("the frame never ends"); };
        try
        {
            // The check keeps running and picks up each later answer and reachability change
            // without a restart.
            ping.StartCoroutine(ping.Check());
            Ping.Answer = 150;
            Player.Run(21f);
            Assert.DoesNotContain(log, e => e.type == LogType.Exception);
            Assert.True(CheckPing.checking);
            Assert.Equal(System.DateTime.Now.ToString("HH:mm"), Node("Time").GetComponent<Text>().text);
            // The battery fill follows the level, and the bolt shows while charging.
            Assert.Equal(0.4f, Node("Power/Image/fillImage").GetComponent<Image>().fillAmount);
            Assert.True(Node("Power/Image/boltImg").gameObject.activeSelf);
            // No network icon shows while the device is unreachable.
            Assert.False(Node("GPS").gameObject.activeSelf || Node("Wifi").gameObject.activeSelf || Node("Flow").gameObject.activeSelf);

            Player.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            SystemInfo.batteryStatus = BatteryStatus.Discharging;
            Player.Run(21f);
            Assert.True(Node("Wifi").gameObject.activeSelf && !Node("Flow").gameObject.activeSelf);
            // On Wi-Fi an answer of 150 lights only the third bar.
            Assert.Equal(new[] { false, false, true }, Bars("Wifi"));
            Assert.False(Node("Power/Image/boltImg").gameObject.activeSelf);

            Player.Reachability = NetworkReachability.ReachableViaCarrierDataNetwork;
            Ping.Answer = 300;
            Player.Run(21f);
            Assert.True(Node("Flow").gameObject.activeSelf && !Node("Wifi").gameObject.activeSelf);
            // On carrier data an answer of 300 lights only the second bar.
            Assert.Equal(new[] { false, true, false }, Bars("Flow"));

            Ping.Answer = 600;
            Player.Run(41f);
            // An answer of 600 counts as a time-out and lights only the first bar.
            Assert.True(CheckPing.timeOut);
            Assert.Equal(new[] { true, false, false }, Bars("Flow"));

            // A ping that times out never answers: the check counts it slow at 3 s and gives up at 8 s.
            Ping.Answer = -1;
            // Hooked only for the no-answer run, which could otherwise log without end.
            Application.logMessageReceived += endless;
            ping.StartCoroutine(ping.Check());
            Player.Run(3.5f);
            Assert.Contains(log, e => e.text == "delaycount1");
            Assert.False(CheckPing.timeOut);
            Player.Run(5f);
            Assert.True(CheckPing.timeOut);
            Assert.Contains(log, e => e.text == "ping没有回");
        }
        finally
        {
            Application.logMessageReceived -= endless;
            // Sets the ping and battery values back for later tests.
            Ping.Answer = 40;
            SystemInfo.batteryLevel = 1f;
            SystemInfo.batteryStatus = BatteryStatus.Full;
        }
    }
}
