using UnityEngine;

/// <summary>
/// Plays sound groups as pooled WorldSound objects parented under this manager, one object per
/// call.
/// </summary>
public class WorldSoundManager : SoundManager, AssemblyCSharp.IPrefabSystem
{
    /// <summary>
    /// Prefab for world sound object.
    /// </summary>
    public Actor				ActorSoundPrefab;

    /// <summary>
    /// Prefab for world sound object.
    /// </summary>
    public WorldSound			WorldSoundPrefab;

	public static WorldSoundManager Instance						{ get { return GameLogicManager.Instance.WorldSoundManager; } }
	public virtual void OnSystemCreated()							{}

    /// <summary>
    /// Create a sound at a position in the world.
    /// </summary>
    /// <param name="soundGroupPrefab">Prefab sound effect with validators.</param>
    /// <param name="worldPosition">World position.</param>
    public WorldSound Play(Sound soundGroupPrefab, Vector3 worldPosition, SoundContainer.Flag flags)
    {
        // Returns null before taking anything from the pool when the validators reject this sound
        // group, so callers must accept a null result.
        if (!canPlaySound(soundGroupPrefab))
        {
            return null;
        }

        WorldSound sound = GameObjectPools.Instance.NewObject<WorldSound>(WorldSoundPrefab);
        sound.transform.parent = transform;
        sound.transform.position = worldPosition;
		
        bool isConfigured = sound.Configure(soundGroupPrefab, this, flags);

        if (isConfigured)
        {
            return sound;
        }
        else
        {
            // Configuration failed - no sound even tho sound checkers thought this was okay.
            return null;
        }
    }

    public void FreeSound(WorldSound sound)
    {
		// Null is ignored, so a null result from Play can be passed straight back here.
		if(sound != null)
		{
        	GameObjectPools.Instance.FreeObject<WorldSound>(sound, true);
		}
    }
}
