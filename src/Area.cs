using UnityEngine;

/// <summary>
/// A part of the town. Its buildings show once it is unlocked, by an area key or when the story
/// reaches its state; its gem tells how far its story goal has come.
/// </summary>
public class Area : MonoBehaviour
{
    public int Id;
    public bool StartsUnlocked;
    /// <summary>
    /// The story state that unlocks it; null when only a key does.
    /// </summary>
    public StoryState UnlockAtStoryState;
    public Transform Buildings;
    public StoryProgress StoryProgress;

    public bool IsUnlocked { get; private set; }

    void Awake()
    {
        IsUnlocked = StartsUnlocked;
        Buildings.gameObject.SetActive(IsUnlocked);
    }

    /// <summary>
    /// Shows its buildings, which join the map; with announce it is told and its sound plays.
    /// Unlocking an unlocked area does nothing.
    /// </summary>
    public void Unlock(bool announce = true)
    {
        if (IsUnlocked)
        {
            return;
        }
        IsUnlocked = true;
        Buildings.gameObject.SetActive(true);
        MapBase.Instance.AddSceneActors(Buildings);
        if (!announce)
        {
            return;
        }
        Debug.Log("Area " + name + " unlocked");
        TownManager town = TownManager.Instance;
        if (town != null && town.SoundAreaUnlocked != null)
        {
            town.SoundAreaUnlocked.Play();
        }
    }

    /// <summary>
    /// Brings the area up to the story: unlocked, untold, if the story reached its state, and with
    /// includeGlyph its gem's glyph shown when its goal is complete.
    /// </summary>
    public void SyncProgress(Player player, bool includeGlyph)
    {
        if (UnlockAtStoryState != null && Storyline.Instance.IsStateActivated(UnlockAtStoryState))
        {
            Unlock(false);
        }
        if (StoryProgress != null && includeGlyph)
        {
            StoryProgress.Glyph.gameObject.SetActive(StoryProgress.CalculateProgressValue() >= 1f);
        }
    }

    /// <summary>
    /// The story has just reached the state: the area unlocks if it waits for it.
    /// </summary>
    public void OnStorylineAdvance(Player player, StoryState storyStatePrefab)
    {
        if (storyStatePrefab == UnlockAtStoryState)
        {
            Unlock();
        }
    }
}
