using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// A way into or out of a level: the usable part of a gateway actor. One leading on takes the
/// player to the next level of the chain, or, on the chain's last level, is its exit: the gauntlet
/// goes on to a new chain, the story back to the town. One leading back takes the player to the
/// previous level, or, on the chain's first level, in the story back to the town. The player's
/// followers depart through it.
/// </summary>
public class Gateway : Usable
{
    public enum Way
    {
        Back,
        On,
    }

    public Way Leads;

    protected override void doUse(Actor user, UseAction useAction, Interact.Method method)
    {
        Player player = user as Player;
        if (player == null)
        {
            return;
        }
        Level level = Actor.Map.Level;
        bool gauntlet = GauntletManager.Instance.IsGauntletGame;
        Level destination = null;
        if (Leads == Way.On && level.IsLastInChain)
        {
            level.OnEnteredExitGateway(user);
            if (gauntlet)
            {
                LevelChain next = GauntletManager.Instance.CreateNextLevelChain(player);
                destination = (next != null) ? next.RootLevel : null;
            }
            else
            {
                destination = Game.Instance.TownLevel;
            }
        }
        else if (Leads == Way.Back && level.IsFirstInChain)
        {
            destination = gauntlet ? null : Game.Instance.TownLevel;
        }
        else
        {
            destination = level.LevelChain.GetLevelByIndex(level.LevelChainIndex + ((Leads == Way.On) ? 1 : -1));
        }
        if (destination == null)
        {
            return;
        }
        player.FollowersTemporaryDepart(this);
        Game.Instance.GotoMap(StartLocation.Create(destination.MapId), Actor);
    }
}
