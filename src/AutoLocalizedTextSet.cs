/// <summary>
/// A set of texts to choose from.
/// </summary>
public class AutoLocalizedTextSet : AutoPrefabSet<LocalizedText>
{
}
