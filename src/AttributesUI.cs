using UnityEngine;

/// <summary>
/// The window where attribute points are spent.
/// </summary>
public class AttributesUI : MonoBehaviour
{
    /// <summary>
    /// Null when the map's UI has no attributes window.
    /// </summary>
    public static AttributesUI Instance
    {
        get { return (GameLogicUI.Instance != null) ? GameLogicUI.Instance.AttributesUI : null; }
    }

    /// <summary>
    /// Shows the window where the UI camera sees the screen position.
    /// </summary>
    public void Open(Vector3 screenPosition)
    {
        Vector3 position = CameraManager.Instance.UICamera.ScreenToWorldPoint(screenPosition);
        position.z = transform.position.z;
        transform.position = position;
        gameObject.SetActive(true);
    }
}
