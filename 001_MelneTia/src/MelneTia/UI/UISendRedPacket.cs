/*
 * Drives a page for sending a red packet in the current group: the user types an amount in yuan
 * and picks mines, either one number in the mode whose payment count is 7 (first toggle) or
 * several toggles in the mode whose count is 9. The send button validates all of this and opens
 * the payment password page with a PayInfoData. Awake wires the widgets once through InitComment.
 * Active and Hide both call ResetButtonPanel so the form starts empty, and Active also reloads the
 * amount limits from the current group info. Text and toggle listeners tidy input as it changes,
 * and selectMineDic with selectMineList keep the picked mines between toggle events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Framework;
using UnityEngine;
using UnityEngine.UI;

namespace MelneTia.UI
{
    public class UISendRedPacket : TTUIPage
    {
        #region 基础生命周期函数
        // 构造函数：界面类型、界面模式、碰撞方式、移动方式
        public UISendRedPacket() : base(UIType.Fixed, UIMode.DoNothing, UICollider.Normal, UIMove.None)
        {
            //参数传递给TTUIPage的构造函数，只需要设置预制体路径名就可

            minMoney = 30;
            maxMoney = 500;
            // Upper bound on picked mine toggles in the 9 mode; OnChangeMineSelectTogs refuses
            // more, and OnClickSendMoney rejects more.
            maxMine = 6;
            // Key and value are both the toggle index, so the dictionary works as a set of picked
            // mines.
            selectMineDic = new Dictionary<int, int>();
            selectMineList = new List<int>();
            pianYi = 1500;

            uiPath = "GameCentre.UISendRedPacket.prefab";
        }

        //函数      ：Awake 初始化
        public override void Awake(GameObject go)
        {
            base.Awake(go);
            // InitComment must run before Active or Hide, because ResetButtonPanel reads the
            // widget fields it fills.
            InitComment();
        }
        //函数      ：Active 激活窗口 Show会调用此方法
        public override void Active()
        {
            base.Active();

            // Setting toggles and mine toggles here fires their listeners, but selectMineDic is
            // already cleared inside ResetButtonPanel, so no stale mine text comes back.
            ResetButtonPanel();
            for (int i = 0; i < toggles.Length; i++)
            {
                if (i == 0)
                {
                    toggles[i].isOn = true;
                }
                else
                {
                    toggles[i].isOn = false;
                }
            }


            minMoney = 30;
            maxMoney = 500;

            // The group values are divided by 100, the reverse of the yuan-to-fen conversion in
            // OnClickSendMoney.
            GroupPlayInfo curInfo = GroupDataMode.GetInstance().GetCurrentGroupPlayInfo();
            if (curInfo != null)
            {
                minMoney = curInfo.bag_min / 100;
                maxMoney = curInfo.bag_max / 100;

            }

            // This same text is reused as the tip when a sent amount falls outside the range.
            scopeText.text = string.Format("红包发布范围{0}-{1}元",minMoney,maxMoney);


            moneyInpt.ActivateInputField();


            // The first callback hides this page and the second opens the password page with data
            // 3; sending is checked again in OnClickSendMoney.
            if (LoginDataMode.GetInstance().IsExistPayPassWord() == false)
            {
                UIHintPanel.Instance.Show(HintType.Hint_YesAndNo, "还未设置支付密码,是否去设置", () =>
                {
                    Hide();
                }, () =>
                {
                    TTUIPageManager.GetInstance().ShowPageByNameAndData("UIChangePassWord", 3);
                }, "取消", "去设置");
            }

        }
        public override void Hide()
        {
            ResetButtonPanel();
            digitType = InputDigitType.None;
            // Closing the keyboard here keeps it from staying open over other pages once this one
            // is gone.
            TTUIPageManager.GetInstance().ClosePage("UIDigitKeyboard");
            base.Hide();
        }
        #endregion

        #region 参数
        public Button BtnBack;

        #region RedBag7Panel
        public Toggle[] toggles;
        public InputField moneyInpt;
        public InputField mine7Input;
        public InputField mine9Input;
        public Text showMoney;
        public Text scopeText;
        public Button BtnSend;
        public float minMoney;
        public float maxMoney;
        public int maxMine;
        public Button BtnMoneyInpt;
        public Button BtnMine7Input;

        public Text Red7beishuText;
        public Text Red9beishuText;
        #endregion

        #region RedBag9Panel
        public GameObject Red7Panel;
        public GameObject Red9Panel;

        public Toggle[] mineSelectTogs;
        Dictionary<int, int> selectMineDic;
        List<int> selectMineList;


        #endregion
        public enum InputDigitType
        {
            None,
            Money,
            Mine
        }
        /// <summary>
        /// Records which field the digit keyboard was last opened for; Hide resets it to None.
        /// </summary>
        public InputDigitType digitType;
        #endregion
        #region 私有属性

        float pianYi;
        #endregion
        private void InitComment()
        {
            BtnBack = Util.Get("Button", gameObject, "Bg/TopPanel/BtnBack") as Button;
            BtnBack.onClick.AddListener(() =>
            {
                OnClickBtnBack();
            });
            
            Transform togParent = Util.Get("Transform", gameObject, "Bg/ContentPanel/CountInput/ToggeGroup").transform;
            toggles = new Toggle[togParent.childCount];
            for (int i = 0; i < togParent.childCount; i++)
            {
                // Children must be named Toggle0 up to childCount-1, or Find returns null. The
                // copy into index makes each listener keep its own value, since a lambda that
                // captured i would see the final count.
                toggles[i] = togParent.Find("Toggle" + i).GetComponent<Toggle>();
                if (i == 0)
                {
                    toggles[i].isOn = true;
                }
                else
                {
                    toggles[i].isOn = false;
                }
                int index = i;
                toggles[i].onValueChanged.AddListener((x) =>
                {
                    OnChangeToggle(x, index);
                });
            }
            moneyInpt = Util.Get("InputField", gameObject, "Bg/ContentPanel/MoneyInput/InputField") as InputField;

            // The optional redLine child is hidden on each input that has one.
            if (moneyInpt.transform.Find("redLine") != null)
            {
                moneyInpt.transform.Find("redLine").gameObject.SetActive(false);
            }

            Red7Panel = Util.Get("Transform", gameObject, "Bg/ContentPanel/Red7Panel").gameObject;
            Red9Panel = Util.Get("Transform", gameObject, "Bg/ContentPanel/Red9Panel").gameObject;
            Red7beishuText = Util.Get("Text", Red7Panel, "beishuText") as Text;
            Red9beishuText = Util.Get("Text", Red9Panel, "beishuText") as Text;

            mine7Input = Util.Get("InputField", gameObject, "Bg/ContentPanel/Red7Panel/MineInput/InputField") as InputField;

            if (mine7Input.transform.Find("redLine") != null)
            {
                mine7Input.transform.Find("redLine").gameObject.SetActive(false);
            }
            mine7Input.onValueChanged.AddListener((str) =>
            {
                OnChangeMineInput(str);
            });
            mine9Input = Util.Get("InputField", gameObject, "Bg/ContentPanel/Red9Panel/MineInput/InputField") as InputField;

            if (mine9Input.transform.Find("redLine") != null)
            {
                mine9Input.transform.Find("redLine").gameObject.SetActive(false);
            }
            BtnMine7Input = Util.Get("Button", gameObject, "Bg/ContentPanel/Red7Panel/MineInput/BtnMineInput") as Button;
            BtnMine7Input.onClick.AddListener(() =>
            {
                OnClickBtnMineInput();
            });
            BtnMoneyInpt = Util.Get("Button", gameObject, "Bg/ContentPanel/MoneyInput/BtnMoneyInpt") as Button;
            BtnMoneyInpt.onClick.AddListener(()=>
            {
                OnClickBtnMoneyInpt();
            });

            Transform mineSelectParent = Util.Get("Transform", gameObject, "Bg/ContentPanel/Red9Panel/MineGroup").transform;
            int togCount = mineSelectParent.childCount;
            mineSelectTogs = new Toggle[togCount];
            for (int i = 0; i < togCount; i++)
            {
                // Mine toggles must be named tog0 up to childCount-1; the index copy serves the
                // same purpose as for the mode toggles.
                mineSelectTogs[i] = mineSelectParent.Find("tog" + i).GetComponent<Toggle>();
                mineSelectTogs[i].isOn = false;
                int index = i;
                mineSelectTogs[i].onValueChanged.AddListener((x) =>
                {
                    OnChangeMineSelectTogs(x, index);
                });
            }
            
            moneyInpt.onValueChanged.AddListener((str) =>
            {
                OnChangeMoneyInpt(str);
            });
            showMoney = Util.Get("Text", gameObject, "Bg/ContentPanel/showMoney") as Text;
            scopeText = Util.Get("Text", gameObject, "Bg/ContentPanel/MoneyInput/scopeText") as Text;
            BtnSend = Util.Get("Button", gameObject, "Bg/ContentPanel/BtnSend") as Button;
            BtnSend.onClick.AddListener(() =>
            {
                OnClickSendMoney();
            });

        }

        private void OnChangeMineSelectTogs(bool x, int index)
        {

            if (x)
            {
                // When the cap is reached, the toggle is switched back off. That re-enters this
                // method with x false and removes an index that was never added, then returns at
                // the next line.
                if (selectMineDic.Count >= maxMine)
                {
                    mineSelectTogs[index].isOn = false;
                    return;
                }

                selectMineDic[index] = index;
            }
            else
            {
                selectMineDic.Remove(index);
            }
            // The list is rebuilt from the set each time and sorted ascending, so picking 5, then
            // 1, then 3 shows "1,3,5".
            selectMineList.Clear();
            if (selectMineDic.Count <= 0)
            {
                mine9Input.text = string.Empty;
            }
            else
            {
                foreach(int mi in selectMineDic.Values)
                {
                    selectMineList.Add(mi);
                }
                selectMineList.Sort((a,b)=>
                {
                    return a - b;
                });
                int curNum = selectMineList.Count;
                string str = string.Empty;
                for (int i = 0; i < curNum; i++)
                {
                    str += selectMineList[i].ToString();
                    if (i < (curNum - 1))
                    {
                        str += ",";
                    }
                }
                mine9Input.text = str;
            }
        }

        private void OnChangeMoneyInpt(string str)
        {
            // Each fix below writes back to moneyInpt, which fires this method again on the
            // cleaned text; that second pass changes nothing, so it does not loop.
            if (str != null && str != string.Empty)
            {
                bool needChange = false;
                if (str.Contains("-"))
                {
                    str = str.Replace("-", string.Empty);
                    needChange = true;
                }

                string[] strs = str.Split('.');
                // Only one character is dropped per pass: typing "12.345" gives a fraction of
                // length 3, so the text becomes "12.34".
                if (strs.Length == 2 && strs[1].Length > 2)
                {
                    str = str.Substring(0, str.Length - 1);
                    needChange = true;
                }

                float count = -1;
                float.TryParse(str, out count);
                // With maxMoney 500, typing "600" parses to 600 and is replaced by "500";
                // unparsable text leaves count at 0.
                if (count >= maxMoney)
                {
                    str = maxMoney.ToString();
                    needChange = true;
                }

                if (needChange)
                {
                    moneyInpt.text = str;
                }

                float.TryParse(str, out count);
                // The preview shows two decimals, so "12.3" displays as 12.30.
                showMoney.text = "<size=60>￥</size>" + count.ToString("f2");
            } 
            else
            {
                showMoney.text = "<size=60>￥</size>0.00";
            }
        }

        private void OnClickBtnMineInput()
        {
            digitType = InputDigitType.Mine;
            // The mine keyboard is always opened for mine7Input; the 9 mode fills its field from
            // the toggles instead.
            TTUIPageManager.GetInstance().ShowPageByNameAndData("UIDigitKeyboard", mine7Input);
        }
        private void OnClickBtnMoneyInpt()
        {
            digitType = InputDigitType.Money;
            TTUIPageManager.GetInstance().ShowPageByNameAndData("UIDigitKeyboard", moneyInpt);
        }
        private void OnChangeToggle(bool isOn, int index)
        {
            // Only the toggle being switched on acts: index 0 is the 7 mode and index 1 the 9
            // mode; the switch-off event is ignored.
            if (isOn)
            {
                if (index == 0)
                {
                    OnChangeRed7Panel();    
                }
                else if (index == 1)
                {
                    OnChangeRed9Panel();
                }
            }
        }

        private void OnChangeMineInput(string str)
        {
            // Writing the cleaned text back fires this listener again, but without "-" the
            // condition is false, so it stops.
            if (str != null && str != string.Empty && str.Contains("-"))
            {
                str = str.Replace("-",string.Empty);
                mine7Input.text = str;
            }
        }

        private void OnChangeRed9Panel()
        {
            TTUIPageManager.GetInstance().ClosePage("UIDigitKeyboard");
        }

        private void OnChangeRed7Panel()
        {
        }
        
        #region 底部固定切换
        public void OnClickSendMoney()
        {
            // Without group info nothing can be sent, and confirming the box hides the page.
            GroupPlayInfo curInfo = GroupDataMode.GetInstance().GetCurrentGroupPlayInfo();
            if (curInfo == null)
            {
                UIHintPanel.Instance.ShowBox(HintType.Hint_Yes, "无法找到场次信息", null,()=> { Hide(); });
                return;
            }


            TTUIPageManager.GetInstance().ClosePage("UIDigitKeyboard");

            PayInfoData payInfo = null;
            float curMoney = -1;       //这个数据永远为实际金额，不会转换成分
            if (float.TryParse(moneyInpt.text, out curMoney))
            {
                // Both bounds are inclusive: with the range 30 to 500, both 30 and 500 are
                // accepted.
                if (curMoney < minMoney || curMoney > maxMoney)
                {
                    UIBoxPanel.Instance.ShowTip(scopeText.text, FlyType.Fly_Down2Up);
                    return;
                }

                // The entered amount is in yuan and the balance check and payment use fen, so
                // 12.34 becomes 1234; rounding keeps a float error just below a whole fen from
                // losing that fen.
                float actMoney = curMoney * 100;
                int price = Mathf.RoundToInt(actMoney);
                if (LoginDataMode.GetInstance().IsEnouchMoney(price))
                {

                    payInfo = new PayInfoData();
                    // The price in fen is passed along with the current group ID; the mine and
                    // count fields are filled in below, depending on the mode.
                    payInfo.InitInfoData(1, GroupDataMode.GetInstance().currentGroupInfo.iFriendGroupID, string.Empty, "众信红包", price, new int[1] { 1 });
                }
                else
                {                 
                    UIHintPanel.Instance.ShowBox(HintType.Hint_Yes, "金额不足，请及时充值", null, null);
                    return;
                }

            }
            else
            {
                UIBoxPanel.Instance.ShowTip("输入的金额数量有误", FlyType.Fly_Down2Up);
                return;
            }

            // The password check runs after the amount and balance checks, so a missing password
            // is reported only for an otherwise valid amount.
            if (LoginDataMode.GetInstance().IsExistPayPassWord()==false)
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

            // The mode is read from the first toggle, since ResetButtonPanel and Active always
            // turn on exactly one.
            if (toggles[0].isOn == true)       //7雷
            {
                int mine = -1;
                if (int.TryParse(mine7Input.text, out mine))
                {
                    // The single mine must parse as an integer from 0 to 10 inclusive.
                    if (mine < 0 || mine > 10)
                    {
                        UIBoxPanel.Instance.ShowTip("输入的雷数有误", FlyType.Fly_Down2Up);
                        return;
                    }
                }
                else
                {
                    UIBoxPanel.Instance.ShowTip("输入的雷数量有误", FlyType.Fly_Down2Up);
                    return;
                }

                if (payInfo != null)
                {
                    payInfo.mine = new int[1] { mine };
                    payInfo.count = 7;

                    TTUIPageManager.GetInstance().ShowPageByNameAndData("UIPayPwdPanel", payInfo);
                }

            }
            else //9雷
            {
                // The 9 mode needs between 2 and maxMine picked toggles; with maxMine 6, this
                // matches the 2-6 in the tip.
                if (selectMineDic.Count <= 1 || selectMineDic.Count > maxMine)
                {
                    UIBoxPanel.Instance.ShowTip("请设置雷数在2-6个", FlyType.Fly_Down2Up);
                    return;
                }

                List<int> selectList = new List<int>();
                foreach(int index in selectMineDic.Values)
                {
                    selectList.Add(index);
                }

                // The indices are sent in ascending order, the same order that mine9Input shows.
                selectList.Sort((a, b) =>
                {
                    return a - b;
                });

                if (payInfo != null)
                {
                    payInfo.mine = selectList.ToArray();
                    payInfo.count = 9;

                    TTUIPageManager.GetInstance().ShowPageByNameAndData("UIPayPwdPanel", payInfo);
                }
            }
        }

        private void ResetButtonPanel()
        {
            moneyInpt.text = string.Empty;
            mine7Input.text = string.Empty;
            mine9Input.text = string.Empty;
            showMoney.text = "<size=60>￥</size>0.00";

            // The set is cleared before the toggles are switched off, so their listeners rebuild
            // an empty mine9Input.
            selectMineDic.Clear();
            selectMineList.Clear();

            for (int i = 0; i < mineSelectTogs.Length; i++)
            {
                mineSelectTogs[i].isOn = false;
            }
            for (int i = 0; i < toggles.Length; i++)
            {
                if (i == 0)
                {
                    toggles[i].isOn = true;
                }
                else
                {
                    toggles[i].isOn = false;
                }
            }
            Red7Panel.SetActive(true);
            Red9Panel.SetActive(false);

            GroupPlayInfo curInfo = GroupDataMode.GetInstance().GetCurrentGroupPlayInfo();
            if (curInfo != null)
            {
                // The 7 mode multiplier is read from key 1 of sevenCompen; if that key is missing,
                // the earlier text stays.
                if (curInfo.sevenCompen.ContainsKey(1))
                {
                    Red7beishuText.text = "游戏倍数:"+ curInfo.sevenCompen[1].mult + "倍";
                }

                string nineMultText = "游戏倍数:";
                Dictionary<int, string> txtList = new Dictionary<int, string>();
                // Only mine counts from 2 to 6 present in nineCompen are listed, giving text such
                // as "游戏倍数:2雷:x倍,3雷:y倍".
                for (int i = 2; i <= 6; i++)
                {
                    if (curInfo.nineCompen.ContainsKey(i))
                    {
                        string str = i + "雷:" + curInfo.nineCompen[i].mult + "倍";
                        txtList.Add(i, str);
                    }
                }

                // If no count from 2 to 6 is found, Red9beishuText keeps whatever it showed
                // before.
                if (txtList.Count > 0)
                {
                    int num = txtList.Count;
                    int index = 0;
                    foreach(string str in txtList.Values)
                    {
                        nineMultText += str;
                        index++;
                        if (index < num)
                        {
                            nineMultText += ",";
                        }
                    }

                    Red9beishuText.text = nineMultText;
                }



            }
        }
        #endregion

        private void OnClickBtnBack()
        { 
            // Going back uses Hide, so the form is reset and the keyboard closed just as on any
            // other close.
            Hide();
        }

    }
}
