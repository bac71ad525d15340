/// <summary>
/// The dungeon's full map, on a parchment scroll that the Map command opens and closes.
/// </summary>
public class FullMap : Parchment
{
    /// <summary>
    /// Map closes the open scroll as Close does; every event is still consumed.
    /// </summary>
    public override InputEvent.EventResult ProcessInputEvent(InputEvent inputEvent)
    {
        if (inputEvent.Action == InputEvent.EventAction.Command && inputEvent.Data[0].CommandId == Command.Id.Map)
        {
            ParchmentClose();
            return InputEvent.EventResult.Consumed;
        }
        return base.ProcessInputEvent(inputEvent);
    }
}
