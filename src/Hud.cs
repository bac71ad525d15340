using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// The heads-up display of the map in play. Its mode says what it shows: the minimap, placed
/// under MinimapParent, shows only in the normal mode; scrolls, the spellbook and cinematics hide
/// it.
/// </summary>
public class Hud : MonoBehaviour
{
    /// <summary>
    /// Default is another name for Normal: callers use both for the HUD's usual state.
    /// </summary>
    public enum Mode
    {
        Normal,
        Default = Normal,
        ScrollNotification,
        Spellbook,
        Hidden,
    }

    public Transform MinimapParent;
    public float FadeTimeInSeconds = 0.25f;

    /// <summary>
    /// Null when no map is in play.
    /// </summary>
    public static Hud Instance
    {
        get
        {
            GameLogicManager gameLogicManager = GameLogicManager.Instance;
            return (gameLogicManager != null) ? gameLogicManager.Hud : null;
        }
    }

    /// <summary>
    /// Shows what the mode shows and hides the rest: at once when immediate, else fading over
    /// FadeTimeInSeconds. The minimap is the fadable on each child of MinimapParent.
    /// </summary>
    public void SetMode(Mode mode, bool immediate)
    {
        bool show = mode == Mode.Normal;
        for (int i = 0; i < MinimapParent.childCount; i++)
        {
            IFadable fadable = MinimapParent.GetChild(i).GetComponent<IFadable>();
            if (fadable == null)
            {
                continue;
            }
            if (immediate)
            {
                FadableManager.Instance.Cancel(fadable);
                fadable.FadableSetAlpha(show ? 1f : 0f);
                continue;
            }
            FadableManager.FadeSettings settings = new FadableManager.FadeSettings();
            settings.FadeTime = System.TimeSpan.FromSeconds(FadeTimeInSeconds);
            if (show)
            {
                FadableManager.Instance.AlphaIn(fadable, settings);
            }
            else
            {
                FadableManager.Instance.AlphaOut(fadable, settings);
            }
        }
    }
}
