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

    /// <summary>
    /// One of a destination's difficulty marks on the world map.
    /// </summary>
    public PackedSpriteEx DifficultyIconPrefab;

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

    /// <summary>
    /// Whether reading the dialog gives a quest; questPrototype is that quest's, else null.
    /// </summary>
    public bool IsDialogQuestGiver(DialogPrototype dialogPrototype, out QuestPrototype questPrototype)
    {
        foreach (QuestPrototype prototype in AllQuestPrototypes)
        {
            if (prototype != null && prototype.GiverDialog == dialogPrototype)
            {
                questPrototype = prototype;
                return true;
            }
        }
        questPrototype = null;
        return false;
    }
}
