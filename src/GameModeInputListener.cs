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
    /// True when the command is a shared one and was acted on: Map toggles the dungeon's full map.
    /// </summary>
    protected bool processCommonCommands(Command.Id commandId, Player player)
    {
        switch (commandId)
        {
        case Command.Id.Map:
            DungeonUI dungeonUI = DungeonUI.Instance;
            if (dungeonUI == null)
            {
                return false;
            }
            dungeonUI.FullMapToggle();
            return true;
        }
        return false;
    }
}
