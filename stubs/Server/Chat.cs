// Stand-in of the game's server and web server (not their code): private chat relayed to its friend,
// its history (by game message and, per conversation, by web page), friends, friend requests and their
// answers, and the voice clips of voice messages.
using System;
using System.Collections.Generic;
using System.Linq;
using com.talnotia.protocol;
using CSProtocol;
using MySocket;

namespace StandIn
{
    public class ChatMsg
    {
        public int from, to, type, time;
        public string content = "";
        public bool echoed;
    }

    public partial class StandInServer
    {
        int Index(ChatMsg m) => store.chats.IndexOf(m) + 1;
        static bool Between(ChatMsg m, int a, int b) => (m.from == a && m.to == b) || (m.from == b && m.to == a);
        bool Friends(int a, int b) => store.friends.Any(f => (f[0] == a && f[1] == b) || (f[0] == b && f[1] == a));

        LogonSendChatMsgNotify Notify(ChatMsg m) => new LogonSendChatMsgNotify
        {
            msgId = Chars(Index(m).ToString(), 20), senderid = m.from, targetId = m.to, type = m.type,
            sendtime = m.time, maxIndex = Index(m), content = Chars(m.content, 1024)
        };

        static FriendInfoData FriendInfo(User u) => new FriendInfoData
        {
            iUserID = u.id, name = Chars(u.name, 32), headURL = Chars(u.headUrl, 128), address = Chars("", 64), account = Chars(u.account, 64)
        };

        /// <summary>Stores a message from one user to another and pushes it to the receiver.</summary>
        ChatMsg Relay(int from, int to, int type, string content)
        {
            var m = new ChatMsg { from = from, to = to, type = type, content = content, time = Now };
            store.chats.Add(m);
            Push(to, 109, 3, Notify(m));
            return m;
        }

        void ChatHandlers()
        {
            game.On(109, 1, (s, h, b) =>
            {
                var req = new LogonSendChatMsgReq();
                req.Read(b);
                if (req.targettype != 0) return;
                var m = Relay(s.UserId, req.targeterid, req.type, Text(req.content));
                s.Send(109, 1, new LogonSendChatMsgResp { msgId = Chars(Index(m).ToString(), 20), sendtime = m.time, maxIndex = Index(m), targettype = 0 });
            });
            game.On(109, 2, (s, h, b) =>
            {
                var req = new LogonGetChatMsgReq();
                req.Read(b);
                if (req.targettype != 0) return;
                var list = store.chats.Where(m => Between(m, s.UserId, req.targeterid)).ToList();
                list = list.Skip(Math.Max(0, list.Count - req.flag)).ToList();
                for (int i = 0; i == 0 || i < list.Count; i += 5)
                {
                    var part = list.Skip(i).Take(5).Select(m => new HistoryOneChatMsgInfo
                    {
                        msgId = Chars(Index(m).ToString(), 20), senderid = m.from, type = m.type, sendtime = m.time, maxIndex = Index(m), content = Chars(m.content, 1024)
                    });
                    s.Send(109, 2, new HistoryOneChatMsgInfoList { restMsgNum = Math.Max(0, list.Count - i - 5), chatMsgInfos = part.ToArray() });
                }
            });
            game.On(109, 4, (s, h, b) =>
            {
                var echo = new LogonSendChatMsgNotifyEcho();
                echo.Read(b);
                if (int.TryParse(Text(echo.msgId), out int i) && i > 0 && i <= store.chats.Count) store.chats[i - 1].echoed = true;
                s.Send(109, 4, new byte[0]);
            });
            web.On("/api/chat/history", r =>
            {
                int me = r.Int("userId"), page = Math.Max(1, r.Int("page", 1)), size = Math.Max(1, r.Int("size", 20));
                var last = store.chats.Where(m => m.from == me || m.to == me).GroupBy(m => m.from == me ? m.to : m.from)
                    .Select(g => g.Last()).OrderByDescending(m => m.time).ToList();
                var list = last.Skip((page - 1) * size).Take(size).Select(m =>
                {
                    var f = store.User(m.from == me ? m.to : m.from);
                    return new Dictionary<string, object> { ["friendId"] = f?.id ?? 0, ["friendName"] = f?.name ?? "", ["headUrl"] = f?.headUrl ?? "", ["content"] = m.content, ["type"] = m.type, ["time"] = m.time };
                });
                return Ok(new Dictionary<string, object> { ["pagetotal"] = (last.Count + size - 1) / size, ["currentPage"] = page, ["count"] = last.Count, ["list"] = list.ToList() });
            });

            game.On(106, 1, (s, h, b) =>
            {
                var req = new ReqFriendInfo();
                req.Read(b);
                var u = store.User(req.iUserID);
                if (u == null) s.Send(106, 1, new byte[0], CodeNoUser);
                else s.Send(106, 1, FriendInfo(u));
            });
            game.On(106, 8, (s, h, b) =>
            {
                var req = new ReqFriendInfoDataList();
                req.Read(b);
                var all = store.friends.Where(f => f.Contains(s.UserId)).Select(f => store.User(f[0] == s.UserId ? f[1] : f[0])).Where(u => u != null).ToList();
                int page = Math.Max(1, req.page);
                s.Send(106, 8, new FriendInfoDataList { page = page, pageTotal = Math.Max(1, (all.Count + 19) / 20), friends = all.Skip((page - 1) * 20).Take(20).Select(FriendInfo).ToList() });
            });
            game.On(106, 4, (s, h, b) =>
            {
                var reply = new FriendAddReply();
                reply.Read(b);
                Log("user " + s.UserId + " answers the friend request of " + reply.iUserID + (reply.bAgree ? ": yes" : ": no"));
                if (store.friendRequests.RemoveAll(q => q[0] == reply.iUserID && q[1] == s.UserId) == 0) return;
                var from = store.User(reply.iUserID);
                var me = store.User(s.UserId);
                if (!reply.bAgree || from == null || me == null || Friends(from.id, me.id)) return;
                store.friends.Add(new[] { from.id, me.id });
                Push(me.id, 106, 5, FriendInfo(from));
                Push(from.id, 106, 5, FriendInfo(me));
            });

            web.On("/api/voice/upload", r =>
            {
                if (store.User(r.Int("userId")) == null || string.IsNullOrEmpty(r["voice"])) return Fail("上传失败");
                store.voices.Add(r["voice"]);
                return Ok(new Dictionary<string, object> { ["voiceId"] = store.voices.Count });
            });
            web.On("/api/voice/download", r =>
            {
                int id = r.Int("voiceId");
                return id > 0 && id <= store.voices.Count ? Convert.FromBase64String(store.voices[id - 1]) : null;
            });
        }

        /// <summary>The typed commands of this area: a friend's message, a friend request.</summary>
        string ChatCommand(string cmd, string arg)
        {
            var p = arg.Split(' ', 3);
            if (p.Length < 2 || !int.TryParse(p[0], out int from) || !int.TryParse(p[1], out int to)) return "usage: " + cmd + " FROM TO" + (cmd == "chat" ? " TEXT" : "");
            var u = store.User(from);
            if (u == null || store.User(to) == null) return "no such user";
            if (cmd == "chat") return "message " + Index(Relay(from, to, 0, p.Length > 2 ? p[2] : "")) + " sent";
            if (!store.friendRequests.Any(q => q[0] == from && q[1] == to)) store.friendRequests.Add(new[] { from, to });
            return "sent to " + Push(to, 106, 3, AddNotify(u));
        }

        static FriendAddNotify AddNotify(User u) => new FriendAddNotify { iUserID = u.id, name = Chars(u.name, 32), headURL = Chars(u.headUrl, 128) };
    }
}
