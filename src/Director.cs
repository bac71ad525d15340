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
    public UISoundManager UISoundManagerPrefab;
    public InputManager InputManagerPrefab;
    public FontManager FontManagerPrefab;
    public BugUI BugUIPrefab;
    public CinematicManager CinematicManagerPrefab;
    public GameOverUI GameOverUIPrefab;
    /// <summary>
    /// Holds the tooltips' icons.
    /// </summary>
    public TooltipManager TooltipManagerPrefab;
    /// <summary>
    /// MessageBox.Show makes a box from it for each message.
    /// </summary>
    public MessageBox MessageBoxPrefab;
    /// <summary>
    /// The boot scene's cameras.
    /// </summary>
    public CameraManager CameraManager;
    /// <summary>
    /// The colours every parchment scroll takes for its rolls and its paper.
    /// </summary>
    public Color ColorScrollRoll = Color.white;
    public Color ColorScrollPaper = Color.white;

    public static Director Instance { get; private set; }

    public PickerManager PickerManager { get; private set; }
    public LocalizationManager LocalizationManager { get; private set; }
    public EventScheduler EventScheduler { get; private set; }
    public AnalyticsManager AnalyticsManager { get; private set; }
    public MemoryManager MemoryManager { get; private set; }
    public TweenManager TweenManager { get; private set; }
    public FadableManager FadableManager { get; private set; }
    public TooltipManager TooltipManager { get; private set; }
    public GameObjectPools GameObjectPools { get; private set; }
    public PropertyKeyComponentManager PropertyKeyComponentManager { get; private set; }
    public UISoundManager UISoundManager { get; private set; }
    public InputManager InputManager { get; private set; }
    public FontManager FontManager { get; private set; }
    public BugUI BugUI { get; private set; }
    public CinematicManager CinematicManager { get; private set; }
    public GameOverUI GameOverUI { get; private set; }
    public NoticeManager NoticeManager { get; private set; }

    /// <summary>
    /// Built on the first frame, once every boot object has woken.
    /// </summary>
    public ArchiveComponentStore ComponentStore { get; private set; }

    void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject);
        PickerManager = PickerManager.Instantiate(transform, PickerManagerPrefab);
        LocalizationManager = PrefabSystem.InstanceSystem(LocalizationManagerPrefab, gameObject);
        EventScheduler = PrefabSystem.InstanceSystem(EventSchedulerPrefab, gameObject);
        AnalyticsManager = gameObject.AddComponent<AnalyticsManager>();
        MemoryManager = gameObject.AddComponent<MemoryManager>();
        TweenManager = gameObject.AddComponent<TweenManager>();
        FadableManager = gameObject.AddComponent<FadableManager>();
        TooltipManager = PrefabSystem.InstanceSystem(TooltipManagerPrefab, gameObject);
        GameObjectPools = gameObject.AddComponent<GameObjectPools>();
        PropertyKeyComponentManager = new PropertyKeyComponentManager();
        UISoundManager = PrefabSystem.InstanceSystem(UISoundManagerPrefab, gameObject);
        InputManager = PrefabSystem.InstanceSystem(InputManagerPrefab, gameObject);
        FontManager = PrefabSystem.InstanceSystem(FontManagerPrefab, gameObject);
        BugUI = PrefabSystem.InstanceSystem(BugUIPrefab, gameObject);
        CinematicManager = PrefabSystem.InstanceSystem(CinematicManagerPrefab, gameObject);
        GameOverUI = PrefabSystem.InstanceSystem(GameOverUIPrefab, gameObject);
        NoticeManager = gameObject.AddComponent<NoticeManager>();
    }

    /// <summary>
    /// The listener sounds are heard from: the first enabled one in the scene, or null.
    /// </summary>
    public AudioListener GetActiveAudioListener()
    {
        foreach (AudioListener listener in (AudioListener[])FindObjectsOfType(typeof(AudioListener)))
        {
            if (listener.enabled)
            {
                return listener;
            }
        }
        return null;
    }

    void Start()
    {
        ComponentStore = new ArchiveComponentStore();
    }
}
