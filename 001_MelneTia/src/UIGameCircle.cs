/*
 * Lists the play modes that are enabled for the current group. Active clears old cells, shows
 * UILoading and asks GroupDataMode to load the list, passing DelayInit as the callback. DelayInit
 * closes the loading page. If the current group info has a positive group ID and master ID, it
 * collects the enabled entries, sorts them by id and fills one cell per entry from the hidden
 * CrowItemCell template.
 */
using System.Collections.Generic;
using DG.Tweening;
using Framework;
using MelneTia.UI;
using UnityEngine;
using UnityEngine.UI;

public class UIGameCircle : TTUIPage
{
	Text TextTitle;
	Button BtnBack;
    GameObject CrowItemCell;
    Transform Content;

    public UIGameCircle() 
        : base(UIType.Fixed, UIMode.DoNothing, UICollider.Normal, UIMove.RightToLeft)
    {
        uiPath = "GameCentre.UIGameCircle.prefab";
    }

    public override void Awake(GameObject go)
    {
        base.Awake(go);//传入Page皆为空节点
        InitComponent();
    }

    void InitComponent()
    {
        TextTitle = Util.Get("Text", gameObject, "Bg/TopPanel/TextTitle") as Text;
        BtnBack = Util.Get("Button", gameObject, "Bg/TopPanel/BtnBack") as Button;
        Content = Util.Get("Transform", gameObject, "Bg/ScrollView/Viewport/Content").transform;
        CrowItemCell = Util.Get("Transform", gameObject, "Bg/ScrollView/Viewport/Content/CrowItemCell").gameObject;
        CrowItemCell.SetActive(false);

        BtnBack.onClick.AddListener(() =>
        {
            Hide();
        });
    }

	public override void Active ()
	{
		base.Active ();
        // Cells from an earlier showing are hidden before the list is refilled.
        CommonTool.HideAllUIGridChild(Content.gameObject);
        TextTitle.text = "扫雷游戏";

        TTUIPageManager.GetInstance().ShowPage("UILoading");

        // The rest of the filling happens in DelayInit once the data is loaded.
        GroupDataMode.GetInstance().InitGetGroupPlayList(DelayInit);
    }

    public void DelayInit()
    {
        // Runs before any checks, so the loading page closes even when nothing is listed.
        TTUIPageManager.GetInstance().ClosePage("UILoading");

        var friendInfo = GroupDataMode.GetInstance().currentGroupInfo;
        if (friendInfo != null&&friendInfo.iFriendGroupID>0&&friendInfo.iMasterID>0)
        {
            var enumerator = GroupDataMode.GetInstance().groupPlayInfoDic.GetEnumerator();
            var list = new List<GroupPlayInfo>();
            while (enumerator.MoveNext())
            {
                var info = enumerator.Current.Value;
                if (info.enable)
                {
                    list.Add(info);
                }
            }

            if (list.Count > 0)
            {
                //把游戏玩法排序输出
                list.Sort((a, b) =>
                {
                    // Ascending by id. For example, ids 3, 1, 2 are listed as 1, 2, 3.
                    return a.id - b.id;
                });
                var count = list.Count;
                for (int i = 0; i < count; i++)
                {
                    var ceil = CommonTool.GetUIGridChildByChildPrefabButName(Content.gameObject, CrowItemCell, "CrowItemCell");
                    // Cells are named Cell0, Cell1 and so on, in sorted order.
                    ceil.name = "Cell" + i;
                    ceil.GetComponent<CrowdItemCell>().InitData(list[i]);
                }
            }
        }
    }
	public override void Hide () 
	{
		base.Hide ();
	}
}
