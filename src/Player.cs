using System;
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

    private Guid m_guid;
    private PlayerInventories m_playerInventories;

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
    /// Tells this hero from every other, across games; made when the player is created.
    /// </summary>
    public Guid Guid { get { return m_guid; } }

    /// <summary>
    /// Null while the player has no inventories.
    /// </summary>
    public PlayerInventories PlayerInventories
    {
        get
        {
            if (m_playerInventories == null && Inventories != null)
            {
                m_playerInventories = new PlayerInventories(Inventories);
            }
            return m_playerInventories;
        }
    }

    public override void Awake()
    {
        base.Awake();
        m_playerInventories = null;
    }

    public override void OnCreate()
    {
        base.OnCreate();
        m_guid = Guid.NewGuid();
    }

    /// <summary>
    /// A player destroyed while in play at an index leaves that index empty.
    /// </summary>
    public override void Destroy()
    {
        for (int i = 0; i < s_players.Length; i++)
        {
            if ((object)s_players[i] == (object)this)
            {
                s_players[i] = null;
            }
        }
        base.Destroy();
    }

    /// <summary>
    /// Layout: the actor's data, then the guid.
    /// </summary>
    public override bool Transfer(Archive archive)
    {
        if (!base.Transfer(archive))
        {
            return false;
        }
        archive.TransferGuid(ref m_guid);
        return true;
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
