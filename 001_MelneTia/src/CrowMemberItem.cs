/*
 * A row in the group member list that shows a member's head image, name and ID and marks the
 * group's creator or a manager with a badge. The list binds data and calls OnRenderer, which casts
 * mData and fills the row through InitData. Pressing the menu button queues a
 * UICrowMemberList_ShowOper event carrying this row's member.
 */
using UnityEngine;
using UnityEngine.UI;
using Framework;
public class CrowMemberItem : DynamicInfinityItem
{
    public CircleImage headIcon;
    public Text NameText;
    public Text IdText;
    public GameObject img_creater;
    public GameObject img_manager;
    public Button BtnMenu;

    public FriendGroupOneMemberInfo data;

    private void Awake()
    {
        BtnMenu.onClick.AddListener(() =>
        {
            OnClickCrowMemberItem();
        });
    }

    void OnClickCrowMemberItem()
    {
        EventMgr.Instance.QueueEventData(EventConst.UICrowMemberList_ShowOper, data);
    }

    protected override void OnRenderer()
    {
        base.OnRenderer();
        InitData((FriendGroupOneMemberInfo)mData);
    }

    //刷新数据
    public void InitData(FriendGroupOneMemberInfo frd)
    {
        data = frd;
        string url = CommonTool.GetStringByCharArray(frd.headURL);
        StartCoroutine(PlayerDataMode.GetHead(url, data.iUserID, headIcon.gameObject));
        NameText.text = new string(frd.name).TrimEnd('\0');
        IdText.text = frd.iUserID.ToString();

        // Both badges are hidden first because rows are reused for different members; otherwise a
        // row that last showed a creator would keep that badge. At most one badge is then shown.
        img_creater.gameObject.SetActive(false);
        img_manager.gameObject.SetActive(false);
        if (data.iPower == (int)eCrowdHeadState.Boss)
        {
            //创建者
            img_creater.gameObject.SetActive(true);
        }
        else if (data.iPower == (int)eCrowdHeadState.Manager)
        {
            //管理员
            img_manager.gameObject.SetActive(true);
        }
    }

    //清除data数据
    public void ClearData()
    {
        NameText.text = string.Empty;
    }

    /// <summary>
    /// Reruns the full render from mData, which is how CrowMemberInfinityList refreshes a single
    /// updated member.
    /// </summary>
    public void RefreshContent()
    {
        OnRenderer();
    }
}
