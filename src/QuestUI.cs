using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// The quest panel of the town's depot.
/// </summary>
public class QuestUI : MonoBehaviour
{
    /// <summary>
    /// The depot's quest panel, or null outside the town.
    /// </summary>
    public static QuestUI Instance { get; private set; }

    /// <summary>
    /// Makes the depot's quest panel, hidden, under the map's UI.
    /// </summary>
    public static QuestUI InstanceDepotQuestUI(QuestUI prefab)
    {
        Instance = PrefabSystem.InstanceSystem(prefab, GameLogicUI.Instance.gameObject);
        Instance.gameObject.SetActive(false);
        return Instance;
    }
}
