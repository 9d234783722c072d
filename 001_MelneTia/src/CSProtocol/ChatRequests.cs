/*
 * Declares two chat request messages as plain field holders derived from NetMessage, tagged with
 * main id 109 and sub ids 1 and 2.
 */
using MySocket;

namespace CSProtocol
{
    /// <summary>发送聊天消息（109/1）：targettype 0 好友 1 群，type 为内容类型</summary>
    [MessageId(109, 1)]
    public class LogonSendChatMsgReq : NetMessage
    {
        public int targeterid;
        public byte targettype;
        public byte type;
        /// <summary>
        /// Starts as 512 '\0' characters; CommonTool.GetStringByCharArray reads such arrays up to
        /// the first '\0'.
        /// </summary>
        public char[] content = new char[512];
    }

    /// <summary>拉取历史消息（109/2），flag 为条数</summary>
    [MessageId(109, 2)]
    public class LogonGetChatMsgReq : NetMessage
    {
        public int targeterid;
        public byte targettype;
        public int sessionID;
        public int msgIndex;
        public int flag;
    }
}
