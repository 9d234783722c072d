// Stand-in of the game's server (not its code): registering, logging in (with the friend requests
// that wait for the user), the heartbeat and the notices that the server sends unasked.
using System;
using System.Linq;
using MySocket;

namespace StandIn
{
    public partial class StandInServer
    {
        /// <summary>Handle codes of a refused request: ids of the client's TipsCode table, whose text it shows.</summary>
        public const uint CodeBadAccount = 12, CodeBadCode = 13, CodeNoUser = 14;

        static string Text(char[] chars) => new string(chars).TrimEnd('\0');
        static char[] Chars(string s, int n) { var c = new char[n]; (s ?? "").CopyTo(0, c, 0, Math.Min(n, (s ?? "").Length)); return c; }
        static string Md5(string s) => Framework.Util.md5(s);
        static bool PasswordIs(User u, string md5) => u.password.Length > 0 && u.password == md5;

        void LobbyHandlers()
        {
            game.On(1, 1, (s, h, b) => { });
            game.On(100, 0, (s, h, b) =>
            {
                var req = new LogonRequestRegister();
                req.Read(b);
                User user = Register(req);
                if (user == null) { s.Send(100, 0, new byte[0], req.authCode[0] != '\0' ? CodeBadCode : CodeBadAccount); return; }
                user.token = Guid.NewGuid().ToString("N");
                s.Send(100, 0, new LogonResponseRegister { userID = user.id, szToken = Chars(user.token, 32) });
            });
            game.On(101, 1, (s, h, b) =>
            {
                var req = new LoginRequest();
                req.Read(b);
                var user = store.User(req.userID);
                if (user == null || user.token.Length == 0 || user.token != Text(req.token)) { s.Send(101, 1, new byte[0], CodeBadAccount); return; }
                foreach (var other in game.Sessions.Where(x => x != s && x.UserId == user.id).ToList())
                {
                    other.Send(103, 1, new byte[0]);
                    other.UserId = 0;
                }
                s.UserId = user.id;
                s.Send(101, 1, Profile(user));
                s.Send(106, 24, new FriendAddNotifyList { notifies = store.friendRequests.Where(q => q[1] == user.id).Select(q => store.User(q[0])).Where(u => u != null).Select(AddNotify).ToList() });
                Log("user " + user.id + " logged in");
            });
        }

        /// <summary>The user a register/login request names, made anew where the way of logging in allows it; null when refused.</summary>
        User Register(LogonRequestRegister req)
        {
            string account = Text(req.szAccount), pwd = Text(req.szPswd), code = Text(req.authCode);
            switch (req.byFastRegister)
            {
                case 5:
                {
                    var u = store.User(req.iUserID) ?? store.ByAccount(account);
                    return u != null && PasswordIs(u, pwd) ? u : null;
                }
                case 4:
                {
                    if (!store.smsCodes.TryGetValue(account, out var sent) || sent != code) return null;
                    var u = store.ByPhone(account);
                    if (u == null) { u = store.Add(account, Md5(code)); u.phone = account; }
                    return u;
                }
                case 2:
                case 3:
                {
                    var u = store.users.FirstOrDefault(x => x.openId.Length > 0 && (Md5(x.openId) == pwd || x.openId == pwd));
                    if (u == null) { u = store.Add(account, pwd); u.openId = pwd; u.headUrl = Text(req.szHeadUrl); }
                    return u;
                }
                default:
                {
                    var u = store.ByAccount(account);
                    if (u == null) { u = store.Add(account, pwd); u.account = account; return u; }
                    return PasswordIs(u, pwd) ? u : null;
                }
            }
        }

        public LoginResponse Profile(User u) => new LoginResponse
        {
            userId = u.id,
            nickName = Chars(u.name, 32),
            headURL = Chars(u.headUrl, 128),
            phone = Chars(u.phone, 32),
            money = u.money,
            jewels = u.jewels,
            realName = Chars(u.trueName, 32),
            payPassWord = Chars(u.payPassword, 64),
            logonPassWord = Chars(u.password, 64),
            iGroupID = GroupsOf(u.id).Select(g => g.id).FirstOrDefault(),
            iPower = GroupsOf(u.id).Select(g => PowerOf(g, u.id)).FirstOrDefault(),
        };

        /// <summary>Sends to every session of the user (or to all logged-in sessions when userId is 0).</summary>
        public int Push(int userId, int main, int sub, NetMessage msg)
        {
            int n = 0;
            foreach (var s in game.Sessions.Where(x => x.UserId != 0 && (userId == 0 || x.UserId == userId)).ToList())
            {
                s.Send(main, sub, msg);
                n++;
            }
            return n;
        }
    }
}
