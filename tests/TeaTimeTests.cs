/*
 * Checks matnesis.TeaTime queues created with owner.tt(): timed steps, loops, waits, repeats,
 * immutability, stopping and waiting on another queue, each timed only by Engine.Run. xUnit builds
 * a fresh instance per test, so every test gets its own owner GameObject and empty log. Parallel
 * runs are disabled for the assembly because all tests share Unity's global clock and scene.
 */
using System.Collections.Generic;
using matnesis.TeaTime;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The queues run on an ItemActivator, which has no messages of its own, by the stand-in's frames.
/// </summary>
public class TeaTimeTests {
    private readonly ItemActivator owner = new GameObject("Owner").AddComponent<ItemActivator>();
    private readonly List<string> log = new List<string>();

    [Fact]
    public void TimedStepsRunInOrderAtTheirTimes() {
        List<float> times = new List<float>();
        float start = Time.time;
        // Add(0.5f, action) waits half a second then runs the action; the bare Add(1f) is only a
        // delay, so the second entry lands one second after the first.
        owner.tt().Add(0.5f, () => times.Add(Time.time - start)).Add(1f).Add(() => times.Add(Time.time - start));
        Engine.Run(24);
        Assert.Empty(times);
        Engine.Run(60);
        Assert.Equal(2, times.Count);
        Assert.InRange(times[0], 0.5f, 0.53f);
        Assert.InRange(times[1] - times[0], 0.99f, 1.01f);
    }

    [Fact]
    public void LoopReachesOneAndEndLoopEndsIt() {
        List<float> ts = new List<float>();
        // The handler gets t.t rising toward 1 over 0.2 s, so its last call sees exactly 1 and the
        // step after it runs only then.
        owner.tt().Loop(0.2f, t => ts.Add(t.t)).Add(() => log.Add("after"));
        // EndLoop in the first call ends this 10 s loop at once, which is why "early" is logged
        // before "after".
        owner.tt().Loop(10f, t => {
            log.Add("early");
            t.EndLoop();
        });
        Engine.Run(20);
        Assert.InRange(ts.Count, 10, 11);
        Assert.Equal(1f, ts[ts.Count - 1]);
        Assert.True(ts[ts.Count - 2] < 1f);
        Assert.Equal(new[] { "early", "after" }, log);
    }

    [Fact]
    public void WaitHoldsUntilItsCondition() {
        bool open = false;
        TeaTime queue = owner.tt().Wait(() => open, 0f).Add(() => log.Add("went on"));
        Engine.Run(10);
        Assert.Empty(log);
        Assert.False(queue.IsCompleted);
        open = true;
        Engine.Run(2);
        Assert.Equal(new[] { "went on" }, log);
        Assert.True(queue.IsCompleted);
    }

    [Fact]
    public void RepeatRunsTheWholeChainAgain() {
        // Repeat restarts the whole chain after its last step, so a and b alternate with 0.1 s
        // before each b.
        owner.tt().Add(() => log.Add("a")).Add(0.1f).Add(() => log.Add("b")).Repeat();
        Engine.Run(20);
        Assert.Equal(new[] { "a", "b", "a", "b", "a", "b" }, log.GetRange(0, 6));
    }

    [Fact]
    public void ImmutableIgnoresAppendsUntilCompletedAndStoppedTakesANewChain() {
        TeaTime queue = owner.tt("@Once");
        // Immutable makes further Adds ignored while this chain runs; once it completes, Add is
        // accepted again.
        queue.Add(0.1f, () => log.Add("first")).Immutable();
        queue.Add(() => log.Add("ignored"));
        Engine.Run(10);
        queue.Add(() => log.Add("after completion"));
        Engine.Run(2);
        Assert.Equal(new[] { "first", "after completion" }, log);

        queue.Add(0.5f, () => log.Add("stopped")).Immutable();
        Engine.Run(5);
        // Stop completes the queue and drops the pending "stopped" step, so the next Add starts a
        // new chain.
        queue.Stop();
        Assert.True(queue.IsCompleted);
        queue.Add(() => log.Add("new chain"));
        Engine.Run(40);
        Assert.Equal(new[] { "first", "after completion", "new chain" }, log);
    }

    [Fact]
    public void HandlerWaitHoldsUntilTheOtherQueueCompletes() {
        TeaTime other = owner.tt().Add(1f, () => log.Add("other"));
        // Calling t.Wait(other) inside a handler blocks this queue until other completes, here
        // after its 1 s step.
        owner.tt().Add(t => t.Wait(other)).Add(() => log.Add("after other"));
        Engine.Run(10);
        Assert.Empty(log);
        Engine.Run(45);
        Assert.Equal(new[] { "other", "after other" }, log);
    }
}
