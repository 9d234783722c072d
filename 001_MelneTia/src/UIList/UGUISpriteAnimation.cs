/*
 * Plays frames in a loop on the Image of the same object. Play and Stop both show frame 0, and
 * Update steps to the next frame once 1/FPS seconds have passed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 逐帧动画：播放时按 FPS 循环换 Image 的图，停止回到第一帧
/// </summary>
public class UGUISpriteAnimation : MonoBehaviour
{
    public List<Sprite> SpriteFrames = new List<Sprite>();
    public float FPS = 5;

    private bool mPlaying;
    private float mTime;
    private int mIndex;

    public void Play()
    {
        mPlaying = true;
        mTime = 0;
        SetFrame(0);
    }

    public void Stop()
    {
        mPlaying = false;
        SetFrame(0);
    }

    void Update()
    {
        if (!mPlaying || SpriteFrames.Count == 0)
            return;
        mTime += Time.deltaTime;
        if (mTime >= 1f / FPS)
        {
            // Subtracting the interval keeps the leftover time. At FPS 5 the interval is 0.2 s, so
            // 0.25 s shows one frame and carries 0.05 s over.
            mTime -= 1f / FPS;
            SetFrame((mIndex + 1) % SpriteFrames.Count);
        }
    }

    void SetFrame(int index)
    {
        mIndex = index;
        // With no frames the index is stored but the sprite is left unchanged.
        if (index < SpriteFrames.Count)
            GetComponent<Image>().sprite = SpriteFrames[index];
    }
}
