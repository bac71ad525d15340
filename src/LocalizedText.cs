using UnityEngine;

/// <summary>
/// A piece of display text, kept as a prefab so every use of the same text shares one object.
/// </summary>
public class LocalizedText : MonoBehaviour
{
    public enum TranslateFlag
    {
        None,
        /// <summary>
        /// The {ClickVerb} token becomes the verb for pressing with the pointer.
        /// </summary>
        ClickVerb,
    }

    private const string kClickVerb = "click";

    public string Text;

    /// <summary>
    /// Null flags are the same as none.
    /// </summary>
    public string Translate(TranslateFlag? flags = null)
    {
        return (flags == TranslateFlag.ClickVerb) ? Text.Replace("{ClickVerb}", kClickVerb) : Text;
    }
}
