/*
 * Shows the members of the current group page by page and lets a group master or manager promote,
 * demote or kick one of them. Pages come from an HTTP request and are cached twice: by user id in
 * GroupDataMode's crowMemberList, and in load order in infoList, which feeds the infinite list
 * view. Awake looks up the widgets once, while each Active resets the cache, requests the first
 * page and attaches four event listeners. Hide clears the same state and detaches those listeners.
 * Selection, permission checks and the send step share currentInfo and the three toggles, whose
 * index order is fixed in InitComment.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Framework;
using LitJson;
using R_Tools;
using MelneTia.UI;

public class UICrowMemberList : TTUIPage
{
    public Button BtnBack;
    public Button BtnMenu;
    public CrowMemberInfinityList mbInfinityList;
    public Transform tranGrid;
    public GameObject OperPanel;
    public Button opBtnClose;
    public Button opBtnYes;
    public Toggle[] togs;

    /// <summary>
    /// Member picked through the ShowOper event; InitCurrentInfo and OnClickSend both read it, and
    /// Hide resets it to null.
    /// </summary>
    FriendGroupOneMemberInfo currentInfo = null;
    /// <summary>
    /// Input of 5 or more characters switches InitNextRecord off and turns OnClickBtnSearch into an
    /// id search.
    /// </summary>
    InputField InpId;
    Button BtnSearch;

    /// <summary>
    /// Loaded members in arrival order, kept free of duplicate ids; EventRefreshData rebuilds it
    /// from the dictionary and sorts it.
    /// </summary>
    List<FriendGroupOneMemberInfo> infoList = new List<FriendGroupOneMemberInfo>();
    /// <summary>
    /// Counts pages that returned at least one member; the next request asks for reqCurPage + 1.
    /// </summary>
    int reqCurPage;//请求的当前页码
    /// <summary>
    /// With 1000 per page, a group of up to 1000 members arrives in a single response.
    /// </summary>
    int pageSize = 1000;//一页请求的大小
    /// <summary>
    /// Server-reported member count; 0 means unknown, which disables both early-exit checks in
    /// InitNextRecord.
    /// </summary>
    int totalCount = 0;

    public UICrowMemberList()
        : base(UIType.Fixed, UIMode.DoNothing, UICollider.Normal, UIMove.RightToLeft)
    {
        uiPath = "GameCentre.UICrowMemberList.prefab";
    }
    public override void Awake(GameObject go)
    {
        base.Awake(go);
        InitComment();
    }
    public override void Active()
    {
        base.Active();
        // Order matters: hide the panel, empty the cache, then request page 1 (reqCurPage 0 + 1).
        OperPanel.SetActive(false);
        ClearData();
        InitNextRecord();
        // Attached on every Active and detached in Hide; the two sets must stay paired or a
        // handler would run more than once per event.
        EventMgr.Instance.AttachListener(EventConst.UICrowMemberList_RefreshData, EventRefreshData);
        EventMgr.Instance.AttachListener(EventConst.UICrowMemberList_ShowOper, EventShowMemberOper);
        EventMgr.Instance.AttachListener(EventConst.UICrowMemberList_NextPage, EventDownNextPage);
        EventMgr.Instance.AttachListener(EventConst.UICrowMemberList_SeachMbInfo, EventSeachMbInfo);
    }

    public void ClearData()
    {
        // The cache lives in the shared GroupDataMode, so other readers of crowMemberList see it
        // empty until pages reload.
        GroupDataMode.GetInstance().crowMemberList.Clear();
        reqCurPage = 0;
        totalCount = 0;
        infoList.Clear();
        CommonTool.HideAllUIGridChild(tranGrid.gameObject);
    }
    bool EventDownNextPage(EventData data)
    {
        InitNextRecord();
        return false;
    }
    /// <summary>
    /// 请求获取下一页群成员信息
    /// </summary>
    void InitNextRecord()
    {
        // While the input holds 5 or more characters no request is made and the list view is left
        // untouched.
        string sid = InpId.text;
        if (sid!=null&&sid.Length>=5)
            return;
            Dictionary<int, FriendGroupOneMemberInfo> crowMembers = GroupDataMode.GetInstance().crowMemberList;
            // Once the count is known and reached, the view is re-fed from the cache without a
            // request; e.g. count 37 with 37 cached.
            if (totalCount > 0 && crowMembers.Count >= totalCount)
            {
                mbInfinityList.InitFirstDataProvider(infoList);
                return;
            }
            // The loading page is closed first thing in the callback, whatever the response holds.
            TTUIPageManager.GetInstance().ShowPage("UILoading");
            int userID = LoginDataMode.GetInstance().mLoginResponse.userId;

            int gruoupId = GroupDataMode.GetInstance().currentGroupInfo.iFriendGroupID;

            string url = Framework.AppConst.GetgrowMemberList(userID, reqCurPage + 1, pageSize, gruoupId);
            Debuger.Log("获取群成员信息>>>" + url);

            TTUIRoot.Instance.StartCoroutine(CommonTool.RequestWWW(url, (WWW www) =>
            {
                TTUIPageManager.GetInstance().ClosePageHide("UILoading");
                Debuger.Log("RequestWWW www.text.Trim()>>" + www.text.Trim());

                // A response without "data" or "pagetotal" changes nothing apart from closing the
                // loading page.
                JsonData json = JsonMapper.ToObject(www.text);
                if (json.Keys.Contains("data"))
                {

                    JsonData jdata = json["data"];
                    if (jdata.Keys.Contains("pagetotal"))
                    {
                        int pagetotal = 0;
                        int currentPage = 0;
                        int count = 0;
                        // A failed parse leaves the value at 0, and a missing "count" leaves
                        // totalCount at 0.
                        int.TryParse(jdata["pagetotal"].ToString(), out pagetotal);
                        int.TryParse(jdata["currentPage"].ToString(), out currentPage);
                        if (jdata.Keys.Contains("count"))
                        {
                            int.TryParse(jdata["count"].ToString(), out count);
                        }
                        totalCount = count;

                        Debuger.LogError("请求页数反馈 currentPage>>>>>>>>>>>" + currentPage + ",pagetotal:" + pagetotal);

                        JsonData ary = jdata["list"];

                        // A page that arrives after the cache already holds count members is not
                        // added; the view is only re-fed.
                        if (crowMembers.Count >= count && count > 0)
                        {
                            mbInfinityList.InitFirstDataProvider(infoList);
                            return;
                        }


                        int itemCount = ary.Count;

                        // An empty list leaves reqCurPage unchanged, so the next request asks for
                        // the same page again.
                        if (ary.Count > 0)
                        {
                            reqCurPage = reqCurPage + 1;
                            for (int i = 0; i < itemCount; ++i)
                            {
                                FriendGroupOneMemberInfo newinfo = new FriendGroupOneMemberInfo();
                                newinfo.InitByJsonData(ary[i]);

                                // Skipping ids already cached keeps infoList free of duplicates
                                // when pages overlap.
                                if (crowMembers.ContainsKey(newinfo.iUserID))
                                {
                                    Debuger.LogError("重复Id>>" + newinfo.iUserID + ">>>" + newinfo.name);

                                    continue;
                                }
                                crowMembers[newinfo.iUserID] = newinfo;
                                infoList.Add(newinfo);
                            }
                            // The first page is passed with the extra true flag; later pages use
                            // the one-argument call.
                            if (currentPage == 1)
                            {
                                mbInfinityList.InitFirstDataProvider(infoList, true);
                            }
                            else
                            {
                                mbInfinityList.InitFirstDataProvider(infoList);
                            }
                        }
                    }
                }

            }
                ));
    }
    /// <summary>
    /// 设置toggle 设置index位置的toggle为On
    /// </summary>
    /// <param name="index"></param>
    private void SetToggleOn(int index)
    {
        // Turns exactly one toggle on; an index outside the array turns all of them off.
        for (int i = 0; i < togs.Length; i++)
        {
            if (i == index)
            {
                togs[i].isOn = true;
            }
            else
            {
                togs[i].isOn = false;
            }
        }
    }
    /// <summary>
    /// 操作的玩家选中完成后，初始化操作界面
    /// </summary>
    void InitCurrentInfo()
    {
        int loginId = LoginDataMode.GetInstance().mLoginResponse.userId;
        if (currentInfo.iUserID == loginId)
        {
            UIBoxPanel.Instance.ShowTip("不能对自己进行操作", FlyType.Fly_Down2Up);
            return;
        }
        // The caller's own entry comes from the cache; without it the caller is treated as no
        // longer a member and the page hides.
        FriendGroupOneMemberInfo mLoginInfo = GroupDataMode.GetInstance().GetCrowMemberInfo(loginId);
        if (mLoginInfo == null)
        {
            UIBoxPanel.Instance.ShowTip("你已经不再是群成员了", FlyType.Fly_Down2Up);
            Hide();
            return;
        }
        // Only a master or a manager gets past this point.
        if (mLoginInfo.iPower != (int)GroupPower.Power_Master && mLoginInfo.iPower != (int)GroupPower.Power_Manager)
        {
            UIBoxPanel.Instance.ShowTip("你不是群主或者管理员", FlyType.Fly_Down2Up);
            Hide();
            return;
        }

        if (currentInfo.iPower == (int)GroupPower.Power_Master)//群主
        {
            UIBoxPanel.Instance.ShowTip("不能操作群主", FlyType.Fly_Down2Up);
            return;
        }
        // A manager target can be handled only by the master, who gets the promote and demote
        // toggles with the first one preselected.
        if (currentInfo.iPower == (int)GroupPower.Power_Manager)//管理员
        {
            if (mLoginInfo.iPower != (int)GroupPower.Power_Master)//管理员不可操作,只有群主可操作管理员
            {
                UIBoxPanel.Instance.ShowTip("你不是群主没有权限", FlyType.Fly_Down2Up);
                return;
            }
            togs[0].gameObject.SetActive(true);
            togs[1].gameObject.SetActive(true);
            SetToggleOn(0);
            OperPanel.SetActive(true);
        }
        else//普通成员
        {
            // For a common target, a master sees both toggles while a manager sees only the
            // second; in both cases the second is preselected.
            if (mLoginInfo.iPower == (int)GroupPower.Power_Master)
            {
                togs[0].gameObject.SetActive(true);//群主可以提升为管理员
                togs[1].gameObject.SetActive(true);
            }
            else
            {
                togs[0].gameObject.SetActive(false);//管理员只能提出
                togs[1].gameObject.SetActive(true);
            }
            SetToggleOn(1);
            OperPanel.SetActive(true);
        }
    }
    /// <summary>
    /// 玩家选中事件处理
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    bool EventShowMemberOper(EventData data)
    {
        // The event payload must be a FriendGroupOneMemberInfo, or the cast throws.
        currentInfo = (FriendGroupOneMemberInfo)data.value;
        InitCurrentInfo();
        return false;
    }
    /// <summary>
    /// 刷新玩家状态，职位更改后
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    bool EventRefreshData(EventData data)
    {
        // A null event, as sent by OnClickBtnSearch, only rebuilds the list from the cache. A
        // member still in either member list (a join or a power change) has not left.
        FriendGroupOneMemberInfo mInfo = data != null ? (FriendGroupOneMemberInfo)data.value : null;//要操作的群员
        // A member found in neither of GroupDataMode's two lookups is passed to
        // AddOutCrowFriendInfos.
        if (mInfo != null && GroupDataMode.GetInstance().GetCrowMemberInfo(mInfo.iUserID) == null && GroupDataMode.GetInstance().GetCurrentCrowdMemberInfo(mInfo.iUserID) == null)
        {
            GroupDataMode.GetInstance().AddOutCrowFriendInfos(mInfo);
        }

        Dictionary<int, FriendGroupOneMemberInfo>.Enumerator itor = GroupDataMode.GetInstance().crowMemberList.GetEnumerator();
        infoList.Clear();
        while (itor.MoveNext())
        {
            infoList.Add(itor.Current.Value);
        }
        // Higher iPower comes first, and ties go by ascending id; e.g. (power 1, id 20), (3, 15),
        // (3, 9) sort to (3, 9), (3, 15), (1, 20).
        infoList.Sort((FriendGroupOneMemberInfo a, FriendGroupOneMemberInfo b) =>
        {
            int temp=(b.iPower - a.iPower);
            if (temp==0)
            {
                return a.iUserID - b.iUserID;
            }
            return temp;
        });
        mbInfinityList.InitFirstDataProvider(infoList);
        return false;
    }

    void InitComment()
    {

        tranGrid = GetComponeent("Transform", "Bg/ContentPanel/List").transform;
        // The list component sits on the same object as the grid found at that path.
        mbInfinityList = tranGrid.GetComponent<CrowMemberInfinityList>();

        BtnBack = Util.Get("Button", gameObject, "Bg/TopPanel/BtnBack") as Button;
        BtnBack.onClick.AddListener(() => { OnClickBtnBack(); });
        BtnMenu = Util.Get("Button", gameObject, "Bg/TopPanel/BtnMenu") as Button;
        BtnMenu.onClick.AddListener(() => { OnClickBtnMenu(); });
        OperPanel = Util.Get("Transform", gameObject, "Bg/OperPanel").gameObject;       
        opBtnClose = Util.Get("Button", OperPanel, "Image/BtnClose") as Button;
        opBtnYes = Util.Get("Button", OperPanel, "BtnYes") as Button;
        opBtnClose.onClick.AddListener(() => { CloseOperPanel(); });
        opBtnYes.onClick.AddListener(() => { OnClickSend(); });
        // Index order is relied on elsewhere: 0 is TogSetMn, 1 is TogSetNor and 2 is TogKick.
        togs = new Toggle[3];
        togs[0] = Util.Get("Toggle", OperPanel, "TogGroup/TogSetMn") as Toggle;
        togs[1]= Util.Get("Toggle", OperPanel, "TogGroup/TogSetNor") as Toggle;
        togs[2] = Util.Get("Toggle", OperPanel, "TogGroup/TogKick") as Toggle;

        InpId = (Util.Get("InputField", gameObject, "Bg/SearchBg/InpId") as InputField);
        BtnSearch = (Util.Get("Button", gameObject, "Bg/SearchBg/BtnSearch") as Button);
        BtnSearch.onClick.AddListener(() => { OnClickBtnSearch(); });
    }
    void OnClickBtnSearch()
    {
        string sid = InpId.text;
        // Short or empty input restores the full sorted list from the cache through
        // EventRefreshData(null).
        if (sid == string.Empty || sid == null || sid.Length<5)
        {
            EventRefreshData(null);
            return;
        }
        Dictionary<int, FriendGroupOneMemberInfo>.Enumerator itor = GroupDataMode.GetInstance().crowMemberList.GetEnumerator();
        List<FriendGroupOneMemberInfo> mList = new List<FriendGroupOneMemberInfo>();
        while (itor.MoveNext())
        {
            FriendGroupOneMemberInfo mInfo = itor.Current.Value;
            // Substring match on the decimal id, so "12345" matches both 123456 and 912345.
            if (mInfo.iUserID.ToString().Contains(sid)==true)
            {
                mList.Add(itor.Current.Value);
            }
        }
        if (mList.Count>0)
        {
            mbInfinityList.InitFirstDataProvider(mList,true);
        }
        else
        {
            //向服务器发进入房间请求
            int userId = 0;
            // Input that does not parse as a positive number, e.g. "abcde" giving 0, sends nothing
            // and leaves the list as it was.
            int.TryParse(sid,out userId);
            if (userId>0 && GroupDataMode.GetInstance().currentGroupInfo != null)
            {
                // With no local match, a lookup for that id in the current group is sent through
                // GroupDataMode.
                GroupDataMode.GetInstance().SendGetGroupUserInfo(GroupDataMode.GetInstance().currentGroupInfo.iFriendGroupID, userId);
            }
        }
    }
    void OnClickBtnMenu()
    {
        TTUIPageManager.GetInstance().ShowPage("UICrowMemberOnline");
    }
    /// <summary>
    /// 关闭操作界面
    /// </summary>
    public void CloseOperPanel()
    {
        OperPanel.SetActive(false);
    }
    /// <summary>
    /// 操作界面点击 ，操作玩家到相应的权限
    /// </summary>
    private void OnClickSend()
    {
        FriendGroupOneMemberInfo mInfo = currentInfo;
        int loginId = LoginDataMode.GetInstance().mLoginResponse.userId;
        // Permissions are checked again against the cache at click time, not against the state
        // when the panel opened.
        FriendGroupOneMemberInfo mLoginInfo = GroupDataMode.GetInstance().GetCrowMemberInfo(loginId);
        if (mLoginInfo == null)
        {
            UIBoxPanel.Instance.ShowTip("你已经不再是群成员了", FlyType.Fly_Down2Up);
            Hide();
            return;
        }
        if (mLoginInfo.iPower != (int)GroupPower.Power_Master && mLoginInfo.iPower != (int)GroupPower.Power_Manager)
        {
            UIBoxPanel.Instance.ShowTip("你不是群主或者管理员", FlyType.Fly_Down2Up);
            Hide();
            return;
        }
        // Unlike InitCurrentInfo, a self-target here also hides the page.
        if (mLoginInfo.iUserID == mInfo.iUserID)
        {
            UIBoxPanel.Instance.ShowTip("不能操作自己", FlyType.Fly_Down2Up);
            Hide();
            return;
        }
        // The toggles are tested in order 0, 1, 2 and the first one on wins; if none is on,
        // nothing is sent and the panel stays open.
        if (togs[0].isOn)//加为管理员
        {
            if (mLoginInfo.iPower != (int)GroupPower.Power_Master)//管理员不可操作,只有群主可操作管理员
            {
                UIBoxPanel.Instance.ShowTip("你不是群主没有权限", FlyType.Fly_Down2Up);
                return;
            }
            if (mInfo.iPower == (int)GroupPower.Power_Manager)//管理员
            {
                UIBoxPanel.Instance.ShowTip("该玩家的职位已经是管理员", FlyType.Fly_Down2Up);
                return;
            }
            //修改权限
            GroupDataMode.GetInstance().SendGroupSetMemberPower(mInfo.iUserID, (int)GroupPower.Power_Manager);
            CloseOperPanel();
        }
        else if (togs[1].isOn)//设为普通成员
        {
            if (mLoginInfo.iPower != (int)GroupPower.Power_Master)//管理员不可操作,只有群主可操作管理员
            {
                UIBoxPanel.Instance.ShowTip("你不是群主没有权限", FlyType.Fly_Down2Up);
                return;
            }
            // Demoting a target who is already common is refused with a tip, and the panel stays
            // open.
            if (mInfo.iPower == (int)GroupPower.Power_Common)//普通成员
            {
                UIBoxPanel.Instance.ShowTip("该玩家已经是普通成员了", FlyType.Fly_Down2Up);
                return;
            }
            GroupDataMode.GetInstance().SendGroupSetMemberPower(mInfo.iUserID, (int)GroupPower.Power_Common);
            CloseOperPanel();
        }
        else if (togs[2].isOn)
        {
            //可以向群主发 也可以向管理员发
            if (mLoginInfo.iPower == (int)GroupPower.Power_Master)//群主
            {
                GroupDataMode.GetInstance().SendGroupKick(mInfo.iUserID);
            }
            else if (mLoginInfo.iPower == (int)GroupPower.Power_Manager && mInfo.iPower == (int)GroupPower.Power_Common)//管理员 ，只操作普通成员
            {
                GroupDataMode.GetInstance().SendGroupKick(mInfo.iUserID);
            }
            else
            {
                UIBoxPanel.Instance.ShowTip("你的权限不足", FlyType.Fly_Down2Up);
                return;
            }
            // The panel closes only after a kick request was actually sent.
            CloseOperPanel();
        }
    }
    public bool EventSeachMbInfo(EventData data)
    {
        // Ignored while the UICrowMemberOnline page is active; otherwise the single found member
        // replaces the shown list.
        if (TTUIPageManager.GetInstance().IsActive("UICrowMemberOnline"))
        {
            return false;
        }
        FriendGroupOneMemberInfo mInfo = (FriendGroupOneMemberInfo)data.value;
        List<FriendGroupOneMemberInfo> mList = new List<FriendGroupOneMemberInfo>();
        mList.Add(mInfo);
        mbInfinityList.InitFirstDataProvider(mList, true);
        return false;
    }

    void OnClickBtnBack()
    {
        Hide();
    }
    public override Component GetComponeent(string needcomponent, string path)
    {
        // Resolves a component by type name and path under this page's own root object.
        return Util.Get(needcomponent, gameObject, path);
    }
    public override void Hide()
    {
        // Clearing the input first means the next Active's InitNextRecord is not blocked by a
        // leftover search string.
        InpId.text = string.Empty;
        CloseOperPanel();
        currentInfo = null;
        ClearData();
        EventMgr.Instance.DetachListener(EventConst.UICrowMemberList_RefreshData, EventRefreshData);
        EventMgr.Instance.DetachListener(EventConst.UICrowMemberList_ShowOper, EventShowMemberOper);
        EventMgr.Instance.DetachListener(EventConst.UICrowMemberList_NextPage, EventDownNextPage);
        EventMgr.Instance.DetachListener(EventConst.UICrowMemberList_SeachMbInfo, EventSeachMbInfo);
        // Base Hide runs last, after the cache is cleared and all four listeners are detached.
        base.Hide();
    }
}
