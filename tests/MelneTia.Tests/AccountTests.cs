/*
 * Drives the game's login, password, phone and connection screens through the Game helpers. It
 * checks both the client's LoginDataMode state and the server's stored user 10001. Tests type into
 * named nodes, click them, and read the tips or hint box that follow. Server commands such as
 * kick, close, drop, money and config push events at the client. Every test but the first begins
 * in the lobby through LoggedIn, while the first begins at the login page. Passwords and pay
 * passwords are compared as Util.md5 hashes on both the client and server sides.
 */
using System.Linq;
using Framework;
using MelneTia.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The password pages (J5) and staying connected (J6).</summary>
public class AccountTests
{
    /// <summary>
    /// Evaluated on each use rather than kept in a field.
    /// </summary>
    static LoginDataMode Login => LoginDataMode.GetInstance();

    /// <summary>
    /// Later tests read store.User(10001) and LoginDataMode after this, so they rely on it leaving
    /// user 10001 logged in.
    /// </summary>
    static void LoggedIn() => Game.LogIn();

    [Fact]
    public void FindingTheLoginPasswordByPhoneSetsItAndLogsIn()
    {
        Game.Start();
        Game.Until(() => Game.Shown("UILogin"));
        Game.Click("Bg/findBut");
        Game.Until(() => Game.Node("FindLoginPwdPanel/BtnNext") != null);
        Game.Click("FindLoginPwdPanel/BtnNext");
        // Next is pressed before any phone number is typed, so the phone-format tip is expected.
        Assert.Contains("手机号不符合格式", Game.Tips());
        Game.Type("FindLoginPwdPanel/InptPhone", "13800000001");
        Game.Click("FindLoginPwdPanel/BtnNext");
        // With a valid number but no code the tip asks for the SMS code, so the panel checks the
        // phone first and the code second.
        Assert.Contains("请输入手机验证码", Game.Tips());
        Game.Click("FindLoginPwdPanel/InptCode/BtnGetCode");
        // Game.Code is given the same number the code button was pressed for.
        Game.Type("FindLoginPwdPanel/InptCode", Game.Code("13800000001"));
        Game.Click("FindLoginPwdPanel/BtnNext");
        Game.Until(() => Game.Node("ResetLoginPwdPanel/BtnResetPwd") != null);
        Game.Type("ResetLoginPwdPanel/InptPassword", "newpass1");
        // The confirmation differs from the password, so the mismatch tip must appear and the
        // reset panel stays for the retry below.
        Game.Type("ResetLoginPwdPanel/InptVeriPassword", "newpass2");
        Game.Click("ResetLoginPwdPanel/BtnResetPwd");
        Assert.Contains("两次输入的密码不一致", Game.Tips());
        Game.Type("ResetLoginPwdPanel/InptVeriPassword", "newpass1");
        // The log is captured just before the final submit, so the exception check covers the
        // reset and the login that follows it.
        var log = Engine.CaptureLog();
        Game.Click("ResetLoginPwdPanel/BtnResetPwd");
        Game.Until(() => Game.Shown("UILobby"));
        // The server keeps the md5 of the new password, and the saved account checked last must
        // hold the same hash.
        Assert.Equal(Util.md5("newpass1"), Game.Server.store.User(10001).password);
        Assert.Equal(10001, Login.mLoginResponse.userId);
        Assert.DoesNotContain(log, l => l.type == LogType.Exception);
        // The change-password page must not be shown after a password found by phone.
        Assert.False(Game.Shown("UIChangePassWord"));
        Assert.Equal(Util.md5("newpass1"), Login.LoginAccountSavePro.password);
    }

    [Fact]
    public void ChangingTheLoginPasswordVerifiesTheOldOneFirst()
    {
        LoggedIn();
        // The page is opened with data 1, and the test then expects FillInLoginPwdPanel.
        TTUIPageManager.GetInstance().ShowPageByNameAndData("UIChangePassWord", 1);
        Game.Until(() => Game.Node("FillInLoginPwdPanel/Bg/BtnSubmit") != null);
        // 654321 must be refused as the old password. 123456 is then accepted, the same password
        // whose md5 the bridge tests save for 10001.
        Game.Type("FillInLoginPwdPanel/Bg/InputField", "654321");
        Game.Click("FillInLoginPwdPanel/Bg/BtnSubmit");
        Assert.Contains("你输入的原始密码有误", Game.Tips());
        Game.Type("FillInLoginPwdPanel/Bg/InputField", "123456");
        Game.Click("FillInLoginPwdPanel/Bg/BtnSubmit");
        Game.Until(() => Game.Node("ResetLoginPwdPanel/BtnResetPwd") != null);
        Game.Type("ResetLoginPwdPanel/InptPassword", "abc789");
        Game.Type("ResetLoginPwdPanel/InptVeriPassword", "abc789");
        Game.Click("ResetLoginPwdPanel/BtnResetPwd");
        // The client's copy of the hash is awaited first, and then the server's copy is compared
        // to the same hash.
        Game.Until(() => Login.mLoginResponse.logonPwd == Util.md5("abc789"));
        Assert.Equal(Util.md5("abc789"), Game.Server.store.User(10001).password);
    }

    [Fact]
    public void ChangingThePhoneThenResettingThePayPasswordWithTheNewOne()
    {
        LoggedIn();
        TTUIPageManager.GetInstance().ShowPage("UIChangePhone");
        Game.Until(() => Game.Node("UIChangePhone(Clone)/Bg/BtnSure") != null);
        Game.Type("UIChangePhone(Clone)/Bg/InputFieldNum", "13800000009");
        Game.Click("UIChangePhone(Clone)/Bg/InputFieldAuthCode/BtnGetAuthCode");
        string code = Game.Code("13800000009");
        Game.Type("UIChangePhone(Clone)/Bg/InputFieldAuthCode", code);
        Game.Click("UIChangePhone(Clone)/Bg/BtnSure");
        Game.Until(() => Game.Tips().Contains("手机号已更换"));
        Assert.Equal("13800000009", Game.Server.store.User(10001).phone);

        TTUIPageManager.GetInstance().ShowPage("UIRestPayPassWords");
        Game.Until(() => Game.Node("UIRestPayPassWords(Clone)/Bg/BtnSure") != null);
        // After the change the old number 13800000001 no longer matches the reserved phone, so the
        // pay-password reset refuses it.
        Game.Type("UIRestPayPassWords(Clone)/Bg/InputFieldNum", "13800000001");
        Game.Type("UIRestPayPassWords(Clone)/Bg/InputFieldAuthCode", "123456");
        Game.Click("UIRestPayPassWords(Clone)/Bg/BtnSure");
        Assert.Contains("输入的手机号与预留手机号不一致", Game.Tips());
        Game.Type("UIRestPayPassWords(Clone)/Bg/InputFieldNum", "13800000009");
        Game.Click("UIRestPayPassWords(Clone)/Bg/InputFieldAuthCode/BtnGetAuthCode");
        // Waits until the server's SMS code for the new number differs from the code used for the
        // phone change, so the earlier code is not typed.
        Game.Until(() => Game.Server.Command("sms 13800000009") != code);
        Game.Type("UIRestPayPassWords(Clone)/Bg/InputFieldAuthCode", Game.Code("13800000009"));
        Game.Click("UIRestPayPassWords(Clone)/Bg/BtnSure");
        Game.Until(() => Game.Node("FillInPayPwdPanel/KeyCode/KeyPar/Button1") != null);
        // The six digits are pressed in two rounds. The stored pay password is the md5 of a single
        // round, 112233.
        for (int round = 0; round < 2; round++)
            foreach (var key in "112233") Game.Click("FillInPayPwdPanel/KeyCode/KeyPar/Button" + key);
        Game.Until(() => Login.mLoginResponse.payPwd == Util.md5("112233"));
        Assert.Equal(Util.md5("112233"), Game.Server.store.User(10001).payPassword);
    }

    [Fact]
    public void KickedOutOrServerClosingBringsBackTheLoginPageWithItsBox()
    {
        LoggedIn();
        Game.Click("Bg/BtnGame");
        Game.Until(() => Game.Shown("UIGame"));
        Game.Server.Command("kick 10001");
        // A kick must bring back the login page together with the hint box, and needAutoLogin must
        // be off afterwards.
        Game.Until(() => Game.Shown("UILogin") && Game.Node("PopupRoot/UIHintPanel/Bg") != null);
        Assert.Contains("已在其他设备上登录", Game.HintText());
        Assert.False(Login.needAutoLogin);

        // The client is logged in again because the kick left it at the login page. The server
        // close must then give the maintenance text exactly, not only contain it.
        LoggedIn();
        Game.Click("Bg/BtnGame");
        Game.Until(() => Game.Shown("UIGame"));
        Game.Server.Command("close");
        Game.Until(() => Game.Shown("UILogin") && Game.Node("PopupRoot/UIHintPanel/Bg") != null);
        Assert.Equal("服务器已经停服维护,请耐心等待", Game.HintText());
    }

    [Fact]
    public void TheKickBoxAfterAnAutomaticLoginCloses()
    {
        LoggedIn();
        // Restarting with again: true after a login reaches the lobby without the login page. This
        // is the automatic login that the kick then follows.
        Game.Start(again: true);
        Game.Until(() => Game.Shown("UILobby") && !Game.Shown("UILoading"));
        Game.Server.Command("kick 10001");
        Game.Until(() => Game.Shown("UILogin") && Game.Node("PopupRoot/UIHintPanel/Bg") != null);
        // Settle runs before the click, and one click of the box's single button must then remove
        // the box.
        Game.Settle();
        Game.Click("PopupRoot/UIHintPanel/Bg/bg/SureSingleBtn");
        Assert.Null(Game.Node("PopupRoot/UIHintPanel/Bg"));
    }

    [Fact]
    public void ADroppedConnectionReconnectsAndAfterFiveFailuresShowsTip33()
    {
        LoggedIn();
        // The first response is kept by reference, so after the drop a reconnect must have put a
        // different response object in its place.
        var first = Login.mLoginResponse;
        Game.Server.Command("drop");
        Game.Until(() => Login.mLoginResponse != null && Login.mLoginResponse != first && Game.Shown("UILobby"));

        Game.Server.Stop();
        // The wait is given 30 as its second argument. The tip shown must equal entry 33 of the
        // config's tips codes.
        Game.Until(() => Game.Shown("UIDisplayTips"), 30);
        Assert.Equal(ConfigManager.GetTipsCode()[33].erorrCode, Game.Text("UIDisplayTips(Clone)/tipText"));
    }

    [Fact]
    public void NoticesMoneyAndConfigChangesReachWhatHandlesThem()
    {
        LoggedIn();
        bool fuLi = false;
        // The listener only sets a flag.
        EventMgr.Instance.AttachListener(EventConst.Update_FuLiConfig, e => fuLi = true);
        Game.Server.Command("money 10001 123400");
        Game.Server.Command("notice 今晚维护");
        // The prize command carries one JSON array, and exactly one broadcast message is expected
        // from it.
        Game.Server.Command("prize [\"李四\",500,[3,7],1,200,1700000000]");
        // Config is sent last, and the test waits only for its event before checking money, notice
        // and broadcast from the earlier commands.
        Game.Server.Command("config 2");
        Game.Until(() => fuLi);
        Assert.Equal(123400, Login.mLoginResponse.money);
        Assert.Equal("今晚维护", Login.mLogonNotifyNotice.contentStr);
        Assert.Single(Login.logonBroadcastMsgs);
    }
}
