/*
 * One message row in the friend chat list. The bubble shown depends on whether senderid is the
 * logged-in user. The row height is taken from that bubble, and a time label shows only when
 * isSameMinute is false, in the today style or the past style. On its first render for a message,
 * the row asks ChatInfinityList to relayout with its real height.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 好友聊天列表的一条消息：自己发的显示 selfField，别人发的显示 otherField
/// </summary>
public class ChatCell : DynamicInfinityItem2
{
    public DialogeField selfField;
    public DialogeField otherField;
    public Text chatTimeText;
    public Text chatTimePastText;

    void Awake()
    {
        selfField.gameObject.SetActive(false);
        otherField.gameObject.SetActive(true);
        chatTimeText.transform.parent.gameObject.SetActive(false);
        chatTimePastText.transform.parent.gameObject.SetActive(false);
    }

    //发送者对应的框体
    DialogeField GetField()
    {
        // mData has to be a LogonSendChatMsgNotify, or this cast throws.
        LogonSendChatMsgNotify data = (LogonSendChatMsgNotify)mData;
        return LoginDataMode.GetInstance().IsMySelfUserId(data.senderid) ? selfField : otherField;
    }

    public void InitData(LogonSendChatMsgNotify data)
    {
        // Both bubbles are hidden first, because a reused row may have shown the other side
        // before.
        selfField.gameObject.SetActive(false);
        otherField.gameObject.SetActive(false);
        DialogeField field = GetField();
        field.gameObject.SetActive(true);
        field.InitContent(data);

        Vector2 newSize = GetComponent<RectTransform>().sizeDelta;
        // The height is read after InitContent fills the bubble, so it reflects the new content.
        GetComponent<RectTransform>().sizeDelta = new Vector2(newSize.x, GetCellHeigh());

        //同一分钟的消息不显示时间
        bool today = CommonTool.IsToDay((uint)data.sendtime);
        chatTimeText.transform.parent.gameObject.SetActive(!data.isSameMinute && today);
        chatTimePastText.transform.parent.gameObject.SetActive(!data.isSameMinute && !today);
        (today ? chatTimeText : chatTimePastText).text = CommonTool.GetChatShowTime((uint)data.sendtime);
    }

    public override int GetCellHeigh()
    {
        return GetField().GetPureCellHeigh();
    }

    protected override void OnRenderer()
    {
        base.OnRenderer();
        LogonSendChatMsgNotify data = (LogonSendChatMsgNotify)mData;
        InitData(data);
        //第一次显示时按实际内容算一次高度
        if (!data.initFlag)
        {
            // initFlag lives on the message data, not on the row, so each message triggers the
            // relayout once even as rows are reused. AddDynamicRect resets it to false.
            data.initFlag = true;
            ChatInfinityList.Instance.UpdateListSizeDelta(this);
        }
    }

    public void UpdateRedPacketImagState(LogonSendChatMsgNotify msg)
    {
        GetField().SetRedPacketImagState(msg);
    }

    public void StopYuYin(string msgId)
    {
        GetField().StopYuYin(msgId);
    }
}
