using UnityEngine;

/// <summary>
/// A page of a BookUI, configured for each page index it shows.
/// </summary>
public class BookUIPage : MonoBehaviour
{
    public int PageIndex { get; internal set; }
}
