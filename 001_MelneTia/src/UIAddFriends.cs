/*
 * Runs a page for finding and adding friends. Awake looks up its buttons and input field by path
 * under the page's gameObject, and the confirm button is shown only while the input has text. On
 * confirm, a valid typed id is either shown at once from friend data already held, by setting
 * FriendDataMode's showFriendInfoData and opening "UIFriendInfo", or sent as a request. The
 * UISanReq_FriendInfo listener, attached in Active and detached in Hide, handles incoming friend
 * info the same way. The scan and contacts buttons open other pages.
 */
using Framework;
using UnityEngine;
using UnityEngine.UI;
using MelneTia.UI;

public class UIAddFriends : TTUIPage
{
   
    private Button sureBtn;
    private InputField input;
    private Button scanBtn;
    private Button phoneFridBtn;
    public Button BtnBack;

    public UIAddFriends() : base(UIType.Fixed, UIMode.DoNothing, UICollider.Normal, UIMove.RightToLeft)
    {
        uiPath = "UIAddFriends.prefab";
    }


    public override void Awake(GameObject go)
    {
        base.Awake(go);
        InitComment();
    }

    private void InitComment()
    {
        sureBtn = GetComponeent("Button", "Bg/TopPanel/SearchBg/SureBtn") as Button;
        // Starts hidden; the onValueChanged listener below shows it again only once the text is
        // non-empty.
        sureBtn.gameObject.SetActive(false);
        sureBtn.onClick.AddListener(OnSureClick);

        input = GetComponeent("InputField", "Bg/TopPanel/SearchBg/InputField") as InputField;
        input.onValueChanged.AddListener((string s) => 
        {
            sureBtn.gameObject.SetActive(s != string.Empty);
        });
        scanBtn = GetComponeent("Button", "Bg/Record/ScrollPanel/Viewport/Content/Scan") as Button ;
        scanBtn.onClick.AddListener(()=> 
        {
            UIMenue.ShowScan();
		});
        phoneFridBtn = GetComponeent("Button", "Bg/Record/ScrollPanel/Viewport/Content/MobleFriends") as Button;
        phoneFridBtn.onClick.AddListener(()=> 
        {
            ShowPage("UILoading");
            ShowPage("UIPhoneContacts");
        }
		);
        BtnBack=Framework.Util.Get("Button", gameObject, "Bg/TopPanel/BtnBack") as Button;
        BtnBack.onClick.AddListener(() => {
            OnClickBtnBack();
        });
    }

    private void OnClickBtnBack()
    {
        Hide();
    }
    
    public override void Active()
    {
        base.Active();
        // Attached on every Active and removed in Hide, so friend-info events are handled only
        // between those two calls.
        EventMgr.Instance.AttachListener(EventConst.UISanReq_FriendInfo, OnSanCompleted, 1, false);
    }

    bool OnSanCompleted(EventData data)
    {
        // The event payload is cast to FriendInfoData and stored in the same shared field the
        // confirm path sets before opening UIFriendInfo.
        FriendDataMode.GetInstance().showFriendInfoData = (FriendInfoData)data.value ;

        TTUIPageManager.GetInstance().ShowPage("UIFriendInfo");
        return false;
    }

    public override void Hide()
    {
        // Detached before base.Hide so the handler stops reacting once the page is hidden.
        EventMgr.Instance.DetachListener(EventConst.UISanReq_FriendInfo, OnSanCompleted);

        base.Hide();
    }
   

    private void OnSureClick()
    {
        int uId;
      bool parsed= int.TryParse(input.text, out uId);
        // Only positive values of six or more digits pass; leading zeros change the count, e.g.
        // "000123" parses to 123 and fails.
        if (parsed&&uId>0&&uId.ToString().Length>=6 )
        {
            // Entering one's own id shows a tip and sends no request.
            if (LoginDataMode.GetInstance().IsMySelfUserId(uId))
            {
                UIBoxPanel.Instance.ShowTip("不能添加自己为好友", FlyType.Fly_Down2Up);
            }
            else
            {
                // Known friends open directly. Otherwise only a request is sent, and no page is
                // opened here; this class opens UIFriendInfo for it only in OnSanCompleted.
                if (FriendDataMode.GetInstance().GetFriendInfoData(uId) != null) 
                {
                    FriendInfoData friendInfo = FriendDataMode.GetInstance().GetFriendInfoData(uId);
                    FriendDataMode.GetInstance().showFriendInfoData = friendInfo;
                    TTUIPageManager.GetInstance().ShowPage("UIFriendInfo");
                }
                else
                {
                    FriendDataMode.GetInstance().SendReqFriendInfo(uId, REQ_FRIEND_TYPE.PLAYER_NORMAL);
                }
            }
        }
        else
        {
            Debug.Log("不规则输入");
        }
    }
    /// <summary>
    /// Resolves components relative to this page's gameObject, the same Framework.Util.Get call
    /// used directly for BtnBack.
    /// </summary>
    public override Component GetComponeent(string needcomponent, string path)
    {
        return Framework.Util.Get(needcomponent, gameObject, path);
    }
}
