using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// One mark on the minimap: a sprite standing for an actor at its cell. Interactive marks can be
/// hidden and shown again as a group.
/// </summary>
public class MinimapMarker : MonoBehaviour
{
    public PackedSpriteEx Sprite;

    /// <summary>
    /// Local depth among the markers: smaller is drawn in front.
    /// </summary>
    public float Depth;
    public bool Interactive;
    public float ShowTimeInSeconds = 0.25f;

    private Actor m_actor;
    private float m_interactiveAlpha = 1f;
    private Tween.IID m_interactiveTweenId;

    public void Initialize(Actor actor)
    {
        m_actor = actor;
    }

    /// <summary>
    /// Puts the marker under the minimap's markers at the cell's place, at its depth.
    /// </summary>
    public void SetLocation(Cell cell, Minimap minimap)
    {
        transform.SetParent(minimap.Markers.transform, false);
        Vector3 position = minimap.CellToLocal(cell);
        position.z = Depth;
        transform.localPosition = position;
    }

    /// <summary>
    /// Follows the actor to the cell it stands on now.
    /// </summary>
    public void UpdateScreenPosition(Minimap minimap)
    {
        if (m_actor != null && m_actor.IsInWorld())
        {
            SetLocation(m_actor.Cell, minimap);
        }
    }

    /// <summary>
    /// The markers' alpha, lowered towards the window's edge: the marker's place in the window is
    /// the markers' local position plus its own.
    /// </summary>
    public void UpdateAlpha(Minimap minimap, Vector3 collectionLocalPos, float alpha)
    {
        Sprite.FadableSetAlpha(alpha * m_interactiveAlpha * minimap.EdgeAlpha(collectionLocalPos + transform.localPosition));
    }

    /// <summary>
    /// Shows or hides an interactive marker, over ShowTimeInSeconds with transitions, else at
    /// once; other markers stay as they are. It takes effect with the next UpdateAlpha.
    /// </summary>
    public void ShowInteractive(bool show, bool doTransitions)
    {
        if (!Interactive)
        {
            return;
        }
        TweenManager.Instance.Kill(ref m_interactiveTweenId);
        float alpha = show ? 1f : 0f;
        if (!doTransitions)
        {
            m_interactiveAlpha = alpha;
            return;
        }
        Tween.Settings settings = new Tween.Settings();
        settings.ValueStart = m_interactiveAlpha;
        settings.ValueEnd = alpha;
        settings.DurationInSeconds = ShowTimeInSeconds;
        settings.OnUpdate = onInteractiveAlphaUpdate;
        m_interactiveTweenId = TweenManager.Instance.StartTween(settings);
    }

    private void onInteractiveAlphaUpdate(Tween tween, object unused)
    {
        m_interactiveAlpha = tween.Value;
    }
}
