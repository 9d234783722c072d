/*
 * Builds every server URL the client uses from one base address. The base is the webBase key of
 * settings.json under StreamingAssets, read on first use of Settings and cached in a static field
 * for the rest of the run. GetWeb strips trailing slashes. The download and share properties
 * append a path that still holds a {0} slot. Each API getter passes a path template and its
 * arguments to Api, which formats them into a query under /api/.
 */
using System.IO;
using LitJson;
using UnityEngine;

namespace Framework
{
    /// <summary>
    /// 程序常量与网页地址；服务器地址读自 StreamingAssets/settings.json
    /// </summary>
    public static class AppConst
    {
        /// <summary>
        /// 配置是否为DES加密
        /// </summary>
        public const bool DesMode = false;
        public static readonly string Des_Key = string.Empty;

        static JsonData settings;

        public static JsonData Settings
        {
            get
            {
                // Loaded lazily: the file is read and parsed on the first access only, and later
                // calls return the cached JsonData without touching disk.
                if (settings == null)
                {
                    settings = JsonMapper.ToObject(File.ReadAllText(Application.streamingAssetsPath + "/settings.json"));
                }
                return settings;
            }
        }

        public static string GetWeb()
        {
            // TrimEnd removes every trailing slash, so a base ending in "//" and one ending in
            // none both give the same prefix before "/download" or "/api" is appended.
            return Settings["webBase"].ToString().TrimEnd('/');
        }

        /// <summary>
        /// The {0} is left in the returned string for a later format step to fill.
        /// </summary>
        public static string gameshowWeb { get { return GetWeb() + "/download/gameshow/{0}"; } }
        public static string shopWeb { get { return GetWeb() + "/download/shop/{0}"; } }
        public static string shareWeb { get { return GetWeb() + "/html/share.html?uid={0}"; } }
        public static string GoodIconsUrl { get { return GetWeb() + "/download/shop/goods.txt"; } }

        static string Api(string path, params object[] args)
        {
            // Arguments go in through string.Format as their plain text, without URL encoding.
            // Example: GetGroupPlayList(42) gives the base plus "/api/group/playList?userId=42". A
            // path with no placeholders, as in notice/list, comes back unchanged.
            return GetWeb() + "/api/" + string.Format(path, args);
        }

        public static string GetGroupPlayList(int userId) { return Api("group/playList?userId={0}", userId); }
        public static string GetgrowMemberList(int userId, int page, int size, int groupId) { return Api("group/memberList?userId={0}&page={1}&size={2}&groupId={3}", userId, page, size, groupId); }
        public static string GetgrowMbOnlineList(int userId, int type, int page, int size) { return Api("group/onlineList?userId={0}&type={1}&page={2}&size={3}", userId, type, page, size); }
        public static string GetchatToFriendHistory(int userId, int page, int size) { return Api("chat/history?userId={0}&page={1}&size={2}", userId, page, size); }
        public static string GetduanXinCodeAddress(string phone) { return Api("sms/code?phone={0}", phone); }
        public static string GetcheckPhoneCodeWeb(string phone, string code) { return Api("sms/check?phone={0}&code={1}", phone, code); }
        public static string GetfindLoginPwdCodeAddress(string phone, string code, string pwd, string confirmPwd) { return Api("user/findLoginPwd?phone={0}&code={1}&pwd={2}&confirmPwd={3}", phone, code, pwd, confirmPwd); }
        public static string GetchangePhoneAddress(int userId, string phone, string code) { return Api("user/changePhone?userId={0}&phone={1}&code={2}", userId, phone, code); }
        public static string GetfindPayPwdCodeAddress(string phone, string code, string pwd, string confirmPwd) { return Api("user/findPayPwd?phone={0}&code={1}&pwd={2}&confirmPwd={3}", phone, code, pwd, confirmPwd); }
        public static string GetRedBagDetail(int userId, string bagId) { return Api("redbag/detail?userId={0}&bagId={1}", userId, bagId); }
        public static string GetGroupWelfare(int userId) { return Api("group/welfare?userId={0}", userId); }
        public static string GetLuckydrawInfoAddress(int userId) { return Api("luckdraw/info?userId={0}", userId); }
        public static string GetLuckdrawNum(int userId) { return Api("luckdraw/num?userId={0}", userId); }
        public static string GetLuckdrawRecord(int userId) { return Api("luckdraw/record?userId={0}", userId); }
        public static string GetLuckdrawAddress(int userId) { return Api("luckdraw/draw?userId={0}", userId); }
        public static string GetNoticeAddress() { return Api("notice/list"); }
        public static string GetspecialNoticeAddress() { return Api("notice/special"); }
        public static string GetrecordRechargeMoney(int userId, int page, int size) { return Api("record/recharge?userId={0}&page={1}&size={2}", userId, page, size); }
        public static string GetrecordTransferMoney(int userId, int page, int size) { return Api("record/transfer?userId={0}&page={1}&size={2}", userId, page, size); }
        public static string GetrecordCashMoney(int userId, int page, int size) { return Api("record/cash?userId={0}&page={1}&size={2}", userId, page, size); }
        /// <summary>
        /// The ten arguments map to slots {0} through {9} in declaration order. Reordering either
        /// the parameters or the template would send values under the wrong keys.
        /// </summary>
        public static string GetbankcardAddress(int userId, string name, string account, string bankName, string phone, string cardNumber, string bankCode, string bankBranch, string cardType, string code)
        {
            return Api("bankcard/add?userId={0}&name={1}&account={2}&bankName={3}&phone={4}&cardNumber={5}&bankCode={6}&bankBranch={7}&cardType={8}&code={9}",
                userId, name, account, bankName, phone, cardNumber, bankCode, bankBranch, cardType, code);
        }
        public static string GetbankcardsListAddress(int userId) { return Api("bankcard/list?userId={0}", userId); }
        public static string GetAddBankCode(string phone) { return Api("bankcard/code?phone={0}", phone); }
        public static string GetcashMoneyConfigAddress() { return Api("config/cash"); }
        public static string GetRechargeOnelineConfig() { return Api("config/recharge"); }
        /// <summary>
        /// action fills the first slot, then userId, money and goods. money and goods are strings,
        /// so they go out exactly as the caller formatted them.
        /// </summary>
        public static string GetPayOrderAddress(string action, int userId, string money, string goods) { return Api("pay/order?action={0}&userId={1}&money={2}&goods={3}", action, userId, money, goods); }
        public static string GetVoiceUploadAddress() { return Api("voice/upload"); }
        public static string GetVoiceDownloadAddress(int voiceId) { return Api("voice/download?voiceId={0}", voiceId); }
    }
}
