using System.Collections.Generic;
using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// Turns the input device's state into InputEvents each frame and offers each one to its
/// listener stack, top first, until one consumes it. The CameraController sits at the bottom.
/// Keys become Command events through KeyMap.
/// </summary>
public class InputManager : MonoBehaviour
{
    public enum WaitTrigger
    {
        Press,
        Release,
    }

    public delegate void WaitForInputCallback(InputEvent inputEvent, object param);

    [System.Serializable]
    public class KeyBinding
    {
        public KeyCode Key;
        public Command.Id CommandId;
    }

    public CameraController CameraControllerPrefab;
    public List<KeyBinding> KeyMap = new List<KeyBinding>();

    private List<IInputListener> m_listeners = new List<IInputListener>();
    private List<IInputController> m_controllers = new List<IInputController>();
    /// <summary>
    /// Enable(false) calls not yet undone by Enable(true). Nested, so a sequence that turns input
    /// off stays off until every part of it has turned input back on (WorldMap relies on this
    /// while Parchment turns it off and on around its close).
    /// </summary>
    private int m_disableCount;

    private class Wait
    {
        public WaitForInputCallback Callback;
        public object Param;
        public WaitTrigger Trigger;
    }
    private List<Wait> m_waits = new List<Wait>();

    private bool m_pressed;
    private bool m_dragging;
    private Vector3 m_pressPosition;
    private bool m_pinching;
    private float m_pinchStartDistance;

    public static InputManager Instance
    {
        get { return Director.Instance.InputManager; }
    }

    public CameraController CameraController { get; private set; }

    private bool isEnabled { get { return m_disableCount == 0; } }

    void Awake()
    {
        if (CameraControllerPrefab != null)
        {
            CameraController = PrefabSystem.InstanceSystem(CameraControllerPrefab, gameObject);
        }
    }

    /// <summary>
    /// Input on again, however often it was turned off.
    /// </summary>
    public void EnableAll()
    {
        m_disableCount = 0;
    }

    public void Enable(bool enable)
    {
        m_disableCount += enable ? -1 : 1;
        if (m_disableCount < 0)
        {
            Debug.LogError("Input enabled more often than it was disabled");
            m_disableCount = 0;
        }
    }

    public void PushListener(IInputListener listener)
    {
        m_listeners.Add(listener);
    }

    public void PopListener(IInputListener listener)
    {
        if (!m_listeners.Remove(listener))
        {
            Debug.LogError("Popping an input listener that is not on the stack " + listener);
        }
    }

    public void PushController(IInputController controller)
    {
        m_controllers.Add(controller);
        restrictKitInput();
    }

    public void PushListenterWithController(IInputListener listener, IInputController controller)
    {
        PushListener(listener);
        PushController(controller);
    }

    /// <summary>
    /// Takes the controller, and the listener when one is given, off their stacks.
    /// </summary>
    public void PopListenerController(IInputListener listener, IInputController controller)
    {
        if (listener != null)
        {
            PopListener(listener);
        }
        if (!m_controllers.Remove(controller))
        {
            Debug.LogError("Popping an input controller that is not on the stack " + controller);
        }
        restrictKitInput();
    }

    /// <summary>
    /// The UI kit's input is restricted as the top controller says; with none it is free.
    /// </summary>
    private void restrictKitInput()
    {
        EZUIManager.Instance.InputRestrictedTo = (m_controllers.Count > 0) ? m_controllers[m_controllers.Count - 1].InputRestrictedToObject : null;
    }

    /// <summary>
    /// Calls back once on the next press or release (as trigger says), whether input is enabled
    /// or not; that event goes to no listener.
    /// </summary>
    public bool WaitForAnyInput(WaitForInputCallback callback, object param, WaitTrigger trigger)
    {
        Wait wait = new Wait();
        wait.Callback = callback;
        wait.Param = param;
        wait.Trigger = trigger;
        m_waits.Add(wait);
        return true;
    }

    /// <summary>
    /// True when a pending wait with that callback was removed.
    /// </summary>
    public bool WaitForAnyInputCancel(WaitForInputCallback callback)
    {
        bool removed = false;
        for (int i = m_waits.Count - 1; i >= 0; i--)
        {
            if (m_waits[i].Callback == callback)
            {
                m_waits.RemoveAt(i);
                removed = true;
            }
        }
        return removed;
    }

    void Update()
    {
        if (Input.touchCount >= 2)
        {
            float distance = (Input.GetTouch(0).position - Input.GetTouch(1).position).magnitude;
            if (!m_pinching)
            {
                m_pinching = true;
                m_pinchStartDistance = distance;
                dispatch(newEvent(InputEvent.EventAction.PinchBegin, Input.mousePosition));
            }
            else if (m_pinchStartDistance > 0f)
            {
                InputEvent pinch = newEvent(InputEvent.EventAction.PinchMoved, Input.mousePosition);
                pinch.PinchAmount = Mathf.Clamp((m_pinchStartDistance - distance) / m_pinchStartDistance, -1f, 1f);
                dispatch(pinch);
            }
            return;
        }
        if (m_pinching)
        {
            m_pinching = false;
            dispatch(newEvent(InputEvent.EventAction.PinchEnd, Input.mousePosition));
        }

        Vector3 position = Input.mousePosition;
        if (Input.GetMouseButtonDown(0))
        {
            m_pressed = true;
            m_dragging = false;
            m_pressPosition = position;
            dispatch(newEvent(InputEvent.EventAction.Press, position));
        }
        else if (m_pressed && Input.GetMouseButton(0))
        {
            if (!m_dragging && (position - m_pressPosition).magnitude >= EZUIManager.Instance.dragThreshold)
            {
                m_dragging = true;
            }
            if (m_dragging)
            {
                dispatch(newEvent(InputEvent.EventAction.Drag, position));
            }
        }
        else if (m_pressed && Input.GetMouseButtonUp(0))
        {
            m_pressed = false;
            bool offScreen = position.x < 0f || position.y < 0f || position.x > Screen.width || position.y > Screen.height;
            dispatch(newEvent(offScreen ? InputEvent.EventAction.ReleaseOff : m_dragging ? InputEvent.EventAction.Release : InputEvent.EventAction.Tap, position));
        }

        float wheel = Input.mouseScrollDelta.y;
        if (wheel != 0f)
        {
            InputEvent wheelEvent = newEvent(InputEvent.EventAction.None, position);
            wheelEvent.MouseWheel = wheel;
            dispatch(wheelEvent);
        }

        foreach (KeyBinding binding in KeyMap)
        {
            if (Input.GetKeyDown(binding.Key))
            {
                InputEvent command = newEvent(InputEvent.EventAction.Command, position);
                command.Data[0].CommandId = binding.CommandId;
                dispatch(command);
            }
        }
    }

    private InputEvent newEvent(InputEvent.EventAction action, Vector3 screenPosition)
    {
        InputEvent inputEvent = new InputEvent();
        inputEvent.Action = action;
        inputEvent.ScreenPosition = screenPosition;
        inputEvent.Player = Player.GetPlayer(Player.Index.One);
        inputEvent.MapBase = MapBase.Instance;
        inputEvent.WorldCamera = CameraManager.Instance.MainCamera;
        return inputEvent;
    }

    /// <summary>
    /// A pending wait takes the event first; otherwise, with input enabled, the listeners from the
    /// top down until one consumes it, then the camera controller.
    /// </summary>
    private void dispatch(InputEvent inputEvent)
    {
        WaitTrigger trigger = (inputEvent.Action == InputEvent.EventAction.Press) ? WaitTrigger.Press : WaitTrigger.Release;
        bool isPressOrRelease = inputEvent.Action == InputEvent.EventAction.Press || inputEvent.Action == InputEvent.EventAction.Tap ||
            inputEvent.Action == InputEvent.EventAction.Release || inputEvent.Action == InputEvent.EventAction.ReleaseOff;
        if (isPressOrRelease)
        {
            for (int i = 0; i < m_waits.Count; i++)
            {
                Wait wait = m_waits[i];
                if (wait.Trigger == trigger)
                {
                    m_waits.RemoveAt(i);
                    wait.Callback(inputEvent, wait.Param);
                    return;
                }
            }
        }

        if (!isEnabled)
        {
            return;
        }
        for (int i = m_listeners.Count - 1; i >= 0; i--)
        {
            if (i < m_listeners.Count && m_listeners[i].ProcessInputEvent(inputEvent) == InputEvent.EventResult.Consumed)
            {
                return;
            }
        }
        if (CameraController != null)
        {
            CameraController.ProcessInputEvent(inputEvent);
        }
    }
}
