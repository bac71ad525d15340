using System.Collections.Generic;
using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// A building of the town, on its actor. Tapped, it plays the player the dialogs it offers that
/// the player has not read, one after another, and then opens its menu, whose manage option shows
/// it on its page. It is upgraded a rank at a time, for gold.
/// </summary>
public class Buildable : MonoBehaviour
{
    public enum MenuStatus
    {
        Continue,
        /// <summary>
        /// The building dealt with the tap itself: no menu opens.
        /// </summary>
        Stop,
    }

    /// <summary>
    /// The dialogs it offers, in the order they are played.
    /// </summary>
    public List<DialogPrototype> InteractDialogs = new List<DialogPrototype>();
    public ContextMenu InteractMenuPrefab;
    public bool ForceNoInteract;

    /// <summary>
    /// The page of the dual window that shows the building.
    /// </summary>
    public DualWindowUI.PageId UIPageId = DualWindowUI.PageId.BuildableUI;
    public LocalizedText DetailsDisplayText;
    public PackedSpriteEx UIPortraitPrefab;
    public List<PropertyDefinition> DetailProperties = new List<PropertyDefinition>();

    /// <summary>
    /// The gold each upgrade costs: the first takes rank 1 to 2, the next rank 2 to 3, and so on.
    /// </summary>
    public List<int> UpgradeCosts = new List<int>();

    private bool m_hasInteracted;

    public Actor Actor { get { return GetComponent<Actor>(); } }

    /// <summary>
    /// The first of its dialogs that the story has reached and that the search flags allow: with
    /// UnreadOnly one the player has not read, with ChainAllowedOnly one that may follow another.
    /// </summary>
    public DialogPrototype GetInteractDialog(Player player, DialogPrototype.SearchFlag flags)
    {
        foreach (DialogPrototype dialog in InteractDialogs)
        {
            if (dialog == null || (dialog.AvailableAtStoryState != null && !Storyline.Instance.IsStateActivated(dialog.AvailableAtStoryState)))
            {
                continue;
            }
            if ((flags & DialogPrototype.SearchFlag.UnreadOnly) != 0 && player.HasReadDialog(dialog))
            {
                continue;
            }
            if ((flags & DialogPrototype.SearchFlag.ChainAllowedOnly) != 0 && !dialog.ChainAllowed)
            {
                continue;
            }
            return dialog;
        }
        return null;
    }

    /// <summary>
    /// The building speaks the dialog to the player at index One.
    /// </summary>
    public Dialog.Settings CreateDialogSettings(DialogPrototype dialogPrototype)
    {
        Dialog.Settings settings = new Dialog.Settings(dialogPrototype);
        settings.Player = Player.GetPlayer(Player.Index.One);
        settings.NpcA = Actor;
        return settings;
    }

    public bool HasInteracted()
    {
        return m_hasInteracted;
    }

    /// <summary>
    /// Told when the player taps the building and no dialog played; it counts as interacted with.
    /// </summary>
    public virtual MenuStatus OnTap(Player player)
    {
        m_hasInteracted = true;
        return MenuStatus.Continue;
    }

    /// <summary>
    /// Told each time play begins in town.
    /// </summary>
    public virtual void OnBeginPlay(Player player)
    {
    }

    /// <summary>
    /// Whether the middle of the screen is on the building, as the main camera sees it.
    /// </summary>
    public bool IsCenteredOnScreen()
    {
        Bounds bounds = Actor.ScreenBounds(CameraManager.Instance.MainCamera);
        return bounds.Contains(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, bounds.center.z));
    }

    /// <summary>
    /// Moves the main camera over the building, within the map's scene, with input off; then the
    /// player interacts with it as with a tap.
    /// </summary>
    public void CenterOnScreenThenInteract()
    {
        TownManager town = TownManager.Instance;
        Camera camera = CameraManager.Instance.MainCamera;
        Bounds scene = MapBase.Instance.SceneWorldBounds;
        Vector3 centre = Actor.WorldBounds().center;
        Vector3 position = new Vector3(Mathf.Clamp(centre.x, scene.min.x, scene.max.x), Mathf.Clamp(centre.y, scene.min.y, scene.max.y), camera.transform.position.z);
        InputManager.Instance.Enable(false);
        CameraManager.Instance.MoveCamera(camera, position, true, town.BuildableInteractMoveInSeconds, town.BuildableInteractMoveEase, onCentered, null);
    }

    private void onCentered(Camera camera, object param)
    {
        InputManager.Instance.Enable(true);
        TownManager town = TownManager.Instance;
        if (town != null)
        {
            town.OpenRingMenu(Player.GetPlayer(Player.Index.One), Actor);
        }
    }

    public bool CanUpgrade()
    {
        return Actor.GetRankBase() - 1 < UpgradeCosts.Count;
    }

    /// <summary>
    /// The gold the next upgrade costs; 0 at the last rank.
    /// </summary>
    public int GetUpgradeCost()
    {
        return CanUpgrade() ? UpgradeCosts[Actor.GetRankBase() - 1] : 0;
    }

    /// <summary>
    /// Raises the building a rank for the player's gold. False at the last rank or when the player
    /// has too little gold.
    /// </summary>
    public bool Upgrade(Player player)
    {
        if (player == null || !CanUpgrade())
        {
            return false;
        }
        int cost = GetUpgradeCost();
        int gold = player.Properties.GetInt(Property.Gold);
        if (gold < cost)
        {
            Debug.LogFormat("{0} can't pay {1} gold to upgrade {2}", player.TranslateDisplayName(), cost, Actor.TranslateDisplayName());
            return false;
        }
        player.Properties.SetInt(Property.Gold, gold - cost);
        Actor.Properties.SetInt(Property.RankBase, Actor.GetRankBase() + 1);
        Debug.LogFormat("{0} upgraded to rank {1} for {2} gold", Actor.TranslateDisplayName(), Actor.GetRankBase(), cost);
        return true;
    }

    /// <summary>
    /// The properties the building's effects are worked from: its actor's.
    /// </summary>
    public PropertyCollection GetEffectProperties()
    {
        return Actor.Properties;
    }
}
