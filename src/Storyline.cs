using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// How far the story of the game in play has come: the story states activated so far.
/// </summary>
public class Storyline : MonoBehaviour
{
    private List<StoryState> m_activatedStates = new List<StoryState>();

    public static Storyline Instance
    {
        get { return Game.Instance.Storyline; }
    }

    public bool IsStateActivated(StoryState state)
    {
        return m_activatedStates.Contains(state);
    }
}
