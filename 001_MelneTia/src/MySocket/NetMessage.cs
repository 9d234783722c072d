/*
 * Serialises protocol messages by reflection. Fields builds, once per type, the ordered list of
 * wire fields together with fixed array lengths. Read and Write walk that list and hand each field
 * to ReadValue or WriteValue, which recurse into arrays, lists and nested messages. GetByteBuffer
 * wraps the written body in a header through MsgHead.Pack, using the ids from MessageIdAttribute.
 * Both directions use the same field list, so the two type chains must stay in step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace MySocket
{
    /// <summary>消息的主 ID 与子 ID。</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class MessageIdAttribute : Attribute
    {
        public readonly int mainId;
        public readonly int subId;
        public MessageIdAttribute(int mainId, int subId)
        {
            this.mainId = mainId;
            this.subId = subId;
        }
    }

    /// <summary>
    /// 协议消息。消息体就是它的公有字段，按声明顺序（基类在前）读写；[NonSerialized] 的字段不上网络。
    /// 数值为小端序定长；有初值的数组为定长（char[] 为定长 UTF-8 字节），长度取新建对象里该数组的长度；
    /// 字符串、List 与无初值的数组前面带一个 int 长度；嵌套的消息原样展开。
    /// </summary>
    public class NetMessage
    {
        /// <summary>
        /// Filled once per type under the lock in Fields; entries are never removed.
        /// </summary>
        static readonly Dictionary<Type, KeyValuePair<FieldInfo, int>[]> fields = new Dictionary<Type, KeyValuePair<FieldInfo, int>[]>();

        /// <summary>消息体的字段，及定长数组的长度（-1 为带长度前缀）。</summary>
        static KeyValuePair<FieldInfo, int>[] Fields(Type type)
        {
            lock (fields)
            {
                if (!fields.TryGetValue(type, out KeyValuePair<FieldInfo, int>[] list))
                {
                    // The type needs a public parameterless constructor; the new instance is used
                    // only to see which array fields their initialisers fill and how long those
                    // arrays are.
                    object fresh = Activator.CreateInstance(type);
                    List<FieldInfo> all = new List<FieldInfo>();
                    // Walks from the concrete type up to NetMessage; inserting each class's fields
                    // at index 0 puts base-class fields first, and within one class the fields are
                    // sorted by MetadataToken.
                    for (Type t = type; t != typeof(NetMessage); t = t.BaseType)
                    {
                        all.InsertRange(0, t.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                            .Where(f => !f.IsNotSerialized).OrderBy(f => f.MetadataToken));
                    }
                    // An array field with an initial value gets that value's length, so new
                    // char[32] gives 32; every other field gets -1.
                    list = all.Select(f => new KeyValuePair<FieldInfo, int>(f, f.FieldType.IsArray && f.GetValue(fresh) is Array a ? a.Length : -1)).ToArray();
                    fields[type] = list;
                }
                return list;
            }
        }

        public virtual void Read(ByteBuffer buffer)
        {
            foreach (KeyValuePair<FieldInfo, int> f in Fields(GetType()))
            {
                f.Key.SetValue(this, ReadValue(buffer, f.Key.FieldType, f.Value));
            }
        }

        public virtual void Write(ByteBuffer buffer)
        {
            foreach (KeyValuePair<FieldInfo, int> f in Fields(GetType()))
            {
                WriteValue(buffer, f.Key.FieldType, f.Key.GetValue(this), f.Value);
            }
        }

        /// <summary>带消息头的完整消息。</summary>
        public virtual ByteBuffer GetByteBuffer()
        {
            // Without a MessageId attribute, id is null and the next line throws. Example:
            // ModifLogonPw writes 32 bytes, so Pack yields a 48-byte message with ids 104/18 and
            // handle code 0.
            MessageIdAttribute id = GetType().GetCustomAttribute<MessageIdAttribute>();
            ByteBuffer body = new ByteBuffer();
            Write(body);
            return MsgHead.Pack(id.mainId, id.subId, 0, body.ToBytes());
        }

        static object ReadValue(ByteBuffer b, Type t, int fixedLength)
        {
            if (t.IsEnum) return Enum.ToObject(t, ReadValue(b, Enum.GetUnderlyingType(t), -1));
            if (t == typeof(byte)) return b.ReadByte();
            if (t == typeof(bool)) return b.ReadBool();
            if (t == typeof(short)) return b.ReadShort();
            if (t == typeof(ushort)) return b.ReadUShort();
            if (t == typeof(int)) return b.ReadInt();
            if (t == typeof(uint)) return b.ReadUInt();
            if (t == typeof(long)) return b.ReadLong();
            if (t == typeof(float)) return b.ReadFloat();
            if (t == typeof(double)) return b.ReadDouble();
            // A fixed char field reads exactly fixedLength bytes; otherwise an int prefix gives
            // the byte count.
            if (t == typeof(char[])) return b.ReadChars(fixedLength >= 0 ? fixedLength : b.ReadInt());
            if (t == typeof(string)) return System.Text.Encoding.UTF8.GetString(b.ReadBytes(b.ReadInt()));
            if (t.IsArray)
            {
                int n = fixedLength >= 0 ? fixedLength : b.ReadInt();
                Array a = Array.CreateInstance(t.GetElementType(), n);
                // Elements get -1, so arrays nested in arrays are always read with a length
                // prefix.
                for (int i = 0; i < n; i++) a.SetValue(ReadValue(b, t.GetElementType(), -1), i);
                return a;
            }
            if (typeof(IList).IsAssignableFrom(t))
            {
                IList list = (IList)Activator.CreateInstance(t);
                int n = b.ReadInt();
                // The element type is the list type's first generic argument, and the list type
                // needs a parameterless constructor.
                for (int i = 0; i < n; i++) list.Add(ReadValue(b, t.GetGenericArguments()[0], -1));
                return list;
            }
            // Any type not matched above is treated as a nested NetMessage and read with its own
            // field list.
            NetMessage msg = (NetMessage)Activator.CreateInstance(t);
            msg.Read(b);
            return msg;
        }

        static void WriteValue(ByteBuffer b, Type t, object v, int fixedLength)
        {
            if (t.IsEnum) { WriteValue(b, Enum.GetUnderlyingType(t), Convert.ChangeType(v, Enum.GetUnderlyingType(t)), -1); return; }
            if (t == typeof(byte)) b.WriteByte((byte)v);
            else if (t == typeof(bool)) b.WriteBool((bool)v);
            else if (t == typeof(short)) b.WriteShort((short)v);
            else if (t == typeof(ushort)) b.WriteUShort((ushort)v);
            else if (t == typeof(int)) b.WriteInt((int)v);
            else if (t == typeof(uint)) b.WriteUInt((uint)v);
            else if (t == typeof(long)) b.WriteLong((long)v);
            else if (t == typeof(float)) b.WriteFloat((float)v);
            else if (t == typeof(double)) b.WriteDouble((double)v);
            else if (t == typeof(char[]))
            {
                char[] chars = (char[])v ?? new char[0];
                // A prefixed field writes the char count, which WriteChars also uses as its byte
                // count. A fixed field is first resized to fixedLength, so the bytes written
                // always match what ReadChars reads.
                if (fixedLength < 0) b.WriteInt(chars.Length);
                else if (chars.Length != fixedLength) System.Array.Resize(ref chars, fixedLength);
                b.WriteChars(chars);
            }
            else if (t == typeof(string))
            {
                // A null string is written as length 0 with no bytes, and it reads back as an
                // empty string.
                byte[] s = System.Text.Encoding.UTF8.GetBytes((string)v ?? "");
                b.WriteInt(s.Length);
                b.WriteBytes(s);
            }
            else if (t.IsArray)
            {
                Array a = (Array)v ?? Array.CreateInstance(t.GetElementType(), 0);
                if (fixedLength < 0) b.WriteInt(a.Length);
                // A fixed array writes exactly fixedLength elements. Extra elements are dropped
                // and missing ones become new default instances, so a field initialised as new
                // int[3] but holding two values writes both of them plus one 0.
                for (int i = 0; i < (fixedLength < 0 ? a.Length : fixedLength); i++)
                {
                    WriteValue(b, t.GetElementType(), i < a.Length ? a.GetValue(i) : Activator.CreateInstance(t.GetElementType()), -1);
                }
            }
            else if (typeof(IList).IsAssignableFrom(t))
            {
                IList list = (IList)v;
                // A null list is written as count 0 and reads back as an empty list.
                b.WriteInt(list == null ? 0 : list.Count);
                if (list != null) foreach (object x in list) WriteValue(b, t.GetGenericArguments()[0], x, -1);
            }
            else ((NetMessage)v).Write(b);
        }
    }
}
