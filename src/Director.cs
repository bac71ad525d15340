using UnityEngine;
using AssemblyCSharp;

/// <summary>
/// The app's root object: it owns the systems that live for the whole run, whatever game is in play.
/// </summary>
public class Director : MonoBehaviour
{
    public PickerManager PickerManagerPrefab;
    public LocalizationManager LocalizationManagerPrefab;
    public EventScheduler EventSchedulerPrefab;

    public static Director Instance { get; private set; }

    public PickerManager PickerManager { get; private set; }
    public LocalizationManager LocalizationManager { get; private set; }
    public EventScheduler EventScheduler { get; private set; }
    public AnalyticsManager AnalyticsManager { get; private set; }
    public MemoryManager MemoryManager { get; private set; }
    public TweenManager TweenManager { get; private set; }
    public FadableManager FadableManager { get; private set; }

    /// <summary>
    /// Built on the first frame, once every boot object has woken.
    /// </summary>
    public ArchiveComponentStore ComponentStore { get; private set; }

    void Awake()
    {
        Instance = this;
        PickerManager = PickerManager.Instantiate(transform, PickerManagerPrefab);
        LocalizationManager = PrefabSystem.InstanceSystem(LocalizationManagerPrefab, gameObject);
        EventScheduler = PrefabSystem.InstanceSystem(EventSchedulerPrefab, gameObject);
        AnalyticsManager = gameObject.AddComponent<AnalyticsManager>();
        MemoryManager = gameObject.AddComponent<MemoryManager>();
        TweenManager = gameObject.AddComponent<TweenManager>();
        FadableManager = gameObject.AddComponent<FadableManager>();
    }

    void Start()
    {
        ComponentStore = new ArchiveComponentStore();
    }
}
