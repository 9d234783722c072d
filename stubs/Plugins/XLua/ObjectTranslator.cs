// A small replacement of the xLua plug-in (not xLua's code): moves values between C# and the Lua
// stack. C# objects go to Lua as userdata holding an id; the same object always comes back. Lua reaches
// C# by reflection: an object's public fields, properties and methods (with the extension methods of
// the LuaCallCSharp classes), and CS.<namespace>.<type> with its public static members and constructors.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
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
        readonly LuaFunction collect, toString, index, newIndex, call, import;
        readonly int cacheRef;
        int lastId;
        ILookup<string, MethodInfo> extensions;
        /// <summary>Holds each translator until its LuaEnv is disposed, so that the functions that Lua calls
        /// back (__gc too, when an abandoned state is finalized) are never collected before the state.</summary>
        static readonly HashSet<ObjectTranslator> live = new HashSet<ObjectTranslator>();

        /// <summary>A C# type as CS.<namespace>.<type> gives it to Lua.</summary>
        sealed class TypeRef { public Type type; }
        /// <summary>The public methods of one name that Lua indexed; a call takes the first that its arguments fit.</summary>
        sealed class Methods { public MethodBase[] list; }

        // The metamethods and the type look-up answer true and their results, or false and the error,
        // which Lua raises: a Lua error must not unwind through C#.
        const string Boot = @"
            local meta, index, newindex, call, import = ...
            local function checked(f)
                return function(...)
                    local r = table.pack(f(...))
                    if not r[1] then error(r[2], 2) end
                    return table.unpack(r, 2, r.n)
                end
            end
            meta.__index, meta.__newindex, meta.__call, import = checked(index), checked(newindex), checked(call), checked(import)
            local function space(prefix)
                return setmetatable({}, { __index = function(t, k)
                    local v = import(prefix .. k) or space(prefix .. k .. '.')
                    rawset(t, k, v)
                    return v
                end })
            end
            CS = space('')";

        internal ObjectTranslator(LuaEnv env, KLua l)
        {
            this.env = env;
            lock (live) live.Add(this);
            collect = Collect;
            toString = Describe;
            index = L => Guarded(L, Index);
            newIndex = L => Guarded(L, NewIndex);
            call = L => Guarded(L, Call);
            import = L => Guarded(L, Import);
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
            if (l.LoadString(Boot, "xlua.cs") != LuaStatus.OK)
                LuaEnv.ThrowError(l, 0);
            l.Rotate(-2, 1);
            foreach (var f in new[] { index, newIndex, call, import })
                l.PushCFunction(f);
            if (l.PCall(5, 0, 0) != LuaStatus.OK)
                LuaEnv.ThrowError(l, 0);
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
        /// DelegateBridge, a table as T[], List<T>, Dictionary<K, V> or as a LuaTable.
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
                case LuaType.Table when IsCollection(type):
                    return GetCollection(l, index, type);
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

        static bool IsCollection(Type type) =>
            type.IsGenericType && (type.GetGenericTypeDefinition() == typeof(List<>) || type.GetGenericTypeDefinition() == typeof(Dictionary<,>));

        /// <summary>A List of the table's array part, or a Dictionary of all its pairs.</summary>
        object GetCollection(KLua l, int index, Type type)
        {
            Type[] args = type.GetGenericArguments();
            if (args.Length == 1)
                return Activator.CreateInstance(type, GetArray(l, index, args[0]));
            var dictionary = (IDictionary)Activator.CreateInstance(type);
            l.CheckStack(2);
            l.PushNil();
            while (l.Next(index))
            {
                object key, value;
                try { key = GetObject(l.Handle, -2, args[0]); value = GetObject(l.Handle, -1, args[1]); }
                finally { l.Pop(1); }
                dictionary[key] = value;
            }
            return dictionary;
        }

        /// <summary>Whether the value at index can be read as the given type (the cases of GetObject).</summary>
        bool Fits(KLua l, int index, Type type)
        {
            switch (l.Type(index))
            {
                case LuaType.None:
                case LuaType.Nil: return !type.IsValueType || Nullable.GetUnderlyingType(type) != null;
                case LuaType.Boolean: return type.IsAssignableFrom(typeof(bool));
                case LuaType.Number: return type == typeof(object) || type.IsEnum || Type.GetTypeCode(Nullable.GetUnderlyingType(type) ?? type) is >= TypeCode.SByte and <= TypeCode.Decimal;
                case LuaType.String: return type.IsAssignableFrom(typeof(string)) || type == typeof(byte[]);
                case LuaType.UserData: return l.TestUserData(index, MetaName) != IntPtr.Zero && type.IsInstanceOfType(objects[Marshal.ReadInt32(l.ToUserData(index))]);
                case LuaType.Function: return type.IsAssignableFrom(typeof(DelegateBridge));
                case LuaType.Table: return type.IsArray || IsCollection(type) || type.IsAssignableFrom(typeof(LuaTable));
                default: return false;
            }
        }

        /// <summary>Runs body; on success puts true before its results, on an exception answers false and the message.</summary>
        static int Guarded(IntPtr L, Func<KLua, int> body)
        {
            KLua l = KLua.FromIntPtr(L);
            int top = l.GetTop();
            try
            {
                l.CheckStack(3);
                int n = body(l);
                l.PushBoolean(true);
                l.Rotate(-n - 1, 1);
                return n + 1;
            }
            catch (Exception e)
            {
                if (e is TargetInvocationException && e.InnerException != null)
                    e = e.InnerException;
                l.SetTop(top);
                l.PushBoolean(false);
                l.PushString(e.GetType().Name + ": " + e.Message);
                return 2;
            }
        }

        /// <summary>The public members named by the key at 2 of the object or type at 1; target is the object, or null for a type.</summary>
        MemberInfo[] Members(KLua l, out object target, out Type type)
        {
            object o = objects[Marshal.ReadInt32(l.CheckUserData(1, MetaName))];
            target = o is TypeRef ? null : o;
            type = o is TypeRef t ? t.type : o.GetType();
            return type.GetMember(l.ToString(2, false), BindingFlags.Public | (target == null ? BindingFlags.Static | BindingFlags.FlattenHierarchy : BindingFlags.Instance));
        }

        /// <summary>__index: a field's or property's value, or the methods of that name (nil if none).</summary>
        int Index(KLua l)
        {
            MemberInfo[] members = Members(l, out object target, out Type type);
            switch (members.FirstOrDefault(m => m is FieldInfo || m is PropertyInfo))
            {
                case FieldInfo f: PushAny(l.Handle, f.GetValue(target)); return 1;
                case PropertyInfo p: PushAny(l.Handle, p.GetValue(target)); return 1;
            }
            if (target != null)
            {
                // The LuaCallCSharp classes are the program's, compiled with this replacement.
                extensions ??= typeof(LuaEnv).Assembly.GetTypes().Where(t => t.IsDefined(typeof(LuaCallCSharpAttribute), false))
                    .SelectMany(t => t.GetMethods(BindingFlags.Public | BindingFlags.Static)).Where(m => m.IsDefined(typeof(ExtensionAttribute), false))
                    .ToLookup(m => m.Name);
                members = members.Concat(extensions[l.ToString(2, false)].Where(m => m.GetParameters()[0].ParameterType.IsAssignableFrom(type))).ToArray();
            }
            var methods = members.OfType<MethodInfo>().Where(m => !m.ContainsGenericParameters).ToArray();
            if (methods.Length == 0)
                return 0;
            PushAny(l.Handle, new Methods { list = methods });
            return 1;
        }

        /// <summary>__newindex: sets a field or property.</summary>
        int NewIndex(KLua l)
        {
            MemberInfo[] members = Members(l, out object target, out Type type);
            switch (members.FirstOrDefault(m => m is FieldInfo || m is PropertyInfo))
            {
                case FieldInfo f: f.SetValue(target, GetObject(l.Handle, 3, f.FieldType)); return 0;
                case PropertyInfo p: p.SetValue(target, GetObject(l.Handle, 3, p.PropertyType)); return 0;
            }
            throw new MissingMemberException(type.FullName, l.ToString(2, false));
        }

        /// <summary>
        /// __call: a type constructs, methods are called; an instance method takes its object as the first
        /// argument (obj:Method()), an extension method takes it as its first parameter.
        /// </summary>
        int Call(KLua l)
        {
            object o = objects[Marshal.ReadInt32(l.CheckUserData(1, MetaName))];
            MethodBase[] list = o is TypeRef t ? t.type.GetConstructors() : ((Methods)o).list;
            int n = l.GetTop() - 1;
            foreach (MethodBase m in list)
            {
                var types = (m.IsStatic || m.IsConstructor ? new Type[0] : new[] { m.DeclaringType }).Concat(m.GetParameters().Select(p => p.ParameterType)).ToArray();
                if (types.Length != n || Enumerable.Range(0, n).Any(i => !Fits(l, i + 2, types[i])))
                    continue;
                object[] args = Enumerable.Range(0, n).Select(i => GetObject(l.Handle, i + 2, types[i])).ToArray();
                object result = m is ConstructorInfo c ? c.Invoke(args) : m.IsStatic ? m.Invoke(null, args) : m.Invoke(args[0], args.Skip(1).ToArray());
                if (m is MethodInfo info && info.ReturnType == typeof(void))
                    return 0;
                PushAny(l.Handle, result);
                return 1;
            }
            throw new MissingMethodException("no " + (o is TypeRef r ? r.type.FullName + " constructor" : list[0].Name) + " takes these " + n + " arguments");
        }

        /// <summary>The type of that full name, for CS; nothing for a namespace.</summary>
        int Import(KLua l)
        {
            string name = l.ToString(1, false);
            Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null);
            if (type == null)
                return 0;
            PushAny(l.Handle, new TypeRef { type = type });
            return 1;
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
            lock (live) live.Remove(this);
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
