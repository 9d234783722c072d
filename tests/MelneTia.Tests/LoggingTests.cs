/*
 * Drives the Debuger logger through Engine and Player and checks what reaches the log file under
 * the persistent data path and the captured console log. The static constructor starts the engine
 * and initialises the logger once. Each test restarts the engine and calls SetPushTime(-1) before
 * any check that needs file writes to land at once.
 */
using System.IO;
using System.Linq;
using R_Tools;
using UnityEngine;
using Xunit;

public class LoggingTests
{
    /// <summary>
    /// Path of the file every assertion reads back, set once in the static constructor.
    /// </summary>
    static readonly string LogFile;

    static LoggingTests()
    {
        Engine.Start();
        Debuger.Init(true, true, 0.5f);
        LogFile = Path.Combine(Application.persistentDataPath, "Log.txt");
    }

    /// <summary>
    /// Reads the whole file on each call, so each assertion sees the file as it is at that moment.
    /// </summary>
    static string[] FileLines() => File.ReadAllLines(LogFile);

    [Fact]
    public void FileLogStartsWithHeaderAndBatchesEntriesAfterTheFirstUpdate()
    {
        Engine.Start();
        Debuger.SetPushTime(-1);
        Assert.EndsWith(" : HWQP Game Log!", FileLines()[0]);

        Debuger.LogToFile("written at once");
        Assert.Contains(FileLines(), l => l.EndsWith(" : written at once"));

        // From this Update on, new entries are expected to wait for the next batch instead of
        // being written at once.
        Debuger.Update();
        Debuger.LogToFile("waits for the batch");
        Assert.DoesNotContain(FileLines(), l => l.Contains("waits for the batch"));
        // The entry must still be held 0.4 seconds after the Update and must be written once 0.6
        // seconds in total have passed.
        Player.Run(0.4f);
        Debuger.Update();
        Assert.DoesNotContain(FileLines(), l => l.Contains("waits for the batch"));
        Player.Run(0.2f);
        Debuger.Update();
        Assert.Contains(FileLines(), l => l.Contains("waits for the batch"));

        // Passing -1 again returns the logger to writing each entry at once.
        Debuger.SetPushTime(-1);
        Debuger.LogToFile("immediate again");
        Assert.Contains(FileLines(), l => l.Contains("immediate again"));
        // ReadLogFile returns a non-generic sequence, so Cast<string> is needed before the
        // line-by-line comparison with the file.
        var read = Debuger.ReadLogFile().Cast<string>().ToArray();
        Assert.Equal(FileLines(), read);
    }

    [Fact]
    public void ConsoleLogGoesThroughTheEngineAndIntoTheFile()
    {
        Engine.Start();
        Debuger.SetPushTime(-1);
        var log = Engine.CaptureLog();
        Debuger.LogError("broken thing");
        Assert.Contains(("broken thing", LogType.Error), log);
        Assert.Contains(FileLines(), l => l.EndsWith(" : broken thing"));

        Debuger.LogColor("hello");
        Assert.Contains(("<color=#FF0000FF> hello</color>", LogType.Log), log);
        Debuger.LogWarningColor("half", new Color(0f, 0.5f, 1f, 1f));
        Assert.Contains(("<color=#0080FFFF> half</color>", LogType.Warning), log);
        int before = log.Count;
        Debuger.LogColor("not shown", Color.red, LogType.Assert);
        Assert.Equal(before, log.Count);
    }

    [Fact]
    public void TimeLogMeasuresFromTheLastStart()
    {
        Engine.Start();
        Debuger.SetPushTime(-1);
        Player.Run(2.5f);
        Debuger.StartTimeLog(Debuger.LogStep.Init, "boot");
        Player.Run(1.5f);
        Debuger.EndTimeLog(Debuger.LogStep.Init, "boot");
        var end = FileLines().Last();
        Assert.Contains("End   Init <<boot>>", end);
        // The elapsed time follows "SpendTime = ", which is 12 characters long. Parsing with the
        // invariant culture reads the decimal point the same way on any machine locale.
        float spent = float.Parse(end.Substring(end.IndexOf("SpendTime = ") + 12), System.Globalization.CultureInfo.InvariantCulture);
        Assert.Equal(1.5f, spent, 3);
    }
}
