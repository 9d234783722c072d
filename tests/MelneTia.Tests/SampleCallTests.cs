/*
 * Checks two things in the larger program. First, Lua functions returned by one chunk are called
 * through the generated typed delegate methods of DelegateBridge, and each result is read as the
 * declared type. Second, the developer test component draws its GUI box and sends signed notice
 * requests; the request URL it logs is parsed and its signature is worked out again. Each test
 * starts the engine or game first and captures the log before the calls whose output it reads.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Framework;
using UnityEngine;
using XLua;
using Xunit;

/// <summary>The typed Lua delegates (J26) and the developer test's public calls (J29).</summary>
public class SampleCallTests
{
    /// <summary>
    /// Gives the lowercase hex MD5 of the UTF-8 bytes, the form the sign and the random field are
    /// checked against below.
    /// </summary>
    static string Md5(string s) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(s))).ToLowerInvariant();

    [Fact]
    public void GeneratedDelegatesCallTheLuaFunctionAndReturnItsResultAsTheDeclaredType()
    {
        Engine.Start();
        var log = Engine.CaptureLog();
        using var env = new LuaEnv();
        // The chunk returns eight functions, and Cast keeps their order, so f[i] is the i-th
        // function counting from zero.
        var f = env.DoString(@"return
            function(o, n, a, b) return n * 2 + #a + #b end,
            function(o) return { 3, 2, 1 } end,
            function(o, n) o.id = o.id + n return o end,
            function(o, ...) print(select('#', ...), ...) end,
            function(o) return 'x' end,
            function() end,
            function(o) return { [7] = o, [9] = o } end,
            function(o) return { o, o } end").Cast<DelegateBridge>().ToArray();
        var play = new GroupPlayInfo { id = 7 };

        // Lua's # counts bytes, so the result is 10 * 2 + 6 (two CJK characters in UTF-8) + 3 =
        // 29.
        Assert.Equal(29, f[0].__Gen_Delegate_Imp163(null, 10, "红包", "cde"));
        Assert.Equal(new[] { 3, 2, 1 }, f[1].__Gen_Delegate_Imp153(play));
        Assert.Same(play, f[2].__Gen_Delegate_Imp157(play, 1));
        Assert.Equal(8, play.id);
        var member = new FriendGroupOneMemberInfo();
        // The Lua table keyed 7 and 9 comes back as a two-entry map whose values are both the same
        // member object.
        var members = f[6].__Gen_Delegate_Imp158(member);
        Assert.True(members.Count == 2 && members[7] == member && members[9] == member);
        var good = new GoodInfo();
        Assert.Equal(new[] { good, good }, f[7].__Gen_Delegate_Imp184(good, 2));
        // print writes select('#', ...) and then each vararg, and the log adds a LUA: prefix and
        // tab separators. A null array gives a count of 0; the Imp174 call passes 1 before the
        // array, so it gives 2.
        f[3].__Gen_Delegate_Imp175(play, new[] { "a", "b" });
        f[3].__Gen_Delegate_Imp175(play, null);
        f[3].__Gen_Delegate_Imp174(play, 1, new[] { "c" });
        Assert.Equal(new[] { "LUA: 2\ta\tb", "LUA: 0", "LUA: 2\t1\tc" }, log.Select(e => e.text));
        Assert.Null(f[5].__Gen_Delegate_Imp155());
        // The string 'x' cannot be read as the declared int array, so the call throws
        // InvalidCastException.
        Assert.Throws<InvalidCastException>(() => f[4].__Gen_Delegate_Imp153(play));
    }

    [Fact]
    public void DorleviaTestDrawsItsBoxAndSignsItsNoticeRequestsWithUuidLastToTheSettingsWebServer()
    {
        Game.Start();
        var log = Engine.CaptureLog();
        var test = new GameObject("DorleviaTest").AddComponent<DorleviaTest>();
        Player.Frame();
        Assert.Equal(new[] { "This is a title11" }, GUI.Drawn);
        test.CreateJsonData();
        test.TestSigeWeb22();
        test.TestSigeWeb();
        Game.Until(() => log.Count(e => e.text.StartsWith("收到>>>")) == 2);

        Assert.Contains(("sizeof(long):8,long.MaxValue:9223372036854775807", LogType.Log), log);
        Assert.Contains(("{\"money\":1000,\"mine\":[0,1,2,3,4,5],\"count\":9,\"pwd\":\"ad221flejsdfie12233\"}", LogType.Error), log);
        Assert.Contains(log, e => e.text.StartsWith("收到>>>") && e.text.Contains("系统将于今晚维护"));
        Assert.Contains(log, e => e.text.StartsWith("收到>>>") && e.text.Contains("欢迎使用"));
        // Substring(3) drops the three-character prefix in front of the logged URL.
        string url = log.Single(e => e.text.StartsWith("拼接:")).text.Substring(3);
        // Group 1 is the sorted query with uuid last, group 2 is the random value and group 3 is
        // the sign.
        var signed = Regex.Match(url, @"^" + Regex.Escape(AppConst.GetWeb()) + @"/hm_ucenter/web/index\.php\?(action=normalNoticeList&api=notice&deviceType=1&num=10&random=(\w+)&timestamp=\d+&userID=124019&uuid=YOUR_APP_UUID)&sign=(.+)$");
        Assert.True(signed.Success);
        // The sign is Base64 of the UTF-8 bytes of the lowercase hex MD5 of group 1.
        Assert.Equal(Convert.ToBase64String(Encoding.UTF8.GetBytes(Md5(signed.Groups[1].Value))), signed.Groups[3].Value);
        Assert.Contains(signed.Groups[2].Value, Enumerable.Range(1, 32).Select(i => Md5(i.ToString())));
    }
}
