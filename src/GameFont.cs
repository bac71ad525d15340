using UnityEngine;

/// <summary>
/// A font prefab, known by its definition asset.
/// </summary>
public class GameFont : MonoBehaviour
{
    public TextAsset TextAsset;
}
