using AssemblyCSharp;

/// <summary>
/// A piece of display text that a save can refer to by its prefab key, such as the name picked for
/// a follower.
/// </summary>
public class SavedLocalizedText : ArchivePrefabComponent
{
    public string Text;

    public string Translate(LocalizedText.TranslateFlag flags = LocalizedText.TranslateFlag.None)
    {
        return Text;
    }
}
