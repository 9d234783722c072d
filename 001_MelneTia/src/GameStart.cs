/*
 * Unity calls Awake before Start, so the managers, the boot Canvas and the UI root all exist
 * before Start shows loading text through HotTip, reads the login state and connects. Update
 * forwards every frame to Debuger.
 */
using Framework;
using MelneTia.UI;
using R_Tools;
using UnityEngine;

/// <summary>
/// 启动：挂在启动物体上。开日志，建起启动场景里的 GameManager（各管理器）与 Canvas（HotTip）、UI 根节点，
/// 读入银行列表，然后按 LoginDataMode 开始登录：读出保存的登录方式，有则自动登录，再连接大厅。
/// </summary>
public class GameStart : MonoBehaviour
{
    void Awake()
    {
        Debuger.Init(true, true, 0.5f);
        GameObject manager = new GameObject("GameManager");
        manager.AddComponent<NetworkManager>();
        manager.AddComponent<SoundManager>();
        manager.AddComponent<SDKManager>()._qqWeixin = manager.AddComponent<QQWeChatAuthLoginShader>();
        manager.AddComponent<PayManager>();
        // The prefab is read straight from an asset bundle file under the data path, and its main
        // asset is cloned.
        GameObject canvas = (GameObject)Instantiate(AssetBundle.LoadFromFile(Application.dataPath + "/Art/HotPrefab/Boot/Canvas.prefab").mainAsset);
        canvas.name = "Canvas";
        HotTip.instatic.SetLoading("正在加载", 0.5f);
        TTUIRoot root = TTUIRoot.Instance;
    }

    void Start()
    {
        HotTip.instatic.SetLoading("正在登录", 1f);
        LoginDataMode login = LoginDataMode.GetInstance();
        login.InitOtherData();
        EarningsDataMode.GetInstance().InitBankIconDataDic();
        LoginAccountSave saved = login.LoginAccountSavePro;
        if (saved != null)
        {
            UILogin.accountLoginType = saved.loginType;
            login.needAutoLogin = true;
        }
        login.ConnectMain();
        // The progress bar is hidden as soon as ConnectMain returns, not when a connection
        // completes.
        HotTip.instatic.loadingProgress.SetActive(false);
    }

    void Update()
    {
        Debuger.Update();
    }
}
