using UnityEngine;

/// <summary>
/// A wall art piece placed on a wall cell.
/// </summary>
public class Wall : MonoBehaviour
{
}
