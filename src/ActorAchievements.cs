using UnityEngine;

public partial class Actor
{
    /// <summary>
    /// Tells of a death Kill brought: the player's is counted and goes to the achievements and the
    /// hall of fame; a kill by the player is counted, told in the log and goes to the achievements
    /// with the victim's prefab, and one by a follower of the player's told in the log; and when the
    /// last of the player's foes on the map falls, the map's enemies-killed award is given.
    /// </summary>
    private void reportDeath(Actor killer)
    {
        AchievementManager achievements = AchievementManager.Instance;
        Player player = this as Player;
        if (player != null)
        {
            GameStats.Instance.NumDeaths++;
            if (achievements != null)
            {
                achievements.OnPlayerDeath(player);
            }
            Game.Instance.InductIntoHallOfFame(player, killer);
            return;
        }
        if (killer is Player)
        {
            GameStats.Instance.EnemiesKilled++;
            Debug.Log(TranslateDisplayName() + " killed by " + killer.TranslateDisplayName() + ": " + GameStats.Instance.EnemiesKilled + " kills");
            if (achievements != null)
            {
                achievements.OnKill(ParentPrefab);
            }
        }
        else if (killer is Follower && killer.GetOwnerPlayer() != null)
        {
            Debug.Log(TranslateDisplayName() + " killed by " + killer.TranslateDisplayName());
        }

        player = Player.GetPlayer(Player.Index.One);
        GameLogicManager gameLogic = GameLogicManager.Instance;
        MapBase map = MapBase.Instance;
        if (gameLogic == null || gameLogic.AwardManager == null || map == null || !IsHostileTo(player, true))
        {
            return;
        }
        foreach (Actor actor in map.Actors)
        {
            if (actor.IsAlive() && actor.IsInWorld() && actor.IsHostileTo(player, true))
            {
                return;
            }
        }
        gameLogic.AwardManager.GiveAward(AwardManager.AwardId.EnemiesKilled);
    }
}
