/*
 * Clickable cell for one play session in a list. It shows the session name and adds a red label
 * when forbidrob is set. A click looks the session up again by id and checks that it and the
 * current group are still valid. Only then does it open the loading page, store the selection and
 * request that session's chat history; otherwise it shows a tip.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using XLua;

/// <summary>
/// desc:场次list中item
/// </summary>
[Hotfix]
public class CrowdItemCell : MonoBehaviour
{
    public Text CrowdName;
    public CircleImage gameIcon; //头像;
    public GameObject RedPoint; //小红点;
    public GroupPlayInfo data;
    public void Awake()
    {
        // Requires a Button on the same object.
        transform.GetComponent<Button>().onClick.AddListener(() => { OnClickEnterGame(); });
    }

    public void InitData(GroupPlayInfo group)
    {
        data = group;
        CrowdName.text = data.name + "场次";
        if (group.forbidrob)
        {
            // Rich-text color markup; the Text must have rich text enabled for it to render as a
            // tag.
            CrowdName.text = data.name + "场次 - <color=#FF0000>禁抢</color>" ;
        }    
    }

    private void OnClickEnterGame()
    {
        if (data != null && data.enable)
        {
            //进入;
            int groupId = GroupDataMode.GetInstance().GetCurrentGroupId();
            GroupPlayInfo playInfo = GroupDataMode.GetInstance().GetGroupPlayInfoById(data.id);
            // The cached data may be stale, so validity is rechecked on the fresh record.
            if (groupId > 0 && playInfo != null && playInfo.enable)
            {
                // The fresh record replaces the cached one, so the stored selection reflects the
                // latest state.
                data = playInfo;
                TTUIPageManager.GetInstance().ShowPage("UILoading");
                GroupDataMode.GetInstance().SetSelectGroupPlayInfo(data);
                ChatSystemDataMode.GetInstance().SendCrowdHistoryGetChatMsgReq(groupId, data.id);
            }
            else
            {
                UIBoxPanel.Instance.ShowTip("该场次已经不存在", FlyType.Fly_Down2Up);
            }
        }
        else
        {
            UIBoxPanel.Instance.ShowTip("无法找到该场次信息", FlyType.Fly_Down2Up);
        }
    }
}
