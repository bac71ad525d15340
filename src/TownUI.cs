/*
 * Builds the town screen's UI panels as children of this object when it starts, and exposes them
 * for other code to reach.
 */
using AssemblyCSharp;
using UnityEngine;

public class TownUI : GameModeUI
{
  public BuildableUI BuildableUIPrefab;
  public QuestUI QuestUIPrefab;
  public DialogUI DialogUIPrefab;
  public ItemAdvancementUI ItemAdvancementUIPrefab;
  public VaultUI VaultUIPrefab;
  public WorldMap WorldMapPrefab;
  public TravelUI TravelUIPrefab;
  public InnUI InnUIPrefab;

  public BuildableUI BuildableUI { get; private set; }
  public DialogUI DialogUI { get; private set; }
  public ItemAdvancementUI ItemAdvancementUI { get; private set; }
  public VaultUI VaultUI { get; private set; }
  public WorldMap WorldMap { get; private set; }
  public TravelUI TravelUI { get; private set; }
  public InnUI InnUI {get; private set; }

  /// <summary>
  /// Resolves through the active GameModeManager; gives null when there is no manager or when its
  /// UI is not a TownUI.
  /// </summary>
  public static TownUI Instance
  {
    get
    {
      GameModeManager gameModeManager = GameModeManager.Instance;
      return (gameModeManager == null) ? null : gameModeManager.GameModeUI as TownUI;
    }
  }

  /// <summary>
  /// Each panel prefab is instanced under this object and stored; the quest UI goes through its own
  /// depot method and is not kept here.
  /// </summary>
  public void Start()
  {
    BuildableUI = PrefabSystem.InstanceSystem(BuildableUIPrefab, gameObject);
    QuestUI.InstanceDepotQuestUI(QuestUIPrefab);
    DialogUI = PrefabSystem.InstanceSystem(DialogUIPrefab, gameObject);
    ItemAdvancementUI = PrefabSystem.InstanceSystem(ItemAdvancementUIPrefab, gameObject);
    VaultUI = PrefabSystem.InstanceSystem(VaultUIPrefab, gameObject);
    WorldMap = PrefabSystem.InstanceSystem(WorldMapPrefab, gameObject);
    TravelUI = PrefabSystem.InstanceSystem(TravelUIPrefab, gameObject);
    InnUI = PrefabSystem.InstanceSystem(InnUIPrefab, gameObject);
  }
}
