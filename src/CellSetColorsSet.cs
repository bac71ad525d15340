/// <summary>
/// The colour sets a level or chain may choose from.
/// </summary>
public class CellSetColorsSet : AutoPrefabSet<CellSetColors>
{
}
