/*
 * Caches and loads player head icons and forwards account-change requests and responses for the
 * logged-in player. A head icon is looked up first in the in-memory sprite map, then in a per-user
 * PNG file on disk that counts only while recent enough, and otherwise is downloaded and written
 * back to disk. Network replies enter through HandleLoginOther, which routes them by assistant ID
 * to handlers that decode the reply, update LoginDataMode's stored login response and raise UI
 * events. Each Send method keeps its request in a field so that the matching handler can read what
 * was sent once the reply arrives.
 */
using Framework;
using MelneTia.UI;
using LitJson;
using MySocket;
using R_Tools;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
public class PlayerDataMode
{
    /// <summary>
    /// Single shared instance, created on the first GetInstance call.
    /// </summary>
    private static PlayerDataMode instance = null;
    public bool isAddPlayerInf;
    /// <summary>
    /// Upper bound on allLoadImgInfos; AddAllLoadImgInfos evicts one entry once the count goes past
    /// it.
    /// </summary>
    public int maxHeadIconsCount = 50;
    /// <summary>
    /// In-memory head sprites keyed by user ID, each carrying the createTime used for eviction.
    /// </summary>
    public Dictionary<int, LoadImgInfo> allLoadImgInfos = new Dictionary<int, LoadImgInfo>();
    private Dictionary<string, Sprite> chatCatchSpr = new Dictionary<string, Sprite>();
    public ShortCodeInfo shortCodeInfo;
    public ShortCodeInfo shortPayCodeInfo;
    public VerifyPasswordRes mVerifyPasswordRes;
    public ModifLogonPwRes mModifLogonPwRes;
    public ModifLogonPw mModifLogonPwReq;
    public ModifPayPw mModifPayPwReq;
    public ModifPayPwRes mModifPayPwRes;
    public ModifUserRealName realNameRequest;
    public ModifUserRealNameRes realNameResponse;
    public ModifUserNickNameHeadUrl nicknameAndHeadUrlRequest;
    public ModifUserNickNameHeadUrlRes nicknameAndHeadUrlResponse;
    /// <summary>
    /// Freshness window, in hours, for disk-cached head files; IsInCacheHeandIcon multiplies it by
    /// 3600.
    /// </summary>
    public static float delayHeadTime = 1f;
    /// <summary>
    /// User IDs with a head load in progress; the value always equals the key, so only key presence
    /// matters.
    /// </summary>
    private static Dictionary<int, int> loadingUserImageDic = new Dictionary<int, int>();

    private PlayerDataMode()
    {
    }

    /// <summary>
    /// Safety net for GetHead: after 1.5 seconds, if the user still has no sprite in memory, it
    /// installs the default icon and clears the in-progress mark. A later successful load then
    /// overwrites that default.
    /// </summary>
    public static void DelayCheckUserHeadIcon(int userId, GameObject headObj)
    {
        CommonTool.DelayExcuteCallBack(1.5f, () =>
        {
            if (!GetInstance().allLoadImgInfos.ContainsKey(userId))
            {
                Debuger.Log("玩家ID>>" + userId + "头像加载异常，暂时使用默认头像");
                GetInstance().AddCacheHeadSprite(userId, GameDate.iconDefault, headObj);
                loadingUserImageDic.Remove(userId);
            }
            return;
        }
       );
        return;
    }

    public static IEnumerator GetHead(string imgUrl, int userId, GameObject headObj)
    {
        if (headObj != null)
        {
            headObj.GetComponent<CircleImage>().overrideSprite = GameDate.iconDefault;
        }
        // User IDs of zero or below skip the memory cache, and AddCacheHeadSprite never stores
        // them.
        if (userId > 0 && GetInstance().GetAllLoadImgInfos(userId) != null)
        {
            var cacheSp = GetInstance().GetAllLoadImgInfos(userId);
            GetInstance().AddCacheHeadSprite(userId, cacheSp, headObj);
            loadingUserImageDic.Remove(userId);
            yield break;
        }
        if (loadingUserImageDic.ContainsKey(userId))
        {
            yield return new WaitForSeconds(1f);
        }
        // Marks the load as in progress; every exit path below removes the mark again.
        loadingUserImageDic[userId] = userId;
        WWW www = null;
        var isLocal = false;
        if (IsInCacheHeandIcon(userId))
        {
            isLocal = true;
            imgUrl = "file:///" + CommonTool.GetLocalCatchDir(EnumManager.CatchType.All) + "/" + userId + ".png";
        }
        else if (imgUrl == "aa" || imgUrl == string.Empty)
        {
            Debuger.Log("头像URL为aa，获取临时头像");
            GetInstance().AddCacheHeadSprite(userId, GameDate.iconDefault, headObj);
            loadingUserImageDic.Remove(userId);
            yield break;
        }
        // Starts the 1.5-second fallback before the request, so a slow or stuck download still
        // ends up showing the default icon.
        DelayCheckUserHeadIcon(userId, headObj);
        www = new WWW(imgUrl);
        yield return www;
        // Local files are decoded without checking the content type; only remote responses go on
        // to the header check.
        if (isLocal)
        {
            if (string.IsNullOrEmpty(www.error) && www.progress == 1f)
            {
                var tex = www.texture;
                var sp = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0f, 0f));
                GetInstance().AddCacheHeadSprite(userId, sp, headObj);
            }
            else
            {
                GetInstance().AddCacheHeadSprite(userId, GameDate.iconDefault, headObj);
            }
            loadingUserImageDic.Remove(userId);
        }
        else if (!www.responseHeaders.ContainsKey("CONTENT-TYPE"))
        {
            GetInstance().AddCacheHeadSprite(userId, GameDate.iconDefault, headObj);
            loadingUserImageDic.Remove(userId);
        }
        else
        {
            // The subtype comes after the slash, so "image/jpeg" gives "jpeg". Remote images that
            // decode are also saved to disk, which lets the next call within the freshness window
            // read them locally.
            var contentType = www.responseHeaders["CONTENT-TYPE"];
            var types = contentType.Split('/');
            var imgType = types[1].ToLower();
            if (imgType.Equals("gif"))
            {
                // GIFs are decoded by a separate coroutine on TTUIRoot. Its callback runs later,
                // after the in-progress mark has already been removed below.
                TTUIRoot.Instance.StartCoroutine(TTUIRoot.Instance.SetGifFromUrlCoroutine(imgUrl, (Texture2D tex) =>
                {
                    var gifSp = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0f, 0f));
                    GetInstance().AddCacheHeadSprite(userId, gifSp, headObj);
                    SaveUserHeadIcon(userId, gifSp);
                }));
            }
            else if (imgType.Equals("png") || imgType.Equals("jpg") || imgType.Equals("jpeg") || imgType.Equals("bmp"))
            {
                if (string.IsNullOrEmpty(www.error) && www.progress == 1f)
                {
                    var tex = www.texture;
                    var sp = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0f, 0f));
                    GetInstance().AddCacheHeadSprite(userId, sp, headObj);
                    SaveUserHeadIcon(userId, sp);
                }
                else
                {
                    GetInstance().AddCacheHeadSprite(userId, GameDate.iconDefault, headObj);
                }
            }
            else
            {
                GetInstance().AddCacheHeadSprite(userId, GameDate.iconDefault, headObj);
            }
            loadingUserImageDic.Remove(userId);
        }
        // Disposed only after every branch has read texture or headers from the response.
        www.Dispose();
    }

    public static PlayerDataMode GetInstance()
    {
        if (instance == null)
        {
            instance = new PlayerDataMode();
        }
        return instance;
    }

    /// <summary>
    /// Treats the disk file as usable only when its last write lies within delayHeadTime * 3600 of
    /// the current time, both taken from CommonTool's clock helpers. With the default of 1, a file
    /// written 3000 ago passes and one written 4000 ago does not.
    /// </summary>
    public static bool IsInCacheHeandIcon(int userId)
    {
        if (userId > 0)
        {
            var path = CommonTool.GetLocalCatchDir(EnumManager.CatchType.All) + "/" + userId + ".png";
            if (File.Exists(path))
            {
                var info = new FileInfo(path);
                var locSystemTime = CommonTool.GetLocSystemTime();
                var localTimeToInt = CommonTool.GetLocalTimeToInt(info.LastWriteTime);
                if (locSystemTime - localTimeToInt <= (int)(delayHeadTime * 3600f))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Deletes the user's cached head file so that the next GetHead has to download again.
    /// </summary>
    public static void RemoveLocalIcon(int userId)
    {
        if (userId > 0)
        {
            var path = CommonTool.GetLocalCatchDir(EnumManager.CatchType.All) + "/" + userId + ".png";
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
        return;
    }

    /// <summary>
    /// Copies just the sprite's rectangle into a temporary texture, encodes it as PNG and writes it
    /// to the same path that IsInCacheHeandIcon checks. The write also refreshes the file time that
    /// the freshness test uses. The temporary texture is destroyed once encoded.
    /// </summary>
    public static void SaveUserHeadIcon(int userId, Sprite sprite)
    {
        if (userId > 0)
        {
            var path = CommonTool.GetLocalCatchDir(EnumManager.CatchType.All) + "/" + userId + ".png";
            var textured = new Texture2D((int)sprite.rect.width, (int)sprite.rect.height, sprite.texture.format, false);
            textured.SetPixels(sprite.texture.GetPixels((int)sprite.rect.xMin, (int)sprite.rect.yMin, (int)sprite.rect.width, (int)sprite.rect.height));
            textured.Apply();
            var bytes = textured.EncodeToPNG();
            UnityEngine.Object.Destroy(textured);
            File.WriteAllBytes(path, bytes);
        }
        return;
    }

    /// <summary>
    /// Inserts the chat sprite or replaces the one already stored under the same path.
    /// </summary>
    public void AddChatSpr(string path, Sprite chatSpr)
    {
        if (!this.IsChatSprContin(path))
        {
            this.chatCatchSpr.Add(path, chatSpr);
        }
        else
        {
            this.chatCatchSpr[path] = chatSpr;
        }
        return;
    }

    /// <summary>
    /// Logs an error and returns null for paths that were never added.
    /// </summary>
    public Sprite GetChatSpr(string path)
    {
        if (!IsChatSprContin(path))
        {
            Debug.LogError("聊天缓存记录没有此地址" + path);
            return null;
        }
        return chatCatchSpr[path];
    }

    public bool IsChatSprContin(string path)
    {
        return this.chatCatchSpr.ContainsKey(path);
    }

    /// <summary>
    /// Drops the user's in-memory head sprite; it logs an error when none is stored.
    /// </summary>
    public void RemoveOneLoadImg(int userId)
    {
        if (allLoadImgInfos.ContainsKey(userId))
        {
            allLoadImgInfos.Remove(userId);
            return;
        }
        Debuger.LogError("没有加载这个头像，你却要移除它" + userId);
        return;
    }

    /// <summary>
    /// Adds a sprite or refreshes it, restamping createTime on update. When the count passes
    /// maxHeadIconsCount, the entry with the smallest createTime is removed. With the cap at 50,
    /// adding a 51st user removes the oldest entry and leaves 50. On equal times, the entry found
    /// first stays chosen because the test is strictly less-than.
    /// </summary>
    public void AddAllLoadImgInfos(int userId, Sprite sp)
    {
        if (!allLoadImgInfos.ContainsKey(userId))
        {
            allLoadImgInfos.Add(userId, new LoadImgInfo(userId, sp));
        }
        else
        {
            allLoadImgInfos[userId].imgSp = sp;
            allLoadImgInfos[userId].createTime = CommonTool.GetLocSystemTime();
        }
        if (allLoadImgInfos.Count > maxHeadIconsCount)
        {
            var time = 0;
            var tkey = 0;
            foreach (var item in allLoadImgInfos)
            {
                // A time of zero means nothing has been chosen yet, so the first entry seeds the
                // minimum.
                if (time == 0)
                {
                    time = item.Value.createTime;
                    tkey = item.Value.userId;
                }
                else
                {
                    if (item.Value.createTime < time)
                    {
                        time = item.Value.createTime;
                        tkey = item.Value.userId;
                    }
                }
            }
            if (tkey > 0)
            {
                allLoadImgInfos.Remove(tkey);
            }
        }
    }

    public Sprite GetAllLoadImgInfos(int userId)
    {
        if (allLoadImgInfos.ContainsKey(userId))
        {
            return allLoadImgInfos[userId].imgSp;
        }
        return null;
    }

    public void SetIsAddPlayerInf(bool flag)
    {
        isAddPlayerInf = flag;
    }

    /// <summary>
    /// Stores the sprite only for positive user IDs, but it always applies it to headObj when one
    /// is given. That lets the default icon be shown even for unknown users.
    /// </summary>
    public void AddCacheHeadSprite(int userId, Sprite sp, GameObject headObj)
    {
        if (userId > 0)
        {
            AddAllLoadImgInfos(userId, sp);
        }
        if (headObj != null)
        {
            headObj.GetComponent<CircleImage>().overrideSprite = sp;
        }
    }

    /// <summary>
    /// Clears the stored password requests and replies and any in-progress head loads. The head
    /// sprite cache, chat sprites, and the real-name and nickname fields are kept.
    /// </summary>
    public void ClearData()
    {
        mVerifyPasswordRes = null;
        mModifLogonPwRes = null;
        mModifPayPwRes = null;
        mModifLogonPwReq = null;
        mModifLogonPwReq = null;
        mModifPayPwReq = null;
        loadingUserImageDic.Clear();
    }

    /// <summary>
    /// After CheckErorrCode has run, any nonzero handle code ends processing. IDs 18 to 25 are
    /// routed to their handlers, with 21 and 22 going to EarningsDataMode. Other IDs are ignored.
    /// </summary>
    public void HandleLoginOther(MsgHead _head, ByteBuffer buffer)
    {
        AppFacade.CheckErorrCode(_head);
        if (_head.uHandleCode != 0)
        {
            return;
        }
        switch (_head.uAssistantID)
        {
            case 18:
                ExcuteModifLogonPwRes(buffer);
                break;
            case 19:
                ExcuteModifPayPwRes(buffer);
                break;
            case 20:
                ExccuteVerifyPasswordRes(buffer);
                break;
            case 21:
                EarningsDataMode.GetInstance().ExccuteGetCurrBrokerageResp(buffer);
                break;
            case 22:
                EarningsDataMode.GetInstance().ExccuteGetYesterdayBrokerageResp(buffer);
                break;
            case 23:
                ExccuteRealNameResponse(buffer);
                break;
            case 24:
                ExccuteModificationUserNickname(buffer);
                break;
            case 25:
                ExcuteEnterSession(buffer);
                break;
        }
    }

    /// <summary>
    /// Does not read the buffer. It only logs whether the session stored in GroupDataMode asks to
    /// enter (SessionID above zero) or to leave.
    /// </summary>
    public void ExcuteEnterSession(ByteBuffer buffer)
    {
        var mLogonEnterSession = GroupDataMode.GetInstance().mLogonEnterSession;
        if (mLogonEnterSession != null)
        {
            if (mLogonEnterSession.SessionID > 0)
            {
                Debuger.LogError("请求进入场次");
            }
            else
            {
                Debuger.LogError("请求离开场次");
            }
        }
    }

    /// <summary>
    /// On success, the stored login data is rebuilt from the plain text kept in mModifPayPwReq: its
    /// MD5 becomes payPwd, and a copy made by GetStringLenght with length 64 becomes payPassWord.
    /// This needs SendModifPayPw to have run earlier. The UI event is queued whether or not the
    /// change succeeded.
    /// </summary>
    public void ExcuteModifPayPwRes(ByteBuffer buffer)
    {
        var gclass = new ModifPayPwRes();
        gclass.Read(buffer);
        mModifPayPwRes = gclass;
        if ((mModifPayPwRes.bSuccess) && (mModifPayPwReq != null))
        {
            var loginResponse = LoginDataMode.GetInstance().mLoginResponse;
            string s = CommonTool.GetStringByCharArray(mModifPayPwReq.szPayPw);
            string pwds = Framework.Util.md5(s);
            loginResponse.payPassWord = Framework.Util.GetStringLenght(pwds, 64);
            loginResponse.payPwd = pwds;
        }
        EventMgr.Instance.QueueEventData(EventConst.UIAccountSafety_RespSetPayPwd, mModifPayPwRes);
    }

    /// <summary>
    /// Each string is fitted to the length of its fixed-size field before sending. The request is
    /// kept for ExcuteModifPayPwRes.
    /// </summary>
    public void SendModifPayPw(string pwds, string phone, string codeNum)
    {
        ModifPayPw gclass;
        gclass = new ModifPayPw();
        gclass.szPayPw = Framework.Util.GetStringLenght(pwds, gclass.szPayPw.Length);
        gclass.phone = Framework.Util.GetStringLenght(phone, gclass.phone.Length);
        gclass.authCode = Framework.Util.GetStringLenght(codeNum, gclass.authCode.Length);
        mModifPayPwReq = gclass;
        SendMessage(gclass.GetByteBuffer(), true);
    }

    /// <summary>
    /// Works like the pay-password handler. In addition, when the saved login is of account type,
    /// it writes the user ID and the new MD5 into the saved account JSON in PlayerPrefs, so the
    /// next automatic login uses the new password.
    /// </summary>
    public void ExcuteModifLogonPwRes(ByteBuffer buffer)
    {
        var res = new ModifLogonPwRes();
        res.Read(buffer);
        mModifLogonPwRes = res;
        if ((this.mModifLogonPwRes.bSuccess) && (this.mModifLogonPwReq != null))
        {
            var loginResponse = LoginDataMode.GetInstance().mLoginResponse;
            string pwds = Framework.Util.md5(CommonTool.GetStringByCharArray(mModifLogonPwReq.szLogonPw));
            loginResponse.logonPassWord = Framework.Util.GetStringLenght(pwds, 0x40);
            loginResponse.logonPwd = pwds;
            LoginAccountSave loginAccountSave = LoginDataMode.GetInstance().loginAccountSave;
            if (loginAccountSave != null && loginAccountSave.loginType == AccountLoginType.LOGIN_ACCOUNT)
            {
                loginAccountSave.account = loginResponse.userId.ToString();
                loginAccountSave.password = loginResponse.logonPwd;
                JsonData loginAccountData = JsonMapper.ToJson(loginAccountSave);
                Debug.Log("修改成功啊保存密码");
                PlayerPrefs.SetString(LoginDataMode.Key_AccountLoain, loginAccountData.ToString());
            }
        }
        EventMgr.Instance.QueueEventData(EventConst.UIAccountSafety_RespSetLoginPwd, mModifLogonPwRes);
    }

    /// <summary>
    /// Keeps the request so that ExcuteModifLogonPwRes can hash the password that was sent.
    /// </summary>
    public void SendModifLogonPw(string pwds)
    {
        ModifLogonPw req;
        req = new ModifLogonPw();
        req.szLogonPw = Framework.Util.GetStringLenght(pwds, req.szLogonPw.Length);
        mModifLogonPwReq = req;
        SendMessage(req.GetByteBuffer(), true);
    }

    /// <summary>
    /// Only stores the decoded result and forwards it to the UI through the event queue.
    /// </summary>
    private void ExccuteVerifyPasswordRes(ByteBuffer buffer)
    {
        var gclass = new VerifyPasswordRes();
        gclass.Read(buffer);
        mVerifyPasswordRes = gclass;
        EventMgr.Instance.QueueEventData(EventConst.UIAccountSafety_VerLoginPwd, gclass);
    }

    public void SendVerifyPassword(int type, string pwds)
    {
        VerifyPassword gclass;
        gclass = new VerifyPassword();
        gclass.iType = type;
        gclass.szOldPw = Framework.Util.GetStringLenght(pwds, gclass.szOldPw.Length);
        this.SendMessage(gclass.GetByteBuffer(), true);
    }

    /// <summary>
    /// Sends through the NetworkManager registered on AppFacade; every request in this class passes
    /// true for isMain.
    /// </summary>
    public void SendMessage(ByteBuffer buffer, bool isMain)
    {
        (AppFacade.Instance.GetManager("NetworkManager") as NetworkManager).SendMessage(buffer, isMain);
    }

    public void SendRealNameRequest(string name)
    {
        ModifUserRealName req;
        req = new ModifUserRealName();
        req.realName = Framework.Util.GetStringLenght(name, req.realName.Length);
        this.realNameRequest = req;
        this.SendMessage(req.GetByteBuffer(), true);
    }

    /// <summary>
    /// On success, it copies the char-array name into the login response and derives trueName from
    /// it. It then closes the UIRealName page and shows a tip. A failed reply is stored but
    /// produces no UI change.
    /// </summary>
    public void ExccuteRealNameResponse(ByteBuffer buffer)
    {
        var res = new ModifUserRealNameRes();
        res.Read(buffer);
        realNameResponse = res;
        if (res.bSuccess)
        {
            var userInf = LoginDataMode.GetInstance().mLoginResponse;
            userInf.realName = res.realName;
            userInf.trueName = CommonTool.GetStringByCharArray(userInf.realName);
            TTUIPageManager.GetInstance().ClosePage("UIRealName");
            UIBoxPanel.Instance.ShowTip("成功修改名字", FlyType.Fly_Down2Up);
        }
    }

    /// <summary>
    /// Type 1 fills nickName and type 2 fills headUrl, both with the same argument. Any other type
    /// is sent with neither field set.
    /// </summary>
    public void RequestModificationUserHeadUrl(int type, string url)
    {
        ModifUserNickNameHeadUrl req;
        req = new ModifUserNickNameHeadUrl();
        req.iType = type;
        if (type == 1)
        {
            req.nickName = Framework.Util.GetStringLenght(url, req.nickName.Length);
        }
        if (type == 2)
        {
            req.headUrl = Framework.Util.GetStringLenght(url, req.headUrl.Length);
        }
        nicknameAndHeadUrlRequest = req;
        SendMessage(req.GetByteBuffer(), true);
    }

    /// <summary>
    /// Reads nicknameAndHeadUrlRequest, so RequestModificationUserHeadUrl must have been called
    /// first. For a head change, it clears both the memory and disk caches for the user and then
    /// restarts GetHead with no target object, so that the new image is fetched and cached. The
    /// response is stored only on success.
    /// </summary>
    public void ExccuteModificationUserNickname(ByteBuffer buffer)
    {
        var res = new ModifUserNickNameHeadUrlRes();
        res.Read(buffer);
        if (res.bSuccess)
        {
            nicknameAndHeadUrlResponse = res;
            if (nicknameAndHeadUrlRequest.iType == 2)
            {
                var userInf = LoginDataMode.GetInstance().mLoginResponse;
                userInf.headURL = res.headUrl;
                RemoveOneLoadImg(userInf.userId);
                RemoveLocalIcon(userInf.userId);
                TTUIRoot.Instance.StartCoroutine(GetHead(CommonTool.GetStringByCharArray(res.headUrl), userInf.userId, null));
            }
            else if (nicknameAndHeadUrlRequest.iType == 1)
            {
                var userInf = LoginDataMode.GetInstance().mLoginResponse;
                userInf.name = CommonTool.GetStringByCharArray(res.nickName);
            }
            EventMgr.Instance.QueueEventData(EventConst.UIIconNickName_Fresh, res);
            UIBoxPanel.Instance.ShowTip("修改成功", FlyType.Fly_Down2Up);
            return;
        }
        UIBoxPanel.Instance.ShowTip("修改失败", FlyType.Fly_Down2Up);
    }

    /// <summary>
    /// Asks the platform to open AppConst.GetWeb() followed by "/html/chat.html".
    /// </summary>
    public void LinkToKeFu()
    {
        Application.OpenURL(AppConst.GetWeb() + "/html/chat.html");
    }
}
