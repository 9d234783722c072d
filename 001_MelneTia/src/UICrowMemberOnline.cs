/*
 * Shows a group's member list split across tab toggles, with each tab's pages fetched over HTTP
 * and cached in a parallel MemberRecordInfo entry. Active resets the tabs, enables requests,
 * selects tab 0 and attaches the event listeners; Hide clears state and detaches them. Selecting a
 * tab or receiving a next-page event calls ReqGetRecordList, whose callback merges the returned
 * members into that tab's dictionary and hands the list to mbInfinityList. Searching filters the
 * cached members by ID. The operation event lets the group master kick a member, and the delete
 * event then removes that member from the current tab's cache.
 */
using Framework;
using MelneTia.UI;
using LitJson;
using R_Tools;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UICrowMemberOnline : TTUIPage
{
    public Button BtnBack;
    public Button BtnSeach;
    public CrowMemberOnlineInfinityList mbInfinityList;
    public Transform tranGrid;
    /// <summary>
    /// Empty-state panel, shown whenever the current tab has nothing to display.
    /// </summary>
    GameObject nonRecordPanel;
    /// <summary>
    /// menuTogs and menuRecordsInfo are parallel arrays indexed by tab, both sized in InitComment
    /// from the child count of Bg/Group.
    /// </summary>
    public Toggle[] menuTogs;
    public MemberRecordInfo[] menuRecordsInfo;
    /// <summary>
    /// Tab whose data was last requested; search, paging, redisplay and delete all read
    /// menuRecordsInfo[recordIndex].
    /// </summary>
    int recordIndex = 0;
    /// <summary>
    /// False until Active runs, so toggle changes made while resetting do not start requests.
    /// </summary>
    bool canReqWWW = false;
    /// <summary>
    /// Set when a tab is turned on; the next GrowOnline_NextPage event is ignored once and clears
    /// it.
    /// </summary>
    bool swithTapTog = false;

    #region 控件
    InputField InpId;
    Button BtnSearch;

    #endregion

    public UICrowMemberOnline() : base(UIType.Fixed, UIMode.DoNothing, UICollider.Normal, UIMove.RightToLeft)
    {
        uiPath = "GameCentre.UICrowMemberOnline.prefab";
    }

    /// <summary>
    /// canReqWWW is cleared before the toggles change, so turning tab 0 back on only clears the
    /// grid and sends no request.
    /// </summary>
    public void HideContentRecord()
    {
        recordIndex = 0;
        canReqWWW = false;
        if (menuRecordsInfo != null && menuRecordsInfo.Length > 0)
        {
            for (int i = 0; i < menuRecordsInfo.Length; i++)
            {
                menuRecordsInfo[i].ClearData();
            }
        }
        if (menuTogs != null && menuTogs.Length > 0)
        {
            for (int i = 0; i < menuTogs.Length; i++)
            {
                menuTogs[i].isOn = false;
            }
            menuTogs[0].isOn = true;
        }

        // Reset after the toggles, because turning tab 0 on runs OnChangeMenuValue, which sets
        // this flag.
        swithTapTog = false;

        CommonTool.HideAllUIGridChild(tranGrid.gameObject);
        nonRecordPanel.SetActive(true);
    }

    public override void Awake(GameObject go)
    {
        // InitComment runs after base.Awake, and its lookups are made under this page's
        // gameObject.
        base.Awake(go);
        InitComment();
    }

    void InitComment()
    {
        GameObject obj = GetComponeent("Transform", "Bg/ContentPanel/List").gameObject;
        mbInfinityList = obj.GetComponent<CrowMemberOnlineInfinityList>();
        tranGrid = obj.transform;
        nonRecordPanel = Util.Get("Transform", this.gameObject, "Bg/nonRecordPanel").gameObject;
        nonRecordPanel.SetActive(true);

        BtnBack = Util.Get("Button", gameObject, "Bg/TopPanel/BtnBack") as Button;
        BtnBack.onClick.AddListener(() =>
        {
            OnClickBtnBack();
        });

        InpId = Util.Get("InputField", gameObject, "Bg/SearchBg/InpId") as InputField;        
        BtnSearch = Util.Get("Button", gameObject, "Bg/SearchBg/BtnSearch") as Button;
        BtnSearch.onClick.AddListener(() =>
        {
            OnClickBtnSearch();
        });

        Transform temmenutrans = GetComponeent("Transform", "Bg/Group").transform;
        int m_nMenuCount = temmenutrans.childCount;
        menuTogs = new Toggle[m_nMenuCount];
        menuRecordsInfo = new MemberRecordInfo[m_nMenuCount];
        // Toggles must be named Tog0 to TogN-1 under Bg/Group. Tabs 0 to 3 get record types 0, 1,
        // 2 and 4. Any later tab keeps whatever the MemberRecordInfo constructor sets.
        for (int i = 0; i < m_nMenuCount; i++)
        {
            menuTogs[i] = temmenutrans.Find("Tog" + i).GetComponent<Toggle>();
            // A for-loop variable is shared across iterations. This copy gives each listener its
            // own tab number, so it does not see the loop's final value.
            int index = i;
            menuRecordsInfo[index] = new MemberRecordInfo(index);
            if (i == 0)
            {
                menuRecordsInfo[index].recordType = 0;
            }
            else if (i == 1)
            {
                menuRecordsInfo[index].recordType = 1;
            }
            else if (i == 2)
            {
                menuRecordsInfo[index].recordType = 2;
            }
            else if (i == 3)
            {
                menuRecordsInfo[index].recordType = 4;
            }

            menuTogs[i].onValueChanged.AddListener((bool x) =>
            {
                OnChangeMenuValue(x, index);
            });
        }
    }

    void OnClickBtnSearch()
    {
        string userId = InpId.text;
        // Input that is empty or shorter than 5 characters restores the full cached list of the
        // current tab.
        if (userId == string.Empty || userId == null || userId.Length < 5)
        {            
            InitFirstDataProvider();
        }
        else
        {
            MemberRecordInfo record = menuRecordsInfo[recordIndex];
            Dictionary<int, FriendGroupOneMemberInfo>.Enumerator itor = record.memberInfoDic.GetEnumerator();
            List<FriendGroupOneMemberInfo> list = new List<FriendGroupOneMemberInfo>();
            while (itor.MoveNext())
            {
                FriendGroupOneMemberInfo memberInfo = itor.Current.Value;
                // This is a substring match on the decimal ID, so "12345" matches both 1234567 and
                // 9123450.
                if(memberInfo.iUserID.ToString().Contains(userId))
                {
                    list.Add(itor.Current.Value);
                }
            }

            if(list.Count > 0)
            {
                this.mbInfinityList.InitFirstDataProvider(list, true);
            }
            else
            {
                // When nothing cached matches, a positive numeric ID is sent to the server for the
                // current group. EventSeachMbInfo shows a single member when that event fires.
                // Non-numeric text parses to 0, and the list is left unchanged.
                int id = 0;
                int.TryParse(userId, out id);
                if (id > 0 && GroupDataMode.GetInstance().currentGroupInfo != null)
                {
                    GroupDataMode.GetInstance().SendGetGroupUserInfo(GroupDataMode.GetInstance().currentGroupInfo.iFriendGroupID, id);
                }
            }
        }
    }

    void OnChangeMenuValue(bool x, int index)
    {
        // Only the toggle being turned on reacts; the one turned off is ignored.
        if (x)
        {
            CommonTool.HideAllUIGridChild(tranGrid.gameObject);
            nonRecordPanel.SetActive(true);
            swithTapTog = true;
            if (this.canReqWWW)
            {
                ReqGetRecordList(index);
            }
        }
    }

    void ReqGetRecordList(int index)
    {
        MemberRecordInfo info = menuRecordsInfo[index];
        // The loading page is shown only before a tab's first page (curPage 0). Later pages load
        // without it.
        if (info.curPage <= 0)
        {
            TTUIPageManager.GetInstance().ShowPage("UILoading");
        }
        recordIndex = index;
        int userId = LoginDataMode.GetInstance().mLoginResponse.userId;
        // The next page is curPage+1: a tab at curPage 0 requests page 1, and after the reply
        // reports currentPage 1 the next call requests page 2.
        string codeUrl = AppConst.GetgrowMbOnlineList(userId, info.recordType, info.curPage+1, info.pageSize);
        Debug.Log("群成员列表连接codeUrl：" + codeUrl);
        TTUIRoot.Instance.StartCoroutine(CommonTool.RequestWWW(codeUrl, (WWW www) =>
        {
            // The loading page is closed on every reply, even one without a "data" key, which
            // changes nothing else.
            TTUIPageManager.GetInstance().ClosePageHide("UILoading");
            Debug.Log("ReqGetRecordList >>" + www.text.Trim());
            JsonData data = JsonMapper.ToObject(www.text);
            if (data.Keys.Contains("data"))
            {
                JsonData dataJson = data["data"];
                int pageTotal = 0;
                int currentPage = 0;
                int totalCount = 0;
                if (dataJson.Keys.Contains("pagetotal"))
                    int.TryParse(dataJson["pagetotal"].ToString(), out pageTotal);
                if (dataJson.Keys.Contains("currentPage"))
                    int.TryParse(dataJson["currentPage"].ToString(), out currentPage);
                if (dataJson.Keys.Contains("count"))
                    int.TryParse(dataJson["count"].ToString(), out totalCount);

                // A zero or missing count shows whatever is already cached for the tab and turns
                // the empty panel on.
                if (totalCount <= 0)
                {
                    this.mbInfinityList.InitFirstDataProvider(info.GetFriendGroupMbList(), true);
                    nonRecordPanel.SetActive(true);
                    return;
                }

                // When the cache already holds at least the server's total, the page is not merged
                // and the cache is shown again.
                if (info.memberInfoDic.Count > 0 && info.memberInfoDic.Count >= totalCount)
                {
                    InitFirstDataProvider();
                }
                else
                {
                    JsonData list = dataJson["list"];
                    if (list.Count > 0)
                    {
                        int mblistCount = list.Count;
                        for (int idx = 0; idx < mblistCount; idx++)
                        {
                            FriendGroupOneMemberInfo oneMb = new FriendGroupOneMemberInfo();
                            oneMb.InitByJsonData(list[idx]);
                            // Only members fetched for tab 0 are marked online; every other tab
                            // marks them offline.
                            if(index == 0)
                            {
                                oneMb.isOnline = true;
                            }
                            else
                            {
                                oneMb.isOnline = false;
                            }

                            // On a duplicate ID the error is logged and the first cached copy is
                            // kept.
                            if (info.memberInfoDic.ContainsKey(oneMb.iUserID))//已经接受过这个群成员
                            {
                                Debuger.LogError("重复Id>>" + oneMb.iUserID + ">>>" + oneMb.name);
                            }
                            else
                            {
                                info.memberInfoDic[oneMb.iUserID] = oneMb;
                            }
                        }

                        // Paging state advances only when the reply carried at least one member,
                        // so an empty list leaves the same page to be requested again.
                        info.curPage = currentPage;
                        info.totalCount = totalCount;
                    }

                    // This passes false after appending a page, while the full redisplays in this
                    // class pass true.
                    this.mbInfinityList.InitFirstDataProvider(info.GetFriendGroupMbList(), false);
                    if (info.memberInfoDic.Count > 0)
                    {
                        nonRecordPanel.SetActive(false);
                    }
                    else
                    {
                        nonRecordPanel.SetActive(true);
                    }
                }
            }
        }));
    }

    /// <summary>
    /// Rebuilds the view from the cached members of tab recordIndex. When that cache is empty the
    /// grid stays hidden and the empty panel is shown. Either way the loading page is closed.
    /// </summary>
    public void InitFirstDataProvider()
    {
        MemberRecordInfo info = menuRecordsInfo[recordIndex];
        List<FriendGroupOneMemberInfo> list = new List<FriendGroupOneMemberInfo>();

        Dictionary<int, FriendGroupOneMemberInfo>.Enumerator itor = info.memberInfoDic.GetEnumerator();
        CommonTool.HideAllUIGridChild(tranGrid.gameObject);
        while (itor.MoveNext())
        {
            list.Add(itor.Current.Value);
        }
        if (list.Count > 0)
        {
            this.mbInfinityList.InitFirstDataProvider(list, true);
            nonRecordPanel.SetActive(false);
        }
        else
        {
            nonRecordPanel.gameObject.SetActive(true);
        }
        TTUIPageManager.GetInstance().ClosePageHide("UILoading");
    }

    public override void Active()
    {
        base.Active();

        HideContentRecord();
        this.canReqWWW = true;
        // Unity's Toggle fires onValueChanged only when its value changes. If tab 0 is already on,
        // the request is made directly; otherwise turning it on makes the listener request it.
        if (menuTogs[0].isOn)
        {
            ReqGetRecordList(0);
        }
        else
        {
            menuTogs[0].isOn = true;
        }
        EventMgr.Instance.AttachListener(EventConst.GrowOnline_NextPage, EventGrowOnlineNextPage, 0, false);

        EventMgr.Instance.AttachListener(EventConst.UICrowOnlineMemberList_ShowOper, EventShowMemberOper, 0, false);
        EventMgr.Instance.AttachListener(EventConst.UICrowOnlineMemberList_DelMember, EventDelMember, 0, false);
        EventMgr.Instance.AttachListener(EventConst.UICrowMemberList_SeachMbInfo, EventSeachMbInfo, 1, false);
    }

    bool EventGrowOnlineNextPage(EventData data)
    {
        // The first event after a tab switch only clears the flag. While the search box holds 5 or
        // more characters no page is fetched, so the filtered view is not appended to.
        if (swithTapTog)
        {
            swithTapTog = false;
            return false;
        }
        string userId = InpId.text;
        if (userId != null && userId.Length >= 5)
        {
            return false;
        }
        ReqGetRecordList(recordIndex);
        return false;
    }

    #region 设置操作

    /// <summary>
    /// Checks run in this order before the kick prompt: the target is not the caller, the caller is
    /// still in the group and is its master, and the target is not the master. If the caller has
    /// left or is not master, the page closes.
    /// </summary>
    void InitCurrentInfo()
    {
        int loginId = LoginDataMode.GetInstance().mLoginResponse.userId;
        if (currentInfo.iUserID == loginId)  //不能操作自己 
        {
            UIBoxPanel.Instance.ShowTip("不能对自己进行操作", FlyType.Fly_Down2Up);
            return;
        }
        FriendGroupOneMemberInfo mbInfo = GroupDataMode.GetInstance().GetCrowMemberInfo(loginId);
        if (mbInfo == null)
        {
            UIBoxPanel.Instance.ShowTip("你已经不再是群成员了", FlyType.Fly_Down2Up);
            this.Hide();
            return;
        }
        if (mbInfo.iPower != (int)GroupPower.Power_Master)
        {
            UIBoxPanel.Instance.ShowTip("你不是群主", FlyType.Fly_Down2Up);
            this.Hide();
            return;
        }
        if (currentInfo.iPower == (int)GroupPower.Power_Master)
        {
            UIBoxPanel.Instance.ShowTip("不能操作群主", FlyType.Fly_Down2Up);
            return;
        }

        string hintStr = "是否将<color=#FF0000>[" + CommonTool.GetStringByCharArray(currentInfo.name) + " ID:" + currentInfo.iUserID.ToString() + "]</color>踢出本群？";
        // Only the "yes" callback sends the kick, and it reads the currentInfo field when pressed.
        UIHintPanel.Instance.ShowBox(HintType.Hint_YesAndNo, hintStr, null, () =>
        {
            GroupDataMode.GetInstance().SendGroupKick(currentInfo.iUserID);
        });
    }

    /// <summary>
    /// Acts only when the deleted user is the member currently selected here. It records them as
    /// having left the group and removes them from the current tab's cache only; other tabs keep
    /// their entries. The list is then redrawn and the selection cleared.
    /// </summary>
    bool EventDelMember(EventData data)
    {
        int userId = (int)data.value;
        if (this.currentInfo != null && this.currentInfo.iUserID == userId)
        {
            GroupDataMode.GetInstance().AddOutCrowFriendInfos(this.currentInfo);
            MemberRecordInfo record = menuRecordsInfo[recordIndex];
            record.memberInfoDic.Remove(userId);
            List<FriendGroupOneMemberInfo> list = new List<FriendGroupOneMemberInfo>();
            Dictionary<int, FriendGroupOneMemberInfo>.Enumerator itor = record.memberInfoDic.GetEnumerator();
            CommonTool.HideAllUIGridChild(tranGrid.gameObject);
            while (itor.MoveNext())
            {
                list.Add(itor.Current.Value);
            }
            if (list.Count > 0)
            {
                this.mbInfinityList.InitFirstDataProvider(list, false);
                nonRecordPanel.SetActive(false);
            }
            else
            {
                nonRecordPanel.gameObject.SetActive(true);
            }
            TTUIPageManager.GetInstance().ClosePageHide("UILoading");
            currentInfo = null;
        }
        return false;
    }

    bool EventShowMemberOper(EventData data)
    {
        // Stores the member picked in the list as the target before InitCurrentInfo runs its
        // checks.
        currentInfo = (FriendGroupOneMemberInfo)data.value;
        InitCurrentInfo();
        return false;
    }

    /// <summary>
    /// Replaces the view with the single member from the event, without changing any tab's cache or
    /// the empty panel.
    /// </summary>
    public bool EventSeachMbInfo(EventData data)
    {
        FriendGroupOneMemberInfo info = (FriendGroupOneMemberInfo)data.value;
        List<FriendGroupOneMemberInfo> list = new List<FriendGroupOneMemberInfo>();
        list.Add(info);
        mbInfinityList.InitFirstDataProvider(list, true);
        return false;
    }

    /// <summary>
    /// Member selected for the kick flow; cleared after deletion and in Hide.
    /// </summary>
    FriendGroupOneMemberInfo currentInfo = null;
    #endregion

    void OnClickBtnBack()
    {
        Hide();
    }

    /// <summary>
    /// Resolves a component by type name and path under this page's root object.
    /// </summary>
    public override Component GetComponeent(string needcomponent, string path)
    {
        return Util.Get(needcomponent, gameObject, path);
    }

    public override void Hide()
    {
        // The search text is cleared so the next Active lets paging run again, and all four
        // listeners attached in Active are detached before the base hide.
        InpId.text = string.Empty;
        this.currentInfo = null;
        HideContentRecord();
        EventMgr.Instance.DetachListener(EventConst.GrowOnline_NextPage, EventGrowOnlineNextPage);
        EventMgr.Instance.DetachListener(EventConst.UICrowOnlineMemberList_ShowOper, EventShowMemberOper);
        EventMgr.Instance.DetachListener(EventConst.UICrowOnlineMemberList_DelMember, EventDelMember);
        EventMgr.Instance.DetachListener(EventConst.UICrowMemberList_SeachMbInfo, EventSeachMbInfo);

        base.Hide();
    }
}
