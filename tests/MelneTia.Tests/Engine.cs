using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>One run folder for the whole test run; each test starts the player afresh in it.</summary>
static class Engine
{
    public static readonly string Folder = Path.Combine(Path.GetTempPath(), "melnetia-tests-" + Environment.ProcessId);

    public static void Start()
    {
        Debug.Console = null;
        Player.Start(Folder);
        // A start of the player is a fresh run of the program: no page made yet.
        typeof(TTUIPageManager).GetField("instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
    }

    /// <summary>Collects what the engine logs while the returned list is alive in a test.</summary>
    public static List<(string text, LogType type)> CaptureLog()
    {
        var list = new List<(string, LogType)>();
        Application.logMessageReceived += (text, stack, type) => list.Add((text, type));
        return list;
    }
}
