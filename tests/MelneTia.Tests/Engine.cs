using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>One run folder for the whole test run; each test starts the player afresh in it.</summary>
static class Engine
{
    /// <summary>Its path holds no "0" (the process id in letters): the screenshot finds the device's root by its first "0".</summary>
    public static readonly string Folder = Path.Combine(Path.GetTempPath(), "melnetia-tests-" + string.Concat(Environment.ProcessId.ToString().Select(c => (char)(c - '0' + 'a'))));

    static Dictionary<FieldInfo, object> initial;

    /// <summary>A fresh run of the program: the player restarted and the program's statics as they first were.</summary>
    public static void Start()
    {
        Debug.Console = Environment.GetEnvironmentVariable("TEST_LOG") == null ? null : Console.Out;
        Player.Start(Folder);
        var fields = typeof(LoginDataMode).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters)
            .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            .Where(f => !f.IsLiteral && !f.IsInitOnly);
        if (initial == null) initial = fields.ToDictionary(f => f, f => f.GetValue(null));
        else foreach (var kv in initial) kv.Key.SetValue(null, kv.Value);
    }

    /// <summary>Collects what the engine logs while the returned list is alive in a test.</summary>
    public static List<(string text, LogType type)> CaptureLog()
    {
        var list = new List<(string, LogType)>();
        Application.logMessageReceived += (text, stack, type) => list.Add((text, type));
        return list;
    }
}
