// A small replacement of the xLua plug-in (not xLua's code): the few raw Lua calls that the generated
// delegate methods of XLua.DelegateBridge make, on the Lua 5.4 state of KeraLua.
using System;
using KeraLua;
using KLua = KeraLua.Lua;

namespace XLua.LuaDLL
{
    public static class Lua
    {
        /// <summary>Pushes the error handler, then the function; returns the handler's stack index.</summary>
        public static int pcall_prepare(IntPtr L, int errorFuncRef, int funcRef)
        {
            KLua l = KLua.FromIntPtr(L);
            l.CheckStack(2);
            l.RawGetInteger(LuaRegistry.Index, errorFuncRef);
            l.RawGetInteger(LuaRegistry.Index, funcRef);
            return l.GetTop() - 1;
        }

        public static void lua_settop(IntPtr L, int index) => KLua.FromIntPtr(L).SetTop(index);

        public static void xlua_pushinteger(IntPtr L, int value) => Push(L).PushInteger(value);

        /// <summary>The value as an int: an integer as it is, a float cut toward zero.</summary>
        public static int xlua_tointeger(IntPtr L, int index)
        {
            KLua l = KLua.FromIntPtr(L);
            long? value = l.IsInteger(index) ? l.ToInteger(index) : (long?)null;
            return value.HasValue ? (int)value.Value : (int)l.ToNumber(index);
        }

        public static void lua_pushboolean(IntPtr L, bool value) => Push(L).PushBoolean(value);

        public static void lua_pushint64(IntPtr L, long value) => Push(L).PushInteger(value);

        /// <summary>Pushes the string as UTF-8, or nil for null.</summary>
        public static void lua_pushstring(IntPtr L, string value)
        {
            KLua l = Push(L);
            if (value == null) l.PushNil(); else l.PushString(value);
        }

        public static void lua_pushnumber(IntPtr L, double value) => Push(L).PushNumber(value);

        static KLua Push(IntPtr L)
        {
            KLua l = KLua.FromIntPtr(L);
            l.CheckStack(1);
            return l;
        }
    }
}
