/*
 * Page listing the pending friend requests held in FriendDataMode.mFriendAddNfDic. Each Active
 * hides the old rows and rebuilds one ApplyFriendItem per request from the current dictionary.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MelneTia.UI;

/// <summary>
/// 新的社友：等待回复的加好友申请，每条一行 ApplyFriendItem，接受后显示已添加
/// </summary>
public class UIApplyFriendList : TTUIPage
{
    public UIApplyFriendList() : base(UIType.Fixed, UIMode.DoNothing, UICollider.Normal, UIMove.RightToLeft)
    {
        uiPath = "ChatSystem.UIApplyFriendList.prefab";
    }

    public override void Awake(GameObject go)
    {
        base.Awake(go);
        GetComponeent<Button>("Bg/TopPanel/BtnBack").onClick.AddListener(Hide);
    }

    public override void Active()
    {
        base.Active();
        // Copied into a list so that rows can be matched to requests by index.
        var notifies = new List<FriendAddNotify>(FriendDataMode.GetInstance().mFriendAddNfDic.Values);
        GameObject content = transform.Find("Bg/ScrollPanel/Content").gameObject;
        CommonTool.HideAllUIGridChild(content);
        var rows = CommonTool.GetUIGridChildList(content, transform.Find("Bg/ApplyFriendItem").gameObject, "ApplyFriendItem", notifies.Count);
        for (int i = 0; i < rows.Count; i++)
        {
            ApplyFriendItem item = rows[i].GetComponent<ApplyFriendItem>();
            item.InitData(notifies[i]);
            // Clicking add also runs ClearData on that row, which is what switches it to the added
            // state.
            item.BtnAdd.onClick.AddListener(item.ClearData);
        }
    }
}
