/*
 * Pooled player for one sound instance. Configure picks a random clip from a Sound, applies its
 * volume and randomised pitch, starts it and, for non-looping clips, schedules completion after
 * the clip length. Completion comes from that event, from Stop, or from the end of a fade-out
 * tween. All three routes go through onAudioComplete, which cancels the event and tween, stops the
 * source and runs a one-shot callback. Subclasses extend onAudioComplete to return the container
 * to their pool.
 */
using System;
using System.Collections.Generic;
using AssemblyCSharp;
using UnityEngine;
using Object = UnityEngine.Object;

[RequireComponent (typeof (AudioSource))]
public class SoundContainer : MonoBehaviour
{
    [Flags]
    public enum Flag
    {
        None                    = 0,
        /// <summary>
        /// Keeps the container out of its pool on completion, so the caller keeps it after the
        /// sound finishes.
        /// </summary>
        DisableFreeOnComplete   = 1 << 0
    }

    private AudioSource m_audioSource = null;
    private Tween.IID m_volumeTweenId = Tween.IID.Invalid;
    /// <summary>
    /// End-of-clip event, set only for non-looping clips; looping clips play until Stop.
    /// </summary>
    private EventScheduler.EventHandle m_completeEvent;
    private Flag m_flags = 0;
    
    /// <summary>
    /// Built once in Awake and reused for every event and tween this container starts.
    /// </summary>
    private EventScheduler.EventCallback m_cleanupDelegate = null;
    private Tween.TweenCallback m_onVolumeUpdate = null;
    private Tween.TweenCallback m_onFadeOutComplete = null;

    // Complete sound generates a callback into the sound system
    public delegate void OnCompleteCallback();
    private OnCompleteCallback m_onCompleteCallback = null;

    /// <summary>
    /// True if any of the given bits is set.
    /// </summary>
    public bool TestFlag(Flag bits)
    {
        return (m_flags & bits) != 0;
    }

    public void SetFlag(Flag bits, bool value)
    {
        if (value)
            m_flags |= bits;
        else
            m_flags &= ~bits;
    }

    public override string ToString()
    {
        string clipName = "Unknown";
        if (m_audioSource != null && m_audioSource.clip != null)
        {
            clipName = m_audioSource.clip.ToString();
        }
        return string.Format("SoundContainer: Clip={0}", clipName);
    }

    public virtual void Awake()
    {
        m_cleanupDelegate = onTimeElapsed;
        m_onVolumeUpdate = onVolumeUpdate;
        m_onFadeOutComplete = onFadeOutComplete;
    }

    public virtual void OnReturningToPool()
    {
    }

    /// <summary>
    /// Each failure calls onAudioComplete and returns false, so the subclass frees the container
    /// and callers get null.
    /// </summary>
    public virtual bool Configure(Sound soundPrefab, SoundManager soundManager, Flag flags)
    {
        // Cleared first, so a failed play frees the container whatever the flags: its caller gets
        // null and could not free it.
        m_flags = Flag.None;
        if (m_audioSource == null)
        {
            // HACK HACK HACK
            // The sound object doesn't have an audio source, so it can't do anything. Find the first one in the prefab.
            m_audioSource = GetComponent<AudioSource>();
            if (m_audioSource == null)
            {
                Debug.LogError("Audio source required " + this);
                onAudioComplete();
                return false;
            }
        }

        if (soundPrefab == null)
        {
            Debug.LogError("No sound prefab provided for sound player");
            onAudioComplete();
            return false;
        }

        List<AudioClip> soundList = soundPrefab.AudioClips;
        if (soundList == null || soundList.Count == 0)
        {
            Debug.LogError("No sounds to play in sound group prefab " + soundPrefab);
            onAudioComplete();
            return false;
        }

        // Get a random sound from the group        
        int soundIndex = UnityEngine.Random.Range(0, soundList.Count);
        // Random.Range with ints excludes the maximum, so with 3 clips the index is 0, 1 or 2.
        AudioClip clip = soundList[soundIndex];
        if (clip == null)
        {
            Debug.LogError(string.Format("No audio clip present for sound {0} at index {1}", soundPrefab, soundIndex));
            onAudioComplete();
            return false;
        }

        // Configure and play the clip
        m_audioSource.clip = clip;
        m_audioSource.volume = soundPrefab.Volume;
        
        // Have to clamp pitch values or Android complains.
        float pitch = soundPrefab.Pitch + UnityEngine.Random.Range(-soundPrefab.PitchRange, soundPrefab.PitchRange);
        // For example, Pitch 2.95 with PitchRange 0.1 can reach 3.05, which is clamped to 3.
        m_audioSource.pitch = Mathf.Clamp(pitch, -3, 3);

        m_audioSource.loop = soundPrefab.Loop;
        
        if (soundPrefab.RandomizeStart)
        {
            m_audioSource.time = UnityEngine.Random.value * clip.length;            
        }
        else
        {
            m_audioSource.time = 0;
        }

        m_audioSource.Play();

        m_flags = flags;
        if (!m_audioSource.loop)
        {
            // A 2.5 s clip schedules onTimeElapsed 2.5 s from now, which completes the sound and
            // frees the container.
            m_completeEvent = EventScheduler.Instance.AddEvent(TimeSpan.FromSeconds(m_audioSource.clip.length),
                                                               null, m_cleanupDelegate, null, false);
        }

        // Lets canPlaySound cull further plays of the same prefab during this frame.
        soundManager.MarkPlayedThisFrame(soundPrefab);
        return true;
    }

    /// <summary>
    /// Cancels the scheduled end first. It then completes at once when there is no source, nothing
    /// playing or a zero fade time, and otherwise fades out and completes when the tween ends.
    /// </summary>
    public void Stop(float fadeOutTimeInSeconds = 0)
    {
        if (m_completeEvent.IsValid())
        {
            EventScheduler.Instance.RemoveEvent(ref m_completeEvent);
        }

        if (m_audioSource == null || m_audioSource.isPlaying == false || fadeOutTimeInSeconds == 0)
        {
            onAudioComplete();            
        }
        else
        {
            fadeOut(fadeOutTimeInSeconds);
        }
    }

    // Called both for looping and non-looping sounds
    private void onTimeElapsed(System.Object param = null)
    {
        // The event has fired, so its handle is cleared before onAudioComplete checks it.
        m_completeEvent.Clear();
        onAudioComplete();
    }

    /// <summary>
    /// Common end for every completion route; a second call finds the event, tween and callback
    /// already cleared.
    /// </summary>
    protected virtual void onAudioComplete()
    {
        // Should never be called 2x, but bullet-proof it
        if (m_completeEvent.IsValid())
        {
            Debug.LogError("Actor sound complete event should be cleaned up but is not " + this);
            EventScheduler.Instance.RemoveEvent(ref m_completeEvent);
        }

        if (m_volumeTweenId != Tween.IID.Invalid)
        {
            TweenManager.Instance.Kill(m_volumeTweenId);
            m_volumeTweenId = Tween.IID.Invalid;
        }

        // Stop the audio. Just in case we're clearing a group of these on unity destroy
        // which could happen if the sound is looping
        if (m_audioSource != null && m_audioSource.isPlaying)
        {
            m_audioSource.Stop();
        }

        if (m_onCompleteCallback != null)
        {
            // Cleared before the call so the callback fires at most once, even if it triggers
            // completion again.
            OnCompleteCallback callback = m_onCompleteCallback;
            m_onCompleteCallback = null;
            callback();
        }
    }

    /// <summary>
    /// Tweens volume from its present level to 0, and then onFadeOutComplete finishes the sound.
    /// </summary>
    private void fadeOut(float timeInSeconds)
    {
        // We're doing a fade, which should have killed the timer, kill it here just to be safe
        if (m_completeEvent.IsValid())
        {
            Debug.LogError("Expected no complete event for " + this);
            EventScheduler.Instance.RemoveEvent(ref m_completeEvent);
        }

        // A second Stop during a fade restarts the fade from the current volume.
        if (m_volumeTweenId != Tween.IID.Invalid)
        {
            TweenManager.Instance.Kill(m_volumeTweenId);
            m_volumeTweenId = Tween.IID.Invalid;
        }

        Tween.Settings settings = new Tween.Settings();
        settings.DurationInSeconds = timeInSeconds;
        settings.ValueStart = m_audioSource.volume;
        settings.ValueEnd = 0.0f;
        settings.OnUpdate = m_onVolumeUpdate;
        settings.OnComplete = m_onFadeOutComplete;

        m_volumeTweenId = TweenManager.Instance.StartTween(settings);
    }

    private void onVolumeUpdate(Tween tween, System.Object param)
    {
        if (m_audioSource != null)
        {
            m_audioSource.volume = tween.Value;
        }
    }

    private void onFadeOutComplete(Tween tween, System.Object param)
    {
        onAudioComplete();
    }

    public float GetPitch()
    {
        if (m_audioSource != null)
        {
            return m_audioSource.pitch;
        }

        return 0f;
    }

    /// <summary>
    /// Unlike in Configure, the value here is not clamped to -3..3.
    /// </summary>
    public void SetPitch(float pitch)
    {
        if (m_audioSource != null)
        {
            m_audioSource.pitch = pitch;
        }
    }

    /// <summary>
    /// Null clears the callback; a non-null one is refused while another is set.
    /// </summary>
    public void SetCompleteCallback(OnCompleteCallback callback)
    {
        // Your container had a callback, you're trying to set another one and overwrite it
        if (callback != null && m_onCompleteCallback != null)
        {
            Debug.LogErrorFormat("SoundContainer {0} already has complete callback {1}, ignoring {2}",
                                 this,
                                 m_onCompleteCallback,
                                 callback);
            return;
        }
        m_onCompleteCallback = callback;
    }
}
