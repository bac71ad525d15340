using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The tutorial of the game in play: the tips it holds and which of them the player has been
/// through.
/// </summary>
public class Tutorial : MonoBehaviour
{
    public enum Id
    {
        DungeonFollowerDeath,
    }

    /// <summary>
    /// Shown the first time a follower falls in a dungeon.
    /// </summary>
    public DialogPrototype DialogDungeonFollowerDeath;

    private HashSet<Id> m_completed = new HashSet<Id>();

    /// <summary>
    /// Null when the game was made without a tutorial.
    /// </summary>
    public static Tutorial Instance
    {
        get
        {
            Game game = Game.Instance;
            return (game != null) ? game.Tutorial : null;
        }
    }

    public bool HasCompleted(Id id)
    {
        return m_completed.Contains(id);
    }

    /// <summary>
    /// Marks the tip done, or, with completed false, to be done again.
    /// </summary>
    public void Complete(Id id, bool completed)
    {
        if (completed)
        {
            m_completed.Add(id);
        }
        else
        {
            m_completed.Remove(id);
        }
    }
}
