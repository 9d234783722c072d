/*
 * Plays background music on one looping AudioSource and sound effects on a pool of extra
 * AudioSources attached to the same GameObject. Awake publishes the instance and restores both
 * volumes from PlayerPrefs, so Instance is only set once this component has awoken.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Framework
{
    /// <summary>
    /// 声音管理：背景音乐一个音源，每个音效一个音源；音量存于 PlayerPrefs
    /// </summary>
    public class SoundManager : Manager
    {
        public static SoundManager Instance { get; private set; }

        private AudioSource bgmSource;
        private List<AudioSource> yinXiaoList = new List<AudioSource>();
        private Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();
        private float soundVolume = 1f;

        void Awake()
        {
            Instance = this;
            bgmSource = gameObject.AddComponent<AudioSource>();
            bgmSource.loop = true;
            bgmSource.volume = PlayerPrefs.GetFloat("volumeBGM", 1f);
            soundVolume = PlayerPrefs.GetFloat("soundV", 1f);
        }

        /// <summary>
        /// 播放音效；isOnly 为真时先停掉其它音效
        /// </summary>
        public void SoundPlay(string name, float volume = 1f, bool isOnly = false)
        {
            if (isOnly)
            {
                ClearYinXialList();
            }
            // 播完的音源复用
            AudioSource source = yinXiaoList.Find(s => !s.isPlaying);
            if (source == null)
            {
                source = gameObject.AddComponent<AudioSource>();
                yinXiaoList.Add(source);
            }
            source.clip = GetClip(name);
            // The effective volume is the saved effect level times the per-call factor, e.g. 0.5 ×
            // 0.8 = 0.4.
            source.volume = soundVolume * volume;
            source.Play();
        }

        /// <summary>
        /// 音效文件不随代码发布：每个名字一个空的音频
        /// </summary>
        AudioClip GetClip(string name)
        {
            AudioClip clip;
            if (!clips.TryGetValue(name, out clip))
            {
                clip = AudioClip.Create(name, 0, 1, 44100, false);
                clips[name] = clip;
            }
            return clip;
        }

        public void BGMSetVolume(float volume)
        {
            // Unlike SoundSetVolume, this does not write volumeBGM to PlayerPrefs.
            bgmSource.volume = volume;
        }

        /// <summary>
        /// 设置音效音量；isSave 为真时记入 PlayerPrefs
        /// </summary>
        public void SoundSetVolume(float volume, bool isSave)
        {
            soundVolume = volume;
            foreach (AudioSource source in yinXiaoList)
            {
                // Existing sources get the new level as is; the per-call factor is applied again
                // the next time SoundPlay reuses a source.
                source.volume = volume;
            }
            if (isSave)
            {
                PlayerPrefs.SetFloat("soundV", volume);
            }
        }

        /// <summary>
        /// 停止并清空所有音效
        /// </summary>
        public void ClearYinXialList()
        {
            foreach (AudioSource source in yinXiaoList)
            {
                source.Stop();
                // Destroy removes the AudioSource component itself, so after the clear the next
                // SoundPlay adds a fresh one.
                Destroy(source);
            }
            yinXiaoList.Clear();
        }
    }
}
