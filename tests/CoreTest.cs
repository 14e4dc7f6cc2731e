/*
 * Checks Messenger and MonoDispatcher on their own: removing a handler during a broadcast,
 * dispatch by event name and argument types, and timer completion against cancellation.
 */
using System.Collections.Generic;
using Xunit;

/// <summary>
/// Messenger's broadcasts and MonoDispatcher's timers.
/// </summary>
public class CoreTest : AppTest
{
    [Fact]
    public void HandlerThatRemovesItselfRunsOnceAndTheOthersStillRun()
    {
        Messenger msg = new Messenger();
        List<string> calls = new List<string>();
        Callback once = null;
        // The handler removes itself while the broadcast runs; the other handler must still be
        // reached that time, and only it on the second broadcast.
        once = () => { calls.Add("once"); msg.Remove("E", once); };
        msg.Add("E", once);
        msg.Add("E", () => calls.Add("other"));

        msg.Broadcast("E");
        msg.Broadcast("E");

        Assert.Equal(new[] { "once", "other", "other" }, calls);
    }

    [Fact]
    public void TypedBroadcastReachesOnlyItsOwnEvent()
    {
        Messenger msg = new Messenger();
        List<string> calls = new List<string>();
        msg.Add<int>("A", n => calls.Add("A" + n));
        msg.Add<int, string>("B", (n, s) => calls.Add("B" + n + s));

        msg.Broadcast("A", 1);
        msg.Broadcast("B", 2, "x");
        // A wrong argument type and an event with no handlers reach nobody, and neither may throw.
        msg.Broadcast("A", "wrong type");
        msg.Broadcast("C", 3);

        Assert.Equal(new[] { "A1", "B2x" }, calls);
    }

    [Fact]
    public void TimerCompletesOnceAndCancelledTimerNeverCompletes()
    {
        Start();
        int completed = 0, cancelledCompleted = 0;
        Timer timer = app.Mono.Call(1f, () => completed++);
        Timer cancelled = app.Mono.Call(1f, () => cancelledCompleted++);

        Wait(0.5f);
        Assert.Equal(0, completed);
        // Cancelled at 0.5 s, before its 1 s is up; Wait(2) then runs well past both timers.
        cancelled.Cancel();
        Wait(2);

        Assert.Equal(1, completed);
        Assert.True(timer.isDone);
        Assert.Equal(0, cancelledCompleted);
    }
}
