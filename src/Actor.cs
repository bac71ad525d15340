using UnityEngine;

/// <summary>
/// Anything that stands on a map or in an inventory: the player, enemies, items.
/// </summary>
public class Actor : MonoBehaviour
{
    /// <summary>
    /// Identifies one actor for the whole game. Invalid (0) stands for none.
    /// </summary>
    public enum IID
    {
        Invalid = 0,
    }

    public IID Id { get; private set; }
}
