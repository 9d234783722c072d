// Stand-in of the game's server and its web server (not their code): one program on 127.0.0.1 that
// answers the client from an in-memory store and pushes what the server sends unasked when told to
// on its standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using MySocket;

namespace StandIn
{
    public partial class StandInServer
    {
        public readonly Store store;
        readonly object dispatchLock = new object();
        readonly GameServer game;
        readonly WebServer web;
        Timer heartbeat;
        public Action<string> Log = Console.WriteLine;

        public int Port => game.Port;
        public int WebPort => web.Port;

        public StandInServer(Store store)
        {
            this.store = store;
            game = new GameServer(dispatchLock);
            web = new WebServer(dispatchLock);
            game.Log = web.Log = m => Log(m);
            LobbyHandlers();
            AccountHandlers();
            GroupHandlers();
            ChatHandlers();
            WalletHandlers();
            DownloadHandlers();
            MemberHandlers();
        }

        /// <summary>Seconds between the heartbeats sent to every logged-in client.</summary>
        public float HeartbeatSeconds = 5f;

        /// <summary>Starts both servers (0 = a free port) and the heartbeat.</summary>
        public void Start(int port, int webPort)
        {
            game.Start(port);
            web.Start(webPort);
            int period = (int)(HeartbeatSeconds * 1000);
            heartbeat = new Timer(_ => Push(0, 1, 1, null), null, period, period);
        }

        public void Stop()
        {
            heartbeat?.Dispose();
            game.Stop();
            web.Stop();
        }

        /// <summary>Carries out one typed command; returns what it did.</summary>
        public string Command(string line)
        {
            var p = line.Trim().Split(' ', 2);
            string arg = p.Length > 1 ? p[1] : "";
            int Arg(int i) => int.Parse(arg.Split(' ')[i], CultureInfo.InvariantCulture);
            lock (dispatchLock)
            {
                switch (p[0])
                {
                    case "kick":
                        return "kicked " + Push(Arg(0), 103, 1, null);
                    case "close":
                    {
                        int n = Push(0, 103, 14, null);
                        foreach (var s in game.Sessions.ToList()) s.Close();
                        return "closing sent to " + n;
                    }
                    case "drop":
                    {
                        var sessions = game.Sessions.ToList();
                        foreach (var s in sessions) s.Close();
                        return "dropped " + sessions.Count;
                    }
                    case "notice":
                        return "notice sent to " + Push(0, 103, 2, new LogonNotifyNotice { interval = 15, times = 3, type = 1, tile = Chars("系统公告", 24), sizeCount = 512, content = arg.ToCharArray() });
                    case "thunder":
                        return "sent to " + Push(0, 103, 17, new LogonBroadcastMsg { msgData = Chars("{\"info\":" + arg + "}", 512) });
                    case "prize":
                        return "sent to " + Push(0, 103, 18, new LogonBroadcastMsg { msgData = Chars("{\"info\":" + arg + "}", 512) });
                    case "money":
                    {
                        var u = store.User(Arg(0));
                        if (u == null) return "no user " + Arg(0);
                        u.money = long.Parse(arg.Split(' ')[1]);
                        int reason = arg.Split(' ').Length > 2 ? Arg(2) : 0;
                        return "sent to " + Push(u.id, 103, 5, new LogonNotifyResourceChange { resourceType = 1, value = u.money, reason = reason });
                    }
                    case "config":
                        return "sent to " + Push(0, 103, 19, new LogonNotifyConfigChanged { configType = Arg(0) });
                    case "packet":
                        return SendPacketCommand(arg.Split(' '));
                    case "claim":
                        return ClaimCommand(arg.Split(' '));
                    case "chat":
                    case "friendreq":
                        return ChatCommand(p[0], arg);
                    case "leave":
                    case "master":
                        return MemberCommand(p[0], Arg(0));
                    case "sms":
                        return store.smsCodes.TryGetValue(arg, out var code) ? code : "no code for " + arg;
                    default:
                        return "unknown command: " + p[0];
                }
            }
        }

        static int Main(string[] args)
        {
            int port = (int)Framework.AppConst.Settings["gamePort"], webPort = new Uri(Framework.AppConst.GetWeb()).Port;
            string seed = Path.Combine(AppContext.BaseDirectory, "seed.json");
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                else if (args[i] == "--web-port") webPort = int.Parse(args[i + 1]);
                else if (args[i] == "--seed") seed = args[i + 1];
            }
            var server = new StandInServer(Store.Load(seed));
            server.Start(port, webPort);
            Console.WriteLine("game server on 127.0.0.1:" + server.Port + ", web server on http://127.0.0.1:" + server.WebPort);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim() == "quit") break;
                if (line.Trim().Length == 0) continue;
                try { Console.WriteLine(server.Command(line)); }
                catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException) { Console.WriteLine("bad arguments: " + line); }
            }
            if (line == null) Thread.Sleep(Timeout.Infinite);
            server.Stop();
            return 0;
        }
    }
}
