/*
 * A page for resetting the payment password. Awake finds the confirm, get-code and back buttons
 * and the phone and code input fields by path. The get-code button trims the typed phone number
 * and checks its format; a bad number shows a tip, and a valid one asks CommonTool for an SMS
 * code.
 */
using MelneTia.UI;
using R_Tools;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 重置支付密码
/// </summary>
public partial class UIRestPayPassWords : TTUIPage
{
    private Button concelBtn;
    private Button sureBtn;
    private Button GetAuthCodeBtn;

    private InputField InputFieldNum;
    private InputField InputFieldAuthCode;

    public UIRestPayPassWords() : base(MelneTia.UI.UIType.Fixed, MelneTia.UI.UIMode.DoNothing, MelneTia.UI.UICollider.Normal, MelneTia.UI.UIMove.RightToLeft)
    {
        uiPath = "Set.UIRestPayPassWords.prefab";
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

        GetAuthCodeBtn = GetComponeent("Button", "Bg/InputFieldAuthCode/BtnGetAuthCode") as Button;
        GetAuthCodeBtn.onClick.AddListener(OnGetAuthCodeBtn);

        concelBtn = GetComponeent("Button", "Bg/TopPanel/BtnBack") as Button;
        // The back button only hides the page.
        concelBtn.onClick.AddListener(Hide);

        InputFieldNum = GetComponeent("InputField", "Bg/InputFieldNum") as InputField;
        InputFieldAuthCode = GetComponeent("InputField", "Bg/InputFieldAuthCode") as InputField;

    }
    /// <summary>
    /// Asks the web server for an SMS code sent to the phone typed in the page.
    /// </summary>
    private void OnGetAuthCodeBtn()
    {
        Debuger.Log("发送验证码");
        // Trim keeps spaces typed before or after the number from failing the format check.
        string phone = InputFieldNum.text.Trim();
        if (!CommonTool.IsMobileNumber(phone))
        {
            UIBoxPanel.Instance.ShowTip("手机号不符合格式", FlyType.Fly_Scale);
            return;
        }
        // The callback is null, so this page doesn't react to whether the request succeeds.
        CommonTool.RequestSmsCode(phone, null);
    }
}
