/*
 * A page to enter the user's real name. Awake finds the controls and keeps the confirm button
 * disabled until text is typed. Each Active clears the field and closes the "UIAccountSafety"
 * page. If login data already holds a real name, the page shows that name read-only and hides the
 * confirm button. Otherwise the name is checked as Chinese characters before a request is sent.
 */
using MelneTia.UI;
using UnityEngine;
using UnityEngine.UI;

public class UIRealName : TTUIPage
{
    private Button BtnBack;
    private Button sureBtn;
    private InputField InputField;
    public UIRealName() : base(MelneTia.UI.UIType.Fixed, MelneTia.UI.UIMode.DoNothing, MelneTia.UI.UICollider.Normal, MelneTia.UI.UIMove.RightToLeft)
    {
        uiPath = "Set.UIRealName.prefab";
    }

    public override void Awake(GameObject go)
    {
        base.Awake(go);
        InitComponent();
    }

    void InitComponent()
    {
        sureBtn = GetComponeent("Button", "Bg/BtnSure") as Button;
        sureBtn.onClick.AddListener(OnClickSureBtn);
        // Starts disabled; only OnInputValueChanged turns it on.
        sureBtn.interactable = false;

        BtnBack = GetComponeent("Button", "Bg/TopPanel/BtnBack") as Button;
        BtnBack.onClick.AddListener(Hide);
        InputField = GetComponeent("InputField", "Bg/InputField") as InputField;
        InputField.onValueChanged.AddListener(OnInputValueChanged);
    }

    public override void Active()
    {
        base.Active();

        // Reset before the branch below so that a user who already has a name doesn't show
        // leftover typed text.
        InputField.text = string.Empty;
        sureBtn.interactable = false;

        // 若老用户:弹窗显示(不能修改)
        if (LoginDataMode.GetInstance().IsExistRealName())
        {
            sureBtn.gameObject.SetActive(false);
            InputField.interactable = false;
            // Setting the text fires OnInputValueChanged, which may enable sureBtn, but the button
            // is hidden in this branch.
            InputField.text = LoginDataMode.GetInstance().mLoginResponse.trueName;
        }
        else
        {
            InputField.interactable = true;
            sureBtn.gameObject.SetActive(true);
        }

        TTUIPageManager.GetInstance().ClosePageHide("UIAccountSafety");
    }

    void OnClickSureBtn()
    {
        string strRealName = InputField.text;
        // A name that fails the check only shows a tip, and no request is sent.
        if (!CommonTool.IsHanZi(strRealName))
        {
            UIBoxPanel.Instance.ShowTip("名字不是汉字，请重新输入名字", FlyType.Fly_Down2Up);
            return;
        }

        // 若老用户:后台不接受请求
        if (!LoginDataMode.GetInstance().IsExistRealName())
        {
            PlayerDataMode.GetInstance().SendRealNameRequest(strRealName);
        }
    }

    /// <summary>
    /// Enables confirm only for non-empty text when Data is null. Clearing the text doesn't disable
    /// it again; Active and Hide reset it.
    /// </summary>
    void OnInputValueChanged(string text)
    {
        if (text != string.Empty && Data==null)
        {
            sureBtn.interactable = true;
        }
    }

    /// <summary>
    /// Clears the field and disables confirm before the base hide, so the next open starts empty.
    /// </summary>
    public override void Hide()
    {
        InputField.text = string.Empty;
        sureBtn.interactable = false;
        base.Hide();
    }
}
