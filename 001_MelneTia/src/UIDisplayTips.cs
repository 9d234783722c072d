/*
 * Shows one pop-up tip page whose behaviour is chosen by the exact text it displays. Active writes
 * the page Data into tipsTx1, then compares that text with entries of TPS_code to decide between
 * hiding at once, starting the countdown with two buttons, or showing the cancel button. The sure
 * and cancel handlers repeat the same text comparisons to pick an action, then hide the page. Hide
 * resets the buttons to the single-button layout.
 */
using UnityEngine;
using MelneTia.UI;
using UnityEngine.UI;
using Framework;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;


public class UIDisplayTips : TTUIPage
{
    public Image tipBj;
    public Button closeBt;

    public Button sureBt;
    public Button cancelBt;

    /// <summary>
    /// Static and overwritten by each GetComponentAll call, so every text comparison reads the
    /// label of the most recently awakened page.
    /// </summary>
    public static Text tipsTx1 = null;
 
    public static UIDisplayTips instance;
  
    
    public static event Action OnClickClose;

    public UIDisplayTips()
        : base(UIType.PopUp, UIMode.DoNothing, UICollider.Normal, UIMove.None)
    {
        uiPath = "Hot.UIDisplayTips.prefab";
    }
    /// <summary>
    /// Components are looked up before instance is assigned, because the handlers read tipsTx1 and
    /// the buttons.
    /// </summary>
    public override void Awake(GameObject go)
    {
        base.Awake(go);
        GetComponentAll(go);
        instance = this;
    }

    public void GetComponentAll(GameObject go)
    {
        closeBt = Util.Get("Button", go, "BtnClose") as Button;
        closeBt.onClick.AddListener(OnCanCel);

        sureBt = Util.Get("Button", go, "BtnSure") as Button;
        sureBt.onClick.AddListener(sureClick);
        cancelBt = Util.Get("Button", go, "BtnCance") as Button;
        cancelBt.onClick.AddListener(OnCanCel);
        tipBj = go.GetComponent<Image>();
        tipsTx1 = Util.Get("Text", go, "tipText") as Text;
        waitTime = Util.Get("Text", go, "waitTime") as Text;
    }



    /// <summary>
    /// Close and cancel share this handler. For the text at TPS_code[21] it first records a
    /// refusal. For TPS_code[34] it hides every active page, clears GameDate.isLoginOnOther and
    /// shows UILogin. The tip itself hides in every case.
    /// </summary>
    public void OnCanCel()
    {
        
        if (tipsTx1.text == TPS_code[21])
        {
            NotAgree();
        }
        var pages = TTUIPageManager.GetInstance().GetAllPages();
      
        if(tipsTx1.text== TPS_code[34])//顶号
        {
            foreach(var p in pages.Values)
            {
                if(p.isActive())
                {
                    p.Hide();
                }
            }
            GameDate.isLoginOnOther=false;
            TTUIPageManager.GetInstance().ShowPage("UILogin");

        }
        
        Hide();
    }

   public override void Hide()
    {
        base.Hide();
        ResetPanelBtnPos();
    }
    /// <summary>
    /// Order matters: the page is brought to the front, then the text is set from Data before any
    /// comparison reads it. The checks are independent ifs, so codes 9 to 11 hide the page straight
    /// away, while the countdown and the two-button layout are applied only for their listed codes.
    /// </summary>
    public override void Active()
    {
        base.Active();
        
        SetAsLast();
        TipsText(Data as string);
        waitTime.gameObject.SetActive(false);
        string tx = tipsTx1.text;
        if (tx==TPS_code[9]|| tx == TPS_code[10 ]|| tx == TPS_code[11])
        {
            Hide();
        }
        //需要同意
        if (tx == TPS_code[21])
        {
            DissDesk();
        }
        if (tx == TPS_code[17]|| tx == TPS_code[30] ||tx == TPS_code[31]||tx == TPS_code[34])
        {
            OPEN();
        }
        if (tx == TPS_code[25] || tx == TPS_code[26])
        {
            ResetPanelBtnPos();
        }
    }

  
    public void TipsText(string tex)
    {
        tipsTx1.text = tex;
    }


    //打开左下角按钮
    public void OPEN()
    {
       
        cancelBt.gameObject.SetActive(true);

        sureBt.transform.localPosition = SureRightPos;

    }
    /// <summary>
    /// The chain below is else-if, so only the first matching branch runs. Hide then runs for every
    /// text, even after Application.Quit has been requested.
    /// </summary>
    public void sureClick()
    {
        string tx1 = tipsTx1.text;
        if (tx1 == TPS_code[33])
        {
            Application.Quit();
        }
        if (tx1 == TPS_code[34])
        {
            GameDate.isLoginOnOther = false;
        }
        if (tx1 == TPS_code[17] || tx1 == TPS_code[18])
        {
            Application.Quit();
        }
        else if (tx1 == TPS_code[19] || tx1 == TPS_code[20] || tx1 == TPS_code[32])
        {
            CoinLimit();
        }
        else if (tx1 == TPS_code[28])
        {
            Hide();
        }
        else if (tx1 == TPS_code[21])
        {
            AgreeDeskDiss();
        }
        else if (tx1 == TPS_code[29])//网络连接不到
        {
            TTUIPageManager.GetInstance().ShowPage("UILoading");
        }
        else if(tx1== TPS_code[30])
        {
            
        }
        else if (tx1 == TPS_code[31])
        {
          
        }
        Hide();

        // This text is compared against a fixed literal rather than a TPS_code entry, and the
        // check runs after Hide.
        if (tx1 == "网络链接超时")
        {
            Application.Quit();
        }

    }
    public void SetAsLast()
    {
        (transform as RectTransform).SetAsLastSibling();
    }

    /// <summary>
    /// Hides every active page except the one keyed UILogin, and leaves UILogin itself untouched.
    /// </summary>
    public static void GetAndClose()
    {
        
        var pages = TTUIPageManager.GetInstance().GetAllPages();
        foreach(var p in pages)
        {
            if(p.Key!="UILogin")
            {
                if(p.Value.isActive())
                    p.Value.Hide();
            }
        }
    }
    //只是关闭选择按键
    public void JustCloseBtn()
    {
        sureBt.gameObject.SetActive(false);
        cancelBt.gameObject.SetActive(false);
    }
    //不同意解散
    public void NotAgree()
    {
        // Stops the countdown, resets LeftTime to 120 and disables it, then stores false in the
        // static IsAgreeOrNot. AgreeDeskDiss does the same but stores true.
        IsShowTime = false;
        if (LeftTime.instance != null)
        {
            LeftTime.instance.myTime = 120;
           
        }
        LeftTime.instance.enabled = false;
        IsAgreeOrNot = false;
    }


#region 提示code数据

    /// <summary>
    /// Built on first access and cached in tPS_code, so later config changes are not picked up.
    /// Reading a key that the config lacks throws KeyNotFoundException.
    /// </summary>
    public static Dictionary<int, string> TPS_code
    {
       
        get
        {
            if (tPS_code == null)
            {
                tPS_code = new Dictionary<int, string>();
                tPS_code = GetTipsCode();
            }
            return tPS_code;
        }
    
    }
    static Dictionary<int, string> tPS_code;

    public static Dictionary<int, string> GetTipsCode()
    {
        
        Dictionary<int, string> tpps = new Dictionary<int, string>();
        // ConfigManager.GetTipsCode is called once for the keys and again for each key to read its
        // erorrCode string.
        foreach (var key in ConfigManager.GetTipsCode().Keys)
        {
            tpps.Add(key, ConfigManager.GetTipsCode()[key].erorrCode);
        }
        return tpps;
    }
    public bool IsShowTime = false;
    public Text waitTime ;
    public static bool IsNeedToDo = false;
    public static bool IsAgreeOrNot = false;
    //解散房间
    public void DissDesk()
    {
        // Switches to the two-button countdown layout: waitTime is shown, sure moves right, cancel
        // appears and LeftTime starts running.
        waitTime.gameObject.SetActive(true);
      
        sureBt.transform.localPosition = SureRightPos;
        
        cancelBt.gameObject.SetActive(true);
        LeftTime.instance.enabled = true;
        IsShowTime = true;
    }
    public Vector3 SureMidPos= new Vector3(2, -148, 1);
    /// <summary>
    /// Sure sits here whenever cancel is also visible; ResetPanelBtnPos moves it to (-7, -148, 0)
    /// when cancel is hidden.
    /// </summary>
    public Vector3 SureRightPos = new Vector3(232, -148, 1);
    //同意解散房间
    public void AgreeDeskDiss()
    {
        IsShowTime = false;
        if (LeftTime.instance != null)
        {
            LeftTime.instance.myTime = 120;
          
        }
        LeftTime.instance.enabled = false;

        IsAgreeOrNot = true;
    }    
    //金币限制
    public void CoinLimit()
    {
    }
    public void NotNetWork()
    {

        // Unlike GetAndClose, this toggles GameObjects by page name without calling Hide: UILogin
        // is switched on and every other page off.
        var pages = TTUIPageManager.GetInstance().GetAllPages();
        foreach(var p in pages.Values)
        {
            if(p.name!="UILogin")
            {
                p.gameObject.SetActive(false);
            }
            else
            {
                p.gameObject.SetActive(true);
            }
        }
    }


    public void ResetPanelBtnPos()
    {
        // Called from Hide, so each time the page hides it is left without the cancel button until
        // Active or OPEN shows it again.
        sureBt.transform.localPosition = new Vector3(-7, -148, 0);
        cancelBt.gameObject.SetActive(false);
    }
    #endregion
}
