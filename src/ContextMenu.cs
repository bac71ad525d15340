using UnityEngine;

/// <summary>
/// A menu of choices opened over a screen position for a player, about a target actor.
/// ContextMenuManager opens and closes it.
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
}
