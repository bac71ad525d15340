/// <summary>
/// An item that can be worn or wielded.
/// </summary>
public class Equipment : Item
{
    /// <summary>
    /// How far this piece's values stray from the norm; 1 for the norm.
    /// </summary>
    public float Variance = 1f;
}
