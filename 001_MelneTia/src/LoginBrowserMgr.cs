/*
 * Init wires the close button once, Open shows the panel and passes the address to
 * Application.OpenURL, and closing only deactivates the panel.
 */
using Framework;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 登录页的内嵌网页面板：打开时显示面板并打开地址，关闭按钮收起面板
/// </summary>
public class LoginBrowserMgr : MonoBehaviour
{
    public void Init()
    {
        Util.Get<Button>(gameObject, "BtnClose").onClick.AddListener(OnClickCloseWeb);
    }

    public void Open(string url)
    {
        gameObject.SetActive(true);
        Application.OpenURL(url);
    }

    public void OnClickCloseWeb()
    {
        gameObject.SetActive(false);
    }
}
