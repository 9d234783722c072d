// Stand-in of the game's server and web server (not their code): the user's groups, their sessions
// and members, the sessions' red packets with their claims, the welfare config, the banner list and
// the lucky dial.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using com.talnotia.protocol;
using CSProtocol;

namespace StandIn
{
    public partial class StandInServer
    {
        static int Now => (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        readonly Random rnd = new Random();
        /// <summary>A refusal with no data key at all (Fail's "data": null is read as data by these pages).</summary>
        static string NoData(string msg) => JsonSerializer.Serialize(new Dictionary<string, object> { ["status"] = 1, ["msg"] = msg }, jsonOptions);

        IEnumerable<Group> GroupsOf(int userId) => store.groups.Where(g => g.members.Contains(userId));
        Packet PacketById(char[] msgId) => store.packets.FirstOrDefault(p => p.id == Text(msgId));
        string NameOf(int userId) => store.User(userId)?.name ?? "玩家" + userId;
        /// <summary>The session each user last entered (104/25; 0 once they left it).</summary>
        readonly Dictionary<int, int> entered = new Dictionary<int, int>();
        /// <summary>The members of the packet's group who are in its session.</summary>
        IEnumerable<int> InSession(Packet p) => store.groups.First(g => g.id == p.group).members.Where(m => entered.GetValueOrDefault(m) == p.session);

        /// <summary>The packet JSON that the client reads: sender, money, count, mines, invalid and the claims.</summary>
        string Content(Packet p)
        {
            var d = new Dictionary<string, object> { ["name"] = NameOf(p.sender), ["url"] = store.User(p.sender)?.headUrl ?? "", ["money"] = p.money, ["count"] = p.count, ["mine"] = p.mine, ["invalid"] = p.invalid };
            if (p.claims.Count > 0) d["info"] = p.claims.Select(c => new object[] { c[0], c[1], c[2], c[3], NameOf(c[0]) });
            return JsonSerializer.Serialize(d, jsonOptions);
        }

        /// <summary>0 can be claimed, 1 claimed by the user, 2 all claimed, 3 expired.</summary>
        static byte State(Packet p, int userId) => (byte)(p.invalid ? 3 : p.claims.Any(c => c[0] == userId) ? 1 : p.claims.Count >= p.count ? 2 : 0);

        LogonGetLuckyMoneyResp Detail(Packet p) => new LogonGetLuckyMoneyResp { msgId = Chars(p.id, 20), senderID = p.sender, isFuliRed = p.type == 6, content = Chars(Content(p), 1024) };

        /// <summary>The user takes a random share (the last one takes the rest); null when they may not.</summary>
        int[] Claim(Packet p, int userId)
        {
            if (p.invalid || State(p, userId) != 0) return null;
            int left = p.count - p.claims.Count, rest = p.money - p.claims.Sum(c => c[2]);
            int share = left == 1 ? rest : Math.Min(rnd.Next(1, Math.Max(2, rest / left * 2)), rest - left + 1);
            var claim = new[] { userId, Now, share, 0 };
            p.claims.Add(claim);
            var u = store.User(userId);
            if (u != null)
            {
                u.money += share;
                Push(u.id, 103, 5, new LogonNotifyResourceChange { resourceType = 1, value = u.money });
            }
            return claim;
        }

        /// <summary>Sends a claim to the logged-in members in the packet's session but one.</summary>
        int PushClaim(Packet p, int[] c, int except = 0)
        {
            var msg = new UserGetMoneyInfo { msgId = Chars(p.id, 20), senderID = p.sender, userID = c[0], getMoney = c[2], getTime = c[1], name = Chars(NameOf(c[0]), 32) };
            return InSession(p).Where(m => m != except).Sum(m => Push(m, 110, 3, msg));
        }


        void GroupHandlers()
        {
            foreach (var p in store.packets.Where(p => p.time < 1000000000))
            {
                p.time = Now - p.time;
                foreach (var c in p.claims) c[1] += p.time;
            }

            game.On(106, 14, (s, h, b) =>
            {
                var list = GroupsOf(s.UserId).Select(g => new FriendGroupOneInfo { iFriendGroupID = g.id, iMasterID = g.master, FriendGroupName = Chars(g.name, 64), FriendGroupNotice = Chars(g.notice, 256) }).ToArray();
                s.Send(106, 14, new FriendGroupOneInfoList { count = list.Length, groupInfos = list });
            });
            game.On(106, 12, (s, h, b) => { var m = new FriendGroupEnter(); m.Read(b); s.Send(106, 12, m); });
            game.On(106, 13, (s, h, b) => { var m = new FriendGroupLeave(); m.Read(b); s.Send(106, 13, m); });
            game.On(104, 25, (s, h, b) => { var m = new LogonEnterSession(); m.Read(b); entered[s.UserId] = m.SessionID; s.Send(104, 25, m); });
            game.On(109, 2, (s, h, b) =>
            {
                var req = new LogonGetChatMsgReq();
                req.Read(b);
                if (req.targettype == 0) return;
                var infos = store.packets.Where(p => p.group == req.targeterid && p.session == req.sessionID).OrderBy(p => p.time).TakeLast(Math.Max(1, req.flag))
                    .Select(p => new HistoryOneChatMsgInfo { msgId = Chars(p.id, 20), senderid = p.sender, type = p.type, sendtime = p.time, isGetLuckyMoney = State(p, s.UserId) == 1, content = Chars(Content(p), 1024) }).ToArray();
                s.Send(109, 2, new HistoryOneChatMsgInfoList { count = infos.Length, chatMsgInfos = infos });
            });
            game.On(110, 2, (s, h, b) =>
            {
                var req = new LogonShowLuckyMoneyReq();
                req.Read(b);
                var p = PacketById(req.msgId);
                if (p != null) s.Send(110, 2, new LogonShowLuckyMoneyResp { msgId = req.msgId, byState = State(p, s.UserId) });
            });
            game.On(110, 1, (s, h, b) =>
            {
                var req = new LogonGetLuckyMoneyReq();
                req.Read(b);
                var p = PacketById(req.msgId);
                if (p == null) return;
                var c = req.bGet ? Claim(p, s.UserId) : null;
                s.Send(110, 1, Detail(p));
                if (c != null) PushClaim(p, c, s.UserId);
            });

            web.On("/api/group/playList", r => Ok(store.plays.Where(p => GroupsOf(r.Int("userId")).Any(g => g.id == ((JsonElement)p["groupid"]).GetInt32()))));
            web.On("/api/group/memberList", r =>
            {
                var g = GroupsOf(r.Int("userId")).FirstOrDefault(x => x.id == r.Int("groupId"));
                if (g == null) return NoData("没有此群");
                int size = Math.Max(1, r.Int("size", 20)), page = Math.Max(1, r.Int("page", 1));
                var list = g.members.Skip((page - 1) * size).Take(size).Select(m => new Dictionary<string, object> { ["userID"] = m, ["name"] = NameOf(m), ["headURL"] = store.User(m)?.headUrl ?? "", ["power"] = PowerOf(g, m) });
                return Ok(new Dictionary<string, object> { ["pagetotal"] = (g.members.Count + size - 1) / size, ["currentPage"] = page, ["count"] = g.members.Count, ["list"] = list });
            });
            web.On("/api/group/welfare", r => store.groups.Any(g => g.master == r.Int("userId")) ? Ok(store.welfare) : NoData("不是群主"));
            web.On("/api/redbag/detail", r =>
            {
                var p = store.packets.FirstOrDefault(x => x.id == r["bagId"]);
                if (p == null) return NoData("没有此红包");
                return Ok(new Dictionary<string, object> { ["list"] = p.claims.Select(c => new Dictionary<string, object> { ["userID"] = c[0], ["name"] = NameOf(c[0]), ["headURL"] = store.User(c[0])?.headUrl ?? "", ["money"] = c[2], ["getTime"] = c[1] }) });
            });
            web.On("/download/gameshow/gameshow.txt", r => Ok(store.gameShow));
            foreach (var f in store.gameShow) web.On("/download/gameshow/" + f, r => Png(750, 300));
            web.On("/api/luckdraw/info", r => Ok(store.luckItems));
            web.On("/api/luckdraw/num", r =>
            {
                var u = store.User(r.Int("userId"));
                return u == null ? NoData("没有此用户") : Ok(new Dictionary<string, object> { ["reward_times"] = u.luckTimes, ["record_times"] = store.luckRecords.Count(x => ((JsonElement)x["userID"]).GetInt32() == u.id) });
            });
            web.On("/api/luckdraw/record", r => Ok(new Dictionary<string, object> { ["list"] = store.luckRecords }));
            web.On("/api/luckdraw/draw", r =>
            {
                var u = store.User(r.Int("userId"));
                if (u == null || u.luckTimes <= 0) return Json(1, "抽奖次数不足", new object[0]);
                var rates = store.luckItems.Select(x => ((JsonElement)x["rate"]).GetInt32()).ToList();
                int roll = rnd.Next(Math.Max(1, rates.Sum())), i = 0;
                while (i < rates.Count - 1 && (roll -= rates[i]) >= 0) i++;
                u.luckTimes--;
                var item = store.luckItems[i];
                store.luckRecords.Insert(0, new Dictionary<string, object> { ["name"] = u.name, ["prize"] = item["name"], ["userID"] = JsonSerializer.SerializeToElement(u.id), ["create_at"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), ["amount"] = item["amount"], ["headURL"] = u.headUrl });
                return Ok(new Dictionary<string, object> { ["id"] = i, ["name"] = item["name"] });
            });
        }

        /// <summary>packet SENDER MONEY COUNT MINES [SESSION]: the sender sends a red packet (MINES "3" or "3,5"; 0 for welfare) to those in their group's session.</summary>
        string SendPacketCommand(string[] a)
        {
            var g = GroupsOf(int.Parse(a[0])).FirstOrDefault();
            if (g == null) return "no group of " + a[0];
            int session = a.Length > 4 ? int.Parse(a[4]) : store.plays.Where(p => ((JsonElement)p["groupid"]).GetInt32() == g.id).Select(p => ((JsonElement)p["id"]).GetInt32()).First();
            var mine = a[3].Split(',').Select(int.Parse).ToArray();
            var p = new Packet { id = "p" + (1001 + store.packets.Count), group = g.id, session = session, sender = int.Parse(a[0]), type = mine[0] == 0 ? 6 : 3, money = int.Parse(a[1]), count = int.Parse(a[2]), time = Now, mine = mine };
            store.packets.Add(p);
            var msg = new LogonSendChatMsgNotify { msgId = Chars(p.id, 20), senderid = p.sender, targettype = 1, targetId = g.id, type = p.type, sendtime = p.time, content = Chars(Content(p), 1024) };
            return p.id + " sent to " + InSession(p).Sum(m => Push(m, 109, 3, msg));
        }

        /// <summary>claim MSGID USERID: the user claims a share, pushed to those in the packet's session.</summary>
        string ClaimCommand(string[] a)
        {
            var p = store.packets.FirstOrDefault(x => x.id == a[0]);
            var c = p == null ? null : Claim(p, int.Parse(a[1]));
            return c == null ? "no claim" : "claimed " + c[2] + ", sent to " + PushClaim(p, c);
        }
    }

    public class Group
    {
        public int id, master;
        public string name = "", notice = "";
        public List<int> members = new List<int>();
        public List<int> managers = new List<int>();
    }

    /// <summary>A red packet of a group's session (type 3, or 6 for welfare); claims are [userId, time, money, state].</summary>
    public class Packet
    {
        public string id = "";
        public int group, session, sender, type = 3, money, count, time;
        public int[] mine = new int[0];
        public bool invalid;
        public List<int[]> claims = new List<int[]>();
    }
}
