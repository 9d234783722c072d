// Stand-in of the game's server (not its code): the in-memory store, seeded from a JSON file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace StandIn
{
    public class User
    {
        public int id;
        public string account = "";
        /// <summary>md5 of the login password (the seed file gives it plain).</summary>
        public string password = "";
        public string phone = "";
        public string name = "";
        public string headUrl = "";
        public long money;
        public int jewels;
        public string trueName = "";
        /// <summary>md5 of the pay password (the seed file gives it plain).</summary>
        public string payPassword = "";
        public string openId = "";
        public string token = "";
        public int luckTimes;
    }

    /// <summary>An order made by the billing stand-in: it stays unpaid unless a test sets paid.</summary>
    public class PayOrder
    {
        public string sn, action, goods;
        public int userId;
        public long money;
        public bool paid;
    }

    public class Store
    {
        public List<User> users = new List<User>();
        /// <summary>The last SMS code sent to each phone.</summary>
        public Dictionary<string, string> smsCodes = new Dictionary<string, string>();
        public int nextUserId = 20001;
        public List<Dictionary<string, object>> notices = new List<Dictionary<string, object>>();
        public List<Dictionary<string, object>> specialNotices = new List<Dictionary<string, object>>();
        public List<Group> groups = new List<Group>();
        public List<Dictionary<string, object>> plays = new List<Dictionary<string, object>>();
        public List<Packet> packets = new List<Packet>();
        public Dictionary<string, object> welfare = new Dictionary<string, object>();
        public List<string> gameShow = new List<string>();
        public List<Dictionary<string, object>> luckItems = new List<Dictionary<string, object>>();
        public List<Dictionary<string, object>> luckRecords = new List<Dictionary<string, object>>();
        /// <summary>Pairs of friends, and friend requests [from, to].</summary>
        public List<int[]> friends = new List<int[]>();
        public List<int[]> friendRequests = new List<int[]>();
        /// <summary>Private messages in the order sent; a message's index (from 1) is its id.</summary>
        public List<ChatMsg> chats = new List<ChatMsg>();
        /// <summary>Uploaded voice clips (base64 WAV); a clip's index (from 1) is its id.</summary>
        public List<string> voices = new List<string>();
        /// <summary>Wallet records (each with its userId), bound bank cards and commission records (ago: seconds before the start).</summary>
        public List<Dictionary<string, object>> rechargeRecords = new List<Dictionary<string, object>>(), transferRecords = new List<Dictionary<string, object>>(), cashRecords = new List<Dictionary<string, object>>();
        public List<Dictionary<string, object>> bankCards = new List<Dictionary<string, object>>(), brokerage = new List<Dictionary<string, object>>();
        public List<Dictionary<string, object>> goods = new List<Dictionary<string, object>>(), rechargeConfig = new List<Dictionary<string, object>>();
        public Dictionary<string, object> cashConfig = new Dictionary<string, object>();
        public List<string> shopBanners = new List<string>();
        /// <summary>Made only by the pay order address; a seed gives none.</summary>
        [JsonIgnore] public List<PayOrder> payOrders = new List<PayOrder>();
        /// <summary>Files served for download, by their address path, with their content.</summary>
        public Dictionary<string, string> downloads = new Dictionary<string, string>();
        /// <summary>Requests to join a group: [groupId, userId, referee].</summary>
        public List<int[]> joinRequests = new List<int[]>();

        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, ReadCommentHandling = JsonCommentHandling.Skip };

        public static Store Load(string path)
        {
            var store = JsonSerializer.Deserialize<Store>(File.ReadAllText(path), options);
            store.nextUserId = Math.Max(store.nextUserId, store.users.Select(u => u.id + 1).DefaultIfEmpty(1).Max());
            foreach (var u in store.users)
            {
                if (u.password.Length > 0) u.password = Framework.Util.md5(u.password);
                if (u.payPassword.Length > 0) u.payPassword = Framework.Util.md5(u.payPassword);
            }
            return store;
        }

        public User User(int id) => users.FirstOrDefault(u => u.id == id);
        public User ByAccount(string account) => users.FirstOrDefault(u => u.account == account || u.id.ToString() == account);
        public User ByPhone(string phone) => users.FirstOrDefault(u => u.phone == phone);

        public User Add(string name, string passwordMd5)
        {
            var u = new User { id = nextUserId++, name = name, password = passwordMd5 };
            u.account = u.id.ToString();
            users.Add(u);
            return u;
        }
    }
}
