using UnityEngine;

/// <summary>
/// The game mode's input listener, pushed by its GameModeManager for as long as the mode is
/// played: it acts on the commands every mode shares. A mode with more to do derives from it.
/// </summary>
public class GameModeInputListener : MonoBehaviour, IInputListener
{
    /// <summary>
    /// Consumes the shared commands it acts on and leaves every other event unused.
    /// </summary>
    public virtual InputEvent.EventResult ProcessInputEvent(InputEvent inputEvent)
    {
        if (inputEvent.Action == InputEvent.EventAction.Command && processCommonCommands(inputEvent.Data[0].CommandId, inputEvent.Player))
        {
            return InputEvent.EventResult.Consumed;
        }
        return InputEvent.EventResult.Unused;
    }

    /// <summary>
    /// True when the command is a shared one and was acted on: Map toggles the dungeon's full map,
    /// or the town's world map;
    /// Inventory opens the dual window on the player's character panel, backpack and bag (the
    /// pages the UI and the player's inventories have); Spellbook opens the player's spellbook.
    /// </summary>
    protected bool processCommonCommands(Command.Id commandId, Player player)
    {
        switch (commandId)
        {
        case Command.Id.Map:
            DungeonUI dungeonUI = DungeonUI.Instance;
            WorldMap worldMap = WorldMap.Instance;
            if (dungeonUI != null)
            {
                dungeonUI.FullMapToggle();
            }
            else if (worldMap != null)
            {
                worldMap.MapToggle();
            }
            return dungeonUI != null || worldMap != null;
        case Command.Id.Inventory:
            DualWindowUI dualWindowUI = DualWindowUI.Instance;
            if (dualWindowUI == null || player == null)
            {
                return false;
            }
            DualWindowUI.Settings settings = new DualWindowUI.Settings();
            addPage(ref settings, DualWindowUI.PageId.AvatarUI, player, null);
            addPage(ref settings, DualWindowUI.PageId.BackpackUI, player, player.GetInventoryById(Inventory.Id.General1));
            addPage(ref settings, DualWindowUI.PageId.BagUI, player, player.GetInventoryById(Inventory.Id.General2));
            return dualWindowUI.Open(settings);
        case Command.Id.Spellbook:
            SpellbookUI spellbookUI = (GameLogicUI.Instance != null) ? GameLogicUI.Instance.SpellbookUI : null;
            if (spellbookUI == null || player == null)
            {
                return false;
            }
            spellbookUI.OpenSpellbook(player);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Offers the page when it has a panel and, for an inventory page, an inventory.
    /// </summary>
    private static void addPage(ref DualWindowUI.Settings settings, DualWindowUI.PageId pageId, Player player, Inventory inventory)
    {
        bool isInventoryPage = pageId != DualWindowUI.PageId.AvatarUI;
        if (DualWindowUI.Instance.GetPageById(pageId) != null && (!isInventoryPage || inventory != null))
        {
            settings.AddPage(pageId, player, inventory);
        }
    }
}
