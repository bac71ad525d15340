using UnityEngine;

/// <summary>
/// The dungeon HUD's compass of the player's moves. DungeonUI holds the one placed in its prefab;
/// nothing in the game drives it.
/// </summary>
public class MovementCompass : MonoBehaviour
{
}
