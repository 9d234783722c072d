/*
 * Exercises the group info page and the member lists: renaming, changing the notice, the power
 * checks for owner, manager and member, search, setting managers, kicking, leaving and joining,
 * and the online-members tabs with paging. Each test logs in through GroupGameTests.InSession with
 * a seed step that keeps the first seeded group in Group and can add extra members. The test then
 * opens pages from the chat menu. Assertions check both the UI and the seeded group record, and
 * Game.Until and Game.Settle let replies land before each check.
 */
using System.Linq;
using UnityEngine.UI;
using Xunit;

/// <summary>Group info and member management (J13, J14).</summary>
public class MemberTests
{
    /// <summary>
    /// Path prefixes of the info page content, the member list page and the online members page;
    /// every other path is appended to one of them.
    /// </summary>
    const string Info = "UICrowdInfo(Clone)/Bg/Record/ScrollPanel/Viewport/Content/", List = "UICrowMemberList(Clone)/Bg/", Online = "UICrowMemberOnline(Clone)/Bg/";
    /// <summary>
    /// The newest tip, or null when none has been shown yet.
    /// </summary>
    static string Tip() => Game.Tips().LastOrDefault();
    /// <summary>
    /// The first seeded group, kept so assertions can check its name, notice, members and managers
    /// after UI actions.
    /// </summary>
    static StandIn.Group Group;

    /// <summary>In the group's info, with more members after the three seeded ones.</summary>
    static void InInfo(string id, int more = 0)
    {
        GroupGameTests.InSession(id, seed: s =>
        {
            Group = s.groups[0];
            // Extra members get ids counting up from 20001. With more = 9 they are 20001 to 20009,
            // and with more = 0 the loop adds none because the bound is 20000.
            for (int m = 20001; m <= 20000 + more; m++) { s.users.Add(new StandIn.User { id = m, account = m.ToString(), name = "员" + m }); Group.members.Add(m); }
        });
        Game.Click("UIChatGame(Clone)/Bg/TopPanel/BtnMenu");
        // Also waits for loading to end, so the page shows the reply's data.
        Game.Until(() => Game.Shown("UICrowdInfo") && !Game.Shown("UILoading"));
    }

    static void Edit(string button, string text, string tip)
    {
        // Opens the name entry panel from the given info button, submits the text, and waits until
        // the expected tip shows and loading has ended.
        Game.Click(Info + button);
        Game.Type("FillInCrowdNamePanel/Bg/InputField", text);
        Game.Click("FillInCrowdNamePanel/Bg/BtnSubmit");
        Game.Until(() => Tip() == tip && !Game.Shown("UILoading"));
    }

    static void InList(string id, int more = 0)
    {
        InInfo(id, more);
        Game.Click(Info + "ContentPanel/BtnChaKan");
        // The third row's id label appearing means the three seeded members are listed.
        Game.Until(() => Game.Node(List + "ContentPanel/List/Cell2/IdText") != null);
    }

    /// <summary>In the online members of 10001's group, once the first tab's reply has landed, so no later tab's reply is overtaken by it.</summary>
    static void InOnline(int more)
    {
        InList("10001", more);
        Game.Click(List + "TopPanel/BtnMenu");
        // At first only 10001 is online, so the first tab's result is that single id.
        Game.Until(() => Ids(Online).SequenceEqual(new[] { "10001" }) && !Game.Shown("UILoading"));
    }

    /// <summary>
    /// Collects every id label under a page's list in child order, which is the row order the
    /// assertions compare.
    /// </summary>
    static string[] Ids(string page) => Game.Node(page + "ContentPanel/List").GetComponentsInChildren<Text>().Where(t => t.name == "IdText").Select(t => t.text).ToArray();

    static void Oper(string cell, string tog)
    {
        // Opens a row's operation panel. With tog null it stops there so a refusal can be checked;
        // otherwise it picks the toggle and confirms.
        Game.Click(List + "ContentPanel/List/" + cell + "/BtnMenu");
        // The short settle lets the panel or the refusal tip appear before the next click.
        Game.Settle(0.1f);
        if (tog != null) { Game.Click("TogGroup/" + tog); Game.Click("OperPanel/BtnYes"); }
    }

    [Fact]
    public void GroupInfoShowsTheGroupAndTheOwnerRenamesItAndChangesItsNotice()
    {
        InInfo("10001");
        Assert.Equal("扫雷一群", Game.Text(Info + "CrowdName/nameText"));
        Assert.Equal("501", Game.Text(Info + "CrownID/idText"));
        Assert.Equal("共3人", Game.Text(Info + "ContentPanel/TitlePanel/renshuText"));
        // The owner's head cell shows a masked name together with both the creator and the manager
        // marks.
        Assert.Equal("100****", Game.Text("HeadInoPanel/HeadInfoCell(Clone)/nameText"));
        Assert.NotNull(Game.Node("HeadInoPanel/HeadInfoCell(Clone)/img_creater"));
        Assert.NotNull(Game.Node("HeadInoPanel/HeadInfoCell(Clone)/img_manager"));
        // A packet and a claim are sent, and then 10003 leaves. The manager mark on the owner's
        // head cell must still be there after the member info updates.
        Game.Server.Command("packet 10003 1000 5 3 1");
        Game.Server.Command("claim p1005 10002");
        Game.Until(() => ChatGameDataMode.GetInstance().getLuckyMoneyRespDict.ContainsKey("p1005"));
        Game.Server.Command("leave 10003");
        Game.Until(() => !GroupDataMode.GetInstance().chatMemberInfoDic.ContainsKey(10003));
        Game.Settle(0.1f);
        Assert.NotNull(Game.Node("HeadInoPanel/HeadInfoCell(Clone)/img_manager"));

        Edit("CrowdName/Image", "扫雷二群", "修改成功");
        Assert.Equal("扫雷二群", Game.Text(Info + "CrowdName/nameText"));
        Assert.Equal("扫雷二群", Group.name);
        Assert.Null(Game.Node("FillInCrowdNamePanel/Bg"));
        Edit("CrownNotice", "今晚八点福利包", "修改成功");
        Assert.Equal("今晚八点福利包", Game.Text(Info + "CrownNotice/InfoText"));
        // An empty name is refused, and the entry panel stays open with its 16-character limit.
        Edit("CrowdName/Image", "", "修改失败");
        Assert.NotNull(Game.Node("FillInCrowdNamePanel/Bg"));
        Assert.Equal(16, Game.Node("FillInCrowdNamePanel/Bg/InputField").GetComponent<InputField>().characterLimit);
    }

    [Fact]
    public void GroupInfoWithoutAGroupShowsItsPlaceholder()
    {
        Game.LogIn("100004");
        TTUIPageManager.GetInstance().ShowPage("UICrowdInfo");
        Game.Frames(2);
        Assert.Equal("众信火火火", Game.Text(Info + "CrowdName/nameText"));
    }

    [Fact]
    public void OnlyTheOwnerRenamesAndOnlyOwnerOrManagerChangeTheNoticeOrSeeTheMembers()
    {
        InInfo("10003");
        // The plain member 10003 gets the same refusal tip from all three buttons.
        foreach (var b in new[] { "CrowdName/Image", "CrownNotice", "ContentPanel/BtnChaKan" })
        {
            Game.Click(Info + b);
            Assert.Equal("权限不足！", Tip());
        }
        Assert.Null(Game.Node("FillInCrowdNamePanel/Bg"));
        Assert.False(Game.Shown("UICrowMemberList"));
        // A pushed power update to 2 takes effect without logging in again, and the member list
        // button then opens the list.
        Game.Server.Push(10003, 106, 20, new GroupMemberPowerUpdate { iSetUserID = 10003, iPower = 2 });
        Game.Until(() => LoginDataMode.GetInstance().mLoginResponse.iPower == 2);
        Game.Click(Info + "ContentPanel/BtnChaKan");
        Assert.True(Game.Shown("UICrowMemberList"));

        // 10002 may change the notice and open the member list, but may not rename the group.
        InInfo("10002");
        Game.Click(Info + "CrowdName/Image");
        Assert.Equal("权限不足！", Tip());
        Edit("CrownNotice", "管理员的公告", "修改成功");
        Assert.Equal("管理员的公告", Group.notice);
        Game.Click(Info + "ContentPanel/BtnChaKan");
        Assert.True(Game.Shown("UICrowMemberList"));
    }

    [Fact]
    public void MemberListSearchesSetsManagersAndKicksAndShowsWhoLeft()
    {
        InList("10001");
        // Scrolling to the top makes Cell0 to Cell2 the rows of 10001, 10002 and 10003.
        Game.AtTop(List + "ContentPanel/List/Cell0", List + "ContentPanel");
        Assert.Equal(new[] { "10001", "10002", "10003" }, Ids(List));
        // An operation on one's own row is refused before any confirm button exists.
        Oper("Cell0", null);
        Assert.Equal("不能对自己进行操作", Tip());
        Assert.Null(Game.Node(List + "OperPanel/BtnYes"));

        Oper("Cell2", "TogSetMn");
        Game.Until(() => Game.Node(List + "ContentPanel/List/Cell2/img_manager") != null);
        Assert.Contains(10003, Group.managers);
        // Setting a manager must not be announced as someone leaving.
        Assert.DoesNotContain(Game.Tips(), t => t.Contains("离开"));

        Game.Type(List + "SearchBg/InpId", "10003");
        Game.Click(List + "SearchBg/BtnSearch");
        Game.Settle(0.1f);
        Assert.Equal(new[] { "10003" }, Ids(List));
        // Searching "1000" brings all three rows back.
        Game.Type(List + "SearchBg/InpId", "1000");
        Game.Click(List + "SearchBg/BtnSearch");
        Game.Settle(0.1f);
        Assert.Equal(new[] { "10001", "10002", "10003" }, Ids(List));

        Oper("Cell2", "TogKick");
        // A kick is announced as the member leaving, and 10003 is removed from the group record.
        Game.Until(() => Ids(List).Length == 2 && Tip() == "王五已经离开了群");
        Assert.DoesNotContain(10003, Group.members);
        Game.Server.Command("leave 10002");
        Game.Until(() => Ids(List).SequenceEqual(new[] { "10001" }) && Tip() == "李四已经离开了群");
    }

    [Fact]
    public void AManagerMayOnlyKickMembers()
    {
        // Here 10002 is a manager, and nine extra members, 20001 to 20009, make the list long
        // enough to scroll.
        InList("10002", 9);
        Oper("Cell0", null);
        Assert.Equal("不能操作群主", Tip());
        Oper("Cell2", null);
        // For a manager the panel opens on the normal-member toggle with no set-manager toggle,
        // and confirming that choice is refused.
        Assert.True(Game.Node(List + "OperPanel/TogGroup/TogSetNor").GetComponent<Toggle>().isOn);
        Assert.Null(Game.Node(List + "OperPanel/TogGroup/TogSetMn"));
        Game.Click("OperPanel/BtnYes");
        Assert.Equal("你不是群主没有权限", Tip());
        Game.Click("TogGroup/TogKick");
        Game.Click("OperPanel/BtnYes");
        Game.Until(() => !Group.members.Contains(10003) && !Ids(List).Contains("10003"));
        // After the kick, a 600-unit drag must bring the last extra member, 20009, into view.
        UnityEngine.EventSystems.Pointer.Drag(Game.Node(List + "ContentPanel"), 0, 600);
        Game.Settle();
        Assert.True(Game.InView(Game.Row(List + "ContentPanel/List", "20009"), Game.Node(List + "ContentPanel").transform));
    }

    [Fact]
    public void OnlineMembersByTheReplysTabWithTheirOwnSearchAndKick()
    {
        InOnline(0);
        // Tab 1 lists two rows, the first with the outline mark. Tab 0 lists only 10001, with the
        // online mark.
        Game.Click(Online + "Group/Tog1");
        Game.Until(() => Ids(Online).Length == 2 && !Game.Shown("UILoading"));
        Game.AtTop(Online + "ContentPanel/List/Cell0", Online + "ContentPanel");
        Assert.NotNull(Game.Node(Online + "ContentPanel/List/Cell0/outline"));
        Game.Click(Online + "Group/Tog0");
        Game.Until(() => Ids(Online).SequenceEqual(new[] { "10001" }));
        Assert.NotNull(Game.Node(Online + "ContentPanel/List/Cell0/online"));
        // The page's own search finds 10003 even though the current tab listed only 10001.
        Game.Type(Online + "SearchBg/InpId", "10003");
        Game.Click(Online + "SearchBg/BtnSearch");
        Game.Until(() => Ids(Online).SequenceEqual(new[] { "10003" }));

        // Tab 3 lists all three members. Kicking from it goes through a confirmation hint that
        // names the member, and the list drops to two.
        Game.Click(Online + "Group/Tog3");
        Game.Until(() => Ids(Online).Length == 3 && !Game.Shown("UILoading"));
        Game.Type(Online + "SearchBg/InpId", "10002");
        Game.Click(Online + "SearchBg/BtnSearch");
        // No wait is used here: the search result must be there right after the click.
        Assert.Equal(new[] { "10002" }, Ids(Online));
        Game.Click(Online + "ContentPanel/List/Cell0/BtnMenu");
        Game.Until(() => Game.Node("PopupRoot/UIHintPanel/Bg") != null);
        Assert.Contains("李四 ID:10002", Game.HintText());
        Game.Click("PopupRoot/UIHintPanel/Bg/bg/SureBtn");
        Game.Until(() => Tip() == "李四已经离开了群" && Ids(Online).Length == 2);
        Assert.DoesNotContain(10002, Group.members);
    }

    [Fact]
    public void AKickAfterANextPageLeavesTheOnlineListWhereItIs()
    {
        // With 210 extra members the group has 213, so the fully loaded list is 213 * 120 = 25560
        // high.
        InOnline(210);
        Game.Click(Online + "Group/Tog3");
        Game.Until(() => Ids(Online).Length > 0 && !Game.Shown("UILoading"));
        var view = Game.Node(Online + "ContentPanel");
        // Pulled past the end until the next page comes; the list then scrolls back to where the first ended.
        Game.Until(() => { UnityEngine.EventSystems.Pointer.Drag(view, 0, 30000); Game.Settle(); return ((UnityEngine.RectTransform)view.transform.GetChild(0)).sizeDelta.y == 213 * 120; });
        // The 1.2-second settle lets the scroll-back finish before the drag to the top.
        Game.Settle(1.2f);
        UnityEngine.EventSystems.Pointer.Drag(view, 0, -30000);
        Game.Settle();
        UnityEngine.EventSystems.Pointer.Click(Game.Row(Online + "ContentPanel/List", "10003").Find("BtnMenu").gameObject);
        Game.Until(() => Game.Node("PopupRoot/UIHintPanel/Bg") != null);
        Game.Click("PopupRoot/UIHintPanel/Bg/bg/SureBtn");
        Game.Until(() => Tip() == "王五已经离开了群");
        Game.Settle(1.2f);
        // After the kick the list must not jump: row 10002 must still be in view.
        Assert.True(Game.Row(Online + "ContentPanel/List", "10002") is UnityEngine.Transform row && Game.InView(row, view.transform));
    }

    [Fact]
    public void AnOnlineTabAnsweredWithAnErrorClosesTheLoadingPage()
    {
        InOnline(0);
        // With 10001 removed from the group, the next tab request gets an error reply, and the
        // loading page opened by the tab must still close.
        Group.members.Remove(10001);
        Game.Click(Online + "Group/Tog1");
        Assert.True(Game.Shown("UILoading"));
        Game.Until(() => !Game.Shown("UILoading"));
    }

    [Fact]
    public void AnAgreedJoinRequestReachesTheMemberListAsAJoin()
    {
        InList("10001");
        var groups = GroupDataMode.GetInstance();
        // Requests the join-check list of group 501, where the request from 10004 names 10002 as
        // referee.
        groups.ReqGroupEnterManagerCheckList(501);
        Game.Until(() => groups.groupEnterManagerCheckList.ContainsKey(10004));
        Assert.Equal(10002, groups.groupEnterManagerCheckList[10004].iReferee);
        // Agreeing shows a join tip and no leave tip, and 10004 is added to the group record.
        groups.ReqGroupEnterManagerCheckResult(501, 10004, true);
        Game.Until(() => Tip() == "玩家10004加入游戏");
        Game.Settle(0.1f);
        Assert.DoesNotContain(Game.Tips(), t => t.Contains("离开"));
        Assert.Contains(10004, Group.members);
    }
}
