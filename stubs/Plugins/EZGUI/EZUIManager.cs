// Stand-in for the sprite-UI kit's EZUIManager: the kit's scene-wide input settings and its pointer input path, which hands the pointer to the control under it, or only to a restricting control and those in front of it, and gives the focus for typing to the text field the pointer goes down on; nothing is drawn.
using UnityEngine;

public class EZUIManager : MonoBehaviour
{
    /// <summary>Screen pixels a pointer may move from its press point and still count as a tap.</summary>
    public float dragThreshold = 8f;

    /// <summary>The one in the scene, registered when it wakes; null until then.</summary>
    public static EZUIManager Instance { get; private set; }

    /// <summary>
    /// While set, the pointer goes only to this control and to those in front of it where it
    /// covers the screen; null: to any control.
    /// </summary>
    public IUIObject InputRestrictedTo { get; set; }

    /// <summary>The text field that typed text goes to: the one the pointer last went down on; null for none.</summary>
    public UITextField FocusObject { get; set; }

    private UIButton m_pressed;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Each frame the pointer goes to the button it went down on: PRESS on the frame it goes
    /// down, NO_CHANGE while it is held, then TAP when it comes up over that button, else
    /// RELEASE_OFF.
    /// </summary>
    void Update()
    {
        POINTER_INFO ptr = new POINTER_INFO();
        if (Input.GetMouseButtonDown(0))
        {
            m_pressed = FindControl(Input.mousePosition);
            FocusObject = findField(Input.mousePosition);
            ptr.evt = POINTER_INFO.INPUT_EVENT.PRESS;
        }
        else if (Input.GetMouseButton(0))
        {
            ptr.evt = POINTER_INFO.INPUT_EVENT.NO_CHANGE;
        }
        else if (Input.GetMouseButtonUp(0))
        {
            ptr.evt = (FindControl(Input.mousePosition) == m_pressed) ? POINTER_INFO.INPUT_EVENT.TAP : POINTER_INFO.INPUT_EVENT.RELEASE_OFF;
        }
        else
        {
            return;
        }

        UIButton target = m_pressed;
        if (ptr.evt != POINTER_INFO.INPUT_EVENT.PRESS && ptr.evt != POINTER_INFO.INPUT_EVENT.NO_CHANGE)
        {
            m_pressed = null;
        }
        if (target != null)
        {
            target.OnInput(ref ptr);
        }
    }

    /// <summary>
    /// The active text field under the screen point that is nearest its camera, as seen by the
    /// enabled cameras that draw the field's layer; null when there is none.
    /// </summary>
    private UITextField findField(Vector3 screenPoint)
    {
        UITextField nearest = null;
        float nearestDepth = float.MaxValue;
        Object[] cameras = FindObjectsOfType(typeof(Camera));
        foreach (UITextField field in FindObjectsOfType(typeof(UITextField)))
        {
            foreach (Camera camera in cameras)
            {
                float depth;
                if (camera.enabled && (camera.cullingMask & (1 << field.gameObject.layer)) != 0 &&
                    field.HitScreenPoint(camera, screenPoint, out depth) && depth < nearestDepth)
                {
                    nearest = field;
                    nearestDepth = depth;
                }
            }
        }
        return nearest;
    }

    /// <summary>
    /// The active button under the screen point that is nearest its camera, as seen by the
    /// enabled cameras that draw the button's layer, as the kit's ray would hit it; null when
    /// there is none, or when input is restricted and the ray doesn't hit the restricting control
    /// at or behind it. A disabled button is hit too: it stops the ray and ignores the input.
    /// </summary>
    public UIButton FindControl(Vector3 screenPoint)
    {
        UIButton nearest = null;
        float nearestDepth = float.MaxValue;
        float restrictedDepth = float.MinValue;
        Object[] cameras = FindObjectsOfType(typeof(Camera));
        foreach (UIButton button in FindObjectsOfType(typeof(UIButton)))
        {
            if (!button.enabled)
            {
                continue;
            }
            foreach (Camera camera in cameras)
            {
                float depth;
                if (camera.enabled && (camera.cullingMask & (1 << button.gameObject.layer)) != 0 &&
                    button.HitScreenPoint(camera, screenPoint, out depth))
                {
                    if (depth < nearestDepth)
                    {
                        nearest = button;
                        nearestDepth = depth;
                    }
                    if (ReferenceEquals(button, InputRestrictedTo))
                    {
                        restrictedDepth = Mathf.Max(restrictedDepth, depth);
                    }
                }
            }
        }
        return (InputRestrictedTo == null || restrictedDepth >= nearestDepth) ? nearest : null;
    }
}
