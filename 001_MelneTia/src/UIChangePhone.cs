/*
 * Changes the bound phone number, using the number in InputFieldNum and the code in
 * InputFieldAuthCode. The code button checks the number and requests an SMS code; getCode is set
 * to true only in that request's callback. The confirm button needs a valid number, a non-empty
 * code and getCode before it calls the change-phone web address. On status "0" it stores the new
 * number in the cached LoginResponse and closes the page.
 */
using Framework;
using LitJson;
using MelneTia.UI;
using UnityEngine;

/// <summary>
/// 更换手机号：服务器校验新号码收到的验证码，并记下新号码
/// </summary>
public partial class UIChangePhone : TTUIPage
{
    /// <summary>
    /// Set only by the SMS callback and cleared after a successful change, so each change needs a
    /// fresh code request.
    /// </summary>
    private bool getCode = false;

    /// <summary>
    /// 号码为空或不合格式时只提示
    /// </summary>
    bool CheckPhone(string phone)
    {
        // Callers pass trimmed text, so input made only of spaces counts as empty here.
        if (phone == string.Empty)
        {
            UIBoxPanel.Instance.ShowTip("请输入手机号", FlyType.Fly_Down2Up);
            return false;
        }
        if (!CommonTool.IsMobileNumber(phone))
        {
            UIBoxPanel.Instance.ShowTip("手机号不符合格式", FlyType.Fly_Down2Up);
            return false;
        }
        return true;
    }

    void OnGetAuthCodeBtn()
    {
        string phone = InputFieldNum.text.Trim();
        if (!CheckPhone(phone))
        {
            return;
        }
        CommonTool.RequestSmsCode(phone, () => getCode = true);
    }

    void OnClickSureBtn()
    {
        string phone = InputFieldNum.text.Trim();
        string code = InputFieldAuthCode.text.Trim();
        if (!CheckPhone(phone))
        {
            return;
        }
        if (code == string.Empty)
        {
            UIBoxPanel.Instance.ShowTip("请输入验证码", FlyType.Fly_Down2Up);
            return;
        }
        if (!getCode)
        {
            UIBoxPanel.Instance.ShowTip("请点击获取验证码", FlyType.Fly_Down2Up);
            return;
        }
        LoginResponse user = LoginDataMode.GetInstance().mLoginResponse;
        TTUIRoot.Instance.StartCoroutine(CommonTool.RequestWWW(AppConst.GetchangePhoneAddress(user.userId, phone, code), (WWW www) =>
        {
            JsonData data = JsonMapper.ToObject(www.text);
            if (data.Keys.Contains("status") && data["status"].ToString() == "0")
            {
                getCode = false;
                // The current array length is passed as the width for the new number in the cached
                // login data.
                user.phone = Util.GetStringLenght(phone, user.phone.Length);
                UIBoxPanel.Instance.ShowTip("手机号已更换", FlyType.Fly_Down2Up);
                Hide();
            }
            else if (data.Keys.Contains("msg"))
            {
                // Only failures that carry a msg show a tip. Any other non-"0" reply shows
                // nothing.
                UIBoxPanel.Instance.ShowTip(data["msg"].ToString(), FlyType.Fly_Down2Up);
            }
        }));
    }
}
