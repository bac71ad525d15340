using System;
using UnityEngine;

/// <summary>
/// A portal actor that skills spawn on the map. OpenClose opens it at the next LateUpdate and
/// closes it again after the open sustain time, calling back at each.
/// </summary>
public class Portal : Actor
{
    public delegate void Callback(Portal portal, object userParam);

    public class OpenCloseSettings
    {
        public TimeSpan OpenSustainTime;
        public Callback OnOpened;
        public Callback OnClosed;
        /// <summary>
        /// Plays the portal's OpenSoundLoop while it is open.
        /// </summary>
        public bool OpenSoundLoopEnabled;
    }

    public AudioSource OpenSoundLoop;

    private OpenCloseSettings m_settings;

    public Actor Actor { get { return this; } }

    /// <summary>
    /// The callbacks come from the event scheduler, after this call has returned, and only while
    /// the portal is not destroyed.
    /// </summary>
    public void OpenClose(OpenCloseSettings settings)
    {
        m_settings = settings;
        EventScheduler.Instance.AddEvent(TimeSpan.Zero, this, open);
    }

    private void open(object param)
    {
        if (m_settings.OpenSoundLoopEnabled && OpenSoundLoop != null)
        {
            OpenSoundLoop.Play();
        }
        if (m_settings.OnOpened != null)
        {
            m_settings.OnOpened(this, null);
        }
        EventScheduler.Instance.AddEvent(m_settings.OpenSustainTime, this, close);
    }

    private void close(object param)
    {
        if (OpenSoundLoop != null)
        {
            OpenSoundLoop.Stop();
        }
        if (m_settings.OnClosed != null)
        {
            m_settings.OnClosed(this, null);
        }
    }
}
