using System;
using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// A label that counts a time down to zero, showing what remains as a clock.
/// </summary>
public class SpriteTextTimer : SpriteTextEx
{
    private TimeSpan? m_remaining;

    /// <summary>
    /// Stops counting and empties the label.
    /// </summary>
    public void Clear()
    {
        m_remaining = null;
        Text = string.Empty;
    }

    /// <summary>
    /// Counts down from the time, frame by frame, stopping at zero; null clears the label.
    /// </summary>
    public void Countdown(TimeSpan? time)
    {
        if (time == null)
        {
            Clear();
            return;
        }
        m_remaining = time;
        Text = m_remaining.Value.ToClockDisplayString();
    }

    void Update()
    {
        if (m_remaining == null)
        {
            return;
        }
        TimeSpan remaining = m_remaining.Value - TimeSpan.FromSeconds(Time.deltaTime);
        m_remaining = (remaining > TimeSpan.Zero) ? remaining : TimeSpan.Zero;
        Text = m_remaining.Value.ToClockDisplayString();
    }
}
