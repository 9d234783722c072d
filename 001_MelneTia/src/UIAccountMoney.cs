/*
 * Fixed page that shows the logged-in account's balance and points. Awake finds the back button
 * and text by child path. Active refills the text from the login response each time the page is
 * activated, and the back button hides the page.
 */
using Framework;
using UnityEngine;
using UnityEngine.UI;
using MelneTia.UI;

/// <summary>
/// 账户金额界面
/// </summary>
public class UIAccountMoney : TTUIPage
{
    public Button BtnBack;
    public Text moneyText;
    public UIAccountMoney()
        : base(UIType.Fixed, UIMode.DoNothing, UICollider.Normal, UIMove.Scale)
    {
        // Prefab path for this page.
        uiPath = "GameCentre.UIAccountMoney.prefab";
    }

    public override void Awake(GameObject go)
    {
        base.Awake(go);
        InitComment();
    }

    void InitComment()
    {
        // Looks up the component by type name at a path under the page root.
        BtnBack = Util.Get("Button", gameObject, "Bg/TopPanel/BtnBack") as Button;
        BtnBack.onClick.AddListener(() => { OnClickBtnBack(); });

        moneyText = Util.Get("Text", gameObject, "Bg/TopPanel/moneyText") as Text;
    }

    public override void Active()
    {
        base.Active();
        long money = LoginDataMode.GetInstance().mLoginResponse.money;
        long jewels = LoginDataMode.GetInstance().mLoginResponse.jewels;
        // Money is formatted by CommonTool.ShowMoneyFenToYuan, while jewels are shown as the raw
        // number.
        moneyText.text = "账户余额:"+CommonTool.ShowMoneyFenToYuan(money)+"元，账户积分:"+jewels+"分";
    }

    void OnClickBtnBack()
    {
        Hide();
    }

    public override void Hide()
    {
        base.Hide();
    }
}
