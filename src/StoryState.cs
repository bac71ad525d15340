using UnityEngine;

/// <summary>
/// A point the story reaches; content can wait for it to be activated. From it the story moves on
/// to NextState once the player has the next state's RankRequired.
/// </summary>
public class StoryState : AssemblyCSharp.ArchivePrefabComponent
{
    public StoryState NextState;

    /// <summary>
    /// The player's rank that takes the story here from the state before; 0 when a rank doesn't.
    /// </summary>
    public int RankRequired;
}
