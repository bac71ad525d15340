using UnityEngine;

/// <summary>
/// A piece of display text, kept as a prefab so every use of the same text shares one object.
/// </summary>
public class LocalizedText : MonoBehaviour
{
    public enum TranslateFlag
    {
        None,
    }

    public string Text;

    /// <summary>
    /// Null flags are the same as none.
    /// </summary>
    public string Translate(TranslateFlag? flags = null)
    {
        return Text;
    }
}
