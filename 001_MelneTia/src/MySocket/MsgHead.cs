/*
 * Defines the fixed 16-byte header that precedes every message, and packs header plus body into
 * one write-mode ByteBuffer. Read and Write handle the fields in the order HEAD_LENGTH lists them,
 * 4+2+2+4+4 bytes, so changing one side means changing the other.
 */
namespace MySocket
{
    public static class NetworkConstant
    {
        /// <summary>消息头长度：uMessageSize(4) uMainID(2) uAssistantID(2) uHandleCode(4) uReserve(4)</summary>
        public const int HEAD_LENGTH = 16;
    }

    /// <summary>
    /// 消息头。uMessageSize 是整条消息（含消息头）的字节数。
    /// </summary>
    public class MsgHead
    {
        public uint uMessageSize;
        public ushort uMainID;
        public ushort uAssistantID;
        public uint uHandleCode;
        public uint uReserve;

        public void Read(ByteBuffer buffer)
        {
            uMessageSize = buffer.ReadUInt();
            uMainID = buffer.ReadUShort();
            uAssistantID = buffer.ReadUShort();
            uHandleCode = buffer.ReadUInt();
            uReserve = buffer.ReadUInt();
        }

        public void Write(ByteBuffer buffer)
        {
            buffer.WriteUInt(uMessageSize);
            buffer.WriteUShort(uMainID);
            buffer.WriteUShort(uAssistantID);
            buffer.WriteUInt(uHandleCode);
            buffer.WriteUInt(uReserve);
        }

        public ByteBuffer GetByteBuffer()
        {
            ByteBuffer buffer = new ByteBuffer();
            Write(buffer);
            return buffer;
        }

        /// <summary>消息头加上消息体，组成一条完整的消息。</summary>
        public static ByteBuffer Pack(int mainId, int subId, uint handleCode, byte[] body)
        {
            MsgHead head = new MsgHead();
            // The size includes the header, so a 10-byte body gives 26. uReserve stays 0, and the
            // ids are cast down to 16 bits.
            head.uMessageSize = (uint)(NetworkConstant.HEAD_LENGTH + body.Length);
            head.uMainID = (ushort)mainId;
            head.uAssistantID = (ushort)subId;
            head.uHandleCode = handleCode;
            // GetByteBuffer returns a buffer still in write mode, so the body is appended right
            // after the header.
            ByteBuffer buffer = head.GetByteBuffer();
            buffer.WriteBytes(body);
            return buffer;
        }
    }
}
