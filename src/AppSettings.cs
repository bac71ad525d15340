using UnityEngine;

/// <summary>
/// The user's settings for the app, kept across games.
/// </summary>
public class AppSettings
{
    /// <summary>
    /// A reward for backing the game's making that content may be kept for; None for content open
    /// to all. No reward is held here.
    /// </summary>
    public enum BackerFlag
    {
        None,
    }

    private bool m_hd;
    private DeviceSettings m_deviceSettings = new DeviceSettings();

    public static AppSettings Instance
    {
        get { return AppServices.Instance.Settings; }
    }

    /// <summary>
    /// Set once any save game failed its data check; saves carry it from then on.
    /// </summary>
    public bool IsHD { get { return m_hd; } }

    public DeviceSettings DeviceSettings { get { return m_deviceSettings; } }

    /// <summary>
    /// Whether tutorial tips and reminders are shown.
    /// </summary>
    public bool TutorialTooltips = true;

    /// <summary>
    /// Whether music plays; off, a request to play only sets where it would resume.
    /// </summary>
    public bool MusicEnabled = true;

    public void SetHD(string reason)
    {
        Debug.Log("HD set: " + reason);
        m_hd = true;
    }

    /// <summary>
    /// The contact last entered in the feedback form, offered again the next time it opens.
    /// </summary>
    public string FeedbackName { get; private set; }
    public string FeedbackEmail { get; private set; }

    public void SetFeedbackContact(string name, string email)
    {
        FeedbackName = name;
        FeedbackEmail = email;
    }
}
