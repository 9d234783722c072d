/*
 * Push-to-talk voice recorder on a button: pressing starts the default microphone for up to 15
 * seconds at 8000 Hz, mutes the background music and shows the recording overlay. Releasing stops
 * it and, unless the press was cancelled or too short, uploads the audio as base64 WAV through
 * VoiceInfoManager. Dragging more than 50 pixels upward switches the overlay to its cancel state
 * by flipping the shared record and moveOut flags that the release handler checks. Update animates
 * the dots and progress bar, stops and uploads on its own at 15 seconds, runs the 3-second resend
 * cooldown, and counts down the 4 seconds the button stays disabled after an upload.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic;
using Framework;

/// <summary>
/// 游戏录音
/// 根据手指拖出按钮取消发送语音
/// </summary>
public class VoiceBtn : MonoBehaviour,IPointerDownHandler,IPointerUpHandler,IDragHandler
{
    /// <summary>
    /// Samples per second; with defaultLength 15 the read buffer in UploadVoice is 8000 * 15 =
    /// 120000 samples.
    /// </summary>
    private const int SamplingRate = 8000;

    private AudioClip clip;
    private byte[] recordData;
    /// <summary>
    /// Maximum clip length in seconds passed to Microphone.Start, also used as the length when the
    /// microphone has already stopped.
    /// </summary>
    private int defaultLength = 15;
    /// <summary>
    /// Whole seconds captured, set by StopRecoding; a fraction of a second is dropped.
    /// </summary>
    private int audioLength;

    /// <summary>
    /// Shared timer: it counts the 3-second cooldown while canSend is false and the recording's
    /// 15-second limit while record is true.
    /// </summary>
    private float time;
    private float count;

    private bool record;
    private bool moveOut;

    private Transform recordingPoint;

    private Dictionary<int, Sprite> spDict = new Dictionary<int, Sprite>();

    private bool canSend = true;

    public static Action rePlayBGM;

    //播放进度
    private Image luyinProg;
    private float luyinProgTime;
    private float luyinProgMax=15;

    private GameObject startRecord;
    private GameObject cacenRecord;

    private GameObject Recording;

    private Text downTimeText;
    private Text tipText;
    private float currentTime;
    private bool canDownTime;
    /// <summary>
    /// Number of recording dots currently shown, cycling 1 to 4.
    /// </summary>
    private int index;
    private void Awake()
    {
        // The overlay is looked up from the button's grandparent, so this button must sit two
        // levels below the object holding "YuYinLoading".
        Recording = transform.parent.parent.Find("YuYinLoading").gameObject;
        recordingPoint = Recording.transform.Find("startRecord/Point");
        //去掉第4个点，最大只显示到3个点
        recordingPoint.GetChild(0).gameObject.SetActive(false);

        //进度
        luyinProg = Recording.transform.Find("luyinProg").GetComponent<Image>();

        //开始
        startRecord = Recording.transform.Find("startRecord").gameObject;
        //取消
        cacenRecord = Recording.transform.Find("cacenRecord").gameObject;

        luyinProg.fillAmount = 0;
        luyinProgTime = 0;


        //加载录音等待时间
        downTimeText = this.transform.Find("downTime").GetComponent<Text>();

        tipText = this.transform.Find("tipText").GetComponent<Text>();

        //加载时不显示
        this.downTimeText.gameObject.SetActive(false);
        //加载开始默认可点击
        transform.GetComponent<Button>().interactable = true;

    }

    void Start()
    {
        Debug.Log("VoiceBtn Start 启动了...");
        Recording.SetActive(false);

        //加载时不显示
        this.downTimeText.gameObject.SetActive(false);
        //加载开始默认可点击
        transform.GetComponent<Button>().interactable = true;

        canDownTime = false;

        tipText.text = "按住说话";
    }

    void Update()
    {
        if (!canSend)
        {
            //间隔3s后更新
            time += Time.deltaTime;
            if (time >= 3f)
            {
                canSend = true;
                time = 0;
            }
        }

        if (record)
        {
            time += Time.deltaTime;
            count += Time.deltaTime;
            luyinProgTime += Time.deltaTime;

            // Every 0.5 s the dot count advances, wrapping from 4 back to 1 with all dots hidden
            // first; index 3, for example, shows children 0, 1 and 2, so Point needs at least four
            // children.
            if (count >= 0.5f)
            {
                index++;

                if (index > 4)//播放4帧 
                {
                    index = 1;
                }

                if (index == 1)
                {
                    for (int i = 0; i < recordingPoint.childCount; i++)
                    {
                        recordingPoint.GetChild(i).gameObject.SetActive(false);
                    }
                }

                for (int i = 0; i < index; i++)
                {
                    recordingPoint.GetChild(i).gameObject.SetActive(true);
                }
                count = 0.0f;
            }

            // At 15 s the recording is stopped and uploaded without waiting for release. UploadVoice
            // clears record, so the later release does not send again.
            if (time >= 15f)
            {
                time = 0f;

                index = 0; count = 0f;
                Recording.SetActive(false);

                R_Tools.Debuger.Log("超时........ 15秒15秒 ");
                StopRecoding();
                UploadVoice();
            }

            // Fill is elapsed seconds over 15, so 7.5 s shows half full; once it reaches 1 the
            // timer restarts and the bar refills from empty.
            float fixedVaule = luyinProgTime / luyinProgMax;
            if (fixedVaule >= 1)
            {
                luyinProgTime = 0;
            }
            luyinProg.fillAmount = fixedVaule;

        }


        // Post-upload countdown started by SetCurrentTime; below zero it hides the text and makes
        // the button clickable again.
        if (downTimeText.gameObject.activeSelf && canDownTime)
        {
            currentTime -= Time.deltaTime;
            if (currentTime < 0)
            {
                canDownTime = false;
                this.downTimeText.gameObject.SetActive(false);
                transform.GetComponent<Button>().interactable = true;
            }
            else
            {
                downTimeText.text = (int)currentTime + "";
            }
        }

    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Stored even when the cooldown rejects this press, so the release handler measures from
        // the latest press.
        startLuYinTime = Time.realtimeSinceStartup;

        if (!canSend)
        {
            UIBoxPanel.Instance.ShowTip("录音太频繁,请慢一点", FlyType.Fly_Down2Up);
            return;
        }

        record = true;
        moveOut = false;

        //防止上次的数据占用，在这里关闭一下

        Microphone.End(null);

        // Non-looping, so the device stops on its own once the 15-second clip is full.
        clip = Microphone.Start(null, false, defaultLength, SamplingRate);

        begin_y = eventData.position.y;
        //显示背景
        Recording.SetActive(true);

        //显示开始
        startRecord.SetActive(true);
        //显示取消开始
        cacenRecord.SetActive(false);

        //BGM播放降低音量
        SoundManager.Instance.BGMSetVolume(0);
        //break the normal music manage
        SoundManager.Instance.ClearYinXialList();

        R_Tools.Debuger.Log("开始录音");

        //清空
        luyinProg.fillAmount = 0;
        luyinProgTime = 0;
        tipText.text = "松开结束";
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        tipText.text = "按住开始";
        R_Tools.Debuger.Log("手指抬起........ OnPointerUp ");
        if (canSend)
        {
            time = 0;
        }

        // realtimeSinceStartup ignores Time.timeScale, so the 2-second minimum holds even if the
        // game is paused or slowed.
        if (Time.realtimeSinceStartup - startLuYinTime < 2f)
        {
            UIBoxPanel.Instance.ShowTip("录音时间太短", FlyType.Fly_Down2Up);
            record = false;
            StopRecoding();

            Recording.SetActive(false);

            //显示开始
            startRecord.SetActive(true);
            //显示取消开始
            cacenRecord.SetActive(false);

            return;
        }

        count = 0; index = 0;

        Recording.SetActive(false);

        //显示开始
        startRecord.SetActive(true);
        //显示取消开始
        cacenRecord.SetActive(false);

        StopRecoding();

        // pos below 8000 samples gives 0 here; no upload happens and the music is handed back
        // through rePlayBGM.
        if (audioLength < 1)
        {
            record = false;
            if (rePlayBGM != null)
            {
                rePlayBGM();
            }
            return;
        }

        // Skipped after a 15-second auto upload, because UploadVoice already cleared record, and
        // after a drag-out cancel.
        if (record && !moveOut)
        {
            Debug.LogError("record == true");
            UploadVoice();
        }

        moveOut = false;

        luyinProgTime = 0;
        luyinProg.fillAmount = 0;

    }


    /// <summary>
    /// Restores music and sound volumes from saved preferences, defaulting to 1, then derives the
    /// length from the live device before Microphone.End, since the position is only meaningful
    /// while recording. Example: position 23999 gives 23999 / 8000 = 2 seconds.
    /// </summary>
    void StopRecoding()
    {
        //BGM播放恢复正常音量
        SoundManager.Instance.BGMSetVolume(PlayerPrefs.GetFloat("volumeBGM", 1f));
        SoundManager.Instance.SoundSetVolume(PlayerPrefs.GetFloat("soundV", 1f), true);

        int pos = Microphone.GetPosition(null);

        if (Microphone.IsRecording(null))
        {
            audioLength = pos / SamplingRate;
        }
        else
        {
            audioLength = defaultLength;
        }

        //读取之前一定要停止录音，否则会报错，并且返回了空！
        Microphone.End(null);

        R_Tools.Debuger.Log(audioLength);

    }

    float begin_y;
    private float startLuYinTime;

    /// <summary>
    /// Starts the post-upload countdown and disables the button until Update sees it run out.
    /// </summary>
    void SetCurrentTime(float currTime)
    {
        currentTime = currTime;
        canDownTime = true;
        this.downTimeText.gameObject.SetActive(true);
        downTimeText.text = currentTime + "";
        transform.GetComponent<Button>().interactable = false;
    }

    /// <summary>
    /// Reads the whole clip buffer and copies the first (audioLength + 1) seconds into a new clip,
    /// padding with silence past the buffer end. Example: audioLength 3 gives 32000 samples, about
    /// 4 s; audioLength 15 gives 128000, whose last 8000 are zero.
    /// </summary>
    void UploadVoice()
    {
        float[] temp = new float[SamplingRate * defaultLength];
        clip.GetData(temp, 0);//取出录音数据

        //去掉末尾的空白语音
        float[] datas = new float[(audioLength + 1) * SamplingRate];
        for (int i = 0; i < datas.Length; i++)
        {
            datas[i] = i < temp.Length ? temp[i] : 0f;
        }

        AudioClip ac = AudioClip.Create("voice", SamplingRate * (audioLength + 1), clip.channels, SamplingRate, false);
        ac.SetData(datas, 0);

        //转成wav数据后再转成base64
        byte[] voiceData = WavUtility.FromAudioClip(ac);
        string voice = Convert.ToBase64String(voiceData);
        R_Tools.Debuger.LogError("录音时间长度>>" + ac.length);
        // The length reported is the new clip's whole seconds, e.g. 4 for a 32000-sample clip.
        VoiceInfoManager.Instance.UploadVoice(voice,(int)ac.length);
        
        record = false;
        // Starts the 3-second cooldown that Update counts through time, and SetCurrentTime
        // disables the button for a 4-second countdown.
        canSend = false;
        R_Tools.Debuger.Log("upload:" + time);
        //根据语音时间

        SetCurrentTime(4);
    }

    public void OnDrag(PointerEventData eventData)
    {
        R_Tools.Debuger.Log("eventData.position.y >> " + eventData.position.y + ",begin_y>>" + begin_y);

        // Unity screen y grows upward, so sliding more than 50 pixels up cancels. Sliding back
        // below that re-arms sending, only while this press records or was cancelled.
        if (!record && !moveOut)
            return;
        // Measured from begin_y, which is set on the press.
        if (eventData.position.y - begin_y > 50)
        {
            record = false;
            moveOut = true;
            startRecord.SetActive(false);
            cacenRecord.SetActive(true);
        }
        else
        {
            record = true;
            moveOut = false;
            startRecord.SetActive(true);
            cacenRecord.SetActive(false);
        }
    }

}
