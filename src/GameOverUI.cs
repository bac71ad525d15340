using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// The game-over screen: the fallen hero's record from its eulogy, shown until the next tap or
/// click, which closes it.
/// </summary>
public class GameOverUI : MonoBehaviour
{
    public SpriteTextEx TextPlayerName;
    public SpriteTextEx TextRank;
    public SpriteTextEx TextKillerName;
    public SpriteTextEx TextLocation;

    private HallOfFameUI.CloseCallback m_onClose;

    public static GameOverUI Instance { get { return Director.Instance.GameOverUI; } }

    /// <summary>
    /// Shows the eulogy; onClose is called once the screen has closed.
    /// </summary>
    public void OpenGameOverUI(Eulogy eulogy, HallOfFameUI.CloseCallback onClose)
    {
        m_onClose = onClose;
        TextPlayerName.Text = eulogy.PlayerName;
        TextRank.Text = eulogy.RankBase.ToIntDisplayString();
        TextKillerName.Text = eulogy.KillerName;
        TextLocation.Text = eulogy.LocationName;
        gameObject.SetActive(true);
        Debug.LogFormat("Game over: {0}, rank {1}, killed by {2} in {3}", TextPlayerName.Text, TextRank.Text, TextKillerName.Text, TextLocation.Text);

        InputManager.Instance.WaitForAnyInput(onInput, null, InputManager.WaitTrigger.Release);
    }

    private void onInput(InputEvent inputEvent, object param)
    {
        gameObject.SetActive(false);

        HallOfFameUI.CloseCallback onClose = m_onClose;
        m_onClose = null;
        if (onClose != null)
        {
            onClose();
        }
    }
}
