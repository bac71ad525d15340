using UnityEngine;

/// <summary>
/// One piece of player input, as InputManager offers it to its listeners.
/// </summary>
public class InputEvent
{
    public enum EventResult
    {
        Consumed,
        Unused,
    }

    public enum EventAction
    {
        None,
        Command,
        Press,
        Drag,
        Release,
        Tap,
        ReleaseOff,
        PinchBegin,
        PinchMoved,
        PinchEnd,
    }

    /// <summary>
    /// What a command event carries; the command is in the first entry.
    /// </summary>
    public struct Datum
    {
        public Command.Id CommandId;
    }

    public static InputEvent Invalid = new InputEvent();

    public EventAction Action;
    public Datum[] Data = new Datum[1];
    /// <summary>
    /// Pixels from the bottom-left corner of the screen.
    /// </summary>
    public Vector3 ScreenPosition;
    /// <summary>
    /// Wheel turn this frame: positive away from the user.
    /// </summary>
    public float MouseWheel;
    /// <summary>
    /// How far a pinch has closed since it began, -1..1: positive as the fingers come together.
    /// </summary>
    public float PinchAmount;
    public Player Player;
    public MapBase MapBase;
    public Camera WorldCamera;
}
