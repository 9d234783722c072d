/*
 * Wraps a MemoryStream in one of two modes. The empty constructor makes a write buffer with only a
 * BinaryWriter, and the byte-array constructor makes a read buffer with only a BinaryReader, so
 * the other mode's methods hit a null field. Values are little-endian, and bool takes one byte.
 */
using System.IO;
using System.Text;

namespace MySocket
{
    /// <summary>
    /// 网络消息缓冲区：小端序的定长数值，char[] 按其长度写成定长的 UTF-8 字节（不足补 0）。
    /// </summary>
    public class ByteBuffer
    {
        MemoryStream stream;
        BinaryWriter writer;
        BinaryReader reader;

        public ByteBuffer()
        {
            stream = new MemoryStream();
            writer = new BinaryWriter(stream);
        }

        public ByteBuffer(byte[] data)
        {
            stream = new MemoryStream(data);
            reader = new BinaryReader(stream);
        }

        public void WriteByte(byte v) { writer.Write(v); }
        public void WriteBool(bool v) { writer.Write(v); }
        public void WriteShort(short v) { writer.Write(v); }
        public void WriteUShort(ushort v) { writer.Write(v); }
        public void WriteInt(int v) { writer.Write(v); }
        public void WriteUInt(uint v) { writer.Write(v); }
        public void WriteLong(long v) { writer.Write(v); }
        public void WriteFloat(float v) { writer.Write(v); }
        public void WriteDouble(double v) { writer.Write(v); }
        public void WriteBytes(byte[] v) { writer.Write(v); }

        /// <summary>写入定长字符数组：长度为数组长度的字节数，超出截断，不足补 0。</summary>
        public void WriteChars(char[] v)
        {
            byte[] data = new byte[v.Length];
            // Trailing '\0' padding is dropped before encoding so it is not counted as text; the
            // zeros already in data put the padding back.
            byte[] text = Encoding.UTF8.GetBytes(new string(v).TrimEnd('\0'));
            int n = text.Length;
            // n starts at the field length, and text[n] is the first byte left out; while that
            // byte is a UTF-8 continuation byte, the cut moves back. Example: for a three-byte
            // character in a 2-byte field, text[2] and text[1] are continuation bytes, so n falls
            // to 0 and two zeros are written.
            if (n > data.Length)
            {
                // 不截断到半个字符
                n = data.Length;
                while (n > 0 && (text[n] & 0xC0) == 0x80) n--;
            }
            System.Array.Copy(text, data, n);
            writer.Write(data);
        }

        public byte ReadByte() { return reader.ReadByte(); }
        public bool ReadBool() { return reader.ReadBoolean(); }
        public short ReadShort() { return reader.ReadInt16(); }
        public ushort ReadUShort() { return reader.ReadUInt16(); }
        public int ReadInt() { return reader.ReadInt32(); }
        public uint ReadUInt() { return reader.ReadUInt32(); }
        public long ReadLong() { return reader.ReadInt64(); }
        public float ReadFloat() { return reader.ReadSingle(); }
        public double ReadDouble() { return reader.ReadDouble(); }
        public byte[] ReadBytes(int len) { return reader.ReadBytes(len); }

        /// <summary>读出 len 字节的定长字符数组，不足 len 的部分为 '\0'。</summary>
        public char[] ReadChars(int len)
        {
            char[] chars = new char[len];
            // All len bytes are decoded and trailing zeros are trimmed; the text can have fewer
            // chars than there were bytes, so the rest of the array stays '\0'.
            string text = Encoding.UTF8.GetString(reader.ReadBytes(len)).TrimEnd('\0');
            text.CopyTo(0, chars, 0, System.Math.Min(text.Length, len));
            return chars;
        }

        /// <summary>整条消息（消息头加消息体）的字节数。</summary>
        public int GetBufferLenght()
        {
            return (int)stream.Length;
        }

        public byte[] ToBytes()
        {
            // Flushes only in write mode; ToArray copies the whole stream whatever the read
            // position.
            writer?.Flush();
            return stream.ToArray();
        }
    }
}
