/*
 * Scratch MonoBehaviour whose methods each exercise one piece of the client and log the result.
 * The two web tests build a signed query string. Parameters go into a dictionary, and every key
 * except uuid and sign is sorted ordinally, with uuid appended last. The pairs are joined with &,
 * hashed with Util.md5, Base64-encoded and appended as sign, and the URL is fetched in a coroutine
 * that logs the reply. Other methods round-trip JSON between MiniJSON and LitJson, look up a bank
 * name from a typed card number, and log RectTransform sizes, Rect overlaps and a DOTween flip.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using Framework;
using System;
using DG.Tweening;
using R_Tools;

public class DorleviaTest : MonoBehaviour
{
    /// <summary>
    /// Read only by OverlapsTest, which null-checks it before logging its RectTransform.
    /// </summary>
    public Image testImg;
    /// <summary>
    /// Flipped by TestOpeningImg; while it is null that method does nothing.
    /// </summary>
    public Transform OpeningImg;

    /// <summary>
    /// Card-number field whose changes TestBankYinHang routes to OnInputValueChanged, which writes
    /// the looked-up name into InptBankName.
    /// </summary>
    public InputField InptAccount;
    public InputField InptBankName;

    void Start()
    {
        // Logs 8 and 9223372036854775807, the fixed C# size and maximum of long.
        Debuger.Log("sizeof(long):" + sizeof(long) + ",long.MaxValue:" + long.MaxValue);
    }


    public void TestSigeWeb22()
    {
        var webAddress = AppConst.GetWeb() + "/hm_ucenter/web/index.php?";
        //需签名参数
        Dictionary<string, string> argDic = new Dictionary<string, string>();
        argDic.Add("api", "notice");
        argDic.Add("action", "specialNoticeList");
        argDic.Add("timestamp", CommonTool.GetLocSystemTime().ToString());

        // The empty sign slot is skipped when keys are gathered for signing, so it never enters
        // the hashed string.
        argDic.Add("sign", string.Empty);

        argDic.Add("uuid", "YOUR_APP_UUID");

        //定义一组参数list用于存储
        List<string> ps = new List<string>();
        // Gathers every key but uuid and sign; here that leaves api, action and timestamp, which
        // the ordinal sort turns into action, api, timestamp.
        foreach (string key in argDic.Keys)
        {
            if (key != "uuid" && key != "sign")
            {
                ps.Add(key);
            }
        }
        string[] sortArray = ps.ToArray();
        //按首字母排序
        Array.Sort(sortArray, string.CompareOrdinal);

        ps.Add("uuid");//放到排序最后
        //按首字母排序后，参数放到数组里
        string[] args = new string[sortArray.Length + 1];
        for (int i = 0; i < sortArray.Length; i++)
        {
            args[i] = sortArray[i];
        }
        // uuid goes after the sorted keys whatever its letters, so the signed string always ends
        // with it.
        args[sortArray.Length] = "uuid";//放到排序最后

        string arg = "";
        // Joins the pairs with & and no trailing one. Example:
        // "action=specialNoticeList&api=notice&timestamp=...&uuid=YOUR_APP_UUID".
        for (int i = 0; i < args.Length; i++)
        {
            string item = string.Format("{0}={1}", args[i], argDic[args[i]]);
            if (i != args.Length - 1)
            {
                item = string.Format("{0}&", item);
            }
            arg = string.Format("{0}{1}", arg, item);
        }

        // The digest covers only the joined pairs; sign is appended afterwards, so it is not part
        // of its own input.
        string signIn = Util.md5(arg);

        arg = string.Format("{0}&{1}={2}", arg, "sign", Base64.EncodeBase64(signIn));

        var wwwAddress = string.Format("{0}{1}", webAddress, arg);//完整路径


        // RequestWWW runs as a coroutine on this component and passes the finished request to the
        // callback, which logs its text.
        StartCoroutine(CommonTool.RequestWWW(wwwAddress, www =>
        {
            Debuger.LogError("收到>>>" + www.text);
        }));
    }
    public void TestSigeWeb()
    {
        // Random.Range with int arguments excludes the maximum, so this yields 1 to 32; the md5 of
        // that text becomes the random parameter.
        var randomVal = UnityEngine.Random.Range(1, 33).ToString();

        var webAddress = AppConst.GetWeb() + "/hm_ucenter/web/index.php?";
        //需签名参数
        Dictionary<string, string> argDic = new Dictionary<string, string>();
        argDic.Add("api", "notice");
        argDic.Add("userID", "124019");
        argDic.Add("sign", string.Empty);
        argDic.Add("uuid", "YOUR_APP_UUID");
        argDic.Add("timestamp", CommonTool.GetLocSystemTime().ToString());


        argDic.Add("num", "10");
        argDic.Add("random", Util.md5(randomVal));
        argDic.Add("action", "normalNoticeList");
        argDic.Add("deviceType", "1");


        //定义一组参数list用于存储
        List<string> ps = new List<string>();
        // With these eight keys, ordinal sorting gives action, api, deviceType, num, random,
        // timestamp, userID, and uuid is then placed after userID.
        foreach (string key in argDic.Keys)
        {
            if (key != "uuid" && key != "sign")
            {
                ps.Add(key);
            }
        }
        string[] sortArray = ps.ToArray();
        //按首字母排序
        Array.Sort(sortArray, string.CompareOrdinal);

        ps.Add("uuid");//放到排序最后
        //按首字母排序后，参数放到数组里
        string[] args = new string[sortArray.Length + 1];
        for (int i = 0; i < sortArray.Length; i++)
        {
            args[i] = sortArray[i];
        }
        args[sortArray.Length] = "uuid";//放到排序最后

        string arg = "";
        // Same join as in TestSigeWeb22: each key=value pair gets a trailing & except the last.
        for (int i = 0; i < args.Length; i++)
        {
            string item = string.Format("{0}={1}", args[i], argDic[args[i]]);
            if (i != args.Length - 1)
            {
                item = string.Format("{0}&", item);
            }
            arg = string.Format("{0}{1}", arg, item);
        }

        string signIn = Util.md5(arg);

        arg = string.Format("{0}&{1}={2}", arg, "sign", Base64.EncodeBase64(signIn));

        var wwwAddress = string.Format("{0}{1}", webAddress, arg);//完整路径

        // Logs a fixed reference request line next to the assembled URL so the two can be compared
        // by eye.
        Debuger.LogError("原来:http://ht.zalsaria.example/hm_ucenter/web/index.php?api=notice&userID=124019&sign=MDg1OWM2ZDJhNWMyZDk4ZDFkNjg0MGMxOTIyN2ZkNzc%3D&uuid=YOUR_APP_UUID&timestamp=1548300333&num=10&random=M66cZR9KV3qE0n&action=normalNoticeList&deviceType=1");
        Debuger.LogError("拼接:" + wwwAddress);


        StartCoroutine(CommonTool.RequestWWW(wwwAddress, www =>
        {
            Debuger.LogError("收到>>>" + www.text);
        }));
    }

    /// <summary>
    /// 创建json数据
    /// </summary>
    public void CreateJsonData()
    {
        int[] mines = { 0, 1, 2, 3, 4, 5 };

        JsonData jd = new JsonData();
        // Setting the type to Object up front makes ToJson emit an object even before any key is
        // set.
        jd.SetJsonType(JsonType.Object);
        jd["money"] = 1000;

        // MiniJSON encodes the int array to JSON text and LitJson parses it back, giving a
        // JsonData array that can be nested under the mine key.
        jd["mine"] = LitJson.JsonMapper.ToObject(MiniJSON.jsonEncode(mines));
        jd["count"] = 9;
        jd["pwd"] = "ad221flejsdfie12233";

        Debuger.LogError(jd.ToJson());
    }

    private void TestBankYinHang()
    {
        // Subscribes the card-number handler to every edit of the account field.
        InptAccount.onValueChanged.AddListener(OnInputValueChanged);
    }

    private void OnInputValueChanged(string arg0)
    {
        if (arg0 != string.Empty)
        {
            var resultCharArray = arg0.ToCharArray();
            // Only lengths 6 to 9 trigger a lookup; shorter or longer input, like empty input,
            // leaves InptBankName unchanged.
            if (resultCharArray.Length >= 6 && resultCharArray.Length < 10)
            {
                var name = BankInfo.GetBankName(resultCharArray, 0);
                // A null or empty result also keeps the previous bank name in the field.
                if (name != null && name != string.Empty)
                {
                    InptBankName.text = name;
                    Debuger.LogError("name>>>" + name);

                }
            }

        }
    }

    /// <summary>
    /// Logs sizeDelta and rect now and again after DelayExcuteCallBack's delay of 2; the two differ
    /// when the anchors are apart, because sizeDelta is measured relative to the anchor span.
    /// </summary>
    private void TestRect()
    {
        Debug.Log("sizeDelta>>" + GetComponent<RectTransform>().sizeDelta);
        Debug.Log("rect>>" + GetComponent<RectTransform>().rect);
        Debug.Log("------------------------------------");

        CommonTool.DelayExcuteCallBack(2, delegate ()
        {
            Debug.Log("sizeDelta>>" + GetComponent<RectTransform>().sizeDelta);
            Debug.Log("rect>>" + GetComponent<RectTransform>().rect);

        });
    }

    private void TestJsonText()
    {
        string ss = "{\"count\":7,\"info\":[[118005,1541234496,447,false]],\"mine\":5,\"money\":5500,\"rest\":5053}";
        // MiniJSON decodes to plain objects, which are re-encoded and parsed by LitJson; the
        // result is not kept, so the call only shows whether the round trip throws.
        object jsoninfo = MiniJSON.jsonDecode(ss);
        JsonMapper.ToObject(MiniJSON.jsonEncode(jsoninfo));
    }


    private void TestOpeningImg()
    {
        if (OpeningImg != null)
        {
            // Each of the 4 loops scales x from its start value to -1 over 0.2 seconds, linearly;
            // with DOTween's default restart looping that takes 0.8 seconds in all, after which
            // the scale is reset to one.
            OpeningImg.DOScaleX(-1, 0.2f).SetEase(Ease.Linear).SetLoops(4).SetAutoKill(true).OnComplete(delegate ()
            {
                Debug.LogError("动画结束");
                OpeningImg.transform.localScale = Vector3.one;
            });
        }
    }


    private void SaveJsonTest()
    {
    }


    private void OverlapsTest()
    {
        if (testImg != null)
        {
            Debug.Log(testImg.transform.GetComponent<RectTransform>().rect);
            Debug.Log(testImg.transform.GetComponent<RectTransform>().anchoredPosition);
        }
        // Rect takes x, y, width and height, so rt1 covers y from -988 to 0 across x 0 to 750.
        Rect rt1 = new Rect(0, -988, 750, 988);//屏幕位置
        Rect rt2 = new Rect(0, -115, 750, 130);
        Rect rt3 = new Rect(0, -245, 750, 645);
        Rect rt4 = new Rect(0, -890, 750, 300);
        Rect rt5 = new Rect(0, -1190, 750, 988);
        // rt2 spans y -115 to 15, rt3 -245 to 400, rt4 -890 to -590 and rt5 -1190 to -202; each
        // crosses rt1's range, so m1 to m4 all log.
        if (rt2.Overlaps(rt1))
        {
            Debug.LogError("m1");
        }
        if (rt3.Overlaps(rt1))
        {
            Debug.LogError("m2");
        }
        if (rt4.Overlaps(rt1))
        {
            Debug.LogError("m3");
        }
        if (rt5.Overlaps(rt1))
        {
            Debug.LogError("m4");
        }


        Debug.LogError("-----------------------------------------");

        // Overlaps tests both rects' edges the same way from either side, so this block logs the
        // same four lines as the first.
        if (rt1.Overlaps(rt2))
        {
            Debug.LogError("m1");
        }
        if (rt1.Overlaps(rt3))
        {
            Debug.LogError("m2");
        }
        if (rt1.Overlaps(rt4))
        {
            Debug.LogError("m3");
        }
        if (rt1.Overlaps(rt5))
        {
            Debug.LogError("m4");
        }
        Debug.LogError("-----------------------------------------");
    }

    void Update()
    {

    }


    void OnGUI()
    {
        // GUI coordinates start at the top-left, so a y of -100 puts the top 100 pixels of this
        // 750 by 500 box off screen; OnGUI redraws it on every GUI event.
        GUI.Box(new Rect(0, -100, 750, 500), "This is a title11");
    }


}
