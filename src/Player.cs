using System;
using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// The actor a person plays.
/// </summary>
public partial class Player : Actor
{
    public enum Index
    {
        One,
    }

    private static Player[] s_players = new Player[1];

    /// <summary>
    /// What is said when the player has died.
    /// </summary>
    public DialogPrototype DeathDialog;

    private Guid m_guid;
    private PlayerInventories m_playerInventories;
    private CommandStack m_commandStack;
    private QuestLog m_quests;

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
        watchForAchievements(player);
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

    /// <summary>
    /// The commands the person gave; the world takes a turn when there is one.
    /// </summary>
    public override CommandStack CommandStack { get { return m_commandStack; } }

    public QuestLog Quests { get { return m_quests; } }

    public QuestLog GetQuests()
    {
        return m_quests;
    }

    public override void Awake()
    {
        base.Awake();
        m_playerInventories = null;
        m_commandStack = new CommandStack(this);
        m_quests = new QuestLog();
    }

    /// <summary>
    /// The player acts first in each turn, before its followers.
    /// </summary>
    public override void OnCreate()
    {
        base.OnCreate();
        m_guid = Guid.NewGuid();
        ChangeActionPriority(Priority.Player);
    }

    /// <summary>
    /// The follower leaves the player's party: it goes out of the player's inventories, and with
    /// destroy out of play.
    /// </summary>
    public void FollowerOrphan(Follower follower, bool destroy)
    {
        if (follower == null || follower.GetOwnerPlayer() != this)
        {
            Debug.LogErrorFormat("{0} is not a follower of {1}", follower, this);
            return;
        }
        follower.ChangeInventoryLocation(InventoryLocation.Invalid);
        if (destroy)
        {
            follower.Destroy();
        }
    }

    /// <summary>
    /// The followers still in the party that are no recruits leave through the exit one after
    /// another: the first departs now, and each departure calls this again once it is done.
    /// Recruits travel on with the player, back to the roster in town.
    /// </summary>
    public void FollowersTemporaryDepart(Gateway exit)
    {
        Inventory followers = GetInventoryById(Inventory.Id.Followers);
        if (followers == null)
        {
            return;
        }
        foreach (Actor actor in followers.EnumerateActors())
        {
            Follower follower = actor as Follower;
            if (follower != null && !follower.Recruitable)
            {
                follower.Depart(exit);
                return;
            }
        }
    }

    /// <summary>
    /// The party's followers go where the player goes: off the map it leaves (null), so they are
    /// saved with the player, and onto the map it enters, beside it where there is room.
    /// </summary>
    public void FollowersChangeMap(MapBase map)
    {
        Inventory followers = GetInventoryById(Inventory.Id.Followers);
        if (followers == null)
        {
            return;
        }
        foreach (Actor follower in followers.EnumerateActors())
        {
            follower.ChangeMap(map, MapCoord.Invalid);
            if (map != null)
            {
                follower.TeleportTo(follower.FindFollowerCoordAroundOwner());
            }
            if (follower.IsInWorld())
            {
                Debug.LogFormat("{0} arrives at {1}", follower.TranslateDisplayName(), follower.Coord);
            }
        }
    }

    /// <summary>
    /// Whether a follower in one of the player's inventories, party or roster, has the name.
    /// </summary>
    public bool FollowerHasName(SavedLocalizedText name)
    {
        if (Inventories == null)
        {
            return false;
        }
        foreach (Actor actor in Inventories.EnumerateActors(InventoryCollection.EnumerateOption.None))
        {
            Follower follower = actor as Follower;
            if (follower != null && follower.SelectedName == name)
            {
                return true;
            }
        }
        return false;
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
    /// Layout: the actor's data, then the guid, the next recruit, the dialogs read and the quests.
    /// </summary>
    public override bool Transfer(Archive archive)
    {
        if (!base.Transfer(archive))
        {
            return false;
        }
        archive.TransferGuid(ref m_guid);
        archive.TransferActorId(ref m_nextRecruitId);
        return transferReadDialogs(archive) && m_quests.Transfer(archive, this);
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

    /// <summary>
    /// A dead player stays, so its death can be told.
    /// </summary>
    protected override bool isDestroyedOnDie()
    {
        return false;
    }

    /// <summary>
    /// Gold gained is counted; health falling in a dungeon may bring up the heal tip.
    /// </summary>
    public override void OnPropertyChanged(PropertyChange change)
    {
        base.OnPropertyChanged(change);
        if (change.PropertyDef.Enum == Property.Gold && change.Value.Int > change.ValuePrev.Int)
        {
            GameStats.Instance.GoldAcquired += change.Value.Int - change.ValuePrev.Int;
        }
        DungeonManager dungeon = DungeonManager.Instance;
        if (dungeon != null && change.PropertyDef.Enum == Property.Health && change.Value.Float < change.ValuePrev.Float)
        {
            dungeon.TryHealTutorial(this);
        }
    }

    /// <summary>
    /// The death dialog tells of the death.
    /// </summary>
    public override void OnDie(Actor killer)
    {
        base.OnDie(killer);
        ShowDeathDialog();
    }

    /// <summary>
    /// Starts the death dialog over the dead player, who stays dead while it runs; once it is
    /// dismissed the game is over.
    /// </summary>
    public void ShowDeathDialog()
    {
        Dialog.Settings settings = new Dialog.Settings(DeathDialog);
        settings.Player = this;
        settings.ResurrectParticipants = false;
        settings.AllowDeadSpeakers = true;
        settings.DismissCallback = onDeathDialogDismissed;
        settings.Start();
    }

    private void onDeathDialogDismissed(object unused)
    {
        Game.Instance.GameOver(this);
    }
}
