using System.Collections.Generic;
using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// Keeps one menu made from each menu prefab and the stack of open menus. While a menu is open it
/// takes all input: a tap on a menu's button is left to the button, any other tap or the Close
/// command closes the menus.
/// </summary>
public class ContextMenuManager : MonoBehaviour, IInputListener
{
    private Dictionary<ContextMenu, ContextMenu> m_menusByPrefab = new Dictionary<ContextMenu, ContextMenu>();
    private List<ContextMenu> m_stack = new List<ContextMenu>();

    /// <summary>
    /// Null when no map's UI is up.
    /// </summary>
    public static ContextMenuManager Instance
    {
        get { return (GameLogicUI.Instance != null) ? GameLogicUI.Instance.ContextMenuManager : null; }
    }

    /// <summary>
    /// Makes the prefab's menu, hidden, unless it is made already.
    /// </summary>
    public void AddMenu(ContextMenu prefab)
    {
        if (prefab == null)
        {
            Debug.LogError("No context menu prefab to add");
            return;
        }
        if (!m_menusByPrefab.ContainsKey(prefab))
        {
            ContextMenu menu = PrefabSystem.InstanceSystem(prefab, gameObject);
            menu.gameObject.SetActive(false);
            m_menusByPrefab.Add(prefab, menu);
        }
    }

    /// <summary>
    /// Opens the prefab's menu with the context on top of the stack; null when it can't be made.
    /// </summary>
    public ContextMenu PushMenu(ContextMenu prefab, ContextMenu.Context context)
    {
        AddMenu(prefab);
        ContextMenu menu;
        if (prefab == null || !m_menusByPrefab.TryGetValue(prefab, out menu))
        {
            return null;
        }
        if (m_stack.Count == 0)
        {
            InputManager.Instance.PushListener(this);
        }
        menu.Open(context);
        m_stack.Add(menu);
        return menu;
    }

    /// <summary>
    /// Closes every open menu, the last opened first.
    /// </summary>
    public void CancelStack()
    {
        while (m_stack.Count > 0)
        {
            ContextMenu menu = m_stack[m_stack.Count - 1];
            m_stack.RemoveAt(m_stack.Count - 1);
            if (m_stack.Count == 0)
            {
                InputManager.Instance.PopListener(this);
            }
            menu.Close();
        }
    }

    /// <summary>
    /// Menus still open when the map's UI goes leave the input stack with it.
    /// </summary>
    void OnDestroy()
    {
        if (m_stack.Count > 0)
        {
            InputManager.Instance.PopListener(this);
        }
    }

    public InputEvent.EventResult ProcessInputEvent(InputEvent inputEvent)
    {
        bool close = inputEvent.Action == InputEvent.EventAction.Command && inputEvent.Data[0].CommandId == Command.Id.Close;
        if (inputEvent.Action == InputEvent.EventAction.Tap || inputEvent.Action == InputEvent.EventAction.Release || inputEvent.Action == InputEvent.EventAction.ReleaseOff)
        {
            UIButton button = EZUIManager.Instance.FindControl(inputEvent.ScreenPosition);
            close = button == null || !m_stack.Contains(button.GetComponentInParent<ContextMenu>());
        }
        if (close)
        {
            CancelStack();
        }
        return InputEvent.EventResult.Consumed;
    }
}
