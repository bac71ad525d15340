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

    private void newStory()
    {
        LevelChain town = LevelChains.CreateLevelChain(TownLevelChainPrefab, 1, LevelChain.Source.System, Player.GetPlayer(Player.Index.One), Quest.IID.Invalid, null, default(ActorLocation));
        if (town == null || town.RootLevel == null)
        {
            Debug.LogError("No town to start the story in");
            return;
        }
        GotoMap(StartLocation.Create(town.RootLevel.MapId));
    }
}
