// The host example: plays the Unity player's part. It makes the boot object, runs frames in real time
// and carries out typed commands, one a line, from its standard input or from a file:
//   click PATH        press, release and click the object
//   type PATH TEXT    type into the input field (or TextMesh Pro input field), then end the edit
//   backspace PATH    delete the last character of the input field
//   press PATH        press the object and hold it; move DX DY drags the held pointer; release lets go
//   mic SECONDS       the microphone hears SECONDS of a tone (while it records)
//   toggle PATH on|off  click the toggle if it is not already so
//   drag PATH DX DY   drag the object by DX, DY screen pixels
//   send OBJECT METHOD [ARG]  a native message, as UnitySendMessage delivers one
//   network none|wifi|mobile  the device's network, as Application.internetReachability gives it
//   pause on|off, focus on|off  the app paused or resumed, losing or gaining focus
//   java CLASS FIELD VALUE  set a static field on the phone's Java side, as its native code does
//   account PLATFORM OPENID NICKNAME  the account that signing in on WeChat or QQ gives (ShareSDK)
//   show PAGE [DATA]  show a page by its class name, with DATA as its Data: the input field at the
//                     path DATA if there is one, else a number as an int, else the text
//   chat ID           open the private chat with friend ID, as a recent chat on the lobby and the
//                     larger program's friend page do (ChatSystemDataMode.SendPersonHistoryGetChatMsgReq)
//   dump [PATH]       the active tree under PATH (or all of it) with its texts
//   wait SECONDS      run frames for that long
//   quit              end the run
// PATH is a node's path, whole from its root or its end part (Bg/LoginBut); where several active nodes
// end so, the one drawn last (in front) is taken; failing that, the node that shows the text PATH.
// Usage: host [--run FOLDER] [--script FILE]
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Linq;
using System.Text;
using cn.sharesdk.unity3d;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

static class Program
{
    const float FrameTime = 1f / 30f;

    static int Main(string[] args)
    {
        string runFolder = "run", script = null;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--run") runFolder = args[i + 1];
            else if (args[i] == "--script") script = args[i + 1];
        }
        Player.Start(runFolder);
        new GameObject("Boot").AddComponent<GameStart>();
        // The first page (login or loading) shows a few frames in; commands, a script's too, wait for it (5 s at most).
        for (int i = 0; i < 150 && !TTUIPageManager.GetInstance().GetAllPages().Values.Any(p => p.isActive()); i++) RunFrames(1);

        var lines = new BlockingCollection<string>();
        var reader = script != null ? new StreamReader(script) : Console.In;
        new Thread(() =>
        {
            string line;
            while ((line = reader.ReadLine()) != null) lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();

        while (!Player.QuitRequested)
        {
            if (lines.TryTake(out var line))
            {
                if (!Execute(line.Trim())) break;
                continue;
            }
            if (lines.IsCompleted) break;
            RunFrames(1);
        }
        return 0;
    }

    /// <summary>Runs frames paced in real time, so that replies from the network arrive as they would.</summary>
    static void RunFrames(int count)
    {
        var clock = Stopwatch.StartNew();
        for (int i = 0; i < count && !Player.QuitRequested; i++)
        {
            Player.Frame(FrameTime);
            int sleep = (int)((i + 1) * FrameTime * 1000 - clock.ElapsedMilliseconds);
            if (sleep > 0) Thread.Sleep(sleep);
        }
    }

    static float Num(string s) => float.Parse(s, CultureInfo.InvariantCulture);
    static (string, string) Split(string arg) { int i = arg.IndexOf(' '); return i < 0 ? (arg, "") : (arg.Substring(0, i), arg.Substring(i + 1)); }
    static void Report(bool done, string what) { if (!done) Console.WriteLine("not found or not active: " + what); }

    static IEnumerable<GameObject> Tree(Transform t)
    {
        yield return t.gameObject;
        foreach (Transform c in t) if (c.gameObject.activeSelf) foreach (var g in Tree(c)) yield return g;
    }
    static IEnumerable<GameObject> Active() =>
        UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).SelectMany(Tree).Where(g => g.activeInHierarchy);
    static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

    /// <summary>The active node whose path is PATH or ends with /PATH; the one drawn last wins.</summary>
    static GameObject Resolve(string path) =>
        Active().LastOrDefault(g => { var p = PathOf(g.transform); return p == path || p.EndsWith("/" + path); })
        ?? Active().LastOrDefault(g => g.GetComponent<Text>()?.text == path);

    /// <summary>The active tree with the texts, inputs and toggles that a person would see.</summary>
    static string Dump(string path)
    {
        var sb = new StringBuilder();
        var roots = path.Length == 0 ? Active().Where(g => g.transform.parent == null) : new[] { Resolve(path) }.Where(g => g != null);
        foreach (var root in roots) DumpNode(root.transform, 0, sb);
        return sb.ToString();
    }
    static void DumpNode(Transform t, int depth, StringBuilder sb)
    {
        sb.Append(' ', depth * 2).Append(t.name);
        var input = t.GetComponent<InputField>();
        var text = t.GetComponent<Text>();
        var toggle = t.GetComponent<Toggle>();
        var tmpInput = t.GetComponent<TMPro.TMP_InputField>();
        var tmpText = t.GetComponent<TMPro.TMP_Text>();
        if (input != null || tmpInput != null) sb.Append(" [input \"").Append(input?.text ?? tmpInput.text).Append("\"]");
        else if (text != null && text.text.Length > 0) sb.Append(" \"").Append(text.text.Replace("\n", "\\n")).Append('"');
        else if (tmpText != null && tmpText.text.Length > 0) sb.Append(" \"").Append(tmpText.text.Replace("\n", "\\n")).Append('"');
        if (toggle != null) sb.Append(toggle.isOn ? " [on]" : " [off]");
        var button = t.GetComponent<Button>();
        if (button != null && !button.interactable) sb.Append(" [disabled]");
        sb.AppendLine();
        foreach (Transform c in t) if (c.gameObject.activeSelf) DumpNode(c, depth + 1, sb);
    }

    static object PageData(string data)
    {
        var field = Resolve(data)?.GetComponent<InputField>();
        if (field != null) return field;
        return int.TryParse(data, out int n) ? n : data;
    }

    static bool Execute(string line)
    {
        if (line.Length == 0 || line.StartsWith("#")) return true;
        var parts = line.Split(' ', 2);
        string arg = parts.Length > 1 ? parts[1] : "";
        try
        {
            switch (parts[0])
            {
                case "quit":
                    return false;
                case "click":
                    Report(Pointer.Click(Resolve(arg)), "click " + arg);
                    RunFrames(1);
                    return true;
                case "type":
                {
                    var (path, text) = Split(arg);
                    var go = Resolve(path);
                    var tmp = go?.GetComponent<TMPro.TMP_InputField>();
                    if (tmp != null) { tmp.Type(text); RunFrames(1); return true; }
                    var field = go?.GetComponent<InputField>();
                    if (field == null) { Console.WriteLine("no input field at " + path); return true; }
                    field.Type(text);
                    RunFrames(1);
                    return true;
                }
                case "backspace":
                {
                    var go = Resolve(arg);
                    var tmp = go?.GetComponent<TMPro.TMP_InputField>();
                    var field = go?.GetComponent<InputField>();
                    string text = tmp?.text ?? field?.text;
                    if (string.IsNullOrEmpty(text)) { Console.WriteLine("nothing to delete at " + arg); return true; }
                    if (tmp != null) tmp.text = text.Substring(0, text.Length - 1);
                    else field.text = text.Substring(0, text.Length - 1);
                    RunFrames(1);
                    return true;
                }
                case "press":
                    Report(Pointer.Press(Resolve(arg)), "press " + arg);
                    RunFrames(1);
                    return true;
                case "move":
                {
                    var p = arg.Split(' ');
                    Report(Pointer.Move(Num(p[0]), Num(p[1])), "move (nothing held)");
                    return true;
                }
                case "release":
                    Report(Pointer.Release(), "release (nothing held)");
                    RunFrames(1);
                    return true;
                case "mic":
                {
                    int n = (int)(Num(arg) * Microphone.Frequency);
                    Microphone.Feed(Enumerable.Range(0, n).Select(i => 0.5f * (float)Math.Sin(i * 0.3)).ToArray());
                    return true;
                }
                case "toggle":
                {
                    var (path, state) = Split(arg);
                    var toggle = Resolve(path)?.GetComponent<Toggle>();
                    if (toggle == null) { Console.WriteLine("no toggle at " + path); return true; }
                    if (toggle.isOn != (state == "on")) Pointer.Click(toggle.gameObject);
                    RunFrames(1);
                    return true;
                }
                case "drag":
                {
                    var p = arg.Split(' ');
                    Report(Pointer.Drag(Resolve(p[0]), Num(p[1]), Num(p[2])), "drag " + p[0]);
                    return true;
                }
                case "send":
                {
                    var p = arg.Split(' ', 3);
                    var go = GameObject.Find(p[0]);
                    if (go == null) { Console.WriteLine("no object " + p[0]); return true; }
                    go.SendMessage(p[1], p.Length > 2 ? p[2] : null, SendMessageOptions.RequireReceiver);
                    RunFrames(1);
                    return true;
                }
                case "network":
                    Player.Reachability = arg == "none" ? NetworkReachability.NotReachable : arg == "mobile" ? NetworkReachability.ReachableViaCarrierDataNetwork : NetworkReachability.ReachableViaLocalAreaNetwork;
                    RunFrames(1);
                    return true;
                case "pause":
                case "focus":
                    Player.Broadcast(parts[0] == "pause" ? "OnApplicationPause" : "OnApplicationFocus", arg == "on");
                    RunFrames(1);
                    return true;
                case "java":
                {
                    var p = arg.Split(' ', 3);
                    new AndroidJavaClass(p[0]).SetStatic(p[1], p.Length > 2 ? p[2] : "");
                    return true;
                }
                case "account":
                {
                    var p = arg.Split(' ', 3);
                    ShareSDK.SetAccount(Enum.Parse<PlatformType>(p[0], true), p[1], p[2]);
                    return true;
                }
                case "show":
                {
                    var (page, data) = Split(arg);
                    if (data.Length == 0) TTUIPageManager.GetInstance().ShowPage(page);
                    else TTUIPageManager.GetInstance().ShowPageByNameAndData(page, PageData(data));
                    RunFrames(1);
                    return true;
                }
                case "chat":
                {
                    int id = int.Parse(arg);
                    var friend = FriendDataMode.GetInstance().GetFriendInfoData(id);
                    if (friend == null) { Console.WriteLine("no friend " + id); return true; }
                    ChatSystemDataMode.GetInstance().SendPersonHistoryGetChatMsgReq(id, friend);
                    RunFrames(1);
                    return true;
                }
                case "dump":
                {
                    string tree = Dump(arg);
                    Report(tree.Length > 0, "dump " + arg);
                    Console.Write(tree);
                    return true;
                }
                case "wait":
                    RunFrames(Math.Max(1, (int)Math.Round(float.Parse(arg, CultureInfo.InvariantCulture) / FrameTime)));
                    return true;
                default:
                    Console.WriteLine("unknown command: " + parts[0]);
                    return true;
            }
        }
        catch (Exception e)
        {
            Console.WriteLine("command failed: " + e.Message);
            return true;
        }
    }
}
