/*
 * Walks the login page end to end: account and password login with field checks, refusal of a
 * wrong password, phone login with a verification code, WeChat login through ShareSDK, and
 * automatic login from a saved record. Saved writes that record into PlayerPrefs through the prefs
 * hook of Game.Start. IdLogin types into the ID fields and presses the login button. Each test
 * begins from Game.Start and waits until a page is shown before it asserts.
 */
using System;
using System.Linq;
using cn.sharesdk.unity3d;
using Framework;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LoginTests
{
    /// <summary>
    /// The shared login state that the assertions read, fetched on each access.
    /// </summary>
    static LoginDataMode Login => LoginDataMode.GetInstance();

    /// <summary>
    /// Stores a saved account login as JSON under the key the login data reads, with the password
    /// hashed by Util.md5. daysAgo moves the login time back by whole days of 86400 seconds, so
    /// daysAgo 8 makes the save 691200 seconds old.
    /// </summary>
    static void Saved(string account, string password, int daysAgo = 0)
    {
        var save = new LoginAccountSave(AccountLoginType.LOGIN_ACCOUNT, account, Util.md5(password));
        save.loginTime -= daysAgo * 86400;
        PlayerPrefs.SetString(LoginDataMode.Key_AccountLoain, JsonMapper.ToJson(save));
    }

    static void IdLogin(string id, string password)
    {
        Game.Type("Bg/IDLogin/id", id);
        Game.Type("Bg/IDLogin/password", password);
        Game.Click("Bg/LoginBut");
    }

    [Fact]
    public void StartShowsTheLoginPageOrLogsInWithAFreshSavedLogin()
    {
        Game.Start();
        Game.Until(() => Game.Shown("UILogin"));
        Assert.False(Login.isLoginMainServer);

        Game.Start(prefs: () => Saved("10001", "123456"));
        Game.Until(() => Game.Shown("UILobby"));
        Assert.Equal(10001, Login.mLoginResponse.userId);
        Assert.False(Game.Shown("UILogin"));

        // An eight-day-old save must not be used: the saved record and the auto-login flag are
        // cleared, and no loading page appears.
        Game.Start(prefs: () => Saved("10001", "123456", daysAgo: 8));
        Game.Until(() => Game.Shown("UILogin"));
        Assert.Null(Login.LoginAccountSavePro);
        Assert.False(Login.needAutoLogin);
        Assert.False(Game.Shown("UILoading"));
    }

    [Fact]
    public void IdLoginChecksTheFieldsThenLogsInAndStartsTheHeartbeat()
    {
        Game.Start();
        Game.Until(() => Game.Shown("UILogin"));
        IdLogin("", "");
        Assert.Contains("账号或密码为空", Game.Tips());
        IdLogin("abc", "123456");
        // A non-numeric account is refused with a tip instead of starting a login.
        Assert.Contains("你输入的账号有误", Game.Tips());
        IdLogin("0", "123456");
        // Account "0" gets the same tip as "abc", so that tip now appears twice in the list.
        Assert.Equal(2, Game.Tips().Count(t => t == "你输入的账号有误"));

        IdLogin("10001", "123456");
        Game.Until(() => Game.Shown("UILobby"));
        Assert.Equal("张三", Login.mLoginResponse.name);
        Assert.Equal(100000, Login.mLoginResponse.money);
        Assert.False(Game.Shown("UILogin"));
        // A non-null enCheckHeart shows that the heartbeat started after login.
        Assert.NotNull(Login.enCheckHeart);
        Assert.Equal("10001", PlayerPrefs.GetString("lastID"));
        Game.Until(() => !Game.Shown("UILoading"));
    }

    [Fact]
    public void AWrongPasswordIsRefusedAndForgetsTheSavedLogin()
    {
        Game.Start();
        Game.Until(() => Game.Shown("UILogin"));
        IdLogin("10001", "wrong1");
        // The saved record still exists right after the click and is removed only once the refusal
        // arrives, which is why the next line waits for it.
        Assert.True(PlayerPrefs.HasKey(LoginDataMode.Key_AccountLoain));
        Game.Until(() => !PlayerPrefs.HasKey(LoginDataMode.Key_AccountLoain));
        Game.Until(() => Game.Shown("UIDisplayTips"));
        Assert.Equal("账号或密码错误", Game.Text("UIDisplayTips(Clone)/tipText"));
        // The ten extra frames show that the refusal never yields a login response and never
        // leaves the login page.
        Game.Frames(10);
        Assert.Null(Login.mLoginResponse);
        Assert.True(Game.Shown("UILogin"));
    }

    [Fact]
    public void PhoneLoginAsksForACodeAndLogsInWithIt()
    {
        Game.Start();
        Game.Until(() => Game.Shown("UILogin"));
        Game.Click("Bg/LogonType/phonenumber");
        Assert.True(Game.Node("Bg/PhoneLogin") != null);
        Game.Click("Bg/LoginBut");
        Assert.Contains("请输入手机号", Game.Tips());
        Game.Type("Bg/PhoneLogin/id", "13800000001");
        Game.Click("Bg/LoginBut");
        Assert.Contains("请输入手机验证码", Game.Tips());
        Game.Type("Bg/PhoneLogin/id", "12345");
        Game.Type("Bg/PhoneLogin/password", "111111");
        Game.Click("Bg/LoginBut");
        Assert.Contains("手机号不符合格式", Game.Tips());

        Game.Type("Bg/PhoneLogin/id", "13900000005");
        Game.Click("Bg/PhoneLogin/password/noteBut");
        // Sending a code swaps the button for a countdown. Sixty seconds later the countdown node
        // is gone and the original button is back.
        Assert.Equal("重新获取(59)", Game.Text("noteBut1/Text"));
        // The code the server issued for this number, used only after a wrong code has been
        // rejected.
        string code = Game.Code("13900000005");
        Player.Run(60f);
        Assert.Null(Game.Node("noteBut1"));
        Assert.NotNull(Game.Node("Bg/PhoneLogin/password/noteBut"));
        Game.Type("Bg/PhoneLogin/password", "000000");
        Game.Click("Bg/LoginBut");
        Game.Until(() => Game.Shown("UIDisplayTips"));
        Assert.Equal("验证码错误", Game.Text("UIDisplayTips(Clone)/tipText"));
        Game.Click("UIDisplayTips(Clone)/BtnSure");
        Game.Type("Bg/PhoneLogin/password", code);
        Game.Click("Bg/LoginBut");
        Game.Until(() => Game.Shown("UILobby"));
        int id = Login.mLoginResponse.userId;
        Assert.Equal("13900000005", Game.Server.store.User(id).phone);
        Assert.Equal("13900000005", PlayerPrefs.GetString("lastphone"));

        // again: true restarts while keeping what the earlier run saved, so the next start logs in
        // by itself with the same user id.
        Game.Start(again: true);
        Game.Until(() => Game.Shown("UILobby"));
        Assert.Equal(id, Login.mLoginResponse.userId);
    }

    [Fact]
    public void WeChatLoginFromItsButtonSignsInAndLogsInByItselfOnTheNextStart()
    {
        Game.Start();
        Game.Until(() => Game.Shown("UILogin"));
        // Sets the account that the WeChat sign-in returns, before its button is pressed.
        ShareSDK.SetAccount(PlatformType.WeChat, "wx-openid-new", "小明");
        Game.Click("Bg/Else/WXLogin");
        Game.Until(() => Game.Shown("UILobby"));
        int id = Login.mLoginResponse.userId;
        Assert.Equal("小明", Game.Server.store.User(id).name);

        Game.Start(again: true);
        Game.Until(() => Game.Shown("UILobby"));
        Assert.Equal(id, Login.mLoginResponse.userId);
    }
}
