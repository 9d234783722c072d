/*
 * Handles the confirm step of resetting the pay password. The phone and code are checked on the
 * device and then on a web service. On success this page hides, UIChangePassWord opens, and the
 * phone and code are handed to PlayerDataMode once that page is active.
 */
using System.Collections;
using Framework;
using LitJson;
using MelneTia.UI;
using R_Tools;
using UnityEngine;

/// <summary>
/// 重置支付密码：预留手机号的验证码通过校验后，在 UIChangePassWord 输入新的支付密码
/// </summary>
public partial class UIRestPayPassWords : TTUIPage
{
    void OnClickSureBtn()
    {
        string phone = InputFieldNum.text.Trim();
        string code = InputFieldAuthCode.text.Trim();
        // Checks run in order: phone format, empty code, then a match with the login phone. The
        // first failure shows a tip and stops.
        if (!CommonTool.IsMobileNumber(phone))
        {
            UIBoxPanel.Instance.ShowTip("手机号不符合格式", FlyType.Fly_Scale);
            return;
        }
        if (code == string.Empty)
        {
            UIBoxPanel.Instance.ShowTip("请输入手机验证码", FlyType.Fly_Down2Up);
            return;
        }
        if (phone != CommonTool.GetStringByCharArray(LoginDataMode.GetInstance().mLoginResponse.phone))
        {
            UIBoxPanel.Instance.ShowTip("输入的手机号与预留手机号不一致", FlyType.Fly_Down2Up);
            return;
        }
        string codeUrl = AppConst.GetcheckPhoneCodeWeb(phone, code);
        Debuger.Log("请求连接codeUrl：" + codeUrl);
        TTUIRoot.Instance.StartCoroutine(CommonTool.RequestWWW(codeUrl, (WWW www) =>
        {
            // The reply must be JSON. Status "0" means success; otherwise the msg text is shown,
            // and a reply with neither key does nothing.
            JsonData data = JsonMapper.ToObject(www.text);
            if (data.Keys.Contains("status") && data["status"].ToString() == "0")
            {
                Hide();
                // The page is opened with the number 5 as its data.
                TTUIPageManager.GetInstance().ShowPageByNameAndData("UIChangePassWord", 5);
                // The coroutine runs on TTUIRoot and not on this page.
                TTUIRoot.Instance.StartCoroutine(GiveShortPayCode(new ShortCodeInfo(phone, code)));
            }
            else if (data.Keys.Contains("msg"))
            {
                UIBoxPanel.Instance.ShowTip(data["msg"].ToString(), FlyType.Fly_Down2Up);
            }
        }));
    }

    /// <summary>
    /// UIChangePassWord 的 Active 会清空 shortPayCodeInfo，所以等它显示后再给
    /// </summary>
    IEnumerator GiveShortPayCode(ShortCodeInfo info)
    {
        // Checks once a frame. If UIChangePassWord never turns active, the loop keeps waiting and
        // the info is never set.
        while (!TTUIPageManager.GetInstance().IsActive("UIChangePassWord"))
        {
            yield return null;
        }
        PlayerDataMode.GetInstance().shortPayCodeInfo = info;
    }
}
