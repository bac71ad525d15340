using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// The actor a person plays.
/// </summary>
public class Player : Actor
{
    public enum Index
    {
        One,
    }

    private static Player[] s_players = new Player[1];

    /// <summary>
    /// The player in play at that index, or null.
    /// </summary>
    public static Player GetPlayer(Index index)
    {
        Player player = s_players[(int)index];
        return (player != null) ? player : null;
    }

    public static void SetPlayer(Index index, Player player)
    {
        s_players[(int)index] = player;
    }

    /// <summary>
    /// Writes the player, or reads a new player that the caller then owns.
    /// </summary>
    public static bool TransferPlayerToFromArchive(GameArchive archive, ref Player player)
    {
        Actor actor = player;
        if (!Actor.TransferToFromArchive(ref actor, archive))
        {
            return false;
        }
        player = actor as Player;
        if (player == null)
        {
            Debug.LogError("Archived actor is not a player " + actor);
            if (actor != null)
            {
                actor.Destroy();
            }
            return false;
        }
        return true;
    }
}
