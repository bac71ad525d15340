// Stands in for the engine's boot scene and the prefab assets it reaches: builds them in code, as GameObjects with components and field values.
using UnityEngine;

public static class BootScene
{
    /// <summary>
    /// Builds the prefabs under an inactive holder, so they stay assets until the game instantiates
    /// them, then the boot objects, whose Awake runs once their fields are set.
    /// </summary>
    public static void Build()
    {
        Transform prefabs = new GameObject("Prefabs").transform;
        prefabs.gameObject.SetActive(false);

        AppServices appServices = NewObject<AppServices>("AppServices", null);
        appServices.gameObject.SetActive(true);

        Director director = NewObject<Director>("Director", null);
        director.PickerManagerPrefab = NewObject<PickerManager>("PickerManager", prefabs);
        director.EventSchedulerPrefab = NewObject<EventScheduler>("EventScheduler", prefabs);
        director.LocalizationManagerPrefab = NewObject<LocalizationManager>("LocalizationManager", prefabs);
        director.LocalizationManagerPrefab.TimerFormatMS = NewText("TimerFormatMS", prefabs, "{Minutes}:{Seconds}");
        director.LocalizationManagerPrefab.TimerFormatHMS = NewText("TimerFormatHMS", prefabs, "{Hours}:{Minutes}:{Seconds}");
        director.gameObject.SetActive(true);

        Game game = NewObject<Game>("Game", null);
        game.gameObject.SetActive(true);
    }

    /// <summary>
    /// A GameObject holding one T: under parent when given, else a root left inactive for the
    /// caller to fill and activate.
    /// </summary>
    static T NewObject<T>(string name, Transform parent) where T : Component
    {
        GameObject gameObject = new GameObject(name);
        if (parent != null)
        {
            gameObject.transform.SetParent(parent, false);
        }
        else
        {
            gameObject.SetActive(false);
        }
        return gameObject.AddComponent<T>();
    }

    static LocalizedText NewText(string name, Transform parent, string text)
    {
        LocalizedText localizedText = NewObject<LocalizedText>(name, parent);
        localizedText.Text = text;
        return localizedText;
    }
}
