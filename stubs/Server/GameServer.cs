// Stand-in of the game's server (not its code): TCP on loopback, the program's own wire format
// (MySocket.MsgHead then the body) and protocol classes. Each request is answered from the store.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using MySocket;

namespace StandIn
{
    /// <summary>One client connection; UserId is set once it has logged in.</summary>
    public class Session
    {
        internal TcpClient client;
        readonly object sendLock = new object();
        public int UserId;

        public void Send(int main, int sub, NetMessage msg, uint code = 0)
        {
            var body = new ByteBuffer();
            msg?.Write(body);
            Send(main, sub, body.ToBytes(), code);
        }

        public void Send(int main, int sub, byte[] body, uint code = 0)
        {
            var data = MsgHead.Pack(main, sub, code, body).ToBytes();
            try { lock (sendLock) client.GetStream().Write(data, 0, data.Length); }
            catch (Exception) { }
        }

        public void Close() => client.Close();
    }

    public class GameServer
    {
        /// <summary>Handles one request: (session, head, buffer positioned at the body).</summary>
        public delegate void Handler(Session session, MsgHead head, ByteBuffer body);

        readonly Dictionary<(int, int), List<Handler>> handlers = new Dictionary<(int, int), List<Handler>>();
        readonly ConcurrentDictionary<Session, bool> sessions = new ConcurrentDictionary<Session, bool>();
        readonly object dispatchLock;
        TcpListener listener;
        public int Port { get; private set; }
        public Action<string> Log = Console.WriteLine;

        public GameServer(object dispatchLock) { this.dispatchLock = dispatchLock; }

        /// <summary>Adds a handler; every handler of an id gets each message, each with its own buffer.</summary>
        public void On(int main, int sub, Handler handler)
        {
            if (!handlers.TryGetValue((main, sub), out var list)) handlers[(main, sub)] = list = new List<Handler>();
            list.Add(handler);
        }

        public IEnumerable<Session> Sessions => sessions.Keys;

        public void Start(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener?.Stop();
            foreach (var s in sessions.Keys) s.Close();
        }

        void Accept()
        {
            while (true)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                var session = new Session { client = client };
                sessions[session] = true;
                new Thread(() => Serve(session)) { IsBackground = true }.Start();
            }
        }

        void Serve(Session session)
        {
            try
            {
                var stream = session.client.GetStream();
                var headBytes = new byte[NetworkConstant.HEAD_LENGTH];
                while (true)
                {
                    stream.ReadExactly(headBytes, 0, headBytes.Length);
                    var head = new MsgHead();
                    head.Read(new ByteBuffer(headBytes));
                    var all = new byte[Math.Max(head.uMessageSize, (uint)headBytes.Length)];
                    Array.Copy(headBytes, all, headBytes.Length);
                    stream.ReadExactly(all, headBytes.Length, all.Length - headBytes.Length);
                    if (handlers.TryGetValue((head.uMainID, head.uAssistantID), out var list))
                    {
                        lock (dispatchLock)
                            foreach (var handler in list)
                            {
                                var buffer = new ByteBuffer(all);
                                new MsgHead().Read(buffer);
                                try { handler(session, head, buffer); }
                                catch (Exception e) { Log("error in " + head.uMainID + "/" + head.uAssistantID + ": " + e); }
                            }
                    }
                    else Log("no handler for " + head.uMainID + "/" + head.uAssistantID);
                }
            }
            catch (Exception) { }
            finally
            {
                sessions.TryRemove(session, out _);
                session.client.Close();
            }
        }
    }
}
