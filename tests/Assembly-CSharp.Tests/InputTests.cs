/*
 * Feeds simulated taps, key presses, drags, wheel scrolls and a scripted pinch into the input
 * manager after booting a fresh scene. Listeners are pushed onto a stack, and an event passes down
 * from the top listener until one consumes it. Disabling input stops delivery to every listener,
 * though a pending wait still fires. Frames are stepped after each injected input, before the test
 * reads what the listeners saw.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class InputTests
{
    [Fact]
    public void EventsGoDownTheListenerStackUntilConsumed()
    {
        Boot.Scene();
        InputManager input = InputManager.Instance;
        var bottom = new TestListener();
        var top = new TestListener();
        input.PushListener(bottom);
        input.PushListener(top);

        Boot.Tap();
        // A tap arrives as a Press followed by a Tap.
        Assert.Equal(new[] { InputEvent.EventAction.Press, InputEvent.EventAction.Tap }, top.Seen);
        // top has not consumed yet, so bottom saw the same sequence.
        Assert.Equal(top.Seen, bottom.Seen);

        // Once top consumes, the Escape command (Close) stops at top and never reaches bottom.
        top.Consume = true;
        Boot.Key(KeyCode.Escape, 1);
        Assert.Equal(new[] { Command.Id.Close }, top.Commands);
        Assert.Empty(bottom.Commands);

        input.PopListener(top);
        // A second press 50 pixels away while still held counts as a Drag. bottom.Seen already
        // holds the earlier tap's two events, so GetRange(2, 3) picks out the three new ones.
        Input.Press(new Vector2(10, 10));
        Boot.Frames(1);
        Input.Press(new Vector2(60, 10));
        Boot.Frames(1);
        Input.Release(new Vector2(60, 10));
        Boot.Frames(1);
        Assert.Equal(new[] { InputEvent.EventAction.Press, InputEvent.EventAction.Drag, InputEvent.EventAction.Release }, bottom.Seen.GetRange(2, 3));
    }

    [Fact]
    public void DisabledInputReachesNoListenerButAWaitStillGetsIt()
    {
        Boot.Scene();
        InputManager input = InputManager.Instance;
        var listener = new TestListener();
        input.PushListener(listener);

        // Two disables and one enable leave input still off, so disables nest and each needs its
        // own enable.
        input.Enable(false);
        input.Enable(false);
        input.Enable(true);
        Boot.Tap();
        Assert.Empty(listener.Seen);

        object waited = null;
        // A wait with the Release trigger still gets the tap while input is off, and it receives
        // "next" as its parameter.
        input.WaitForAnyInput((inputEvent, param) => waited = param, "next", InputManager.WaitTrigger.Release);
        Boot.Tap();
        Assert.Equal("next", waited);
        Assert.Empty(listener.Seen);

        // This second enable balances the second disable, so the tap's Press and Tap now reach the
        // listener.
        input.Enable(true);
        Boot.Tap();
        Assert.Equal(2, listener.Seen.Count);
    }

    [Fact]
    public void TheWheelEasesTheCameraWithinItsLimitsAndAPinchSetsIt()
    {
        Boot.Scene();
        Camera camera = CameraManager.Instance.MainCamera;
        camera.orthographicSize = 5f;

        // One wheel notch moves the target size from 5 to 4. After five frames the size is partway
        // there; after twenty it has reached 4.
        Input.Scroll(1f);
        Boot.Frames(5);
        Assert.InRange(camera.orthographicSize, 4.01f, 4.99f);
        Boot.Frames(15);
        Assert.Equal(4f, camera.orthographicSize, 3);

        // Three more notches would aim at 1, but the size settles at 3, a lower limit.
        for (int i = 0; i < 3; i++)
        {
            Input.Scroll(1f);
            Boot.Frames(1);
        }
        Boot.Frames(20);
        Assert.Equal(3f, camera.orthographicSize, 3);

        PlayerLoop.Reset();
        // Program.Run reads commands from the reader and returns 0. The camera is read again
        // afterwards instead of reusing the earlier reference, and the pinch leaves its size at
        // 7.5, halfway from 5 to 10.
        Assert.Equal(0, Program.Run(new string[0], new StringReader("pinch 400 200\n")));
        camera = CameraManager.Instance.MainCamera;
        Assert.Equal(5f + (10f - 5f) * 0.5f, camera.orthographicSize, 3);
    }
}
