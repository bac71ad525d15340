using UnityEngine;

/// <summary>
/// The user's settings for the app, kept across games.
/// </summary>
public class AppSettings
{
    private bool m_hd;

    public static AppSettings Instance
    {
        get { return AppServices.Instance.Settings; }
    }

    /// <summary>
    /// Set once any save game failed its data check; saves carry it from then on.
    /// </summary>
    public bool IsHD { get { return m_hd; } }

    public void SetHD(string reason)
    {
        Debug.Log("HD set: " + reason);
        m_hd = true;
    }
}
