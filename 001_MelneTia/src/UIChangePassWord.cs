/*
 * Runs one page that holds five password sub-panels: typing the current login password, recovering
 * the login password by SMS, setting a new login password, recovering the pay password by SMS, and
 * a digit keypad for the pay password. Active picks the first panel from the page's Data value.
 * Each flow checks its input, then sends a request through CommonTool.RequestWWW on TTUIRoot's
 * coroutine runner and reads a JSON reply in which status "0" means success and msg holds the text
 * to show otherwise. Steps pass state through the code-requested flags, the countdown tweeners,
 * and the shortCodeInfo, shortPayCodeInfo and mVerifyPasswordRes objects on PlayerDataMode. Some
 * results come back as events, which Active subscribes to and Hide unsubscribes from; Hide also
 * clears the shared state.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Text.RegularExpressions;
using LitJson;
using Framework;
using MelneTia.UI;

public class UIChangePassWord : TTUIPage
{
    public Transform FillInLoginPwdPanel; //输入登录密码
    public InputField rsInputField;
    public Button rsBtnCancel;
    public Button rsBtnSubmit;

    public Transform FindLoginPwdPanel; //找回登录密码
    public Button BtnBackLogin;
    public Button BtnNext;
    public InputField InptPhone;
    public InputField InptCode;
    public Button BtnGetCodeLogin;
    public GameObject DownTimeCodeLogin;
    public Text DownTimeCodeLoginText;

    public Transform ResetLoginPwdPanel; //设置新登录密码
    public Button BtnBackReset;
    public InputField InptPassword;
    public InputField InptVeriPassword;
    public Button BtnResetPwd;

    public Transform FindPayPwdPanel; //找回支付密码
    public Button BtnBackPayFind;
    public Button BtnPwPay;
    public InputField payInptPhone;
    public InputField payInptCode;
    public Button BtnGetCodePay;
    public GameObject DownTimeCodePay;
    public Text DownTimeCodePayText;

    public Transform FillInPayPwdPanel; //输入支付密码
    public Button BtnBackPayReset;
    public Text descText;
    /// <summary>
    /// Holds the first full entry of the new pay password in the verify-old-password flow, so the
    /// second entry can be compared with it. Only index 0 is read or written. InitFillInPayPwdPanel
    /// replaces the array to start that comparison afresh.
    /// </summary>
    public string[] repetInptPayPwd = new string[2];
    /// <summary>
    /// One dot per child of TopPanel/ImgNum. The dot at index i is shown exactly when
    /// currentValues[i] holds a digit.
    /// </summary>
    GameObject[] pwdspots;//输入支付密码的6个格子
    /// <summary>
    /// Uses -1 for an empty cell and 0-9 for a typed digit, filled left to right. A new int array
    /// starts as zeros, which read as filled cells, so ResetPayPwd must run before the keypad takes
    /// input.
    /// </summary>
    int[] currentValues;//输入支付密码的6个格子的文本值
    public Button BtnDownKey;
    public Button[] BtnNumbers;

    private string payPhone = string.Empty;

    private string payPhoneCode = string.Empty;

    /// <summary>
    /// Passed to CommonTool.ValueTo as both its first and third arguments for every SMS countdown.
    /// It is also written straight into the countdown label, so with 120 the label first reads
    /// "(120s)".
    /// </summary>
    public int codeLoginTime = 120;

    /// <summary>
    /// Kept so the login countdown can be stopped when the recovery panel is opened again.
    /// EndDodeDownTime clears it only while the login recovery panel is active.
    /// </summary>
    public Tweener loginFindTw;//忘记登录密码的等待时间
    /// <summary>
    /// Reset in Active and set only on a status "0" reply to the SMS request. OnClickBtnNext
    /// refuses to verify a code until it is set.
    /// </summary>
    public bool getFindLoginCode = false;//是否获取了首次申请验证码

    /// <summary>
    /// Counterpart of loginFindTw for the pay-password recovery panel. InitFindPayPwdPanel kills it
    /// before reuse.
    /// </summary>
    public Tweener payFindTw;//找回支付密码的等待时间
    public bool getPayPwdCode = false;//是否获取了首次申请验证码

    //显示手机输入面板¬【填写支付密码面板】内
    public GameObject fpPhonePanel;
    public InputField fpPhoneInp;
    public InputField fpInptCode;
    public Button fpBtnClose;
    public Button fpBtnNext;
    public Button fpBtnGetCodePay;
    public GameObject fpDownTimeCodePay;
    public Text fpDownTimeCodePayText;
    /// <summary>
    /// Countdown for the phone sub-panel shown over the keypad. ShowFpPhonePanel and
    /// CheckFpBtnNextPhoneCode kill it, and its own completion callback sets it back to null.
    /// </summary>
    public Tweener fppayFindTw;//找回支付密码的等待时间
    /// <summary>
    /// Must be true before CheckFpBtnNextPhoneCode sends the code for checking. It is reset in
    /// Active and set only by a successful SMS reply in OnClickFpBtnGetCodePay.
    /// </summary>
    public bool getfpCode = false;//是否获取了首次申请验证码


    /// <summary>
    /// Passes the page's display settings to TTUIPage and names the prefab that the base page
    /// loads.
    /// </summary>
    public UIChangePassWord() : base(UIType.Fixed, UIMode.DoNothing, UICollider.Normal, UIMove.None)
    {
        uiPath = "Lobby.UIChangePassWord.prefab";
    }


    /// <summary>
    /// InitComponent looks up children under gameObject, so it has to run after base.Awake.
    /// </summary>
    public override void Awake(GameObject go)
    {
        base.Awake(go);

        InitComponent();
    }

    //初始化组建
    public void InitComponent()
    {
        // 输入登录密码
        FillInLoginPwdPanel = Util.Get("Transform", gameObject, "Bg/FillInLoginPwdPanel") as Transform;
        // Every control is found by a path relative to its panel, so these paths must match the
        // prefab hierarchy exactly. The button handlers in this method only forward to the methods
        // below or close the page.
        rsInputField = Util.Get("InputField", FillInLoginPwdPanel, "Bg/InputField") as InputField;
        rsBtnCancel = Util.Get("Button", FillInLoginPwdPanel, "Bg/BtnCancel") as Button;
        rsBtnSubmit = Util.Get("Button", FillInLoginPwdPanel, "Bg/BtnSubmit") as Button;
        // Clears the typed password before closing, so the text is not left in the field.
        rsBtnCancel.onClick.AddListener(() =>
        {
            rsInputField.text = string.Empty;
            Hide();
        });
        rsBtnSubmit.onClick.AddListener(() =>
        {
            OnClickLoginPwdBtnSubmit();
        });

        // 找回登录密码
        FindLoginPwdPanel = Util.Get("Transform", gameObject, "Bg/FindLoginPwdPanel") as Transform;
        BtnBackLogin = Util.Get("Button", FindLoginPwdPanel, "TopPanel/BtnBack") as Button;
        BtnNext = Util.Get("Button", FindLoginPwdPanel, "BtnNext") as Button;
        InptPhone = Util.Get("InputField", FindLoginPwdPanel, "InptPhone") as InputField;
        InptCode = Util.Get("InputField", FindLoginPwdPanel, "InptCode") as InputField;
        BtnBackLogin.onClick.AddListener(() =>
        {
            Hide();
        });
        BtnNext.onClick.AddListener(() =>
        {
            OnClickBtnNext();
        });
        // The get-code button and the countdown object sit under the same InptCode node, and the
        // code only ever shows one of the two at a time.
        BtnGetCodeLogin = Util.Get("Button", FindLoginPwdPanel, "InptCode/BtnGetCode") as Button;
        DownTimeCodeLogin = Util.Get("Transform", FindLoginPwdPanel, "InptCode/DownTimeCode").gameObject;
        DownTimeCodeLoginText = Util.Get("Text", FindLoginPwdPanel, "InptCode/DownTimeCode/Text") as Text;
        BtnGetCodeLogin.onClick.AddListener(() =>
        {
            OnClickBtnGetCodeLogin();
        });

        // 设置新登录密码
        ResetLoginPwdPanel = Util.Get("Transform", gameObject, "Bg/ResetLoginPwdPanel") as Transform;
        BtnBackReset = Util.Get("Button", ResetLoginPwdPanel, "TopPanel/BtnBack") as Button;
        InptPassword = Util.Get("InputField", ResetLoginPwdPanel, "InptPassword") as InputField;
        InptVeriPassword = Util.Get("InputField", ResetLoginPwdPanel, "InptVeriPassword") as InputField;
        BtnResetPwd = Util.Get("Button", ResetLoginPwdPanel, "BtnResetPwd") as Button;
        BtnResetPwd.onClick.AddListener(() =>
        {
            OnclickBtnResetPwd();
        });
        BtnBackReset.onClick.AddListener(() =>
        {
            Hide();
        });

        // 找回支付密码
        FindPayPwdPanel = Util.Get("Transform", gameObject, "Bg/FindPayPwdPanel") as Transform;
        BtnBackPayFind = Util.Get("Button", FindPayPwdPanel, "TopPanel/BtnBack") as Button;
        BtnPwPay = Util.Get("Button", FindPayPwdPanel, "BtnPwPay") as Button;
        payInptPhone = Util.Get("InputField", FindPayPwdPanel, "InptPhone") as InputField;
        payInptCode = Util.Get("InputField", FindPayPwdPanel, "InptCode") as InputField;
        BtnPwPay.onClick.AddListener(() =>
        {
            OnClickBtnFindPayPw();
        });
        BtnBackPayFind.onClick.AddListener(() =>
        {
            Hide();
        });
        BtnGetCodePay = Util.Get("Button", FindPayPwdPanel, "InptCode/BtnGetCode") as Button;
        DownTimeCodePay = Util.Get("Transform", FindPayPwdPanel, "InptCode/DownTimeCode").gameObject;
        DownTimeCodePayText = Util.Get("Text", FindPayPwdPanel, "InptCode/DownTimeCode/Text") as Text;
        BtnGetCodePay.onClick.AddListener(() =>
        {
            OnClickBtnGetCodePay();
        });

        // 输入支付密码
        FillInPayPwdPanel = Util.Get("Transform", gameObject, "Bg/FillInPayPwdPanel") as Transform;
        BtnBackPayReset = Util.Get("Button", FillInPayPwdPanel, "TopPanel/bg/BtnBack") as Button;
        BtnBackPayReset.onClick.AddListener(() =>
        {
            Hide();
        });
        descText = Util.Get("Text", FillInPayPwdPanel, "TopPanel/descText") as Text;

        // The cell count is the child count of ImgNum. currentValues has the same length, so
        // AddKeyboard, DelKeyboard and ResetPayPwd can index both arrays together.
        Transform imgNums = Util.Get("Transform", FillInPayPwdPanel, "TopPanel/ImgNum").transform;
        pwdspots = new GameObject[imgNums.childCount];
        currentValues = new int[imgNums.childCount];
        for (int i = 0; i < imgNums.childCount; i++)
        {
            // Each child must be named divide0, divide1 and so on, with a Text child that serves
            // as the filled-cell dot; every dot starts hidden.
            pwdspots[i] = imgNums.Find("divide" + i + "/Text").gameObject;
            pwdspots[i].SetActive(false);
        }
        BtnDownKey = Util.Get("Button", FillInPayPwdPanel, "KeyCode/BtnDownKey") as Button;
        BtnDownKey.onClick.AddListener(() =>
        {
            Hide();
        });
        Transform keyBtnNums = Util.Get("Transform", FillInPayPwdPanel, "KeyCode/KeyPar").transform;
        BtnNumbers = new Button[keyBtnNums.childCount];
        for (int i = 0; i < keyBtnNums.childCount; i++)
        {
            // Keypad children must be named Button0 up to ButtonN-1, because ButtonNumberClick
            // dispatches on the GameObject name.
            BtnNumbers[i] = keyBtnNums.Find("Button" + i).GetComponent<Button>();
            // A fresh local is taken on each pass, so every lambda captures its own button rather
            // than the shared loop variable i.
            GameObject go = BtnNumbers[i].gameObject;
            BtnNumbers[i].onClick.AddListener(() =>
            {
                ButtonNumberClick(go);
            });
        }

        //显示手机号码面板
        {
            // The phone sub-panel lives inside the pay keypad panel and can be shown over it. It
            // has its own phone field, code field, get-code button and countdown.
            fpPhonePanel = Util.Get("Transform", FillInPayPwdPanel.gameObject, "PhonePanel").gameObject;
            fpPhoneInp = Util.Get("InputField", fpPhonePanel, "Bg/InptPhone") as InputField;
            fpInptCode = Util.Get("InputField", fpPhonePanel, "Bg/InptCode") as InputField;
            fpBtnClose = Util.Get("Button", fpPhonePanel, "Bg/BtnClose") as Button;
            fpBtnNext = Util.Get("Button", fpPhonePanel, "Bg/BtnNext") as Button;
            fpBtnClose.onClick.AddListener(() =>
            {
                Hide();
            });

            fpBtnNext.onClick.AddListener(() =>
            {
                CheckFpBtnNextPhoneCode();
            });


            fpBtnGetCodePay = Util.Get("Button", fpPhonePanel, "Bg/InptCode/BtnGetCode") as Button;
            fpDownTimeCodePay = Util.Get("Transform", fpPhonePanel, "Bg/InptCode/DownTimeCode").gameObject;
            fpDownTimeCodePayText = Util.Get("Text", fpPhonePanel, "Bg/InptCode/DownTimeCode/Text") as Text;
            fpBtnGetCodePay.onClick.AddListener(() =>
            {
                OnClickFpBtnGetCodePay();
            });
        }
    }
    //点击下一步
    public void CheckFpBtnNextPhoneCode()
    {
        // Checks that a code was typed and that one was requested, then stops the countdown and
        // asks the server to verify the phone and code pair. On success it hides only the
        // sub-panel, which uncovers the keypad underneath. The phone text is sent as typed,
        // without the checks used when requesting the code.
        string phoneTxt = fpPhoneInp.text;
        string codeTxt = fpInptCode.text;
        if (codeTxt == null || codeTxt == string.Empty)
        {
            UIBoxPanel.Instance.ShowTip("请输入手机验证码", FlyType.Fly_Down2Up);
            return;
        }
        if (getfpCode != true)
        {
            UIBoxPanel.Instance.ShowTip("请点击获取验证码", FlyType.Fly_Down2Up);
            return;
        }
        if (fppayFindTw != null)
        {
            // Kill(true) asks DOTween to complete the tween before killing it. The reference is
            // then cleared so later checks see no running countdown.
            fppayFindTw.Kill(true);
            fppayFindTw = null;
        }
        string codeUrl = AppConst.GetcheckPhoneCodeWeb(phoneTxt, codeTxt);
        TTUIRoot.Instance.StartCoroutine(CommonTool.RequestWWW(codeUrl, (WWW www) =>
        {
            JsonData data = JsonMapper.ToObject(www.text);
            string msgStr = string.Empty;
            if (data.Keys.Contains("msg"))
            {
                msgStr = data["msg"].ToString();
            }
            // A missing status key counts as failure. Since msgStr defaults to empty, a failed
            // reply without msg shows an empty tip.
            if (data.Keys.Contains("status") && data["status"].ToString() == "0")
            {
                // Puts the get-code button back, so a later visit to the sub-panel starts without
                // a countdown showing.
                fpBtnGetCodePay.gameObject.SetActive(true);
                fpDownTimeCodePay.gameObject.SetActive(false);
                fpPhonePanel.SetActive(false);
            }
            else
                UIBoxPanel.Instance.ShowTip(msgStr, FlyType.Fly_Down2Up);
        }));

    }

    /// <summary>
    /// Stops any sub-panel countdown and refills the phone field with the bound number from the
    /// login response; the field stays empty if there is no response. The code field is cleared
    /// only when showing, so hiding through SetDefaultPwdPanel keeps whatever code was typed.
    /// </summary>
    public void ShowFpPhonePanel(bool show)
    {
        if (fppayFindTw != null)
        {
            fppayFindTw.Kill(true);
            fppayFindTw = null;
        }
        fpPhoneInp.text = string.Empty;
        if (show == true)
        {
            fpInptCode.text = string.Empty;

        }
        LoginResponse mLoginResponse = LoginDataMode.GetInstance().mLoginResponse;
        if (mLoginResponse != null)
        {
            fpPhoneInp.text = CommonTool.GetStringByCharArray(mLoginResponse.phone);

        }
        fpBtnGetCodePay.gameObject.SetActive(true);
        fpDownTimeCodePay.gameObject.SetActive(false);
        fpPhonePanel.SetActive(show);
    }



    //忘记支付密码-获取验证码
    private void OnClickFpBtnGetCodePay()
    {
        // 手机号是否为空
        if (fpPhoneInp.text == string.Empty || fpPhoneInp.text == null)
        {
            // Reached when the phone field is empty, which here means no bound number was
            // available to prefill it.
            UIBoxPanel.Instance.ShowTip("请联系客服绑定手机号", FlyType.Fly_Scale);
            return;
        }
        // 手机号格式不符合规范
        if (!CommonTool.IsMobileNumber(fpPhoneInp.text))
        {
            UIBoxPanel.Instance.ShowTip("手机号不符合格式", FlyType.Fly_Scale);
            return;
        }
        // IsRealPhone shows its own tip when the number is not the bound one, so this method just
        // returns.
        string phoneStr = fpPhoneInp.text;
        if (IsRealPhone(phoneStr) == false)
        {
            return;
        }
        // The button swaps to the countdown before the reply arrives. A failed reply leaves the
        // countdown running while getfpCode stays false.
        fpBtnGetCodePay.gameObject.SetActive(false);
        fpDownTimeCodePay.gameObject.SetActive(true);
        string codeUrl = AppConst.GetduanXinCodeAddress(phoneStr);

        TTUIRoot.Instance.StartCoroutine(CommonTool.RequestWWW(codeUrl, (WWW www) =>
        {
            string msgStr = string.Empty;
            JsonData data = JsonMapper.ToObject(www.text);
            if (data.Keys.Contains("msg"))
            {
                msgStr = data["msg"].ToString();
            }
            if (data.Keys.Contains("status") && data["status"].ToString() == "0")
            {
                getfpCode = true;
            }
            else
                UIBoxPanel.Instance.ShowTip(msgStr, FlyType.Fly_Down2Up);
        }));

        // The label is set to the full time here, so it is correct before the tween's first
        // update.
        fpDownTimeCodePayText.text = "(" + codeLoginTime + "s)";
        // The update callback truncates the tweened value, so 87.6 shows as "(87s)". The
        // completion callback restores the button and clears the reference.
        fppayFindTw = CommonTool.ValueTo(codeLoginTime, 0f, codeLoginTime, x =>
        {
            fpDownTimeCodePayText.text = "(" + ((int)x) + "s)";
        }, () =>
        {
            fpBtnGetCodePay.gameObject.SetActive(true);
            fpDownTimeCodePay.gameObject.SetActive(false);
            fppayFindTw = null;
        });
        // This tip is shown as soon as the request starts, without waiting for the server's
        // answer.
        UIBoxPanel.Instance.ShowTip("验证码已发出", FlyType.Fly_Down2Up);
    }
    //找回支付密码-获取验证码
    private void OnClickBtnGetCodePay()
    {
        // 手机号是否为空
        if (payInptPhone.text == string.Empty || payInptPhone.text == null)
        {
            UIBoxPanel.Instance.ShowTip("请联系客服绑定手机号", FlyType.Fly_Scale);
            return;
        }
        // 手机号格式不符合规范
        if (!CommonTool.IsMobileNumber(payInptPhone.text))
        {
            UIBoxPanel.Instance.ShowTip("手机号不符合格式", FlyType.Fly_Scale);
            return;
        }
        string phoneStr = payInptPhone.text;
        if (IsRealPhone(phoneStr) == false)
        {
            return;
        }
        // Same sequence as the phone sub-panel: checks pass, the button is swapped for the
        // countdown, then the request is sent. On success only getPayPwdCode changes.
        BtnGetCodePay.gameObject.SetActive(false);
        DownTimeCodePay.gameObject.SetActive(true);
        string codeUrl = AppConst.GetduanXinCodeAddress(phoneStr);

        R_Tools.Debuger.Log("请求连接codeUrl：" + codeUrl);

        TTUIRoot.Instance.StartCoroutine(CommonTool.RequestWWW(codeUrl, (WWW www) =>
        {
            R_Tools.Debuger.Log("RequestWWW www.text.Trim()>>" + www.text.Trim());
            string msgStr = string.Empty;
            JsonData data = JsonMapper.ToObject(www.text);
            if (data.Keys.Contains("msg"))
            {
                msgStr = data["msg"].ToString();
            }
            if (data.Keys.Contains("status") && data["status"].ToString() == "0")
            {
                getPayPwdCode = true;
            }
            else
                UIBoxPanel.Instance.ShowTip(msgStr, FlyType.Fly_Down2Up);
        }));

        DownTimeCodePayText.text = "(" + codeLoginTime + "s)";
        // Unlike the sub-panel countdown, this one uses the shared UdpateDodeDownTime and
        // EndDodeDownTime, which choose their label by which recovery panel is active.
        payFindTw = CommonTool.ValueTo(codeLoginTime, 0f, codeLoginTime, x =>
        {
            UdpateDodeDownTime(x);
        }, () =>
        {
            EndDodeDownTime();
        });
        UIBoxPanel.Instance.ShowTip("验证码已发出", FlyType.Fly_Down2Up);
    }
    //找回登录密码-获取验证码
    private void OnClickBtnGetCodeLogin()
    {
        // 格式不符合
        if (!CommonTool.IsMobileNumber(InptPhone.text))
        {
            UIBoxPanel.Instance.ShowTip("手机号不符合格式", FlyType.Fly_Scale);
            return;
        }
        BtnGetCodeLogin.gameObject.SetActive(false);
        DownTimeCodeLogin.gameObject.SetActive(true);
        // The phone is trimmed for the request URL only. OnClickBtnNext later sends the untrimmed
        // text for verification.
        string codeUrl = AppConst.GetduanXinCodeAddress(InptPhone.text.Trim());
        R_Tools.Debuger.Log("请求连接codeUrl：" + codeUrl);

        TTUIRoot.Instance.StartCoroutine(CommonTool.RequestWWW(codeUrl, (WWW www) =>
        {

            R_Tools.Debuger.Log("RequestWWW www.text.Trim()>>" + www.text.Trim());
            string msgStr = string.Empty;
            JsonData data = JsonMapper.ToObject(www.text);
            if (data.Keys.Contains("msg"))
            {
                msgStr = data["msg"].ToString();
            }
            if (data.Keys.Contains("status") && data["status"].ToString() == "0")
            {
                getFindLoginCode = true;
            }
            else
                UIBoxPanel.Instance.ShowTip(msgStr, FlyType.Fly_Down2Up);
        }));

        DownTimeCodeLoginText.text = "(" + codeLoginTime + "s)";
        // Shares its update and end callbacks with payFindTw, so both countdowns drive whichever
        // recovery panel is active when each tick runs.
        loginFindTw = CommonTool.ValueTo(codeLoginTime, 0f, codeLoginTime, x =>
        {
            UdpateDodeDownTime(x);
        }, () =>
        {
            EndDodeDownTime();
        });
        UIBoxPanel.Instance.ShowTip("验证码已发出", FlyType.Fly_Down2Up);
    }



    /// <summary>
    /// Login recovery is checked first. If neither recovery panel is active the tick changes
    /// nothing, and the value is truncated toward zero when written, so 3.9 shows "(3s)".
    /// </summary>
    public void UdpateDodeDownTime(float dtvalue)
    {
        //找回登录密码
        if (FindLoginPwdPanel.gameObject.activeSelf)
        {
            DownTimeCodeLoginText.text = "(" + ((int)dtvalue) + "s)";
        }
        else if (FindPayPwdPanel.gameObject.activeSelf)
        {
            DownTimeCodePayText.text = "(" + ((int)dtvalue) + "s)";
        }
    }

    /// <summary>
    /// Restores the get-code button and clears the tweener for the active recovery panel only. If
    /// neither panel is active at that moment, no button or reference changes.
    /// </summary>
    public void EndDodeDownTime()
    {
        // 找回登录密码
        if (FindLoginPwdPanel.gameObject.activeSelf)
        {
            BtnGetCodeLogin.gameObject.SetActive(true);
            DownTimeCodeLogin.gameObject.SetActive(false);
            loginFindTw = null;
        }
        else if (FindPayPwdPanel.gameObject.activeSelf)
        {
            BtnGetCodePay.gameObject.SetActive(true);
            DownTimeCodePay.gameObject.SetActive(false);
            payFindTw = null;
        }
    }

    //获取输入密码
    public string GetPwdStr()
    {
        // Joins the filled cells in index order and skips any -1. For example, [1,2,-1,-1,-1,-1]
        // gives "12". AddKeyboard calls it only when every cell is full.
        string str = string.Empty;
        for (int i = 0, length = currentValues.Length; i < length; i++)
        {
            if (currentValues[i] >= 0)
            {
                str += currentValues[i].ToString();
            }
        }
        return str;
    }
    /// <summary>
    /// Writes v into the first empty cell and shows its dot. If no cell is empty, index stays -1
    /// and the key press is ignored.
    /// </summary>
    public void AddKeyboard(int v)
    {
        int length = currentValues.Length;
        int index = -1;
        for (int i = 0; i < length; i++)
        {
            if (currentValues[i] < 0)
            {
                currentValues[i] = v;
                index = i;
                break;
            }
        }
        if (index != -1)
        {
            pwdspots[index].SetActive(true);
            // Cells fill left to right and DelKeyboard empties from the right, so filling the last
            // index means every cell is full. Only then is a password submitted.
            if (index == length - 1)
            {
                string Pwd = GetPwdStr();
                //快捷支付，设置支付密码
                if (PlayerDataMode.GetInstance().shortPayCodeInfo != null)
                {
                    ShortCodeInfo sci = PlayerDataMode.GetInstance().shortPayCodeInfo;

                    // On the first full entry the plain and hashed password are stored and the
                    // cells cleared for confirmation. The next full entry lands in the else
                    // branch.
                    if (sci.showPwd == null || sci.showPwd == string.Empty)
                    {
                        sci.showPwd = Pwd;
                        sci.md5Pwd = Util.md5(Pwd);
                        descText.text = "请再次输入密码";
                        ResetPayPwd();
                    }
                    else
                    {
                        // The two entries are compared by MD5 hash rather than as plain text.
                        string confirmPwd = Util.md5(Pwd);
                        if (sci.md5Pwd != confirmPwd)
                        {
                            UIBoxPanel.Instance.ShowTip("2次输入的支付密码不一致", FlyType.Fly_Down2Up);
                            // On a mismatch the cells stay full and showPwd is kept. The user must
                            // delete digits, and the next full entry is compared against the first
                            // one again.
                            return;
                        }
                        sci.confirmMd5Pwd = confirmPwd;

                        if (IsRealPhone(sci.phone) == false)
                        {
                            return;
                        }

                        // The request carries the verified phone and code together with both
                        // hashes. confirmMd5Pwd equals md5Pwd at this point, because the mismatch
                        // case has already returned.
                        string codeUrl = AppConst.GetfindPayPwdCodeAddress(sci.phone, sci.code, sci.md5Pwd, sci.confirmMd5Pwd);
                        TTUIRoot.Instance.StartCoroutine(CommonTool.RequestWWW(codeUrl, (WWW www) =>
                        {
                            R_Tools.Debuger.Log("RequestWWW www.text.Trim()>>" + www.text.Trim());
                            JsonData data = JsonMapper.ToObject(www.text);
                            if (data.Keys.Contains("status") && data["status"].ToString() == "0")
                            {
                                LoginResponse pInfo = LoginDataMode.GetInstance().mLoginResponse;
                                ShortCodeInfo shortInfo = PlayerDataMode.GetInstance().shortPayCodeInfo;

                                // Updates the cached login response with the new hash, so the
                                // local check against payPwd in the verify branch accepts the new
                                // password without logging in again.
                                pInfo.payPwd = shortInfo.md5Pwd;
                                pInfo.payPassWord = Util.GetStringLenght(shortInfo.md5Pwd, 64);
                                UIHintPanel.Instance.ShowBox(HintType.Hint_Yes, "修改成功，请记得使用新的支付密码", null, null);
                                Hide();

                            }
                            else
                            {
                                string msg = string.Empty;
                                if (data.Keys.Contains("msg"))
                                {
                                    msg = data["msg"].ToString();
                                    if (msg != string.Empty)
                                    {
                                        UIBoxPanel.Instance.ShowTip(msg, FlyType.Fly_Down2Up);
                                    }
                                }
                            }
                        }));
                    }
                }
                else
                {
                    //验证老支付密码
                    VerifyPasswordRes verRes = PlayerDataMode.GetInstance().mVerifyPasswordRes;
                    // A null result means the old password has not been verified yet in this
                    // session, because InitFillInPayPwdPanel and Hide both clear it.
                    if (verRes == null)
                    {
                        // When no pay password exists this branch does nothing.
                        // InitFillInPayPwdPanel sends that case to the recovery panel instead.
                        if (LoginDataMode.GetInstance().IsExistPayPassWord())
                        {
                            //用户存在支付密码
                            string mdStr = Util.md5(Pwd);
                            // The typed password is hashed and compared with the cached hash
                            // first, so a wrong password is rejected without a request.
                            if (mdStr != LoginDataMode.GetInstance().mLoginResponse.payPwd)
                            {
                                UIBoxPanel.Instance.ShowTip("你输入的支付密码有误", FlyType.Fly_Down2Up);
                                return;
                            }
                            // Type 2 matches the iType == 2 case in EventVerLoginPwd, which
                            // relabels and clears the keypad. Until that event arrives the cells
                            // stay full.
                            PlayerDataMode.GetInstance().SendVerifyPassword(2, Pwd);
                        }
                    }
                    else
                    {
                        // Proceeds only if the stored result is a successful pay-password check. A
                        // successful login-password result, type 1, is rejected here.
                        if (verRes.bSuccess && verRes.iType == 2)
                        {
                            // The first full entry after verification is saved, and the cells are
                            // cleared for a second entry.
                            if (repetInptPayPwd[0] == null || repetInptPayPwd[0] == string.Empty)
                            {
                                repetInptPayPwd[0] = Pwd;
                                descText.text = "请再次输入密码";
                                ResetPayPwd();
                                return;
                            }
                            else
                            {
                                // 密码输入前后一致性验证
                                if (repetInptPayPwd[0] != Pwd)
                                {
                                    UIBoxPanel.Instance.ShowTip("2次输入的支付密码不一致", FlyType.Fly_Down2Up);
                                    return;
                                }
                            }

                            // 直接通过手机号和验证码修改支付密码
                            string phoneStr = fpPhoneInp.text;
                            string codeStr = fpInptCode.text;
                            if (IsRealPhone(phoneStr) == false)
                            {
                                return;
                            }
                            if (codeStr == null || codeStr == string.Empty)
                            {
                                UIBoxPanel.Instance.ShowTip("请输入手机验证码", FlyType.Fly_Down2Up);
                                return;
                            }
                            // The outcome is not handled here. EventRespSetPayPwd reads
                            // PlayerDataMode.mModifPayPwRes when its event arrives.
                            PlayerDataMode.GetInstance().SendModifPayPw(Pwd, phoneStr, codeStr);
                        }
                        else
                        {
                            UIBoxPanel.Instance.ShowTip("密码验证不通过", FlyType.Fly_Down2Up);
                        }

                    }

                }
            }
        }

    }
    //数字键盘按下
    public void ButtonNumberClick(GameObject click)
    {
        // Button0 to Button9 type their digit and Button11 deletes the last digit. Button10 and
        // any other name do nothing.
        switch (click.name)
        {
            case "Button0":
                AddKeyboard(0);
                break;
            case "Button1":
                AddKeyboard(1);
                break;
            case "Button2":
                AddKeyboard(2);
                break;
            case "Button3":
                AddKeyboard(3);
                break;
            case "Button4":
                AddKeyboard(4);
                break;
            case "Button5":
                AddKeyboard(5);
                break;
            case "Button6":
                AddKeyboard(6);
                break;
            case "Button7":
                AddKeyboard(7);
                break;
            case "Button8":
                AddKeyboard(8);
                break;
            case "Button9":
                AddKeyboard(9);
                break;
            case "Button10":
                break;
            case "Button11": //del
                DelKeyboard();
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Scans from the right and empties the last filled cell. For example, [4,7,1,-1,-1,-1] becomes
    /// [4,7,-1,-1,-1,-1] and the third dot hides; with every cell empty nothing changes.
    /// </summary>
    public void DelKeyboard()
    {
        int length = currentValues.Length;
        int index = -1;
        for (int i = length - 1; i >= 0; i--)
        {
            if (currentValues[i] >= 0)
            {
                currentValues[i] = -1;
                index = i;
                break;
            }
        }
        if (index != -1)
        {
            pwdspots[index].SetActive(false);
        }
    }


    private void ResetPayPwd()
    {
        // Sets every cell to -1 and hides every dot, putting the keypad in the state AddKeyboard
        // expects for a fresh entry.
        for (int i = 0; i < currentValues.Length; i++)
        {
            currentValues[i] = -1;
            pwdspots[i].SetActive(false);
        }
    }
    //验证手机号的真实性,预留手机号与本地手机号是否一致
    public bool IsRealPhone(string phoneStr)
    {
        // The bound number is taken from the cached login response and must be exactly 11
        // characters long. The typed number must then match it character for character, so a
        // leading space fails. Each failure shows its own tip and returns false, so callers simply
        // return.
        LoginResponse pInfo = LoginDataMode.GetInstance().mLoginResponse;
        string passPhone = CommonTool.GetStringByCharArray(pInfo.phone);
        if (passPhone == string.Empty || passPhone.Length != 11)
        {
            UIBoxPanel.Instance.ShowTip("请先联系客服绑定手机号", FlyType.Fly_Down2Up);
            return false;
        }
        if (passPhone != phoneStr)
        {
            UIBoxPanel.Instance.ShowTip("输入的手机号与预留手机号不一致", FlyType.Fly_Down2Up);
            return false;
        }
        return true;
    }

    //找回支付密码
    private void OnClickBtnFindPayPw()
    {
        // Checks the format, then that a code was typed, then that the number is the bound phone,
        // then that a code was requested, in that order. After that the server verifies the code.
        string phoneStr = payInptPhone.text;
        string cdStr = payInptCode.text;
        // 手机号格式不符合规范
        if (!CommonTool.IsMobileNumber(phoneStr))
        {
            UIBoxPanel.Instance.ShowTip("手机号不符合格式", FlyType.Fly_Scale);
            return;
        }
        if (cdStr == null || cdStr == string.Empty)
        {
            UIBoxPanel.Instance.ShowTip("请输入手机验证码", FlyType.Fly_Down2Up);
            return;
        }
        if (IsRealPhone(phoneStr) == false)
        {
            return;
        }
        if (getPayPwdCode != true)
        {
            UIBoxPanel.Instance.ShowTip("请点击获取验证码", FlyType.Fly_Down2Up);
            return;
        }
        payPhone = phoneStr;
        payPhoneCode = cdStr;

        string codeUrl = AppConst.GetcheckPhoneCodeWeb(phoneStr, cdStr);
        R_Tools.Debuger.Log("请求连接codeUrl：" + codeUrl);
        TTUIRoot.Instance.StartCoroutine(CommonTool.RequestWWW(codeUrl, (WWW www) =>
        {
            R_Tools.Debuger.Log("RequestWWW www.text.Trim()>>" + www.text.Trim());
            JsonData data = JsonMapper.ToObject(www.text);
            string msgStr = string.Empty;
            if (data.Keys.Contains("msg"))
            {
                msgStr = data["msg"].ToString();
            }
            if (data.Keys.Contains("status") && data["status"].ToString() == "0")
            {
                // Stores the verified phone and code as shortPayCodeInfo. This is what makes the
                // next full keypad entry take the new-password branch of AddKeyboard.
                PlayerDataMode.GetInstance().shortPayCodeInfo = new ShortCodeInfo(phoneStr, cdStr);
                // Switches to the keypad in new-password mode. Nothing is submitted until two
                // matching entries are typed.
                InitFillInPayPwdPanelNew(); //设置新密码

            }
            else
            {
                if (msgStr != string.Empty)
                    UIBoxPanel.Instance.ShowTip(msgStr, FlyType.Fly_Down2Up);
            }
        }));
    }

    //设置新的登录密码
    private void OnclickBtnResetPwd()
    {

        // 新密码1
        string pw_1 = InptPassword.text;
        // 新密码2
        string pw_2 = InptVeriPassword.text;
        // 密码是否为空
        if (pw_1 == null || pw_1 == string.Empty || pw_2 == null || pw_2 == string.Empty)
        {
            UIBoxPanel.Instance.ShowTip("新密码不能为空", FlyType.Fly_Down2Up);
            return;
        }
        if (pw_1 != pw_2)
        {
            UIBoxPanel.Instance.ShowTip("两次输入的密码不一致", FlyType.Fly_Down2Up);
            return;
        }
        // The length must be from 6 to 16 inclusive, so "abc12" with 5 characters is rejected and
        // a 16-character password passes.
        if (pw_1.Length < 6 || pw_1.Length > 16)
        {
            UIBoxPanel.Instance.ShowTip("请输入6-16个数字和字母组合", FlyType.Fly_Down2Up);
            return;
        }
        // pw_2 is known to equal pw_1 at this point, so both calls give the same answer.
        if (!IsDigitOrNumber(pw_1) || !IsDigitOrNumber(pw_2))
        {
            UIBoxPanel.Instance.ShowTip("密码格式不正确", FlyType.Fly_Down2Up);
            return;
        }

        //快捷支付
        if (PlayerDataMode.GetInstance().shortCodeInfo != null)
        {
            // shortCodeInfo is set only after OnClickBtnNext has verified an SMS code. In that
            // case the new password is sent together with the phone and code, with no old-password
            // check.
            ShortCodeInfo sci = PlayerDataMode.GetInstance().shortCodeInfo;
            string mdpw1 = Util.md5(pw_1);
            string mdpw2 = Util.md5(pw_2);
            // The plain text is kept in showPwd, and only the hashes go into the request URL.
            sci.md5Pwd = mdpw1;
            sci.confirmMd5Pwd = mdpw2;
            sci.showPwd = pw_1;
            string codeUrl = AppConst.GetfindLoginPwdCodeAddress(sci.phone, sci.code, sci.md5Pwd, sci.confirmMd5Pwd);
            TTUIRoot.Instance.StartCoroutine(CommonTool.RequestWWW(codeUrl, (WWW www) =>
            {
                R_Tools.Debuger.Log("RequestWWW www.text.Trim()>>" + www.text.Trim());
                JsonData data = JsonMapper.ToObject(www.text);
                string msgStr = string.Empty;
                if (data.Keys.Contains("msg"))
                {
                    msgStr = data["msg"].ToString();
                }
                if (data.Keys.Contains("status") && data["status"].ToString() == "0")
                {
                    LoginResponse pInfo = LoginDataMode.GetInstance().mLoginResponse;
                    ShortCodeInfo shortInfo = PlayerDataMode.GetInstance().shortCodeInfo;

                    // A cached login response may not exist at this point, so the local hash and
                    // saved login details are updated only when it does.
                    if (pInfo != null)
                    {
                        pInfo.logonPwd = shortInfo.md5Pwd;
                        pInfo.logonPassWord = Util.GetStringLenght(shortInfo.md5Pwd, 64);
                        // Saves the new hash as the account-login credential, so stored login
                        // details stay in step with the server.
                        LoginDataMode.GetInstance().SaveLoginWayInfo(AccountLoginType.LOGIN_ACCOUNT, pInfo.userId.ToString(), pInfo.logonPwd);
                    }
                    // If the lobby page is active, a confirmation box is shown. Otherwise
                    // shortInfo is queued as the data of the UILogin_FindPwd event.
                    if (TTUIPageManager.GetInstance().IsActive("UILobby"))
                    {
                        UIHintPanel.Instance.ShowBox(HintType.Hint_Yes, "修改成功，下次登录请记得使用新密码", null, null);
                    }
                    else
                    {
                        //快捷支付,登录成功后，设置新密码
                        EventMgr.Instance.QueueEventData(EventConst.UILogin_FindPwd, shortInfo);
                    }
                    // Hide sets PlayerDataMode.shortCodeInfo to null, but the queued event still
                    // holds the shortInfo object captured above.
                    Hide();
                }
                else
                {
                    if (msgStr != string.Empty)
                        UIBoxPanel.Instance.ShowTip(msgStr, FlyType.Fly_Down2Up);
                }
            }));
        }
        else
        {
            // Without SMS recovery, the change is allowed only after a successful type 1 check.
            // That is the type OnClickLoginPwdBtnSubmit sends to SendVerifyPassword.
            VerifyPasswordRes verRes = PlayerDataMode.GetInstance().mVerifyPasswordRes;
            if (verRes != null && verRes.bSuccess && verRes.iType == 1)
            {
                // The plain new password is passed on. The result is read in EventRespSetLoginPwd
                // from mModifLogonPwRes.
                PlayerDataMode.GetInstance().SendModifLogonPw(pw_2);
            }
            else
            {
                UIBoxPanel.Instance.ShowTip("密码验证不通过", FlyType.Fly_Down2Up);
            }
        }

    }

    //找回登录密码验证手机下一步
    private void OnClickBtnNext()
    {
        // Checks format, a typed code, and that a code was requested. The number is not compared
        // with the bound phone. The server then verifies the phone and code pair.
        string phoneStr = InptPhone.text;
        string cdStr = InptCode.text;
        // 手机号格式不符合规范
        if (!CommonTool.IsMobileNumber(phoneStr))
        {
            UIBoxPanel.Instance.ShowTip("手机号不符合格式", FlyType.Fly_Scale);
            return;
        }
        if (cdStr == null || cdStr == string.Empty)
        {
            UIBoxPanel.Instance.ShowTip("请输入手机验证码", FlyType.Fly_Down2Up);
            return;
        }
        if (getFindLoginCode != true)
        {
            UIBoxPanel.Instance.ShowTip("请点击获取验证码", FlyType.Fly_Down2Up);
            return;
        }

        string codeUrl = AppConst.GetcheckPhoneCodeWeb(phoneStr, cdStr);
        R_Tools.Debuger.Log("请求连接codeUrl：" + codeUrl);
        TTUIRoot.Instance.StartCoroutine(CommonTool.RequestWWW(codeUrl, (WWW www) =>
        {
            R_Tools.Debuger.Log("RequestWWW www.text.Trim()>>" + www.text.Trim());
            JsonData data = JsonMapper.ToObject(www.text);
            string msgStr = string.Empty;
            if (data.Keys.Contains("msg"))
            {
                msgStr = data["msg"].ToString();
            }
            if (data.Keys.Contains("status") && data["status"].ToString() == "0")
            {
                // Stores the verified pair as shortCodeInfo, which is what makes
                // OnclickBtnResetPwd take the SMS branch.
                PlayerDataMode.GetInstance().shortCodeInfo = new ShortCodeInfo(phoneStr, cdStr);
                InitResetLoginPwdPanel();
            }
            else
            {
                if (msgStr != string.Empty)
                    UIBoxPanel.Instance.ShowTip(msgStr, FlyType.Fly_Down2Up);
            }
        }));
    }

    //确认输入登陆密码
    private void OnClickLoginPwdBtnSubmit()
    {
        // Checks the old password's length and characters, compares its hash with the cached
        // logonPwd, and only then asks the server to verify it with type 1. EventVerLoginPwd then
        // opens the new-password panel.
        string pwStr = rsInputField.text;
        if (pwStr == null || pwStr == string.Empty)
        {
            UIBoxPanel.Instance.ShowTip("请输入原始密码", FlyType.Fly_Down2Up);
            return;
        }
        if (pwStr.Length < 6 || pwStr.Length > 16)
        {
            UIBoxPanel.Instance.ShowTip("密码格式不正确", FlyType.Fly_Down2Up);
            return;
        }
        if (!IsDigitOrNumber(pwStr))
        {
            UIBoxPanel.Instance.ShowTip("密码格式不正确", FlyType.Fly_Down2Up);
            return;
        }
        //用户存在登录密码
        if (LoginDataMode.GetInstance().IsExistLoginPassWord())
        {
            string mdStr = Util.md5(pwStr);
            if (mdStr != LoginDataMode.GetInstance().mLoginResponse.logonPwd)
            {
                UIBoxPanel.Instance.ShowTip("你输入的原始密码有误", FlyType.Fly_Down2Up);
                return;

            }
            PlayerDataMode.GetInstance().SendVerifyPassword(1, pwStr);
        }
    }


    //判断输入内容为数字或者字符串组合
    private bool IsDigitOrNumber(string str)
    {
        // Accepts one or more ASCII letters or digits, so "abc123" passes while "abc_123" and the
        // empty string fail.
        if (Regex.IsMatch(str, @"(?i)^[A-Za-z0-9]+$"))
        {
            return true;
        }
        return false;
    }

    private void ShowPanel()
    {
    }
    //返回
    void OnBtnBack()
    {
        Hide();
    }


    /// <summary>
    /// Order matters here. Panels are reset, then the starting panel is chosen from Data, then the
    /// flags and shared SMS state are cleared, and finally the three result listeners are attached.
    /// Hide detaches the same listeners.
    /// </summary>
    public override void Active()
    {
        base.Active();

        SetDefaultPwdPanel();
        InitPanelData();
        getfpCode = false;
        getFindLoginCode = false;
        getPayPwdCode = false;
        PlayerDataMode.GetInstance().shortCodeInfo = null;
        PlayerDataMode.GetInstance().shortPayCodeInfo = null;
        //注册事件
        EventMgr.Instance.AttachListener(EventConst.UIAccountSafety_VerLoginPwd, EventVerLoginPwd, 0, false);
        EventMgr.Instance.AttachListener(EventConst.UIAccountSafety_RespSetLoginPwd, EventRespSetLoginPwd, 0, false);
        EventMgr.Instance.AttachListener(EventConst.UIAccountSafety_RespSetPayPwd, EventRespSetPayPwd, 0, false);
    }
    public void SetDefaultPwdPanel()
    {
        // Hides every sub-panel. ShowFpPhonePanel(false) also stops the sub-panel countdown and
        // refills its phone field.
        FillInLoginPwdPanel.gameObject.SetActive(false);
        FindLoginPwdPanel.gameObject.SetActive(false);
        ResetLoginPwdPanel.gameObject.SetActive(false);
        FindPayPwdPanel.gameObject.SetActive(false);
        FillInPayPwdPanel.gameObject.SetActive(false);
        ShowFpPhonePanel(false);
    }
    //设置新支付密码（重置）
    private void InitFillInPayPwdPanelNew()
    {
        // Starts the keypad in new-password mode. It does not touch shortPayCodeInfo, which
        // AddKeyboard checks to choose this flow.
        SetDefaultPwdPanel();
        FillInPayPwdPanel.gameObject.SetActive(true);
        ResetPayPwd();
        descText.text = "请输入新的支付密码";
        ShowFpPhonePanel(false);
    }
    //输入原支付密码
    private void InitFillInPayPwdPanel()
    {
        // With no pay password there is nothing to verify, so the pay-password recovery panel
        // opens instead.
        if (LoginDataMode.GetInstance().IsExistPayPassWord() == false)
        {
            InitFindPayPwdPanel();
            return;
        }
        SetDefaultPwdPanel();
        FillInPayPwdPanel.gameObject.SetActive(true);
        ResetPayPwd();
        descText.text = "请输入支付密码,以验证身份";
        // Clears the last verify result and the saved first entry, so the first full entry is
        // checked as the old password.
        PlayerDataMode.GetInstance().mVerifyPasswordRes = null;
        repetInptPayPwd = new string[2];
        // Shows the SMS sub-panel over the keypad. Its verified phone and code are used later when
        // the new password is submitted.
        ShowFpPhonePanel(true);
    }
    //找回支付密码
    private void InitFindPayPwdPanel()
    {
        // Clears the fields, prefills the bound number, and stops any earlier countdown, so the
        // get-code button shows again. getPayPwdCode keeps its value.
        SetDefaultPwdPanel();
        // 清空值
        payInptPhone.text = string.Empty;
        payInptCode.text = string.Empty;

        LoginResponse pInfo = LoginDataMode.GetInstance().mLoginResponse;
        // 设置默认预留的手机号码
        payInptPhone.text = CommonTool.GetStringByCharArray(pInfo.phone);
        if (payFindTw != null)
        {
            payFindTw.Kill(true);
            payFindTw = null;
        }
        BtnGetCodePay.gameObject.SetActive(true);
        DownTimeCodePay.gameObject.SetActive(false);
        FindPayPwdPanel.gameObject.SetActive(true);
    }
    //设置新登录密码
    private void InitResetLoginPwdPanel()
    {
        // Both password fields are cleared so no earlier entry is carried over.
        SetDefaultPwdPanel();
        ResetLoginPwdPanel.gameObject.SetActive(true);
        InptPassword.text = string.Empty;
        InptVeriPassword.text = string.Empty;
    }
    //找回登录密码
    private void InitFindLoginPwdPanel()
    {
        SetDefaultPwdPanel();
        InptPhone.text = string.Empty;
        InptCode.text = string.Empty;
        // Stops any running login countdown, so the get-code button is usable when the panel
        // reopens.
        if (loginFindTw != null)
        {
            loginFindTw.Kill(true);
            loginFindTw = null;
        }
        BtnGetCodeLogin.gameObject.SetActive(true);
        DownTimeCodeLogin.gameObject.SetActive(false);
        FindLoginPwdPanel.gameObject.SetActive(true);
    }
    //输入登录密码
    private void InitFillInLoginPwdPanel()
    {
        // Without a login password there is nothing to verify, so the login recovery panel opens
        // instead.
        if (LoginDataMode.GetInstance().IsExistLoginPassWord() == false)
        {
            InitFindLoginPwdPanel();
            return;
        }
        SetDefaultPwdPanel();
        FillInLoginPwdPanel.gameObject.SetActive(true);
        rsInputField.text = string.Empty;
    }

    private void InitPanelData()
    {
        // Data is cast to int, and any value outside 0-5 leaves every panel hidden, since Active
        // has already called SetDefaultPwdPanel.
        switch ((int)Data)
        {
            case 0://找回登录密码
                InitFindLoginPwdPanel();
                break;
            case 1://输入登录密码
                InitFillInLoginPwdPanel();
                break;
            case 2://设置新登录密码
                InitResetLoginPwdPanel();
                break;
            case 3: //找回支付密码
                InitFindPayPwdPanel();
                break;
            case 4://输入支付密码
                InitFillInPayPwdPanel();
                break;
            case 5://设置新支付密码（重置）
                InitFillInPayPwdPanelNew();
                break;
        }
    }
    bool EventRespSetLoginPwd(EventData data)
    {
        // A null result is treated as failure. On success the page closes, which also detaches
        // this listener.
        if (PlayerDataMode.GetInstance().mModifLogonPwRes != null && PlayerDataMode.GetInstance().mModifLogonPwRes.bSuccess)
        {
            UIHintPanel.Instance.ShowBox(HintType.Hint_Yes, "修改成功，下次登录请记得使用新密码", null, null);
            Hide();
        }
        else
        {
            UIBoxPanel.Instance.ShowTip("输入的密码有误", FlyType.Fly_Down2Up);
        }
        return false;
    }

    bool EventRespSetPayPwd(EventData data)
    {
        // Same pattern as EventRespSetLoginPwd, reading the pay-password change result instead.
        if (PlayerDataMode.GetInstance().mModifPayPwRes != null && PlayerDataMode.GetInstance().mModifPayPwRes.bSuccess)
        {
            UIHintPanel.Instance.ShowBox(HintType.Hint_Yes, "修改成功，请记得使用新的支付密码", null, null);
            Hide();
        }
        else
        {
            UIBoxPanel.Instance.ShowTip("输入的密码有误", FlyType.Fly_Down2Up);
        }
        return false;
    }

    bool EventVerLoginPwd(EventData data)
    {
        // The event value must be a VerifyPasswordRes, or the cast throws. A failed check leaves
        // the current panel as it is.
        VerifyPasswordRes verRes = (VerifyPasswordRes)data.value;
        if (verRes.bSuccess == false)
        {
            UIBoxPanel.Instance.ShowTip("你输入的密码有误", FlyType.Fly_Down2Up);
            return false;
        }
        // Type 1 comes from OnClickLoginPwdBtnSubmit and opens the new-login-password panel.
        if (verRes.iType == 1)
        {
            InitResetLoginPwdPanel();
        }
        // Type 2 comes from AddKeyboard. The keypad is relabelled and cleared, so the next full
        // entry goes to the set-new-password step.
        if (verRes.iType == 2)
        {
            descText.text = "请输入新的支付密码";
            ResetPayPwd();
        }
        return false;
    }
    public override void Hide()
    {
        // Clears the keypad and every panel, and drops the shared SMS and verify state on
        // PlayerDataMode, so the next Active starts fresh. Listeners are detached before
        // base.Hide.
        ResetPayPwd();
        SetDefaultPwdPanel();
        PlayerDataMode.GetInstance().shortCodeInfo = null;
        PlayerDataMode.GetInstance().shortPayCodeInfo = null;
        PlayerDataMode.GetInstance().mVerifyPasswordRes = null;
        EventMgr.Instance.DetachListener(EventConst.UIAccountSafety_VerLoginPwd, EventVerLoginPwd);
        EventMgr.Instance.DetachListener(EventConst.UIAccountSafety_RespSetLoginPwd, EventRespSetLoginPwd);
        EventMgr.Instance.DetachListener(EventConst.UIAccountSafety_RespSetPayPwd, EventRespSetPayPwd);
        base.Hide();
    }
}
