/*
 * Tests the play screen's recording controls and the NatCorder support types: the realtime and
 * fixed-interval clocks and the main-thread dispatcher. The record button opens an on/off control,
 * and each stop saves a file under dataRoot's camera folder and logs a ScanGallery line;
 * LastScanned reads that path back from the log. The saved file's text reports its frame count and
 * size, so the test can check how many frames were written.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using NatCorder.Clocks;
using NatCorder.Internal;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RecordTest : AppTest
{
    const string Side = "App/UI/Canvas/Panel/Full/PlayingPanel1(Clone)/PlayingFragment_V(Clone)/content/side";

    static string Time() => GameObject.Find(Side + "/recordCtrl/on/time").GetComponent<Text>().text;

    /// <summary>The file the phone side was last asked to scan into the gallery.</summary>
    string LastScanned() => Logs.Last(l => l.StartsWith("Phone ScanGallery ")).Substring("Phone ScanGallery ".Length);

    [Fact]
    public void RecordButtonsSaveRecordingsIntoTheGallery()
    {
        Start(new Scene.Options { test = true });
        Host.TapGUI("Test1");
        Wait(0.5f);
        // The record button hides itself and shows the on/off control.
        Tap(Side + "/btn_record");
        Assert.NotNull(GameObject.Find(Side + "/recordCtrl/of/btn"));
        Assert.Null(GameObject.Find(Side + "/btn_record"));

        Tap(Side + "/recordCtrl/of/btn");
        // The timer reads mm:ss and counts whole seconds of recording.
        Assert.Equal("00:00", Time());
        Wait(1);
        Assert.Equal("00:01", Time());
        Wait(1);
        Assert.Equal("00:02", Time());
        Tap(Side + "/recordCtrl/on/btn");
        Assert.True(Logged("StopRecord"));
        string first = LastScanned();
        Assert.Equal(Path.Combine(dataRoot, "DCIM/Camera/酷玩"), Path.GetDirectoryName(first));
        // The temporary cache is left empty once the recording is saved.
        Assert.Empty(Directory.GetFiles(Application.temporaryCachePath));
        // A camera frame each of the 61 frames.
        Assert.Contains("frames: 61 of 720x1280", File.ReadAllText(first));
        Assert.NotNull(GameObject.Find(Side + "/recordCtrl/of/btn"));

        Tap(Side + "/recordCtrl/of/btn");
        Wait(0.5f);
        Tap(Side + "/recordCtrl/on/btn");
        Assert.Contains("frames: 16 of 720x1280", File.ReadAllText(LastScanned()));

        // The microphone stops on its own while recording: stopping still saves the recording.
        Tap(Side + "/recordCtrl/of/btn");
        // Ending the default microphone mid-recording must not stop the save.
        Microphone.End(null);
        Tap(Side + "/recordCtrl/on/btn");
        // All three recordings were scanned into the gallery.
        Assert.Equal(3, Logs.Count(l => l.StartsWith("Phone ScanGallery ")));
    }

    [Fact]
    public void RealtimeClockStandsStillWhilePaused()
    {
        Start();
        RealtimeClock clock = new RealtimeClock();
        // While paused, Timestamp stays frozen across a second of frames.
        clock.Paused = true;
        long paused = clock.Timestamp;
        Wait(1);
        Assert.Equal(paused, clock.Timestamp);

        Stopwatch sinceResume = Stopwatch.StartNew();
        clock.Paused = false;
        // Spins until the clock moves again, for at most one second.
        long now = clock.Timestamp;
        while (now == paused && sinceResume.ElapsedMilliseconds < 1000) now = clock.Timestamp;
        // It goes on from where it stopped: the paused second of frames is not counted.
        Assert.InRange(now - paused, 1, sinceResume.Elapsed.Ticks * 100);
    }

    [Fact]
    public void FixedIntervalClockTicksOneIntervalAtATime()
    {
        FixedIntervalClock auto = new FixedIntervalClock(30);
        // At 30 per second each read advances by 1e9 / 30, truncated to 33333333 ns, and the first
        // read gives 0.
        Assert.Equal(new long[] { 0, 33333333, 66666666 }, new[] { auto.Timestamp, auto.Timestamp, auto.Timestamp });

        // With false, reads do not advance; only Tick adds one interval, 0.5 s = 500000000 ns.
        FixedIntervalClock manual = new FixedIntervalClock(0.5, false);
        Assert.Equal(new long[] { 0, 0 }, new[] { manual.Timestamp, manual.Timestamp });
        manual.Tick();
        Assert.Equal(500000000, manual.Timestamp);
    }

    [Fact]
    public void MainDispatcherRunsWorkOnTheMainLoopUntilDisposed()
    {
        Start();
        MainDispatcher dispatcher = new MainDispatcher();
        List<int> ran = new List<int>();
        // Dispatching from another thread only queues the work.
        Thread other = new Thread(() => dispatcher.Dispatch(() => ran.Add(Thread.CurrentThread.ManagedThreadId)));
        other.Start();
        other.Join();
        Assert.Empty(ran);
        Host.Step();
        // The queued work runs on the next Step, on the test thread.
        Assert.Equal(new[] { Thread.CurrentThread.ManagedThreadId }, ran);

        // After Dispose, dispatched work never runs and the NatCorderDispatcher object is gone.
        dispatcher.Dispose();
        dispatcher.Dispatch(() => ran.Add(-1));
        Host.Step();
        dispatcher.Dispatch(() => ran.Add(-2));
        Wait(0.2f);
        Assert.Single(ran);
        Assert.Null(GameObject.Find("NatCorderDispatcher"));
    }
}
