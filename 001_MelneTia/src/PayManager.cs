/*
 * Starts a purchase for a good. The value of and_buy_channel picks the flow, and the order request
 * is built from a payAction entry, the user id, the amount and the escaped goods name. On channel
 * 0 the JSON reply is repacked and handed to the Android activity's RequestPay, which is told to
 * report back through GameManager.WeiXinPayBack. Other channels open the reply's URL in the
 * browser. A failed status shows the server's message as a tip. Start must run before a channel-0
 * purchase, since it caches the activity in jo.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using R_Tools;
using LitJson;

public class PayManager : Manager {
    private static PayManager instance;
    [HideInInspector]
    public string[] productID = new string[]{"com.coupon.6", "com.coupon.18", "com.coupon.30", "com.coupon.68", "com.coupon.128", "com.coupon.328"};
    [HideInInspector]
    public string[] payAction = new string[]{"Order_15173", "Order", "apple_order"};
    private AndroidJavaClass jc;
    private AndroidJavaObject jo;
    [HideInInspector]
    public int and_buy_channel;
    [HideInInspector]
    public int ios_buy_channel;

    /// <summary>
    /// Resolved lazily from the object named "GameManager", so that object must carry this
    /// component.
    /// </summary>
    public static PayManager Instance {
        get {
            if (instance==null) {
                instance= GameObject.Find("GameManager").GetComponent<PayManager>();
            }
            return instance;
        }
    }

    void Start() {
        InitData();
        // The object must survive scene loads, because the native side reports back by object
        // name.
        DontDestroyOnLoad(gameObject);
            InitANDROID();
    }
    void InitData() {
        // Both channels are set to 1, so BuyGoodInfo takes the H5 path unless the value is changed
        // later.
        and_buy_channel = 1;
        ios_buy_channel = 1;
        Debuger.Log("当前支付方式and_buy_channel："+and_buy_channel+",ios_buy_channel:"+ios_buy_channel);
      }

    void InitANDROID() {
        // jo holds the current Android activity, the receiver of the RequestPay call.
        jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        Debuger.LogError("InitANDROID " + jo.GetType().ToString());
    }

    public void BuyGoodInfo(GoodInfo gdInfo) {
        // A value of 0 selects the native order flow with payAction[0]; any other value selects
        // the browser flow with payAction[1].
        if (and_buy_channel == 0) {
            StartCoroutine(IEBuyShopFromOrder15173(gdInfo));
        } else {
            StartCoroutine(IEBuyShopFromWX_H5(gdInfo));
        }
    }

    //H5 wx支付for android
    IEnumerator IEBuyShopFromWX_H5(GoodInfo goodData) {
        WWW www = new WWW(Framework.AppConst.GetPayOrderAddress(payAction[1], LoginDataMode.GetInstance().mLoginResponse.userId, goodData.consumeNum, WWW.EscapeURL(goodData.buyGoods)));
        yield return www;
        CallRequestPayDataH5(goodData, www.text);
    }


    IEnumerator IEBuyShopFromWX(GoodInfo goodData, int platType) {
        yield break;
    }

    public void CallRequestPayDataH5(GoodInfo goodData, string jsonText) {
        if (string.IsNullOrEmpty(jsonText)) {
            return;
        }
        // The reply must contain "status" as an integer and "msg"; a status of 1 must also carry
        // "url".
        JsonData reqInfo = JsonMapper.ToObject(jsonText.Trim());
        int status = int.Parse(reqInfo["status"].ToString());
        string msg = reqInfo["msg"].ToString();

        if (status == 1) {
            string landingUrl = reqInfo["url"].ToString();
            // The url arrives escaped and is decoded as UTF-8 before it is opened.
            landingUrl = WWW.UnEscapeURL(landingUrl, System.Text.Encoding.GetEncoding("utf-8"));
            Debuger.Log("支付跳转>>>" + landingUrl);
            Application.OpenURL(landingUrl);
        } else {
            UIBoxPanel.Instance.ShowTip(msg, FlyType.Fly_Down2Up);
        }
    }

    public void CallRequestPayData(GoodInfo goodData, string jsonText) {
        Dictionary<string, string> dic = new Dictionary<string, string>();
        if (string.IsNullOrEmpty(jsonText)) {
            return;
        }
        JsonData reqInfo = JsonMapper.ToObject(jsonText.Trim());
        int status = int.Parse(reqInfo["status"].ToString());
        if (status == 1) {
            JsonData reqData = reqInfo["array"];

            string appId = string.Empty;
            string partnerId = string.Empty;
            string nonceStr = string.Empty;
            string prepayId = string.Empty;

            // A null entry leaves the field as an empty string; timeStamp, packageValue, order_sn
            // and sign below are read without this check.
            if (reqData["appId"] != null) {
                appId = reqData["appId"].ToString();
            }
            if (reqData["partnerId"] != null) {
                partnerId = reqData["partnerId"].ToString();
            }
            if (reqData["nonceStr"] != null) {
                nonceStr = reqData["nonceStr"].ToString();
            }
            if (reqData["prepayId"] != null) {
                prepayId = reqData["prepayId"].ToString();
            }

            string timeStamp = reqData["timeStamp"].ToString();
            string packageValue = reqData["packageValue"].ToString();
            string order_sn = reqData["order_sn"].ToString();
            string sign = reqData["sign"].ToString();
            dic.Add("appId", appId);
            dic.Add("partnerId", partnerId);
            dic.Add("nonceStr", nonceStr);
            dic.Add("prepayId", prepayId);
            dic.Add("timeStamp", timeStamp);
            dic.Add("packageValue", packageValue);
            dic.Add("order_sn", order_sn);
            dic.Add("sign", sign);

            // consumeNum is read as whole units and multiplied by 100. For example, "6" gives
            // "600". A non-numeric value leaves totalFee at 0, which gives "0".
            long totalFee = 0;
            long.TryParse(goodData.consumeNum, out totalFee);
            dic.Add("total_fee", (totalFee * 100).ToString());
            // These values must match this GameObject's name and the WeiXinPayBack method name,
            // because the native side calls back through them.
            dic.Add("ObjectName", "GameManager");
            dic.Add("bodyStr", goodData.buyGoods);
            dic.Add("PayBackFun", "WeiXinPayBack");
            string requestJson = MiniJsonExtensions.toJson(dic);
            jo.Call("RequestPay", requestJson);
        } else {
           
            string msg = reqInfo["msg"].ToString();
			UIBoxPanel.Instance.ShowTip(msg, FlyType.Fly_Down2Up);
        }
    }


    //苹果支付
    IEnumerator IEBuyShopFromAppleStore(GoodInfo goodData) {
        yield break;
    }

    //从“15173游戏”支付方式进入
    IEnumerator IEBuyShopFromOrder15173(GoodInfo goodData) {
        WWW www = new WWW(Framework.AppConst.GetPayOrderAddress(payAction[0], LoginDataMode.GetInstance().mLoginResponse.userId, goodData.consumeNum, WWW.EscapeURL(goodData.buyGoods)));
        yield return www;
        CallRequestPayData(goodData, www.text);
    }

    /// <summary>
    /// Only an error code of "0" counts as success; both outcomes are only logged.
    /// </summary>
    public void WeiXinPayBack(string errCode) {
        if (errCode == "0") {
            Debuger.Log("支付成功...");
        } else {
            Debuger.Log("支付失败...");
        }
    }


}
