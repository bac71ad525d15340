using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// What the town asks of an actor: its building, where it is on screen, its interact mark, its
/// portrait.
/// </summary>
public partial class Actor
{
    [System.Flags]
    public enum AcquireSpellOption
    {
        None = 0,
        /// <summary>
        /// The spell's rank may be above the actor's.
        /// </summary>
        IgnoreRequirements = 1 << 0,
        /// <summary>
        /// No spell point is spent.
        /// </summary>
        IgnoreSpellpoints = 1 << 1,
    }

    private InteractIndicator m_interactIndicator;

    /// <summary>
    /// Null for an actor that is not a town building.
    /// </summary>
    public Buildable Buildable { get { return GetComponent<Buildable>(); } }

    /// <summary>
    /// An actor the scene placed joins the map where it stands, under its parent in the scene,
    /// taking its initial values as a created actor does.
    /// </summary>
    internal void JoinSceneMap(MapBase map)
    {
        if (InitialProperties != null)
        {
            Properties.AddPrototypeValues(InitialProperties, Random);
        }
        setMap(map);
    }

    /// <summary>
    /// The screen rectangle the actor's world bounds cover, as the camera sees it; z is the depth.
    /// </summary>
    public Bounds ScreenBounds(Camera camera)
    {
        Bounds world = WorldBounds();
        Bounds screen = new Bounds(camera.WorldToScreenPoint(world.min), Vector3.zero);
        screen.Encapsulate(camera.WorldToScreenPoint(world.max));
        return screen;
    }

    /// <summary>
    /// Shows the town's interact mark over the actor while it is a building with a dialog the
    /// player has not read, and hides it otherwise.
    /// </summary>
    public void UpdateInteractIndicator()
    {
        TownManager town = TownManager.Instance;
        Player player = Player.GetPlayer(Player.Index.One);
        Buildable buildable = Buildable;
        bool show = town != null && player != null && buildable != null && buildable.GetInteractDialog(player, DialogPrototype.SearchFlag.UnreadOnly) != null;
        if (show && m_interactIndicator == null && town.InteractIndicatorPrefab != null)
        {
            m_interactIndicator = Object.Instantiate(town.InteractIndicatorPrefab, m_trans);
            m_interactIndicator.transform.localPosition = new Vector3(0f, 1f, 0f);
        }
        if (m_interactIndicator != null)
        {
            m_interactIndicator.gameObject.SetActive(show);
        }
    }

    /// <summary>
    /// Readies the actor for the portrait camera: it moves, with everything under it, to the
    /// portrait layer, scaled by its portrait settings' zoom for the context. Returns what
    /// PortraitComplete puts back.
    /// </summary>
    public PortraitSettings.RestoreState PortraitPrepare(PortraitSettings.Context context, Camera camera)
    {
        PortraitSettings.RestoreState state = new PortraitSettings.RestoreState();
        state.PrevRenderLayer = gameObject.SwitchToLayer(Render.Layer.Portrait, true);
        state.PrevRenderPlaneScale = m_trans.localScale;
        PortraitSettings settings = GetComponent<PortraitSettings>();
        if (settings != null)
        {
            m_trans.localScale = state.PrevRenderPlaneScale * settings.GetZoom(context);
        }
        return state;
    }

    public void PortraitComplete(PortraitSettings.RestoreState state)
    {
        gameObject.SwitchToLayer(state.PrevRenderLayer, true);
        m_trans.localScale = state.PrevRenderPlaneScale;
    }
}
