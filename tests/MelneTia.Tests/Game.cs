using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Framework;
using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>The program started as the host starts it, against the server stand-in in this process.</summary>
static class Game
{
    public static StandInServer Server;

    /// <summary>Starts the program afresh; again keeps the saved prefs and the server as the last run left them.</summary>
    public static void Start(Action<Store> seed = null, Action prefs = null, bool again = false)
    {
        Engine.Start();
        if (!again)
        {
            PlayerPrefs.DeleteAll();
            prefs?.Invoke();
            Server?.Stop();
            var store = Store.Load(Path.Combine(AppContext.BaseDirectory, "seed.json"));
            seed?.Invoke(store);
            Server = new StandInServer(store) { Log = _ => { }, HeartbeatSeconds = 0.2f };
            Server.Start(0, 0);
        }
        GameConfigDataMode.GetInstance().currentGame.port = Server.Port;
        AppConst.Settings["webBase"] = "http://127.0.0.1:" + Server.WebPort;
        new GameObject("Boot").AddComponent<GameStart>();
        Frames(3);
    }

    /// <summary>Starts the program and logs in with ID and password from the login page, up to the lobby.</summary>
    public static void LogIn(string id = "10001", string password = "123456", Action<Store> seed = null)
    {
        Start(seed);
        Until(() => Shown("UILogin"));
        Type("Bg/IDLogin/id", id);
        Type("Bg/IDLogin/password", password);
        Click("Bg/LoginBut");
        Until(() => Shown("UILobby") && !Shown("UILoading"));
    }

    public static void Frames(int n) { for (int i = 0; i < n; i++) Player.Frame(); }

    /// <summary>Runs frames (network replies arrive in real time) until done holds.</summary>
    public static void Until(Func<bool> done, float seconds = 10)
    {
        var clock = Stopwatch.StartNew();
        while (!done())
        {
            Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out");
            Player.Frame();
            Thread.Sleep(2);
        }
    }

    /// <summary>The last SMS code the server sent to the phone, once it has sent one.</summary>
    public static string Code(string phone)
    {
        Until(() => !Server.Command("sms " + phone).StartsWith("no code"));
        Settle();
        return Server.Command("sms " + phone);
    }

    /// <summary>Runs frames for the given real time, for replies on their way.</summary>
    public static void Settle(float seconds = 0.3f)
    {
        var clock = Stopwatch.StartNew();
        while (clock.Elapsed.TotalSeconds < seconds) { Player.Frame(); Thread.Sleep(2); }
    }

    static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

    /// <summary>The active node whose path ends with path; the one drawn last wins.</summary>
    public static GameObject Node(string path) => UnityEngine.Object.FindObjectsOfType<Transform>()
        .Where(t => t.gameObject.activeInHierarchy && (PathOf(t) + "/").EndsWith("/" + path + "/")).Select(t => t.gameObject).LastOrDefault();

    public static bool Shown(string page) => TTUIPageManager.GetInstance().IsActive(page);
    public static void Click(string path) { Assert.True(Pointer.Click(Node(path)), path); Player.Frame(); }
    public static void Type(string path, string text)
    {
        var field = Node(path).GetComponent<InputField>();
        field.text = "";
        field.Type(text);
    }
    public static string Text(string path) => Node(path).GetComponent<Text>().text;

    /// <summary>The texts of the tips floating now.</summary>
    public static string[] Tips() => Node("PopupRoot/UIBoxPanel")?.GetComponentsInChildren<Text>().Select(t => t.text).ToArray() ?? new string[0];
    /// <summary>The text of the hint box showing now.</summary>
    public static string HintText() => Text("PopupRoot/UIHintPanel/Bg/bg/contentText");

    public static float Top(Transform t) => t.position.y + ((RectTransform)t).rect.yMax;
    public static float Bottom(Transform t) => t.position.y + ((RectTransform)t).rect.yMin;
    /// <summary>Whether the node lies wholly inside the view, as a row of a scrolled list is seen.</summary>
    public static bool InView(Transform node, Transform view) => Top(node) <= Top(view) + 0.5f && Bottom(node) >= Bottom(view) - 0.5f;
    /// <summary>The list's drawn row that shows the text, or null.</summary>
    public static Transform Row(string list, string text) =>
        Node(list).transform.Cast<Transform>().FirstOrDefault(r => r.gameObject.activeSelf && r.GetComponentsInChildren<Text>().Any(t => t.text == text));
    /// <summary>A list's first row starts gap below its view's top.</summary>
    public static void AtTop(string row, string view, float gap = 0) => Assert.Equal(Top(Node(view).transform) - gap, Top(Node(row).transform), 1);
}
