/*
 * Counts myTime down each frame while UIDisplayTips.instance.IsShowTime is set, showing whole
 * seconds with an "S" suffix, then clears that flag once the count drops below zero.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 倒计时显示
/// </summary>
public class LeftTime : MonoBehaviour {
    //倒计时文本
    public Text ShowTime;
    //所等待的时间
    public float myTime;

    public static LeftTime instance;

    void Awake () {
        myTime = 0;
        instance = this;
    }

    public void OnEnable()
    {
        myTime = 0;
    }

    public void ShowDownTime(bool flat)
    {
        ShowTime.gameObject.SetActive(flat);
    }

    void Update()
    {
        if (UIDisplayTips.instance != null && UIDisplayTips.instance.IsShowTime)
        {
            //等待时间的计算
            myTime -= Time.deltaTime;
            // The int cast truncates toward zero, so 2.7 shows as "2S" and -0.3 as "0S".
            ShowTime.text = (int)myTime + "S";
            if (myTime < 0)
            {
                myTime = 0;
                UIDisplayTips.instance.IsShowTime = false;
            }
        }
    }
}
