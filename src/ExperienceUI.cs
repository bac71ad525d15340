using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// Shows the rank of its subject.
/// </summary>
public class ExperienceUI : MonoBehaviour
{
    public SpriteTextEx TextRank;
    public LocalizedText LocRank;

    /// <summary>
    /// Null clears the text.
    /// </summary>
    public void SetSubject(Actor subject)
    {
        TextRank.Text = (subject != null) ? StringConstruction.Replace(StringConstruction.Token.Value, subject.Properties.GetInt(Property.Rank).ToIntDisplayString(), LocRank.Translate()) : string.Empty;
    }
}
