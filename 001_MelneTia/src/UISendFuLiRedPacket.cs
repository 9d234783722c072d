/*
 * A group owner uses this form to set up a welfare red packet and hand it to the pay-password
 * page. Active clears the inputs, fetches the owner's limits from the server and listens for
 * config updates; Hide reverses all three. While the user types, the count and money inputs are
 * corrected in place. The send handler runs its checks in a fixed order, and the first failing
 * check stops it. The last step opens UIPayPwdPanel with a PayInfoData built from the inputs.
 */
using MelneTia.UI;
using UnityEngine;
using UnityEngine.UI;
using Framework;
using R_Tools;
using LitJson;

public class UISendFuLiRedPacket : TTUIPage
{
    public Button BtnBack;

    public InputField countInpt;
    public Text countTipText;
    public Button BtnCount;

    public InputField moneyInpt;
    public Text showMoney;
    public Text scopeText;
    public Button BtnMoney;

    public Button BtnSend;

    /// <summary>
    /// These are defaults until the server reply arrives. InitData replaces maxRedCount, minMoney
    /// and maxMoney, but minRedCount keeps its default.
    /// </summary>
    public int minRedCount = 1;//是可变的
    public int maxRedCount = 500;//500是可变的

    public float minMoney = 30;//30是可变的
    public float maxMoney = 20000;//20000是可变的

    private float pianYi = 1500;

    public UISendFuLiRedPacket() : base(MelneTia.UI.UIType.Fixed, UIMode.DoNothing, UICollider.Normal, UIMove.None)
    {
        this.uiPath = "GameCentre.UISendFuLiRedPacket.prefab";
    }

    public override void Awake(GameObject go)
    {
        base.Awake(go);
        InitComment();
    }

    //绑定组件
    private void InitComment()
    {
        BtnBack = Util.Get("Button", gameObject, "Bg/TopPanel/BtnBack") as Button;
        this.BtnBack.onClick.AddListener(()=> 
        {
            OnClickBtnBack();
        });

        countInpt = Util.Get("InputField", gameObject, "Bg/ContentPanel/CountInput/InputField") as InputField;
        // The redLine child is optional and is hidden only when the prefab has it.
        if (countInpt.transform.Find("redLine") != null)
        {
            countInpt.transform.Find("redLine").gameObject.SetActive(false);
        }
        countTipText = Util.Get("Text", gameObject, "Bg/ContentPanel/CountInput/tipText") as Text;
        this.countInpt.onValueChanged.AddListener((string str)=> 
        {
            OnChangeCountInpt(str);
        });
        BtnCount = Util.Get("Button", gameObject, "Bg/ContentPanel/CountInput/BtnCount") as Button;
        this.BtnCount.onClick.AddListener(()=> 
        {
            OnClickBtnCountInpt();
        });

        moneyInpt = Util.Get("InputField", gameObject, "Bg/ContentPanel/MoneyInput/InputField") as InputField;
        if (moneyInpt.transform.Find("redLine") != null)
        {
            moneyInpt.transform.Find("redLine").gameObject.SetActive(false);
        }
        this.moneyInpt.onValueChanged.AddListener((string str) => 
        {
            OnChangeMoneyInpt(str);
        });
        BtnMoney = Util.Get("Button", gameObject, "Bg/ContentPanel/MoneyInput/BtnMoney") as Button;
        this.BtnMoney.onClick.AddListener(()=> 
        {
            OnClickBtnMoneyInpt();
        });
        showMoney = Util.Get("Text", gameObject, "Bg/ContentPanel/showMoney") as Text;
        scopeText = Util.Get("Text", gameObject, "Bg/ContentPanel/MoneyInput/scopeText") as Text;

        BtnSend = Util.Get("Button", gameObject, "Bg/ContentPanel/BtnSend") as Button;
        this.BtnSend.onClick.AddListener(()=> 
        {
            OnClickSendMoney();
        });
    }

    private void OnClickBtnMoneyInpt()
    {
        TTUIPageManager.GetInstance().ShowPageByNameAndData("UIDigitKeyboard", moneyInpt);
    }
    private void OnClickBtnCountInpt()
    {
        TTUIPageManager.GetInstance().ShowPageByNameAndData("UIDigitKeyboard", countInpt);
    }

    /// <summary>
    /// Text that does not parse, or any value &lt;= 0, becomes "1", and any value at or above
    /// maxRedCount becomes the maximum. With a limit of 500, "800" becomes "500" and "abc" becomes
    /// "1". minRedCount is not applied here, only on send, and empty text stays empty.
    /// </summary>
    private void OnChangeCountInpt(string str)
    {
        if (!string.IsNullOrEmpty(str))
        {
            int count = 0;
            int.TryParse(str, out count);
            if (count >= maxRedCount)
            {
                count = maxRedCount;
            }
            else if (count <= 0)
            {
                count = 1;
            }

            countInpt.text = count.ToString();
        }
        else
        {
            countInpt.text = string.Empty;
        }
    }
    /// <summary>
    /// The money text is corrected in three steps. Minus signs are removed, one trailing digit is
    /// cut when there are more than two decimals ("12.345" becomes "12.34"), and any value at or
    /// above maxMoney becomes the maximum. The field is rewritten only when one of these steps
    /// changed the text.
    /// </summary>
    private void OnChangeMoneyInpt(string str)
    {
        if (str != null && str != string.Empty)
        {
            bool isChange = false;
            if (str.Contains("-"))
            {
                str = str.Replace("-", string.Empty);
                isChange = true;
            }
            string[] spliStr = str.Split('.');
            if (spliStr.Length == 2 && spliStr[1].Length > 2)
            {
                str = str.Substring(0, str.Length - 1);
                isChange = true;
            }

            float money = -1;
            float.TryParse(str, out money);
            if (money >= maxMoney)
            {
                str = maxMoney.ToString();
                isChange = true;
            }

            if (isChange)
            {
                moneyInpt.text = str;
            }

            // The text is parsed again because the steps above may have changed it. If parsing
            // fails, as with "1.2.3", money becomes 0 and the preview shows 0.00.
            float.TryParse(str, out money);
            this.showMoney.text = "<size=60>￥</size>" + money.ToString("f2");
        }
        else
        {
            this.showMoney.text = "<size=60>￥</size>" + "0.00";
        }
    }

    public void OnClickSendMoney()
	{
        // The digit keyboard is closed first, so it does not stay over the hint or payment pages
        // opened below.
        TTUIPageManager.GetInstance().ClosePage("UIDigitKeyboard");
        int localUserId = LoginDataMode.GetInstance().mLoginResponse.userId;
        GroupDataMode gdm = GroupDataMode.GetInstance();
        bool isMast = false;
        // Only the current group's owner may send. This check also means currentGroupInfo is not
        // null when iFriendGroupID is read further down.
        if (gdm.currentGroupInfo != null && gdm.currentGroupInfo.iMasterID == localUserId)
        {
            isMast = true;
        }
        if (!isMast)
        {
            UIHintPanel.Instance.ShowBox(HintType.Hint_Yes, "不是群主没有权限", null, ()=> 
            {
                Hide();
            });
            return;
        }
        GroupPlayInfo groupPlay = GroupDataMode.GetInstance().GetCurrentGroupPlayInfo();
        if(groupPlay == null)
        {
            UIHintPanel.Instance.ShowBox(HintType.Hint_Yes, "无法找到场次信息", null, ()=> 
            {
                Hide();
            });
            return;
        }
        if (groupPlay.forbidrob)
        {
            UIHintPanel.Instance.ShowBox(HintType.Hint_Yes, "不能在禁抢场次发送福利包", null, ()=> 
            {
                Hide();
            });
            return;
        }

        PayInfoData payInfo = null;
        float money0 = -1;
        if (float.TryParse(moneyInpt.text, out money0))
        {
            if (money0 < minMoney || money0 > maxMoney)
            {
                // Out-of-range amounts reuse the range text built by InitData as the tip.
                UIBoxPanel.Instance.ShowTip(this.scopeText.text, FlyType.Fly_Down2Up);
                return;
            }
            // Yuan to fen. The float product is rounded, so 30.01 stays 3001 fen even if the
            // product falls just below 3001.
            float fynMoney = money0 * 100;
            int intMoney0 = Mathf.RoundToInt(fynMoney);
            if (LoginDataMode.GetInstance().IsEnouchMoney(intMoney0) == false)
            {
                UIHintPanel.Instance.ShowBox(HintType.Hint_Yes, "金额不足，请及时充值", null, null);
                return;
            }
            payInfo = new PayInfoData();
            payInfo.InitInfoData(1, GroupDataMode.GetInstance().currentGroupInfo.iFriendGroupID
                   , string.Empty, "众信红包", intMoney0, new int[1]);
            payInfo.isFuLi = true;
        }
        else
        {
            UIBoxPanel.Instance.ShowTip("输入的金额数量有误", FlyType.Fly_Down2Up);
            return;
        }
        // The pay-password check comes after the amount check and before the count check, so an
        // invalid amount is reported first.
        if (!LoginDataMode.GetInstance().IsExistPayPassWord())
        {
            UIHintPanel.Instance.Show(HintType.Hint_YesAndNo, "还未设置支付密码,是否去设置", () =>
            {
                Hide();
            }, () =>
            {
                TTUIPageManager.GetInstance().ShowPageByNameAndData("UIChangePassWord", 3);
            }, "取消", "去设置");
            return;
        }
        int count0 = 0;
        int.TryParse(this.countInpt.text, out count0);
        if(count0 <= 0)
        {
            UIBoxPanel.Instance.ShowTip("输入的红包个数有误", FlyType.Fly_Down2Up);
            return;
        }
        // A count above the maximum is lowered silently and written back into the field. A count
        // below minRedCount is rejected.
        if(count0 > maxRedCount)
        {
            count0 = maxRedCount;
            countInpt.text = maxRedCount.ToString();
        }else if(count0 < minRedCount)
        {
                UIBoxPanel.Instance.ShowTip("红包个数不能小于" + minRedCount, FlyType.Fly_Down2Up);
                return;
        }
        // payInfo is never null here, because every path that does not build it returns above.
        payInfo.mine = new int[1];
        payInfo.count = count0;
        TTUIPageManager.GetInstance().ShowPageByNameAndData("UIPayPwdPanel", payInfo);
	}

    public override void Active()
    {
        base.Active();
        ResetButtonPanel();
        InitData();
        // This prompt appears on every activation while no pay password exists. Sending repeats
        // the same check.
        if (!LoginDataMode.GetInstance().IsExistPayPassWord())
        {
            UIHintPanel.Instance.Show(HintType.Hint_YesAndNo, "还未设置支付密码,是否去设置", () =>
            {
                Hide();
            }, () =>
            {
                TTUIPageManager.GetInstance().ShowPageByNameAndData("UIChangePassWord", 3);
            }, "取消", "去设置");
        }
        //添加监听
        EventMgr.Instance.AttachListener(EventConst.Update_FuLiConfig, new EventDispatcherNode.EventListenerDele(UpdateFuLiConfig), 0, false);
    }

    //福利包配置更新
    private bool UpdateFuLiConfig(EventData data)
    {
        // A config update reloads the limits and refreshes the texts.
        InitData();
        return false;
    }

    public void InitData()
    {
        TTUIPageManager.GetInstance().ClosePage("UIDigitKeyboard");
        int localId = LoginDataMode.GetInstance().mLoginResponse.userId;
        string getUrl = AppConst.GetGroupWelfare(localId);
        Debuger.LogError("请求群主福利包配置>>>");
        // The server gives amounts in fen, and they are divided by 100, so an amount_min of 3000
        // becomes a 30 yuan minimum. A reply without "data" keeps the current limits but still
        // refreshes the range texts and focuses the count input.
        TTUIRoot.Instance.StartCoroutine(CommonTool.RequestWWW(getUrl, (WWW www)=> 
        {
            Debug.Log("请求群主福利包配置 返回>>" + www.text.Trim());
            JsonData jdReply = JsonMapper.ToObject(www.text);
            if (jdReply.Keys.Contains("data"))
            {
                JsonData jdData = jdReply["data"];
                float maxMoney0 = 0;
                float minMoney0 = 0;
                int maxCount = 0;
                float.TryParse(jdData["amount_min"].ToString(), out minMoney0);
                float.TryParse(jdData["amount"].ToString(), out maxMoney0);
                int.TryParse(jdData["num"].ToString(), out maxCount);
                this.maxRedCount = maxCount;
                this.maxMoney = maxMoney0 / 100.0f;
                this.minMoney = minMoney0 / 100.0f;
            }
            this.scopeText.text = string.Format("红包发布范围{0}-{1}元", this.minMoney, this.maxMoney);
            this.countInpt.ActivateInputField();
            countTipText.text = string.Format("红包数量{0}-{1}个", this.minRedCount, this.maxRedCount);
        }));
    }

    //清空按钮
    private void ResetButtonPanel()
    {
        // Clearing the fields also runs their change handlers, and those leave empty text empty.
        // The preview is reset here directly.
        moneyInpt.text = string.Empty;
        countInpt.text = string.Empty;
        this.showMoney.text = "<size=60>￥</size>" + "0.00";
    }

    /// <summary>
    /// 返回按钮
    /// </summary>
    private void OnClickBtnBack()
    {
        Hide();
    }

    /// <summary>
    /// 重写隐藏接口
    /// </summary>
    public override void Hide()
    {
        // The inputs are reset, the keyboard closed and the listener detached before the base page
        // hides.
        this.ResetButtonPanel();
        TTUIPageManager.GetInstance().ClosePage("UIDigitKeyboard");
        EventMgr.Instance.DetachListener(EventConst.Update_FuLiConfig, new EventDispatcherNode.EventListenerDele(UpdateFuLiConfig));
        base.Hide();
    }
}
