/*
 * Plays one looping music clip through the required AudioSource and changes clips by fading its
 * volume with TweenManager tweens. Play stores a request as the next clip and fades the current
 * clip out. When that fade completes, stopCurrentAndProcessNext swaps the clips, starts the new
 * one silent at its chosen time and fades it in. The clip and playback time in effect at each swap
 * are kept as the last clip, so Mute(false) can resume it. Only one fade tween is tracked at a
 * time, and starting a fade kills the previous one and replaces its completion callback.
 */
using UnityEngine;
using System;
using AssemblyCSharp;

[RequireComponent (typeof(AudioSource))]
public class MusicManager : MonoBehaviour
{
 
    /// <summary>
    /// Default fade duration, used whenever a caller passes InvalidClipTime as the transition time.
    /// </summary>
    public float TransitionTimeInSeconds = 0;

    /// <summary>
    /// Sentinel of -1 that means "use TransitionTimeInSeconds" for durations and "no explicit start
    /// time" for clip positions.
    /// </summary>
    private const float InvalidClipTime = -1;

    private AudioSource m_audioSource = null;

    private AudioClip m_currentAudioClipPrefab = null;
    /// <summary>
    /// Pending request, consumed by stopCurrentAndProcessNext after the fade-out; a null here means
    /// stop without starting anything.
    /// </summary>
    private AudioClip m_nextAudioClipPrefab = null;
    private MusicPosition m_nextAudioClipPosition = MusicPosition.Start;
    private float m_nextAudioClipTime = InvalidClipTime;
    /// <summary>
    /// Resolved to a real duration in Play, so the fade-in in stopCurrentAndProcessNext never sees
    /// the -1 sentinel.
    /// </summary>
    private float m_nextTransitionTime = 0f;

    /// <summary>
    /// Set at each swap and when music is disabled; Mute(false) reads it to resume playback.
    /// </summary>
    private AudioClip m_lastAudioClipPrefab = null;
    private float m_lastAudioClipTime = 0.0f;

    public AudioClip LastAudioClipPrefab
    {
        get { return m_lastAudioClipPrefab; }
    }

    public float LastAudioClipTime 
    {
        get { return m_lastAudioClipTime; }
    }

    // If there is a tween id, we've either faded in or out already
    private Tween.IID m_fadeTweenId = Tween.IID.Invalid; 
    /// <summary>
    /// IsStopping needs both a live tween and Out here; this is None whenever no fade runs.
    /// </summary>
    private Transition m_currentTransition = Transition.None;
    private Tween.TweenCallback m_onVolumeUpdate = null;
    private Tween.TweenCallback m_onVolumeComplete = null;
    /// <summary>
    /// Runs once when the current fade completes. Because fade replaces it, a fade-out that is
    /// superseded by a fade-in never swaps clips.
    /// </summary>
    private FadeCallback m_fadeCompleteCallback = null;

    public enum MusicPosition
    {
        Invalid,
        Start,
        Randomized,
        ExplicitTime
    }

    public static MusicManager Instance
    {
        get { return AudioManager.Instance.MusicManager; }
    }

    /// <summary>
    /// The one-argument Instantiate call resolves to Unity's Object.Instantiate and clones the
    /// prefab. This overload then parents the clone under the audio manager and binds the tween
    /// callbacks that every fade uses.
    /// </summary>
    public static MusicManager Instantiate(AudioManager audioManager, MusicManager prefab)
    {
        MusicManager instance = MusicManager.Instantiate(prefab);
        if (instance != null)
        {
            instance.transform.parent = audioManager.transform;
            instance.gameObject.name = "Music Manager Singleton";
            instance.m_onVolumeUpdate = new Tween.TweenCallback(instance.onVolumeUpdate);
            instance.m_onVolumeComplete = new Tween.TweenCallback(instance.onVolumeComplete);
        }

        return instance;
    }

    private void Awake()
    {
        m_audioSource = GetComponent<AudioSource>();
    }

	public bool IsPlaying()
    {
        if (m_audioSource != null)
        {
            return m_audioSource.isPlaying;
        }

        return false;
    }

    /// <summary>
    /// Unmuting replays the last clip from its saved time with a zero-length transition. Muting
    /// stops with a zero-length fade, and the swap that follows saves the clip and its time for the
    /// next unmute.
    /// </summary>
    public void Mute(bool mute)
    {
        if (mute == false)
        {
            if (m_lastAudioClipPrefab != null)
            Play(MusicPosition.ExplicitTime, m_lastAudioClipPrefab, 0, m_lastAudioClipTime);
        }
        else
        {
            Stop(0);
        }
    }
	
    public bool IsStopping()
    {
        if (m_fadeTweenId != Tween.IID.Invalid && m_currentTransition == Transition.Out)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Requests a null clip, so Play fades the current clip out and the swap stops playback without
    /// starting anything.
    /// </summary>
    public void Stop(float transitionTimeInSeconds = InvalidClipTime)
    {
        Play(MusicPosition.Invalid, null, transitionTimeInSeconds);
    }

    public void Play(MusicPosition position, AudioClip audioClipPrefab, float transitionTimeInSeconds = InvalidClipTime, float explicitStartTime = InvalidClipTime)
    {
        // If music is disabled and no other music is playing, don't play
        if (AppSettings.Instance.MusicEnabled == false && IsPlaying() == false)
        {
            // Music is off and nothing is playing, so the request is only remembered as the last
            // clip, with its start time resolved now, for a later unmute.
            m_lastAudioClipPrefab = audioClipPrefab;
            m_lastAudioClipTime = InvalidClipTime;
            if (audioClipPrefab != null)
            {
                // For example, Randomized on a 120 s clip with Random.value 0.25 stores 30 s.
                m_lastAudioClipTime = selectMusicStartTime(position, explicitStartTime, audioClipPrefab.length);
            }
            return;
        }

        // If current clip is different, request it and fade out the current clip
        if (m_currentAudioClipPrefab != audioClipPrefab || (m_fadeTweenId != Tween.IID.Invalid && m_nextAudioClipPrefab != audioClipPrefab))
        {
            // Reached when the requested clip differs from the current one, or when a fade is
            // running and a different clip (possibly null from Stop) is pending; the new request
            // replaces the pending one.
            m_nextAudioClipPrefab = audioClipPrefab;
            m_nextAudioClipPosition = position;
            m_nextAudioClipTime = explicitStartTime;
            m_nextTransitionTime = transitionTimeInSeconds != InvalidClipTime ? transitionTimeInSeconds : TransitionTimeInSeconds;

            // Stop the current clip - this will trigger starting the next one
            if (m_currentAudioClipPrefab != null)
            {
                // fade kills any running fade first, so the swap runs only when this fade-out
                // completes.
                fade(Transition.Out, transitionTimeInSeconds, stopCurrentAndProcessNext);
            }
            else
            {
                stopCurrentAndProcessNext();
            }
            
        }
        else if (m_currentAudioClipPrefab != null)
        {
            // The clip hasn't changed, we just need to fade in
            m_nextAudioClipPrefab = null;
            // The same clip was requested again, so any pending swap is dropped and the volume
            // fades back to full, which also reverses a fade-out in progress.
            m_nextAudioClipPosition = MusicPosition.Invalid;
            m_nextAudioClipTime = InvalidClipTime;
            fade(Transition.In, transitionTimeInSeconds);
        }
        
    }

    private delegate void FadeCallback();
    /// <summary>
    /// Tweens volume from its present level to 1 for In or 0 for Out. For example, a fade-out
    /// stopped at 0.4 and replaced by In ramps from 0.4 to 1 over the full duration.
    /// </summary>
    private void fade(Transition transition, float transitionTimeInSeconds, FadeCallback callback = null)
    {
        // If we're already tweening to a volume, kill the tween.
        if (m_fadeTweenId != Tween.IID.Invalid)
        {
            TweenManager.Instance.Kill(ref m_fadeTweenId);
            m_currentTransition = Transition.None;
        }

        m_fadeCompleteCallback = callback; // May be null
        m_currentTransition = transition;
        
        Tween.Settings settings = new Tween.Settings();
        settings.ValueStart = m_audioSource.volume;
        settings.ValueEnd = transition == Transition.In ? 1.0f : 0.0f;
        settings.DurationInSeconds = transitionTimeInSeconds == InvalidClipTime ? TransitionTimeInSeconds : transitionTimeInSeconds;
        settings.OnUpdate = m_onVolumeUpdate;
        settings.OnComplete = m_onVolumeComplete;

        m_fadeTweenId = TweenManager.Instance.StartTween(settings);
    }

    private void onVolumeUpdate(Tween tween, System.Object param)
    {
        if (m_audioSource != null)
        {
            m_audioSource.volume = tween.Value;
        }
    }

    /// <summary>
    /// Clears the fade state before running the callback, because the callback may start a new
    /// tween whose state must survive.
    /// </summary>
    private void onVolumeComplete(Tween tween, System.Object param)
    {
        m_fadeTweenId = Tween.IID.Invalid;
        m_currentTransition = Transition.None;

        // Call back if necessary if we need to fade out.
        if (m_fadeCompleteCallback != null)
        {
            // Copied and cleared before the call, so a callback that starts another fade with its
            // own callback keeps that callback.
            FadeCallback callback = m_fadeCompleteCallback;
            m_fadeCompleteCallback = null;
            callback();
        }
    }

    private float selectMusicStartTime(MusicPosition position, float explicitStartTime, float clipLength)
    {
        switch (position)
        {
            case MusicPosition.Randomized:
                return UnityEngine.Random.value * clipLength;
            case MusicPosition.ExplicitTime:
                // Out-of-range and sentinel times fall back to 0: for example, 95 s on a 90 s clip
                // gives 0, and so does -1.
                if (explicitStartTime >= 0 && explicitStartTime < clipLength)
                {
                    return explicitStartTime;
                }
                else
                {
                    return 0.0f;
                }
            case MusicPosition.Start:
            default:
                return 0.0f;
        }
    }

    private void stopCurrentAndProcessNext()
    {
        // The fade-out that called this has finished, so its id is dropped; the consistency check
        // below relies on that.
        m_fadeTweenId = Tween.IID.Invalid;

        // Perform a stop
        m_currentTransition = Transition.None;

        // Save off the last clip so we can restore it
        m_lastAudioClipPrefab = m_currentAudioClipPrefab;
        // Read before the source is stopped and given a new clip, so the resume point is the old
        // clip's position.
        m_lastAudioClipTime = m_audioSource.time;
        
        // If we have a next audio clip, start playback, otherwise we're done.
        m_currentAudioClipPrefab = m_nextAudioClipPrefab;
        m_nextAudioClipPrefab = null;

        m_audioSource.Stop();

        // now play the next one (if necessary)
        if (m_currentAudioClipPrefab != null)
        {
            m_audioSource.clip = m_currentAudioClipPrefab;
            // Starts silent so the fade-in below ramps from 0 to 1 over m_nextTransitionTime.
            m_audioSource.volume = 0;
            m_audioSource.time = selectMusicStartTime(m_nextAudioClipPosition, m_nextAudioClipTime, m_audioSource.clip.length);
            m_audioSource.loop = true;
            m_audioSource.Play();
            
            // Just in case?
            if (m_fadeTweenId != Tween.IID.Invalid)
            {
                Debug.LogErrorFormat("Expected no music fade tween in progress, killing");
                TweenManager.Instance.Kill(ref m_fadeTweenId);
            }

            m_currentTransition = Transition.In;
            Tween.Settings settings = new Tween.Settings();
            settings.ValueStart = m_audioSource.volume;
            settings.ValueEnd = 1.0f;
            settings.DurationInSeconds = m_nextTransitionTime;
            settings.OnUpdate = m_onVolumeUpdate;
            settings.OnComplete = m_onVolumeComplete;
    
            m_fadeTweenId = TweenManager.Instance.StartTween(settings);
        }

        m_nextAudioClipPosition = MusicPosition.Invalid;
        m_nextAudioClipTime = InvalidClipTime;
    }

    /// <summary>
    /// Overrides what Mute(false) will resume without touching current playback.
    /// </summary>
    public void SwitchLastAudioClip(AudioClip lastAudioClipPrefab, float lastAudioClipTime = 0.0f)
    {
        m_lastAudioClipPrefab = lastAudioClipPrefab;
        m_lastAudioClipTime = lastAudioClipTime;
    }

    private enum Transition
    {
        None,
        In,
        Out
    }
	
}
