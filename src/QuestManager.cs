using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// Keeps the game's quests.
/// </summary>
public class QuestManager : MonoBehaviour
{
    private ListPool m_listPool = new ListPool();

    /// <summary>
    /// Null when no game exists.
    /// </summary>
    public static QuestManager Instance
    {
        get
        {
            Game game = Game.Instance;
            return (game != null) ? game.QuestManager : null;
        }
    }

    public ListPool ListPool { get { return m_listPool; } }
}
