/*
 * Offers an app update. ShowInstallApk fills in the message and shows the prompt box. Confirming
 * swaps to a progress panel and starts a WWW download polled by the Load coroutine, while
 * cancelling quits the application. When the download finishes, its bytes are written to
 * persistent storage and passed to the current Android activity's InstallAPK method. A download or
 * install error reopens the prompt with the error text.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.IO;

public class UIInstallApk : MonoBehaviour
{
    string openUrl = string.Empty;
    string downUrl = string.Empty;
    public GameObject BoxPanel;
    public GameObject ProgPanel;

    public Button BtnSure;
    public Button BtnCancel;
    public Text contentText;

    public Slider downProgress;
    public Text tipText;
    public Text tipText2;

    /// <summary>
    /// Ensures the listeners are added only once, whether Awake or ShowInstallApk runs first.
    /// </summary>
    bool initCom = false;
    WWW www;

    public void InitComponent()
    {
        if (!initCom)
        {
            BtnSure.onClick.AddListener(() => { OnClickBtnSure(); });
            BtnCancel.onClick.AddListener(() => { OnClickBtnCancel(); });

            BoxPanel.gameObject.SetActive(true);
            ProgPanel.gameObject.SetActive(false);

            initCom = true;
        }
    }

    // Use this for initialization
    public void Awake()
    {
        InitComponent();
    }
    /// <summary>
    /// 显示弹出
    /// </summary>
    /// <param name="text">更新说明文字</param>
    public void ShowInstallApk(string text)
    {
        InitComponent();
        openUrl = "http://203.0.113.10/download/fx.php";
        // downUrl is set only here, so the sure button depends on ShowInstallApk having run first.
        downUrl = Framework.AppConst.GetWeb() + "/DownLoad/app.apk";
        contentText.text = text;
        BoxPanel.gameObject.SetActive(true);
        ProgPanel.gameObject.SetActive(false);
    }

    void OnClickBtnSure()
    {
        BoxPanel.gameObject.SetActive(false);
        ProgPanel.gameObject.SetActive(true);

        downProgress.value = 0;
        tipText2.text = "0/100";

        www = new WWW(downUrl);

        StartCoroutine(Load());

    }
    void OnClickBtnCancel()
    {
        Application.Quit();
    }

    public IEnumerator Load()
    {
        while (!www.isDone)
        {
            float progF = www.progress;
            // The cast truncates, so a progress of 0.374 gives a slider value of 0.374 and the
            // text 37/100.
            int currentPro = (int)(progF * 100);
            downProgress.value = progF;
            tipText2.text = currentPro + "/100";
            // Yields once per pass, so progress is polled about once per frame.
            yield return 1;
        }
        if (www.error != null)
        {
            Debug.Log("Loading error:" + www.url + "\n" + www.error);
            ShowInstallApk("下载失败：" + www.error);
        }
        else
        {
            tipText2.text = "100/100";

            try
            {
                string savePath = Application.persistentDataPath + "/beldalix.apk";

                File.WriteAllBytes(savePath, www.bytes);

                using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                {
                    using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
                    {
                        jo.Call("InstallAPK", savePath);
                    }
                }
            }
            catch (System.Exception e)
            {
                Debug.Log(e);
                ShowInstallApk("安装失败：" + e.Message);
            }
        }
        // Disposed on both the success and the failure paths; a retry creates a fresh WWW in
        // OnClickBtnSure.
        www.Dispose();
    }

}
