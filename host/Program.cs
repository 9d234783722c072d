// The host example: plays the Unity player's part. It makes the boot object, runs frames in real time
// and carries out typed commands, one a line, from its standard input or from a file:
//   wait SECONDS      run frames for that long
//   quit              end the run
// Usage: host [--run FOLDER] [--script FILE]
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;

static class Program
{
    const float FrameTime = 1f / 30f;

    static int Main(string[] args)
    {
        string runFolder = "run", script = null;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--run") runFolder = args[i + 1];
            else if (args[i] == "--script") script = args[i + 1];
        }
        Player.Start(runFolder);
        new GameObject("Boot");

        var lines = new BlockingCollection<string>();
        var reader = script != null ? new StreamReader(script) : Console.In;
        new Thread(() =>
        {
            string line;
            while ((line = reader.ReadLine()) != null) lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();

        while (!Player.QuitRequested)
        {
            if (lines.TryTake(out var line))
            {
                if (!Execute(line.Trim())) break;
                continue;
            }
            if (lines.IsCompleted) break;
            RunFrames(1);
        }
        return 0;
    }

    /// <summary>Runs frames paced in real time, so that replies from the network arrive as they would.</summary>
    static void RunFrames(int count)
    {
        var clock = Stopwatch.StartNew();
        for (int i = 0; i < count && !Player.QuitRequested; i++)
        {
            Player.Frame(FrameTime);
            int sleep = (int)((i + 1) * FrameTime * 1000 - clock.ElapsedMilliseconds);
            if (sleep > 0) Thread.Sleep(sleep);
        }
    }

    static bool Execute(string line)
    {
        if (line.Length == 0 || line.StartsWith("#")) return true;
        var parts = line.Split(' ', 2);
        string arg = parts.Length > 1 ? parts[1] : "";
        try
        {
            switch (parts[0])
            {
                case "quit":
                    return false;
                case "wait":
                    RunFrames(Math.Max(1, (int)Math.Round(float.Parse(arg, CultureInfo.InvariantCulture) / FrameTime)));
                    return true;
                default:
                    Console.WriteLine("unknown command: " + parts[0]);
                    return true;
            }
        }
        catch (Exception e)
        {
            Console.WriteLine("command failed: " + e.Message);
            return true;
        }
    }
}
