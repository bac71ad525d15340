using UnityEngine;

/// <summary>
/// Shows notices. Headless a notice is its logged text.
/// </summary>
public class NoticeManager : MonoBehaviour
{
    public static NoticeManager Instance
    {
        get { return Director.Instance.NoticeManager; }
    }

    public void CreateNotice(Notice.Settings settings)
    {
        Debug.Log(settings.Text);
    }
}
