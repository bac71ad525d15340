using UnityEngine;

/// <summary>
/// A visual effect worn on a wardrobe slot, such as a weapon's glow; a wardrobe shows instances of
/// it.
/// </summary>
public class WardrobeEffect : MonoBehaviour
{
    /// <summary>
    /// Where on the wardrobe the effect is shown; None shows it at the wardrobe itself.
    /// </summary>
    public Wardrobe.Slot Slot;

    /// <summary>
    /// The tint the effect is shown with.
    /// </summary>
    public Color Color = Color.white;
}
