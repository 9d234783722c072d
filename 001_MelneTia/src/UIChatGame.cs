/*
 * Runs a group chat page. Awake binds the prefab controls once through path lookups. Each Active
 * then resets the bottom input bar, fills the message list from ChatGameDataMode, starts the
 * notice ticker and subscribes to the chat and red-packet events, and Hide undoes all of this
 * before calling base.Hide. Incoming events refresh the visible ChatGameCell rows through
 * infinitymgr, and a red-packet result picks either a cash sound or a timed bomb effect. Button
 * clicks go through ButtonClick, which dispatches on the clicked GameObject's name, and the bottom
 * bar's rest position, captured in Awake, is the reference for every raise, lower and reset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MelneTia.UI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using TMPro;
using R_Tools;
using Framework;
/// <summary>
/// The control fields below are filled by InitComment during Awake, so they are null until Awake
/// has run.
/// </summary>
public class UIChatGame : TTUIPage
{
    private Button BtnMenu;

    public Button BtnBack;

    public Text gameName;
    //聊天光标 底部菜单
    public Vector3 BottomInfoPos;
    //光标 +
    public Transform BottomInfo;

    public Button BtnYuYin;
    public Button BtnBiaoQing;
    public Button BtnKeyboard;

    public Button BtnExtra;
    public Button BtnSend;

    public Button BtnSpace;
    //表情面板
    public Transform BiaoQingPanel;
    //表情解析模块
    public FacePageView mFacePageView;
    //额外扩展面板
    public Transform ExtraPanel;

    public Button BtnRedPkFuLi;
    public Button BtnRedPk;
    public Button BtnBalance;
    public Button BtnZhuan;
    public Button BtnKefu;

    public TMP_InputField TextInputField;
    /// <summary>
    /// Holds the input text from the previous change event; the change listener compares the new
    /// length with this to tell a deletion from typing.
    /// </summary>
    private string inputOldText = string.Empty;

    public GameObject EffectPanel;
    public GameObject BombEffect;


    public RectTransform BroadCastPanel;
    public Text broadText;
    /// <summary>
    /// Resting local position of the notice text; MoveBroadText computes both ends of the scroll
    /// from it.
    /// </summary>
    public Vector3 broadTextPos;
    /// <summary>
    /// Only one scroll tween may drive broadText, so every restart kills the previous one first.
    /// </summary>
    public Tweener broadTween=null;//公告文字滚动动画
    /// <summary>
    /// Pending timer that hides the bomb effect; ShowBombEffect replaces it on each call.
    /// </summary>
    private Tween bombTween = null;

    [HideInInspector]
    public Dictionary<string, string> sendFaceDic = new Dictionary<string, string>();

    /// <summary>
    /// Row list for the chat; the event handlers look up visible rows in it by message id.
    /// </summary>
    public ChatGameInfinityList infinitymgr;

    public UIChatGame()
		: base(UIType.Fixed, UIMode.DoNothing, UICollider.Normal,UIMove.None)
    {
        // Prefab name the base page uses to load this page's object.
        uiPath = "GameCentre.UIChatGame.prefab";
    }

    public override void Awake(GameObject go)
    {
        base.Awake(go);

        InitComment();
    }

    private void InitComment()
    {
        // Each lookup path must match the prefab hierarchy exactly, or the cast yields null and
        // the first use of that field throws.
        BtnMenu = Util.Get("Button", this.gameObject, "Bg/TopPanel/BtnMenu") as Button;
        BtnMenu.onClick.AddListener(delegate ()
        {
            OnBtnMenu();
        });

        BtnBack = Util.Get("Button", this.gameObject, "Bg/TopPanel/BtnBack") as Button;
        BtnBack.onClick.AddListener(delegate ()
        {
            OnBtnBack();
        });

        gameName = Util.Get("Text", this.gameObject, "Bg/TopPanel/gameName") as Text;


        BroadCastPanel = Util.Get("RectTransform", gameObject, "Bg/BroadCastPanel") as RectTransform;
        broadText = Util.Get("Text", gameObject, "Bg/BroadCastPanel/maskImg/broadText") as Text;
        broadText.text = string.Empty;
        // Must be read before any tween moves the text, because it is the anchor for every later
        // scroll.
        broadTextPos = broadText.transform.localPosition;

        //滚动版
        Transform listT= Util.Get("Transform", gameObject, "Bg/ContentPanel/List") as Transform;
        infinitymgr=listT.GetComponent<ChatGameInfinityList>();




        BottomInfo = Util.Get("Transform", this.gameObject, "Bg/BottomInfo") as Transform;
        // Read before any raise or lower, so it records the true resting height of the bar.
        BottomInfoPos = BottomInfo.localPosition;

        BtnYuYin = Util.Get("Button", this.gameObject, "Bg/BottomInfo/BtnYuYin") as Button;
        BtnBiaoQing = Util.Get("Button", this.gameObject, "Bg/BottomInfo/BtnBiaoQing") as Button;
        BtnKeyboard = Util.Get("Button", this.gameObject, "Bg/BottomInfo/BtnKeyboard") as Button;
        BtnExtra = Util.Get("Button", this.gameObject, "Bg/BottomInfo/BtnExtra") as Button;
        BtnSend = Util.Get("Button", this.gameObject, "Bg/BottomInfo/BtnSend") as Button;
        BtnSpace = Util.Get("Button", this.gameObject, "Bg/BottomInfo/BtnSpace") as Button;
        // The bar starts with the keyboard and space buttons hidden; OnBtnExtra, MoveUpBottomInfo
        // and ResetButtonPanel switch them later.
        BtnKeyboard.gameObject.SetActive(false);
        BtnSpace.gameObject.SetActive(false);

        EffectPanel = Util.Get("Transform", gameObject, "Bg/EffectPanel").gameObject;
        BombEffect = Util.Get("Transform", gameObject, "Bg/EffectPanel/BombEffect").gameObject;
        // Effects start hidden; only ShowBombEffect turns them on.
        EffectPanel.SetActive(false);
        BombEffect.SetActive(false);

        BiaoQingPanel = Util.Get("Transform", this.gameObject, "Bg/BottomInfo/BiaoQingPanel") as Transform;
        BiaoQingPanel.gameObject.SetActive(false);
        // The face picker sits under BiaoQingPanel, which starts inactive.
        mFacePageView = BiaoQingPanel.Find("ScrollPanel").GetComponent<FacePageView>();

        ExtraPanel = Util.Get("Transform", this.gameObject, "Bg/BottomInfo/ExtraPanel") as Transform;
        TextInputField = Util.Get("TMP_InputField", this.gameObject, "Bg/BottomInfo/TextInputField") as TMP_InputField;

        inputOldText = string.Empty;
        TextInputField.onValueChanged.AddListener(delegate (string str)
        {
            // With empty input the plus button shows and send hides; any text swaps them.
            bool visible = (str == string.Empty || str == null) ? true : false;
            this.BtnExtra.gameObject.SetActive(visible);
            this.BtnSend.gameObject.SetActive(!visible);

            int curLen = str.Length;
            // Runs only on a shrink of a text longer than 8 characters whose previous value held a
            // sprite tag, so a deletion that breaks a tag can remove the rest of it.
            if (inputOldText != string.Empty && curLen < inputOldText.Length && curLen > 8)
            {
                // 是不是包含表情符号
                if (inputOldText.Contains("<sprite="))
                {
                    //这里删除表情符号的原理是从末尾下标开始删除完整表情符号个数。可以想到，只能单个表情的进行删除，没有删除全部的表情符号。
                    string delText = str.Substring(curLen - 5, 5);
                    // Example: old text "hi<sprite=12>" (13 chars), user deletes ">" giving
                    // "hi<sprite=12" (12). The last 5 chars "te=12" split to "te" and "12", so id
                    // is 12, the text to remove "<sprite=12" is 10 long, and the text becomes
                    // "hi".
                    string[] delId = delText.Split('=');
                    int id = -1;
                    if (delId.Length == 2 && int.TryParse(delId[1], out id))
                    {
                        var removeStr = "<sprite=" + id.ToString();
                        // Cuts by the length of the rebuilt tag, so the tag must end exactly at
                        // the end of the text for the cut to land on its start.
                        str = str.Substring(0, curLen - removeStr.Length);
                        inputOldText = str;
                        // If this assignment raises the change event again, the nested call sees
                        // inputOldText already equal to str, so it is not a shrink and nothing
                        // more is removed.
                        TextInputField.text = str;
                    }
                }
            }
            // The caret move is put off to the end of the frame, so it runs after the input field
            // has applied the new text.
            TTUIRoot.Instance.StartCoroutine(MoveTextEnd());
            // Records the current value, which the next change event compares against.
            inputOldText = str;
        });

        BtnRedPkFuLi = Util.Get("Button", this.gameObject, "Bg/BottomInfo/ExtraPanel/BtnRedPkFuLi") as Button;
        BtnRedPk = Util.Get("Button", this.gameObject, "Bg/BottomInfo/ExtraPanel/BtnRedPk") as Button;
        BtnBalance = Util.Get("Button", this.gameObject, "Bg/BottomInfo/ExtraPanel/BtnBalance") as Button;
        BtnZhuan = Util.Get("Button", this.gameObject, "Bg/BottomInfo/ExtraPanel/BtnZhuan") as Button;
        BtnKefu = Util.Get("Button", this.gameObject, "Bg/BottomInfo/ExtraPanel/BtnKefu") as Button;
        // Hidden here; ResetButtonPanel, UpdateGameInfo and OnBtnExtra decide its later visibility
        // from the group master and forbidrob checks.
        BtnRedPkFuLi.gameObject.SetActive(false);

        // All bottom-bar buttons route through ButtonClick, which picks the handler by GameObject
        // name, not by the delegate.
        BtnYuYin.onClick.AddListener(delegate ()
        {
            this.ButtonClick(this.BtnYuYin.gameObject);
        });

        BtnBiaoQing.onClick.AddListener(delegate ()
        {
            this.ButtonClick(this.BtnBiaoQing.gameObject);
        });

        BtnKeyboard.onClick.AddListener(delegate ()
        {
            this.ButtonClick(this.BtnKeyboard.gameObject);
        });

        BtnExtra.onClick.AddListener(delegate ()
        {
            this.ButtonClick(this.BtnExtra.gameObject);
        });

        BtnSend.onClick.AddListener(delegate ()
        {
            this.ButtonClick(this.BtnSend.gameObject);
        });

        BtnSpace.onClick.AddListener(delegate ()
        {
            this.ButtonClick(this.BtnSpace.gameObject);
        });

        BtnRedPkFuLi.onClick.AddListener(delegate ()
        {
            this.ButtonClick(this.BtnRedPkFuLi.gameObject);
        });

        BtnRedPk.onClick.AddListener(delegate ()
        {
            this.ButtonClick(this.BtnRedPk.gameObject);
        });

        BtnBalance.onClick.AddListener(delegate ()
        {
            this.ButtonClick(this.BtnBalance.gameObject);
        });

        BtnZhuan.onClick.AddListener(delegate ()
        {
            this.ButtonClick(this.BtnZhuan.gameObject);
        });

        BtnKefu.onClick.AddListener(delegate ()
        {
            this.ButtonClick(this.BtnKefu.gameObject);
        });

        // Focusing the input raises the bottom bar like opening a keyboard.
        TextInputField.onSelect.AddListener(delegate (string a)
        {
            OnSelectTextInputField();
        });
    }
    


    /// <summary>
    /// Stops any running scroll and clears the text, then restarts the ticker from the current
    /// group's notice; with no current group the ticker stays empty.
    /// </summary>
    private void InitBroadCast()
    {
        if (broadTween != null)
        {
            broadTween.Kill(false);
            broadTween = null;
        }

        broadText.text = string.Empty;

        if (GroupDataMode.GetInstance().currentGroupInfo != null)
        {
            string notice = CommonTool.GetStringByCharArray(GroupDataMode.GetInstance().currentGroupInfo.FriendGroupNotice);
            MoveBroadText(notice);
        }
    }

    /// <summary>
    /// Resizes the text to its preferred width. Text that fits the panel stays still at its rest
    /// position; longer text scrolls right to left and restarts itself on completion, so it loops
    /// until killed.
    /// </summary>
    public void MoveBroadText(string str)
    {
        if (broadTween != null)
        {
            broadTween.Kill(false);
            broadTween = null;
        }

        broadText.text = str;

        float panelWidth = this.BroadCastPanel.rect.width;
        float preWidth = broadText.preferredWidth;

        Vector2 textSize = broadText.transform.GetComponent<RectTransform>().sizeDelta;
        // Width is set to the preferred width so the rect matches the rendered text, which the
        // scroll distance is based on.
        broadText.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(preWidth,textSize.y);

        if (preWidth < panelWidth)
        {
            
            broadText.transform.localPosition = broadTextPos;
        }
        else
        {
            // Example: panel 600 wide, text 900 wide, rest x0. The text starts at x0+660, just
            // past the right edge, and ends at x0-900, fully off the left.
            broadText.transform.localPosition = new Vector3(broadTextPos.x+panelWidth+60, broadTextPos.y, broadTextPos.z);
            float moveToX = broadTextPos.x - preWidth;
            // Duration grows with the text length; for the 600/900 case it is 1500/120 = 12.5 s,
            // covering 1560 units, about 125 units per second.
            float duratime = (preWidth + panelWidth) / 120f;
            Debuger.LogError("duratime:" + duratime + ">>>preWidth:" + preWidth);
            broadTween = CommonTool.DOLocalMoveX(broadText.transform, moveToX, duratime, true, delegate ()
            {
                // Each loop rereads the notice, so a notice changed on the current group shows up
                // on the next pass.
                if (GroupDataMode.GetInstance().currentGroupInfo != null)
                {
                    string notice = CommonTool.GetStringByCharArray(GroupDataMode.GetInstance().currentGroupInfo.FriendGroupNotice);
                    MoveBroadText(notice);
                }
            });
        }
        
    }

    public void HideEffectPanel()
    {
        // Both objects go off together; ShowBombEffect always turns both back on.
        EffectPanel.SetActive(false);
        BombEffect.SetActive(false);
    }

    public void OnSelectTextInputField()
    {
        MoveUpBottomInfo();
    }

    IEnumerator MoveTextEnd()
    {
        // Waiting for end of frame lets the input field finish its own text update before the
        // caret moves.
        yield return new WaitForEndOfFrame();
        TextInputField.MoveTextEnd(false);
    }

    public override void Refresh()
    {
        base.Refresh();
        // Hides the loading page once this page refreshes.
        TTUIPageManager.GetInstance().ClosePageHide("UILoading");
    }

    /// <summary>
    /// 刷新群组信息
    /// </summary>
    public void UpdateGameInfo()
    {
        // Sets the title from the current play info. A forbidrob game gets a red-tagged suffix and
        // the welfare button is hidden; otherwise the button is shown only when the user is the
        // master of currentGroupInfo. A non-master leaves the button's earlier state as it was.
        GroupPlayInfo currenGroupInfo = GroupDataMode.GetInstance().GetCurrentGroupPlayInfo();
        if (currenGroupInfo != null)
        {
            gameName.text = currenGroupInfo.name;
            if (currenGroupInfo.forbidrob == true)
            {
                gameName.text = currenGroupInfo.name + "场次 - <color=#FF0000>禁抢</color>";
                BtnRedPkFuLi.gameObject.SetActive(false);
            }
            else
            {
                int userId = LoginDataMode.GetInstance().mLoginResponse.userId;
                GroupDataMode mode = GroupDataMode.GetInstance();
                if (mode.currentGroupInfo != null && mode.currentGroupInfo.iMasterID == userId)  // 别人的群，但是玩法是自己的时候
                {
                    BtnRedPkFuLi.gameObject.SetActive(true);
                }
            }

        }
    }

    public override void Active()
    {
        base.Active();
        // Order matters: ResetButtonPanel sets the welfare button by master status, and
        // UpdateGameInfo runs after it so a forbidrob game can hide it again.
        ResetButtonPanel(true);
        InitChatContent();
        InitBroadCast();
        UpdateGameInfo();
        // Each listener attached here has a matching DetachListener in Hide with the same handler,
        // so repeated Active/Hide cycles do not stack handlers.
        EventMgr.Instance.AttachListener(EventConst.UIChatGame_UIChatFriend_Notify, EventUIChatFriendNotify, 0, false);
        EventMgr.Instance.AttachListener(EventConst.UIOpenRedPacket_LuckMoney, EventLuckMoney, 1, false);
        EventMgr.Instance.AttachListener(EventConst.UIChatGame_LuckMoney, EventChatGameLuckMoney, 1, false);
        EventMgr.Instance.AttachListener(EventConst.UIChatGame_UpdateRedPacketState, EventUpdateRedPacketState, 1, false);
        EventMgr.Instance.AttachListener(EventConst.UIFreshCrowInfoList, FreshGropdata, 0, false);
    }

    public bool FreshGropdata(EventData data)
    {
        // An iType of 1 only refreshes the title. Any other type shows the new notice in a dialog
        // and restarts the ticker from currentGroupInfo's notice.
        ModifGroupInfoRes res = (ModifGroupInfoRes)data.value;
        if (res.iType == 1)
        {
            UpdateGameInfo();
        }
        else
        {
            string notice = CommonTool.GetStringByCharArray(res.NewGroupNotice);
            UIHintPanel.Instance.ShowTitle(HintType.Hint_Yes, notice, null, null, "", "", "群公告");
            if (GroupDataMode.GetInstance().currentGroupInfo != null)
            {
                string groupNotice = CommonTool.GetStringByCharArray(GroupDataMode.GetInstance().currentGroupInfo.FriendGroupNotice);
                MoveBroadText(groupNotice);
            }
        }
        
        return false;
    }

    /// <summary>
    /// 某个红包要播放点击动画
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    private bool EventUpdateRedPacketState(EventData data)
    {
        LogonSendChatMsgNotify msg = (LogonSendChatMsgNotify)data.value;
        // Only rows currently in the list's active cells are updated; a message that is not among
        // them is ignored.
        ChatGameCell needClickCell = infinitymgr.GetActiveItemCell(CommonTool.GetStringByCharArray(msg.msgId));
        if (needClickCell != null)
        {
            needClickCell.UpdateRedPacketImagState();
        }

        return false;
    }

    /// <summary>
    /// 服务推送的抢红包状态
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    private bool EventChatGameLuckMoney(EventData data)
    {
        {
            LogonGetLuckyMoneyResp msg = (LogonGetLuckyMoneyResp)data.value;

            // A visible row is refreshed and passed to UpdateLastCell.
            ChatGameCell needInfoItem = infinitymgr.GetActiveItemCell(CommonTool.GetStringByCharArray(msg.msgId));
            if (needInfoItem != null)
            {
                needInfoItem.RefreshRenderer();
                infinitymgr.UpdateLastCell(needInfoItem);
            }
            //bug优化::如果是自己发的，由于红包没有来得及刷新。会造成bug
            else
            {
                if (msg.senderID == LoginDataMode.GetInstance().mLoginResponse.userId)
                {
                    // For the user's own packet that has no visible row yet, UpdateLastCell(null)
                    // runs first, then the lookup is retried after 0.15 s.
                    infinitymgr.UpdateLastCell(null);

                    //延迟0.15秒
                    CommonTool.DelayExcuteCallBack(0.15f, delegate ()
                    {
                        Debuger.LogError(">>>");

                        // The retry looks the row up again by the same id; if it is still missing,
                        // nothing more happens.
                        ChatGameCell item = infinitymgr.GetActiveItemCell(CommonTool.GetStringByCharArray(msg.msgId));

                        if (item != null)
                        {
                            item.RefreshRenderer();
                            infinitymgr.UpdateLastCell(item);
                        }

                    });
                }
            }


        }

        return false;
    }

    /// <summary>
    /// 点击打开红包的返回结果也是领取红包的返回结果
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    private bool EventLuckMoney(EventData data)
    {
        LogonGetLuckyMoneyResp msg = (LogonGetLuckyMoneyResp)data.value;

        ChatGameCell needInfoItem = infinitymgr.GetActiveItemCell(CommonTool.GetStringByCharArray(msg.msgId));
        if (needInfoItem != null)
        {
            // The row is refreshed for any result, even when no grab request is pending.
            needInfoItem.RefreshRenderer();
        }


        // Sound and effect play only when the last grab request in ChatGameDataMode had bGet set;
        // otherwise the handler only refreshes the row.
        LogonGetLuckyMoneyReq req = ChatGameDataMode.GetInstance().mLogonGetLuckyMoneyReq;
        if (req != null && req.bGet)
        {
            int userId = LoginDataMode.GetInstance().mLoginResponse.userId;
            // The bomb check applies only when the user has a grab record and is not the sender;
            // any other case plays the cash sound.
            if (msg.userGetRecords.ContainsKey(userId) && userId != msg.senderID)
            {
                int myget = msg.userGetRecords[userId].money;
                // With a count of 7 only mine[0] is checked against the user's amount. Counts
                // other than 7 and 9 play nothing.
                if (msg.count == 7)
                {
                    if (CommonTool.IsBombMoney(msg.mine[0], myget))
                    {
                        ShowBombEffect();
                    }
                    else
                    {
                        SoundManager.Instance.SoundPlay("cash_received_1.mp3", 1f, false);
                    }
                }
                else if (msg.count == 9)
                {
                    // 找雷
                    bool isFindBomd = false;
                    // Scans every record, but only a record whose userId is the current user can
                    // set the flag.
                    foreach (var user in msg.userGetRecords.Values)
                    {
                        for (int i = 0; i < msg.mine.Length; i++)
                        {
                            if (CommonTool.IsBombMoney(msg.mine[i], user.money) && user.userId == userId)
                            {
                                isFindBomd = true;
                            }
                        }
                    }
                    var hitCount = GroupDataMode.GetInstance().GetThunderNum(msg.count, msg.mine, msg.userGetRecords);
                    Debuger.LogError("踩雷个数hitCount>>>" + hitCount);
                    // The bomb shows only when the user's own amount matched a mine and
                    // GetThunderNum reports at least as many hits as there are mines.
                    if (isFindBomd && hitCount >= msg.mine.Length)
                    {
                        ShowBombEffect();
                    }
                    else
                    {
                        SoundManager.Instance.SoundPlay("cash_received_1.mp3", 1f, false);
                    }
                }
            }
            else
            {
                SoundManager.Instance.SoundPlay("cash_received_1.mp3", 1f, false);
            }
        }


        return false;
    }

    /// <summary>
    /// 聊天信息来了
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    private bool EventUIChatFriendNotify(EventData data)
    {
        // The new message is read from ChatGameDataMode.currentChatMsg, not from the event
        // payload, so the data mode must be updated before this event fires.
        LogonSendChatMsgNotify notify = ChatGameDataMode.GetInstance().currentChatMsg;
        infinitymgr.AddOneDataProvider(notify);

        SoundManager.Instance.SoundPlay("message_received.mp3", 1f, false);
        return false;
    }

    public void InitChatContent()
    {
        // Replaces the list contents with the stored messages of the current chat.
        infinitymgr.InitFirstDataProvider(ChatGameDataMode.GetInstance().GetCurrentChatMsgNotifyList());
    }

    private bool EventFaceItem(EventData data)
    {
        // The payload's string form is the face tag, which is appended at the end of the current
        // input.
        string key = data.value.ToString();
        Debug.Log("111收到信息表情>>" + key);
        TextInputField.text = TextInputField.text + key;
        //记录一下，哪些是表情，防止图片被误删除
        sendFaceDic[key] = key;
        return false;
    }

    public void ShowBombEffect()
    {
        EffectPanel.SetActive(true);
        // Turning the effect off then on in the same call makes Unity run OnDisable and OnEnable
        // on it again, so a second bomb restarts it.
        BombEffect.SetActive(false);
        BombEffect.SetActive(true);
        SoundManager.Instance.SoundPlay("bombSound.mp3", 1f, true);


        // The panel closes 2.5 s after the last bomb: a second bomb within that time cancels the
        // first timer.
        if (bombTween != null)
        {
            bombTween.Kill(false);
        }
        // The stored tween lets the next call cancel this timer before starting its own.
        bombTween = CommonTool.DelayExcuteCallBack(2.5f, delegate ()
        {
            HideEffectPanel();
        });
    }

    public override void Hide()
    {
        // Resets the bar and clears the input before leaving, so the next Active starts clean.
        ResetButtonPanel(true);
        HideEffectPanel();
        //恢复聊天list
        GroupDataMode.GetInstance().ClearCurrentCrowdData();

        // Detaches exactly the handlers attached in Active.
        EventMgr.Instance.DetachListener(EventConst.UIChatGame_UIChatFriend_Notify, EventUIChatFriendNotify);
        EventMgr.Instance.DetachListener(EventConst.UIOpenRedPacket_LuckMoney, EventLuckMoney);
        EventMgr.Instance.DetachListener(EventConst.UIChatGame_LuckMoney, EventChatGameLuckMoney);
        EventMgr.Instance.DetachListener(EventConst.UIChatGame_UpdateRedPacketState, EventUpdateRedPacketState);
        EventMgr.Instance.DetachListener(EventConst.UIFreshCrowInfoList, FreshGropdata);

        // Hides the UIGameCircle page together with this one.
        TTUIPageManager.GetInstance().ClosePageHide("UIGameCircle");

        // The ticker re-arms itself on completion, so it must be killed here or it would keep
        // running while the page is hidden.
        if (broadTween != null)
        {
            broadTween.Kill(false);
            broadTween = null;
        }
        broadText.text = string.Empty;

        base.Hide();
    }



    public void ButtonClick(GameObject click)
    {
        Debuger.Log("click name:" + click.name);
        // Dispatch relies on the GameObject names in the prefab; renaming a button object there
        // silently drops its action.
        switch (click.name)
        {
            // BtnBack has its own listener calling OnBtnBack, so this case does nothing.
            case "BtnBack":
                break;
            case "BtnYuYin":
                OnBtnYuYin();
                break;
            case "BtnBiaoQing":
                OnBtnBiaoQing();
                break;
            case "BtnKeyboard":
                OnBtnKeyboard();
                break;
            case "BtnExtra":
                OnBtnExtra();
                break;
            case "BtnSend":
                OnBtnSend();
                break;
            case "BtnSpace":
                OnBtnSpace();
                break;
            case "BtnRedPkFuLi":
                OnBtnRedPkFuLi();
                break;
            case "BtnRedPk":
                OnBtnRedPk();
                break;
            case "BtnBalance":
                OnBtnBalance();
                break;
            case "BtnZhuan":
                OnBtnZhuan();
                break;
            case "BtnKefu":
                OnBtnKefu();
                break;

        }
    }

    /// <summary>
    /// 福利红包
    /// </summary>
    public void OnBtnRedPkFuLi()
    {
        // Uses the same conditions as UpdateGameInfo: not forbidrob and the user is the master of
        // currentGroupInfo.
        GroupPlayInfo currenGroupInfo = GroupDataMode.GetInstance().GetCurrentGroupPlayInfo();
        if (currenGroupInfo != null && currenGroupInfo.forbidrob == false)
        {
            int userId = LoginDataMode.GetInstance().mLoginResponse.userId;
            GroupDataMode mode = GroupDataMode.GetInstance();
            if (mode.currentGroupInfo != null && mode.currentGroupInfo.iMasterID == userId)
            {
                // While the bar is raised, OnBtnExtra lowers it and resets the panels before the
                // page opens.
                OnBtnExtra();
                TTUIPageManager.GetInstance().ShowPage("UISendFuLiRedPacket");
            }
        }
    }

    /// <summary>
    /// 转账
    /// </summary>
    private void OnBtnTransfer()
    {
    }

    /// <summary>
    /// 图片
    /// </summary>
    private void OnBtnImg()
    {
    }

    /// <summary>
    /// 拍摄
    /// </summary>
    private void OnBtnPoto()
    {
    }

    private void OnBtnSpace()
    {
        // Passing false lowers and resets the bar but keeps the typed text and the face record.
        ResetButtonPanel(false);
    }

    //整个字符串在源字符串中出现的次数 
    int GetInCludeCount(string s1, string s2)
    {
        // Counts non-overlapping matches: "aaaa" with "aa" finds index 0, jumps to 2, finds it
        // again, then stops, giving 2.
        int count = 0, index = 0, s2Len = s2.ToCharArray().Length;
        while ((index = s1.IndexOf(s2, index)) > -1)
        {
            index += s2Len;
            count++;
        }
        return count;
    }

    /// <summary>
    /// 发送消息
    /// </summary>
    void OnBtnSend()
    {

        
    }


    /// <summary>
    /// 额外扩展面板,点击加号
    /// </summary>
    private void OnBtnExtra()
    {
        //如果是房间的主人。有按钮.不是就关闭
        if (GroupDataMode.GetInstance().isCurrentGroupMaster() == true)
        {
            // The welfare button shows only for the group master in a game without forbidrob;
            // every other case hides it.
            GroupPlayInfo currenGroupInfo = GroupDataMode.GetInstance().GetCurrentGroupPlayInfo();
            if (currenGroupInfo != null && currenGroupInfo.forbidrob == false)
            {
                BtnRedPkFuLi.gameObject.SetActive(true);
            }
            else
            {
                BtnRedPkFuLi.gameObject.SetActive(false);
            }
            
        }
        else
        {
            BtnRedPkFuLi.gameObject.SetActive(false);
        }

        // Acts as a toggle. Above the rest y the bar tweens back down and the panels reset;
        // otherwise it rises. A bar still mid-tween above rest counts as raised.
        if (BottomInfo.localPosition.y > BottomInfoPos.y)
        {
            //状态复位
            BottomInfo.DOLocalMoveY(BottomInfoPos.y, 0.1f).SetEase(Ease.InCubic).SetAutoKill();
            ExtraPanel.gameObject.SetActive(true);
            BiaoQingPanel.gameObject.SetActive(false);
            BtnKeyboard.gameObject.SetActive(false);
            BtnBiaoQing.gameObject.SetActive(true);
            BtnSpace.gameObject.SetActive(false);
        }
        else
        {
            Vector2 rectsize = BottomInfo.GetComponent<RectTransform>().sizeDelta;
            float distance = rectsize.y;
            // Raises by 40% of the bar's height; a 500-high bar moves up 200 over 0.1 s.
            BottomInfo.DOLocalMoveY(BottomInfo.localPosition.y+distance*0.4f, 0.1f).SetEase(Ease.InCubic).SetAutoKill();
            BtnSpace.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// 打开键盘
    /// </summary>
    void OnBtnKeyboard()
    {
        UIBoxPanel.Instance.ShowTip("该功能暂未开放", FlyType.Fly_Down2UpScale);
    }

    public void MoveUpBottomInfo()
    {
        //打开键盘的时候
        if (BottomInfo.localPosition.y <= BottomInfoPos.y)
        {
            // Raises only from the rest position or below, so selecting the input again while
            // raised does not stack another 40% lift.
            Vector2 rectsize = BottomInfo.GetComponent<RectTransform>().sizeDelta;
            float distance = rectsize.y;
            BottomInfo.DOLocalMoveY(BottomInfo.localPosition.y + distance * 0.4f, 0.1f).SetEase(Ease.InCubic).SetAutoKill();
            BtnSpace.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// 表情面板
    /// </summary>
    void OnBtnBiaoQing()
    {
    }

    /// <summary>
    /// 复位界面
    /// </summary>
    public void ResetButtonPanel(bool empText = true)
    {
        // Restores the default panel state: extras shown, faces hidden, keyboard and space hidden.
        ExtraPanel.gameObject.SetActive(true);
        BiaoQingPanel.gameObject.SetActive(false);
        BtnKeyboard.gameObject.SetActive(false);
        BtnBiaoQing.gameObject.SetActive(true);
        BtnSpace.gameObject.SetActive(false);
        // Snaps without a tween; a raise tween still running could move the bar again after this.
        BottomInfo.transform.localPosition = BottomInfoPos;

        if (empText)
        {
            // Clearing the text fires the change listener with an empty string, which brings back
            // the plus button and hides send.
            TextInputField.text = string.Empty;
            sendFaceDic.Clear();
        }

        // Visibility depends only on master status here; forbidrob is checked later by
        // UpdateGameInfo and OnBtnExtra.
        BtnRedPkFuLi.gameObject.SetActive(false);
        if (GroupDataMode.GetInstance().isCurrentGroupMaster() == true)
        {
            BtnRedPkFuLi.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// 语音面板
    /// </summary>
    void OnBtnYuYin()
    {

    }

    /// <summary>
    /// 发红包
    /// </summary>
    void OnBtnRedPk()
    {
        // Toggles the bar first (lowering it when raised), then opens the send page.
        OnBtnExtra();
        TTUIPageManager.GetInstance().ShowPage("UISendRedPacket");
    }

    void OnBtnKefu()
    {
        LoginDataMode.GetInstance().JumpToKeFuService();

    }

    /// <summary>
    /// 个人账户
    /// </summary>
    void OnBtnBalance()
    {
        // Same pattern as OnBtnRedPk: toggle the bar, then open the account page.
        OnBtnExtra();
        TTUIPageManager.GetInstance().ShowPage("UIAccountMoney");
    }

    /// <summary>
    /// 转盘
    /// </summary>
    void OnBtnZhuan()
    {
        TTUIPageManager.GetInstance().ShowPage("UILuckDial");
    }


    private void OnBtnMenu()
    {
        GroupDataMode.GetInstance().ReqShowMemberList();
    }



    /// <summary>
    /// 返回大厅
    /// </summary>
    private void OnBtnBack()
    {
        // Leaves through this page's own Hide, which runs every cleanup step above.
        this.Hide();
    }
}
