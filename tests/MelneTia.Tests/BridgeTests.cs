/*
 * Covers the hot-update tip and install panel, offline handling on pause or focus, and the native
 * side. The native side means messages sent to the GameManager object, the share SDK, screenshots
 * and uploads. Results are read from Player.OpenedUrls, the captured log, ShareSDK.Shares and
 * AndroidJavaObject.Calls. Files under persistentDataPath and Engine.Folder are checked as well.
 * Quitting is counted by the "Application.Quit" text it leaves in the log. LoggedIn starts the
 * game with a saved account and waits for the lobby with loading gone.
 */
using System.IO;
using System.Linq;
using cn.sharesdk.unity3d;
using Framework;
using LitJson;
using UnityEngine;
using Xunit;

/// <summary>The hot-update tip and install panel (J23), the phone bridge (J24).</summary>
public class BridgeTests
{
    /// <summary>
    /// The saved account is written after the caller's prefs, so it replaces any value they set
    /// under Key_AccountLoain. It is stored as JSON holding 10001 and the md5 of 123456.
    /// </summary>
    static void LoggedIn(System.Action prefs = null)
    {
        Game.Start(prefs: () =>
        {
            prefs?.Invoke();
            PlayerPrefs.SetString(LoginDataMode.Key_AccountLoain, JsonMapper.ToJson(new LoginAccountSave(AccountLoginType.LOGIN_ACCOUNT, "10001", Util.md5("123456"))));
        });
        Game.Until(() => Game.Shown("UILobby") && !Game.Shown("UILoading"));
    }

    /// <summary>
    /// Counts log entries whose text is exactly "Application.Quit", so a test can require one quit
    /// and no more.
    /// </summary>
    static int Quits(System.Collections.Generic.List<(string text, LogType type)> log) => log.Count(e => e.text == "Application.Quit");

    [Fact]
    public void UpdateTipOpensItsAddressOnceThenQuitsAndTheInstallPanelDownloadsThePackage()
    {
        Game.Start();
        // Before any update is announced, HotTip shows the login text, a full slider and a hidden
        // progress object.
        Assert.Equal("正在登录", HotTip.instatic._tip.text);
        Assert.Equal(1f, HotTip.instatic._loadingSlider.value);
        Assert.False(HotTip.instatic.loadingProgress.activeSelf);

        var log = Engine.CaptureLog();
        string url = AppConst.GetWeb() + "/DownLoad/app.apk";
        HotTip.instatic.SetTipText("发现新版本");
        HotTip.instatic.SetHotTip(url);
        // SetHotTip is called twice with the same address. The sure button must still open it once
        // and quit once after 1.1 seconds.
        HotTip.instatic.SetHotTip(url);
        Assert.Equal("发现新版本", Game.Text("UIDisplayTips/tipText"));
        Game.Click("UIDisplayTips/BtnSure");
        Assert.Equal(new[] { url }, Player.OpenedUrls);
        Player.Run(1.1f);
        Assert.Equal(1, Quits(log));

        // The package is taken out of the server's downloads so the first attempt fails with the
        // failure text. It is put back before the retry.
        string package = Game.Server.store.downloads["/DownLoad/app.apk"];
        Game.Server.store.downloads.Remove("/DownLoad/app.apk");
        HotTip.instatic.ShowInstallApk("修复若干问题");
        Assert.Equal("修复若干问题", Game.Text("UIInstallApk/BoxPanel/Content"));
        Game.Click("UIInstallApk/BoxPanel/BtnSure");
        Game.Until(() => Game.Node("UIInstallApk/BoxPanel") != null);
        Assert.StartsWith("下载失败：", Game.Text("UIInstallApk/BoxPanel/Content"));
        Game.Server.store.downloads["/DownLoad/app.apk"] = package;
        Game.Click("UIInstallApk/BoxPanel/BtnSure");
        // The second Sure closes the box, and the progress text reaching 100/100 marks the
        // finished download.
        Assert.Null(Game.Node("UIInstallApk/BoxPanel"));
        Game.Until(() => Game.Text("UIInstallApk/ProgPanel/Tip2") == "100/100");
        string apk = Application.persistentDataPath + "/beldalix.apk";
        Assert.Equal(Game.Server.store.downloads["/DownLoad/app.apk"], File.ReadAllText(apk));
        // The install is handed to the Java side with the saved file's path as the last call.
        Assert.Equal("java.lang.Object.InstallAPK(" + apk + ")", AndroidJavaObject.Calls.Last());
    }

    [Fact]
    public void OfflinePauseOrFocusShowsTheNetworkTipWhoseButtonOnlyQuits()
    {
        Game.Start();
        var log = Engine.CaptureLog();
        Player.Broadcast("OnApplicationPause", true);
        // While the network is reachable, a pause shows no tip.
        Assert.Null(Game.Node("UIDisplayTips/tipText"));

        Player.Reachability = NetworkReachability.NotReachable;
        // A pause and a loss of focus both happen offline, yet the tip's button opens no address
        // and quits only once.
        Player.Broadcast("OnApplicationPause", true);
        Player.Broadcast("OnApplicationFocus", false);
        Assert.Equal("网络有问题，请检查网络", Game.Text("UIDisplayTips/tipText"));
        Game.Click("UIDisplayTips/BtnSure");
        Player.Run(1.1f);
        Assert.Empty(Player.OpenedUrls);
        Assert.Equal(1, Quits(log));
    }

    [Fact]
    public void NativeMessagesReachTheEventsAndTheBridgeSharesSavesAndUploads()
    {
        string phone = Engine.Folder + "/storage/emulated/0";
        string shots = phone + "/DCIM/Screenshots/";
        // A 截屏 folder left from an earlier run is removed so the later check can tell the
        // screenshot did not create it. The screenshots folder is made beforehand.
        if (Directory.Exists(phone + "/截屏")) Directory.Delete(phone + "/截屏", true);
        Directory.CreateDirectory(shots);
        LoggedIn();
        object photos = null, contacts = null;
        int thirdLogins = 0;
        EventMgr.Instance.AttachListener(EventConst.UIChatFriend_PhotoCallBack, e => { photos = e.value; return false; });
        EventMgr.Instance.AttachListener(EventConst.GetPhoneContacts, e => { contacts = e.value; return false; });
        EventMgr.Instance.AttachListener(EventConst.UILogin_3rdLogin, e => { thirdLogins++; return false; });
        var manager = GameObject.Find("GameManager");
        manager.SendMessage("SourcePhoto", "/photos/big.jpg");
        manager.SendMessage("ScalePhoto", "/photos/small.jpg");
        manager.SendMessage("CallBackPhoneContacts", "[{\"phone\":\"138 0000 0001\"},{\"phone\":\"139 1234 5678\"}]");
        var qq = new AndroidJavaClass(SDKManager.packageName + ".QQLogin");
        // The QQ login and user data are set as static fields of the Java class before the two
        // messages ask the game to read them.
        qq.SetStatic("loginData", "{\"openid\":\"qq-7\",\"access_token\":\"t7\",\"expires_in\":\"7776000\"}");
        qq.SetStatic("userData", "{\"nickname\":\"小七\",\"figureurl_qq_2\":\"\",\"gender\":\"男\",\"province\":\"广东\",\"city\":\"深圳\"}");
        manager.SendMessage("GetQQLoginData", null);
        manager.SendMessage("GetQQUserData", null);
        Game.Frames(2);
        // Both photo messages end in one event value with the small path first, though the big one
        // was sent first.
        Assert.Equal(new[] { "/photos/small.jpg", "/photos/big.jpg" }, (string[])photos);
        // Spaces are removed from the contact phones, so "138 0000 0001" becomes 13800000001.
        Assert.Equal(new[] { "13800000001", "13912345678" }, ((System.Collections.Generic.List<PhoneContacts>)contacts).Select(c => c.phone));
        // The two QQ messages together raise the third-party login event once.
        Assert.Equal(1, thirdLogins);
        Assert.True(SDKInfo.openID == "qq-7" && SDKInfo.token == "t7" && SDKInfo.nickname == "小七" && SDKInfo.city == "深圳" && SDKInfo.unionid == "");

        var sdk = SDKManager.instatic;
        sdk.WeChatWebShare("标题", "摘要", "http://127.0.0.1/s", "", false);
        sdk.QQShare("标题", "摘要", "http://127.0.0.1/s", "", true);
        sdk.StartCoroutine(sdk.WeChatScreenShotShare(0, true));
        Game.Frames(3);
        var shares = ShareSDK.Shares.TakeLast(3).ToList();
        Assert.Equal(new[] { PlatformType.WeChatMoments, PlatformType.QQ, PlatformType.WeChat }, shares.Select(s => s.type));
        // The WeChat web share, given an empty image, must carry the web logo address instead.
        Assert.Equal(AppConst.GetWeb() + "/download/images/logo.png", shares[0].content.fields["imageUrl"]);
        Assert.Equal("http://127.0.0.1/s", shares[1].content.fields["titleUrl"]);
        // The screenshot share writes 1.jpg under persistentDataPath and shares that path.
        Assert.Equal(Application.persistentDataPath + "/1.jpg", shares[2].content.fields["imagePath"]);
        Assert.True(File.Exists(Application.persistentDataPath + "/1.jpg"));

        sdk.CaptureScreenshot("shot.png");
        Player.Run(1f);
        // After one second the file is in DCIM/Screenshots and the 截屏 folder still does not exist.
        Assert.True(File.Exists(shots + "shot.png"));
        Assert.False(Directory.Exists(phone + "/截屏"));
        Assert.Contains("截图已经保存至相册", Game.Tips());

        var log = Engine.CaptureLog();
        File.WriteAllText(Application.persistentDataPath + "/p.jpg", "photo");
        sdk.PutObject(Application.persistentDataPath + "/p.jpg", "u3d/Sprits/", "10001_p.jpg");
        // The upload lands under persistentDataPath/oss/app-bucket, the folder the HTTP layer
        // reads other hosts' objects from. The log must hold the upper-case hex MD5 of the content
        // as a Log entry.
        Assert.Equal("photo", File.ReadAllText(Application.persistentDataPath + "/oss/app-bucket/u3d/Sprits/10001_p.jpg"));
        Assert.Contains((System.Convert.ToHexString(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes("photo"))), LogType.Log), log);
    }
}
