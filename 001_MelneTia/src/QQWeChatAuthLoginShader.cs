/*
 * Wraps ShareSDK so the game can share to QQ, QZone, WeChat and Moments and can log in with a QQ
 * or WeChat account. Awake stores the ShareSDK instance and Start binds the three result
 * callbacks, so both must run before any share or login result can reach this component. A login
 * click authorizes one platform. On success, OnAuthHandler stores the token in the static SDKInfo
 * fields and asks for the user's profile. OnGetUserInfoResultHandler then fills in the nickname,
 * icon, gender and openID and queues UILogin_3rdLogin. Any failure or cancel closes the
 * "UILoading" page.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using Object = UnityEngine.Object;
using UnityEngine;
using cn.sharesdk.unity3d;
using LitJson;
using R_Tools;
using Framework;

public class QQWeChatAuthLoginShader : MonoBehaviour
{
    /// <summary>
    /// The {0} placeholder is filled with an access token by QQWebAuth; the query also asks for the
    /// unionid.
    /// </summary>
    public static string QQWebAuthFormat = "https://graph.qq.com/oauth2.0/me?access_token={0}&unionid=1";
    /// <summary>
    /// Assigned in Awake and used by every share, login and callback method.
    /// </summary>
    private ShareSDK mShareSDK;

    #region constrution
    public QQWeChatAuthLoginShader()
    {
    }
    #endregion

    void Awake()
    {
        mShareSDK = ShareSDK.Instance;
    }
    /// <summary>
    /// Plain assignment replaces any handler already bound to these ShareSDK delegates, so results
    /// go only to this component.
    /// </summary>
    void Start()
    {
        mShareSDK.authHandler = OnAuthHandler;
        mShareSDK.shareHandler = OnShareResultHandler;
        mShareSDK.showUserHandler = OnGetUserInfoResultHandler;
    }

    #region "qq"
    /// <summary>
    /// Shares a webpage link to QQ when isQQ is true and to QZone when it is false.
    /// </summary>
    public void OnQQshader(string title, string summry, string url, string imageUrl, bool isQQ)
    {
        // The imageUrl argument is overwritten here, so the shared image is always the logo under
        // AppConst.GetWeb().
        imageUrl = AppConst.GetWeb() + "/download/images/logo.png";
        var shareContent = new ShareContent();
        shareContent.SetText(summry);
        shareContent.SetTitle(title);
        shareContent.SetImageUrl(imageUrl);
        shareContent.SetTitleUrl(url);
        shareContent.SetShareType((int)ContentType.Webpage);
        if (isQQ)
        {
            mShareSDK.ShareContent(PlatformType.QQ, shareContent);
        }
        else
        {
            mShareSDK.ShareContent(PlatformType.QZone, shareContent);
        }
    }
    #endregion

    #region "wechat"
    /// <summary>
    /// Shares a webpage link, to a WeChat chat when isFriend is true and to Moments when it is
    /// false.
    /// </summary>
    public void OnWeChatshader(string title, string summry, string url, string imageUrl, bool isFriend)
    {
        imageUrl = AppConst.GetWeb() + "/download/images/logo.png";
        var shareContent = new ShareContent();
        shareContent.SetTitle(title);
        shareContent.SetText(summry);
        shareContent.SetUrl(url);
        shareContent.SetImageUrl(imageUrl);
        shareContent.SetShareType((int)ContentType.Webpage);
        mShareSDK.ShareContent(isFriend ? PlatformType.WeChat : PlatformType.WeChatMoments, shareContent);
    }
    #endregion

    #region "截图分享"

    /// <summary>
    /// Shares a local image file, for example a screenshot, as an Image-type post to QQ or QZone.
    /// </summary>
    public void OnQQScreenShot(string url, string imagePath, bool isQQ)
    {
        ShareContent shareContent = new ShareContent();

        shareContent.SetImagePath(imagePath);
        shareContent.SetShareType((int)ContentType.Image);
        if (isQQ)
        {
            mShareSDK.ShareContent(PlatformType.QQ, shareContent);
        }
        else
        {
            mShareSDK.ShareContent(PlatformType.QZone, shareContent);
        }
    }

    /// <summary>
    /// Image counterpart of OnWeChatshader: isFriend selects a WeChat chat or Moments.
    /// </summary>
    public void OnWeChatScreenShot(string imagePath, bool isFriend)
    {
        ShareContent shareContent = new ShareContent();
        shareContent.SetImagePath(imagePath);
        shareContent.SetShareType((int)ContentType.Image);
        mShareSDK.ShareContent(isFriend ? PlatformType.WeChat : PlatformType.WeChatMoments, shareContent);
    }
    #endregion

    #region qq/wechat授权
    public void OnQQAuthBtnClick()
    {
        Debuger.Log("OnQQAuthBtnClick");
        // Cancels any WeChat authorization first so that only one login platform stays authorized;
        // the outcome arrives in OnAuthHandler.
        if (mShareSDK.IsAuthorized(PlatformType.WeChat))
        {
            mShareSDK.CancelAuthorize(PlatformType.WeChat);
        }
        mShareSDK.Authorize(PlatformType.QQ);
    }

    public void OnWeChatAuthBtnClick()
    {
        Debuger.Log("OnWeChatAuthBtnClick");
        if (mShareSDK.IsAuthorized(PlatformType.QQ))
        {
            mShareSDK.CancelAuthorize(PlatformType.QQ);
        }
        mShareSDK.Authorize(PlatformType.WeChat);
    }

    /// <summary>
    /// Bound to authHandler in Start; on success it stores the token and triggers the profile
    /// request whose callback completes the login.
    /// </summary>
    public void OnAuthHandler(int reqID, ResponseState state, PlatformType type, Hashtable data)
    {
        Debuger.Log("OnAuthHandler state : " + state);
        Debuger.Log("OnAuthHandler reqID : " + reqID + " type : " + type);
        Debuger.Log("OnAuthHandler data : " + data.toJson());
        if (state == ResponseState.Success)
        {
            if (type == PlatformType.QQ)
            {
                // Requests the profile before reading the auth info; the profile arrives later in
                // OnGetUserInfoResultHandler, which also sets the QQ openID from "userID".
                mShareSDK.GetUserInfo(PlatformType.QQ);
                var qqAuthInfo = mShareSDK.GetAuthInfo(type);
                Debuger.Log("OnAuthHandler qqdata : " + qqAuthInfo.toJson());
                // Round-trips the Hashtable through JSON into QQData; only the token is kept here.
                QQData qqdata = JsonUtility.FromJson<QQData>(qqAuthInfo.toJson());
                SDKInfo.token = qqdata.token;
            }
            else if (type == PlatformType.WeChat)
            {
                mShareSDK.GetUserInfo(PlatformType.WeChat);
                var wechatAuthInfo = mShareSDK.GetAuthInfo(type);
                WechatData wechatdata = JsonUtility.FromJson<WechatData>(wechatAuthInfo.toJson());
                string token = wechatdata.token;
                // Unlike the QQ branch, WeChat stores both openID and token right away.
                string openID = wechatdata.openID;
                string unionID = wechatdata.unionID;
                SDKInfo.openID = openID;
                SDKInfo.token = token;
                Debuger.Log("UNITY_ANDROID OnAuthHandler wechatdata token : " + token + " openid : " + openID + " unionid : " + unionID);
            }
        }
        else
        {
            // Any state other than Success closes the loading page so the login screen is not left
            // blocked.
            TTUIPageManager.GetInstance().ClosePage("UILoading");
        }
    }

    public bool OnAuthHandlerToEvent()
    {
        // Always returns false.
        return false;
    }
    #region IOS
    /// <summary>
    /// Coroutine that looks up the openid and unionid for a QQ token via QQWebAuthFormat and stores
    /// them with the token in SDKInfo.
    /// </summary>
    IEnumerator QQWebAuth(QQData qqdata)
    {
        string token = qqdata.token;
        string url = string.Format(QQWebAuthFormat, token);
        WWW www = new WWW(url);
        yield return www;
        string text = www.text;
        // Strips the callback wrapper, so "callback( {...} );" becomes " {...} " and can be parsed
        // as JSON.
        text = text.Replace("callback(", string.Empty);
        text = text.Replace(");", string.Empty);
        Debuger.Log("QQWebAuth 1 : " + text);
        QQWebAuthError error = JsonUtility.FromJson<QQWebAuthError>(text);
        // The same text is first read as an error object; a null error field means it is read
        // again as QQWebAuthData.
        if (error.error != null)
        {
            Debuger.Log("QQWebAuth error");
            if (error.error_description != null)
            {
                Debuger.Log("QQWebAuth errordesc : " + error.error_description);
            }
        }
        else
        {
            QQWebAuthData webauthdata = JsonUtility.FromJson<QQWebAuthData>(text);
            token = qqdata.token;
            string openID = webauthdata.openid;
            string unionID = webauthdata.unionid;

            Debuger.Log("QQWebAuth 2 : token : " + token + " openid : " + openID + " unionid : " + unionID);
            SDKInfo.openID = openID;
            SDKInfo.token = token;
        }
    }
    #endregion

    #region getuserinfo
    // 获取用户资料回调
    void OnGetUserInfoResultHandler(int reqID, ResponseState state, PlatformType type, Hashtable result)
    {
        // On success, the profile is re-encoded with MiniJSON and reparsed with LitJson so that
        // fields can be read by name.
        if (state == ResponseState.Success)
        {
            // 解析用户资料
            Debuger.Log("get user info result :");
            Debuger.Log(MiniJSON.jsonEncode(result));
            JsonData userInfo = JsonMapper.ToObject(MiniJSON.jsonEncode(result));
            Debuger.Log("Get userInfo success !Platform :" + type);
            // 获得该用户平台相关的信息
            if (type == PlatformType.QQ)
            {
                Hashtable qqAuthInfo = mShareSDK.GetAuthInfo(PlatformType.QQ);
                Debuger.Log("QQ_AuthInfo:" + MiniJSON.jsonEncode(qqAuthInfo));
                SDKInfo.nickname = userInfo["nickname"].ToString();
                SDKInfo.openID = qqAuthInfo["userID"].ToString();
                Debuger.LogError("111android openID>>>:" + SDKInfo.openID);
                SDKInfo.icon = userInfo["figureurl_qq_2"].ToString();
                SDKInfo.gender = qqAuthInfo["userGender"].ToString();
                // QQ reports gender as a letter: "m" becomes "1" and any other value, such as "f",
                // becomes "0".
                if ("m".Equals(SDKInfo.gender))
                {
                    SDKInfo.gender = "1";
                }
                else
                {
                    SDKInfo.gender = "0";
                }
            }
            if (type == PlatformType.WeChat)
            {
                Hashtable wxAuthInfo = mShareSDK.GetAuthInfo(PlatformType.WeChat);
                Debuger.Log("WeChat_AuthInfo:" + MiniJSON.jsonEncode(wxAuthInfo));
                SDKInfo.nickname = userInfo["nickname"].ToString();
                SDKInfo.icon = userInfo["headimgurl"].ToString();
                // The WeChat "sex" value is stored unchanged, without the QQ mapping.
                SDKInfo.gender = userInfo["sex"].ToString();
                Debuger.Log("性别性别:"+ SDKInfo.gender);
                // The openID is taken from the first source that has it: "openID" in the auth
                // info, then "openid" there, then "openid" in the profile.
                if (wxAuthInfo.ContainsKey("openID"))
                {
                    SDKInfo.openID = wxAuthInfo["openID"].ToString();
                }
                else if (wxAuthInfo.ContainsKey("openid"))
                {
                    SDKInfo.openID = wxAuthInfo["openid"].ToString();
                }
                else
                {
                    SDKInfo.openID = userInfo["openid"].ToString();
                }
            }
            // Queued after any successful profile result, including one for a platform other than
            // QQ or WeChat, in which case SDKInfo is left unchanged.
            EventMgr.Instance.QueueEvent(EventConst.UILogin_3rdLogin);
            Debuger.Log("===OnGetUserInfoResultHandler nickname==" + SDKInfo.nickname + "==SDKInfo.openID==" + SDKInfo.openID);
        }
        else if (state == ResponseState.Fail)
        {
            // The failure result carries "stack" and "msg" entries that are logged before the
            // loading page closes.
            Debuger.Log("fail! throwable stack = " + result["stack"] + "; error msg = " + result["msg"]);
            TTUIPageManager.GetInstance().ClosePage("UILoading");
        }
        else if (state == ResponseState.Cancel)
        {
            Debuger.Log("cancel !");
            TTUIPageManager.GetInstance().ClosePage("UILoading");
        }
    }
    #endregion

    #region 继承qq的openid
    /// <summary>
    /// Coroutine that fetches the QQ openid for a token. It queues UILogin_3rdLogin in every case,
    /// whether or not the openid was found and even when the request fails.
    /// </summary>
    IEnumerator GetQQAndroidOpenID(string token)
    {

        string URL = string.Format("https://graph.qq.com/oauth2.0/me?access_token={0}", token);
        Debuger.Log("获取 openIDurl>>" + URL);
        WWW www = new WWW(URL);
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            var result = www.text;
            print("111result:\n" + result);

            //替换掉callback(  );
            result = result.Replace("callback(", string.Empty).Replace(");", string.Empty);
            print("222result:\n" + result);


            // Parsed after the callback wrapper is stripped; if there is no "openid" key,
            // SDKInfo.openID keeps its previous value.
            JsonData qqopenid = JsonMapper.ToObject(result);
            if (qqopenid.Keys.Contains("openid"))
            {
                SDKInfo.openID = qqopenid["openid"].ToString();
                Debuger.LogError("222android openID>>>:" + SDKInfo.openID);

            }
            else
            {
                Debuger.LogError("111 无法获取到openID>>");
            }

            EventMgr.Instance.QueueEvent(EventConst.UILogin_3rdLogin);
        }
        else
        {
            Debuger.LogError("222 无法获取到openID>>");
            EventMgr.Instance.QueueEvent(EventConst.UILogin_3rdLogin);
        }
    }
    #endregion
    #endregion

    #region share
    /// <summary>
    /// Bound to shareHandler in Start; it only logs the outcome and changes no state.
    /// </summary>
    void OnShareResultHandler(int reqID, ResponseState state, PlatformType type, Hashtable result)
    {
        Debuger.Log("分享回调 OnShareResultHandler>> state " + state);
        print(MiniJSON.jsonEncode(result));
        if (state == ResponseState.Success)
        {
            print("share successfully - share result :");
            print(MiniJSON.jsonEncode(result));
        }
        else if (state == ResponseState.Fail)
        {
            print("fail! throwable stack = " + result["stack"] + "; error msg = " + result["msg"]);
        }
        else if (state == ResponseState.Cancel)
        {
            print("cancel !");
        }
    }
    #endregion
}
