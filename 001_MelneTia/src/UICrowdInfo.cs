/*
 * Shows the current group's name, notice, id, member count and a grid of member cells. Awake binds
 * the widgets once. Each Active closes the edit panel, redraws everything through RefreshData and
 * attaches two event listeners, which Hide detaches again. One edit panel serves both the group
 * name and the notice. OpenModificationPanel records which of the two is being edited in the
 * input's characterLimit, and OnClickSureBtn reads that limit back to choose the request type. The
 * loading page opened on submit is closed by RefreshInfoData when the result event arrives.
 */
using Framework;
using MelneTia.UI;
using R_Tools;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using XLua;

[Hotfix]
public class UICrowdInfo : TTUIPage
{
    #region UIAsset

    public Button BtnBack;

    public Text renshuText;
    public Text nameText;
    Button modificationGrowdNameBtn;
    Button modificationGrowdAdBtn;
    public Text idText;
    public Text noticeText;

    public Button BtnDaiShenHe;
    public Button BtnChaKan;

    public GameObject ContentPanel;
    public GameObject HeadInoPanel;
    public GameObject HeadInfoCell;
    public GameObject BtnAddCell;

    /// <summary>
    /// Serves as the name length cap and also as the threshold between the two edit modes: any
    /// limit above 16 (the notice uses 100) means notice mode.
    /// </summary>
    int charaLimitNum = 16;

    private Transform inputGrowdNameTra;

    private Text inputTitalInfoText;
    private Text inputInfoText;
    private InputField inputGrowdName;
    private Button modificationSureBtn;
    private Button modificationCancleBtn;

    /// <summary>
    /// Passed to the grid helper in RefreshData together with the template cell; the keys match the
    /// names of the template cell and the add button.
    /// </summary>
    [HideInInspector]
    public Dictionary<string, string> fileterCellNameDic = new Dictionary<string, string>()
    {
        {"HeadInfoCell","HeadInfoCell"},
        {"BtnAddCell","BtnAddCell" }
    };

    /// <summary>
    /// Content scroll position captured in InitComment; ResetButtonPanel restores it so each
    /// refresh starts from the same place.
    /// </summary>
    Vector3 contPos;
    Transform contentTran;

    #endregion UIAsset

    #region UIMethodAndEvent

    public UICrowdInfo() : base(UIType.Fixed, UIMode.DoNothing, UICollider.Normal, UIMove.RightToLeft)
    {
        uiPath = "GameCentre.UICrowdInfo.prefab";
    }

    public override void Awake(GameObject go)
    {
        base.Awake(go);

        InitComment();
    }

    private void InitComment()
    {
        BtnBack = Util.Get<Button>(gameObject, "Bg/TopPanel/BtnBack");
        BtnBack.onClick.AddListener(delegate { OnClickBtnBack(); });

        string path = "Bg/Record/ScrollPanel/Viewport/Content/";

        contentTran = GetComponeent<Transform>(path);
        contPos = contentTran.GetComponent<RectTransform>().anchoredPosition3D;

        inputGrowdNameTra = GetComponeent<Transform>("Bg/Record/FillInCrowdNamePanel");

        inputTitalInfoText = GetComponeent<Text>("Bg/Record/FillInCrowdNamePanel/Bg/titleText");
        inputGrowdName = GetComponeent<InputField>("Bg/Record/FillInCrowdNamePanel/Bg/InputField");
        inputInfoText = GetComponeent<Text>("Bg/Record/FillInCrowdNamePanel/Bg/InputField/Placeholder");

        renshuText = Util.Get<Text>(gameObject, path + "ContentPanel/TitlePanel/renshuText");

        nameText = Util.Get<Text>(gameObject, path + "CrowdName/nameText");
        idText = Util.Get<Text>(gameObject, path + "CrownID/idText");

        modificationGrowdNameBtn = GetComponeent<Button>(path + "CrowdName/Image");
        // The name button passes 16 and the notice button passes 100; OpenModificationPanel
        // branches on whether the value exceeds charaLimitNum.
        modificationGrowdNameBtn.onClick.AddListener(delegate { OpenModificationPanel(charaLimitNum); });

        modificationGrowdAdBtn = GetComponeent<Button>(path + "CrownNotice");
        modificationGrowdAdBtn.onClick.AddListener(delegate { OpenModificationPanel(100); });

        noticeText = GetComponeent<Text>(path + "CrownNotice/InfoText");

        BtnChaKan = Util.Get<Transform>(gameObject, path + "ContentPanel/BtnChaKan").gameObject.GetComponent<Button>();
        BtnDaiShenHe = Util.Get<Transform>(gameObject, path + "BtnDaiShenHe").gameObject.GetComponent<Button>();

        ContentPanel = Util.Get<Transform>(gameObject, path + "ContentPanel").gameObject;

        HeadInoPanel = Util.Get<Transform>(gameObject, path + "ContentPanel/HeadInoPanel").gameObject;
        HeadInfoCell = Util.Get<Transform>(gameObject, path + "ContentPanel/HeadInoPanel/HeadInfoCell").gameObject;
        BtnAddCell = Util.Get<Transform>(gameObject, path + "ContentPanel/HeadInoPanel/BtnAddCell").gameObject;
        BtnAddCell.GetComponent<Button>().onClick.AddListener(delegate { OnClickBtnAddCell(); });

        // The review button is hidden at setup, and nothing in this class shows it again.
        BtnDaiShenHe.gameObject.SetActive(false);

        BtnChaKan.onClick.AddListener(delegate { OnClickBtnChaKan(); });

        modificationSureBtn = GetComponeent<Button>("Bg/Record/FillInCrowdNamePanel/Bg/BtnSubmit");
        modificationSureBtn.onClick.AddListener(OnClickSureBtn);

        modificationCancleBtn = GetComponeent<Button>("Bg/Record/FillInCrowdNamePanel/Bg/BtnCancel");
        modificationCancleBtn.onClick.AddListener(OnClickCancel);
    }

    private void OnClickCancel()
    {
        inputGrowdNameTra.gameObject.SetActive(false);
    }

    private void OnClickSureBtn()
    {
        // The loading page stays open until RefreshInfoData handles the result event and closes
        // it.
        ShowPage("UILoading");

        // The mode comes from the limit set in OpenModificationPanel, so that method must run
        // first. A limit of 100 is greater than 16, so a notice request is sent; a limit of 16
        // sends a group name request.
        if (inputGrowdName.characterLimit > charaLimitNum)
        {
            GroupDataMode.GetInstance().ModifGroupInfos((int)eModifGroupInfoType.Notice, inputGrowdName.text);
        }
        else
        {
            GroupDataMode.GetInstance().ModifGroupInfos((int)eModifGroupInfoType.GroupName, inputGrowdName.text);
        }
    }

    /// <summary>
    /// Permission comes from the current user's entry in the current group's member list. Boss or
    /// Manager may edit the notice, but only Boss may edit the name. For example, a Manager
    /// clicking the name button passes 16, which is not greater than 16 and not Boss, so the
    /// permission tip is shown.
    /// </summary>
    private void OpenModificationPanel(int num)
    {
        int userId = LoginDataMode.GetInstance().mLoginResponse.userId;

        FriendGroupOneMemberInfo memberInfo = GroupDataMode.GetInstance().GetCurrentCrowdMemberInfo(userId);

        if (memberInfo.iPower == (int)eCrowdHeadState.Boss || memberInfo.iPower == (int)eCrowdHeadState.Manager)
        {
            if (num > charaLimitNum)
            {
                inputTitalInfoText.text = "请输入新的群公告";
                inputInfoText.text = "请输入新的群公告(限" + 100 + ")字";
                inputGrowdName.characterLimit = 100;
                inputGrowdNameTra.gameObject.SetActive(true);
            }
            else if (memberInfo.iPower == (int)eCrowdHeadState.Boss)
            {
                inputTitalInfoText.text = "请输入新的群昵称";
                inputInfoText.text = "请输入新的群昵称(限" + num + ")字";
                inputGrowdName.characterLimit = num;
                inputGrowdNameTra.gameObject.SetActive(true);
            }
            else
            {
                UIBoxPanel.Instance.ShowTip("权限不足！", FlyType.Fly_Down2Up);
            }
        }
        else
        {
            UIBoxPanel.Instance.ShowTip("权限不足！", FlyType.Fly_Down2Up);
        }
    }

    /// <summary>
    /// The member list opens only when isHaveLimits passes; otherwise isHaveLimits has already
    /// shown the tip.
    /// </summary>
    private void OnClickBtnChaKan()
    {
        if (isHaveLimits())
        {
            TTUIPageManager.GetInstance().ShowPage("UICrowMemberList");
        }
    }

    private void OnClickShowDaiShenHe()
    {
        if (isHaveLimits())
        {
            // Relies on idText holding the numeric id that RefreshData wrote from
            // GetCurrentGroupId.
            int groupID = int.Parse(idText.text);

            GroupDataMode.GetInstance().ReqGroupEnterManagerCheckList(groupID);

            TTUIPageManager.GetInstance().ShowPage("UICrowCheckMbList");
        }
    }

    /// <summary>
    /// Unlike OpenModificationPanel, this check reads the power stored in the login response, not
    /// the member list. It grants access only when the login's group is the group on display and
    /// that power is Boss or Manager. Every other case shows the permission tip and returns false.
    /// </summary>
    private bool isHaveLimits()
    {
        int loginGroupId = LoginDataMode.GetInstance().mLoginResponse.iGroupID;
        int iPower = LoginDataMode.GetInstance().mLoginResponse.iPower;

        int currentGroupId = GroupDataMode.GetInstance().currentGroupInfo.iFriendGroupID;
        R_Tools.Debuger.LogError("iPower>>> " + iPower);
        if (loginGroupId == currentGroupId)
        {
            if (iPower == (int)eCrowdHeadState.Boss || iPower == (int)eCrowdHeadState.Manager)
            {
                return true;
            }
        }

        UIBoxPanel.Instance.ShowTip("权限不足！", FlyType.Fly_Down2Up);
        return false;
    }

    private void OnClickBtnAddCell()
    {
        TTUIPageManager.GetInstance().ShowPage("UICrowInviteList");
    }

    #region 函数方法
    /// <summary>
    /// 每次刷新之前重置位置及隐藏的GameObject
    /// </summary>
    public void ResetButtonPanel()
    {
        CommonTool.HideAllUIGridChild(HeadInoPanel);

        contentTran.GetComponent<RectTransform>().anchoredPosition3D = contPos;
    }

    public override void Active()
    {
        base.Active();

        // Closes any edit panel left open from the previous showing.
        inputGrowdNameTra.gameObject.SetActive(false);

        // RefreshData does not read its argument, so null is passed for the initial draw.
        RefreshData(null);

        // Hide detaches both listeners, so the attach and detach calls must stay paired.
        EventMgr.Instance.AttachListener(EventConst.UICrowMemberList_RefreshData, RefreshData);

        EventMgr.Instance.AttachListener(EventConst.UIFreshCrowInfoList, RefreshInfoData);

    }

    /// <summary>
    /// Receives the edit result as a ModifGroupInfoRes in the event value. On success it updates
    /// only the label matching the edited type and closes the edit panel. On failure the panel
    /// stays open for another try. In both cases it clears the input and closes the loading page.
    /// </summary>
    public bool RefreshInfoData(EventData data)
    {
        ModifGroupInfoRes res = (ModifGroupInfoRes)data.value;

        if (res.bSuccess)
        {
            UIBoxPanel.Instance.ShowTip("修改成功", FlyType.Fly_Down2Up);

            // Any type other than GroupName is treated as a notice update.
            if (res.iType == (int)eModifGroupInfoType.GroupName)
            {
                Debug.Log(CommonTool.GetStringByCharArray(res.NewGroupName));
                nameText.text = CommonTool.GetStringByCharArray(res.NewGroupName);
            }
            else
            {
                Debug.Log(CommonTool.GetStringByCharArray(res.NewGroupNotice));
                noticeText.text = CommonTool.GetStringByCharArray(res.NewGroupNotice);
            }

            inputGrowdNameTra.gameObject.SetActive(false);
        }
        else
        {
            UIBoxPanel.Instance.ShowTip("修改失败", FlyType.Fly_Down2Up);
        }

        inputGrowdName.text = string.Empty;

        TTUIPageManager.GetInstance().ClosePage("UILoading");

        return false;
    }

    public bool RefreshData(EventData data)
    {
        #region 刷新界面显示数据

        ResetButtonPanel();

        var memberList = GroupDataMode.GetInstance().GetCurrentCrowdMembersDic();

        var currentGroupInfo = GroupDataMode.GetInstance().currentGroupInfo;

        // Fixed default name, kept only when there is no current group info.
        nameText.text = "众信火火火";

        if (currentGroupInfo != null)
        {
            renshuText.text = "共" + currentGroupInfo.count + "人";
            nameText.text = CommonTool.GetStringByCharArray(currentGroupInfo.FriendGroupName);
            noticeText.text = CommonTool.GetStringByCharArray(currentGroupInfo.FriendGroupNotice);
        }

        idText.text = GroupDataMode.GetInstance().GetCurrentGroupId().ToString();

        List<FriendGroupOneMemberInfo> SourceOneList = new List<FriendGroupOneMemberInfo>();

        //转换List
        foreach (var item in memberList.Values)
        {
            SourceOneList.Add(item);
        }

        // Sorts by descending iPower, and breaks ties by descending head URL length. For example,
        // with a.iPower 1 and b.iPower 2, b - a = 1 > 0, so b sorts ahead of a. List.Sort is not
        // stable, so members with equal power and equal URL length have no fixed order.
        if (SourceOneList.Count >= 2)
        {
            SourceOneList.Sort(delegate (FriendGroupOneMemberInfo a, FriendGroupOneMemberInfo b)
            {
                int pow = b.iPower - a.iPower;

                if (pow == 0)
                {
                    int urlLengthA = CommonTool.GetStringByCharArray(a.headURL).Length;
                    int urlLengthB = CommonTool.GetStringByCharArray(b.headURL).Length;

                    return urlLengthB - urlLengthA;
                }

                return pow;
            });
        }

        //最多展示19个成员
        List<FriendGroupOneMemberInfo> changeTo20List = new List<FriendGroupOneMemberInfo>();

        // Copies members in sorted order and stops once 19 are taken; shorter lists are copied
        // whole.
        for (int i = 0; i < SourceOneList.Count; i++)
        {
            changeTo20List.Add(SourceOneList[i]);

            if (changeTo20List.Count >= 19)
            {
                break;
            }
        }

        // Requests as many cells as there are members to show. The loop below indexes
        // changeTo20List by cell index, so it relies on the helper returning no more cells than
        // requested.
        var CellList = CommonTool.GetUIGridChildListButFilter(HeadInoPanel, HeadInfoCell, fileterCellNameDic, changeTo20List.Count);

        for (int i = 0; i < CellList.Count; i++)
        {
            GameObject InfoCell = CellList[i];

            FriendGroupOneMemberInfo memberInfo = changeTo20List[i];

            GameObject go_HeadIcon = InfoCell.transform.Find("HeadIcon/Img").gameObject;

            // This local shadows the nameText field; it is the cell's label, not the group name
            // label.
            Text nameText = InfoCell.transform.Find("nameText").GetComponent<Text>();
            GameObject img_creater = InfoCell.transform.Find("img_creater").gameObject;
            GameObject img_manager = InfoCell.transform.Find("img_manager").gameObject;

            // Both badges are cleared first so that at most one shows, chosen by the member's
            // power.
            img_creater.gameObject.SetActive(false);
            img_manager.gameObject.SetActive(false);

            if (memberInfo.iPower == (int)eCrowdHeadState.Boss)
            {
                img_creater.gameObject.SetActive(true);
            }
            else if (memberInfo.iPower == (int)eCrowdHeadState.Manager)
            {
                img_manager.gameObject.SetActive(true);
            }

            // Builds a 7-character masked id: positions 0 to 2 copy the id's digits where they
            // exist, and every other position becomes '*'. For example, 123456 becomes "123****"
            // and 42 becomes "42*****".
            char[] targetChar = memberInfo.iUserID.ToString().ToCharArray();

            int IDCount = 2;

            char[] new_ID = new char[IDCount + 1 + 4];

            for (int k = 0; k < new_ID.Length; k++)
            {
                if (k <= IDCount)
                {
                    if (k < targetChar.Length)
                    {
                        new_ID[k] = targetChar[k];
                    }
                    else
                    {
                        new_ID[k] = '*';
                    }
                }
                else
                {
                    new_ID[k] = '*';
                }
            }

            nameText.text = CommonTool.GetStringByCharArray(new_ID);

            // The head image loads in a coroutine run on TTUIRoot, which receives the URL, the
            // user id and the cell's image object.
            TTUIRoot.Instance.StartCoroutine(PlayerDataMode.GetHead(CommonTool.GetStringByCharArray(memberInfo.headURL), memberInfo.iUserID, go_HeadIcon));

            InfoCell.SetActive(true);
        }

        // Counts one extra slot for the add button and lays out five slots per row. Each row takes
        // 165 units, minus 5 once, plus 225 for the rest of the panel. For example, 19 cells give
        // 20 / 5 = 4 rows, 4 × 165 − 5 = 655, and 655 + 225 = 880. 7 cells give 8 / 5 = 1.6, which
        // rounds up to 2 rows, giving 325 + 225 = 550.
        float leng = CellList.Count + 1;

        float unitLeng = leng / 5f;

        int rowCount = (int)System.Math.Ceiling(unitLeng);

        float heigh = rowCount * 165 - 5;
        Debug.LogError("111heigh>>>" + heigh);
        heigh = 225 + heigh;
        Debug.LogError("222heigh>>>" + heigh);
        ContentPanel.GetComponent<LayoutElement>().preferredHeight = heigh;

        // The add button is reshown and moved to the last sibling so that it follows the member
        // cells.
        BtnAddCell.SetActive(true);
        BtnAddCell.transform.SetAsLastSibling();

        #endregion 刷新界面显示数据

        return false;
    }

    private void OnClickBtnBack()
    {
        Hide();
    }

    public override void Hide()
    {
        base.Hide();

        EventMgr.Instance.DetachListener(EventConst.UIFreshCrowInfoList, RefreshInfoData);

        EventMgr.Instance.DetachListener(EventConst.UICrowMemberList_RefreshData, RefreshData);
    }

    #endregion 函数方法

    #endregion UIMethodAndEvent
}
