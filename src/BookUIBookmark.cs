using UnityEngine;

/// <summary>
/// A bookmark of a BookUI: shown only while enabled.
/// </summary>
public class BookUIBookmark : MonoBehaviour
{
    public void Enable(bool enable)
    {
        gameObject.SetActive(enable);
    }
}
