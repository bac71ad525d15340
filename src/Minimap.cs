using System.Collections.Generic;
using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// The HUD's small map of the level in play. Each frame it keeps a marker for every actor of the
/// map whose prefab names one and which stands on a revealed cell: added when the actor shows,
/// moved with it, removed when it goes. The markers are centred on player one and fade out
/// towards the window's edge.
/// </summary>
public class Minimap : MonoBehaviour, IPrefabSystem, IFadable
{
    /// <summary>
    /// The child the markers are placed in. It moves so that player one's cell is at the centre.
    /// </summary>
    public MinimapMarkerCollection Markers;

    /// <summary>
    /// Local units from one cell to the next.
    /// </summary>
    public float CellSize = 1f;

    /// <summary>
    /// Markers up to this local distance from the centre show fully; beyond it they fade out over
    /// FadeDistance.
    /// </summary>
    public float Radius = 8f;
    public float FadeDistance = 2f;

    private Dictionary<Actor, MinimapMarker> m_markers = new Dictionary<Actor, MinimapMarker>();
    private List<Actor> m_gone = new List<Actor>();

    public void OnSystemCreated()
    {
        Validate.Reference(this, Markers);
        Markers.Initialize(this);
    }

    /// <summary>
    /// The cell's place among the markers, at depth zero, south down as the map draws its cells.
    /// </summary>
    public Vector3 CellToLocal(Cell cell)
    {
        return new Vector3(cell.Coord.X * CellSize, -cell.Coord.Y * CellSize, 0f);
    }

    /// <summary>
    /// 1 within Radius of the centre, 0 from Radius + FadeDistance on, in between on the way.
    /// </summary>
    public float EdgeAlpha(Vector3 positionInWindow)
    {
        float distance = new Vector2(positionInWindow.x, positionInWindow.y).magnitude;
        return Mathf.Clamp(1f - (distance - Radius) / FadeDistance, 0f, 1f);
    }

    public void FadableSetAlpha(float alpha)
    {
        Markers.FadableSetAlpha(alpha);
    }

    public float FadableGetAlpha()
    {
        return Markers.FadableGetAlpha();
    }

    void LateUpdate()
    {
        foreach (KeyValuePair<Actor, MinimapMarker> entry in m_markers)
        {
            if (!isShown(entry.Key))
            {
                m_gone.Add(entry.Key);
            }
        }
        foreach (Actor actor in m_gone)
        {
            Markers.RemoveMarker(m_markers[actor]);
            m_markers.Remove(actor);
        }
        m_gone.Clear();

        MapBase map = MapBase.Instance;
        if (map != null)
        {
            foreach (Actor actor in map.Actors)
            {
                if (actor.MinimapMarkerPrefab != null && !m_markers.ContainsKey(actor) && isShown(actor))
                {
                    MinimapMarker marker = Markers.AddMarker(actor.MinimapMarkerPrefab, actor.Cell, actor);
                    if (marker != null)
                    {
                        m_markers.Add(actor, marker);
                    }
                }
            }
        }
        Markers.UpdateMarkers();

        Player player = Player.GetPlayer(Player.Index.One);
        if (player != null && player.IsInWorld())
        {
            Vector3 centred = -CellToLocal(player.Cell);
            centred.z = Markers.transform.localPosition.z;
            Markers.transform.localPosition = centred;
        }
        Markers.UpdateMarkerAlphas();
    }

    private static bool isShown(Actor actor)
    {
        return actor != null && actor.IsInWorld() && actor.Cell.IsRevealingOrRevealed;
    }
}
