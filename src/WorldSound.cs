/*
 * Pooled container for positioned sounds. Play goes through WorldSoundManager at a world position,
 * and on completion the container is freed to that manager unless DisableFreeOnComplete is set.
 */
using AssemblyCSharp;
using UnityEngine;
using Object = UnityEngine.Object;

public class WorldSound : SoundContainer
{
    public static WorldSound Play(Sound soundPrefab, Vector3 worldPosition, SoundContainer.Flag flags)
    {
        WorldSoundManager soundManager = WorldSoundManager.Instance;
        return soundManager.Play(soundPrefab, worldPosition, flags);
    }

    protected override void onAudioComplete()
    {
        base.onAudioComplete();

        if (!TestFlag(Flag.DisableFreeOnComplete))
        {
            WorldSoundManager soundManager = WorldSoundManager.Instance;
            soundManager.FreeSound(this);
        }
    }
}
