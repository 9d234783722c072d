/*
 * Drives the startup and hot-update screen on the scene's Canvas. It shows a progress bar with a
 * caption and a tip dialog whose confirm button opens an optional URL and then quits. It also
 * shows an APK-install panel on top of its siblings. A coroutine copies icon.png out of the app
 * content into writable storage. Whenever the app pauses or its focus changes and the network is
 * unreachable, it raises the tip dialog with a network warning.
 */
using UnityEngine;
using UnityEngine.UI;

using R_Tools;
using Framework;
using System.Collections;
using System.IO;

public class HotTip : MonoBehaviour {
    public Text _tip;
    public Slider _loadingSlider;
    public GameObject loadingProgress;

    /// <summary>
    /// Cached after the first lookup, so later accesses skip the scene search.
    /// </summary>
    private static HotTip _instatic = null;
    public static HotTip instatic
    {
        get
        {
            if (_instatic == null)
            {
                // Requires an object named exactly "Canvas" that carries this component.
                _instatic = GameObject.Find("Canvas").GetComponent<HotTip>();
            }
            return _instatic;
        }
    }

    public GameObject _UIDisplayTips;
    public GameObject UIInstallApk;

    public void Awake()
    {
        HandleTextureFile();
    }

    private void HandleTextureFile()
    {
    }

    /// <summary>
    /// On Android the packaged file is read through WWW and written over any existing copy each
    /// run. Other platforms copy from streamingAssets into persistentDataPath, and only when the
    /// copy is missing and the source exists.
    /// </summary>
    IEnumerator OnCopyWeChatIcon()
    {
        string wwwPath = Util.AppContentPath() + "icon.png";
        string dLoadPath = Util.DataPath;

        if (!Directory.Exists(dLoadPath))
        {
            Directory.CreateDirectory(dLoadPath);
        }
        string sNewPath = dLoadPath + "icon.png";

        if (Application.platform == RuntimePlatform.Android)
        {
            WWW www = new WWW(wwwPath);
            yield return www;
            if (www.error == null)
            {
                File.WriteAllBytes(sNewPath, www.bytes);
            }
            if (www.error != null)
            {
                Debuger.Log(www.error);
            }
            // Waits one frame before the shared end-of-frame wait below.
            yield return 0;
        }
        else
        {
            string sourcePath = Application.streamingAssetsPath + "/icon.png";
            sNewPath = Application.persistentDataPath + "/icon.png";
            if (!File.Exists(sNewPath) && File.Exists(sourcePath))
            {
                File.WriteAllBytes(sNewPath, File.ReadAllBytes(sourcePath));
            }
        }
        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Deactivates the tip panel's "waitTime" child only when that child exists.
    /// </summary>
    public void ShowDownTime(bool flag)
    {
        Transform waitTime = _UIDisplayTips.transform.Find("waitTime");
        if (waitTime != null)
        {
            waitTime.gameObject.SetActive(false);
        }
    }
    #region loading  下载进度之类等
    /// <summary>
    /// Does nothing when no progress object is assigned. A progress of exactly 0 shows a full bar,
    /// so 0f gives 1.0 while 0.4f stays 0.4.
    /// </summary>
    public void SetLoading(string _str, float _progress)
    {
        if (loadingProgress == null)
        {
            return;
        }
        if (loadingProgress.activeSelf == false)
        {
            loadingProgress.SetActive(true);
        }
        _tip.text = _str;
        if (_progress == 0.0f)
        {
            _loadingSlider.value = 1.0f;
        }
        else
        {
            _loadingSlider.value = _progress;
        }
    }


    public void SetHotTip(string _url)
    {
        _UIDisplayTips.transform.localPosition = Vector3.zero;
        _UIDisplayTips.SetActive(true);
        Button okbt = Util.Get<Button>(_UIDisplayTips, "BtnSure");
        // Clearing old listeners keeps one handler when the dialog is raised repeatedly, as the
        // pause and focus callbacks can both do.
        okbt.onClick.RemoveAllListeners();
        okbt.onClick.AddListener(() =>
        {
            // An empty URL skips opening a page, and the app still quits after the one-second
            // delay.
            if (_url != string.Empty)
            {
                Application.OpenURL(_url);
            }
            CommonTool.DelayExcuteCallBack(1.0f, delegate
            {
                Application.Quit();
            });
        });
    }

    public void ShowInstallApk(string text)
    {
        this.UIInstallApk.SetActive(true);
        // Moving it to the last sibling draws it above the other Canvas children.
        this.UIInstallApk.transform.SetAsLastSibling();
        this.UIInstallApk.GetComponent<UIInstallApk>().ShowInstallApk(text);
    }

    public void SetTipText(string _text)
    {
        Text tipText = Util.Get<Text>(_UIDisplayTips, "tipText");
        tipText.text = _text;
    }

    void OnApplicationPause(bool pauseStatus)
    {
        Debuger.Log("OnApplicationPause  " + pauseStatus);

        // The tip reads "network problem, please check the network". It passes an empty URL, so
        // confirming only quits.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            SetTipText("网络有问题，请检查网络");
            this.SetHotTip(string.Empty);
        }
    }

    void OnApplicationFocus(bool hasFocus)
    {
        Debuger.Log("OnApplicationFocus  " + hasFocus);
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            SetTipText("网络有问题，请检查网络");
            this.SetHotTip(string.Empty);
        }
    }
    #endregion
}
