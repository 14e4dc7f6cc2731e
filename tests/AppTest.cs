using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test builds a fresh scene with example/'s Scene, as the start does, and steps frames.
/// </summary>
public abstract class AppTest : IDisposable
{
    private readonly List<string> logs = new List<string>();
    protected readonly string dataRoot = Path.Combine(Path.GetTempPath(), "mc-test-" + Guid.NewGuid().ToString("N"));
    protected App app;

    protected App Start(Scene.Options options = null)
    {
        options = options ?? new Scene.Options();
        options.dataRoot = dataRoot;
        app = Scene.Build(options);
        Application.logMessageReceivedThreaded += (condition, stackTrace, type) =>
        {
            lock (logs) logs.Add(type == LogType.Log ? condition : type + ": " + condition);
        };
        Host.Step();
        return app;
    }

    protected static void Wait(float seconds) => Host.Run(seconds);

    /// <summary>Taps an active Button or Toggle, then runs a frame.</summary>
    protected static void Tap(string path)
    {
        Host.Tap(path);
        Host.Step();
    }

    protected static string Screen() => Host.Screen();

    /// <summary>Steps frames until the condition holds; servers and loads answer in real time, so the bound is 10 s of it.</summary>
    protected static bool StepUntil(Func<bool> condition)
    {
        Stopwatch clock = Stopwatch.StartNew();
        while (!condition())
        {
            if (clock.Elapsed.TotalSeconds > 10) return false;
            Host.Step();
        }
        return true;
    }

    protected List<string> Logs
    {
        get { lock (logs) return logs.ToList(); }
    }

    protected bool Logged(string text) => Logs.Any(l => l.Contains(text));

    protected void ClearLogs()
    {
        lock (logs) logs.Clear();
    }

    public virtual void Dispose()
    {
        try { Directory.Delete(dataRoot, true); } catch (IOException) { }
    }
}
