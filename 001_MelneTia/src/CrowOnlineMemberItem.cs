/*
 * Pooled row view for the online member list. The base class delivers data to OnRenderer, and
 * InitData fills in head image, name, id, role badge and online state. The menu button queues an
 * event carrying whichever member is currently bound.
 */
using UnityEngine;
using UnityEngine.UI;
using XLua;
using UnityEngine.Events;
using Framework;


/// <summary>
/// desc:在线成员list中item
/// </summary>
[Hotfix]
public class CrowOnlineMemberItem : DynamicInfinityItem
{
    public CircleImage headIcon;
    public Text NameText;
    public Text IdText;

    public GameObject img_creater;//群主;
    public GameObject img_manager;//管理员;

    public Button BtnMenu;

    public GameObject online;
    public GameObject outline;

    public FriendGroupOneMemberInfo data;
    private void Awake()
    {
        // Registered once per instance; the lambda reads data at click time, so a reused pooled
        // item sends its current member.
        BtnMenu.onClick.AddListener(() => { OnClickCrowOnlineMemberItem(); });
    }

    // 点击选择Item  
    private void OnClickCrowOnlineMemberItem()
    {
        EventMgr.Instance.QueueEventData(EventConst.UICrowOnlineMemberList_ShowOper, data);
    }

    protected override void OnRenderer()
    {
        base.OnRenderer();
        // The cast throws if mData is not a FriendGroupOneMemberInfo.
        InitData((FriendGroupOneMemberInfo)mData);
    }

    public void InitData(FriendGroupOneMemberInfo frd)
    {
        //3创建者2管理员
        data = frd;
        var HeadURL = CommonTool.GetStringByCharArray(frd.headURL);
        // The head image loads asynchronously in a coroutine on this item.
        StartCoroutine(PlayerDataMode.GetHead(HeadURL, data.iUserID, headIcon.gameObject));
        var Name = new string(frd.name);
        // The name is a char array, so trailing NUL padding is trimmed before display.
        NameText.text = Name.TrimEnd('\0');
        IdText.text = frd.iUserID.ToString();
        // Both badges are reset first, so a reused item does not keep the previous member's role.
        img_creater.gameObject.SetActive(false);
        img_manager.gameObject.SetActive(false);
        if (data.iPower == (int)eCrowdHeadState.Boss)
        {
            img_creater.gameObject.SetActive(true);
        } else if (data.iPower == (int)eCrowdHeadState.Manager) { 
            img_manager.gameObject.SetActive(true);
        }
        // Exactly one of online/outline ends up active.
        online.SetActive(false);
        outline.SetActive(false);
        if (data.isOnline)
        {
            online.SetActive(true);
        } else { 
            outline.SetActive(true);
        }

    }
    public void ClearData()
    {
        NameText.text = string.Empty;
    }

    public void RefreshContent()
    {
        // Used after SetData, as in UPdateOneDataProvider, to redraw without rebinding.
        OnRenderer();
    }
}
