/*
 * Message types for chat replies, each registered by its MessageId pair. The history list reads a
 * remaining count, a record count and then that many records. It writes the array's real length in
 * place of count.
 */
using MySocket;

namespace com.talnotia.protocol
{
    /// <summary>发送聊天消息的回应（109/1）</summary>
    [MessageId(109, 1)]
    public class LogonSendChatMsgResp : NetMessage
    {
        /// <summary>
        /// The message id is a fixed 20-char array.
        /// </summary>
        public char[] msgId = new char[20];
        public int sendtime;
        public int maxIndex;
        public byte targettype;
    }

    /// <summary>历史消息（109/2）：剩余条数、本包条数，再是各条记录；分多包发送直到 restMsgNum 为 0</summary>
    [MessageId(109, 2)]
    public class HistoryOneChatMsgInfoList : NetMessage
    {
        public int restMsgNum;
        public int count;
        public HistoryOneChatMsgInfo[] chatMsgInfos = new HistoryOneChatMsgInfo[0];

        public override void Read(ByteBuffer buffer)
        {
            restMsgNum = buffer.ReadInt();
            count = buffer.ReadInt();
            // The array is sized from count in the packet, so zero gives an empty array.
            chatMsgInfos = new HistoryOneChatMsgInfo[count];
            for (int i = 0; i < count; i++)
            {
                chatMsgInfos[i] = new HistoryOneChatMsgInfo();
                chatMsgInfos[i].Read(buffer);
            }
        }

        public override void Write(ByteBuffer buffer)
        {
            buffer.WriteInt(restMsgNum);
            // The array length is written, so the count field is ignored when writing.
            buffer.WriteInt(chatMsgInfos.Length);
            foreach (HistoryOneChatMsgInfo info in chatMsgInfos) info.Write(buffer);
        }
    }
}
