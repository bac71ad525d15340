using System.Collections.Generic;
using UnityEngine;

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
        HallOfFame hall = HallsOfFame.Find(h => h.Difficulty == Settings.GameDifficulty);
        if (hall == null)
        {
            Debug.LogError("No hall of fame for difficulty " + Settings.GameDifficulty);
            return;
        }
        LastEulogy = hall.TryInductPlayer(player, killer);
    }
}
