/*
 * Sends and plays chat voice clips. UploadVoice posts the recording to a web server, and a reply
 * with status "0" carries a voiceId. That id and the length in seconds are sent to the friend as
 * an audio chat message. CommonDownloadVoiceCallBack fetches a clip by voiceId, decodes the 16-bit
 * PCM WAV bytes and keeps it in a cache for later plays.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Framework;
using LitJson;
using MelneTia.UI;
using UnityEngine;

/// <summary>
/// 语音聊天：录音上传到网页服务器后发一条语音消息（内容 "voiceId|秒数"），播放时按 voiceId 下载
/// </summary>
public class VoiceInfoManager
{
    private static VoiceInfoManager _instance;

    /// <summary>
    /// Created on first access and shared afterwards.
    /// </summary>
    public static VoiceInfoManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new VoiceInfoManager();
            }
            return _instance;
        }
    }

    //下载完成后设置声音
    public Action<AudioClip, AudioSource> setVoice;

    //已下载的语音 [voiceId, 声音]
    private Dictionary<int, AudioClip> voiceClips = new Dictionary<int, AudioClip>();

    /// <summary>
    /// voice 是 base64 的 WAV，time 是秒数；发给当前聊天的好友
    /// </summary>
    public void UploadVoice(string voice, int time)
    {
        WWWForm form = new WWWForm();
        form.AddField("userId", LoginDataMode.GetInstance().mLoginResponse.userId);
        form.AddField("time", time);
        form.AddField("voice", voice);
        // The friend id is read now, so the message still goes to the friend who was open when
        // recording ended.
        TTUIRoot.Instance.StartCoroutine(Upload(form, FriendDataMode.GetInstance().currentchatFriend.iUserID, time));
    }

    IEnumerator Upload(WWWForm form, int friendId, int time)
    {
        WWW www = new WWW(AppConst.GetVoiceUploadAddress(), form);
        yield return www;
        // On a network error nothing is sent and no tip is shown; only the log records it.
        if (www.error != null)
        {
            R_Tools.Debuger.LogError("语音上传失败：" + www.error);
            yield break;
        }
        JsonData jd = JsonMapper.ToObject(www.text);
        // Any status other than "0" shows the server's msg and sends nothing.
        if (jd["status"].ToString() != "0")
        {
            UIBoxPanel.Instance.ShowTip(jd["msg"].ToString(), FlyType.Fly_Down2Up);
            yield break;
        }
        string voiceId = jd["data"]["voiceId"].ToString();
        // Content is voiceId and seconds joined by a bar, e.g. 123 and 5 give "123|5".
        ChatSystemDataMode.GetInstance().SendLogonSendChatMsgReq(voiceId + "|" + time, friendId, CHAT_TYPE.Person, CHAT_Content.Audio);
    }

    /// <summary>
    /// A cached clip is handed back at once. Otherwise the callback runs after the download, and
    /// the clip is cached first. Two requests for the same id before it is cached download it
    /// twice, and the later one replaces the cache entry.
    /// </summary>
    public void CommonDownloadVoiceCallBack(int voiceId, AudioSource source, Action<AudioClip, AudioSource> callBack)
    {
        AudioClip clip;
        if (voiceClips.TryGetValue(voiceId, out clip))
        {
            callBack(clip, source);
            return;
        }
        TTUIRoot.Instance.StartCoroutine(CommonTool.RequestWWW(AppConst.GetVoiceDownloadAddress(voiceId), (www) =>
        {
            clip = ToAudioClip(voiceId.ToString(), www.bytes);
            voiceClips[voiceId] = clip;
            callBack(clip, source);
        }));
    }

    /// <summary>
    /// 16 位 PCM 的 WAV（44 字节的头，WavUtility 写的格式）转成声音
    /// </summary>
    static AudioClip ToAudioClip(string name, byte[] wav)
    {
        // Reads the standard WAV header fields: channel count at byte 22, sample rate at 24 and
        // data size at 40. Samples start at 44.
        int channels = BitConverter.ToInt16(wav, 22);
        int frequency = BitConverter.ToInt32(wav, 24);
        // Two bytes per sample, so 88200 data bytes give 44100 samples.
        float[] samples = new float[BitConverter.ToInt32(wav, 40) / 2];
        for (int i = 0; i < samples.Length; i++)
        {
            // Dividing by 32767 maps each sample to about -1..1.
            samples[i] = BitConverter.ToInt16(wav, 44 + i * 2) / (float)short.MaxValue;
        }
        // The clip length is counted per channel, so 44100 stereo samples make 22050 frames.
        AudioClip clip = AudioClip.Create(name, samples.Length / channels, channels, frequency, false);
        clip.SetData(samples, 0);
        return clip;
    }
}
