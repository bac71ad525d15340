using UnityEngine;

/// <summary>
/// The inventory prototypes the game gives actors when it needs them.
/// </summary>
public class InventoryManager : MonoBehaviour
{
    /// <summary>
    /// The inventory that holds the effects shown on an actor, such as its shield orbs.
    /// </summary>
    public InventoryPrototype EffectnventoryPrototype;

    /// <summary>
    /// Null when the game was made without one.
    /// </summary>
    public static InventoryManager Instance
    {
        get
        {
            Game game = Game.Instance;
            return (game != null) ? game.InventoryManager : null;
        }
    }
}
