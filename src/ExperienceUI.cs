using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// Shows the rank of its subject, kept up to date each frame.
/// </summary>
public class ExperienceUI : MonoBehaviour
{
    public SpriteTextEx TextRank;
    public LocalizedText LocRank;

    private Actor m_subject;

    /// <summary>
    /// Null clears the text.
    /// </summary>
    public void SetSubject(Actor subject)
    {
        m_subject = subject;
        Update();
    }

    void Update()
    {
        TextRank.Text = (m_subject != null) ? StringConstruction.Replace(StringConstruction.Token.Value, m_subject.Properties.GetInt(Property.Rank).ToIntDisplayString(), LocRank.Translate()) : string.Empty;
    }
}
