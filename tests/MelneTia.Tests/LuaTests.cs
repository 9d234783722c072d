/*
 * Calls the Tutorial classes' methods first from C# and then from a Lua script run through
 * HotFixLua, and compares the captured log lines in order. The script sets fields and calls
 * static, member, overloaded and generic-extension methods. It then prints the result of a
 * protected call to a method that has no overload for the arguments given.
 */
using System;
using System.IO;
using Tutorial;
using UnityEngine;
using XLua;
using LuaDLL = XLua.LuaDLL;
using Xunit;

public class LuaTests
{
    [Fact]
    public void TutorialExtensionsReadAndCallThroughDrivenClassFromCSharpAndFromAHotFixFile()
    {
        Engine.Start();
        var log = Engine.CaptureLog();
        var obj = new DrivenClass { DMF = 7, BMF = 3 };
        Assert.Equal(7, obj.GetSomeData());
        Assert.Equal(3, obj.GetSomeBaseData());
        obj.GenericMethodOfString();
        Assert.Equal(new[] { "GetSomeData ret = 7", "GetSomeBaseData ret = 3", "GenericMethod<System.String>, DMF = 7" },
            log.ConvertAll(e => e.text));

        // Cleared so the second comparison holds only what the HotFixLua run logs.
        log.Clear();
        string file = Path.Combine(Engine.Folder, "fix.lua");
        File.WriteAllText(file, @"
            local obj = CS.Tutorial.DrivenClass()
            obj.DMF, obj.BMF = 7, 3
            print(obj:GetSomeData() + obj:GetSomeBaseData(), obj.DMF, obj.GenericMethod)
            obj:GenericMethodOfString()
            CS.Tutorial.BaseClass.BSF = 5
            CS.Tutorial.BaseClass.BSFunc()
            obj:BMFunc()
            local p = CS.Tutorial.PrivateOverrideClass()
            p:TestFunc(2)
            p:TestFunc('红包')
            print(pcall(p.TestFunc2, p, 1.5))");
        new HotFixLua().SetHotFixLua(file);
        // Lua print output arrives with a "LUA: " prefix and tab separators. The 10 is 7 plus 3,
        // and the generic method is expected to read as nil when accessed as a plain member from
        // Lua.
        Assert.Equal(new[] { "==============SetHotFixLua===============", "GetSomeData ret = 7", "GetSomeBaseData ret = 3", "LUA: 10\t7\tnil",
            "GenericMethod<System.String>, DMF = 7", "Driven Static Func, BSF = 5", "Driven Member Func, BMF = 3", "TestFunc(int i), i = 2",
            "TestFunc(string i), i = 红包", "LUA: false\tMissingMethodException: no TestFunc2 takes these 2 arguments" },
            log.ConvertAll(e => e.text));
    }
}
