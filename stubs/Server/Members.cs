// Stand-in of the game's server and web server (not their code): a group's members by page and by
// online tab, one member's info, kicks and leaves, power and master changes, rename and notice, join
// requests.
using System.Collections.Generic;
using System.Linq;
using MySocket;

namespace StandIn
{
    public partial class StandInServer
    {
        /// <summary>3 master, 2 manager, 1 member, 0 not in the group.</summary>
        static int PowerOf(Group g, int userId) => userId == g.master ? 3 : g.managers.Contains(userId) ? 2 : g.members.Contains(userId) ? 1 : 0;
        Group GroupById(int id) => store.groups.FirstOrDefault(g => g.id == id);
        bool Online(int userId) => game.Sessions.Any(s => s.UserId == userId);
        int PushGroup(Group g, int sub, NetMessage msg) => g.members.ToList().Sum(m => Push(m, 106, sub, msg));

        /// <summary>Takes the user out of the group and tells its members and the user (sub 18 a leave, 19 a kick).</summary>
        int Remove(Group g, int userId, int sub)
        {
            var msg = new GroupDeleteResult { iUserID = userId };
            int n = PushGroup(g, sub, msg);
            g.members.Remove(userId);
            g.managers.Remove(userId);
            return n;
        }

        void MemberHandlers()
        {
            // Tabs: 0 online, 1 offline, 2 master and managers, 4 all.
            web.On("/api/group/onlineList", r =>
            {
                var g = GroupsOf(r.Int("userId")).FirstOrDefault();
                if (g == null) return NoData("没有此群");
                int type = r.Int("type"), size = System.Math.Max(1, r.Int("size", 20)), page = System.Math.Max(1, r.Int("page", 1));
                var all = g.members.Where(m => type == 0 ? Online(m) : type == 1 ? !Online(m) : type == 2 ? PowerOf(g, m) > 1 : true).ToList();
                var list = all.Skip((page - 1) * size).Take(size).Select(m => new Dictionary<string, object> { ["userID"] = m, ["name"] = NameOf(m), ["headURL"] = store.User(m)?.headUrl ?? "", ["power"] = PowerOf(g, m) });
                return Ok(new Dictionary<string, object> { ["pagetotal"] = (all.Count + size - 1) / size, ["currentPage"] = page, ["count"] = all.Count, ["list"] = list });
            });
            game.On(106, 27, (s, h, b) =>
            {
                var req = new GetGroupUserInfo();
                req.Read(b);
                var g = GroupById(req.iGroupID);
                if (g != null && g.members.Contains(s.UserId))
                    s.Send(106, 27, new GroupUserInfoRes { iUserID = req.iUserID, name = Chars(NameOf(req.iUserID), 32), headURL = Chars(store.User(req.iUserID)?.headUrl, 128), iPower = PowerOf(g, req.iUserID) });
            });
            game.On(106, 20, (s, h, b) =>
            {
                var req = new GroupSetMemberPower();
                req.Read(b);
                var g = GroupById(req.iGroupID);
                if (g == null || PowerOf(g, s.UserId) != 3 || PowerOf(g, req.iSetUserID) is 0 or 3 || req.iPower is not (1 or 2)) return;
                g.managers.Remove(req.iSetUserID);
                if (req.iPower == 2) g.managers.Add(req.iSetUserID);
                PushGroup(g, 20, new GroupMemberPowerUpdate { iSetUserID = req.iSetUserID, iPower = req.iPower });
            });
            game.On(106, 19, (s, h, b) =>
            {
                var req = new GroupKick();
                req.Read(b);
                var g = GroupById(req.iKickGroupID);
                if (g != null && PowerOf(g, req.iKickUserID) > 0 && PowerOf(g, s.UserId) > System.Math.Max(1, PowerOf(g, req.iKickUserID))) Remove(g, req.iKickUserID, 19);
            });
            game.On(106, 18, (s, h, b) =>
            {
                var req = new ReqGroupDelete();
                req.Read(b);
                var g = GroupById(req.iGroupID);
                if (g != null && PowerOf(g, s.UserId) is 1 or 2) Remove(g, s.UserId, 18);
            });
            game.On(106, 25, (s, h, b) =>
            {
                var req = new ModifGroupInfo();
                req.Read(b);
                var g = GroupById(req.iGroupID);
                int power = g == null ? 0 : PowerOf(g, s.UserId);
                var res = new ModifGroupInfoRes { GroupID = req.iGroupID, iType = req.iType, bSuccess = req.iType == 1 ? power == 3 && Text(req.NewGroupName).Length is > 0 and <= 16 : req.iType == 2 && power >= 2 && Text(req.NewGroupNotice).Length <= 100 };
                if (!res.bSuccess) { s.Send(106, 25, res); return; }
                if (req.iType == 1) g.name = Text(req.NewGroupName); else g.notice = Text(req.NewGroupNotice);
                res.NewGroupName = Chars(g.name, 64);
                res.NewGroupNotice = Chars(g.notice, 256);
                PushGroup(g, 25, res);
            });
            game.On(106, 23, (s, h, b) =>
            {
                var req = new GroupEnterManagerCheckList();
                req.Read(b);
                var g = GroupById(req.iGroupID);
                if (g == null || PowerOf(g, s.UserId) < 2) return;
                var list = store.joinRequests.Where(j => j[0] == g.id).ToList();
                var body = new ByteBuffer();
                body.WriteInt(list.Count);
                foreach (var j in list) new GroupEnterManagerCheck { iGroupID = j[0], iUserID = j[1], iReferee = j[2], name = Chars(NameOf(j[1]), 32), headURL = Chars(store.User(j[1])?.headUrl, 128) }.Write(body);
                s.Send(106, 21, body.ToBytes());
            });
            game.On(106, 22, (s, h, b) =>
            {
                var req = new GroupEnterManagerCheckResult();
                req.Read(b);
                var g = GroupById(req.iCheckGroupID);
                if (g == null || PowerOf(g, s.UserId) < 2 || store.joinRequests.RemoveAll(j => j[0] == g.id && j[1] == req.iCheckUserID) == 0 || !req.bAgree) return;
                g.members.Add(req.iCheckUserID);
                PushGroup(g, 10, new FriendGroupJoinSuccessNotify { iSuccessFriendGroupID = g.id, iUserID = req.iCheckUserID, name = Chars(NameOf(req.iCheckUserID), 32), headURL = Chars(store.User(req.iCheckUserID)?.headUrl, 128), FriendGroupName = Chars(g.name, 64), FriendGroupNotice = Chars(g.notice, 256) });
            });
        }

        /// <summary>leave USERID: the user leaves their group. master USERID: the user becomes their group's master.</summary>
        string MemberCommand(string cmd, int userId)
        {
            var g = GroupsOf(userId).FirstOrDefault();
            if (g == null) return "no group of " + userId;
            if (cmd == "leave") return "sent to " + Remove(g, userId, 18);
            g.managers.Remove(userId);
            g.master = userId;
            return "sent to " + PushGroup(g, 28, new GroupNewMaster { iGroupID = g.id, iNewMasterID = userId });
        }
    }
}
