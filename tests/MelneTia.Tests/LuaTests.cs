using System;
using Tutorial;
using UnityEngine;
using XLua;
using LuaDLL = XLua.LuaDLL;
using Xunit;

public class LuaTests
{
    [Fact]
    public void TutorialExtensionsReadAndCallThroughDrivenClass()
    {
        Engine.Start();
        var log = Engine.CaptureLog();
        var obj = new DrivenClass { DMF = 7, BMF = 3 };
        Assert.Equal(7, obj.GetSomeData());
        Assert.Equal(3, obj.GetSomeBaseData());
        obj.GenericMethodOfString();
        Assert.Equal(new[] { "GetSomeData ret = 7", "GetSomeBaseData ret = 3", "GenericMethod<System.String>, DMF = 7" },
            log.ConvertAll(e => e.text));
    }

    [Fact]
    public void LuaFunctionIsCalledWithTheGeneratedCallSequence()
    {
        Engine.Start();
        var log = Engine.CaptureLog();
        using var env = new LuaEnv();
        var f = (DelegateBridge)env.DoString(@"
            print('loaded', 1, nil)
            return function(o, n, s, flag, big)
                if n < 0 then error('negative ' .. n) end
                return o, flag and n * 2 or -1, s .. '!', { n, n + 1 }, big + 1
            end")[0];
        Assert.Contains(("LUA: loaded\t1\tnil", LogType.Log), log);

        IntPtr L = env.rawL;
        var lua = KeraLua.Lua.FromIntPtr(L);
        int top = lua.GetTop();
        var target = new object();
        int errFunc = LuaDLL.Lua.pcall_prepare(L, f.errorFuncRef, f.luaReference);
        env.translator.PushAny(L, target);
        LuaDLL.Lua.xlua_pushinteger(L, 20);
        LuaDLL.Lua.lua_pushstring(L, "hi");
        LuaDLL.Lua.lua_pushboolean(L, true);
        LuaDLL.Lua.lua_pushint64(L, 1L << 40);
        f.PCall(L, 5, 5, errFunc);
        Assert.Same(target, env.translator.GetObject(L, errFunc + 1, typeof(object)));
        Assert.Equal(40, LuaDLL.Lua.xlua_tointeger(L, errFunc + 2));
        Assert.Equal("hi!", env.translator.GetObject(L, errFunc + 3, typeof(string)));
        Assert.Equal(new[] { 20, 21 }, (int[])env.translator.GetObject(L, errFunc + 4, typeof(int[])));
        Assert.Equal((1L << 40) + 1, (long)env.translator.GetObject(L, errFunc + 5, typeof(long)));
        LuaDLL.Lua.lua_settop(L, errFunc - 1);
        Assert.Equal(top, lua.GetTop());

        errFunc = LuaDLL.Lua.pcall_prepare(L, f.errorFuncRef, f.luaReference);
        env.translator.PushAny(L, null);
        LuaDLL.Lua.lua_pushnumber(L, -1.5);
        var e = Assert.Throws<LuaException>(() => f.PCall(L, 2, 1, errFunc));
        Assert.StartsWith("[string \"chunk\"]:4: negative -1.5", e.Message);
        Assert.Equal(top, lua.GetTop());
    }
}
