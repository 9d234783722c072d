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
}
