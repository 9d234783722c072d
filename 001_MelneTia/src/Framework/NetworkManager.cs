/*
 * Runs two socket clients, lobby and game, that both feed one shared concurrent queue. Update
 * drains that queue on the main thread and Dispatch routes each message by its main ID.
 * SendConnect, SendMessage and CloseConnect pick the socket from the isMain flag, so callers
 * choose the connection on every call.
 */
using System.Collections.Concurrent;
using MySocket;
using R_Tools;

namespace Framework
{
    /// <summary>
    /// 网络管理：大厅（main）与游戏两条连接。收包在线程上进行，每帧在主线程按主 ID 把消息交给各数据模块。
    /// 连接成功时置上该连接的登录标记并抛出 ConnectNetToLogin（带 UILogin 选定的登录方式）；断开时清除标记。
    /// 任一条连接收到消息，就把它的心跳计数清零；登录成功后交给 LoginServe（关闭加载页、发出心跳）。
    /// 收发的每条消息都经 NetProtoMap 记下它的名称（表中没有的记一条错误）。
    /// </summary>
    public class NetworkManager : Manager
    {
        readonly ConcurrentQueue<SocketClient.Received> received = new ConcurrentQueue<SocketClient.Received>();
        SocketClient mainSocket;
        SocketClient gameSocket;

        void Awake()
        {
            // Both clients share the received queue. Each message carries its own isMain flag,
            // which tells Dispatch which heartbeat counter and which login flag to touch.
            mainSocket = new SocketClient(true, received);
            gameSocket = new SocketClient(false, received);
        }

        SocketClient Socket(bool isMain)
        {
            return isMain ? mainSocket : gameSocket;
        }

        public void SendConnect(string ip, int port, bool isMain)
        {
            Debuger.Log("连接服务器 " + ip + ":" + port + (isMain ? " 大厅" : " 游戏"));
            Socket(isMain).Connect(ip, port);
        }

        public void SendMessage(ByteBuffer buffer, bool isMain)
        {
            MsgHead head = new MsgHead();
            // The head is parsed from a new ByteBuffer built from the buffer's bytes, only to log
            // the protocol name; the original buffer is what gets sent.
            head.Read(new ByteBuffer(buffer.ToBytes()));
            NetProtoMap.GetInstance().PrintProtocol(head.uMainID, head.uAssistantID);
            Socket(isMain).Send(buffer);
        }

        public void CloseConnect(bool isMain)
        {
            Socket(isMain).Close(true);
        }

        void Update()
        {
            SocketClient.Received msg;
            // Drains everything queued since the last frame, so a burst of packets is all handled
            // within a single Update.
            while (received.TryDequeue(out msg))
            {
                Dispatch(msg.head, msg.buffer, msg.isMain);
            }
        }

        void OnDestroy()
        {
            mainSocket.Close(false);
            gameSocket.Close(false);
        }

        void Dispatch(MsgHead head, ByteBuffer buffer, bool isMain)
        {
            NetProtoMap.GetInstance().PrintProtocol(head.uMainID, head.uAssistantID);
            LoginDataMode login = LoginDataMode.GetInstance();
            if (isMain) GameDate.mainHeart = 0; else GameDate.gameHeart = 0;
            // Main ID 1 with assistant 3 marks the connection as logged in. Any other assistant
            // except 1 clears the flag, and assistant 1 leaves it as it is. Every main-ID-1
            // message still goes on to HandleConnect below.
            if (head.uMainID == 1 && head.uAssistantID != 1)
            {
                bool connected = head.uAssistantID == 3;
                if (isMain) login.isLoginMainServer = connected; else login.isLoginGameServer = connected;
                if (connected)
                {
                    EventMgr.Instance.QueueEvent<AccountLoginType>(EventConst.ConnectNetToLogin, UILogin.accountLoginType);
                }
            }
            switch (head.uMainID)
            {
                case 1: login.HandleConnect(head, buffer); break;
                case 100: login.HandleRequst(head, buffer); break;
                case 101:
                    login.HandleLogin(head, buffer);
                    // uHandleCode 0 is taken as success. For any other code HandleLogin still
                    // runs, but LoginServe does not.
                    if (head.uHandleCode == 0) login.LoginServe();
                    break;
                case 103: login.HandleLoginNotify(head, buffer); break;
                case 104: PlayerDataMode.GetInstance().HandleLoginOther(head, buffer); break;
                case 106: ChatSystemDataMode.GetInstance().HandleFriend(head, buffer); break;
                case 109: ChatSystemDataMode.GetInstance().HandleChatMsg(head, buffer); break;
                case 110: ChatGameDataMode.GetInstance().HandleRedPacket(head, buffer); break;
                default: Debuger.LogError("未处理的消息 " + head.uMainID + "/" + head.uAssistantID); break;
            }
        }
    }
}
