/*
 * Runs a prize wheel page backed by four web requests, each started as a coroutine on TTUIRoot's
 * instance. Every activation fetches the prize list and rebuilds allInfo keyed by position. It
 * then resets the wheel and requests both the remaining draw count and the draw history. Pressing
 * the wheel disables the button and requests a draw, and the returned prize id selects a rotation
 * target. When the DOTween spin finishes, the result is shown, the count is refreshed and the win
 * is prepended to the local history.
 */
using R_Tools;
using MelneTia.UI;
using System;
using System.Collections.Generic;
using DG.Tweening;
using Framework;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class UILuckDial : TTUIPage
{

    private Button playBtn;

    private Transform prefab;
    private Transform parTran;
    private Transform luckDial;
    private Text remainText;

    /// <summary>
    /// Holds one entry per wheel child in child index order, so index i here lines up with allInfo
    /// key i.
    /// </summary>
    private List<LuckItemInfo> luckItenTra = new List<LuckItemInfo>();

    Dictionary<int, LuckItem> allInfo;

    List<LuckRecordItem> luckRecordItemList = new List<LuckRecordItem>();

    private InfinteMove manager;
    //转盘

    public UILuckDial()
        : base(UIType.Fixed, UIMode.DoNothing, UICollider.None, UIMove.RightToLeft)
    {
        uiPath = "UILuckDial.prefab";
    }

    public override void Awake(GameObject go)
    {
        base.Awake(go);
        InitComment();
    }

    private void InitComment()
    {
        playBtn = GetComponeent("Button", "Bg/Concent/Luck/bg2") as Button;
        playBtn.onClick.AddListener(SendMsg);

        (GetComponeent("Button", "Bg/Top/BtnCancel") as Button).onClick.AddListener(Hide);

        manager = GetComponeent("InfinteMove", "Bg/Concent/ScrollView/Viewport/Content") as InfinteMove;
        prefab = GetComponeent("Transform", "Bg/Concent/ScrollView/Viewport/Item") as Transform;
        parTran = GetComponeent("Transform", "Bg/Concent/ScrollView/Viewport/Content") as Transform;

        luckDial = GetComponeent("Transform", "Bg/Concent/Luck/Bg") as Transform;

        remainText = GetComponeent("Text", "Bg/Concent/RemainText") as Text;

        allInfo = new Dictionary<int, LuckItem>();

        // Expects children named Item0 to Item(n-1) under the wheel path; the loop count comes
        // from childCount, not from the names.
        for (int i = 0; i < luckDial.childCount; i++)
        {
            Transform tran = GetComponeent("Transform", "Bg/Concent/Luck/Bg/Item" + i) as Transform;
            LuckItemInfo luckItem = new LuckItemInfo(tran);
            luckItenTra.Add(luckItem);
        }
    }

    private void SendMsg()
    {
        GetLuckResoult();
        // The button is re-enabled only by GetLuckNum, which runs after a completed spin or on the
        // next activation, so a draw that returns no id leaves the button disabled until then.
        playBtn.interactable = false;
    }

    /// <summary>
    /// Requires allInfo to hold a key for every child index. Segments whose info equals the 谢谢参与
    /// literal get their icon shown, and all others hide it. The wheel rotation is reset to zero
    /// before the count and record requests go out.
    /// </summary>
    public void InitLuckDialData()
    {
        for (int i = 0; i < luckDial.childCount; i++)
        {
            if (allInfo[i].info == "谢谢参与")
            {
                luckItenTra[i].SetValue(true, allInfo[i].info);
            }
            else
            {
                luckItenTra[i].SetValue(false, allInfo[i].info);
            } 
        }
        luckDial.localRotation = Quaternion.Euler(0, 0, 0);

        remainText.text = "剩余抽奖次数：0次";

        playBtn.interactable = false;

        GetLuckDialNum();

        GetLuckDialRecord();
    }

    public override void Active()
    {
        base.Active();
        GetLuckInfos();
    }
    #region 网络
    private void GetLuckDialRecord()
    {
        string tAddress = AppConst.GetLuckdrawRecord(LoginDataMode.GetInstance().mLoginResponse.userId);

        TTUIRoot.Instance.StartCoroutine(CommonTool.RequestWWW(tAddress, (www) =>
        {
            // Cleared when the answer arrives so records don't pile up across activations, even
            // when a second request was sent before the first answered.
            luckRecordItemList.Clear();
            JsonData tJsonData = JsonMapper.ToObject(www.text);
            Debug.Log(www.text);
            // Without a data key, the list has already been cleared but manager is not given it
            // again, so manager keeps whatever it last received.
            if (tJsonData.Keys.Contains("data"))
            {
                JsonData data = tJsonData["data"];
                JsonData list = data["list"];
                for (int i = 0; i < list.Count; i++)
                {
                    LuckRecordItem luckRecordItem = new LuckRecordItem(list[i]["name"].ToString(), list[i]["prize"].ToString());
                    luckRecordItem.userId =  int.Parse(list[i]["userID"].ToString());
                    luckRecordItem.time = list[i]["create_at"].ToString();
                    // int.Parse and float.Parse throw on non-numeric fields, which ends the
                    // callback before InitData runs.
                    luckRecordItem.amount = float.Parse(list[i]["amount"].ToString());
                    luckRecordItem.headUrl = list[i]["headURL"].ToString();
                    luckRecordItemList.Add(luckRecordItem);
                }
                manager.InitData(luckRecordItemList);
            }
        }));
    }
    /// <summary>
    /// 获取转动结果
    /// </summary>
    private void GetLuckResoult()
    {
        ShowPage("UILoading");
        string tAddress = AppConst.GetLuckdrawAddress(LoginDataMode.GetInstance().mLoginResponse.userId);
        Debuger.LogError("url>>" + tAddress);
        TTUIRoot.Instance.StartCoroutine(CommonTool.RequestWWW(tAddress, (www) =>
        {
            JsonData tJsonData = JsonMapper.ToObject(www.text);
            Debug.Log(www.text);
            // msg is read before the data check so that an empty data array can show the server's
            // own message as a tip.
            string mgs = tJsonData["msg"].ToString();
            if (tJsonData.Keys.Contains("data"))
            {
                JsonData data = tJsonData["data"];
                // An empty array means no prize was drawn, and an object with an id starts the
                // spin. Either way, UILoading closes once parsing has succeeded.
                if (data.IsArray && data.Count <= 0)
                {           
                    UIBoxPanel.Instance.ShowTip(mgs, FlyType.Fly_Down2Up);             
                }
                else if (data.Keys.Contains("id"))
                {
                    GetLuckResoult(int.Parse(data["id"].ToString()), data["name"].ToString());

                }
            }
            TTUIPageManager.GetInstance().ClosePage("UILoading");
        }));
    }

    /// <summary>
    /// index is the server prize id and must match a position key in allInfo. The wheel spins over
    /// two seconds to a z angle of 720 minus that entry's endRotateVec. FastBeyond360 lets the
    /// tween pass through full turns instead of taking the shortest path.
    /// </summary>
    private void GetLuckResoult(int index, string info)
    {
        if (allInfo.ContainsKey(index))
        {
            Vector3 endVec = new Vector3(0, 0, (720 - allInfo[index].endRotateVec));
            luckDial.DOLocalRotate(endVec, 2, RotateMode.FastBeyond360).OnComplete(() =>
            {
                ShowResoultInfo(info);
            });
        }
        else
        {
            UIBoxPanel.Instance.ShowTip("发生未知错误！", FlyType.Fly_Down2Up);
        }
    }
    private void ShowResoultInfo(string info)
    {
        SoundManager.Instance.SoundPlay("cash_received_1.mp3",1,false);
        UIHintPanel.Instance.ShowBox(HintType.Hint_Yes, info);
        //提示抽奖成功
        GetLuckDialNum();
        string nameStr = LoginDataMode.GetInstance().mLoginResponse.name;
        LuckRecordItem luckRecordItem = new LuckRecordItem(nameStr, info);
        // The new win goes first in the list, and the whole list is passed to manager.InitData
        // again.
        luckRecordItemList.Insert(0, luckRecordItem);
        manager.InitData(luckRecordItemList);
    }

    /// <summary>
    /// 获取转盘抽奖次数
    /// </summary>
    private void GetLuckDialNum()
    {
        string tAddress = AppConst.GetLuckdrawNum(LoginDataMode.GetInstance().mLoginResponse.userId);
        Debuger.LogError("url>>"+tAddress);
        TTUIRoot.Instance.StartCoroutine(CommonTool.RequestWWW(tAddress, (www) =>
        {
            JsonData tJsonData = JsonMapper.ToObject(www.text);
            Debuger.LogError("抽奖次数>>" +www.text);
            if (tJsonData.Keys.Contains("data"))
            {
                JsonData data = tJsonData["data"];
                GetLuckNum(data["reward_times"].ToString(), data["record_times"].ToString());
            }
        }));
    }


    /// <summary>
    /// 获取转盘配置信息
    /// </summary>
    private void GetLuckInfos()
    {
        string tAddress = AppConst.GetLuckydrawInfoAddress(LoginDataMode.GetInstance().mLoginResponse.userId);
        ShowPage("UILoading");
        TTUIRoot.Instance.StartCoroutine(CommonTool.RequestWWW(tAddress, (www) =>
        {
            Debuger.LogError("www.text>>>" + www.text);
            JsonData tJsonData = JsonMapper.ToObject(www.text);
            if (tJsonData.Keys.Contains("data"))
            {
                JsonData data = tJsonData["data"];
                // With fewer than 10 prizes, the page shows an error box whose confirm action
                // hides the page, and allInfo is left unchanged.
                int count = data.Count;
                
                TTUIPageManager.GetInstance().ClosePage("UILoading");
                if (count < 10)
                {
                    UIHintPanel.Instance.ShowBox(HintType.Hint_Yes, "奖品信息有误",null, ()=> {   
                        Hide();
                    });
                    return;
                }
                allInfo.Clear();
                // Each prize gets an evenly spaced negative angle: with 10 prizes degree is 36, so
                // prize 3 passes -108 to the LuckItem constructor.
                float degree = 360f / count;
                for (int i = 0; i < count; i++)
                {
                    JsonData prize = data[i];
                    LuckItem luckItem = new LuckItem(degree*i*-1, prize["name"].ToString());
                    luckItem.amount = float.Parse(prize["amount"].ToString());
                    luckItem.rate = int.Parse(prize["rate"].ToString());
                    luckItem.angle = int.Parse(prize["angle"].ToString());
                    allInfo.Add(i, luckItem);
                }
                InitLuckDialData();
            }
            else
            {
                TTUIPageManager.GetInstance().ClosePage("UILoading");
                UIHintPanel.Instance.ShowBox(HintType.Hint_Yes, "奖品信息有误", null, () => {
                    Hide();
                });
            }
        }));
    }

    /// <summary>
    /// 取得转盘抽奖次数
    /// </summary>
    private void GetLuckNum(string remianNum,string recordNum)
    {
        int remain = int.Parse(remianNum);
        remainText.text = "剩余抽奖次数：" + remain + "次";

        // Zero or negative remaining draws disable the wheel, and any positive count enables it.
        // int.Parse throws on a non-integer string.
        if (remain <= 0)
        {
            playBtn.interactable = false;
        }
        else
        {
            playBtn.interactable = true;
        }
    }
    #endregion

    public override void Hide()
    {
        base.Hide();
    }

}
