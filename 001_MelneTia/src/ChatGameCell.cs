/*
 * Renders one chat message in a reusable list cell. It shows the self or other red-packet field
 * depending on whether the sender is the logged-in user, and sets the cell's RectTransform height
 * from that field's bubble height. It also shows one time label, the today style or the earlier
 * style, unless the message has isSameMinute set. OnRenderer, also reached through
 * RefreshRenderer, feeds mData into InitData. The first time a message is rendered, it marks the
 * message and asks ChatGameInfinityList to recompute sizes. GetCellHeigh and
 * UpdateRedPacketImagState read mData, so data must be bound before they are called.
 */
using UnityEngine;
using UnityEngine.UI;
using Framework;

public class ChatGameCell : DynamicInfinityItem2
{

	public RedPacketField selfField;
	public RedPacketField otherField;
    public Text chatTimeText;
    public Text chatTimePastText;
    void Awake()
	{
		// Default look before any data is bound: only the other-side field is visible and both
		// time labels are hidden.
		selfField.gameObject.SetActive(false);
		otherField.gameObject.SetActive(true);
		chatTimeText.transform.parent.gameObject.SetActive (false);
		chatTimePastText.transform.parent.gameObject.SetActive (false);
	}

	public void ClearData()
	{
		// After this, GetCellHeigh and UpdateRedPacketImagState would dereference a null message
		// until data is bound again.
		mData = null;
		mDRect = null;
		selfField.ClearData ();
		otherField.ClearData ();
		chatTimeText.transform.parent.gameObject.SetActive (false);
		chatTimePastText.transform.parent.gameObject.SetActive (false);
	}

	public void InitData(LogonSendChatMsgNotify data)
	{
		// Both fields are hidden first so a reused cell never keeps the previous message's side
		// visible.
		selfField.gameObject.SetActive(false);
		otherField.gameObject.SetActive(false);
		if (LoginDataMode.GetInstance ().IsMySelfUserId (data.senderid))
		{
			selfField.gameObject.SetActive(true);
			selfField.InitContent(data);
		}
		else
		{
			otherField.gameObject.SetActive(true);
			otherField.InitContent(data);
		}
		// The height must be read after InitContent, because it comes from the field's bubble.
		// GetCellHeigh picks the field by mData's sender, not by this parameter, so the two must
		// be the same message, as they are in OnRenderer.
		Vector2 newSize=GetComponent<RectTransform>().sizeDelta;
		newSize = new Vector2(newSize.x,GetCellHeigh());
		GetComponent<RectTransform>().sizeDelta=newSize;
		chatTimeText.transform.parent.gameObject.SetActive (false);
		chatTimePastText.transform.parent.gameObject.SetActive (false);

		if (CommonTool.IsToDay((uint)data.sendtime))
        {
             chatTimeText.transform.parent.gameObject.SetActive (true);
			chatTimeText.text=CommonTool.GetChatShowTime((uint)data.sendtime);
		}
		else
        {
			chatTimePastText.transform.parent.gameObject.SetActive (true);
			chatTimePastText.text=CommonTool.GetChatShowTime((uint)data.sendtime);
		}
		// isSameMinute overrides the choice above and hides both labels.
		if (data.isSameMinute) {
			chatTimeText.transform.parent.gameObject.SetActive (false);
			chatTimePastText.transform.parent.gameObject.SetActive (false);
		}
			
	}

	public override int GetCellHeigh ()
	{
		LogonSendChatMsgNotify data = (LogonSendChatMsgNotify)mData;
		int heigh=0;
        if (LoginDataMode.GetInstance().IsMySelfUserId(data.senderid))
        {
            heigh = selfField.GetTalkBgHeigh();
        }
        else
        {
            heigh = otherField.GetTalkBgHeigh();
        }
		return heigh;
	}

    protected override void OnRenderer()
    {
        base.OnRenderer();
        LogonSendChatMsgNotify data = (LogonSendChatMsgNotify)mData;
        InitData(data);
        //初始化模型宽高等的时候调用一次
		if (!data.initFlag) {
			data.initFlag = true;
			ChatGameInfinityList.Instance.UpdateListSizeDelta(this);//刷新一次宽高
		}

    }

	public void UpdateRedPacketImagState()
	{
		LogonSendChatMsgNotify data = (LogonSendChatMsgNotify)mData;
		if (LoginDataMode.GetInstance ().IsMySelfUserId (data.senderid))
		{
			// Logon_Get maps to image state 0, and any other byState maps to 2.
			if (data.byState == (int)QiangHongBaoState.Logon_Get)
			{
				selfField.SetRedPacketImagState(0);
			}
			else
			{
				selfField.SetRedPacketImagState(2);
			}
		}
		else
		{
			if (data.byState == (int)QiangHongBaoState.Logon_Get)
			{
				otherField.SetRedPacketImagState(0);
			}
			else
			{
				otherField.SetRedPacketImagState(2);
			}
		}
	}

	/// <summary>
	/// Public entry that re-runs the full protected render on the current mData.
	/// </summary>
	public void RefreshRenderer()
	{
		OnRenderer ();
	}
}
