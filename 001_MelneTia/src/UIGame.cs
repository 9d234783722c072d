/*
 * Builds the game-centre page, which has a row of game tabs, an image carousel, a game list panel
 * and a scrolling notice ticker. InitComponent looks up every node and template, so Awake must run
 * it before InitData and InitGameShowIcons. Selecting a tab slides an underline and shows only the
 * matching ScrollGame child. The carousel image URLs come from a remote gameshow.txt JSON file.
 * Notices arrive through the ReceiveNotice event while the page is active, are kept in a list of
 * at most five, and are cycled by a DOTween sequence that starts itself again when it completes.
 */
using System.Collections.Generic;
using DG.Tweening;
using Framework;
using MelneTia.UI;
using LitJson;
using R_Tools;
using UnityEngine;
using UnityEngine.UI;

public class UIGame : TTUIPage
{
    /// <summary>
    /// Formatted notice strings. GetNoticInfo caps the list at five, and PlayNotic cycles through
    /// it using noticIndex.
    /// </summary>
    List<string> noticLis = new List<string>();
    /// <summary>
    /// Resting local position of the notice text, captured once. Every ticker move is relative to
    /// its y.
    /// </summary>
    Vector3 noticStarPos;
    /// <summary>
    /// Distance above or below the resting y where the text waits out of view: text height plus 50,
    /// so a 40-high text gives 90.
    /// </summary>
    float offsetY;
    Text notice;
    Transform gameTogLine;
    /// <summary>
    /// Underline start position. Tab i moves the line to this x plus i times the tab width.
    /// </summary>
    public Vector3 lineRsVec;
    ToggleGroup gameToggleGroup;
    /// <summary>
    /// Tab labels. The array length sets how many toggles are created, and tab i shows
    /// ScrollGames[i].
    /// </summary>
    string[] toggleName = { "众信游戏" };
    public Toggle[] gameTypeToggs;
    Transform gametogglePar;

    Transform pagePointContent;
    GameObject pagePointItem;

    GameObject gametogPrefab;

    GameObject ImageItem;
    Transform ImageContent;
    GameObject SubtItem;

    /// <summary>
    /// One entry per GameListPanel child. The children must be named ScrollGame0 up to
    /// ScrollGame{count-1}.
    /// </summary>
    public GameObject[] ScrollGames;
    /// <summary>
    /// The ticker sequence now running. Each PlayNotic call replaces it, and Hide kills it.
    /// </summary>
    Sequence tw;
    int noticIndex;

    public PageView pageView;
    /// <summary>
    /// Full image URLs. The field stays null until the request returns a non-empty "data" array.
    /// </summary>
    public string[] gameShowIcons;

    public UIGame()
       : base(UIType.Normal, UIMode.DoNothing, UICollider.Normal, UIMove.RightToLeft)
    {
        uiPath = "GameCentre.UIGame.prefab";
    }

    public override void Awake(GameObject go)
    {
        base.Awake(go);
        //传入Page皆为空节点
        InitComponent();
        InitData();
        InitGameShowIcons();
    }

    void InitComponent()
    {
        var contentString = "ScrollView/Viewport/";

        // The page dots and the carousel content both sit under the ActivityPanel ScrollView
        // viewport.
        pagePointContent = GetComponeent("Transform", "Bg/ActivityPanel/" + contentString + "PageNum") as Transform;

        pagePointItem = (GetComponeent("Transform", "Bg/Prefab/pagePointItem") as Transform).gameObject;
        // Templates are hidden so that only their clones appear.
        pagePointItem.SetActive(false);

        pageView = GetComponeent("PageView", "Bg/ActivityPanel/ScrollView") as PageView;

        gametogglePar = GetComponeent("Transform", "Bg/ScrollViewToggles/Viewport/Content") as Transform;
        gametogPrefab = (GetComponeent("Transform", "Bg/Prefab/GameToggleItem") as Transform).gameObject;
        gametogPrefab.SetActive(false);

        gameToggleGroup = gametogglePar.GetComponent("ToggleGroup") as ToggleGroup;

        gameTogLine = GetComponeent("Transform", "Bg/ScrollViewToggles/Viewport/line") as Transform;
        gameTogLine.gameObject.SetActive(true);
        // The start position is captured before the toggles are built, because the toggle listener
        // reads lineRsVec.
        lineRsVec = gameTogLine.transform.localPosition;

        ImageContent = GetComponeent("Transform", "Bg/ActivityPanel/" + contentString + "Content") as Transform;
        ImageItem = (GetComponeent("Transform", "Bg/Prefab/ImageItem") as Transform).gameObject;
        ImageItem.SetActive(false);
        SubtItem = (GetComponeent("Transform", "Bg/Prefab/SubtItem") as Transform).gameObject;
        SubtItem.SetActive(false);

        notice = GetComponeent("Text", "Bg/NoticePanel/Text") as Text;
        noticStarPos = notice.transform.localPosition;
        offsetY = notice.rectTransform.rect.height + 50;
        // The text is cleared so that nothing shows until the first notice plays.
        notice.text = string.Empty;

        var gameListPanel = GetComponeent("Transform", "Bg/GameListPanel") as Transform;
        ScrollGames = new GameObject[gameListPanel.childCount];
        for (int n = 0; n < gameListPanel.childCount; n++)
        {
            ScrollGames[n] = gameListPanel.Find("ScrollGame" + n).gameObject;
        }
        // This runs only after ScrollGames is filled, because it reads ScrollGames[0].
        InitScrollGames0();

    }
    /// <summary>
    /// Sets the game index on SubtItem0, SubtItem1 and SubtItem2 in the first game list. Any of
    /// them that is missing is skipped.
    /// </summary>
    public void InitScrollGames0()
    {
        if (ScrollGames != null)
        {
            GameObject game = ScrollGames[0];
            for (int i = 0; i < 3; i++)
            {
                var tran = game.transform.Find("Viewport/Content/SubtItem" + i);
                if (tran != null)
                {
                    if (i == 0)
                    {
                        tran.GetComponent<GameItem>().gameIndex = GameItem.GameIndex_SaoLei;
                    }
                    else if (i == 1)
                    {
                        tran.GetComponent<GameItem>().gameIndex = GameItem.GameIndex_BaiRennn;
                    }
                    else if (i == 2)
                    {
                        tran.GetComponent<GameItem>().gameIndex = GameItem.GameIndex_BaiJiaLe;
                    }
                }

            }
        }
    }


    void InitData()
    {
        noticIndex = 0;
        //初始游戏切换
        InitGameToggleNum();

        if (noticLis.Count > 0)
        {
            PlayNotic();
        }
    }

    void InitGameShowIcons()
    {
        gameShowIcons = null;
        // The same AppConst.gameshowWeb format wraps both this file name and each file name
        // returned in the response.
        var url = string.Format(AppConst.gameshowWeb, "gameshow.txt");
        Debuger.LogError("请求游戏展示轮播图片11>>" + url);
        TTUIRoot.Instance.StartCoroutine(CommonTool.RequestWWW(url, (WWW www) =>
        {
            Debug.Log("请求游戏展示轮播图片>>" + www.text.Trim());
            JsonData data = JsonMapper.ToObject(www.text);
            // The response must be a JSON object with a "data" array. For
            // {"data":["a.png","b.png"]} two URLs are built and Init fills the carousel. If "data"
            // is missing or empty, gameShowIcons stays null and Init is not called.
            if (data.Keys.Contains("data"))
            {
                var dataList = data["data"];
                var countd = dataList.Count;
                if (countd > 0)
                {
                    gameShowIcons = new string[countd];
                    for (int i = 0; i < countd; i++)
                    {
                        gameShowIcons[i] = string.Format(AppConst.gameshowWeb, dataList[i].ToString());
                    }
                    Init();
                }
            }

        }));
    }



    void OnBtnBack()
    {
        Hide();
    }

    void OnClickBtnApply()
    {
    }

    /// <summary>
    /// Only called with a non-empty array. PageView clones ImageItem and pagePointItem into their
    /// containers, and the dot container is then hidden.
    /// </summary>
    void Init()
    {
        if (gameShowIcons.Length > 0)
        {
            pageView.InitCellCountByImageUrl(gameShowIcons, ImageItem, ImageContent, pagePointItem, pagePointContent);
            pagePointContent.gameObject.SetActive(false);
        }
    }

    void InitGameToggleNum()
    {
        gameTypeToggs = new Toggle[toggleName.Length];
        for (int i = 0; i < toggleName.Length; i++)
        {
            //手动锁定变量值传递字段
            var temp = i;
            // Each tab is cloned from the hidden template under the scroll content.
            Toggle temptog = Object.Instantiate<GameObject>(gametogPrefab, gametogglePar).GetComponent("Toggle") as Toggle;
            temptog.gameObject.SetActive(true);
            // Starting off ensures that setting the first toggle on later raises
            // onValueChanged(true).
            temptog.isOn = false;
            temptog.transform.Find("Text").GetComponent<Text>().text = toggleName[i];
            // Both labels get the same text. When the tab is selected only Text is hidden, so
            // Text2 stays visible.
            temptog.transform.Find("Text2").GetComponent<Text>().text = toggleName[i];
            gameTypeToggs[i] = temptog;

            temptog.onValueChanged.AddListener(o =>
            {
                if (o)
                {
                    // Offset equals tab width times tab index. For example, with width 200, tab 2
                    // moves the line to lineRsVec.x + 400 over 0.2 seconds.
                    var distanceX = temptog.transform.GetComponent<RectTransform>().sizeDelta.x * temp;
                    //Toggle IsOn Moving
                    gameTogLine.DOLocalMoveX(lineRsVec.x + distanceX, 0.2f).SetAutoKill();

                    InitGameItemNum(temp);
                    temptog.transform.Find("Text").gameObject.SetActive(false);
                }
                else
                {
                    temptog.transform.Find("Text").gameObject.SetActive(true);
                }
            });
        }
        // Turning this on runs the listener above. It moves the line, shows ScrollGames[0] and
        // hides the others.
        gameTypeToggs[0].isOn = true;
    }

    /// <summary>
    /// Handler for ReceiveNotice. The first notice starts the ticker, since no sequence is running
    /// yet. Later notices are only appended, and the running cycle reaches them. At five, the
    /// oldest is dropped before the new one is added.
    /// </summary>
    public bool GetNoticInfo(EventData data)
    {
        var noticInfo = GetNoticInfo(data.value);
        if (noticLis.Count == 0)
        {
            noticLis.Add(noticInfo);
            PlayNotic();
        }
        else if (noticLis.Count < 5)
        {
            noticLis.Add(noticInfo);
        }
        else if (noticLis.Count == 5)
        {
            //删除第一个 加入最新
            noticLis.RemoveAt(0);
            noticLis.Add(noticInfo);
        }

        return false;
    }

    /// <summary>
    /// Picks the format by runtime type. Any value that is not MoreThunderRemader is cast to
    /// RedPacketRewardNotic. Amounts pass through CommonTool.ShowMoneyFenToYuan, and time is cast
    /// to uint before formatting.
    /// </summary>
    string GetNoticInfo(System.Object value)
    {
        var info = string.Empty;
        var type = value.GetType();
        if (type == typeof(MoreThunderRemader))
        {
            var thunderValue = (MoreThunderRemader)value;
            info = string.Format("恭喜玩家：{0}获得多雷奖励({1}雷:{2}元) {3}", thunderValue.name, thunderValue.thunderNum, CommonTool.ShowMoneyFenToYuan(thunderValue.reward), CommonTool.GetYear_Month_Data_Time((uint)thunderValue.time, true));
        }
        else
        {
            var reWardResult = (RedPacketRewardNotic)value;
            info = string.Format("恭喜玩家：{0} {1}-{2} 中奖，奖励（{3}）{4} {5}", reWardResult.name, CommonTool.ShowMoneyFenToYuan(reWardResult.redPacketMoney), reWardResult.mine, CommonTool.ShowMoneyFenToYuan(reWardResult.specialNum), CommonTool.ShowMoneyFenToYuan(reWardResult.reward), CommonTool.GetYear_Month_Data_Time((uint)reWardResult.time, true));
        }
        return info;
    }

    /// <summary>
    /// Shows one notice per cycle. The text jumps below its rest position, slides up to rest in 0.5
    /// seconds, waits 3 seconds, slides above in 0.5 seconds, then jumps back below. With three
    /// notices and noticIndex at 3, the index wraps to 0.
    /// </summary>
    void PlayNotic()
    {
        if (noticIndex >= noticLis.Count)
        {
            noticIndex = 0;
        }

        tw = DOTween.Sequence();
        notice.text = noticLis[noticIndex];
        tw.Append(notice.transform.DOLocalMoveY(noticStarPos.y - offsetY, 0f));
        tw.Append(notice.transform.DOLocalMoveY(noticStarPos.y, 0.5f));
        tw.Append(notice.transform.DOLocalMoveY(noticStarPos.y + offsetY, 0.5f).SetDelay(3));
        tw.Append(notice.transform.DOLocalMoveY(noticStarPos.y - offsetY, 0f));
        noticIndex++;
        // Chains to the next notice. DOTween does not call OnComplete when Kill is used, so Hide
        // ends the chain.
        tw.OnComplete(() =>
        {
            PlayNotic();
        });
    }

    public override void Active()
    {
        base.Active();

        // Resumes the ticker with the notices kept from before.
        if (noticLis.Count > 0)
        {
            PlayNotic();
        }
        EventMgr.Instance.AttachListener(EventConst.ReceiveNotice, GetNoticInfo, 0, false);

        // Unity raises onValueChanged only on a change, so the listener runs only if the first tab
        // was off.
        gameTypeToggs[0].isOn = true;
    }

    public override void Hide()
    {
        base.Hide();
        // Before any notice has played there is no ticker sequence to kill.
        tw?.Kill();
        EventMgr.Instance.DetachListener(EventConst.ReceiveNotice, GetNoticInfo);
    }

    /// <summary>
    /// Shows only ScrollGames[num]. A num outside the array hides all of them.
    /// </summary>
    void InitGameItemNum(int num)
    {
        for (int i = 0; i < ScrollGames.Length; i++)
        {
            if (i == num)
            {
                ScrollGames[i].SetActive(true);
            }
            else
            {
                ScrollGames[i].SetActive(false);
            }
        }
    }
}
