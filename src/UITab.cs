using UnityEngine;

/// <summary>
/// A tab of the DualWindowUI: pressed (its button invokes OnPress), it runs its callback when it
/// has one, else it turns the window to its page.
/// </summary>
public class UITab : MonoBehaviour
{
    public DualWindowUI.PageId PageId;
    public PackedSpriteEx Image;

    /// <summary>
    /// Set while the window is open, for a tab that opens something other than a page.
    /// </summary>
    public DualWindowTabStrip.TabCallback Callback;

    public Bounds WorldBounds()
    {
        return Image.DrawableWorldBounds();
    }

    public void OnPress()
    {
        DualWindowUI.Instance.PressTab(PageId);
    }
}
