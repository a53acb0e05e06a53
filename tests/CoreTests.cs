// The game's core services that need no views: events, the main-thread queue and the Bezier curve.
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class CoreTests : GameTest
{
    [Fact]
    public void NotificationCenter_broadcasts_to_listeners_in_order_until_removed()
    {
        var center = NotificationCenter.GetInstance();
        var heard = new List<string>();
        EventListenerDelegate first = objs => heard.Add("first " + objs.Length);
        EventListenerDelegate second = objs => heard.Add("second " + objs[0]);
        // AddListener hands back the delegate it was given, so a caller can keep it for
        // RemoveListener.
        Assert.Same(first, center.AddListener(EventType.UPDATE_MONEY, first));
        center.AddListener(EventType.UPDATE_MONEY, second);
        center.Broadcast(EventType.UPDATE_MONEY, 42);
        center.RemoveListener(EventType.UPDATE_MONEY, first);
        center.Broadcast(EventType.UPDATE_MONEY, 7);
        center.Broadcast(EventType.LEVEL_UP);
        center.RemoveListener(EventType.UPDATE_MONEY, second);
        center.Broadcast(EventType.UPDATE_MONEY, 8);
        // Traced: the broadcast of 42 carries one argument, so the first listener records its
        // length ("first 1") and the second records "second 42". After the first is removed, 7
        // reaches only the second. LEVEL_UP has no listener in this test and adds nothing. After
        // both are removed, 8 reaches no one.
        Assert.Equal(new[] { "first 1", "second 42", "second 7" }, heard);
    }

    [Fact]
    public void NotificationCenter_wraps_a_listener_exception_with_the_event_type()
    {
        var center = NotificationCenter.GetInstance();
        bool later = false;
        center.AddListener(EventType.SKIN_CHANGE, objs => throw new InvalidOperationException("boom"));
        center.AddListener(EventType.SKIN_CHANGE, objs => later = true);
        // The broadcast is expected to throw a plain Exception whose message names the event type
        // and whose inner exception is the listener's own.
        var e = Assert.Throws<Exception>(() => center.Broadcast(EventType.SKIN_CHANGE, 1));
        Assert.Contains("SKIN_CHANGE", e.Message);
        Assert.IsType<InvalidOperationException>(e.InnerException);
        // The throwing listener was added first, so the broadcast stops there and the later
        // listener never runs.
        Assert.False(later);
        // A null listener is not registered; AddListener gives null back for it.
        Assert.Null(center.AddListener(EventType.SKIN_CHANGE, null));
    }

    [Fact]
    public void Queued_actions_run_in_the_next_frame_before_update_delegates()
    {
        var main = new GameObject("GameMain").AddComponent<GameMain>();
        GameManager manager = GameManager.GetInstance();
        var order = new List<string>();
        manager.AddUpdateDelegate(() => order.Add("update"));
        var worker = new System.Threading.Thread(() => MainThreadActionQueue.Add(() => order.Add("queued")));
        worker.Start();
        worker.Join();
        // An action queued from another thread does not run at once; it waits for a frame on the
        // main thread.
        Assert.Empty(order);
        Engine.Step(0.02f);
        // On the first step the queued action runs before the update delegate. The second step
        // adds only "update", which shows the queue was emptied after one run.
        Assert.Equal(new[] { "queued", "update" }, order);
        Engine.Step(0.02f);
        Assert.Equal(new[] { "queued", "update", "update" }, order);
    }

    [Fact]
    public void Bezier_passes_through_its_ends_and_weights_the_handles_in_the_middle()
    {
        Vector3 p0 = new Vector3(0, 0, 0), t0 = new Vector3(1, 2, 0), t1 = new Vector3(3, 2, 0), p1 = new Vector3(4, 0, 8);
        Assert.Equal(p0, BezierCurvy.Bezier(t0, p0, p1, t1, 0));
        Assert.Equal(p1, BezierCurvy.Bezier(t0, p0, p1, t1, 1));
        // These are the cubic Bernstein weights at t = 0.5: (1-t)^3 = 0.125 for each end, and
        // 3t(1-t)^2 = 3t^2(1-t) = 0.375 for each handle. Bezier takes the first handle before the
        // two ends and the second handle last.
        Vector3 mid = 0.125f * p0 + 0.375f * t0 + 0.375f * t1 + 0.125f * p1;
        Assert.Equal(mid, BezierCurvy.Bezier(t0, p0, p1, t1, 0.5f));
    }
}
