/// <summary>
/// A set of saved texts to choose from, such as the names followers can be given.
/// </summary>
public class AutoSavedLocalizedTextSet : AutoPrefabSet<SavedLocalizedText>
{
}
