using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using XLua;
using Xunit;

/// <summary>The typed Lua delegates (J26) and the developer test's public calls (J29).</summary>
public class SampleCallTests
{
    static string Md5(string s) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(s))).ToLowerInvariant();

    [Fact]
    public void GeneratedDelegatesCallTheLuaFunctionAndReturnItsResultAsTheDeclaredType()
    {
        Engine.Start();
        var log = Engine.CaptureLog();
        using var env = new LuaEnv();
        var f = env.DoString(@"return
            function(o, n, a, b) return n * 2 + #a + #b end,
            function(o) return { 3, 2, 1 } end,
            function(o, n) return o end,
            function(o, ...) print(select('#', ...), ...) end,
            function(o) return 'x' end,
            function() end").Cast<DelegateBridge>().ToArray();
        var play = new GroupPlayInfo { id = 7 };

        Assert.Equal(25, f[0].__Gen_Delegate_Imp163(null, 10, "ab", "cde"));
        Assert.Equal(new[] { 3, 2, 1 }, f[1].__Gen_Delegate_Imp153(play));
        Assert.Same(play, f[2].__Gen_Delegate_Imp157(play, 1));
        f[3].__Gen_Delegate_Imp175(play, new[] { "a", "b" });
        f[3].__Gen_Delegate_Imp175(play, null);
        f[3].__Gen_Delegate_Imp174(play, 1, new[] { "c" });
        Assert.Equal(new[] { "LUA: 2\ta\tb", "LUA: 0", "LUA: 2\t1\tc" }, log.Select(e => e.text));
        Assert.Null(f[5].__Gen_Delegate_Imp155());
        Assert.Throws<InvalidCastException>(() => f[4].__Gen_Delegate_Imp153(play));
    }

    [Fact]
    public void DorleviaTestSignsItsNoticeRequestsWithUuidLastAndBuildsItsJson()
    {
        Engine.Start();
        var log = Engine.CaptureLog();
        var test = new GameObject("DorleviaTest").AddComponent<DorleviaTest>();
        Player.Frame();
        test.CreateJsonData();
        test.TestSigeWeb22();
        test.TestSigeWeb();
        var clock = System.Diagnostics.Stopwatch.StartNew();
        while (log.Count(e => e.text.StartsWith("请求失败")) < 2 && clock.Elapsed.TotalSeconds < 10) Player.Frame();

        Assert.Contains(("sizeof(long):8,long.MaxValue:9223372036854775807", LogType.Log), log);
        Assert.Contains(("{\"money\":1000,\"mine\":[0,1,2,3,4,5],\"count\":9,\"pwd\":\"ad221flejsdfie12233\"}", LogType.Error), log);
        var urls = log.Where(e => e.text.StartsWith("请求失败")).Select(e => e.text.Substring(5).Split(' ')[0]).ToList();
        Assert.True(log.Where(e => e.text.StartsWith("请求失败")).All(e => e.text.EndsWith("only this machine is reached")));
        Assert.Contains(("拼接:" + urls[1], LogType.Error), log);
        var first = Regex.Match(urls[0], @"^http://203\.0\.113\.10/hm_ucenter/web/index\.php\?(action=specialNoticeList&api=notice&timestamp=\d+&uuid=YOUR_APP_UUID)&sign=(.+)$");
        var second = Regex.Match(urls[1], @"\?(action=normalNoticeList&api=notice&deviceType=1&num=10&random=(\w+)&timestamp=\d+&userID=124019&uuid=YOUR_APP_UUID)&sign=(.+)$");
        Assert.True(first.Success && second.Success);
        Assert.Equal(Convert.ToBase64String(Encoding.UTF8.GetBytes(Md5(first.Groups[1].Value))), first.Groups[2].Value);
        Assert.Equal(Convert.ToBase64String(Encoding.UTF8.GetBytes(Md5(second.Groups[1].Value))), second.Groups[3].Value);
        Assert.Contains(second.Groups[2].Value, Enumerable.Range(1, 32).Select(i => Md5(i.ToString())));
    }
}
