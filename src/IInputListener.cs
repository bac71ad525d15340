/// <summary>
/// Offered each input event while on InputManager's stack.
/// </summary>
public interface IInputListener
{
    InputEvent.EventResult ProcessInputEvent(InputEvent inputEvent);
}
