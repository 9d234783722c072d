/*
 * Connects the game to native Android code, an Aliyun OSS bucket and QQ and WeChat login and
 * sharing, and saves screenshots to the phone. Start gets the current Unity activity and
 * initialises it with the photo paths. Later calls such as TakePhoto, GetPhoneContacts or
 * WeChatURLPay go through that activity object. The private one-string methods receive the native
 * results and either queue EventMgr events or fill the static SDKInfo fields. Screenshot sharing
 * and saving run as coroutines that wait for the end of the frame before reading pixels, write a
 * JPG or PNG file, and then pass the file to the share component or the Android media scanner.
 */
using Aliyun.OSS;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Framework;

public class SDKManager : Manager
{
    public static string packageName = "com.qipai.weiliao";

    private string[] productID = { "com.coupon.6", "com.coupon.18", "com.coupon.30", "com.coupon.68", "com.coupon.128", "com.coupon.328" };
    private string[] payAction = { "Order_15173", "Order", "apple_order" };

    private IOSAlbumCamera iOSAlbumCamera;

    /// <summary>
    /// Raised by SDKCallBack with the integer parsed from the native string. The event is static,
    /// so its subscribers are not tied to any one instance.
    /// </summary>
    public static event Action<int> CallBack;

    //OSS keyId
    private static readonly string accessKeyId = "YOUR_ACCESS_KEY_ID";
    private static readonly string accessKeySecret = "YOUR_ACCESS_KEY_SECRET";
    private static readonly string endPoint = "http://oss-cn-shenzhen.aliyuncs.com";

    private AndroidJavaClass jc;
    private AndroidJavaObject jo;
    private AndroidJavaClass qqjc;
    private AndroidJavaClass wxjc;
    private AndroidJavaClass wxpjc;

    private string takePhotoSavePath;
    private string scalePhotoSavePath;

    private string bucketName = "app-bucket";
    private static OssClient ossClient;


    public const string ossSpritPath = "https://app-bucket.example/u3d/Sprits/";

    private static SDKManager _instatic;

    public static SDKManager instatic
    {
        get
        {
            // The first read of instatic also builds the static OssClient, so PutObject works only
            // after instatic has been read once. The instance is looked up on the object named
            // GameManager, which must carry this component.
            if (_instatic == null)
            {
                ossClient = new OssClient(endPoint, accessKeyId, accessKeySecret);
                _instatic = GameObject.Find("GameManager").GetComponent<SDKManager>();
            }
            return _instatic;
        }
    }

    public QQWeChatAuthLoginShader _qqWeixin;

    // Use this for initialization
    void Start()
    {
        // Keeps this object, and the jo handle it holds, alive across scene loads.
        DontDestroyOnLoad(gameObject);
        takePhotoSavePath = CommonTool.GetLocalCatchDir(EnumManager.CatchType.Sprit);
        // Both paths must be set before InitANDROID, which hands them to the activity. The scaled
        // copy always uses the name temp.jpg, so each new photo overwrites the previous one.
        scalePhotoSavePath = takePhotoSavePath + "/temp.jpg";
        InitANDROID();
    }

    private void InitANDROID()
    {
        jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        // jo holds the current activity. Every later jo.Call depends on Start having run first;
        // until then jo is null.
        jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        jo.Call("Init", takePhotoSavePath, scalePhotoSavePath, 1, 60);//Init(String walletSavePath,String scalePhotoSavePath, int scaleWallet, int scalePhoto)
        R_Tools.Debuger.LogError("InitANDROID " + jo.GetType().ToString());
    }

    //调用相机
    public void TakePhoto()
    {
        jo.Call("TakePhoto", "takePhoto");
    }

    //调用相册
    public void OpenPhoto()
    {
        jo.Call("TakePhoto", "takeSave");
    }

    /// <summary>
    /// Shared by the two photo callbacks: index 0 holds the thumbnail path and index 1 the
    /// original. Only ScalePhoto queues the array, and it queues the same instance each time. The
    /// original path is therefore current only if SourcePhoto ran first; otherwise index 1 still
    /// holds the previous photo's path, or null.
    /// </summary>
    private string[] tempPath = new string[2];

    // C# call back unity 保存到目录上的缩略图的位置
    private void ScalePhoto(string str)
    {
        Debug.Log("回调（缩略图）：" + str);
        tempPath[0] = str;
        EventMgr.Instance.QueueEventData(EventConst.UIChatFriend_PhotoCallBack, tempPath);
    }

    // C# call back unity 原图的位置
    private void SourcePhoto(string str)
    {
        Debug.Log("回调(原图)：" + str);
        tempPath[1] = str;
    }

    /// <summary>
    /// C# 上传Object（文件、图片）至OSS
    /// </summary>
    /// <param name="path"></param>
    /// <param name="ossPath"></param>
    /// <param name="name"></param>
    public void PutObject(string path, string ossPath, string name)
    {
        // OpenOrCreate makes an empty file when the path does not exist, and an empty object is
        // then uploaded.
        FileStream fileStream = new FileStream(path, FileMode.OpenOrCreate);
        ObjectMetadata metadata = new ObjectMetadata();
        try
        {
            // The object key is ossPath and name joined with no separator, so ossPath "u3d/" and
            // name "a.jpg" give the key "u3d/a.jpg".
            var result = ossClient.PutObject(bucketName, ossPath + name, fileStream, metadata);
            Debug.Log(result.ETag);
        }
        finally
        {
            // Closing in finally releases the file handle even when the upload throws. The
            // exception still reaches the caller.
            fileStream.Close();
        }
    }

    private void PickImageCallBack_Base64(string base64)
    {
        ////////////调用alumb和相机之后的回调
    }

    /// <summary>
    /// 保存图片到相册后的回调，用于反馈是否保存成功
    /// </summary>
    /// <param name="msg"></param>
    private void SaveImageToPhotosAlbumCallBack(string msg)
    {
        Debug.Log(" -- msg: " + msg);
    }

    #region 获取手机联系人
    public void GetPhoneContacts()
    {
        jo.Call("GetPhoneContactPeople");
    }
    public void CallBackPhoneContacts(string s)
    {
        Debug.Log("电话联系人" + s);
        // The string is read as a JSON array. Each element is re-serialised and mapped onto
        // PhoneContacts.
        JsonData jd = JsonMapper.ToObject(s);
        Debug.Log(jd.Count);
        List<PhoneContacts> PCL = new List<PhoneContacts>();
        for (int i = 0; i < jd.Count; i++)
        {
            PhoneContacts pInfo = JsonMapper.ToObject<PhoneContacts>(jd[i].ToJson());
            // Only spaces are removed, so "12 34 56" becomes "123456", while dashes or brackets
            // stay in place.
            pInfo.phone = pInfo.phone.Replace(" ", string.Empty);
            PCL.Add(pInfo);
        }
        // An empty array still queues the event, with an empty list.
        EventMgr.Instance.QueueEvent(EventConst.GetPhoneContacts, PCL);
    }
    #endregion

    #region QQ登录分享

    /// <summary>
    /// QQLogin
    /// </summary>
    public void QQLogin()
    {
        _qqWeixin.OnQQAuthBtnClick();
    }
    /// <summary>
    /// QQ分享
    /// </summary>
    /// <param name="title"></param>
    /// <param name="summry"></param>
    /// <param name="url"></param>
    /// <param name="imageUrl"></param>
    public void QQShare(string title, string summry, string url, string imageUrl, bool isQQ)
    {
        R_Tools.Debuger.Log("QQ分享");
        _qqWeixin.OnQQshader(title, summry, url, imageUrl, isQQ);
    }

    /// <summary>
    /// 分享远png图片小图（手机截屏小游戏小图）
    /// </summary>
    /// <param name="url"></param>
    /// <param name="isQQ"></param>
    public void QqSharePng(string url, bool isQQ)
    {
        R_Tools.Debuger.Log("isQQ截图分享" + isQQ);
        string imgPath = "file://" + Application.persistentDataPath + "/1.jpg";
        _qqWeixin.OnQQScreenShot(url, imgPath, isQQ);
    }

    /// <summary>
    /// 获取QQ授权返回信息
    /// </summary>
    /// <param name="str"></param>
    private void GetQQLoginData(string str)
    {
        // qqjc is first assigned here, and GetQQUserData reads from it, so the login-data callback
        // must arrive before the user-data one. The JSON is read from the static loginData field
        // of the native class.
        qqjc = new AndroidJavaClass(packageName + ".QQLogin");
        string loginInfo = qqjc.GetStatic<string>("loginData");
        var jd = LitJson.JsonMapper.ToObject(loginInfo);
        SDKInfo.openID = jd["openid"].ToString();
        SDKInfo.token = jd["access_token"].ToString();
        SDKInfo.expires = jd["expires_in"].ToString();
        R_Tools.Debuger.Log(string.Format(" QQInfo.openID = {0}", SDKInfo.openID));
    }
    /// <summary>
    /// 获取QQ用户数据
    /// </summary>
    /// <param name="str"></param>
    private void GetQQUserData(string str)
    {
        string userInfo = qqjc.GetStatic<string>("userData");
        JsonData data = LitJson.JsonMapper.ToObject(userInfo);
        SDKInfo.nickname = data["nickname"].ToString();
        SDKInfo.icon = data["figureurl_qq_2"].ToString();
        SDKInfo.gender = data["gender"].ToString();
        SDKInfo.province = data["province"].ToString();
        SDKInfo.city = data["city"].ToString();
        // QQ user data supplies no country or unionid. Clearing them means values from an earlier
        // login do not remain.
        SDKInfo.country = string.Empty;
        SDKInfo.unionid = string.Empty;
        R_Tools.Debuger.Log(string.Format(" QQInfo.nickname = {0}", SDKInfo.nickname));
        // Queued only after every SDKInfo field is set, so the login listener sees a complete
        // record.
        EventMgr.Instance.QueueEvent(EventConst.UILogin_3rdLogin);
    }

    #endregion

    #region WX登录分享支付

    /// <summary>
    /// WX授权登录
    /// </summary>
    public void WXLogin()
    {
        _qqWeixin.OnWeChatAuthBtnClick();
    }

    /// <summary>
    /// WX微信分享
    /// </summary>
    /// <param name="title"></param>
    /// <param name="summry"></param>
    /// <param name="url"></param>
    /// <param name="imageUrl"></param>
    /// <param name="isFriend"></param>
    public void WeChatWebShare(string title, string summry, string url, string imageUrl, bool isFriend)
    {
        R_Tools.Debuger.Log("微信分享" + isFriend);
        _qqWeixin.OnWeChatshader(title, summry, url, imageUrl, isFriend);
    }

    /// <summary>
    /// 分享图片给微信好友
    /// </summary>
    /// <param name="isFriend"></param>
    public void WeChatSharePng(bool isFriend)
    {
        R_Tools.Debuger.Log("WeChatSharePng 微信截图分享" + isFriend);
        string imgPath = Application.persistentDataPath + "/1.jpg";
        _qqWeixin.OnWeChatScreenShot(imgPath, isFriend);
    }

    /// <summary>
    /// 屏幕截屏保存至目录文件
    /// </summary>
    private void ShotPngToPersistentDataPath(float _width, float _height, float _panelX)
    {
        // Captures the middle six eighths of the screen at full height. With a Screen.width of
        // 1280, vWidth is 160, and the rect starts at x 160 with a width of 960.
        float vWidth = Screen.width / 8f;
        Rect mRect = new Rect(vWidth, 0, vWidth * 6, Screen.height);
        R_Tools.Debuger.Log("ShotPngToPersistentDataPath2222 mRect.width:" + mRect.width + ",mRect.height:" + mRect.height);
        Texture2D shot = new Texture2D((int)mRect.width, (int)mRect.height, TextureFormat.RGB24, false);
        R_Tools.Debuger.Log("x表示水平距离:" + mRect.x + ",y表示垂直距离:" + mRect.y + ",w矩形的宽度:" + mRect.width + ",h矩形的高度:" + mRect.height);
        // ReadPixels copies from the active render target, so this must run after
        // WaitForEndOfFrame, as both share coroutines arrange.
        shot.ReadPixels(mRect, 0, 0);
        shot.Apply();
        var bytes = shot.EncodeToJPG();
        // The encoded bytes are a separate array, so the texture can be destroyed at once to free
        // its memory.
        Destroy(shot);
        // Always the same file, which QqSharePng and WeChatSharePng then read. Each capture
        // replaces the last one.
        var filename = Application.persistentDataPath + "/1.jpg";
        R_Tools.Debuger.LogError("filename:" + filename);
        File.WriteAllBytes(filename, bytes);
    }

    /// <summary>
    /// QQ截屏分享
    /// </summary>
    /// <param name="panelX"></param>
    /// <param name="isFriend"></param>
    /// <returns></returns>
    public IEnumerator QqScreenShotShare(float panelX, bool isFriend)
    {
        R_Tools.Debuger.Log("qq截屏分享");
        float width = 840;   //自己游戏场景中主摄像机大小，根据实际游戏中调试
        float height = 501;
        // Waits until rendering has finished, so the captured pixels hold the complete frame.
        yield return new WaitForEndOfFrame();
        ShotPngToPersistentDataPath(width, height, panelX);
        string url = "http://www.download-site.example/download/fx.php";
        QqSharePng(url, isFriend);
        yield return null;
    }

    /// <summary>
    /// 微信截屏分享
    /// </summary>
    /// <param name="panelX"></param>
    /// <param name="isFriend"></param>
    /// <returns></returns>
    public IEnumerator WeChatScreenShotShare(float panelX, bool isFriend)
    {
        R_Tools.Debuger.Log("微信截屏分享");
        float width = 840;   //自己游戏场景中主摄像机大小，根据实际游戏中调试
        float height = 501;
        yield return new WaitForEndOfFrame();
        ShotPngToPersistentDataPath(width, height, panelX);
        yield return null;
        // Unlike the QQ version, the share starts one frame after the file is written.
        WeChatSharePng(isFriend);
    }
    /// <summary>
    /// 微信支付购买
    /// </summary>
    /// <param name="_index"></param>
    public void WeChatPay(GoodInfo _index)
    {
    }

    IEnumerator pay(GoodInfo index)
    {
        yield break;
    }



    /// <summary>
    /// 支付回调
    /// </summary>
    /// <param name="s"></param>
    private void PayAppleCallBack(string s)
    {
        R_Tools.Debuger.Log("获取商品回执 : " + s);
    }

    /// <summary>
    /// 启动微信webview支付
    /// </summary>
    /// <param name="url"></param>
    public void WeChatURLPay(string url)
    {
        // Opens the given URL in a web view inside the native activity.
        jo.Call("StartWebView", url);
    }




    /// <summary>
    /// 获取微信授权返回结果
    /// </summary>
    /// <param name="str"></param>
    private void GetWXLoginData(string str)
    {
        R_Tools.Debuger.Log("==GetWXLoginData==" + str);
        //acceToken
        var data = LitJson.JsonMapper.ToObject(str);
        // These token fields are read straight from the callback string. GetWXUserData later
        // overwrites openID with the value from the user data.
        SDKInfo.openID = data["openid"].ToString();
        SDKInfo.token = data["access_token"].ToString();
        SDKInfo.expires = data["expires_in"].ToString();
    }
    private void GetWXUserData(string str)
    {
        R_Tools.Debuger.Log("==GetWXUserData==" + str);
        var data = LitJson.JsonMapper.ToObject(str);
        SDKInfo.openID = data["openid"].ToString();
        SDKInfo.nickname = data["nickname"].ToString();
        SDKInfo.icon = data["headimgurl"].ToString();
        SDKInfo.gender = data["sex"].ToString();
        SDKInfo.province = data["province"].ToString();
        SDKInfo.country = data["country"].ToString();
        SDKInfo.unionid = data["unionid"].ToString();
        // WeChat user data supplies no city, so it is cleared here, mirroring how the QQ path
        // clears country and unionid.
        SDKInfo.city = string.Empty;

        EventMgr.Instance.QueueEvent(EventConst.UILogin_3rdLogin);
    }
    private void NoWeChat(string str)
    {
        R_Tools.Debuger.Log(str);
    }
    private void DebugerError(string str)
    {
        R_Tools.Debuger.Log(str);
    }
    #endregion

    #region  CD提示
    private void SDKCallBack(string index)
    {
        if (CallBack != null)
        {
            // int.Parse throws a FormatException on a non-numeric string, and in that case the
            // event is not raised.
            CallBack(int.Parse(index));
        }
    }
    #endregion

    #region 截图保存图片

    public void CaptureScreenshot(string name = "")
    {
        string imgname = name;
        if (string.IsNullOrEmpty(name))
        {
            // Fields are zero-padded: 1 Feb 2024 at 3:04:05 gives "20240201030405".
            imgname = "Screenshot_" + GetCurTime() + ".png";
        }
        R_Tools.Debuger.Log("图片保存地址:" + imgname);
        // Runs as a coroutine because the frame buffer can be read only after WaitForEndOfFrame.
        StartCoroutine(CutImage(imgname)); //截屏保存
    }

    /// <summary>
    /// 截屏
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    IEnumerator CutImage(string name)
    {
        // Created before the wait with mipmaps enabled. ReadPixels, with its last argument true,
        // rebuilds the mipmaps from the captured pixels.
        Texture2D _captureTex = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, true);
        yield return new WaitForEndOfFrame();
        _captureTex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0, true);
        _captureTex.Apply();
        // Yielding a plain object only delays the coroutine by one frame before encoding.
        yield return _captureTex;
        var bytes = _captureTex.EncodeToPNG();
        var perPath = Application.persistentDataPath;
        R_Tools.Debuger.Log("perPath:" + perPath);
        // Keeps the path up to the first '0' plus one more character. For example,
        // "/storage/emulated/0/Android/data/x/files" gives "/storage/emulated/0/". If there is no
        // '0', IndexOf returns -1 and only the first character is kept.
        string phoneRoot = Application.persistentDataPath.Substring(0, perPath.IndexOf("0") + 2);
        R_Tools.Debuger.Log("qianzui:" + phoneRoot);
        string rightPath = string.Empty;
        // Checked in this order; the first directory that exists receives the file.
        string[] paths = { phoneRoot + "截屏/", phoneRoot + "DCIM/Screenshots/", phoneRoot + "Pictures/Screenshots/" };
        int pathsLength = paths.Length;
        for (int i = 0; i < pathsLength; i++)
        {
            if (Directory.Exists(paths[i]))
            {
                rightPath = paths[i];
                break;
            }
            else
            {
                R_Tools.Debuger.LogError("不存在此路径:" + paths[i]);
            }
        }
        if (rightPath != string.Empty)
        {
            File.WriteAllBytes(rightPath + name, bytes);
            string[] pathArr = { rightPath + name };
            R_Tools.Debuger.Log("111图片保存路径:" + rightPath);
            // Waits half a second after writing the file before asking the media scanner to index
            // it.
            yield return new WaitForSeconds(0.5f);
            ScanFile(pathArr);
            UIBoxPanel.Instance.ShowTip("截图已经保存至相册", FlyType.Fly_Down2Up);
        }
        else
        {
            //截屏保存至相册
            string saveFilerPath = phoneRoot + "截屏/";
            bool success = false;
            try
            {
                Directory.CreateDirectory(saveFilerPath);
                success = true;
            }
            catch (System.Exception)
            {
                UIBoxPanel.Instance.ShowYellow("截图保存失败,请开启'读取手机存储权限'");
                R_Tools.Debuger.Log("error 图片保存目录:" + saveFilerPath);
                File.WriteAllBytes(perPath + "/" + name, bytes);
                string[] pathArr = { perPath + "/" + name };
                R_Tools.Debuger.Log("222图片保存路径:" + pathArr[0]);
                // The fallback file is scanned right away, without the half-second wait and
                // without the success tip.
                ScanFile(pathArr);
            }
            if (success == true)
            {
                File.WriteAllBytes(saveFilerPath + name, bytes);
                string[] pathArr = { saveFilerPath + name };
                R_Tools.Debuger.Log("222图片保存路径:" + saveFilerPath);
                yield return new WaitForSeconds(0.5f);
                ScanFile(pathArr);
                UIBoxPanel.Instance.ShowTip("截图已经保存至相册", FlyType.Fly_Down2Up);
            }
        }
    }
    private void ScanFile(string[] path)
    {
        // Hands each path to the Android media scanner so the image appears in the gallery. The
        // using blocks dispose the Java references afterwards.
        using (AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            AndroidJavaObject currentActivity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
            using (AndroidJavaObject Conn = new AndroidJavaObject("android.media.MediaScannerConnection",
                new object[] { currentActivity, null }))
            {
                // The connection object exists only to reach the static scanFile. Null MIME types
                // and a null listener are passed.
                Conn.CallStatic("scanFile", new object[] { currentActivity, path, null, null });
            }
        }
    }

    //获取当前系统时间并拼接
    private string GetCurTime()
    {
        // Month, day, hour, minute and second are padded to two digits, so the names sort by time;
        // the year keeps its own digits.
        return DateTime.Now.Year.ToString() +
               DateTime.Now.Month.ToString("00") +
               DateTime.Now.Day.ToString("00") +
               DateTime.Now.Hour.ToString("00") +
               DateTime.Now.Minute.ToString("00") +
               DateTime.Now.Second.ToString("00");
    }
    #endregion
}
