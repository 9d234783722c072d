/*
 * Tests private chat, friends and friend requests, and the lobby menu by driving the UI and the
 * server together. Server commands such as chat and friendreq push data to the client. The
 * server's store of users, friends, chats and voices shows what the client sent. Helpers seed
 * extra users before login, open a chat once the friend's data has arrived, and read the bubbles.
 * Another helper checks whether a lobby row lies inside its scroll view. Pointer, Microphone and
 * Player supply presses, drags, recorded samples and time. The last test uses ChatSystemDataMode
 * alone after Engine.Start, with no login.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using cn.sharesdk.unity3d;
using MelneTia.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>Private chat (J15), friends (J16) and the menu (J17).</summary>
public class ChatFriendTests
{
    static ChatSystemDataMode Chat => ChatSystemDataMode.GetInstance();
    static FriendDataMode Friends => FriendDataMode.GetInstance();
    /// <summary>
    /// Looked up by path on each use.
    /// </summary>
    static TMPro.TMP_InputField Input => Game.Node("Bg/BottomInfo/TextInputField").GetComponent<TMPro.TMP_InputField>();
    /// <summary>
    /// The content of the newest entry in the server's chat store, which the tests take as what the
    /// client last sent.
    /// </summary>
    static string LastSent => Game.Server.store.chats.Last().content;

    /// <summary>
    /// Each login through this helper also seeds user 200005, who has no friend entry. The search
    /// and request tests use this user.
    /// </summary>
    static void LoggedIn(int id = 10001) =>
        Game.LogIn(id.ToString(), seed: s => s.users.Add(new StandIn.User { id = 200005, account = "200005", name = "孙七" }));

    static void ChatWith(int friend)
    {
        // The history request takes the friend's info, so the wait for that info comes first.
        Game.Until(() => Friends.GetFriendInfoData(friend) != null);
        Chat.SendPersonHistoryGetChatMsgReq(friend, Friends.GetFriendInfoData(friend));
        Game.Until(() => Game.Shown("UIChatFriend") && Game.Node("ContentPanel/List/Cell0") != null);
    }

    /// <summary>
    /// Every TMP_Text under the message list, in hierarchy order. The assertions expect one text
    /// per message.
    /// </summary>
    static string[] Bubbles() => Game.Node("Bg/ContentPanel/List").GetComponentsInChildren<TMPro.TMP_Text>().Select(t => t.text).ToArray();

    /// <summary>Five more friends of 10001, each with an older message: more rows than the lobby's lists show at once.</summary>
    static void FiveFriends(StandIn.Store s)
    {
        // Ids run from 20001 to 20005, each message timed 1600000000 plus its id. For example,
        // 20005's message at 1600020005 is the newest of the five.
        for (int id = 20001; id <= 20005; id++)
        {
            s.users.Add(new StandIn.User { id = id, account = id.ToString(), name = "友" + id });
            s.friends.Add(new[] { 10001, id });
            s.chats.Add(new StandIn.ChatMsg { from = id, to = 10001, time = 1600000000 + id, content = "早" });
        }
    }

    /// <summary>Whether the lobby's list shows the row of that name wholly inside its view.</summary>
    static bool Listed(string list, string name) => Game.Row(list, name) is Transform row && Game.InView(row, Game.Node(list).transform.parent);

    /// <summary>
    /// Loads a prefab from Art/HotPrefab/ChatSystem by name and returns a new copy, so a cell can
    /// be tested outside any page.
    /// </summary>
    static GameObject Row(string name) =>
        Object.Instantiate((GameObject)AssetBundle.LoadFromFile(Application.dataPath + "/Art/HotPrefab/ChatSystem/" + name + ".prefab").mainAsset);

    [Fact]
    public void ARecentChatOpensThePrivateChatWhichShowsHistorySendsTextAndRecordsWhatArrives()
    {
        Game.LogIn(seed: FiveFriends);
        // 李四 heads the list at first, and a new message from 10002 updates that same first row,
        // red point included.
        Game.Until(() => Game.Node("ChatList/Cell0/NameText")?.GetComponent<Text>().text == "李四");
        Game.AtTop("ChatList/Cell0", "Bg/ChatPanel");
        Game.Server.Command("chat 10002 10001 在家");
        Game.Until(() => Game.Text("ChatList/Cell0/ContentText") == "在家");
        Assert.NotNull(Game.Node("ChatList/Cell0/RedPoint"));
        Game.Click("ChatList/Cell0");
        Game.Until(() => Game.Shown("UIChatFriend") && Game.Node("ContentPanel/List/Cell1") != null);
        Assert.Equal("李四", Game.Text("Bg/TopPanel/friendName"));
        // The earlier 在吗 comes before the newly pushed 在家.
        Assert.Equal(new[] { "在吗", "在家" }, Bubbles());
        // There is no send button while the input is empty. It is there once a face and text are
        // entered.
        Assert.Null(Game.Node("Bg/BottomInfo/BtnSend"));
        Game.Click("Bg/BottomInfo/BtnBiaoQing");
        Game.Click("Face2");
        Input.Type("好");
        Game.Click("Bg/BottomInfo/BtnSend");
        Game.Until(() => Bubbles().Length == 3);
        // Face 2 enters as a sized sprite tag ahead of the typed text, and the input is cleared
        // after sending.
        Assert.Equal("<size=150%><sprite=2></size>好", LastSent);
        Assert.Equal("", Input.text);

        Game.Server.Command("chat 10002 10001 收到");
        Game.Until(() => Bubbles().Length == 4 && Game.Server.store.chats.Last().echoed);
        // A message arriving while its chat is open is marked read. One arriving after going back
        // is not.
        Assert.True(Chat.GetChatRecordUserData(10002).isRead);
        Game.Click("Bg/TopPanel/BtnBack");
        // The five extra friends push 友20001 out of the view until the panel is dragged by 200.
        Assert.False(Listed("ChatList", "友20001"));
        Pointer.Drag(Game.Node("Bg/ChatPanel"), 0, 200);
        Game.Settle();
        Assert.True(Listed("ChatList", "友20001"));
        Game.Server.Command("chat 10002 10001 人呢");
        Game.Until(() => Chat.GetChatRecordUserData(10002).content == "人呢");
        Assert.False(Chat.GetChatRecordUserData(10002).isRead);

        Chat.SendPersonHistoryGetChatMsgReq(10002, Friends.GetFriendInfoData(10002));
        // Reopening the chat shows all five messages, including the one received while it was
        // closed.
        Game.Until(() => Bubbles().Length == 5);
    }

    [Fact]
    public void LongTextIsCutToTheContentFieldAndBackspaceRemovesOnlyAWholeFace()
    {
        LoggedIn();
        ChatWith(10002);
        // 600 characters are entered and only the first 480 are sent.
        Input.text = new string('a', 600);
        Game.Click("Bg/BottomInfo/BtnSend");
        Game.Until(() => LastSent != "在吗");
        Assert.Equal(new string('a', 480), LastSent);

        // Removing the closing > of a sprite tag deletes the whole tag, leaving "hi". Plain text
        // with = and digits is left as typed.
        Input.text = "hi<sprite=12>";
        Input.text = "hi<sprite=12";
        Assert.Equal("hi", Input.text);
        Input.text = "I paid a=1000";
        Input.text = "I paid a=100";
        Assert.Equal("I paid a=100", Input.text);
    }

    [Fact]
    public void APictureFromThePhoneIsUploadedSentAndOpensFullSize()
    {
        LoggedIn();
        ChatWith(10002);
        // Writes a file starting with the PNG signature, with width at bytes 18–19 and height at
        // 22–23, high byte first. For example, 1500 is written as 5 and 220.
        string Png(string name, int w, int h)
        {
            var d = new byte[33];
            new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }.CopyTo(d, 0);
            d[18] = (byte)(w >> 8); d[19] = (byte)w; d[22] = (byte)(h >> 8); d[23] = (byte)h;
            File.WriteAllBytes(Application.persistentDataPath + "/" + name, d);
            return Application.persistentDataPath + "/" + name;
        }
        var manager = GameObject.Find("GameManager");
        // The big image is sent first and the scaled one second. The sent content must be two OSS
        // sprite paths, ending 0.jpg and 1.jpg, joined by a comma.
        manager.SendMessage("SourcePhoto", Png("big.png", 1500, 1000));
        manager.SendMessage("ScalePhoto", Png("small.png", 300, 200));
        Game.Until(() => Game.Node("Cell1/Self/SpritArea/sprit")?.GetComponent<Image>().sprite != null);
        Assert.Matches("^" + SDKManager.ossSpritPath + @"\S+0\.jpg," + SDKManager.ossSpritPath + @"\S+1\.jpg$", LastSent);
        Game.Click("Cell1/Self/SpritArea/sprit");
        Game.Until(() => Game.Shown("UISourceImg") && Game.Text("UISourceImg(Clone)/Bg/LoadingTxt") == "");
        // The full-size view keeps the 1500 width and shows it at scale 0.5.
        Assert.Equal(0.5f, Game.Node("Bg/PictureImg").transform.localScale.x);
        Assert.Equal(1500f, Game.Node("Bg/PictureImg").GetComponent<Image>().rectTransform.sizeDelta.x);
    }

    [Fact]
    public void VoiceIsRecordedWhileHeldUploadedAndPlayedBack()
    {
        LoggedIn();
        ChatWith(10002);
        Game.Click("Bg/BottomInfo/BtnYuYin");
        var button = Game.Node("Bg/BottomInfo/BtnYuYinSend");
        // The button is held one second, moved up 100 and released. This is too short: a tip
        // appears, recording stops, volume is 1, and nothing is uploaded even 16 seconds later.
        Pointer.Press(button);
        Player.Run(1);
        Pointer.Move(0, 100);
        Pointer.Release();
        Assert.Contains("录音时间太短", Game.Tips());
        Assert.False(Microphone.IsRecording(null));
        Assert.Equal(1f, Framework.SoundManager.Instance.GetComponent<AudioSource>().volume);
        Player.Run(16);
        Assert.Empty(Game.Server.store.voices);

        Pointer.Press(button);
        // 24000 samples with a 2.5-second hold send a voice. Pressing again at once is refused as
        // too frequent.
        Microphone.Feed(new float[8000 * 3]);
        Player.Run(2.5f);
        Pointer.Release();
        Pointer.Press(button);
        Pointer.Release();
        Assert.Contains("录音太频繁,请慢一点", Game.Tips());
        Game.Until(() => Game.Node("Cell1/Self/BtnYuYinPlay") != null);
        // The sent text is 1|4, and the clip played back lasts 4 seconds.
        Assert.Equal("1|4", LastSent);

        Game.Click("Cell1/Self/BtnYuYinPlay");
        var play = Game.Node("Cell1/Self/BtnYuYinPlay");
        Game.Until(() => play.GetComponent<AudioSource>()?.clip != null);
        Assert.True(play.transform.Find("greenImage").gameObject.activeSelf);
        Assert.Equal(4f, play.GetComponent<AudioSource>().clip.length);
    }

    [Fact]
    public void HoldingPastFifteenSecondsSendsOnceEvenWhenDraggedOutAndBack()
    {
        LoggedIn();
        ChatWith(10002);
        Game.Click("Bg/BottomInfo/BtnYuYin");
        Pointer.Press(Game.Node("Bg/BottomInfo/BtnYuYinSend"));
        Microphone.Feed(new float[8000 * 15]);
        // Holding 15.5 seconds sends without a release: one voice is stored and 1|16 is sent.
        Player.Run(15.5f);
        Game.Until(() => Game.Server.store.voices.Count == 1);
        Game.Until(() => LastSent.Contains('|'));
        Assert.Equal("1|16", LastSent);
        // Dragging out and back and then releasing must not store a second voice.
        Pointer.Move(0, 100);
        Pointer.Move(0, -100);
        Pointer.Release();
        Game.Settle(0.5f);
        Assert.Single(Game.Server.store.voices);
    }

    [Fact]
    public void AddingAFriendByIdChecksTheIdAndAsksTheServer()
    {
        LoggedIn(100004);
        Game.Click("Bg/BtnMenue");
        Game.Until(() => Game.Node("BtnGroup/AddFriendsBtn") != null);
        Game.Click("BtnGroup/AddFriendsBtn");
        Game.Until(() => Game.Shown("UIAddFriends"));
        // The sure button is absent while the field is empty.
        Assert.Null(Game.Node("SearchBg/SureBtn"));
        Game.Type("SearchBg/InputField", "100004");
        Game.Click("SearchBg/SureBtn");
        Assert.Contains("不能添加自己为好友", Game.Tips());
        // The id 20000 is submitted with no result asserted before the next try.
        Game.Type("SearchBg/InputField", "20000");
        Game.Click("SearchBg/SureBtn");
        Game.Type("SearchBg/InputField", "999999");
        Game.Click("SearchBg/SureBtn");
        Game.Until(() => Game.Shown("UIDisplayTips"));
        Assert.Equal("该用户不存在", Game.Text("UIDisplayTips(Clone)/tipText"));
        Game.Click("UIDisplayTips(Clone)/BtnSure");
        Game.Type("SearchBg/InputField", "200005");
        Game.Click("SearchBg/SureBtn");
        Game.Until(() => Friends.showFriendInfoData != null);
        // The name arrives as a char array padded with NUL characters, which are trimmed before
        // comparing.
        Assert.Equal("孙七", new string(Friends.showFriendInfoData.name).TrimEnd('\0'));
    }

    [Fact]
    public void FriendRequestsWaitingAtLoginOrPushedAreAnsweredFromTheAddressBook()
    {
        // Seeds a request from 100004 waiting for 10001 before login. 200005's request is pushed
        // after login.
        Game.LogIn(seed: s =>
        {
            s.users.Add(new StandIn.User { id = 200005, account = "200005", name = "孙七" });
            s.friendRequests.Add(new[] { 100004, 10001 });
            FiveFriends(s);
        });
        var log = new List<string>();
        // Server log lines are collected only from here on.
        Game.Server.Log = log.Add;
        Game.Until(() => Game.Node("AddrBookList/Cell0/RedPoint") != null);
        Assert.Equal("新的社友", Game.Text("AddrBookList/Cell0/NameText"));
        Game.AtTop("AddrBookList/Cell0", "Bg/AddrBookPanel");
        // The count is 1 for the request waiting at login and 2 after the push.
        Assert.Equal("1", Game.Text("AddrBookList/Cell0/RedPoint/Text"));
        Assert.Equal("群聊", Game.Text("AddrBookList/Cell1/NameText"));
        Game.Server.Command("friendreq 200005 10001");
        Game.Until(() => Game.Node("AddrBookList/Cell0/RedPoint/Text")?.GetComponent<Text>().text == "2");

        Game.Click("AddrBookList/Cell0");
        Game.Until(() => Game.Shown("UIApplyFriendList"));
        // The list is opened, left and opened again before its rows are read.
        Game.Click("UIApplyFriendList(Clone)/Bg/TopPanel/BtnBack");
        Game.Click("AddrBookList/Cell0");
        var rows = Game.Node("UIApplyFriendList(Clone)/Bg/ScrollPanel/Content").GetComponentsInChildren<ApplyFriendItem>();
        // 赵六, from 100004, is accepted, and 孙七, from 200005, is rejected. The server log must show
        // each answer once.
        Assert.Equal(new[] { "赵六", "孙七" }, rows.Select(r => r.NameText.text));
        Pointer.Click(rows[0].BtnAdd.gameObject);
        Pointer.Click(rows[1].BtnDel.gameObject);
        // Accepting swaps the row's add button for the added text at once.
        Assert.True(rows[0].TextYiTianJia.activeSelf);
        Assert.False(rows[0].BtnAdd.gameObject.activeSelf);
        Game.Until(() => Friends.GetFriendInfoData(100004) != null);
        Game.Frames(1);
        Assert.False(Listed("AddrBookList", "赵六"));
        Pointer.Drag(Game.Node("Bg/AddrBookPanel"), 0, 300);
        Game.Settle();
        Assert.True(Listed("AddrBookList", "赵六"));
        Assert.Single(log, l => l.Contains("answers the friend request of 100004: yes"));
        Assert.Single(log, l => l.Contains("answers the friend request of 200005: no"));
        Assert.Null(Game.Node("AddrBookList/Cell0/RedPoint"));

        var found = Row("SeachAddMbCell").GetComponent<SeachAddMbCell>();
        // Each "00" found in 100004 is wrapped in a colour tag, giving 1, 00, 00, 4.
        found.InitData(Friends.GetFriendInfoData(100004), "00");
        Assert.Equal("1<color=#378FFF>00</color><color=#378FFF>00</color>4", found.IdText.text);
    }

    [Fact]
    public void TheMenuAddsFriendsScansAndSharesToWeChatAndQQ()
    {
        LoggedIn();
        Game.Click("Bg/BtnMenue");
        Game.Until(() => Game.Node("BtnGroup/ScanBtn") != null);
        Game.Click("BtnGroup/ScanBtn");
        // Scanning opens the device camera and closes the menu, and each share button closes it
        // too.
        Game.Until(() => GameObject.Find("DeviceCamera(Clone)") != null);
        Assert.False(Game.Shown("UIMenue"));
        Game.Click("Bg/BtnMenue");
        Game.Until(() => Game.Node("BtnGroup/ShareBtn") != null);
        Game.Click("BtnGroup/ShareBtn");
        Game.Click("SharePannel/bg/FreindCircle");
        var share = ShareSDK.Shares.Last();
        Assert.Equal(PlatformType.WeChatMoments, share.type);
        Assert.False(Game.Shown("UIMenue"));
        foreach (var (button, type) in new[] { ("QQshare", PlatformType.QQ), ("QQZone", PlatformType.QZone) })
        {
            Game.Click("Bg/BtnMenue");
            Game.Until(() => Game.Node("BtnGroup/ShareBtn") != null);
            Game.Click("BtnGroup/ShareBtn");
            Game.Click("SharePannel/bg/" + button);
            var qq = ShareSDK.Shares.Last();
            Assert.Equal(type, qq.type);
            // The QQ and QZone shares carry the moments share's title and text, with its url under
            // titleUrl.
            Assert.Equal(new[] { share.content.fields["title"], share.content.fields["text"], share.content.fields["url"] },
                new[] { qq.content.fields["title"], qq.content.fields["text"], qq.content.fields["titleUrl"] });
        }
    }

    [Fact]
    public void ARepeatedMessageTakesTheStoredOneAndKeepsItsTarget()
    {
        Engine.Start();
        // The stored notify has index 7 for 10002. A second one with the same index and no target
        // or sender takes both from it, and only one entry of index 7 remains.
        var first = new LogonSendChatMsgNotify { maxIndex = 7, targetId = 10001, senderid = 10002 };
        Chat.AddLogonSendChatMsgNotify(10002, first);
        var again = new LogonSendChatMsgNotify { maxIndex = 7 };
        Chat.AddLogonSendChatMsgNotify(10002, again);
        Assert.Equal(10001, again.targetId);
        Assert.Equal(10002, again.senderid);
        Assert.Single(Chat.chatToFriendsMsg[10002], m => m.maxIndex == 7);
    }
}
