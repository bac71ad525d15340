/// <summary>
/// Settings shared by the prefab sets the editor collects.
/// </summary>
public static class PrefabSet
{
    /// <summary>
    /// How the editor orders a collected set.
    /// </summary>
    public enum SortMethod
    {
        PrefabName,
    }
}
