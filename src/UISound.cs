/*
 * Pooled container for non-positional sounds. Play requests go to UISoundManager, and on
 * completion the container is freed to that manager unless DisableFreeOnComplete is set.
 */
using AssemblyCSharp;
using UnityEngine;
using Object = UnityEngine.Object;

public class UISound : SoundContainer
{
    public static UISound Play(Sound soundPrefab, SoundContainer.Flag flags)
    {
        UISoundManager soundManager = UISoundManager.Instance;
        return soundManager.Play(soundPrefab, flags);        
    }

    protected override void onAudioComplete()
    {
        base.onAudioComplete();

        if (!TestFlag(Flag.DisableFreeOnComplete))
        {
            UISoundManager soundManager = UISoundManager.Instance;
            soundManager.FreeSound(this);
        }
    }
}
