/*
 * Describes a sound as a group of clips with volume, pitch variation, looping and random-start
 * settings. Plays it either as a UI sound at the listener or as a world sound at a map cell's
 * position.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using AssemblyCSharp;

public class Sound : MonoBehaviour
{
   
    [Range(0, 1)]
    public float Volume = 1;
    [Range(-3, 3)]
    public float Pitch = 1;
    [Range(0, 3)]
    public float PitchRange = .1f;
    public bool RandomizeStart = false;
    public bool Loop = false;
    public List<AudioClip> AudioClips;

    /// <summary>
    /// -1 means never played; SoundManager compares this value with its frame counter to cull
    /// repeat plays.
    /// </summary>
    private int m_lastSoundFramePlayed = -1;

    public int LastSoundFramePlayed
    {
        get { return m_lastSoundFramePlayed; }
        set { m_lastSoundFramePlayed = value; }
    }

    /// <summary>
    /// With zero delay, plays immediately and returns the container. Otherwise schedules the play
    /// with this Sound as the event parameter and returns null, and the flags are not passed on.
    /// </summary>
    public SoundContainer Play(float delayInSeconds = 0, SoundContainer.Flag flags = 0)
    {
        if (delayInSeconds == 0)
        {
            return UISound.Play(this, flags);
        }

        if (flags != 0)
        {
            Debug.LogErrorFormat("Sound {0} to play with delay {1}, but flags {2} are not allowed for delayed sounds",
                                 this,
                                 delayInSeconds,
                                 flags);
        }
        EventScheduler.Instance.AddEvent(TimeSpan.FromSeconds(delayInSeconds), null, playDelayedUISound, this, false);
        return null;
    }

    private static void playDelayedUISound(System.Object param)
    {
        Sound soundPrefab = (Sound)param;
        UISound.Play(soundPrefab, 0);
    }

    /// <summary>
    /// Falls back to a UI sound for an invalid coordinate or when the current map is not a Map, and
    /// returns null for cells hidden in the hierarchy.
    /// </summary>
    public SoundContainer Play(MapCoord coord, SoundContainer.Flag flags = 0)
    {
        if (coord == MapCoord.Invalid)
        {
            return Play(0, flags);
        }

        MapBase mapBase = MapBase.Instance;
        Map map = mapBase as Map;
        if (map == null)
        {
            return Play(0, flags);
        }

        // Hide sounds on invisible map cells
        Cell cell = map.GetCell(coord);
        if (cell == null || !cell.gameObject.activeInHierarchy)
        {
            return null;
        }

        Vector3 worldPosition = map.MapToWorld(coord);
        return WorldSound.Play(this, worldPosition, flags);
    }
}
