// A small replacement of the ShareSDK plug-in (cn.sharesdk.unity3d), not its code: only the members
// that the program calls. A plain sign-in and share stand-in, no sign-in service: it answers through the
// handlers that the program registers, on the next frame (UnityEngine.Player.Post), with the account that
// the host (its account command) or a test has set (SetAccount). With no account set for a platform, signing
// in and asking for the user's info answer Fail. Shares are recorded in Shares and answered Success.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace cn.sharesdk.unity3d
{
    public enum PlatformType { QZone = 6, WeChat = 22, WeChatMoments = 23, QQ = 24 }
    public enum ResponseState { Begin = 0, Success = 1, Fail = 2, Cancel = 3 }
    public enum ContentType { Image = 2, Webpage = 4 }

    public class ShareSDK
    {
        public delegate void EventHandler(int reqID, ResponseState state, PlatformType type, Hashtable data);

        public static ShareSDK Instance { get; } = new ShareSDK();

        public EventHandler authHandler;
        public EventHandler shareHandler;
        public EventHandler showUserHandler;

        static readonly Dictionary<PlatformType, (Hashtable auth, Hashtable user)> accounts = new Dictionary<PlatformType, (Hashtable, Hashtable)>();
        static readonly HashSet<PlatformType> authorized = new HashSet<PlatformType>();
        int lastReqID;

        /// <summary>Every share asked for, in order.</summary>
        public static List<(PlatformType type, ShareContent content)> Shares { get; } = new List<(PlatformType, ShareContent)>();

        /// <summary>The account that signing in on the platform gives, as the phone's app gives it: the auth
        /// info (userID, openID, a new token, userGender) and the user info (nickname, openid, pictures, sex).</summary>
        public static void SetAccount(PlatformType type, string openId, string nickname)
        {
            accounts[type] = (new Hashtable { ["userID"] = openId, ["openID"] = openId, ["token"] = System.Guid.NewGuid().ToString("N"), ["userGender"] = "" },
                new Hashtable { ["nickname"] = nickname, ["openid"] = openId, ["headimgurl"] = "", ["figureurl_qq_2"] = "", ["sex"] = "0" });
        }

        public bool IsAuthorized(PlatformType platform) => authorized.Contains(platform);
        public void CancelAuthorize(PlatformType platform) => authorized.Remove(platform);
        public Hashtable GetAuthInfo(PlatformType platform) =>
            authorized.Contains(platform) && accounts.TryGetValue(platform, out var a) ? new Hashtable(a.auth) : new Hashtable();

        public int Authorize(PlatformType platform) => SignIn(platform, () => authHandler, a => a.auth);
        public int GetUserInfo(PlatformType platform) => SignIn(platform, () => showUserHandler, a => a.user);

        public int ShareContent(PlatformType platform, ShareContent content)
        {
            Shares.Add((platform, content));
            return Answer(() => shareHandler, platform, ResponseState.Success, new Hashtable());
        }

        int SignIn(PlatformType platform, System.Func<EventHandler> handler, System.Func<(Hashtable auth, Hashtable user), Hashtable> pick)
        {
            if (!accounts.TryGetValue(platform, out var a))
                return Answer(handler, platform, ResponseState.Fail, new Hashtable { ["msg"] = "no account for " + platform, ["stack"] = "" });
            authorized.Add(platform);
            return Answer(handler, platform, ResponseState.Success, new Hashtable(pick(a)));
        }

        int Answer(System.Func<EventHandler> handler, PlatformType platform, ResponseState state, Hashtable data)
        {
            int id = ++lastReqID;
            Player.Post(() => handler()?.Invoke(id, state, platform, data));
            return id;
        }
    }

    public class ShareContent
    {
        /// <summary>What was set: text, title, titleUrl, url, imageUrl, imagePath, type.</summary>
        public readonly Hashtable fields = new Hashtable();
        public void SetText(string text) => fields["text"] = text;
        public void SetTitle(string title) => fields["title"] = title;
        public void SetTitleUrl(string url) => fields["titleUrl"] = url;
        public void SetUrl(string url) => fields["url"] = url;
        public void SetImageUrl(string url) => fields["imageUrl"] = url;
        public void SetImagePath(string path) => fields["imagePath"] = path;
        public void SetShareType(int type) => fields["type"] = type;
    }
}
