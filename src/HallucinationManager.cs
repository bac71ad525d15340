using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Makes and keeps the hallucinations: actors with the Hallucination status, which only those
/// who hallucinate can see.
/// </summary>
public class HallucinationManager : MonoBehaviour
{
    private List<Actor> m_hallucinations = new List<Actor>();

    public static HallucinationManager Instance
    {
        get
        {
            Game game = Game.Instance;
            return (game != null) ? game.HallucinationManager : null;
        }
    }

    /// <summary>
    /// Stands a hallucination of each monster kind of the hallucinator's map on an open cell in
    /// sight within two cells of it, and tells of each.
    /// </summary>
    public void CreateHallucinations(Actor hallucinator)
    {
        Map map = hallucinator.Map;
        foreach (Actor prefab in map.GeneratorPopulatedEnemyPrefabs)
        {
            Cell cell = map.FindCellAround(hallucinator.Coord, 2, Map.FindCellFlag.IsOpen | Map.FindCellFlag.ClearLOSToCenter, Map.FindCellBias.None);
            if (cell != null)
            {
                Actor actor = map.CreateActorAtCoord(new ActorSpec(prefab), cell.Coord);
                actor.SetStatus(Actor.Status.Hallucination, true);
                Debug.Log(actor.TranslateDisplayName() + " hallucination appears at " + actor.Coord);
            }
        }
    }

    /// <summary>
    /// Destroys every hallucination on the current map.
    /// </summary>
    public void DestroyHallucinations()
    {
        MapBase map = MapBase.Instance;
        if (map == null)
        {
            return;
        }
        m_hallucinations.Clear();
        m_hallucinations.AddRange(map.Actors);
        foreach (Actor actor in m_hallucinations)
        {
            if (actor != null && actor.IsHallucination())
            {
                actor.Destroy();
            }
        }
        m_hallucinations.Clear();
    }
}
