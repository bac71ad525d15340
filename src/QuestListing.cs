using UnityEngine;

/// <summary>
/// One quest in a list: its name and what it is about.
/// </summary>
public class QuestListing : MonoBehaviour
{
    public SpriteTextEx TextName;

    public Quest Quest { get; private set; }

    /// <summary>
    /// Null empties the listing.
    /// </summary>
    public void SetListingData(Quest quest)
    {
        Quest = quest;
        if (quest == null)
        {
            TextName.Text = string.Empty;
            return;
        }
        string name = (quest.Prototype != null && quest.Prototype.DisplayName != null) ? quest.Prototype.DisplayName.Translate() : string.Empty;
        string target = quest.GetTargetName();
        TextName.Text = (target != null) ? (name + " " + target).Trim() : name;
    }
}
