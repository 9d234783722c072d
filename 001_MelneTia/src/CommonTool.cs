/*
 * Static helpers for the UI: turning fixed char arrays and fen amounts into text, and formatting
 * Unix-second timestamps. Also pooling list-row children under a parent, running web requests as
 * coroutines, DOTween-based delays, and format checks for phone numbers, Chinese text and ID
 * numbers. The timestamp formatters route through GetDataTime and GetTimeFormat, so those
 * displayed times use the device's time zone. The row pool treats inactive children as free:
 * callers hide rows with HideAllUIGridChild, then each Get call reactivates a hidden row or
 * instantiates the prefab. The web helpers only run when started as coroutines on a MonoBehaviour.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using DG.Tweening;
using R_Tools;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 通用工具：金额、时间、名字、列表子物体、网络请求、延时与校验
/// </summary>
public static class CommonTool
{
    #region 字符与金额

    /// <summary>
    /// 定长字符数组转字符串，到第一个'\0'为止
    /// </summary>
    public static string GetStringByCharArray(char[] chars)
    {
        if (chars == null)
        {
            return string.Empty;
        }
        // No '\0' means the array is full, so the whole array is used; a leading '\0' gives an
        // empty string.
        int end = Array.IndexOf(chars, '\0');
        return new string(chars, 0, end < 0 ? chars.Length : end);
    }

    /// <summary>
    /// 分转元，两位小数：1234 -> "12.34"
    /// </summary>
    public static string ShowMoneyFenToYuan(long fen)
    {
        // Decimal division avoids binary rounding. Example: 5 gives "0.05" and -250 gives "-2.50".
        // The invariant culture keeps the dot as separator.
        return (fen / 100m).ToString("0.00", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// 名字超过 length 个字符时截断并加"..."
    /// </summary>
    public static string GetShortNiceName(string name, int length)
    {
        // A null name comes back as null. Example: ("abcdef", 4) gives "abcd...", so the result
        // can be length plus three characters.
        if (name == null || name.Length <= length)
        {
            return name;
        }
        return name.Substring(0, length) + "...";
    }

    public static string GetShortNiceIDName(string name, int length)
    {
        return GetShortNiceName(name, length);
    }

    /// <summary>
    /// 抢到的金额（分）的尾数等于雷号即中雷
    /// </summary>
    public static bool IsBombMoney(int mine, int money)
    {
        // Example: money 1237 with mine 7 is a hit, and 1230 hits mine 0. A negative amount gives
        // a negative remainder, which matches no non-negative mine.
        return money % 10 == mine;
    }

    public static string GetOrderStatusTip(int status)
    {
        switch (status)
        {
            case 0: return "待支付";
            case 1: return "充值成功";
            // Every status other than 0 and 1 falls here.
            default: return "充值失败";
        }
    }

    public static string GetWithdrawStatusTip(int status)
    {
        switch (status)
        {
            case 0: return "审核中";
            case 1: return "提现成功";
            default: return "提现失败";
        }
    }

    #endregion

    #region 时间（秒级时间戳，本地时区）

    public static DateTime GetDataTime(uint time)
    {
        // Converts Unix seconds to the device's local time, so the same timestamp reads
        // differently in another time zone.
        return DateTimeOffset.FromUnixTimeSeconds(time).LocalDateTime;
    }

    public static int GetLocalTimeToInt(DateTime time)
    {
        // A DateTime of Local or Unspecified kind is read as local time and a Utc one as UTC; the
        // seconds are then cast to int.
        return (int)new DateTimeOffset(time).ToUnixTimeSeconds();
    }

    public static int GetLocSystemTime()
    {
        return GetLocalTimeToInt(DateTime.Now);
    }

    public static int GetDateTimeIntByFormatString(string format, string time)
    {
        // ParseExact throws FormatException when time does not fit format. The parsed value has
        // Unspecified kind and is taken as local time.
        return GetLocalTimeToInt(DateTime.ParseExact(time, format, CultureInfo.InvariantCulture));
    }

    public static string GetTimeFormat(uint time, string format)
    {
        return GetDataTime(time).ToString(format);
    }

    public static bool IsToDay(uint time)
    {
        // Compares calendar days in local time, so a message from 23:59 yesterday is not today
        // even if it is only a minute old.
        return GetDataTime(time).Date == DateTime.Now.Date;
    }

    public static bool IsSameDayMinute(uint time1, uint time2)
    {
        // Formatting to the minute makes seconds irrelevant: 10:05:01 and 10:05:59 on one day are
        // equal, but 10:05:59 and 10:06:00 are not.
        return GetTimeFormat(time1, "yyyyMMddHHmm") == GetTimeFormat(time2, "yyyyMMddHHmm");
    }

    /// <summary>
    /// 聊天时间：今天的只显示时分
    /// </summary>
    public static string GetChatShowTime(uint time)
    {
        return GetTimeFormat(time, IsToDay(time) ? "HH:mm" : "yyyy-MM-dd HH:mm");
    }

    public static string GetQiangShowTime(uint time)
    {
        return GetTimeFormat(time, "HH:mm:ss");
    }

    public static string GetYearMonthDay(uint time)
    {
        return GetTimeFormat(time, "yyyy-MM-dd");
    }

    public static string GetYear_Month_Data_Time(uint time, bool showTime)
    {
        return GetTimeFormat(time, showTime ? "yyyy-MM-dd HH:mm" : "yyyy-MM-dd");
    }

    #endregion

    #region 列表子物体

    public static void HideAllUIGridChild(GameObject parent)
    {
        // Only direct children are hidden, which marks them as free for GetFreeChild; nothing is
        // destroyed.
        foreach (Transform child in parent.transform)
        {
            child.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 取一个隐藏的子物体（名字在 filter 里的除外），没有就用 prefab 新建，返回时已激活
    /// </summary>
    static GameObject GetFreeChild(GameObject parent, GameObject prefab, ICollection<string> filter)
    {
        // Direct children are scanned in sibling order. The first inactive one whose name is not
        // in filter is reactivated and returned, so the next call cannot return it again.
        foreach (Transform child in parent.transform)
        {
            if (!child.gameObject.activeSelf && (filter == null || !filter.Contains(child.name)))
            {
                child.gameObject.SetActive(true);
                return child.gameObject;
            }
        }
        // With no free child, a new copy of prefab is made under parent. Unity names such copies
        // with a "(Clone)" suffix, which matters when matching filter names.
        GameObject go = UnityEngine.Object.Instantiate(prefab, parent.transform);
        go.SetActive(true);
        return go;
    }

    public static GameObject GetUIGridChildByChildPrefab(GameObject parent, GameObject prefab)
    {
        return GetFreeChild(parent, prefab, null);
    }

    public static GameObject GetUIGridChildByChildPrefabButName(GameObject parent, GameObject prefab, string butName)
    {
        return GetFreeChild(parent, prefab, new[] { butName });
    }

    public static GameObject GetUIGridChildByChildPrefabButNameDic(GameObject parent, GameObject prefab, Dictionary<string, string> butNames)
    {
        // Only the dictionary's keys are used as the names to skip.
        return GetFreeChild(parent, prefab, butNames.Keys);
    }

    public static List<GameObject> GetUIGridChildListButFilter(GameObject parent, GameObject prefab, Dictionary<string, string> butNames, int count)
    {
        List<GameObject> list = new List<GameObject>();
        // Each call reactivates the child it returns, so the loop yields count distinct rows,
        // reusing hidden ones first.
        for (int i = 0; i < count; i++)
        {
            list.Add(GetFreeChild(parent, prefab, butNames.Keys));
        }
        return list;
    }

    public static List<GameObject> GetUIGridChildList(GameObject parent, GameObject prefab, string butName, int count)
    {
        // Wraps butName in a one-entry dictionary so the filtered list version does the work.
        return GetUIGridChildListButFilter(parent, prefab, new Dictionary<string, string> { { butName, butName } }, count);
    }

    #endregion

    #region 网络与图片

    /// <summary>
    /// 请求网址，成功后回调；失败只记日志
    /// </summary>
    public static IEnumerator RequestWWW(string url, Action<WWW> callBack)
    {
        WWW www = new WWW(url);
        yield return www;
        // On error the callback is skipped, and only the log records the failure.
        if (www.error != null)
        {
            Debuger.LogError("请求失败：" + url + " " + www.error);
            yield break;
        }
        callBack(www);
    }

    /// <summary>
    /// 请服务端给手机发验证码：发出后回调 sent 并提示，否则提示服务端的消息
    /// </summary>
    public static void RequestSmsCode(string phone, Action sent)
    {
        // The request coroutine runs on TTUIRoot's instance and ends if that object is destroyed.
        MelneTia.UI.TTUIRoot.Instance.StartCoroutine(RequestWWW(Framework.AppConst.GetduanXinCodeAddress(phone), (WWW www) =>
        {
            // The reply must be JSON, and a "status" of "0" (compared as text) means the code was
            // sent. Without status 0 and without "msg", nothing is shown and sent is not called.
            LitJson.JsonData data = LitJson.JsonMapper.ToObject(www.text);
            if (data.Keys.Contains("status") && data["status"].ToString() == "0")
            {
                sent?.Invoke();
                UIBoxPanel.Instance.ShowTip("验证码已发出", FlyType.Fly_Down2Up);
            }
            else if (data.Keys.Contains("msg"))
            {
                UIBoxPanel.Instance.ShowTip(data["msg"].ToString(), FlyType.Fly_Down2Up);
            }
        }));
    }

    public static IEnumerator LoadSprit(string url, Action<Sprite> callBack)
    {
        // Yielding the nested enumerator makes Unity finish the request before this coroutine
        // ends. When the request fails, callBack is not called.
        yield return RequestWWW(url, www =>
        {
            Texture2D tex = www.texture;
            // The sprite covers the whole texture, with a centered pivot.
            callBack(Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f)));
        });
    }

    /// <summary>
    /// 下载图片显示在 go 的 Image 上
    /// </summary>
    public static IEnumerator LoadImg(string url, GameObject go)
    {
        // go must carry an Image component when the download finishes.
        yield return LoadSprit(url, sprite => go.GetComponent<Image>().sprite = sprite);
    }

    /// <summary>
    /// 本地缓存目录，不存在则创建
    /// </summary>
    public static string GetLocalCatchDir(EnumManager.CatchType type)
    {
        string dir = Application.persistentDataPath + "/Catch";
        if (type != EnumManager.CatchType.All)
        {
            // The enum name becomes the folder name: Chat gives .../Catch/Chat, while All stays at
            // .../Catch.
            dir += "/" + type;
        }
        // CreateDirectory also creates missing parent folders and does nothing when the folder
        // exists, so calling this each time is fine.
        Directory.CreateDirectory(dir);
        return dir;
    }

    #endregion

    #region 动画与延时

    public static Tween DelayExcuteCallBack(float delay, TweenCallback callBack)
    {
        // Tweens a throwaway value from 0 to 1 over delay seconds only to get a timed OnComplete.
        // Killing the returned tween before it ends means the callback does not run.
        return DOTween.To(() => 0f, x => { }, 1f, delay).OnComplete(callBack);
    }

    /// <summary>
    /// 在 duration 秒内把数值从 from 变到 to，每帧回调 update
    /// </summary>
    public static Tweener ValueTo(float from, float to, float duration, Action<float> update, TweenCallback complete)
    {
        // DOTween needs a getter and setter, so the captured local carries the current value
        // between frames. Example: from 0 to 100 over 2 seconds with linear ease reports about 50
        // after 1 second.
        float value = from;
        return DOTween.To(() => value, x => { value = x; update(x); }, to, duration).SetEase(Ease.Linear).OnComplete(complete);
    }

    public static Tweener DOLocalMoveX(Transform target, float endValue, float duration, bool snapping, TweenCallback complete)
    {
        // With snapping, positions are rounded to whole units while moving.
        return target.DOLocalMoveX(endValue, duration, snapping).SetEase(Ease.Linear).OnComplete(complete);
    }

    #endregion

    #region 校验

    public static bool IsMobileNumber(string number)
    {
        // Matches exactly eleven digits: a 1, then a digit from 3 to 9, then nine more digits.
        return Regex.IsMatch(number, @"^1[3-9]\d{9}$");
    }

    public static bool IsHanZi(string text)
    {
        // Every character must lie in the CJK range U+4E00 to U+9FA5, so an empty string, digits
        // or punctuation fail.
        return Regex.IsMatch(text, @"^[\u4e00-\u9fa5]+$");
    }

    /// <summary>
    /// 18位身份证号：出生日期有效，末位校验码正确
    /// </summary>
    public static bool CheckChinaIDCardNumberFormat(string id)
    {
        // Requires seventeen digits and then a digit or X/x, so 15-digit numbers are rejected.
        if (!Regex.IsMatch(id, @"^\d{17}[\dXx]$"))
        {
            return false;
        }
        DateTime birth;
        // The eight characters after the first six must form a real calendar date, which rejects
        // month 13 or February 30.
        if (!DateTime.TryParseExact(id.Substring(6, 8), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out birth))
        {
            return false;
        }
        int[] weights = { 7, 9, 10, 5, 8, 4, 2, 1, 6, 3, 7, 9, 10, 5, 8, 4, 2 };
        int sum = 0;
        for (int i = 0; i < 17; i++)
        {
            sum += (id[i] - '0') * weights[i];
        }
        // The weighted sum of the first 17 digits, mod 11, indexes the expected check character.
        // Example: a sum of 35 leaves 2, which expects 'X'; remainder 0 expects '1' and 10 expects
        // '2'. A lowercase x passes after upper-casing.
        return "10X98765432"[sum % 11] == char.ToUpper(id[17]);
    }

    #endregion
}
