// A small replacement of the xLua plug-in (not xLua's code): moves values between C# and the Lua
// stack. C# objects go to Lua as userdata holding an id; the same object always comes back.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using KeraLua;
using KLua = KeraLua.Lua;

namespace XLua
{
    public class ObjectTranslator
    {
        const string MetaName = "XLua.Object";

        readonly LuaEnv env;
        readonly Dictionary<int, object> objects = new Dictionary<int, object>();
        readonly Dictionary<object, int> ids = new Dictionary<object, int>(ReferenceEqualityComparer.Instance);
        readonly LuaFunction collect, toString;
        readonly int cacheRef;
        int lastId;

        internal ObjectTranslator(LuaEnv env, KLua l)
        {
            this.env = env;
            collect = Collect;
            toString = Describe;
            // The userdata of each pushed object, by id, held weakly, so that pushing an object again
            // gives Lua the same userdata (== holds) until Lua lets it go.
            l.NewTable();
            l.NewTable();
            l.PushString("v");
            l.SetField(-2, "__mode");
            l.SetMetaTable(-2);
            cacheRef = l.Ref(LuaRegistry.Index);
            l.NewMetaTable(MetaName);
            l.PushCFunction(collect);
            l.SetField(-2, "__gc");
            l.PushCFunction(toString);
            l.SetField(-2, "__tostring");
            l.Pop(1);
        }

        /// <summary>
        /// Pushes one value: null as nil, bool, numbers, string, byte[] as a string, a Lua function or
        /// table held by C# as itself, any other object as userdata.
        /// </summary>
        public void PushAny(IntPtr L, object o)
        {
            KLua l = KLua.FromIntPtr(L);
            l.CheckStack(3);
            switch (o)
            {
                case null: l.PushNil(); break;
                case bool b: l.PushBoolean(b); break;
                case string s: l.PushString(s); break;
                case byte[] bytes: l.PushBuffer(bytes); break;
                case sbyte or byte or short or ushort or int or uint or long or char: l.PushInteger(Convert.ToInt64(o)); break;
                case ulong or float or double or decimal: l.PushNumber(Convert.ToDouble(o)); break;
                case LuaBase lb when lb.luaEnv == env && lb.luaReference > 0: l.RawGetInteger(LuaRegistry.Index, lb.luaReference); break;
                default: PushObject(l, o); break;
            }
        }

        void PushObject(KLua l, object o)
        {
            l.RawGetInteger(LuaRegistry.Index, cacheRef);
            if (!ids.TryGetValue(o, out int id))
                id = ++lastId;
            else if (l.RawGetInteger(-1, id) == LuaType.UserData)
            {
                l.Remove(-2);
                return;
            }
            else
                l.Pop(1);
            Marshal.WriteInt32(l.NewUserData(sizeof(int)), id);
            l.SetMetaTable(MetaName);
            l.PushCopy(-1);
            l.RawSetInteger(-3, id);
            l.Remove(-2);
            // Registered last: the old userdata of id, if Lua finalized it meanwhile, has let id go.
            ids[o] = id;
            objects[id] = o;
        }

        /// <summary>
        /// Reads the value at index as the given type: nil as null (or the type's default), numbers,
        /// strings and booleans converted, userdata as the object that was pushed, a function as a
        /// DelegateBridge, a table as T[] or as a LuaTable.
        /// </summary>
        public object GetObject(IntPtr L, int index, Type type)
        {
            KLua l = KLua.FromIntPtr(L);
            index = l.AbsIndex(index);
            object value;
            switch (l.Type(index))
            {
                case LuaType.None:
                case LuaType.Nil:
                    return type.IsValueType ? Activator.CreateInstance(type) : null;
                case LuaType.Boolean:
                    value = l.ToBoolean(index);
                    break;
                case LuaType.Number:
                    value = l.IsInteger(index) ? l.ToInteger(index) : (object)l.ToNumber(index);
                    break;
                case LuaType.String:
                    value = type == typeof(byte[]) ? l.ToBuffer(index, false) : (object)l.ToString(index, false);
                    break;
                case LuaType.UserData when l.TestUserData(index, MetaName) != IntPtr.Zero:
                    value = objects[Marshal.ReadInt32(l.ToUserData(index))];
                    break;
                case LuaType.Function when type.IsAssignableFrom(typeof(DelegateBridge)):
                    l.PushCopy(index);
                    return new DelegateBridge(l.Ref(LuaRegistry.Index), env);
                case LuaType.Table when type.IsArray:
                    return GetArray(l, index, type.GetElementType());
                case LuaType.Table when type.IsAssignableFrom(typeof(LuaTable)):
                    l.PushCopy(index);
                    return new LuaTable(l.Ref(LuaRegistry.Index), env);
                default:
                    throw new InvalidCastException("a Lua " + l.TypeName(index) + " cannot be read as " + type);
            }
            return ConvertTo(value, type);
        }

        Array GetArray(KLua l, int index, Type elementType)
        {
            var array = Array.CreateInstance(elementType, (int)l.RawLen(index));
            l.CheckStack(1);
            for (int i = 0; i < array.Length; i++)
            {
                l.RawGetInteger(index, i + 1);
                try { array.SetValue(GetObject(l.Handle, -1, elementType), i); }
                finally { l.Pop(1); }
            }
            return array;
        }

        static object ConvertTo(object value, Type type)
        {
            if (type.IsInstanceOfType(value))
                return value;
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (value is double d && (type.IsEnum || Type.GetTypeCode(type) is >= TypeCode.SByte and <= TypeCode.UInt64))
                value = (long)d;
            try
            {
                if (type.IsEnum)
                    return Enum.ToObject(type, System.Convert.ToInt64(value, CultureInfo.InvariantCulture));
                if (value is IConvertible && Type.GetTypeCode(type) != TypeCode.Object)
                    return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            }
            catch (FormatException) { }
            catch (OverflowException) { }
            throw new InvalidCastException("a Lua value " + value + " cannot be read as " + type);
        }

        internal void Clear()
        {
            objects.Clear();
            ids.Clear();
        }

        /// <summary>__gc: lets the object go unless it was pushed again since (its id then has a new userdata).</summary>
        int Collect(IntPtr L)
        {
            if (env.rawL == IntPtr.Zero)
                return 0;
            KLua l = KLua.FromIntPtr(L);
            int id = Marshal.ReadInt32(l.ToUserData(1));
            l.RawGetInteger(LuaRegistry.Index, cacheRef);
            bool pushedAgain = l.RawGetInteger(-1, id) != LuaType.Nil && !l.RawEqual(-1, 1);
            l.Pop(2);
            if (!pushedAgain && objects.Remove(id, out object o))
                ids.Remove(o);
            return 0;
        }

        /// <summary>__tostring: the object's own ToString.</summary>
        int Describe(IntPtr L)
        {
            KLua l = KLua.FromIntPtr(L);
            string text;
            try { text = objects[Marshal.ReadInt32(l.ToUserData(1))].ToString(); }
            catch (Exception e) { text = "<" + e.GetType().Name + " in ToString>"; }
            l.PushString(text);
            return 1;
        }
    }
}
