using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// How far the story of the game in play has come: the story states activated so far. The town
/// hears of each state as it is reached.
/// </summary>
public class Storyline : MonoBehaviour
{
    private List<StoryState> m_activatedStates = new List<StoryState>();

    public static Storyline Instance
    {
        get { return Game.Instance.Storyline; }
    }

    /// <summary>
    /// Saves or loads the states the story has reached, in the order it reached them.
    /// </summary>
    public bool Transfer(AssemblyCSharp.Archive archive)
    {
        return archive.TransferPrefabReferences(m_activatedStates);
    }

    public bool IsStateActivated(StoryState state)
    {
        return m_activatedStates.Contains(state);
    }

    /// <summary>
    /// Whether the dialog belongs to the story: it is offered once the story reaches a state.
    /// </summary>
    public bool IsStateDialog(DialogPrototype dialogPrototype)
    {
        return dialogPrototype != null && dialogPrototype.AvailableAtStoryState != null;
    }

    /// <summary>
    /// Activates the state at once, whatever comes before it.
    /// </summary>
    public void DebugAdvanceDirectlyToState(StoryState storyStatePrefab, Player player)
    {
        activate(storyStatePrefab, player);
    }

    /// <summary>
    /// The story moves on from each state reached to its next state when that one waits for a rank
    /// the player now has, and on from there.
    /// </summary>
    public void OnPlayerRankGained(Player player)
    {
        for (int i = 0; i < m_activatedStates.Count; i++)
        {
            StoryState next = m_activatedStates[i].NextState;
            if (next != null && next.RankRequired > 0 && player.GetRank() >= next.RankRequired)
            {
                activate(next, player);
            }
        }
    }

    private void activate(StoryState state, Player player)
    {
        if (state == null || IsStateActivated(state))
        {
            return;
        }
        m_activatedStates.Add(state);
        Debug.Log("The story reached " + state.name);
        TownManager town = TownManager.Instance;
        if (town != null)
        {
            town.OnStorylineAdvance(player, state);
        }
    }
}
