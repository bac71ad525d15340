/// <summary>
/// Something that plays a town cinematic when TownManager's queue reaches it. It reports Running
/// when it has begun, and then calls TownManager.CompleteTownCinematic once it is over.
/// </summary>
public interface ITownCinematic
{
    TownCinematic.State BeginCinematic(TownCinematic.Id cinematicId);
}
