using System;
using AssemblyCSharp;
using Spine;
using UnityEngine;

/// <summary>
/// Plays its actor's animations on the skeleton beside it and tells the actor of their events: a
/// Spine event named after an Anim.Event when the track reaches it, then End and Complete when the
/// animation leaves the track. A loop leaves it when another animation replaces it; any other
/// animation once it has played through.
/// </summary>
public class SpineController : MonoBehaviour
{
    private const int kTrack = 0;

    /// <summary>
    /// Starts the animation named after the id at the start time, its speed scaled by the
    /// skeleton's time scale for it. A loop (see AnimationManager.AnimRestartsOnPlay) already
    /// playing keeps running. False when the skeleton has no such animation.
    /// </summary>
    public bool Play(Anim.Id animId, float startTime, float speed)
    {
        SkeletonAnimationEx skeleton = GetComponent<SkeletonAnimationEx>();
        string animName = animId.ToString();
        bool loop = !AnimationManager.AnimRestartsOnPlay(animId);
        TrackEntry current = skeleton.state.GetCurrent(kTrack);
        if (loop && current != null && current.Animation.Name == animName)
        {
            return true;
        }

        Spine.Animation animation = skeleton.state.Data.SkeletonData.FindAnimation(animName);
        if (animation == null)
        {
            Debug.LogError("Skeleton " + skeleton + " has no animation " + animName);
            return false;
        }

        TrackEntry entry = skeleton.state.SetAnimation(kTrack, animation, loop);
        entry.Time = startTime;
        SkeletonDataAssetEx data = skeleton.skeletonDataAsset as SkeletonDataAssetEx;
        entry.TimeScale = speed * (data != null ? data.GetTimeScale(animName) : 1f);
        return true;
    }

    /// <summary>
    /// Events whose names are no Anim.Event are not the actor's.
    /// </summary>
    public void OnAnimationEvent(TrackEntry entry, Spine.Event e)
    {
        Anim.Event animEvent;
        if (Enum.TryParse(e.Data.Name, out animEvent))
        {
            raise(entry, animEvent);
        }
    }

    public void OnAnimationComplete(TrackEntry entry)
    {
        if (!entry.Loop)
        {
            GetComponent<SkeletonAnimationEx>().state.ClearTrack(kTrack);
        }
    }

    public void OnAnimationEnd(TrackEntry entry)
    {
        raise(entry, Anim.Event.End);
        raise(entry, Anim.Event.Complete);
    }

    private void raise(TrackEntry entry, Anim.Event animEvent)
    {
        Anim.Id animId = (Anim.Id)Enum.Parse(typeof(Anim.Id), entry.Animation.Name);
        GetComponentInParent<Actor>().OnSkeletonAnimationEvent(animId, animEvent);
    }
}
