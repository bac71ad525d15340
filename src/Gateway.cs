using UnityEngine;

/// <summary>
/// A way into or out of a level.
/// </summary>
public class Gateway : MonoBehaviour
{
}
