using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the hallucinations: actors with the Hallucination status, which only those who
/// hallucinate can see.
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
