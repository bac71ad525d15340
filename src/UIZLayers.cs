/// <summary>
/// World depths of the UI's layers. The UI camera looks along +z, so a smaller z is drawn in
/// front.
/// </summary>
public static class UIZLayers
{
    /// <summary>
    /// In front of the HUD (z 0) and behind the feedback form (z -10), so a form opened over a
    /// scroll shows.
    /// </summary>
    public const float Parchment = -5f;

    /// <summary>
    /// In front of a scroll and behind the feedback form.
    /// </summary>
    public const float StackSplitUI = -7f;
}
