using UnityEngine;

/// <summary>
/// A splash shown over the player's view, such as the spatter of a hit, for a number of turns.
/// </summary>
public class ScreenDecal : MonoBehaviour
{
    private int m_lastTurn;

    /// <summary>
    /// Keeps the decal until the given number of turns have begun after this one.
    /// </summary>
    public void ShowForTurns(int turns)
    {
        m_lastTurn = ActionManager.Instance.CurrentTurn + turns;
    }

    void Update()
    {
        if (ActionManager.Instance.CurrentTurn > m_lastTurn)
        {
            Destroy(gameObject);
        }
    }
}
