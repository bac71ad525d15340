using UnityEngine;

/// <summary>
/// One guest slot of the inn: a follower of the roster, marked when the follower is the player's
/// next recruit, told in the log. With no follower the slot is hidden.
/// </summary>
public class GuestUI : MonoBehaviour
{
    public SpriteTextEx TextName;
    public GameObject NextRecruitMark;

    public Follower Follower { get; private set; }

    public void SetSubject(Follower follower, bool isNextRecruit)
    {
        Follower = follower;
        gameObject.SetActive(follower != null);
        TextName.Text = (follower != null) ? follower.TranslateDisplayName() : string.Empty;
        NextRecruitMark.SetActive(follower != null && isNextRecruit);
        if (follower != null)
        {
            Debug.Log("Guest " + TextName.Text + (isNextRecruit ? ", the next recruit" : string.Empty));
        }
    }
}
