using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The story's start: a new story game begins in the town.
/// </summary>
public partial class Game
{
    /// <summary>
    /// The town's level chain, of one level.
    /// </summary>
    public LevelChain TownLevelChainPrefab;

    /// <summary>
    /// The followers a new story's player has in the roster, rested, as the inn's first guests.
    /// </summary>
    public List<Follower> StartingRosterPrefabs = new List<Follower>();

    /// <summary>
    /// The level of the town's chain once the story has made it; null in the gauntlet.
    /// </summary>
    public Level TownLevel
    {
        get
        {
            foreach (LevelChain chain in LevelChains.EnumerateLevelChains())
            {
                if (chain.LevelChainPrefab == TownLevelChainPrefab)
                {
                    return chain.RootLevel;
                }
            }
            return null;
        }
    }

    private void newStory()
    {
        LevelChain town = LevelChains.CreateLevelChain(TownLevelChainPrefab, 1, LevelChain.Source.System, Player.GetPlayer(Player.Index.One), Quest.IID.Invalid, null, default(ActorLocation));
        if (town == null || town.RootLevel == null)
        {
            Debug.LogError("No town to start the story in");
            return;
        }
        Player player = Player.GetPlayer(Player.Index.One);
        Inventory roster = player.GetInventoryById(Inventory.Id.FollowerRoster);
        foreach (Follower prefab in StartingRosterPrefabs)
        {
            Follower follower = (Follower)Actor.Create(new ActorSpec(prefab), null);
            follower.OnReady(false);
            follower.MakeReadyNow();
            follower.ChangeInventoryLocation(new InventoryLocation(roster, -1));
        }
        GotoMap(StartLocation.Create(town.RootLevel.MapId));
    }
}
