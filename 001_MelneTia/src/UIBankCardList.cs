/*
 * Runs a Unity page that lists the user's bound bank cards and walks through adding a new one. The
 * add flow goes: a numeric pay password on an on-screen keypad, then a bind form with a bank
 * picker, then an SMS code request, then submission. Awake calls InitComponent, which finds child
 * objects by path and wires every button. Active resets the sub-panels, stops any running
 * countdown, asks for the card list and attaches three event listeners; Hide detaches them.
 * Password digits live in currentValues, where -1 marks an empty slot, and pwdspots shows one dot
 * per filled slot. The chosen bank is kept in selectBankCell until SetDefaultPanel clears it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MelneTia.UI;
using LitJson;
using Framework;
using System.Text.RegularExpressions;
using DG.Tweening;
using R_Tools;
using XLua;

public class UIBankCardList : TTUIPage {

    /// <summary>
    /// Passed with the BankCardCell template each time the card list is rebuilt. Both entries name
    /// children that sit in the same content object as the generated cells.
    /// </summary>
    Dictionary<string, string> butCellName = new Dictionary<string, string>() { { "BankCardCell", "BankCardCell" }, { "BankCardAdd", "BankCardAdd" } };

    public Transform recordContent;
    public GameObject BankCardCell;
    public Button BankCardAdd;

    public Transform FillInPayPwdPanel;
    public Button BtnBackPayReset;
    public Text descText;
    public string[] repetInptPayPwd = new string[2];
    /// <summary>
    /// Has the same length as currentValues, one dot per password slot, because both are sized from
    /// the child count of TopPanel/ImgNum.
    /// </summary>
    GameObject[] pwdspots;
    /// <summary>
    /// Each slot holds a digit from 0 to 9, or -1 when empty. ResetPayPwd sets every slot to -1.
    /// </summary>
    int[] currentValues;
    public Button BtnDownKey;
    public Button[] BtnNumbers;

    public Transform AddBankPanel;
    public Button BtnBackAdd;
    public Button BtnBind;
    public InputField InptAccount;
    public InputField InptName;
    public InputField InptBankName;
    public Button BtnBankName;
    public InputField InptIdentity;

    public Transform SelectBankPanel;
    public Button BtnBack2;
    public GameObject SelectBankCardCell;
    public GameObject bankContent;
    public Button BtnSelect;
    public List<SelectBankCardCell> selectbankList = new List<SelectBankCardCell>();
    public SelectBankCardCell selectBankCell;

    public InputField InptCode;
    public Button BtnGetCode;
    public GameObject DownTimeCode;
    public Text DownTimeCodeText;
    /// <summary>
    /// Kept so Active can stop a countdown that is still running from an earlier visit.
    /// </summary>
    public Tweener loginFindTw;
    /// <summary>
    /// Set to true only when the code request replies with status "0". OnClickBtnBind refuses to
    /// submit while it is false, and Active clears it.
    /// </summary>
    public bool getCode = false;
    /// <summary>
    /// Countdown length in seconds, used both for the first label text and for the tween.
    /// </summary>
    public int codeLoginTime = 120;

    public  Button BtnBack;

    #region 初始化
    public UIBankCardList()
        : base(UIType.Fixed, UIMode.DoNothing, UICollider.Normal, UIMove.RightToLeft)
    {
        uiPath = "UserCentre.UIBankCardList.prefab";
    }
    public override  void Awake(GameObject go)
    {
		
		 // InitComponent must run before the listeners below, because it is what assigns
		 // InptAccount and InptIdentity.
		 base.Awake(go);
        InitComponent();
        // Leaves an empty field alone. Clears input of 1 to 9 characters with a tip; for example
        // "12345" is wiped, while a 10-character value is kept.
        InptAccount.onEndEdit.AddListener((string str) =>
        {
            if (str.Length == 0)
                return;
            if (str.Length < 10)
            {
                InptAccount.text = string.Empty;
                UIBoxPanel.Instance.ShowTip("账号有误,请重新输入", FlyType.Fly_Down2Up);
            }
        });
        // Only a trailing lowercase 'x' triggers the change, so "11010119900307123x" becomes
        // "11010119900307123X".
        InptIdentity.onEndEdit.AddListener((string str) =>
        {
            if (str.Length == 0)
                return;
            if (str[str.Length - 1] == 'x')
                InptIdentity.text = str.ToUpper();
         });
    }
    //初始化页面
    public void InitComponent()
    {
        #region 导航栏
           BtnBack = Util.Get("Button", gameObject, "Bg/TopPanel/BtnBack") as Button;
        BtnBack.onClick.AddListener(() =>
        {
            this.OnClickBtnBack();
        });
        #endregion
        //记录
        recordContent = Util.Get("Transform", gameObject, "Bg/Record/ScrollPanel/Viewport/Content") as Transform;
        BankCardCell = Util.Get("Transform", gameObject, "Bg/Record/ScrollPanel/Viewport/Content/BankCardCell").gameObject;
        // The cell is a template; visible rows are clones made from it in EventBinkCardList, so
        // the original stays hidden.
        BankCardCell.SetActive(false);
        BankCardAdd = Util.Get("Button", gameObject, "Bg/Record/ScrollPanel/Viewport/Content/BankCardAdd") as Button;
        BankCardAdd.onClick.AddListener(() =>
        {
            this.OnClickBankCardAdd();
        });
        BankCardAdd.gameObject.SetActive(true);
        //填写支付密码
        FillInPayPwdPanel = Util.Get("Transform", gameObject, "Bg/FillInPayPwdPanel") as Transform;
        BtnBackPayReset = Util.Get("Button", FillInPayPwdPanel, "TopPanel/BtnBack") as Button;
        BtnBackPayReset.onClick.AddListener(() =>
        {
            this.Hide();
        });
        descText = Util.Get("Text", FillInPayPwdPanel, "TopPanel/descText") as Text;
        Transform pwdspot = Util.Get("Transform", FillInPayPwdPanel, "TopPanel/ImgNum").transform;
        pwdspots = new GameObject[pwdspot.childCount];
        currentValues = new int[pwdspot.childCount];
        // Child i of ImgNum must contain "divide" + i + "/Text". The child count sets the password
        // length; for example, six children give a six-digit password.
        for (int i = 0; i < pwdspot.childCount; i++)
        {
            pwdspots[i] = pwdspot.Find("divide" + i + "/Text").gameObject;
            pwdspots[i].SetActive(false);
        }
        BtnDownKey = Util.Get("Button", FillInPayPwdPanel, "KeyCode/BtnDownKey") as Button;
        BtnDownKey.onClick.AddListener(() =>
        {
            this.Hide();
        });
        Transform keypar = Util.Get("Transform", FillInPayPwdPanel, "KeyCode/KeyPar").transform;
        BtnNumbers = new Button[keypar.childCount];
        // Keypad children must be named Button0, Button1 and so on, since both this lookup and
        // ButtonNumberClick rely on those names.
        for (int i = 0; i < keypar.childCount; i++)
        {
            BtnNumbers[i] = keypar.Find("Button" + i).GetComponent<Button>();
            // Copied into a local on each pass so every listener keeps its own button rather than
            // sharing the loop variable.
            GameObject tempbut = BtnNumbers[i].gameObject;
            BtnNumbers[i].onClick.AddListener(() =>
            {
                this.ButtonNumberClick(tempbut);
            });
        }

        //添加银行
        AddBankPanel = Util.Get("Transform", gameObject, "Bg/AddBankPanel") as Transform;
        BtnBackAdd = Util.Get("Button", AddBankPanel, "TopPanel/BtnBack") as Button;
        BtnBind = Util.Get("Button", AddBankPanel, "BtnBind") as Button;
        InptAccount = Util.Get("InputField", AddBankPanel, "InptAccount") as InputField;
        InptName = Util.Get("InputField", AddBankPanel, "InptName") as InputField;
        InptBankName = Util.Get("InputField", AddBankPanel, "InptBankName") as InputField;
        InptIdentity = Util.Get("InputField", AddBankPanel, "InptIdentity") as InputField;
        BtnBankName = Util.Get("Button", AddBankPanel, "BtnBankName") as Button;
        BtnBankName.onClick.AddListener(() =>
        {
            this.OnClickBtnBankName();
        });
        BtnBackAdd.onClick.AddListener(() =>
        {
            this.OnClickBtnBackAdd();
        });
        BtnBind.onClick.AddListener(() =>
        {
            this.OnClickBtnBind();
        });
        // Filters the ID number on every keystroke; see OnInptIdentity.
        InptIdentity.onValueChanged.AddListener(OnInptIdentity);
        InptAccount.onEndEdit.AddListener((string str) =>
        {
            if (str.Length == 0)
                return;
            if (str.Length < 10)
            {
                InptAccount.text = string.Empty;
                UIBoxPanel.Instance.ShowTip("账号有误,请重新输入", FlyType.Fly_Down2Up);
            }
        });
        InptIdentity.onEndEdit.AddListener((string str) =>
       {
           InptIdentity.text = str.ToUpper();
       });

        //选择银行
        SelectBankPanel = Util.Get("Transform", gameObject, "Bg/SelectBankPanel") as Transform;
        BtnBack2 = SelectBankPanel.Find("TopPanel/BtnBack").GetComponent<Button>();
        BtnBack2.onClick.AddListener(() =>
        {
            this.OnClickBtnBack2();
        });
        bankContent = SelectBankPanel.Find("Record/ScrollPanel/Viewport/Content").gameObject;
        // The selection cell template lives under Prepare, outside the scroll content, and is
        // hidden; clones are added to bankContent.
        SelectBankCardCell = SelectBankPanel.Find("Record/Prepare/SelectBankCardCell").gameObject;
        SelectBankCardCell.gameObject.SetActive(false);
        BtnSelect = SelectBankPanel.Find("BtnSelect").GetComponent<Button>();
        BtnSelect.onClick.AddListener(() =>
        {
            this.OnClickBtnSelect();
        });

        InptCode = Util.Get("InputField", gameObject, "Bg/AddBankPanel/DuanXinInputCell/InptCode") as InputField;
        BtnGetCode = Util.Get("Button", InptCode.gameObject, "BtnGetCode") as Button;
        DownTimeCode = Util.Get("Transform", InptCode.gameObject, "DownTimeCode").gameObject;
        DownTimeCodeText = Util.Get("Text", DownTimeCode.gameObject, "Text") as Text;
        BtnGetCode.onClick.AddListener(() =>
        {
            this.OnClickBtnGetCode();
        });
    }
    /// <summary>
    /// Reads the phone number from the login response and stops with a tip if it is empty or badly
    /// formatted. Otherwise it swaps the button for the countdown and sends the code request.
    /// </summary>
    void OnClickBtnGetCode()
    {
        string userPhone = CommonTool.GetStringByCharArray(LoginDataMode.GetInstance().mLoginResponse.phone);
        if (userPhone == string.Empty)
        {
            UIBoxPanel.Instance.ShowTip("未绑定手机号", FlyType.Fly_Down2Up);
            return;
        }
        if (!CommonTool.IsMobileNumber(userPhone))
        {
            UIBoxPanel.Instance.ShowTip("手机号不符合格式", FlyType.Fly_Scale);
            return;
        }
        BtnGetCode.gameObject.SetActive(false);
        DownTimeCode.SetActive(true);
        string codeUrl = AppConst.GetAddBankCode(userPhone);
        Debuger.Log("请求连接codeUrl：" + codeUrl);
        // The request coroutine runs on TTUIRoot's instance. Its reply only decides getCode, or
        // shows the server message when the status is not "0".
        TTUIRoot.Instance.StartCoroutine(CommonTool.RequestWWW(codeUrl, (WWW www) =>
        {
            Debuger.Log("RequestWWW www.text.Trim()>>" + www.text.Trim());
            string msgStr = string.Empty;
            JsonData json = JsonMapper.ToObject(www.text);

            if (json.Keys.Contains("msg"))
                msgStr = json["msg"].ToString();
            // Status is compared as the string "0". A missing or different status shows msgStr,
            // which stays empty when the reply had no "msg" key.
            if (json.Keys.Contains("status") && json["status"].ToString() == "0")
            {
                getCode = true;
            }
            else
            {
                UIBoxPanel.Instance.ShowTip(msgStr, FlyType.Fly_Down2Up);
            }

        }));
        // The countdown label and the tip below are set as soon as the request starts, without
        // waiting for the reply.
        DownTimeCodeText.text = "(" + codeLoginTime + "s)";
        // Tweens a value from codeLoginTime toward 0, feeding each value to UdpateDodeDownTime and
        // calling EndDodeDownTime when it finishes.
        loginFindTw = CommonTool.ValueTo(codeLoginTime, 0f, codeLoginTime, UdpateDodeDownTime, EndDodeDownTime);
        UIBoxPanel.Instance.ShowTip("验证码已发出", FlyType.Fly_Down2Up);
    }
    public void UdpateDodeDownTime(float dtvalue)
    {
        // The cast truncates, so 119.7 shows as "(119s)".
        DownTimeCodeText.text = "(" + (int)dtvalue + "s)";
    }
    /// <summary>
    /// Puts the code button back in place of the countdown.
    /// </summary>
    public void EndDodeDownTime()
    {
        BtnGetCode.gameObject.SetActive(true);
        DownTimeCode.gameObject.SetActive(false);
    }
    #endregion
    #region  选择银行
    /// <summary>
    /// Needs a selected cell. It defaults to Debit with the savings-card suffix and switches to
    /// Credit when the credit toggle is on. cardType is written to the cell before the confirm box,
    /// so it holds even if the user declines. On confirm, the label fills InptBankName and the
    /// picker closes.
    /// </summary>
    private void OnClickBtnSelect()
    {
        if (selectBankCell == null)
        {
            UIBoxPanel.Instance.ShowTip("请选择一家银行", FlyType.Fly_Down2Up);
            return;
        }
        string bankName = selectBankCell.bankInfo.bankName + "-储蓄卡";
        selectBankCell.cardType = "Debit";
        if (selectBankCell.togXinYongKa.isOn)
        {
            selectBankCell.cardType = "Credit";
            bankName = selectBankCell.bankInfo.bankName + "-信用卡";
        }
        UIHintPanel.Instance.ShowBox(HintType.Hint_YesAndNo, "是否选择<color=#FF686B>" + bankName + "</color>", null, () =>
        {
            InptBankName.text = bankName;
            OnClickBtnBack2();

        });
    }
    /// <summary>
    /// Closes the picker and drops the cell list, but keeps selectBankCell so OnClickBtnBind can
    /// still read the chosen bank.
    /// </summary>
    private void OnClickBtnBack2()
    {
        SelectBankPanel.gameObject.SetActive(false);
        CommonTool.HideAllUIGridChild(bankContent);
        selectbankList.Clear();
    }
    /// <summary>
    /// Rebuilds the picker from EarningsDataMode.bankIconDataList, one cell per entry. The list is
    /// cleared first so cells from an earlier opening are not counted twice.
    /// </summary>
    private void OnClickBtnBankName()
    {
        selectbankList.Clear();
        CommonTool.HideAllUIGridChild(bankContent);
        SelectBankPanel.gameObject.SetActive(true);
        List<BankIconData> bankIconDataList = EarningsDataMode.GetInstance().bankIconDataList;
        for (int i = 0; i < bankIconDataList.Count; i++)
        {

            GameObject uiGridCell = CommonTool.GetUIGridChildByChildPrefab(bankContent, SelectBankCardCell);
            SelectBankCardCell selectCell = uiGridCell.GetComponent<SelectBankCardCell>();
            selectCell.Init(bankIconDataList[i]);
            selectbankList.Add(selectCell);
        }
    }

    #endregion
    #region  添加银行
    /// <summary>
    /// True only for a non-empty run of ASCII letters and digits; "ab12" passes, while "" and
    /// "ab-1" fail.
    /// </summary>
    private bool IsDigitOrNumber(string str)
    {
        if (Regex.IsMatch(str, @"(?i)^[A-Za-z0-9]+$"))
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// While fewer than 18 characters are present, only digits are allowed. At 18 or more, digits
    /// and x/X are allowed. On a failed match only the last character is removed, on the basis that
    /// it is the one just typed; "12a" becomes "12". A passing value enables BtnBind.
    /// </summary>
    private void OnInptIdentity(string str)
    {
        if (str != string.Empty)
        {
            int len = str.Length;
            if (len < 18)
            {
                if (!Regex.IsMatch(str, @"(?i)^[0-9]+$"))  
                {
                    str = str.Substring(0, len - 1);
                    InptIdentity.text = str;
                    return;
                }
            }
            else
            {
                  if (!Regex.IsMatch(str, @"(?i)^[xX0-9]+$"))
                {
                    str = str.Substring(0, len - 1);
                    InptIdentity.text = str.ToUpper();
                    return;
                }
            }
            BtnBind.interactable = true;
        }
    }
    /// <summary>
    /// Works only when Data is null and the text is not empty. It enables BtnBind, and for 6 to 9
    /// characters it looks up a bank name from the digits and fills InptBankName with any non-empty
    /// result.
    /// </summary>
    private void OnInputValueChanged(string text)
    {
        if (text != string.Empty && Data == null)
        {
            BtnBind.interactable = true;
            char[] strChar = text.ToCharArray();
            if (strChar.Length >= 6 && strChar.Length < 10)
            {
                string name = BankInfo.GetBankName(strChar, 0);
                if (name != null && name != string.Empty)
                {
                    InptBankName.text = name;
                    Debuger.LogError("name>>>" + name);
                }
            }
        }
    }
    /// <summary>
    /// Checks the form in a fixed order and stops at the first failure with a tip. The order is:
    /// holder name, account true name present, the two names matching, account, ID format, bank
    /// name, selected bank, phone, code of at least 4 characters, and getCode. Only after every
    /// check passes is the bind request sent.
    /// </summary>
    private void OnClickBtnBind()
    {
        string name = InptName.text;
        if (name == string.Empty)
        {
            UIBoxPanel.Instance.ShowTip("持卡人姓名不能为空", FlyType.Fly_Down2Up);
            return;
        }
        if (LoginDataMode.GetInstance().mLoginResponse.trueName == null || LoginDataMode.GetInstance().mLoginResponse.trueName == string.Empty)
        {
            UIBoxPanel.Instance.ShowTip("请先设置账号的真实名字", FlyType.Fly_Down2Up);
            return;
        }
        if (LoginDataMode.GetInstance().mLoginResponse.trueName != name)
        {
            UIBoxPanel.Instance.ShowTip("持卡人和账号真实名字不一致", FlyType.Fly_Down2Up);
            return;
        }
        string account = InptAccount.text;
        if (account == string.Empty)
        {
            UIBoxPanel.Instance.ShowTip("账号不能为空", FlyType.Fly_Down2Up);
            return;
        }
        // Spaces are removed before the length and digit checks, so "6222 0212 34" becomes
        // "6222021234" and passes with 10 digits.
        account = account.Replace(" ", string.Empty);
        if (account.Length < 10)
        {
            UIBoxPanel.Instance.ShowTip("账号长度有误", FlyType.Fly_Down2Up);
            return;
        }
        if (!Regex.IsMatch(account, @"(?i)^[0-9]+$"))
        {
            UIBoxPanel.Instance.ShowTip("账号不能为空", FlyType.Fly_Down2Up);
            return;
        }
        string carNumber = InptIdentity.text;
        if (!CommonTool.CheckChinaIDCardNumberFormat(carNumber))
        {
            UIBoxPanel.Instance.ShowTip("身份证号码格式有误", FlyType.Fly_Down2Up);
            return;
        }
        string bankName = InptBankName.text;
        if (bankName == string.Empty)
        {
            UIBoxPanel.Instance.ShowTip("开户行名称不能为空", FlyType.Fly_Down2Up);
            return;
        }
        if (selectBankCell == null)
        {
            UIBoxPanel.Instance.ShowTip("请选择一家银行", FlyType.Fly_Down2Up);
            return;
        }

        int userID = LoginDataMode.GetInstance().mLoginResponse.userId;
        string phone = CommonTool.GetStringByCharArray(LoginDataMode.GetInstance().mLoginResponse.phone);
        if (phone == string.Empty || phone == null)
        {
            UIBoxPanel.Instance.ShowTip("你不是手机注册用户", FlyType.Fly_Down2Up);
            return;
        }
        string confirmation = InptCode.text;
        if (confirmation == null || confirmation == string.Empty || confirmation.Length < 4)
        {
            UIBoxPanel.Instance.ShowTip("请输入手机验证码", FlyType.Fly_Down2Up);
            return;
        }
        if (!getCode)
        {
            UIBoxPanel.Instance.ShowTip("请点击获取验证码", FlyType.Fly_Down2Up);
            return;
        }
        // Only the name, the bank label and the branch are Base64-encoded. Account, ID number,
        // phone and code go into the address as typed.
        name = Base64.EncodeBase64(name);
        bankName = Base64.EncodeBase64(bankName);
        // The branch uses the selected cell's own bank name, without the card-type suffix that
        // InptBankName carries.
        string bankBranch = Base64.EncodeBase64(selectBankCell.bankInfo.bankName);

        // Base64 output can contain '+', so each one is replaced with a fixed token before the
        // value goes into the request address.
        name = name.Replace("+", "wei1add2");
        bankName = bankName.Replace("+", "wei1add2");
        bankBranch = bankBranch.Replace("+", "wei1add2");

        string codeUrl = AppConst.GetbankcardAddress(userID, name, account, bankName, phone, carNumber, selectBankCell.bankInfo.bankCode, bankBranch, selectBankCell.cardType, confirmation);
        Debug.Log("请求连接codeUrl");
        TTUIRoot.Instance.StartCoroutine(CommonTool.RequestWWW(codeUrl, (WWW www) =>
        {
            Debug.Log("RequestWWW www.text.Trim()>>" + www.text.Trim());
            JsonData json = JsonMapper.ToObject(www.text);
            string jsonStr = string.Empty;

            if (json.Keys.Contains("msg"))
                jsonStr = json["msg"].ToString();
            // Any non-empty server message is shown, whatever the status.
            if (jsonStr != string.Empty)
            {
                UIBoxPanel.Instance.ShowTip(jsonStr, FlyType.Fly_Down2Up);
            }
            Debuger.LogError("1111statusStr>>");
            // On status "0" the card list is requested again so the new card appears.
            if (json.Keys.Contains("status") && json["status"].ToString() == "0")
            {
                EarningsDataMode.GetInstance().GetBankcardsList();
            }

        }));


    }
    private void OnClickBtnBackAdd()
    {
        Hide();
    }
    #endregion
    #region 填入支付密码
    /// <summary>
    /// Shared by Active and Hide. It hides all three sub-panels, forgets the bank selection and
    /// empties the password slots.
    /// </summary>
    public void SetDefaultPanel()
    {
        AddBankPanel.gameObject.SetActive(false);
        FillInPayPwdPanel.gameObject.SetActive(false);
        SelectBankPanel.gameObject.SetActive(false);
        selectbankList.Clear();
        selectBankCell = null;
        ResetPayPwd();
    }
    /// <summary>
    /// Joins the filled slots in order, skipping -1; for example [1,2,3,-1,-1,-1] gives "123".
    /// </summary>
    public string GetPwdStr()
    {
        string str = string.Empty;
        int len = currentValues.Length;
        for (int i = 0; i < len; i++)
        {
            if (currentValues[i] >= 0)
                str += currentValues[i].ToString();
        }
        return str;
    }
    /// <summary>
    /// Puts the digit in the first empty slot and shows its dot; when every slot is full, nothing
    /// changes. Filling the last slot sends a type-2 verification, but only if a pay password
    /// exists. The answer comes back through EventVerPayPwd.
    /// </summary>
    public void AddKeyboard(int v)
    {
        int length = currentValues.Length;
        int add = -1;
        for (int i = 0; i < length; i++)
        {
            if (currentValues[i] < 0)
            {
                currentValues[i] = v;
                add = i;
                break;
            }
        }
        if (add != -1)
        {
            pwdspots[add].SetActive(true);
            if (add == length - 1)
            {
                string pwdStr = GetPwdStr();
                if (LoginDataMode.GetInstance().IsExistPayPassWord())
                {
                    PlayerDataMode.GetInstance().SendVerifyPassword(2, pwdStr);
                }
            }
        }
    }
    /// <summary>
    /// Ignores replies whose iType is not 2. On a wrong password the digits stay filled, so the
    /// user must delete them. On success it opens the add form. Every path returns false.
    /// </summary>
    bool EventVerPayPwd(EventData data)
    {
        VerifyPasswordRes verRes = (VerifyPasswordRes)data.value;
        if (verRes.iType != 2)
            return false;
        if (!verRes.bSuccess)
        {
            UIBoxPanel.Instance.ShowTip("你输入的支付密码有误", FlyType.Fly_Down2Up);
            return false;
        }
        UIBoxPanel.Instance.ShowTip("支付密码验证通过", FlyType.Fly_Down2Up);
        ShowAddBankPanel();
        return false;
    }
    /// <summary>
    /// Clears the form and keeps BtnBind disabled until OnInptIdentity accepts input. It pre-fills
    /// the holder name with the account's true name, which OnClickBtnBind later requires to match.
    /// </summary>
    public void ShowAddBankPanel()
    {
        AddBankPanel.gameObject.SetActive(true);
        FillInPayPwdPanel.gameObject.SetActive(false);
        SelectBankPanel.gameObject.SetActive(false);
        InptAccount.text = string.Empty;
        InptName.text = string.Empty;
        InptBankName.text = string.Empty;
        InptIdentity.text = string.Empty;
        BtnBind.interactable = false;
        InptName.text = LoginDataMode.GetInstance().mLoginResponse.trueName;
    }

    #endregion
    #region  键盘
    /// <summary>
    /// Shows the keypad with empty slots, then checks the prerequisites in order: real name first,
    /// then pay password. For the real-name prompt, either choice hides this page, and confirming
    /// also opens UIRealName. For the pay-password prompt, confirming opens UIChangePassWord with
    /// data 3 and leaves this page open.
    /// </summary>
    public void ShowFillInPayPwdPanel()
    {
        AddBankPanel.gameObject.SetActive(false);
        FillInPayPwdPanel.gameObject.SetActive(true);
        SelectBankPanel.gameObject.SetActive(false);
        ResetPayPwd();
        if (!LoginDataMode.GetInstance().IsExistRealName())
        {
            UIHintPanel.Instance.Show(HintType.Hint_YesAndNo, "还未设置真实姓名,是否去设置", () => { this.Hide(); }, () =>
            {
                TTUIPageManager.GetInstance().ShowPage("UIRealName");
                this.Hide();
            }, "取消", "去设置");
            return;
        }
        if (!LoginDataMode.GetInstance().IsExistPayPassWord())
        {
            UIHintPanel.Instance.Show(HintType.Hint_YesAndNo, "还未设置支付密码,是否去设置", () => { this.Hide(); }, () =>
            {
                TTUIPageManager.GetInstance().ShowPageByNameAndData("UIChangePassWord", 3);
            }, "取消", "去设置");
            return;
        }
    }
    /// <summary>
    /// Button0 to Button9 enter their digit, Button10 does nothing, Button11 deletes the last
    /// digit, and any other name is ignored.
    /// </summary>
    public void ButtonNumberClick(GameObject click)
    {
        switch (click.name)
        {
            case "Button0":
                this.AddKeyboard(0);
                break;
            case "Button1":
                this.AddKeyboard(1);
                break;
            case "Button2":
                this.AddKeyboard(2);
                break;
            case "Button3":
                this.AddKeyboard(3);
                break;
            case "Button4":
                this.AddKeyboard(4);
                break;
            case "Button5":
                this.AddKeyboard(5);
                break;
            case "Button6":
                this.AddKeyboard(6);
                break;
            case "Button7":
                this.AddKeyboard(7);
                break;
            case "Button8":
                this.AddKeyboard(8);
                break;
            case "Button9":
                this.AddKeyboard(9);
                break;
            case "Button10":
                break;
            case "Button11":
                //删除回退
                this.DelKeyboard();
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Scans from the end and clears the last filled slot; on an empty password nothing happens.
    /// </summary>
    public void DelKeyboard()
    {
        int length = currentValues.Length;
        int del = -1;
        for (int i = length - 1; i >= 0; i--)
        {
            if (currentValues[i] >= 0)
            {
                currentValues[i] = -1;
                del = i;
                break;
            }
        }
        if (del != -1)
        {
            pwdspots[del].SetActive(false);
        }
    }
    /// <summary>
    /// Relies on currentValues and pwdspots having the same length, which InitComponent guarantees.
    /// </summary>
    private void ResetPayPwd()
    {
        for (int i = 0; i < currentValues.Length; i++)
        {
            currentValues[i] = -1;
            pwdspots[i].SetActive(false);
        }
    }
    #endregion

    #region 点击事件
    private void OnClickBankCardAdd()
    {
        ShowFillInPayPwdPanel();
    }
    private void OnClickBtnBack()
    {
        this.Hide();
    }
    #endregion
    #region 打开界面
    /// <summary>
    /// Resets state on every opening. Listeners attached here are removed in Hide, so the two calls
    /// must stay paired.
    /// </summary>
    public override void Active()
    {
        base.Active();
        SetDefaultPanel();
        getCode = false;
        InptCode.text = string.Empty;
        if (loginFindTw != null)
        {
            // Kill(true) completes the tween before killing it, so its end callback runs. The
            // field is then nulled so a later Active does not act on the same tween.
            loginFindTw.Kill(true);
            loginFindTw = null;
        }
        BtnGetCode.gameObject.SetActive(true);
        DownTimeCode.SetActive(false);
        EarningsDataMode.GetInstance().GetBankcardsList();
        EventMgr.Instance.AttachListener(EventConst.BinkCard_List, EventBinkCardList);
        EventMgr.Instance.AttachListener(EventConst.Update_SelectBank, EventUpdateSelectBank);
        EventMgr.Instance.AttachListener(EventConst.UIAccountSafety_VerLoginPwd, EventVerPayPwd);
    }
    /// <summary>
    /// The sender becomes the selection only if its frame image is active, so tapping the selected
    /// bank again leaves selectBankCell null. Every other listed cell with a different bankCode has
    /// its frame turned off, keeping at most one bank framed.
    /// </summary>
    private bool EventUpdateSelectBank(EventData data)
    {
        SelectBankCardCell selectCell = (SelectBankCardCell)data.value;
        selectBankCell = null;
        if (selectCell.kuangImg.activeSelf)
        {
            selectBankCell = selectCell;
        }
        int Count = selectbankList.Count;
        for (int i = 0; i < Count; i++)
        {
            if (selectbankList[i].bankInfo.bankCode != selectCell.bankInfo.bankCode)
            {
                selectbankList[i].SelectBankCardKuang(false);
            }
        }
        return false;
    }
    /// <summary>
    /// Hides the sub-panels and rebuilds one cell per bound card, named Card0, Card1 and so on. The
    /// unbind button is hidden while UICashCentre is active. The add button is moved to first
    /// sibling so it sits ahead of the cards.
    /// </summary>
    private bool EventBinkCardList(EventData data)
    {
        AddBankPanel.gameObject.SetActive(false);
        FillInPayPwdPanel.gameObject.SetActive(false);
        SelectBankPanel.gameObject.SetActive(false);
        bool isShowUnbindBtn = true;
        if (TTUIPageManager.GetInstance().IsActive("UICashCentre"))
            isShowUnbindBtn = false;
        CommonTool.HideAllUIGridChild(recordContent.gameObject);
        List<BinBankInfo> bankInfolist = EarningsDataMode.GetInstance().binBankInfoList;
        for (int i = 0; i < bankInfolist.Count; i++)
        {
            GameObject uiGridCell = CommonTool.GetUIGridChildByChildPrefabButNameDic(recordContent.gameObject, BankCardCell, butCellName);
            uiGridCell.name = "Card" + i;
            uiGridCell.GetComponent<BankCardCell>().InitData(bankInfolist[i]);
            uiGridCell.GetComponent<BankCardCell>().ShowBtnUnbind(isShowUnbindBtn);
        }
        BankCardAdd.gameObject.SetActive(true);
        BankCardAdd.transform.SetAsFirstSibling();
        return false;
    }
    #endregion
    #region 关闭界面
    /// <summary>
    /// Clears the form and removes the three listeners before base.Hide. The countdown tween and
    /// InptCode are left as they are; Active resets both on the next opening.
    /// </summary>
    public override void Hide()
    {
        SetDefaultPanel();
        InptAccount.text = string.Empty;
        InptIdentity.text = string.Empty;
        InptBankName.text = string.Empty;
        InptBankName.text = string.Empty;
        BtnBind.interactable = false;
        BtnGetCode.gameObject.SetActive(true);
        DownTimeCode.SetActive(false);
        EventMgr.Instance.DetachListener(EventConst.BinkCard_List, EventBinkCardList);
        EventMgr.Instance.DetachListener(EventConst.Update_SelectBank, EventUpdateSelectBank);
        EventMgr.Instance.DetachListener(EventConst.UIAccountSafety_VerLoginPwd, EventVerPayPwd);
        base.Hide();
    }
    #endregion
}
