using AssemblyCSharp;

public partial class Player
{
    /// <summary>
    /// The party's experience is kept on the player, who levels up for each rank whose experience
    /// it reaches.
    /// </summary>
    public void GivePartyExperience(int experience)
    {
        int total = Properties.GetInt(Property.Experience) + experience;
        Properties.SetInt(Property.Experience, total);
        while (total >= ProgressionManager.Instance.CalculateExperienceForRank(GetRankBase() + 1))
        {
            LevelUp();
        }
    }

    /// <summary>
    /// A follower joining the party and an item coming into the player's inventories are told to
    /// the achievements.
    /// </summary>
    public override void OnInventoryChanged(Actor changedActor, InventoryChange context)
    {
        base.OnInventoryChanged(changedActor, context);
        AchievementManager achievements = AchievementManager.Instance;
        if (achievements == null || context != InventoryChange.Added)
        {
            return;
        }
        Follower follower = changedActor as Follower;
        if (follower != null && follower.InventoryLocation.Inventory.Prototype.Id == Inventory.Id.Followers)
        {
            achievements.OnFollowerdAdded(follower);
        }
        else if (changedActor is Item)
        {
            achievements.OnPickup((Item)changedActor);
        }
    }

    /// <summary>
    /// The achievements watch the player in play.
    /// </summary>
    private static void watchForAchievements(Player player)
    {
        AchievementManager achievements = AchievementManager.Instance;
        if (achievements != null)
        {
            achievements.SetSubject(player);
        }
    }
}
