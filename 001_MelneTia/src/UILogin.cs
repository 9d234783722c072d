/*
 * Drives the login page: it finds the child controls under "Bg", wires their buttons and tabs, and
 * turns a click into a login, a registration or a third-party sign-in. OnClickIDLogin checks the
 * inputs for the current mode and saves the credentials through SaveLoginWayInfo. It then either
 * calls ConnectToEvent at once or waits for the main-server connection event to call it. The
 * static accountLoginType is shared state: the tabs, the hidden register button and the WeChat
 * button set it, and the static network handlers read it. Active attaches the event listeners;
 * Hide detaches two of them, and EventJumpToLobby detaches itself.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Framework;
using LitJson;
using DG.Tweening;
using UnityEngine.Events;
using MelneTia.UI;
using R_Tools;

public class UILogin : TTUIPage
{
	/// <summary>
	/// Marks the page as normal, hiding other pages and having no collider or move effect, and
	/// names the prefab that holds it.
	/// </summary>
	public UILogin() : base(UIType.Normal, UIMode.HideOther, UICollider.None, UIMove.None)
	{
		uiPath = "UILogin.prefab";
	}

	Transform IDLogin;
	Transform PhoneLogin;
	Transform typeObj;
	InputField inpID;
	InputField inpIDPwd;
	Button inpIDClose;
	Button inpIDPwdClose;
	//密码是否可见
	Button BtnEyeOpen;
	Button BtnEyeClose;

	private InputField inpPhone;
	private Button inpPhoneClose;
	private InputField inpPhoneCode;
	private Button inpPhoneCodeClose;
	private Text noteBut1Text;
	private Button noteBut;
	private Button noteBut1;

	Button homebrowWebBut;
	Button homeregisterBut;
	InputField RegisterAccount;
	Transform BrowserMgr;
	LoginBrowserMgr browserMgr;
	Button BtnLogo;
	/// <summary>
	/// Counts taps on the logo; the sixth tap shows the hidden register controls, and Active resets
	/// the count to zero.
	/// </summary>
	int BtnLogoCount;
	/// <summary>
	/// One entry per child of "Bg/LogonType", in child order; EventFindPwd matches them by
	/// GameObject name.
	/// </summary>
	Toggle[] tabToggles;

	/// <summary>
	/// 验证码等待时间
	/// </summary>
	private int _homeremainTime = 60;
	private int _findremainTime = 60;
	private bool canLogin = true;        //是否已经同意用户协议，能否可以登录

	/// <summary>
	/// Holds the running countdown on the verification-code button, so Active and Hide can stop it.
	/// </summary>
	[HideInInspector]
	Tweener codeDownTween;

    /// <summary>
    /// Static so that the static handlers ConnectToEvent and EventJumpToLobby can read and
    /// overwrite the current mode without a page instance.
    /// </summary>
    public static AccountLoginType accountLoginType = AccountLoginType.LOGIN_NONE;

	public enum loginType : int
	{
		free, 
		working,
	}

	/// <summary>
	/// Set to working by ThirdRegist; ResetLoginType polls it and sets it back to free.
	/// </summary>
	public static loginType _loginType = loginType.free;

    public override void Awake(GameObject go)
    {
        base.Awake(go);
        InitComponent();
        UIBoxPanel.Instance.InitPrefab();
        UIHintPanel.Instance.InitPrefab();
    }

    public void InitComponent()
    {
        // Every lookup below uses a path under the page's GameObject, so renaming a node in the
        // prefab breaks the matching lookup.
        IDLogin = Util.Get<Transform>(gameObject, "Bg/IDLogin");
        inpID = Util.Get<InputField>(IDLogin.gameObject, "id");
        inpIDPwd = Util.Get<InputField>(IDLogin.gameObject, "password");
        inpIDClose = Util.Get<Button>(IDLogin.gameObject, "id/close");
        inpIDPwdClose = Util.Get<Button>(IDLogin.gameObject, "password/close");		
		inpIDClose.onClick.AddListener(ClearID);
		inpIDPwdClose.onClick.AddListener(ClearPassword);

		BtnEyeOpen = Util.Get<Button>(IDLogin.gameObject, "password/BtnEyeOpen");
		BtnEyeClose = Util.Get<Button>(IDLogin.gameObject, "password/BtnEyeClose");
		// The two eye buttons swap the password field between masked and plain text and keep
		// exactly one of them visible. Re-selecting the field makes it show the new content type.
		BtnEyeOpen.onClick.AddListener(()=>
			{
				inpIDPwd.contentType = InputField.ContentType.Standard;
				BtnEyeOpen.gameObject.SetActive(false);
				BtnEyeClose.gameObject.SetActive(true);
				inpIDPwd.Select ();
			});
		BtnEyeClose.onClick.AddListener(()=>
			{
				inpIDPwd.contentType = InputField.ContentType.Password;
				BtnEyeOpen.gameObject.SetActive(true);
				BtnEyeClose.gameObject.SetActive(false);
				inpIDPwd.Select ();
			});
		// The field starts masked; Active repeats this each time the page is shown.
		inpIDPwd.contentType = InputField.ContentType.Password;
		BtnEyeOpen.gameObject.SetActive(true);
		BtnEyeClose.gameObject.SetActive(false);
		PhoneLogin = Util.Get<Transform>(gameObject, "Bg/PhoneLogin");
		inpPhone = Util.Get<InputField>(PhoneLogin.gameObject, "id");
		inpPhoneClose = Util.Get<Button>(PhoneLogin.gameObject, "id/close");
		inpPhoneCode = Util.Get<InputField>(PhoneLogin.gameObject, "password");
		inpPhoneCodeClose = Util.Get<Button>(PhoneLogin.gameObject, "password/close");
		inpPhoneClose.onClick.AddListener(ClearPhone);
		inpPhoneCodeClose.onClick.AddListener(HomecodeCloseBtn);
		noteBut1Text = Util.Get<Text>(PhoneLogin.gameObject, "password/noteBut1/Text");
		noteBut = Util.Get<Button>(PhoneLogin.gameObject, "password/noteBut");
		noteBut1 = Util.Get<Button>(PhoneLogin.gameObject, "password/noteBut1");
		noteBut.onClick.AddListener(GetCode);
        BrowserMgr = Util.Get<Transform>(gameObject, "Bg/BrowserMgr");
		Image iconDefault = Util.Get<Image>(gameObject, "Bg/iconDefault");
		iconDefault.transform.gameObject.SetActive(false);
		// The hidden default icon's sprite is copied into GameDate.iconDefault for use outside
		// this page.
		GameDate.iconDefault = iconDefault.sprite;
		// The manager is added only if the prefab lacks one, then fetched again so browserMgr is
		// set in both cases.
		var existingMgr = BrowserMgr.GetComponent("LoginBrowserMgr") as LoginBrowserMgr;
		if(existingMgr == null)
		{
			BrowserMgr.gameObject.AddComponent<LoginBrowserMgr>();
		}

		browserMgr = BrowserMgr.GetComponent("LoginBrowserMgr") as LoginBrowserMgr;
		browserMgr.Init();
		browserMgr.gameObject.SetActive(false);
		homebrowWebBut = Util.Get<Button>(gameObject, "Bg/Else/Text/ButtonText");
		homebrowWebBut.onClick.AddListener(OnClickShowWeb);
		homeregisterBut = Util.Get<Button>(gameObject, "Bg/RegisterBut");
		homeregisterBut.gameObject.SetActive(false);
		RegisterAccount = Util.Get<InputField>(gameObject, "Bg/RegisterAccount");
		RegisterAccount.gameObject.SetActive(false);
		typeObj = Util.Get<Transform>(gameObject, "Bg/LogonType");
		int count = typeObj.childCount;
		tabToggles = new Toggle[count];
		// Each lambda captures its own toggle local, so a tab reports its own name to
		// OnToggleClick and not the last one in the loop.
		for (int i = 0; i < count; i++)
		{
			Transform trans = typeObj.GetChild(i);
			if (trans != null)
			{
				Toggle toggle = trans.GetComponent(typeof(Toggle)) as Toggle;
				tabToggles[i] = toggle;
				toggle.onValueChanged.AddListener((isClick) =>
					{
						OnToggleClick(isClick, toggle.name);
					});
			}
		}
		// The hidden register button switches to LOGIN_NONE and fills the password field with a
		// fixed value. It then takes the same path as the login button, using RegisterAccount as
		// the account.
		homeregisterBut.onClick.AddListener(() =>
			{
				accountLoginType = AccountLoginType.LOGIN_NONE;
				inpIDPwd.text = "123456";
				OnClickIDLogin();
			});
		Util.Get<Button>(gameObject, "Bg/LoginBut").onClick.AddListener(OnClickIDLogin);
		Util.Get<Button>(gameObject, "Bg/findBut").onClick.AddListener(FindPasseordBtn);
		Util.Get<Button>(gameObject, "Bg/Else/WXLogin").onClick.AddListener(() =>
			{
				accountLoginType = AccountLoginType.LOGIN_WECHAT;
				OnClickIDLogin();
			});
		// Account login is the default mode until a tab or button changes it.
		accountLoginType = AccountLoginType.LOGIN_ACCOUNT;
		SetHideMobileInput();
		BtnLogo = Util.Get<Button>(gameObject, "Bg/Logo");
		BtnLogo.onClick.AddListener(OnClickBtnLogo);
	}

	//机器码登录注册
	public void RegisterMachine()
	{
	}
	public override void Active()
	{
		base.Active();
		BtnLogoCount = 0;
		homeregisterBut.gameObject.SetActive(false);
		RegisterAccount.gameObject.SetActive(false);
		// Refills the ID and phone fields from the PlayerPrefs keys that OnClickIDLogin writes
		// after a successful check.
		inpID.text = PlayerPrefs.GetString("lastID", string.Empty);
		inpPhone.text = PlayerPrefs.GetString("lastphone", string.Empty);

		// Stops a countdown left over from an earlier showing, so it does not keep writing to the
		// button label.
		if (codeDownTween != null)
		{
			codeDownTween.Kill(true);
			codeDownTween = null;
		}
		inpIDPwd.contentType = InputField.ContentType.Password;
		BtnEyeOpen.gameObject.SetActive(true);
		BtnEyeClose.gameObject.SetActive(false);
		//进入游戏大厅
		EventMgr.Instance.AttachListener(EventConst.UILogin_JumpToLobby, EventJumpToLobby);
		//三方登陆
		EventMgr.Instance.AttachListener(EventConst.UILogin_3rdLogin, Event3rdLogin);
		//通过验证码重置密码
		EventMgr.Instance.AttachListener(EventConst.UILogin_FindPwd, EventFindPwd);
		RegisterMachine();
	}

	/// <summary>
	/// Called when a password reset by code has finished. It selects the phone tab; setting isOn
	/// fires OnToggleClick, which shows the phone panel. It then fills the phone number and code
	/// from the event and logs in by phone.
	/// </summary>
	bool EventFindPwd(EventData data)
	{
		ShortCodeInfo shortInfo = (ShortCodeInfo)data.value;
		for (int i = 0; i < tabToggles.Length; i++) {
			if (tabToggles[i].name == "phonenumber") {
				tabToggles[i].isOn = true;
			} else {
				tabToggles[i].isOn = false;
			}
		}
		inpPhone.text = shortInfo.phone;
		inpPhoneCode.text = shortInfo.code;
		accountLoginType = AccountLoginType.LOGIN_PHONE;
		OnClickIDLogin();
		return false;
	}

	/// <summary>
	/// Continues a third-party login only when both the SDK token and the nickname are non-empty;
	/// otherwise it does nothing.
	/// </summary>
	bool Event3rdLogin(EventData data)
	{
		if(SDKInfo.token != null && SDKInfo.token != string.Empty && SDKInfo.nickname != null && SDKInfo.nickname != string.Empty)
		{
			Debuger.Log("SDKInfo.token != null SDKInfo.token != null");
			OnThirdParty(SDKInfo.nickname, SDKInfo.openID);
		}
		return false;
	}

    /// <summary>
    /// Detaches itself and ConnectToEvent, so neither handler runs again until Active or
    /// OnClickIDLogin attaches it once more. It then opens the lobby and starts the heartbeat
    /// coroutine only when none is recorded.
    /// </summary>
    public static bool EventJumpToLobby(EventData data)
    {
        EventMgr.Instance.DetachListener(EventConst.UILogin_JumpToLobby, EventJumpToLobby);
        EventMgr.Instance.DetachListener(EventConst.ConnectNetToLogin, ConnectToEvent);

        LoginDataMode.GetInstance().needAutoLogin = true;

		TTUIPageManager.GetInstance().ShowPage("UILobby");
        if (LoginDataMode.GetInstance().enCheckHeart == null)
        {
            TTUIRoot.Instance.StartCoroutine(LoginDataMode.GetInstance().CheckHeart());
        }
        // A registration through LOGIN_NONE saves the mode again with null account and password
        // once the lobby opens.
        if (UILogin.accountLoginType == AccountLoginType.LOGIN_NONE)
        {
            LoginDataMode.GetInstance().SaveLoginWayInfo(UILogin.accountLoginType, null, null);
        }
        return false;
    }

    public void InteLogin()
    {
        ClearPassword();
        inpPhoneCode.text = string.Empty;
    }

    public override void Refresh()
    {
        base.Refresh();
    }

    /// <summary>
    /// Taps one to five hide the register controls if they are showing; the sixth shows them and
    /// resets the count. For example, seven taps show the controls and the seventh hides them
    /// again.
    /// </summary>
    void OnClickBtnLogo()
    {
        BtnLogoCount++;
        if(BtnLogoCount >= 6)
        {
            BtnLogoCount = 0;
            homeregisterBut.gameObject.SetActive(true);
            RegisterAccount.gameObject.SetActive(true);
        }
        else
        {
            if(homeregisterBut.gameObject.activeSelf)
            {
                homeregisterBut.gameObject.SetActive(false);
				RegisterAccount.gameObject.SetActive(false);
            }
        }
    }

	public void SetHideMobileInput()
	{
		inpID.shouldHideMobileInput = true;
		inpIDPwd.shouldHideMobileInput = true;
		inpPhone.shouldHideMobileInput = true;
		inpPhoneCode.shouldHideMobileInput = true;
	}

	public void HomePageObject(GameObject go)
	{

	}

	public void HomecodeCloseBtn()
	{
		inpPhoneCode.text = string.Empty;
	}

	public void FindPasseordBtn()
	{
		TTUIPageManager.GetInstance().ShowPageByNameAndData("UIChangePassWord", 0);
	}

	/// <summary>
	/// Builds a fast-register request from the account and password that OnClickIDLogin saved. It
	/// does not read the input fields. Each string is cut or padded by Util.GetStringLenght to the
	/// size of its field in the request; the account-info field is sized to 64.
	/// </summary>
	public static bool RegisterBut()
	{
		LoginAccountSave loginSave = LoginDataMode.GetInstance().LoginAccountSavePro;
		Debug.Log("点击注册");
		string acc = loginSave.account;
		string pass = loginSave.password;

		LogonRequestRegister requestRegister = new LogonRequestRegister();
		requestRegister.byFromPhone = 0;
		requestRegister.byFastRegister = 1;
		requestRegister.bySex = (byte)SDKInfo.GetSex();
		requestRegister.byStatus = 0;
		requestRegister.szAccount = Util.GetStringLenght(acc, requestRegister.szAccount.Length);
		requestRegister.szHeadUrl = Util.GetStringLenght(SDKInfo.icon, requestRegister.szHeadUrl.Length);
		requestRegister.szPswd = Util.GetStringLenght(pass, requestRegister.szPswd.Length);
		requestRegister.szAccountInfo = Util.GetStringLenght(string.Empty, 64);
		(AppFacade.Instance.GetManager("NetworkManager") as NetworkManager).SendMessage(requestRegister.GetByteBuffer(), true);

		return false;
	}

	/// <summary>
	/// Entry point for every login button. Each mode checks its inputs and returns early when they
	/// fail. Account and register modes save an MD5 hash of the password, while phone mode saves
	/// the code as typed. WeChat branches off to OnClickWBtn, and QQ goes straight to the connect
	/// step without saving.
	/// </summary>
	public void OnClickIDLogin()
	{
		switch (accountLoginType)
		{
		case AccountLoginType.LOGIN_NONE:
			if (RegisterPrepare())
			{
				RegisterPrepare();
                // Registration saves the RegisterAccount text, not the ID field, as the account.
                LoginDataMode.GetInstance().SaveLoginWayInfo(accountLoginType, RegisterAccount.text, Util.md5(inpIDPwd.text));
			}
			else
			{
				return;
			}
			break;
		case AccountLoginType.LOGIN_ACCOUNT:
			if (AccLoginPrepare())
			{
				AccLoginPrepare();
                LoginDataMode.GetInstance().SaveLoginWayInfo(accountLoginType, inpID.text, Util.md5(inpIDPwd.text));
				// The last ID is stored only after the checks pass, so Active never restores input
				// that failed them.
				PlayerPrefs.SetString("lastID", inpID.text);
			}
			else
			{
				return;
			}
			break;
		case AccountLoginType.LOGIN_PHONE:
			if (PhoneLoginPrepare())
			{
				PhoneLoginPrepare();
                LoginDataMode.GetInstance().SaveLoginWayInfo(accountLoginType, inpPhone.text, inpPhoneCode.text);
				PlayerPrefs.SetString("lastphone", inpPhone.text);
			}
			else
			{
				return;
			}
			break;
		case AccountLoginType.LOGIN_WECHAT:
			OnClickWBtn();
			return;
		case AccountLoginType.LOGIN_QQ:
			break;
		default:
            Debuger.LogError("非法途径！" + accountLoginType);
			return;
		}
        // When the main server is already connected, the request is sent at once. Otherwise
        // ConnectToEvent is attached and runs when the connection event arrives, with the login
        // type taken from the event's value.
        if (LoginDataMode.GetInstance().isLoginMainServer)
        {
            UILogin.ConnectToEvent(new EventData<AccountLoginType>(string.Empty, accountLoginType));
        }
        else
        {
            EventMgr.Instance.AttachListener(EventConst.ConnectNetToLogin, ConnectToEvent);
            LoginDataMode.GetInstance().PurityConnectMain();
        }
	}

    bool RegisterPrepare()
    {
        string acc = RegisterAccount.text;
        string pass = inpIDPwd.text;
        if (acc == string.Empty || pass == string.Empty)
        {
            UIBoxPanel.Instance.ShowTip("账号或密码为空", FlyType.Fly_Scale);
            return false;
        }
        return true;
    }

    bool AccLoginPrepare()
    {
        Debuger.Log("账号登录>>>" + inpID.text);
        // Accepts only a positive whole number that fits an int: "0012" passes as 12, while "-5",
        // "0", "abc" and numbers too large for an int are rejected.
        if (inpID.text == string.Empty || inpIDPwd.text == string.Empty)
        {
            UIBoxPanel.Instance.ShowTip("账号或密码为空", FlyType.Fly_Down2UpScale);
            return false;
        }
        int accountNum = 0;
        if (!int.TryParse(inpID.text, out accountNum))
        {
            UIBoxPanel.Instance.ShowTip("你输入的账号有误", FlyType.Fly_Down2UpScale);
            return false;
        }
        if (accountNum <= 0)
        {
            UIBoxPanel.Instance.ShowTip("你输入的账号有误", FlyType.Fly_Down2UpScale);
            return false;
        }
        return true;
    }

    bool PhoneLoginPrepare()
    {
        // The empty checks trim spaces, but the format check below runs on the text as typed.
        if (inpPhone.text.Trim() == string.Empty)
        {
            UIBoxPanel.Instance.ShowTip("请输入手机号", FlyType.Fly_Down2Up);
            return false;
        }
        if (inpPhoneCode.text.Trim() == string.Empty)
        {
            UIBoxPanel.Instance.ShowTip("请输入手机验证码", FlyType.Fly_Down2Up);
            return false;
        }
        if (!CommonTool.IsMobileNumber(inpPhone.text))
        {
            UIBoxPanel.Instance.ShowTip("手机号不符合格式", FlyType.Fly_Scale);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Overwrites the static mode with the event's value, then sends the request for that mode. QQ
    /// and unknown values send nothing.
    /// </summary>
    public static bool ConnectToEvent(EventData eventData)
    {
        accountLoginType = (AccountLoginType)eventData.value;
        switch (accountLoginType)
        {
            case AccountLoginType.LOGIN_NONE:
                RegisterBut();
                break;
            case AccountLoginType.LOGIN_ACCOUNT:
                OnLogin();
                break;
            case AccountLoginType.LOGIN_PHONE:
                OnLogin();
                break;
            case AccountLoginType.LOGIN_WECHAT:
                ThirdRegist();
                break;
            case AccountLoginType.LOGIN_QQ:
                break;
            default:
                break;
        }
        return false;
    }

    /// <summary>
    /// Uses the login type stored in the saved record, not accountLoginType. Account and phone
    /// logins send different constant arguments; only phone login passes true as the last argument.
    /// </summary>
    public static bool OnLogin()
    {
        LoginAccountSave loginSave = LoginDataMode.GetInstance().LoginAccountSavePro;
        switch (loginSave.loginType)
        {
            case AccountLoginType.LOGIN_NONE:
                break;
            case AccountLoginType.LOGIN_ACCOUNT:
                LoginDataMode.GetInstance().SendLogonRequestRegister(loginSave.account, loginSave.password, 5, 1, false);
                break;
            case AccountLoginType.LOGIN_PHONE:
                LoginDataMode.GetInstance().SendLogonRequestRegister(loginSave.account, loginSave.password, 4, 1, true);
                break;
            case AccountLoginType.LOGIN_WECHAT:
                break;
            case AccountLoginType.LOGIN_QQ:
                break;
            default:
                break;
        }
        return false;
    }

	/// <summary>
	/// Runs only once per set canClearHeadIcon flag. It deletes a PNG in persistent storage only
	/// when there is more than one; files whose names contain "icon.png" are kept. For example,
	/// with a.png, b.png and icon.png present, a.png and b.png are deleted. The flag is cleared
	/// even when nothing was deleted.
	/// </summary>
	public void ClearPersistentDataPathIcon()
	{
		var login = LoginDataMode.GetInstance();
		if(login.canClearHeadIcon)
		{
			Debuger.Log("可以清除头像......>>>>" + login.canClearHeadIcon);
			string path  = Application.persistentDataPath;
			System.IO.DirectoryInfo direction = new System.IO.DirectoryInfo(path);
			System.IO.FileInfo[] files = direction.GetFiles("*.png");
			if(files.Length > 1)
			{
				Debuger.Log("清除头像数量>>>" + files.Length);
				int tempCount = files.Length;
				System.IO.FileInfo file = null;
				for(int i = 0 ; i < tempCount ; i++)
				{
					 file= files[i];
					if(file.Name.Contains("icon.png"))
					{
						continue;
					}
					else
					{
						UnityEngine.Debug.Log("移除头像>>"+file.FullName);
						System.IO.File.Delete(file.FullName);
					}
				}
			}
			login.canClearHeadIcon = false;
		}
	}
	public void OnClickWBtn()
	{
		ClearPersistentDataPathIcon();
		// Blocked while canLogin is false, after the old head icons have already been cleared.
		if(!canLogin)
		{
			UIBoxPanel.Instance.ShowTip("请先详细阅读并同意用户协议", FlyType.Fly_Down2Up);
			return;
		}
		GameDate.wxLogin = true;
		Debuger.Log("点击微信登录 OnClickWBtn");
		SoundManager.Instance.SoundPlay("Button.ogg");   
		// A stored SDK token skips the WeChat SDK call and goes straight to the third-party login
		// path.
		if(SDKInfo.token != null && SDKInfo.token != string.Empty)
		{
			Debuger.Log("SDKInfo.token != null  不用调取微信，直接回调数据");
			OnThirdParty(SDKInfo.nickname, SDKInfo.openID);
		}
		else
		{
			Debuger.Log("SDKInfo.token is null ");
			SDKManager.instatic.WXLogin();
		}
	}
	/// <summary>
	/// With isAutomatic, locally saved login data can stand in for a QQ SDK call; if there is none,
	/// the SDK login is started as usual.
	/// </summary>
	public void OnClickQBtn(bool isAutomatic = false)//如果自动登录的话
	{
		ClearPersistentDataPathIcon();
		if(!canLogin)
		{
			UIBoxPanel.Instance.ShowTip("请先详细阅读并同意用户协议", FlyType.Fly_Down2Up);
			return;
		}
		GameDate.wxLogin = false;
		SoundManager.Instance.SoundPlay("Button.ogg");   
		if(SDKInfo.token != null && SDKInfo.token != string.Empty)
		{
			Debuger.Log("SDKInfo.token != null SDKInfo.token != null");
			OnThirdParty(SDKInfo.nickname, SDKInfo.openID);
		}
		else
		{
			if(isAutomatic)
			{
				if(LoginDataMode.GetInstance().GetLocalLoginData())//本地保存的数据
				{
					Debug.Log("本地存储缓存数据登陆");
					OnThirdParty(SDKInfo.nickname, SDKInfo.openID);
				}
				else
				{
					SDKManager.instatic.QQLogin();
				}
			}
			else
			{
				SDKManager.instatic.QQLogin();
			}
		}
	}

	/// <summary>
	/// The two arguments are used only in the log line. The saved record gets the current mode with
	/// empty account and password, and ThirdRegist reads the third-party data from the saved
	/// record. If the main server is not connected, ThirdRegist runs later through ConnectToEvent.
	/// </summary>
	public void OnThirdParty(string acc, string pass)
	{
		Debuger.Log("OnThirdParty111111 " + acc);
		LoginDataMode.GetInstance().SaveLoginWayInfo(accountLoginType, string.Empty, string.Empty);
        if (!LoginDataMode.GetInstance().isLoginMainServer)
        {
            EventMgr.Instance.AttachListener(EventConst.ConnectNetToLogin, UILogin.ConnectToEvent);
            LoginDataMode.GetInstance().PurityConnectMain();
            return;
        }
		ThirdRegist();
	}

	/// <summary>
	/// 第三方注册
	/// </summary>
	public static bool ThirdRegist()
	{
		_loginType = loginType.working;
		GameDate.normalLogin = true;
		LoginAccountSave loginSave = LoginDataMode.GetInstance().LoginAccountSavePro;
		string pass = Util.md5(loginSave.thirdLoginData.openID);

		LogonRequestRegister requestRegister = new LogonRequestRegister();
		// The fast-register value is 2 when GameDate.wxLogin is set and 3 otherwise. The password
		// is the MD5 hash of the saved openID.
		requestRegister.byFastRegister = GameDate.wxLogin ? (byte)2 : (byte)3;
		requestRegister.byFromPhone = 1;
		requestRegister.bySex = (byte)SDKInfo.GetSex();
		requestRegister.byStatus = 0;
		requestRegister.szAccount = Util.GetStringLenght(loginSave.thirdLoginData.nickname, requestRegister.szAccount.Length);
		requestRegister.szHeadUrl = Util.GetStringLenght(SDKInfo.icon, requestRegister.szHeadUrl.Length);
		requestRegister.szPswd = Util.GetStringLenght(pass, requestRegister.szPswd.Length);
		requestRegister.szAccountInfo = Util.GetStringLenght(string.Empty, 64);
		(AppFacade.Instance.GetManager("NetworkManager") as NetworkManager).SendMessage(requestRegister.GetByteBuffer(), true);
		return false;
	}

	/// <summary>
	/// 5秒重置登录状态为Free
	/// </summary>
	/// <returns>The login type.</returns>
	IEnumerator ResetLoginType()
	{
		int tempTime = 0;
		// Waits while the state stays working, checking once a second up to five times, so it ends
		// after about five seconds at most. It then forces free and closes the loading page.
		while (_loginType == loginType.working && tempTime < 5)
		{
			tempTime++;
			yield return new WaitForSeconds(1.0f);
		}
		_loginType = loginType.free;
		TTUIPageManager.GetInstance().ClosePage("UILoading");
        Debuger.Log("重置登录状态");
	}

	public void OnToggleClick(bool ison, string name)
	{
		// Only the toggle being turned on acts; the call for the toggle turned off is ignored.
		if (ison)
		{
			switch (name)
			{
			case "ID":
				accountLoginType = AccountLoginType.LOGIN_ACCOUNT;
				IDToggle();
				break;
			case "phonenumber":
				accountLoginType = AccountLoginType.LOGIN_PHONE;
				PhoneToggle();
				break;
			}
		}
	}

	public void IDToggle()
	{
		IDLogin.gameObject.SetActive(true);
		PhoneLogin.gameObject.SetActive(false);
	}

	public void PhoneToggle()
	{
		IDLogin.gameObject.SetActive(false);
		PhoneLogin.gameObject.SetActive(true);
	}

	public void ClearID()
	{
		inpID.text = string.Empty;
	}

	public void ClearPassword()
	{
		inpIDPwd.text = string.Empty;
	}

	public void ClearPhone()
	{
		inpPhone.text = string.Empty;
	}

	/// <summary>
	/// Validates the number before disabling the send button, so an invalid number leaves the UI
	/// unchanged. The request URL uses the trimmed number, and the response is only logged.
	/// </summary>
	public void GetCode()
	{
		if (!CommonTool.IsMobileNumber(inpPhone.text))
		{
			UIBoxPanel.Instance.ShowTip("手机号不符合格式", FlyType.Fly_Scale);
			return;
		}
		noteBut.gameObject.SetActive(false);
		noteBut1.gameObject.SetActive(true);
		_homeremainTime = 60;
		string codeUrl = AppConst.GetduanXinCodeAddress(inpPhone.text.Trim());
		Debug.Log("请求连接codeUrl：" + codeUrl);
		TTUIRoot.Instance.StartCoroutine(CommonTool.RequestWWW(codeUrl, www =>
            {
                Debug.Log("RequestWWW www.text.Trim()>>" + www.text.Trim());
            }));
		noteBut1Text.text = "重新获取(60)";
		// Counts from 60 down to 0. Each update calls UdpateDodeDownTime, and the end callback
		// restores the send button.
		codeDownTween = CommonTool.ValueTo(60, 0, 60, UdpateDodeDownTime, EndDodeDownTime);
		UIBoxPanel.Instance.ShowTip("验证码已发出", FlyType.Fly_Down2Up);
	}

	public void UdpateDodeDownTime(float dtvalue)
	{
		// The value is cut to a whole number, so 42.7 shows as 42.
		noteBut1Text.text = "重新获取(" + (int)dtvalue + ")";
	}

	public void EndDodeDownTime()
	{
		noteBut.gameObject.SetActive(true);
		noteBut1.gameObject.SetActive(false);
		// Clearing the reference lets Active and Hide skip killing a countdown that has already
		// finished.
		codeDownTween = null;
	}

	void OnClickShowWeb()
	{
		string url = AppConst.GetWeb() + "/html/user.html";
		// Appends the current time as a query value, so each opening of the page requests a
		// different URL.
		browserMgr.Open(url + "?time=" + Util.GetTime().ToString());
	}

	/// <summary>
	/// Clears the password and phone code, stops the countdown and closes the web view. It then
	/// detaches the reset and third-party listeners before the base class hides the page.
	/// </summary>
	public override void Hide()
	{
		InteLogin();
		if (codeDownTween != null)
		{
			codeDownTween.Kill(true);
			codeDownTween = null;
		}
		browserMgr.OnClickCloseWeb();
		EventMgr.Instance.DetachListener(EventConst.UILogin_FindPwd, EventFindPwd);
		EventMgr.Instance.DetachListener(EventConst.UILogin_3rdLogin, Event3rdLogin);
		base.Hide();
	}
}
