// Stand-in of the game's server and web server (not their code): SMS codes, finding and changing
// passwords, changing the phone, real name and nickname, and the notice lists.
using System.Collections.Generic;
using System.Text.Json;

namespace StandIn
{
    public partial class StandInServer
    {
        static readonly JsonSerializerOptions jsonOptions = new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping, IncludeFields = true };
        static string Json(int status, string msg, object data = null) =>
            JsonSerializer.Serialize(new Dictionary<string, object> { ["status"] = status, ["msg"] = msg, ["data"] = data }, jsonOptions);
        static string Ok(object data = null) => Json(0, "成功", data);
        static string Fail(string msg) => Json(1, msg);

        /// <summary>A new SMS code for the phone, kept in the store and logged as what.</summary>
        void SendCode(string phone, string what)
        {
            store.smsCodes[phone] = rnd.Next(100000, 1000000).ToString();
            Log(what + " for " + phone + ": " + store.smsCodes[phone]);
        }

        bool CodeIs(string phone, string code) => phone != null && store.smsCodes.TryGetValue(phone, out var sent) && sent == code;

        void AccountHandlers()
        {
            web.On("/api/sms/code", r =>
            {
                string phone = r["phone"] ?? "";
                if (phone.Length != 11) return Fail("手机号不符合格式");
                SendCode(phone, "sms code");
                return Ok();
            });
            web.On("/api/sms/check", r => CodeIs(r["phone"], r["code"]) ? Ok() : Fail("验证码错误"));
            web.On("/api/user/findLoginPwd", r => FindPassword(r, false));
            web.On("/api/user/findPayPwd", r => FindPassword(r, true));
            web.On("/api/user/changePhone", r =>
            {
                var u = store.User(r.Int("userId"));
                if (u == null) return Fail("用户不存在");
                if (!CodeIs(r["phone"], r["code"])) return Fail("验证码错误");
                u.phone = r["phone"];
                return Ok();
            });
            web.On("/api/notice/list", r => Ok(store.notices));
            web.On("/api/notice/special", r => Ok(store.specialNotices));
            // The developer test's signed notice requests (DorleviaTest); the sign is not checked.
            web.On("/hm_ucenter/web/index.php", r => r["api"] != "notice" ? null : Ok(r["action"] == "specialNoticeList" ? store.specialNotices : store.notices));

            game.On(104, 18, (s, h, b) =>
            {
                var req = new ModifLogonPw();
                req.Read(b);
                var u = store.User(s.UserId);
                if (u != null) u.password = Md5(Text(req.szLogonPw));
                s.Send(104, 18, new ModifLogonPwRes { bSuccess = u != null });
            });
            game.On(104, 19, (s, h, b) =>
            {
                var req = new ModifPayPw();
                req.Read(b);
                var u = store.User(s.UserId);
                bool ok = u != null && u.phone == Text(req.phone) && CodeIs(u.phone, Text(req.authCode));
                if (ok) u.payPassword = Md5(Text(req.szPayPw));
                s.Send(104, 19, new ModifPayPwRes { bSuccess = ok });
            });
            game.On(104, 20, (s, h, b) =>
            {
                var req = new VerifyPassword();
                req.Read(b);
                var u = store.User(s.UserId);
                string given = Md5(Text(req.szOldPw));
                bool ok = u != null && (req.iType == 2 ? u.payPassword == given : u.password == given);
                s.Send(104, 20, new VerifyPasswordRes { bSuccess = ok, iType = req.iType });
            });
            game.On(104, 23, (s, h, b) =>
            {
                var req = new ModifUserRealName();
                req.Read(b);
                var u = store.User(s.UserId);
                if (u != null) u.trueName = Text(req.realName);
                s.Send(104, 23, new ModifUserRealNameRes { bSuccess = u != null, realName = req.realName });
            });
            game.On(104, 24, (s, h, b) =>
            {
                var req = new ModifUserNickNameHeadUrl();
                req.Read(b);
                var u = store.User(s.UserId);
                if (u != null) { u.name = Text(req.nickName); u.headUrl = Text(req.headUrl); }
                s.Send(104, 24, new ModifUserNickNameHeadUrlRes { bSuccess = u != null, nickName = req.nickName, headUrl = req.headUrl });
            });
        }

        /// <summary>Sets the login or pay password of the phone's user (both given as md5) when the SMS code is right.</summary>
        string FindPassword(WebRequest r, bool pay)
        {
            string phone = r["phone"];
            var u = store.ByPhone(phone ?? "");
            if (u == null) return Fail("该手机号未绑定账号");
            if (!CodeIs(phone, r["code"])) return Fail("验证码错误");
            if (string.IsNullOrEmpty(r["pwd"]) || r["pwd"] != r["confirmPwd"]) return Fail("两次输入的密码不一致");
            if (pay) u.payPassword = r["pwd"]; else u.password = r["pwd"];
            return Ok(new Dictionary<string, object> { ["userId"] = u.id });
        }
    }
}
