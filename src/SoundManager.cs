using AssemblyCSharp;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Counts its own Update calls as frames. A second play of the same prefab within one frame is
/// refused.
/// </summary>
public class SoundManager : MonoBehaviour
{
    private int m_soundFrame = 0;

    public void Update()
    {
        // A never-played prefab holds frame -1, so it is never taken as played this frame.
        m_soundFrame++;
    }

    public void MarkPlayedThisFrame(Sound soundPrefab)
    {
        if (soundPrefab != null)
        {
            soundPrefab.LastSoundFramePlayed = m_soundFrame;
        }
    }

    private bool wasPlayedThisFrame(Sound soundPrefab)
    {
        if (soundPrefab != null)
        {
            return (soundPrefab.LastSoundFramePlayed == m_soundFrame);
        }

        return false;
    }

    protected bool canPlaySound(Sound soundPrefab)
    {
        // No danger of a null prefab here, but we shouldn't play it right?
        if (soundPrefab == null)
        {
            return false;
        }

        // If we've played this sound this frame without stopping, cull it.
        // This is a better solution than a duplicate nosie filter on the sound, since it never 
        // gets into that sound manager's list of active sounds
        if (wasPlayedThisFrame(soundPrefab))
        {
            return false;
        }

        return true;
    }
}
