/*
 * Dungeon-mode UI. On initialisation it instances the minimap at the origin of the HUD's minimap
 * parent and the full map under this object, then exposes both. Instance is null when the current
 * mode UI is of another type.
 */
using AssemblyCSharp;
using UnityEngine;

public class DungeonUI : GameModeUI {
    public Minimap MinimapPrefab;
    public FullMap FullMapPrefab;
    public MovementCompass MovementCompass;
    public PackedSpriteEx MovementArrow;
    public Sound FlippySoundGroupPrefab;

    public override void InitializeGameModeUI() {
        base.InitializeGameModeUI();

        Minimap = AssemblyCSharp.PrefabSystem.InstanceSystem(MinimapPrefab, Hud.Instance.MinimapParent.gameObject, true);
        Minimap.transform.localPosition = Vector3.zero;
        FullMap = AssemblyCSharp.PrefabSystem.InstanceSystem(FullMapPrefab, gameObject, false);
    }

    public void FullMapToggle() {
        // Toggling does nothing until InitializeGameModeUI has created the full map.
        if( FullMap != null )
            FullMap.ParchmentToggle();
    }

    public Minimap Minimap {
        get; private set;
    }

    public FullMap FullMap {
        get; private set;
    }

    public static DungeonUI Instance {
        get {
            return GameModeManager.Instance.GameModeUI as DungeonUI;
        }
    }
}
