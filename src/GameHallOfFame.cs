using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public partial class Game
{
    /// <summary>
    /// The halls of fame, one for each difficulty; each loads its records as the game wakes.
    /// </summary>
    public List<HallOfFame> HallsOfFame = new List<HallOfFame>();

    /// <summary>
    /// The eulogy of the player's last death, whether or not it made the hall of fame; null
    /// before any.
    /// </summary>
    public Eulogy LastEulogy { get; private set; }

    /// <summary>
    /// The dead player's eulogy is tried for the hall of fame of the game's difficulty and kept
    /// as the last eulogy.
    /// </summary>
    public void InductIntoHallOfFame(Player player, Actor killer)
    {
        foreach (HallOfFame hall in HallsOfFame)
        {
            if (hall.Difficulty == Settings.GameDifficulty)
            {
                LastEulogy = hall.TryInductPlayer(player, killer);
                return;
            }
        }
        Debug.LogError("No hall of fame for difficulty " + Settings.GameDifficulty);
    }

    /// <summary>
    /// The scene a dead player's game ends in: its cinematic shows the last eulogy, then quits to
    /// the title.
    /// </summary>
    public string GameOverScene;

    /// <summary>
    /// The dead player's game is over: it is saved as it ended (a perma-death game marked
    /// perma-dead), leaves play with its queued tips dropped, and the game-over scene replaces the
    /// map's. The last eulogy is the player's: for a game continued after the death, the one its
    /// hall of fame keeps, if any.
    /// </summary>
    public void GameOver(Player player)
    {
        if (LastEulogy == null || LastEulogy.PlayerGuid != player.Guid)
        {
            LastEulogy = null;
            foreach (HallOfFame hall in HallsOfFame)
            {
                foreach (Eulogy eulogy in hall.TopPlayers)
                {
                    if (eulogy.PlayerGuid == player.Guid)
                    {
                        LastEulogy = eulogy;
                    }
                }
            }
        }
        Save();
        m_playing = false;
        if (Tutorial != null)
        {
            Tutorial.ClearQueue();
        }
        SceneManager.LoadScene(GameOverScene);
    }
}
