using UnityEngine;

/// <summary>
/// The town's panel for advancing items.
/// </summary>
public class ItemAdvancementUI : MonoBehaviour
{
}
