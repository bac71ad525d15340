using UnityEngine;

/// <summary>
/// The mark over a town building that has a dialog the player has not read
/// (Actor.UpdateInteractIndicator).
/// </summary>
public class InteractIndicator : MonoBehaviour
{
}
