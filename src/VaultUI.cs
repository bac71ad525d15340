using UnityEngine;

/// <summary>
/// The town's vault panel.
/// </summary>
public class VaultUI : MonoBehaviour
{
}
