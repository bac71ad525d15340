/// <summary>
/// Restricts the UI kit's input to one object while it is InputManager's active controller.
/// </summary>
public interface IInputController
{
    IUIObject InputRestrictedToObject { get; }
}
