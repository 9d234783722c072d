/*
 * Runs the chat page for one friend. Awake looks up every control under the page's prefab and
 * hooks up its listeners. Active loads that friend's stored message history into the scrolling
 * list and subscribes to the chat events, and Hide unsubscribes them and clears the current
 * friend. Every button press goes through ButtonClick, matched by GameObject name, to a handler
 * that switches between the voice, emoji and extra panels and slides the bottom bar up, or back to
 * the position saved in BottomInfoPos. Sent text has its collected face codes wrapped in size tags
 * and is capped in length before it goes to ChatSystemDataMode; a picked photo is uploaded as two
 * files and sent as an image message.
 */
using DG.Tweening;
using Framework;
using MelneTia.UI;
using LitJson;
using R_Tools;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 好友聊天面板
/// </summary>
public class UIChatFriend : TTUIPage
{
    public Text friendName;
    public Button BtnBack;
    public Button BtnPer;

    //List
    public ChatInfinityList infinitymgr;

    //通讯栏
    public Vector3 BottomInfoPos;
    public Transform BottomInfo;
    public Button BtnYuYin;
    public Button BtnYuYinBoard;
    public Button BtnYuYinSend;
    public Button BtnBiaoQing;
    public Button BtnBiaoQingBoard;
    public Button BtnExtra;
    public Button BtnSend;
    public Button BtnSpace;
    //表情面板
    public Transform BiaoQingPanel;
    //表情分页
    public FacePageView mFacePageView;
    //扩展面板
    public Transform ExtraPanel;
    public Button BtnPoto;
    public Button BtnImg;
    public Button BtnTransfer;

    //信息输入框
    public TMPro.TMP_InputField TextInputField;

    /// <summary>
    /// Text from the previous onValueChanged call. The input listener compares lengths against it
    /// to tell a deletion from an insertion.
    /// </summary>
    private string inputOldText = string.Empty;

    private Button sourceBtn;

    /// <summary>
    /// Rich-text size tags that OnBtnSend wraps around each face code, so the code renders at 150%
    /// size.
    /// </summary>
    public static string faceCodeSize150 = "<size=150%>";
    public static string faceCodeSizeEnd = "</size>";
    [HideInInspector]
    public Dictionary<string, string> sendFaceDic = new Dictionary<string, string>();
    public UIChatFriend() : base(UIType.Fixed, UIMode.DoNothing, UICollider.Normal, UIMove.None)
    {
        uiPath = "ChatSystem.UIChatFriend.prefab";
    }

    /// <summary>
    /// InitComponent looks everything up under gameObject, so it runs after base.Awake.
    /// </summary>
    public override void Awake(GameObject go)
    {
        base.Awake(go);
        InitComponent();
    }

    /// <summary>
    /// Finds each control by its hierarchy path and sets the starting layout: voice controls
    /// hidden, emoji panel and spacer button hidden. It then registers the input listeners and
    /// routes every button through ButtonClick.
    /// </summary>
    public void InitComponent()
    {
        friendName = Util.Get("Text", gameObject, "Bg/TopPanel/friendName") as Text;
        BtnBack = Util.Get("Button", gameObject, "Bg/TopPanel/BtnBack") as Button;
        BtnPer = Util.Get("Button", gameObject, "Bg/TopPanel/BtnPer") as Button;

        //init List
        Transform tlist = Util.Get("Transform", gameObject, "Bg/ContentPanel/List") as Transform;
        infinitymgr = tlist.GetComponent<ChatInfinityList>();

        //bottominfo
        BottomInfo = Util.Get("Transform", gameObject, "Bg/BottomInfo") as Transform;
        // The bar's resting position. "Raised" means localPosition.y is above this value, and
        // every slide-down or reset returns the bar here.
        BottomInfoPos = BottomInfo.localPosition;

        BtnYuYin = Util.Get("Button", gameObject, "Bg/BottomInfo/BtnYuYin") as Button;
        BtnYuYinBoard = Util.Get("Button", gameObject, "Bg/BottomInfo/BtnYuYinBoard") as Button;
        BtnYuYinSend = Util.Get("Button", gameObject, "Bg/BottomInfo/BtnYuYinSend") as Button;
        BtnYuYinBoard.gameObject.SetActive(false);
        BtnYuYinSend.gameObject.SetActive(false);
        BtnYuYin.gameObject.SetActive(true);

        Transform YuYinLoading = Util.Get("Transform", gameObject, "Bg/YuYinLoading") as Transform;
        YuYinLoading.gameObject.SetActive(false);


        BtnBiaoQing = Util.Get("Button", gameObject, "Bg/BottomInfo/BtnBiaoQing") as Button;
        BtnBiaoQingBoard = Util.Get("Button", gameObject, "Bg/BottomInfo/BtnBiaoQingBoard") as Button;
        BtnExtra = Util.Get("Button", gameObject, "Bg/BottomInfo/BtnExtra") as Button;
        BtnSend = Util.Get("Button", gameObject, "Bg/BottomInfo/BtnSend") as Button;
        BtnSpace = Util.Get("Button", gameObject, "Bg/BottomInfo/BtnSpace") as Button;
        BtnBiaoQingBoard.gameObject.SetActive(false);
        BtnSpace.gameObject.SetActive(false);

        BiaoQingPanel = Util.Get("Transform", gameObject, "Bg/BottomInfo/BiaoQingPanel") as Transform;
        BiaoQingPanel.gameObject.SetActive(false);
        mFacePageView = BiaoQingPanel.Find("ScrollPanel").GetComponent<FacePageView>();

        ExtraPanel = Util.Get("Transform", gameObject, "Bg/BottomInfo/ExtraPanel") as Transform;
        BtnPoto = Util.Get("Button", gameObject, "Bg/BottomInfo/ExtraPanel/BtnPoto") as Button;
        BtnImg = Util.Get("Button", gameObject, "Bg/BottomInfo/ExtraPanel/BtnImg") as Button;
        BtnTransfer = Util.Get("Button", gameObject, "Bg/BottomInfo/ExtraPanel/BtnTransfer") as Button;

        TextInputField = Util.Get("TMP_InputField", gameObject, "Bg/BottomInfo/TextInputField") as TMPro.TMP_InputField;

        sourceBtn = Util.Get("Button", gameObject, "Bg/SourceImg/Bg") as Button;

        inputOldText = string.Empty;
        TextInputField.gameObject.SetActive(true);

        // While chat to friends is forbidden, typing is blocked, and the photo, image, emoji and
        // voice handlers also return early.
        if (GameDate.isforbigChatToFriend)
        {
            TextInputField.interactable = false;
        }
        else
        {
            TextInputField.interactable = true;
        }



        // Shows BtnSend while there is text and BtnExtra while the field is empty, and removes a
        // whole sprite tag with a single deletion.
        TextInputField.onValueChanged.AddListener(delegate (string str)
        {
            bool textEmp = (str == string.Empty || str == null);

            BtnExtra.gameObject.SetActive(textEmp);
            BtnSend.gameObject.SetActive(!textEmp);

         

            int len = str.Length;
            if (inputOldText != string.Empty)
            {

          

                // Runs only on a deletion that leaves more than 8 characters. It checks whether
                // the text now ends in an unclosed "<sprite=N", for example after the closing ">"
                // of "<sprite=N>" was deleted. Example: "hi<sprite=12>" becomes "hi<sprite=12" (12
                // chars); its last 5 chars are "te=12", which split into "te" and "12", giving id
                // 12, so 10 chars are cut and "hi" is left.
                if (len < inputOldText.Length && len > 8)
                {


                    string tail = str.Substring(len - 5, 5);

              

                    // Because the tail is 5 characters, only ids of 1 to 4 digits yield two parts;
                    // a longer id leaves no '=' in the tail, and the text is kept as it is.
                    string[] parts = tail.Split('=');

                    int spriteId = -1;

                    if (parts.Length == 2 && int.TryParse(parts[1], out spriteId) && str.EndsWith("<sprite=" + spriteId))
                    {


                        string target = "<sprite=" + spriteId.ToString();

                        str = str.Substring(0, len - target.Length);

                        // inputOldText is updated before the text is assigned. If the assignment
                        // raises this listener again, it then sees equal lengths and does not trim
                        // a second time.
                        inputOldText = str;

                        TextInputField.text = str;


                    }







                }
            }

            // Moves the caret to the end on every change, including after a trim or an appended
            // face code.
            TTUIRoot.Instance.StartCoroutine(MoveTextEnd());
            inputOldText = str;



         
        });

        BtnYuYinBoard.onClick.AddListener(delegate ()
        {
            ButtonClick(BtnYuYinBoard.gameObject);
        });

        BtnYuYinSend.onClick.AddListener(delegate ()
        {
            ButtonClick(BtnYuYinSend.gameObject);
        });

        BtnBack.onClick.AddListener(delegate ()
        {
            ButtonClick(BtnBack.gameObject);
        });

        BtnPer.onClick.AddListener(delegate ()
        {
            ButtonClick(BtnPer.gameObject);
        });

        BtnYuYin.onClick.AddListener(delegate ()
        {
            ButtonClick(BtnYuYin.gameObject);
        });

        BtnBiaoQing.onClick.AddListener(delegate ()
        {
            ButtonClick(BtnBiaoQing.gameObject);
        });

        BtnBiaoQingBoard.onClick.AddListener(delegate ()
        {
            ButtonClick(BtnBiaoQingBoard.gameObject);
        });

        BtnExtra.onClick.AddListener(delegate ()
        {
            ButtonClick(BtnExtra.gameObject);
        });

        BtnSend.onClick.AddListener(delegate ()
        {
            ButtonClick(BtnSend.gameObject);
        });

        BtnSpace.onClick.AddListener(delegate ()
        {
            ButtonClick(BtnSpace.gameObject);
        });

        BtnPoto.onClick.AddListener(delegate ()
        {
            ButtonClick(BtnPoto.gameObject);
        });

        BtnImg.onClick.AddListener(delegate ()
        {
            ButtonClick(BtnImg.gameObject);
        });

        BtnTransfer.onClick.AddListener(delegate ()
        {
            ButtonClick(BtnTransfer.gameObject);
        });

        // Focusing the field raises the bar so it sits above the input area.
        TextInputField.onSelect.AddListener(delegate (string text)
        {
            OnSelectTextInputField();
        });




    }

    /// <summary>
    /// 强制失去输入信息
    /// </summary>
    public void OnDeselectTextInputField()
    {


        Debug.LogError("OnDeselectTextInputField111>>>");

        // Puts the bar back in its resting layout and also clears the draft text and the collected
        // face codes.
        ResetButtonPanel();
    }

    /// <summary>
    /// 选择输入信息
    /// </summary>
    public void OnSelectTextInputField()
    {
        // MoveUpBottomInfo raises the bar only when it is not already raised, so repeated selects
        // do not push it higher.
        MoveUpBottomInfo();
    }

    //让文本移动最后一位
    IEnumerator MoveTextEnd()
    {
        // Waits until the end of the frame so the new text is in place before the caret is moved.
        yield return new WaitForEndOfFrame();
        TextInputField.MoveTextEnd(false);
    }

    /// <summary>
    /// The friend whose chat is open. It is set in Active, cleared in Hide, and its iUserID is the
    /// target of every send.
    /// </summary>
    FriendInfoData friendData;
    /// <summary>
    /// Order matters here. The layout is reset first, then the current friend is read (it must be
    /// set, because its name is used at once), then history is loaded, and only then are the event
    /// listeners attached. Hide detaches each of these listeners.
    /// </summary>
    public override void Active()
    {
        base.Active();
        this.ResetButtonPanel();
        friendData = FriendDataMode.GetInstance().currentchatFriend;


        friendName.text = CommonTool.GetStringByCharArray(friendData.name);

        InitChatContent();

        EventMgr.Instance.AttachListener(EventConst.UIChatFriend_SendResp, EventSendResp);
        EventMgr.Instance.AttachListener(EventConst.UIChatFriend_Notify, EventChatNotify);
        EventMgr.Instance.AttachListener(EventConst.UIChatFriend_FaceItem, EventFaceItem);
        EventMgr.Instance.AttachListener(EventConst.UIChatFriend_PhotoCallBack, EventPhotoCallBack);
        EventMgr.Instance.AttachListener(EventConst.UIChatFriend_StopYuYin, EventStopYuYin);
        EventMgr.Instance.AttachListener(EventConst.UIChatGame_UpdateTransRedPacketState, EventUpdateRedPacketState);

    }

    /// <summary>
    /// Passes the voice id carried by the event to the list so that clip stops.
    /// </summary>
    private bool EventStopYuYin(EventData data)
    {
        string voiceID = data.value.ToString();

        infinitymgr.StopYuYin(voiceID);

        return false;
    

    }

    /// <summary>
    /// Reads the message content as JSON and takes element 4 of the first "info" entry as the id of
    /// a chat cell. The red-packet image is updated only if that cell is active in the list;
    /// content without "info", or with 4 or fewer elements, is ignored.
    /// </summary>
    bool EventUpdateRedPacketState(EventData data)
    {
        LogonSendChatMsgNotify tempmsg = (LogonSendChatMsgNotify)data.value;
        JsonData tjd = LitJson.JsonMapper.ToObject(CommonTool.GetStringByCharArray(tempmsg.content));
        if (tjd.Keys.Contains("info") && tjd["info"][0].Count > 4)
        {
            string id = tjd["info"][0][4].ToString();
            ChatCell cell = ChatInfinityList.Instance.GetActiveItemCell(id);
            if (cell != null)
            {
                cell.UpdateRedPacketImagState(tempmsg);
            }

        }

      




        return false;
    }


    bool EventPhotoCallBack(EventData data)
    {

        // The event value must be a string array with at least two paths, since both path[0] and
        // path[1] are uploaded.
        CallBackScalePhoto((string[])data.value);
        return false;
    }


    /// <summary>
    /// Makes sure the shared chatToFriendsMsg dictionary has a list for this friend, creating an
    /// empty one on first chat. It stores that list back, resets initFlag on every message, and
    /// gives the whole list to the list view.
    /// </summary>
    public void InitChatContent()
    {
        Debuger.Log(friendData.iUserID);
        if (!ChatSystemDataMode.GetInstance().chatToFriendsMsg.ContainsKey(friendData.iUserID))
        {
            ChatSystemDataMode.GetInstance().chatToFriendsMsg[friendData.iUserID] = new List<LogonSendChatMsgNotify>();
        }
        List<LogonSendChatMsgNotify> tList = ChatSystemDataMode.GetInstance().chatToFriendsMsg[friendData.iUserID];

        Debuger.Log("-------------------------------------------------------------------/////////////////////");

        for (int i = 0; i < tList.Count; i++)
        {
            tList[i].initFlag = false;
            Debuger.LogError(i + ">>" + CommonTool.GetTimeFormat((uint)tList[i].sendtime, "yyyy-MM-dd HH:mm:ss"));
        }


        infinitymgr.InitFirstDataProvider(tList);
    }

    /// <summary>
    /// Appends the face code to the draft and records it so that OnBtnSend knows which substrings
    /// to wrap.
    /// </summary>
    private bool EventFaceItem(EventData data)
    {
        string code = data.value.ToString();
       
        UnityEngine.Debug.Log("111收到信息表情>>"+code);

        TextInputField.text = TextInputField.text + code;

        sendFaceDic[code] = code;

        return false;
    }

    /// <summary>
    /// Reads the incoming message from ChatSystemDataMode.currentChatMsg, not from the event data,
    /// so it must be set before the event is raised; one row is appended.
    /// </summary>
    private bool EventChatNotify(EventData data)
    {

        LogonSendChatMsgNotify msg = ChatSystemDataMode.GetInstance().currentChatMsg;


        infinitymgr.AddOneDataProvider(msg);
        return false;
    }


    /// <summary>
    /// Same as the notify handler: it appends the message held in currentChatMsg once the send is
    /// answered.
    /// </summary>
    private bool EventSendResp(EventData data)
    {
        LogonSendChatMsgNotify msg = ChatSystemDataMode.GetInstance().currentChatMsg;


        infinitymgr.AddOneDataProvider(msg);
        return false;
    }

     
    /// <summary>
    /// Clears the friend, detaches every listener attached in Active, resets the bar, closes the
    /// friend-info and record-search pages, and clears the shared current friend before the base
    /// hides the page.
    /// </summary>
    public override void Hide()
    {

        friendData = null;
        EventMgr.Instance.DetachListener(EventConst.UIChatFriend_SendResp, EventSendResp);
        EventMgr.Instance.DetachListener(EventConst.UIChatFriend_Notify, EventChatNotify);
        EventMgr.Instance.DetachListener(EventConst.UIChatFriend_FaceItem, EventFaceItem);
        EventMgr.Instance.DetachListener(EventConst.UIChatFriend_PhotoCallBack, EventPhotoCallBack);
        EventMgr.Instance.DetachListener(EventConst.UIChatFriend_StopYuYin, EventStopYuYin);
        EventMgr.Instance.DetachListener(EventConst.UIChatGame_UpdateTransRedPacketState, EventUpdateRedPacketState);
        
        this.ResetButtonPanel();
        TTUIPageManager.GetInstance().ClosePageHide("UIFriendInfo");
        TTUIPageManager.GetInstance().ClosePageHide("UIChatRecordSeach");
        FriendDataMode.GetInstance().currentchatFriend = null;
        base.Hide();
    }


    /// <summary>
    /// Matches on GameObject names, so renaming a button in the prefab silently breaks its handler.
    /// A name not listed does nothing, and BtnBiaoQingBoard goes to OnBtnKeyboard.
    /// </summary>
    public void ButtonClick(GameObject click)
    {
        R_Tools.Debuger.Log("click name:" + click.name);
        switch (click.name)
        {
            case "BtnYuYinBoard":
                OnClickBtnYuYinBoard();
                break;
            case "BtnYuYinSend":
                OnClickBtnYuYinSend();
                break;
            case "BtnBack":
                OnBtnBack();
                break;
            case "BtnPer":
                OnBtnPer();
                break;
            case "BtnYuYin":
                OnBtnYuYin();
                break;
            case "BtnBiaoQing":
                OnBtnBiaoQing();
                break;
            case "BtnBiaoQingBoard":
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
            case "BtnPoto":
                OnBtnPoto();
                break;
            case "BtnImg":
                OnBtnImg();
                break;
            case "BtnTransfer":
                OnBtnTransfer();
                break;
        }
    }


    private void OnClickBtnYuYinSend()
    {

    }




    /// <summary>
    /// Leaves voice mode: shows the voice toggle and the text field again and hides the voice
    /// controls.
    /// </summary>
    private void OnClickBtnYuYinBoard()
    {
        BtnYuYin.gameObject.SetActive(true);
        BtnYuYinBoard.gameObject.SetActive(false);
        BtnYuYinSend.gameObject.SetActive(false);
        TextInputField.gameObject.SetActive(true);
    }

    /// <summary>
    /// Calls OnBtnExtra first, which toggles the bar (lowers it if raised, raises it if not), then
    /// opens the transfer page.
    /// </summary>
    private void OnBtnTransfer()
    {
        OnBtnExtra();
        TTUIPageManager.GetInstance().ShowPage("UITransferAccount");
    }

    private void OnBtnImg()
    {

        if (GameDate.isforbigChatToFriend)
        {
            return;
        }

        SDKManager.instatic.OpenPhoto();



    }

    private void OnBtnPoto()
    {
        if (GameDate.isforbigChatToFriend)
        {
            return;
        }

        SDKManager.instatic.TakePhoto();
    }



    /// <summary>
    /// Both upload names use the logged-in user id plus a month-day-hour-minute-second stamp, with
    /// "0.jpg" and "1.jpg" added so they differ. The message text joins the two OSS paths with a
    /// comma and is sent as an Image message to the current friend.
    /// </summary>
    public void CallBackScalePhoto(string[] path)
    {

        string name = LoginDataMode.GetInstance().mLoginResponse.userId + DateTime.Now.ToString("_MM_dd_HH_mm_ss") +"0.jpg";

        string name1 = LoginDataMode.GetInstance().mLoginResponse.userId + DateTime.Now.ToString("_MM_dd_HH_mm_ss") + "1.jpg";


 




        Debug.Log("上传：" + path[0]);


        SDKManager.instatic.PutObject(path[0],"u3d/Sprits/",name);
        SDKManager.instatic.PutObject(path[1], "u3d/Sprits/", name1);

       

        //上传的缩略图
        string text =  SDKManager.ossSpritPath+name+ "," + SDKManager.ossSpritPath + name1;


        ChatSystemDataMode.GetInstance().SendLogonSendChatMsgReq(text,friendData.iUserID, CHAT_TYPE.Person,CHAT_Content.Image);



       

    }

    /// <summary>
    /// Lowers the bar without clearing the draft or the collected face codes.
    /// </summary>
    private void OnBtnSpace()
    {
        ResetButtonPanel(false);
    }

    /// <summary>
    /// An empty draft shows a tip. A draft over 512 chars is cut to its first 480. Each collected
    /// code is then wrapped at every place it occurs, and wrapping stops once the text passes 494
    /// chars, so later codes stay plain. The draft is cleared even when friendData is null and
    /// nothing is sent.
    /// </summary>
    private void OnBtnSend()
    {
        string str = TextInputField.text;
        if (str != null && str != string.Empty)
        {
            if (str.Length > 512)
            {
                str = str.Substring(0, 480);
            }
            if (friendData != null)
            {


                // 11 chars for "<size=150%>" plus 7 for "</size>" gives 18, so the limit is 512 -
                // 18 = 494.
                int len = (faceCodeSize150+faceCodeSizeEnd).Length;


                if(sendFaceDic.Count > 0)
                {


                    foreach (var item in sendFaceDic.Values)
                    {
                        str = str.Replace(item, (faceCodeSize150+item+faceCodeSizeEnd));

                        if(str.Length> 512 - len)
                        {

                            UnityEngine.Debug.LogError("不能再添加了>>");
                            break;
                        }

               
                    }
                }







                ChatSystemDataMode.GetInstance().SendLogonSendChatMsgReq(str, friendData.iUserID, CHAT_TYPE.Person, CHAT_Content.Word);
            }
            TextInputField.text = string.Empty;

            sendFaceDic.Clear();

            // Slides the bar down over 0.2 s, then ResetButtonPanel snaps it to rest and clears
            // the text again.
            BottomInfo.DOLocalMoveY(BottomInfoPos.y, 0.2f).SetEase(Ease.OutCubic).SetAutoKill(true).OnComplete(() =>
            {
                ResetButtonPanel();
            });
        }
        else
            UIBoxPanel.Instance.ShowTip("输入信息为空", FlyType.Fly_Down2Up);
    }

    /// <summary>
    /// Works as a toggle. When raised, the bar slides back to rest with the extra panel shown and
    /// the emoji panel hidden. Otherwise it rises by 80% of its height, e.g. a height of 500 moves
    /// it up 400, and BtnSpace is shown so a tap on the spacer can lower it.
    /// </summary>
    private void OnBtnExtra()
    {
        if (BottomInfo.localPosition.y > BottomInfoPos.y)
        {


            BottomInfo.DOLocalMoveY(BottomInfoPos.y, .1f).SetEase(Ease.OutCubic).SetAutoKill(true);

            ExtraPanel.gameObject.SetActive(true);
            BiaoQingPanel.gameObject.SetActive(false);
            BtnBiaoQingBoard.gameObject.SetActive(false);
            BtnBiaoQing.gameObject.SetActive(true);
            BtnSpace.gameObject.SetActive(false);

        }
        else
        {

            float Height = BottomInfo.GetComponent<RectTransform>().sizeDelta.y;

            BottomInfo.DOLocalMoveY(BottomInfo.localPosition.y + (Height * 0.8f), .1f).SetEase(Ease.OutCubic).SetAutoKill(true);

            BtnSpace.gameObject.SetActive(true);
        }
       

    }

    /// <summary>
    /// Switches from emoji back to typing: the extra panel replaces the emoji panel, the bar is
    /// raised if needed, and the field is focused with the mobile input shown.
    /// </summary>
    private void OnBtnKeyboard()
    {
        OnClickBtnYuYinBoard();
        ExtraPanel.gameObject.SetActive(true);
        BiaoQingPanel.gameObject.SetActive(false);
        BtnBiaoQingBoard.gameObject.SetActive(false);
        BtnBiaoQing.gameObject.SetActive(true);

        Debug.Log("BottomInfo.localPosition.y " + BottomInfo.localPosition.y);

        MoveUpBottomInfo();
        TextInputField.shouldHideMobileInput = false;
        TextInputField.ActivateInputField();
        TextInputField.MoveTextEnd(false);


      


    }

    /// <summary>
    /// Raises the bar by 80% of its RectTransform height only when it sits at or below rest;
    /// BtnSpace then becomes the way to lower it.
    /// </summary>
    public void MoveUpBottomInfo()
    {


            if (BottomInfo.localPosition.y <= BottomInfoPos.y)
            {

                float Height = BottomInfo.GetComponent<RectTransform>().sizeDelta.y;

                BottomInfo.DOLocalMoveY(BottomInfo.localPosition.y + (Height * 0.8f), .1f).SetEase(Ease.OutCubic).SetAutoKill(true);
              

                BtnSpace.gameObject.SetActive(true);
            }

    }

    //点击表情图标
    private void OnBtnBiaoQing()
    {
        // Enters emoji mode: leaves voice mode, shows the emoji panel in place of the extra panel
        // and has it set up its cells. It raises the bar and unfocuses the field with the mobile
        // input hidden.
        if (GameDate.isforbigChatToFriend)
        {
            return;
        }

        OnClickBtnYuYinBoard();
        ExtraPanel.gameObject.SetActive(false);
        BiaoQingPanel.gameObject.SetActive(true);
        BtnBiaoQingBoard.gameObject.SetActive(true);
        BtnBiaoQing.gameObject.SetActive(false);
        mFacePageView.InitCellCount();


        Debug.Log("BottomInfo.localPosition.y "+ BottomInfo.localPosition.y);
        MoveUpBottomInfo();
        TextInputField.shouldHideMobileInput = true;
        TextInputField.DeactivateInputField();
        TextInputField.MoveTextEnd(false);
    }

    /// <summary>
    /// The canonical resting layout, used by Active, Hide, deselect and after a send. Passing false
    /// keeps the draft and the face codes; OnBtnSpace does this.
    /// </summary>
    public void ResetButtonPanel(bool empText = true)
    {
        BtnYuYinBoard.gameObject.SetActive(false);
        BtnYuYinSend.gameObject.SetActive(false);
        BtnYuYin.gameObject.SetActive(true);
        TextInputField.gameObject.SetActive(true);
        ExtraPanel.gameObject.SetActive(true);
        BiaoQingPanel.gameObject.SetActive(false);
        BtnBiaoQingBoard.gameObject.SetActive(false);
        BtnBiaoQing.gameObject.SetActive(true);
        BtnSpace.gameObject.SetActive(false);
        // The position is set at once with no tween.
        BottomInfo.transform.localPosition = BottomInfoPos;
        if (empText)
        {
            TextInputField.text = string.Empty;

            sendFaceDic.Clear();
        }
    }

    //点击录音图标
    private void OnBtnYuYin()
    {
        // Enters voice mode: the text field is swapped for the voice controls, the bar slides back
        // to rest and the emoji panel closes.
        if (GameDate.isforbigChatToFriend)
        {
            return;
        }


        BtnYuYin.gameObject.SetActive(false);
        BtnYuYinBoard.gameObject.SetActive(true);
        BtnYuYinSend.gameObject.SetActive(true);
        TextInputField.gameObject.SetActive(false);


        BottomInfo.DOLocalMoveY(BottomInfoPos.y, .1f).SetEase(Ease.OutCubic).SetAutoKill(true);

        ExtraPanel.gameObject.SetActive(true);
        BiaoQingPanel.gameObject.SetActive(false);
        BtnBiaoQingBoard.gameObject.SetActive(false);
        BtnBiaoQing.gameObject.SetActive(true);
        BtnSpace.gameObject.SetActive(false);
    }


    private void OnBtnPer()
    {
        // The info page reads the friend from showFriendInfoData, so it is set before the page is
        // shown.
        FriendDataMode.GetInstance().showFriendInfoData = friendData;
        TTUIPageManager.GetInstance().ShowPage("UIFriendInfo");
    }


    private void OnBtnBack()
    {
        // Going back runs the full Hide cleanup.
        this.Hide();
    }
}
