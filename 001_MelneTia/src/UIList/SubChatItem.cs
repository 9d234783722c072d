/*
 * One recent-chat row. The base class supplies the record in mData and calls OnRenderer to fill
 * the name, last message, time and unread dot. A click marks the chat as read and asks for that
 * friend's history.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 最近聊天列表（ChatMemberInfinityList）的一行：头像、名字、最后一条消息、时间、未读红点；点开和他聊天
/// </summary>
public class SubChatItem : DynamicInfinityItem
{
    public CircleImage headIcon;
    public Text NameText;
    public Text ContentText;
    public Text TimeText;
    public GameObject RedPoint;

    private void Awake()
    {
        this.transform.GetComponent<Button>().onClick.AddListener(OnClickSubChatItem);
    }

    /// <summary>
    /// Nothing happens unless the sender is in the friend list. The red dot is hidden at once,
    /// without waiting for a re-render.
    /// </summary>
    private void OnClickSubChatItem()
    {
        ChatRecordUserData record = (ChatRecordUserData)mData;
        FriendInfoData friend = FriendDataMode.GetInstance().GetFriendInfoData(record.chatUserId);
        if (friend != null)
        {
            ChatSystemDataMode.GetInstance().SetReadChatRecord(record.chatUserId);
            RedPoint.SetActive(false);
            ChatSystemDataMode.GetInstance().SendPersonHistoryGetChatMsgReq(record.chatUserId, friend);
        }
    }

    protected override void OnRenderer()
    {
        base.OnRenderer();
        ChatRecordUserData record = (ChatRecordUserData)mData;
        NameText.text = record.niceName;
        ContentText.text = record.content;
        // receiveTime is cast to uint before it is formatted for display.
        TimeText.text = CommonTool.GetChatShowTime((uint)record.receiveTime);
        RedPoint.SetActive(!record.isRead);
        // The head image loads in a coroutine on this row, so the icon can appear after the text.
        StartCoroutine(PlayerDataMode.GetHead(record.sendHeadUrl, record.chatUserId, headIcon.gameObject));
    }

    /// <summary>
    /// Redraws from the data the row already holds, e.g. after isRead changes.
    /// </summary>
    public void RefreshContent()
    {
        OnRenderer();
    }
}
