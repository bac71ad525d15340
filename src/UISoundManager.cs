/*
 * Creates UI sound containers from a pool and frees them back to it. Play culls a prefab already
 * played this frame and places the container under this manager at the active listener's position.
 * It returns the container only if Configure succeeded.
 */
using AssemblyCSharp;
using UnityEngine;
using Object = UnityEngine.Object;

public class UISoundManager : SoundManager
{
    public static UISoundManager Instance
    {
        get { return Director.Instance.UISoundManager; }
    }

    public UISound UISoundPrefab;

    public void Start()
    {
        Validate.Reference(this, UISoundPrefab, typeof(UISound));
    }

    public UISound Play(Sound soundPrefab, SoundContainer.Flag flags)
    {
        if (!canPlaySound(soundPrefab))
        {
            return null;
        }

        UISound sound = GameObjectPools.Instance.NewObject<UISound>(UISoundPrefab);
        sound.transform.parent = transform;

        // Set the position to the listener position
        AudioListener listener = Director.Instance.GetActiveAudioListener();
        sound.transform.position = listener.transform.position;
        if (sound.Configure(soundPrefab, this, flags))
        {
            return sound;
        }

        // A failed Configure has already freed the container through onAudioComplete, since its
        // flags were cleared first.
        return null;
    }

    public void FreeSound(UISound sound)
    {
        if (sound != null)
        {
            GameObjectPools.Instance.FreeObject(sound, true);
        }
    }
}
