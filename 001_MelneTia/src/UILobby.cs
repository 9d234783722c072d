/*
 * The lobby page. Awake wires the game and menu buttons and finds the recent-chat list. Active
 * fills that list from the shared chat record list and attaches four event handlers, and Hide
 * detaches the same four. Chat record events redraw the list, and friend-request events refresh
 * the address book.
 */
using UnityEngine;
using UnityEngine.UI;
using Framework;
using MelneTia.UI;

/// <summary>
/// 大厅：登录后显示，进入游戏大厅与菜单；最近聊天与通讯录
/// </summary>
public class UILobby : TTUIPage
{
    private ChatMemberInfinityList chatList;

    /// <summary>
    /// HideOther makes the lobby hide the other pages when it shows.
    /// </summary>
    public UILobby() : base(UIType.Normal, UIMode.HideOther, UICollider.None, UIMove.None)
    {
        uiPath = "UILobby.prefab";
    }

    public override void Awake(GameObject go)
    {
        base.Awake(go);
        Util.Get<Button>(gameObject, "Bg/BtnGame").onClick.AddListener(() => ShowPage("UIGame"));
        Util.Get<Button>(gameObject, "Bg/BtnMenue").onClick.AddListener(() => ShowPage("UIMenue"));
        chatList = Util.Get<ChatMemberInfinityList>(gameObject, "Bg/ChatPanel/ChatList");
    }

    public override void Active()
    {
        base.Active();
        // The list is given the shared list itself, so a later redraw picks up records that were
        // added to it since.
        chatList.InitFirstDataProvider(ChatSystemDataMode.GetInstance().chatRecordsList);
        // 聊天记录增加、更新，或登录后从服务端载入（红点事件）时重新显示
        EventMgr.Instance.AttachListener(EventConst.UIChatRecord_AddChatRecord, EventChatRecord);
        EventMgr.Instance.AttachListener(EventConst.UIChatRecord_UpdateChatRecord, EventChatRecord);
        EventMgr.Instance.AttachListener(EventConst.UILogin_RedPoint, EventChatRecord);
        // 加好友申请到达（在线推送或登录时的列表）时重新显示通讯录，新的社友显示等待的个数
        EventMgr.Instance.AttachListener(EventConst.UILogin_ADDfRDNotify, EventAddFriendNotify);
    }

    private bool EventChatRecord(EventData data)
    {
        // Rebuilds the rows from the list set in Active instead of starting over.
        chatList.RefreshDataProviders();
        return false;
    }

    private bool EventAddFriendNotify(EventData data)
    {
        FriendDataMode.GetInstance().RefreshAddrBook();
        return false;
    }

    /// <summary>
    /// Each handler attached in Active is detached here, so keep the two sets matched when adding
    /// an event.
    /// </summary>
    public override void Hide()
    {
        base.Hide();
        EventMgr.Instance.DetachListener(EventConst.UIChatRecord_AddChatRecord, EventChatRecord);
        EventMgr.Instance.DetachListener(EventConst.UIChatRecord_UpdateChatRecord, EventChatRecord);
        EventMgr.Instance.DetachListener(EventConst.UILogin_RedPoint, EventChatRecord);
        EventMgr.Instance.DetachListener(EventConst.UILogin_ADDfRDNotify, EventAddFriendNotify);
    }
}
