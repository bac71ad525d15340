using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What the town asks of its map: the actors placed in its scene, what is under a point of the
/// screen, the part of the scene the camera may look at, and the travel gate.
/// </summary>
public partial class MapBase
{
    /// <summary>
    /// The part of the scene the camera may look at.
    /// </summary>
    public Bounds SceneWorldBounds;

    /// <summary>
    /// The map's actors, as they are when asked: actors that join or leave meanwhile don't upset it.
    /// </summary>
    public IEnumerable<Actor> EnumerateActors()
    {
        return Actors.ToArray();
    }

    /// <summary>
    /// The travel gate among the map's shown actors; null when there is none.
    /// </summary>
    public TravelGate TownTravelGate
    {
        get
        {
            foreach (Actor actor in Actors)
            {
                TravelGate gate = actor.GetComponent<TravelGate>();
                if (gate != null && actor.gameObject.activeInHierarchy)
                {
                    return gate;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// The shown actor, other than the player, whose screen bounds, as the main camera sees them,
    /// hold the point; the nearest the camera when several do, null when none does.
    /// </summary>
    public Actor FindActorUnderPoint(Vector3 screenPosition, Player player)
    {
        Camera camera = CameraManager.Instance.MainCamera;
        Actor found = null;
        float nearest = float.MaxValue;
        foreach (Actor actor in Actors)
        {
            if (actor == player || !actor.gameObject.activeInHierarchy)
            {
                continue;
            }
            Bounds bounds = actor.ScreenBounds(camera);
            if (bounds.Contains(new Vector3(screenPosition.x, screenPosition.y, bounds.center.z)) && bounds.center.z < nearest)
            {
                found = actor;
                nearest = bounds.center.z;
            }
        }
        return found;
    }

    /// <summary>
    /// The awake actors the scene placed under root that are on no map and in no inventory join
    /// this map where they stand in the scene, on no cell.
    /// </summary>
    public void AddSceneActors(Transform root)
    {
        foreach (Actor actor in root.GetComponentsInChildren<Actor>())
        {
            if (actor.Map == null && !actor.InventoryLocation.IsValid())
            {
                actor.JoinSceneMap(this);
            }
        }
    }
}
