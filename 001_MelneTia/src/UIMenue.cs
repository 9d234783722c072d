/*
 * Pop-up page with two panels: a menu (add friend, scan, share) and a share panel with WeChat and
 * QQ targets. Active picks the panel from Data as a MenueType and falls back to the menu when Data
 * is null. The share button switches panels in place. Each share button sets isWXfriend or
 * isQQfriend before calling Share. Share formats AppConst.shareWeb with the logged-in user id and
 * passes the title, text and url to the matching SDKManager delegate. The scanner is a separately
 * loaded prefab held in a static field, so it outlives any page instance.
 */
using Framework;
using MelneTia.UI;
using UnityEngine;
using UnityEngine.UI;

public class UIMenue : TTUIPage
{
    private Button addFriendBtn;
    private Button scanBtn;
    private Button shareBtn;
    private Transform shareTra;
    private Transform menueTra;

    private static GameObject scanObj;
    public Button BtnCance;
    public Button BtnClose;
    bool isWXfriend;//false点 pyq true 点wx
    bool isQQfriend;//false QQ空间
    public UIMenue()
        : base(UIType.PopUp, UIMode.DoNothing, UICollider.Normal, UIMove.None)
    {
        // uiPath names the prefab the base page loads for this view.
        uiPath = "UIMenue.prefab";
    }

    public override void Awake(GameObject go)
    {
        base.Awake(go);
        InitComment();
    }

    private void InitComment()
    {
        // Lookups are paths relative to the page root, so they must match the prefab hierarchy.
        shareTra = GetComponeent("Transform", "Bg/SharePannel") as Transform;
        menueTra = GetComponeent("Transform", "Bg/MenuePanel") as Transform;
        var bgBtn = GetComponeent("Button", "Bg") as Button;
        // Tapping the backdrop itself hides the page, and the share panel root below does the
        // same.
        bgBtn.onClick.AddListener(Hide);

        addFriendBtn = GetComponeent("Button", "Bg/MenuePanel/BtnGroup/AddFriendsBtn") as Button;
        addFriendBtn.onClick.AddListener(OnClickAbbFrd);

        scanBtn = GetComponeent("Button", "Bg/MenuePanel/BtnGroup/ScanBtn") as Button;
        scanBtn.onClick.AddListener(OnClickScan);

        shareBtn = GetComponeent("Button", "Bg/MenuePanel/BtnGroup/ShareBtn") as Button;
        shareBtn.onClick.AddListener(OnClickShare);

        var sharePanelBtn = GetComponeent("Button", "Bg/SharePannel") as Button;
        sharePanelBtn.onClick.AddListener(Hide);

        BtnCance = Framework.Util.Get("Button", gameObject, "Bg/SharePannel/bg/BtnCance") as Button;
        BtnClose = Framework.Util.Get("Button", gameObject, "Bg/SharePannel/bg/BtnClose") as Button;

        BtnCance.onClick.AddListener(Hide);
        BtnClose.onClick.AddListener(Hide);

        //微信分享
        (Framework.Util.Get("Button", gameObject, "Bg/SharePannel/bg/WeChatShare") as Button).onClick.AddListener(
            () =>
            {
                // The flag must be set before WXShare, because Share reads it: true targets a
                // friend and false the moments feed.
                isWXfriend = true;
                WXShare();
                Hide();
            });
        //微信朋友圈分享
        (Framework.Util.Get("Button", gameObject, "Bg/SharePannel/bg/FreindCircle") as Button).onClick.AddListener(
            () =>
            {
                isWXfriend = false;
                WXShare();
                Hide();
            });

        (Framework.Util.Get("Button", gameObject, "Bg/SharePannel/bg/QQshare") as Button).onClick.AddListener(
            () =>
            {
                //QQshare好友分享
                isQQfriend = true;
                QQshare();
                Hide();
            });
        (Framework.Util.Get("Button", gameObject, "Bg/SharePannel/bg/QQZone") as Button).onClick.AddListener(
            () =>
            {
                //QQshare朋友圈分享
                isQQfriend = false;
                QQshare();
                Hide();
            });
    }

    public override void Active()
    {
        base.Active();
        if (Data != null)
        {
            // Data is cast without a check. Any other MenueType value falls to default and leaves
            // both panels as they were last shown.
            EnumManager.MenueType menuType = (EnumManager.MenueType)Data;
            switch (menuType)
            {
                case EnumManager.MenueType.OnlyShowMenue:
                    menueTra.gameObject.SetActive(true);
                    shareTra.gameObject.SetActive(false);
                    break;
                case EnumManager.MenueType.OnlyShowShare:
                    shareTra.gameObject.SetActive(true);
                    menueTra.gameObject.SetActive(false);
                    break;
                default:
                    break;
            }
        }
        else
        {
            menueTra.gameObject.SetActive(true);
            shareTra.gameObject.SetActive(false);
        }
    }

    void OnClickShare()
    {
        // Switches in place without hiding the page, so the backdrop still closes it.
        menueTra.gameObject.SetActive(false);
        shareTra.gameObject.SetActive(true);
    }

    void OnClickAbbFrd()
    {
        //显示添加好友界面
        Hide();
        TTUIPageManager.GetInstance().ShowPage("UIAddFriends");
    }

    void OnClickScan()
    {
        //显示扫码界面
        Hide();
        ShowScan();
    }

    public static void ShowScan()
    {
        // The first call only starts the asynchronous bundle load and returns, and the instance is
        // created in the callback. Later calls reactivate the cached object. While scanObj is
        // still null, every call starts another load, and only the first to finish creates it.
        if (scanObj == null)
        {
            ABSystem.AssetBundleManager.Instance.Load("Assets.Art.HotPrefab.DeviceCamera.prefab"
                     , (ABSystem.AssetBundleInfo a) =>
                     {
                         if (scanObj == null)
                             scanObj = GameObject.Instantiate(a.mainObject) as GameObject;
                     });
            return;
        }
        scanObj.SetActive(true);
    }
    public void WXShare()
    {
        Share(SDKManager.instatic.WeChatWebShare, isWXfriend);
    }

    //QQ分享
    void QQshare()
    {
        Share(SDKManager.instatic.QQShare, isQQfriend);
    }

    //微信与QQ分享同样的标题、内容与网址
    void Share(System.Action<string, string, string, string, bool> share, bool isFriend)
    {
        // shareWeb is a format string whose {0} receives the user id, so mLoginResponse must
        // already be set. The fourth argument is passed empty.
        string url = string.Format(Framework.AppConst.shareWeb, LoginDataMode.GetInstance().mLoginResponse.userId);
        share("众信-你的私密聊天空间", "我在众信等你，快来一起聊吧", url, string.Empty, isFriend);
    }

    public override void Hide()
    {
        base.Hide();
    }
}
