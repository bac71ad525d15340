/// <summary>
/// A door in a room's wall ring. A cell records its door as a Direction.
/// </summary>
public class Door
{
    /// <summary>
    /// Which side the door opens to and on which side its hinge sits. Two cells side by side, one
    /// hinged left and one hinged right, make a double door.
    /// </summary>
    public enum Direction
    {
        None,
        OpenToLeftHingeRight,
        OpenToLeftHingeLeft,
        OpenToRightHingeLeft,
        OpenToRightHingeRight,
    }
}
