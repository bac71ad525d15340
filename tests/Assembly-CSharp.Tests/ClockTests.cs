/*
 * Runs the game loop frame by frame through Boot and checks GameTime and EventScheduler against
 * it. GameTime.Now reads zero while no game exists and follows Game.Instance.CurrentTime once a
 * scene is booted. The scheduler fires each callback once its delay has passed, and its handles
 * report validity, time remaining and cancellation.
 */
using System;
using System.Collections.Generic;
using AssemblyCSharp;
using UnityEngine;
using Xunit;

public class ClockTests
{
    [Fact]
    public void GameTimeFollowsTheGameAndIsZeroWithoutOne()
    {
        PlayerLoop.Reset();
        Assert.Equal(GameTime.Zero, GameTime.Now);

        Boot.Scene();
        // By the assertion below, these 59 frames after the boot add up to one second of game
        // time, to three decimal places.
        Boot.Frames(59);
        Assert.Equal(Game.Instance.CurrentTime, GameTime.Now);
        Assert.Equal(1.0, GameTime.Now.ElapsedTime.TotalSeconds, 3);
    }

    [Fact]
    public void EventsFireInTimeOrderAsGameTimePasses()
    {
        Boot.Scene();
        var fired = new List<string>();
        EventScheduler scheduler = EventScheduler.Instance;
        scheduler.AddEvent(TimeSpan.FromSeconds(0.5), null, p => fired.Add((string)p), "late");
        scheduler.AddEvent(TimeSpan.FromSeconds(0.1), null, p => fired.Add((string)p), "early");
        EventScheduler.EventHandle cancelled = scheduler.AddEvent(TimeSpan.FromSeconds(0.2), null, p => fired.Add((string)p), "cancelled");
        // This has the same 0.1 s delay as "early" but is added after it. The expected list shows
        // that tied events fire in the order they were added.
        scheduler.AddEvent(TimeSpan.FromSeconds(0.1), null, p => fired.Add((string)p), "early, added second");

        cancelled.Cancel();
        Assert.False(cancelled.IsValid());

        // By the expected lists, three frames fall short of 0.1 s, nine pass it, and thirty-nine
        // pass 0.5 s. The cancelled 0.2 s event never appears.
        Boot.Frames(3);
        Assert.Empty(fired);
        Boot.Frames(6);
        Assert.Equal(new[] { "early", "early, added second" }, fired);
        Boot.Frames(30);
        Assert.Equal(new[] { "early", "early, added second", "late" }, fired);
    }

    [Fact]
    public void CallbacksMayScheduleAndCancelDuringTheirFrame()
    {
        Boot.Scene();
        var fired = new List<string>();
        EventScheduler scheduler = EventScheduler.Instance;
        // The first callback captures this variable, not its value at this point, so when it runs
        // it cancels the handle assigned two statements later.
        EventScheduler.EventHandle second = default(EventScheduler.EventHandle);
        scheduler.AddEvent(TimeSpan.Zero, null, p =>
        {
            fired.Add("first");
            second.Cancel();
            scheduler.AddEvent(TimeSpan.Zero, null, q => fired.Add("added"));
        });
        second = scheduler.AddEvent(TimeSpan.Zero, null, p => fired.Add("second"));

        Boot.Frames(2);
        Assert.Equal(new[] { "first", "added" }, fired);
    }

    [Fact]
    public void PastOrFiredEventsAreRefused()
    {
        Boot.Scene();
        EventScheduler scheduler = EventScheduler.Instance;
        // A delay in the past and a null callback both give a handle that is invalid from the
        // start.
        Assert.False(scheduler.AddEvent(TimeSpan.FromSeconds(-1), null, p => { }).IsValid());
        Assert.False(scheduler.AddEvent(TimeSpan.FromSeconds(1), null, null).IsValid());

        int calls = 0;
        EventScheduler.EventHandle handle = scheduler.AddEvent(TimeSpan.Zero, null, p => calls++);
        Boot.Frames(1);
        Assert.Equal(1, calls);
        Assert.False(handle.IsValid());
        Assert.Equal(TimeSpan.Zero, handle.TimeRemaining);
        // Cancelling a handle that has already fired must neither throw nor run its callback a
        // second time.
        handle.Cancel();
        Boot.Frames(1);
        Assert.Equal(1, calls);
    }
}
