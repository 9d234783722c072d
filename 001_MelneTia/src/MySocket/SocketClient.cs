/*
 * Connect starts a background thread that connects and then loops in Receive, so the caller never
 * blocks; Send and Close are called from outside while that thread runs. A superseded or closed
 * connection is recognised because client is no longer the thread's own TcpClient. Close sets
 * closing first, so neither case produces a late failure or drop message.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using R_Tools;

namespace MySocket
{
    /// <summary>
    /// 一条 TCP 连接：在线程上连接与收包，收到的每条消息连同连接状态的变化都放进队列，由主线程取出分发。
    /// 状态变化用主 ID 1 的本地消息表示：3 连接成功，0 连接失败，102 异常断线（消息体一个字节：1 大厅，0 游戏），103 正常断线。
    /// </summary>
    public class SocketClient
    {
        public readonly bool isMain;
        readonly ConcurrentQueue<Received> received;
        readonly object sendLock = new object();
        TcpClient client;
        NetworkStream stream;
        volatile bool closing;

        public struct Received
        {
            public MsgHead head;
            public ByteBuffer buffer;
            public bool isMain;
        }

        public SocketClient(bool isMain, ConcurrentQueue<Received> received)
        {
            this.isMain = isMain;
            this.received = received;
        }

        public bool IsConnected { get { return client != null && client.Connected && !closing; } }

        public void Connect(string host, int port)
        {
            // Any earlier connection is closed without a 103 message before the new one starts.
            Close(false);
            closing = false;
            TcpClient tcp = new TcpClient();
            client = tcp;
            new Thread(() =>
            {
                try
                {
                    tcp.Connect(host, port);
                }
                catch (Exception e)
                {
                    Debuger.LogError("连接失败 " + host + ":" + port + " " + e.Message);
                    if (client == tcp) Local(0);
                    return;
                }
                // Connect or Close ran again while this connect was pending, so the new socket is
                // closed and nothing is reported.
                if (client != tcp) { tcp.Close(); return; }
                try { stream = tcp.GetStream(); }
                catch (Exception) { return; }
                // The success message is queued before any received data, so it is dequeued first.
                Local(3);
                Receive(tcp);
            }) { IsBackground = true }.Start();
        }

        void Receive(TcpClient tcp)
        {
            try
            {
                NetworkStream s = tcp.GetStream();
                byte[] headBytes = new byte[NetworkConstant.HEAD_LENGTH];
                while (true)
                {
                    s.ReadExactly(headBytes, 0, headBytes.Length);
                    MsgHead head = new MsgHead();
                    head.Read(new ByteBuffer(headBytes));
                    // Max keeps the remaining length from going negative when a header reports
                    // fewer than 16 bytes. Example: uMessageSize 26 allocates 26 bytes and reads
                    // the other 10 from the stream.
                    byte[] all = new byte[Math.Max(head.uMessageSize, (uint)NetworkConstant.HEAD_LENGTH)];
                    Array.Copy(headBytes, all, headBytes.Length);
                    s.ReadExactly(all, headBytes.Length, all.Length - headBytes.Length);
                    ByteBuffer buffer = new ByteBuffer(all);
                    // The header is read again from the full buffer only to move its position to
                    // the body start, so consumers begin reading at the body.
                    new MsgHead().Read(buffer);
                    received.Enqueue(new Received { head = head, buffer = buffer, isMain = isMain });
                }
            }
            catch (Exception)
            {
                // Any read error, including the peer closing the stream, ends the loop.
                if (client == tcp && !closing) Local(102, (byte)(isMain ? 1 : 0));
            }
        }

        void Local(int sub, params byte[] body)
        {
            ByteBuffer buffer = MsgHead.Pack(1, sub, 0, body);
            // Local messages go through the same pack-and-parse path as received ones, so their
            // buffer also sits at the body start.
            ByteBuffer read = new ByteBuffer(buffer.ToBytes());
            MsgHead head = new MsgHead();
            head.Read(read);
            received.Enqueue(new Received { head = head, buffer = read, isMain = isMain });
        }

        public void Send(ByteBuffer buffer)
        {
            if (!IsConnected || stream == null) return;
            try
            {
                // The lock keeps messages from two threads from interleaving on the stream; only
                // IOException is caught and logged.
                lock (sendLock)
                {
                    byte[] data = buffer.ToBytes();
                    stream.Write(data, 0, data.Length);
                }
            }
            catch (IOException e)
            {
                Debuger.LogError("发送失败 " + e.Message);
            }
        }

        /// <summary>主动关闭；report 为真时放入一条正常断线消息。</summary>
        public void Close(bool report)
        {
            if (client == null) return;
            closing = true;
            client.Close();
            client = null;
            stream = null;
            if (report) Local(103);
        }
    }
}
