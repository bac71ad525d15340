using System.Collections.Generic;
using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// Keeps the game's quests.
/// </summary>
public class QuestManager : MonoBehaviour
{
    public List<QuestPrototype> AllQuestPrototypes = new List<QuestPrototype>();

    /// <summary>
    /// The names followers are given, by gender; pets have names of their own.
    /// </summary>
    public AutoSavedLocalizedTextSet AllFollowerMaleNames;
    public AutoSavedLocalizedTextSet AllFollowerFemaleNames;
    public AutoSavedLocalizedTextSet AllFollowerPetNames;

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
