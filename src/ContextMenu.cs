using UnityEngine;

/// <summary>
/// A menu of choices opened over a screen position for a player, about a target actor.
/// ContextMenuManager opens and closes it. Its buttons call its options by name.
/// </summary>
public class ContextMenu : MonoBehaviour
{
    public delegate void MenuOnCloseDelegate(ContextMenu menuInstance);

    public class Context
    {
        public Player Player;
        public Vector3 ScreenPosition;
        public MenuOnCloseDelegate OnClosedCallback;
        public Actor Target;
    }

    private Context m_context;

    /// <summary>
    /// Shows the menu where the UI camera sees the context's screen position.
    /// </summary>
    public void Open(Context context)
    {
        m_context = context;
        Vector3 position = CameraManager.Instance.UICamera.ScreenToWorldPoint(context.ScreenPosition);
        position.z = transform.position.z;
        transform.position = position;
        gameObject.SetActive(true);
        Debug.Log("Opened menu " + name + ((context.Target != null) ? " for " + context.Target.TranslateDisplayName() : ""));
    }

    /// <summary>
    /// Hides the menu, then tells the context's close callback.
    /// </summary>
    public void Close()
    {
        gameObject.SetActive(false);
        Context context = m_context;
        m_context = null;
        if (context != null && context.OnClosedCallback != null)
        {
            context.OnClosedCallback(this);
        }
    }

    /// <summary>
    /// The manage option: the menus close and the target building shows on its page of the dual
    /// window, with the player's backpack beside it.
    /// </summary>
    public void OnManage()
    {
        Actor target = (m_context != null) ? m_context.Target : null;
        Player player = (m_context != null) ? m_context.Player : null;
        ContextMenuManager.Instance.CancelStack();
        Buildable buildable = (target != null) ? target.Buildable : null;
        if (buildable == null)
        {
            Debug.LogError("Menu " + this + " has no building to manage");
            return;
        }
        DualWindowUI.Settings settings = new DualWindowUI.Settings();
        settings.AddPage(buildable.UIPageId, target, null);
        if (player != null && DualWindowUI.Instance.GetPageById(DualWindowUI.PageId.BackpackUI) != null)
        {
            settings.AddPage(DualWindowUI.PageId.BackpackUI, player, player.GetInventoryById(Inventory.Id.General1));
        }
        DualWindowUI.Instance.Open(settings);
    }
}
