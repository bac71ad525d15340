using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The gem of an area's story goal: the goal is the story states it lists, its progress the share
/// of them reached. Its glyph shows once the goal is complete (Area.SyncProgress).
/// </summary>
public class StoryProgress : MonoBehaviour
{
    public LocalizedText LocQuestCompleted;
    public PackedSpriteEx Glyph;
    public List<StoryState> GoalStates = new List<StoryState>();

    /// <summary>
    /// 0 to 1; 0 for a goal with no states.
    /// </summary>
    public float CalculateProgressValue()
    {
        if (GoalStates.Count == 0)
        {
            return 0f;
        }
        int reached = 0;
        foreach (StoryState state in GoalStates)
        {
            if (Storyline.Instance.IsStateActivated(state))
            {
                reached++;
            }
        }
        return (float)reached / GoalStates.Count;
    }
}
