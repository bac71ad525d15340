/*
 * Game-mode manager for dungeon play. It creates the pickup manager when the mode initialises, may
 * show a feedback reminder when play first begins on a map, places the world camera and logs
 * gateway positions when play begins, and queues a one-time heal tip for a player whose health is
 * low. Instance resolves through GameLogicManager, so it is null when no game logic manager exists
 * or when the active mode manager is of another type.
 */
using AssemblyCSharp;
using UnityEngine;

public class DungeonManager : GameModeManager {
    public PickupManager PickupManagerPrefab;

    public PickupManager PickupManager {
        get; private set;
    }

    public static DungeonManager Instance {
        get {
            GameLogicManager gameLogicManager = GameLogicManager.Instance;
            if( gameLogicManager != null )
                return gameLogicManager.GameModeManager as DungeonManager;
            return null;
        }
    }

    public LocalizedText LocAlphaWelcome;

    public override void InitializeGameMode() {
        base.InitializeGameMode();

        PickupManager = AssemblyCSharp.PrefabSystem.InstanceSystem(PickupManagerPrefab, gameObject, true);
    }

    public override void OnBeginFirstPlay(MapBase map, Player player) {
        base.OnBeginFirstPlay(map, player);

        AppServices appServices = AppServices.Instance;
        // All four conditions must hold: the reminder is enabled, the chain count is a multiple of
        // FeedbackReminderEveryDungeonCount (with 3, counts 0, 3, 6 and so on), the map is the
        // first level of its chain, and tutorial tooltips are on.
        if( appServices.FeedbackReminderEnabled )
            if( GameStats.Instance.DungeonLevelChainsEntered % appServices.FeedbackReminderEveryDungeonCount == 0 )
                if( map.Level.LevelChainIndex == 0 )
                    if( AppSettings.Instance.TutorialTooltips )
                        BugUI.ShowFeedbackReminder();
    }

    /// <summary>
    /// The world camera is centred on the player at CameraZoom and the gateways' cells are told;
    /// a dead player skips the rest of play setup and gets the death dialog instead.
    /// </summary>
    public override void OnBeginPlay(MapBase map, Player player) {
        base.OnBeginPlay(map, player);

        // The world camera starts centred on the player.
        PlaceWorldCamera(player.Trans.position.x, player.Trans.position.y);

        // Where the gateways stand, to find them by.
        foreach( Actor actor in map.Actors )
            if( actor.Usable is Gateway )
                Debug.Log(actor.ParentPrefab.name + " at " + actor.Coord);

        // This check comes after the camera placement and gateway logging, so those steps still
        // run for a dead player.
        if( player.TestStatus(Actor.Status.Dead) ) {
            player.ShowDeathDialog();
            return;
        }
    }

    /// <summary>
    /// The tip is considered only while DungeonHeal is uncompleted and health is at or below 10% of
    /// the maximum, e.g. 9 of 100 qualifies but 11 of 100 returns early.
    /// </summary>
    public void TryHealTutorial(Player player) {

        Tutorial tutorial = Tutorial.Instance;
        if( tutorial.HasCompleted(Tutorial.Id.DungeonHeal) )
            return;

        float health = player.Properties.GetFloat(Property.Health);
        float healthMax = player.Properties.GetFloat(Property.HealthMax);
        if( health / healthMax > 0.1f )
            return;

        Inventory shortcutInventory = player.Inventories.GetInventoryById(Inventory.Id.Shortcut);
        // Shortcuts that are not active in the hierarchy are skipped, so only those can anchor the
        // tip.
        foreach( Actor shortcut in shortcutInventory.EnumerateActors() ) { // Normal, not ActiveOnly
            if( shortcut.gameObject.activeInHierarchy == false )
                continue;

            Consumable consumable = shortcut.GetComponent<Consumable>();
            if( consumable != null )
                if( consumable.HealFully ) {
                    // This check stops the tip from being queued again on every low-health call
                    // while an earlier one is still pending.
                    if( tutorial.IsTaskCurrentOrQueued(Tutorial.Id.DungeonHeal) == false ) {

                        TutorialMessage.MessageSettings settings = new TutorialMessage.MessageSettings();
                        settings.Text = tutorial.MessageDungeonHeal;
                        // The tip is placed at the screen point of the shortcut's position as seen
                        // by the UI camera.
                        settings.ScreenPosition = CameraManager.Instance.UICamera.WorldToScreenPoint(shortcut.Trans.position);
                        settings.NonBlocking = true;

                        tutorial.QueueMessage(Tutorial.Id.DungeonHeal, settings, TutorialTask.Flag.ManualComplete);
                    }

                    // Don't overclog the tutorial queue with this tip
                    break;
                }
        }
    }
}
