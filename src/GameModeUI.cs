using UnityEngine;

/// <summary>
/// The UI of a game mode, made by its GameModeManager.
/// </summary>
public class GameModeUI : MonoBehaviour
{
    public virtual void InitializeGameModeUI()
    {
    }
}
