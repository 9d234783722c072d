/*
 * Lays out and drives one chat message cell. InitContent stores the message, starts the avatar
 * load and shows only the part for its type through SetIsActive. It then fills and sizes that part
 * and shifts the cell down more when a time label is shown. GetPureCellHeigh reads the stored
 * message and the text's preferred height, so it relies on InitContent having run first. Voice
 * playback is split across StartYuYin, SetVoice, EndVoice and StopYuYin, which share the
 * AudioSource on BtnYuYinPlay, the yuyinTween timer, and voiceId and audioTime parsed in
 * InitContent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using LitJson;
using R_Tools;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Aliyun.OSS;
using MelneTia.UI;
using Framework;


/// <summary>
/// 一个聊天消息框体类，包含红包，聊天图片框体，文字内容和语音聊天框体
/// 每个框体都可能是只有一个存在的，也可能都存在的
/// 在初始化的时候会发现框体是否存在，如果存在，则会判断内容，进行初始化
/// </summary>
/// 
public class DialogeField : MonoBehaviour {
    public CircleImage headIcon;
    //文字聊天背景
    public Image talkBg;
    //文字聊天内容
    public TextMeshProUGUI content;
    //红包框
    public GameObject RedPacket;
    public Text RedPText;
    public Text RedMoneyText;

    //聊天图片聊天区域
    public RectTransform spritRectTransform;
    //聊天图片
    public Image sprit;
    public Text spritText;
    public Button spritBtn;

    /// <summary>
    /// Extra height that GetPureCellHeigh adds to a word message whose time label is shown, that is
    /// when isSameMinute is false.
    /// </summary>
    [HideInInspector]
    public static int timeBgBorder = 60;
    [HideInInspector]
    public static int notimeBgBorder = 15;
    public static int RedPacketHeigh = 170;
    public static int spritHeigh = 150;
    public static int yuYinHeigh = 80;
    /// <summary>
    /// Upper limit for the word bubble width; a wider text is clamped to 550.
    /// </summary>
    public static int talkBgWidth = 550;
    /// <summary>
    /// A preferred text height below 70 counts as a single line, which right-aligns the user's own
    /// messages.
    /// </summary>
    public static int oneTextHeigh = 70;
    private string sourcePath;

    //非冗余的高度
    [HideInInspector]
    public static int cellHeighBorder = 30;
    /// <summary>
    /// Padding added once to the text height and twice to the text width when sizing the word
    /// bubble.
    /// </summary>
    [HideInInspector]
    public static int computeWordBorder = 30;

    /// <summary>
    /// Minimum row heights per type when isSameMinute is true; types missing here, such as 3 and 6,
    /// make GetPureCellHeigh log an error and fall back to 0.
    /// </summary>
    public static Dictionary<int, int> chatTypeNoTimeMinHeigh = new Dictionary<int, int>() {

        {0,100 },{1, 100 },{2, 210 },{4, 210 },{5, 210 }
    };
    /// <summary>
    /// Lookup used when the time label is shown; each entry is 30 or 40 above its counterpart in
    /// the no-time table.
    /// </summary>
    public static Dictionary<int, int> chatTypeHaveTimeMinHeigh = new Dictionary<int, int>() {

        {0,130 },{1, 130 },{2, 250 },{4, 250 },{5, 250 }
    };
    [HideInInspector]
    public Sprite sourceSpr;
    [HideInInspector]
    public LogonSendChatMsgNotify chatData;

    public Image hadGet;


    public GameObject BtnYuYinPlay;

    /// <summary>
    /// Anchored positions applied at the end of InitContent; the 30 units lower with time leave
    /// room for the time label.
    /// </summary>
    public Vector3 haveTimelPos = new Vector3(0, -86, 0);

    public Vector3 noTimePos = new Vector3(0, -56, 0);


    /// <summary>
    /// Resets the message, sprite and source path so the cell can be filled again, and hides the
    /// voice button.
    /// </summary>
    public void ClearData()
    {
        chatData = null;
        sourceSpr = null;
        sourcePath = string.Empty;
        BtnYuYinPlay.gameObject.SetActive(false);

    }

    void Awake()
    {
        sourcePath = string.Empty;
        sourceSpr = null;
        // Listeners are added once; they read chatData and sourcePath at click time, so they act
        // on the latest message set by InitContent.
        spritBtn.onClick.AddListener(OpenSourceSprte);

        BtnYuYinPlay.gameObject.SetActive(false);

        BtnYuYinPlay.GetComponent<Button>().onClick.AddListener(() => {
            OnClickBtnYuYinPlay();
        });


        RedPacket.GetComponent<Button>().onClick.AddListener(OnClickRedPack);
    }



    /// <summary>
    /// Sends a lucky-money request for this msgId with false and opens UIDealInfo with chatData,
    /// whether or not the current user sent it.
    /// </summary>
    private void OnClickRedPack()
    {
        //如果这个红包发的是我自己,但是生自欧冠又不是我,那么就显示统计界面
        if (chatData.senderid == LoginDataMode.GetInstance().mLoginResponse.userId)
        {
            ChatGameDataMode.GetInstance().SendLogonGetLuckyMoneyReq(chatData.msgId, false);
            TTUIPageManager.GetInstance().ShowPageByNameAndData("UIDealInfo", chatData);
        }
        else
        {
            //如果不是这个红包的发送人,那么就要进行红包领取的请求.同时显示红包的领取信息
            ChatGameDataMode.GetInstance().SendLogonGetLuckyMoneyReq(chatData.msgId, false);
            TTUIPageManager.GetInstance().ShowPageByNameAndData("UIDealInfo", chatData);
        }
    }

    private void OnClickBtnYuYinPlay()
    {
        StartYuYin();
    }


    /// <summary>
    /// Parsed from audio content in InitContent; 0 means no id was found, so StartYuYin then only
    /// runs the animation and the stop timer.
    /// </summary>
    int voiceId;


    /// <summary>
    /// 声音播放时间
    /// </summary>
    int audioTime;

    /// <summary>
    /// Delayed call that stops playback; it is killed and replaced on each start so an earlier
    /// timer cannot end a later playback.
    /// </summary>
    Tween yuyinTween;

    #region 语音播放

    /// <summary>
    /// Swaps to the animated image, arms a stop after audioTime+1 (5 gives 6), then plays. A
    /// missing AudioSource is added and the clip downloaded, a kept clip is replayed directly, and
    /// a cleared clip is downloaded again.
    /// </summary>
    private void StartYuYin()
    {
        BtnYuYinPlay.transform.Find("normalImage").gameObject.SetActive(false);

        //绿泡泡播放的动画
        BtnYuYinPlay.transform.Find("greenImage").gameObject.SetActive(true);
        BtnYuYinPlay.transform.Find("greenImage").GetComponent<UGUISpriteAnimation>().Play();

        if (yuyinTween != null)
        {
            DOTween.Kill(yuyinTween, false);
        }
        yuyinTween = CommonTool.DelayExcuteCallBack(audioTime+1, () =>
        {
            StopYuYin();
        });

        
        if (voiceId != 0)
        {
            // The stop event carries this cell's own message id so StopYuYin(string) on this cell
            // can recognise it and keep playing.
            string butMsgId = CommonTool.GetStringByCharArray(chatData.msgId);
            //此处发送消息停止当前的语音播放
            EventMgr.Instance.QueueEventData(EventConst.UIChatFriend_StopYuYin, butMsgId);
            
            AudioSource audio = BtnYuYinPlay.GetComponent<AudioSource>();
            if (audio == null)
            {
                audio = BtnYuYinPlay.AddComponent<AudioSource>();

                //这个地方发现如果是第一次播放一个地方的某个语音的话，一定会在下载成功后播放完毕会出问题。实际上如果这里面当前语音已经下载过一次的话，
                //那么将不会出现异步结果延时播放又会停止 的问题。
                VoiceInfoManager.Instance.setVoice = SetVoice;
                VoiceInfoManager.Instance.CommonDownloadVoiceCallBack(voiceId, audio,SetVoice);

            }
            else if(audio.clip!=null)
            {

                SetVoice(audio.clip, audio);
            }
            else
            {
                VoiceInfoManager.Instance.setVoice = SetVoice;
                VoiceInfoManager.Instance.CommonDownloadVoiceCallBack(voiceId, audio,SetVoice);
            }
        }
    }



    /// <summary>
    /// Receives the downloaded or kept clip, plays it at full volume and starts EndVoice on
    /// TTUIRoot so the clip is cleared after playback.
    /// </summary>
    public void SetVoice(AudioClip clip, AudioSource source)
    {
        source.volume = 1;
        source.clip = clip;
        source.Play();

        TTUIRoot.Instance.StartCoroutine(EndVoice(source, this.BtnYuYinPlay.transform));
        Debuger.Log("赋值声音");
    }

    /// <summary>
    /// Polls once per frame; clearing the clip afterwards sends the next StartYuYin to the download
    /// branch instead of a replay.
    /// </summary>
    static IEnumerator EndVoice(AudioSource source, Transform voice)
    {

        while (source.isPlaying)
        {

            yield return null;

        }

        source.clip = null;

        Debuger.Log("声音结束");
    }

    #endregion

    /// <summary>
    /// Stops this cell's playback unless the given id is its own message id; does nothing while no
    /// message is set.
    /// </summary>
    public void StopYuYin(string butMsgId)
    {
        if (chatData != null)
        {
            string currentMsgId = CommonTool.GetStringByCharArray(chatData.msgId);
            if (currentMsgId != butMsgId)
            {
                StopYuYin();
            }
        }
    }

    /// <summary>
    /// 停止语音播放
    /// </summary>
    void StopYuYin()
    {
        //如果语音没有关闭，就关闭播放
        BtnYuYinPlay.transform.Find("normalImage").gameObject.SetActive(true);

        // Only a visible animation is stopped and hidden, while normalImage is shown in every
        // case.
        GameObject btn = BtnYuYinPlay.transform.Find("greenImage").gameObject;
        if (btn != null && btn.activeSelf)
        {
            btn.transform.GetComponent<UGUISpriteAnimation>().Stop();
            btn.SetActive(false);
        }
        AudioSource audio = BtnYuYinPlay.GetComponent<AudioSource>();
        // Stops only when a clip is actually playing; the clip stays attached.
        if (audio != null && audio.clip != null && audio.isPlaying)
        {
            audio.Stop();
        }
        if (yuyinTween != null)
        {
            DOTween.Kill(yuyinTween, false);
        }
    }


    /// <summary>
    /// Opens UISourceImg with the source path that InitContent took from the image content,
    /// together with this cell.
    /// </summary>
    private void OpenSourceSprte()
    {
        SourceImgItem item = new SourceImgItem(sourcePath, this);
        TTUIPageManager.GetInstance().ShowPageByNameAndData("UISourceImg", item);
    }

    //通过内容现实正常聊天
    public void InitWordText(LogonSendChatMsgNotify _data)
    {
        // Uses the stored chatData and only replaces the text, leaving the bubble size as
        // InitContent set it.
        if (chatData.type == (int)CHAT_Content.Word)
        {

            SetIsActive();
            content.text = CommonTool.GetStringByCharArray(chatData.content);
        }
    }

    public void InitContent(LogonSendChatMsgNotify _data)
    {
        chatData = _data;

        // The avatar coroutine runs on TTUIRoot, so it is not stopped when this cell is
        // deactivated.
        MelneTia.UI.TTUIRoot.Instance.StartCoroutine(PlayerDataMode.GetHead(chatData.headURL, chatData.senderid, headIcon.gameObject));


        if ( chatData.type == (int)CHAT_Content.Word)
        {

            SetIsActive();

            content.text = CommonTool.GetStringByCharArray(chatData.content);

            //用一些小技巧计算出文本的宽度和高度分别是什么
            int labelHeigh = (int)content.preferredHeight + computeWordBorder;

            int labelWidth = 0;
            // Width example: preferred 200 gives 200+30+30 = 260; preferred 500 gives 560, clamped
            // to 550; 550 or more is clamped directly.
            if (content.preferredWidth >= talkBgWidth)
            {
                labelWidth = talkBgWidth;
            }
            else
            {
                labelWidth = (int)content.preferredWidth + computeWordBorder + computeWordBorder;
                if (labelWidth >= talkBgWidth)
                {
                    labelWidth = talkBgWidth;
                }


            }

            //重新设置Image的宽度和高度
            if (LoginDataMode.GetInstance().IsMySelfUserId(_data.senderid))
            {

                //如果只是显示一行的话,右对齐就行了
                if (content.preferredHeight < oneTextHeigh)
                {
                    content.alignment = TextAlignmentOptions.TopRight;
                }

                else
                {
                    content.alignment = TextAlignmentOptions.TopLeft;
                }
            }

            else
            {
                content.alignment = TextAlignmentOptions.TopLeft;
            }

            // The bubble takes both sizes; the text rect keeps its width and only takes the new
            // height.
            talkBg.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(labelWidth, labelHeigh);
            Vector2 contentSize = content.transform.GetComponent<RectTransform>().sizeDelta;
            content.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(contentSize.x, labelHeigh);




        }
        //图片聊天
        else if (chatData.type == (int)CHAT_Content.Image)
        {
            SetIsActive();

            spritText.gameObject.SetActive(sprit == null);
            // Image content is comma-separated: index 0 is the path loaded for display, index 1
            // the source path for OpenSourceSprte; content with no comma makes path[1] throw
            // IndexOutOfRangeException.
            string [] path = CommonTool.GetStringByCharArray(chatData.content).Split(new char[] { ',' });

            sourcePath = path[1];

            //如果这个图片已经加载过了的话，那么就可以直接拿来现实用了
            if (PlayerDataMode.GetInstance().IsChatSprContin(path[0]) && PlayerDataMode.GetInstance().GetChatSpr(path[0]) != null)
            {
                if (sourcePath == null)
                {
                    return;
                }
                sprit.sprite = PlayerDataMode.GetInstance().GetChatSpr(path[0]);
                sprit.gameObject.SetActive(true);
                spritText.gameObject.SetActive(false);


            }
            else
            {
                //加载这张图片,并把这张图片存到列表里面去。
                PlayerDataMode.GetInstance().AddChatSpr(path[0], null);
                // A null entry is recorded before the load and replaced by the loaded sprite in
                // this callback.
                LoadLocalSpert(path[0], (o) =>
                {
                    PlayerDataMode.GetInstance().AddChatSpr(path[0], o);
                    // The cell may have been given another message during the load; the sprite is
                    // then cached but not shown here.
                    if (chatData != _data)
                    {
                        return;
                    }
                    sprit.sprite = o;
                    sprit.gameObject.SetActive(true);
                    spritText.gameObject.SetActive(false);
                }
                    );


            }
        }

        //语音处理

        else if (chatData.type == (int)CHAT_Content.Audio)
        {

            SetIsActive();

            // Keeps the current height; only the width is recomputed below.
            Vector2 size = BtnYuYinPlay.transform.GetComponent<RectTransform>().sizeDelta;
            //显示时间

            StopYuYin();

            BtnYuYinPlay.transform.Find("timeText").GetComponent<Text>().text = "0\"";
            //重新设置宽度
            //语音功能

            //语音功能
            voiceId = 0;
            string str = CommonTool.GetStringByCharArray(chatData.content);
            // Audio content is 'voiceId|seconds'; any other number of parts keeps voiceId 0,
            // audioTime 3 and width 160, and a failed TryParse leaves 0.
            string[] strs = str.Split(new char[] { '|' });

            float rtWidth = 160;


            audioTime = 3;
            if (strs.Length == 2)
            {
               
                int.TryParse(strs[0], out voiceId);
                int.TryParse(strs[1], out audioTime);
                // Width grows linearly over 10% to 100% of 15 seconds: audioTime 9 gives 0.6, so
                // 160+300*0.5 = 310; 1 gives 160; 15 or more gives 460.
                float timeIndex = audioTime * 1.0f / 15;
                BtnYuYinPlay.transform.Find("timeText").GetComponent<Text>().text = audioTime.ToString() + "\"";
                //语音动画
                if (timeIndex <= 0.1f)
                {
                    rtWidth = 160;
                }
                else if (timeIndex < 1.0f)
                {
                    rtWidth = 160 + 300 * (timeIndex - 0.1f);
                }
                else
                {
                    rtWidth = 460;
                }
            }
            BtnYuYinPlay.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(rtWidth, size.y);
        }
        //其他客户端消息
        else if (chatData.type == 3)
        {
            SetIsActive();


        }
        //大厅消息
        else if (chatData.type == 6)
        {
            SetIsActive();
        }
        //大厅得到赠送红包 type 4
        else if (chatData.type == (int)CHAT_Content.Transfer)
        {
            SetIsActive();


            string senderName = string.Empty;
            // When the current user sent the transfer the label names the current chat friend;
            // otherwise a fixed word is used, then GetShortNiceName shortens it with 4.
            if (LoginDataMode.GetInstance().IsMySelfUserId(chatData.senderid))
            {
                senderName = CommonTool.GetStringByCharArray(FriendDataMode.GetInstance().currentchatFriend.name);
            }
            else
            {
                senderName = "你";
            }

            RedPText.text = "转账给" + CommonTool.GetShortNiceName(senderName, 4);


            string content = CommonTool.GetStringByCharArray(chatData.content);

            // Content is parsed as JSON twice: here for the "info" key and below into
            // TransMoneyToOther for the amount.
            JsonData jsonData = JsonMapper.ToObject(content);
            //如果红包被领取或者被抢光的话
            if (jsonData.Keys.Contains("info"))
            {
                hadGet.gameObject.SetActive(true);
            }
            else
            {
                hadGet.gameObject.SetActive(false);
                int time = CommonTool.GetLocSystemTime();
                // An untaken transfer older than 60*60*24 (a day counted in seconds) on the local
                // clock gets the timeout state in the stored message and shows the marker.
                if ((time - chatData.sendtime) > 60 * 60 * 24)
                {
                    chatData.byState = (int)QiangHongBaoState.Logon_Get_Timeout;
                    hadGet.gameObject.SetActive(true);
                }
            }

            TransMoneyToOther trans = JsonMapper.ToObject<TransMoneyToOther>(content);
            RedMoneyText.text = CommonTool.ShowMoneyFenToYuan(trans.money);

        }
        else if (chatData.type == (int)CHAT_Content.TransferHadGet)
        {
            SetIsActive();
            RedPText.text = "已收钱";

            string content = CommonTool.GetStringByCharArray(chatData.content);

            hadGet.gameObject.SetActive(true);

            TransMoneyToOther trans = JsonMapper.ToObject<TransMoneyToOther>(content);
            RedMoneyText.text = CommonTool.ShowMoneyFenToYuan(trans.money);

            // Queues the message so listeners can update the matching transfer's state.
            EventMgr.Instance.QueueEvent(EventConst.UIChatGame_UpdateTransRedPacketState, chatData);
        }



        if (chatData != null && chatData.isSameMinute == true)
        {
            transform.GetComponent<RectTransform>().anchoredPosition3D = noTimePos;
        }
        else
        {
            transform.GetComponent<RectTransform>().anchoredPosition3D = haveTimelPos;
        }



    }

    /// <summary>
    /// 比如红包已被领取，那么图片就显示
    /// </summary>
    /// <param name="msg"></param>

    public void SetRedPacketImagState(LogonSendChatMsgNotify msg)
    {
        // Copies the new content into the stored message. Type 3 always shows the marker, and
        // other types show it only when the JSON has an "info" key. Parsing runs before the type
        // check, so type 3 content must still parse.
        chatData.content = msg.content;
        string content = CommonTool.GetStringByCharArray(msg.content);


        JsonData jsonData = JsonMapper.ToObject(content);

        if (msg.type == 3)
        {
            hadGet.gameObject.SetActive(true);
            return;

        }
        hadGet.gameObject.SetActive(jsonData.Keys.Contains("info"));


    }


    /// <summary>
    /// Each part is shown only for its own type; types such as 3 and 6 match none and hide every
    /// part.
    /// </summary>
    private void SetIsActive()
    {

        this.RedPacket.gameObject.SetActive(chatData.type == (int)CHAT_Content.Transfer || chatData.type == (int)CHAT_Content.TransferHadGet );
        this.spritRectTransform.gameObject.SetActive(chatData.type == (int)CHAT_Content.Image);
        this.talkBg.gameObject.SetActive(chatData.type == (int)CHAT_Content.Word);
        this.content.gameObject.SetActive(chatData.type == (int)CHAT_Content.Word);
        this.BtnYuYinPlay.gameObject.SetActive(chatData.type == (int)CHAT_Content.Audio);
    }

    /// <summary>
    /// 非冗余的高度
    /// </summary>
    /// <returns></returns>
    /// 

    public int GetPureCellHeigh()
    {
        // Starts from the per-type minimum chosen by isSameMinute, lets a taller word bubble
        // replace it, then adds 30. Example: text height 60 with the time shown gives 60+30+60 =
        // 150; against a minimum of 130, 150 wins and 180 is returned.
        int type = 0;
        int minHeigh = 0;
        if(chatData != null)
        {
            type = chatData.type;
            if (chatTypeNoTimeMinHeigh.ContainsKey(type))
            {
                if (chatData.isSameMinute)
                {
                    minHeigh = chatTypeNoTimeMinHeigh[type];
                }
                else
                {
                    minHeigh = chatTypeHaveTimeMinHeigh[type];
                }
            }
            else
            {
                Debuger.LogError("chatType is error error !!!" + type);
            }

        }
        else
        {
            Debuger.LogError("chatData is error error !!!");
        }
        
        if (talkBg.gameObject.activeSelf && type == (int)CHAT_Content.Word)
        {
            int bgHeigh = (int)content.preferredHeight + computeWordBorder;

            //重新设置Image的宽度和高度
            Vector2 talkBgSize1 = talkBg.transform.GetComponent<RectTransform>().sizeDelta;
            // Measuring also resizes the bubble's height to match the text.
            talkBg.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(talkBgSize1.x, bgHeigh);

            if (chatData.isSameMinute == false)
            {
                bgHeigh += timeBgBorder;
            }

            if (bgHeigh > minHeigh)
            {
                minHeigh = bgHeigh;
            }
        }

        minHeigh += cellHeighBorder;
     


        return minHeigh;

    }

    /// <summary>
    /// 根据路径判断下载哪一种图片
    /// </summary>
    /// <param name="path"></param>
    /// <param name="act"></param>
    public void LoadLocalSpert(string path,Action<Sprite> act)
    {
        MelneTia.UI.TTUIRoot.Instance.StartCoroutine(LoadLocalTexture(path, act));
    }


    IEnumerator LoadLocalTexture(string path,Action<Sprite> act)
    {
            yield return new WaitForEndOfFrame();

            int texWidth;
            int texHeight;
            Debug.Log("加载：" + path);
            WWW www = new WWW(path);
            while(!www.isDone)
            {
                Debug.Log(www.progress);
                yield return www;
            }
            if(www.error != null)
            {
                Debug.LogError(www.error);
            }
            else
            {
                Texture2D tex = www.texture;
                texWidth = tex.width;
                texHeight = tex.height;
                Sprite spriet = Sprite.Create(tex, new Rect(0, 0, texWidth, texHeight),
                  new Vector2(0.5f, 0.5f));
                Debug.Log(www.size/1024 + "kb");
                if(act !=null)
                {
                   act(spriet);
                }
            }
            www.Dispose();
    }
}
