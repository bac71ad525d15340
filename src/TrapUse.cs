/// <summary>
/// The use of a trap. A trap the player's side has found is detected; followers keep off it.
/// </summary>
public class TrapUse : Usable
{
    public bool IsDetected { get; set; }
}
