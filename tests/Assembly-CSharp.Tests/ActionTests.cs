/*
 * Runs turn actions through a booted gauntlet game and checks what they leave behind: health cut
 * by a strike, the turn counter, the action pool, quest events, material costs, AI skill options
 * and a command queue cleared by a use. Each test first calls Boot.Gauntlet, which refills the
 * static prefab root and monster team that the monster helper reads, so the helpers are only valid
 * after that call. Actions pushed on the player's command stack take effect only when Boot.Frames
 * advances the game, so every check of an outcome follows a frame step.
 */
using System.Collections.Generic;
using AssemblyCSharp;
using UnityEngine;
using Xunit;

public class ActionTests
{
    /// <summary>
    /// Shared with the helpers and replaced by each test's Boot.Gauntlet call, so they always hold
    /// what the latest test booted.
    /// </summary>
    static Transform s_prefabs;
    static Team s_monsters;

    /// <summary>
    /// A monster of the Monsters team next to the player, fighting with a melee skill by its AI.
    /// </summary>
    static Actor monster(Player player, float health, int skip = 0, bool withAI = true, Actor beside = null)
    {
        // Each monster gets the player's actor class, the Monsters team, a Combat holding a Bite
        // skill and, unless withAI is false, an AI that makes it act on its own turns.
        Actor prefab = Boot.Prefab<Actor>("Monster", s_prefabs);
        prefab.ActorClassPrefab = player.ActorClassPrefab;
        prefab.TeamPrefab = s_monsters;
        prefab.gameObject.AddComponent<Combat>().SkillPrototypes.Add(Boot.Skill<SkillPrototype>("Bite", s_prefabs));
        if (withAI)
            prefab.gameObject.AddComponent<AI>();
        ActorSpec spec = new ActorSpec(prefab);
        spec.Rank = 1;
        // beside defaults to the player; skip is passed on to Boot.OpenAround, and a test that
        // places two monsters passes 1 for the second so it does not take the first one's cell.
        Actor actor = player.Map.CreateActorAtCoord(spec, Boot.OpenAround(beside ?? player, skip));
        // Health is set after creation, so a test can pick 1 for a one-hit kill or 100 for a
        // target that survives a strike.
        actor.Properties.SetFloat(Property.Health, health);
        return actor;
    }

    static TurnAction strike(Player player, Actor target)
    {
        // Uses the player's first equipped skill; the action is only queued here and runs once
        // frames advance.
        TurnAction action = ActionManager.Instance.NewActionSkill(player, player.Combat.EquippedSkills[0], new CombatTarget(target), Interact.Method.Tap, ActionSkill.InitFlag.None);
        player.CommandStack.Push(action);
        return action;
    }

    [Fact]
    public void AStrikeOnAnAdjacentEnemyCutsItsHealthAndTheActionGoesBackToItsPool()
    {
        Player player = Boot.Gauntlet(out s_prefabs, out s_monsters);
        Actor enemy = monster(player, 100f, withAI: false);
        TurnAction action = strike(player, enemy);
        // The id is kept because the action object itself is recycled, and the finished action
        // must no longer be found under this id.
        TurnAction.IID id = action.Id;

        Boot.Frames(Boot.AttackFrames);
        // 10 damage at rank 1 against 10 defense: 10 * 10 / (10 + 10).
        Assert.Equal(95f, enemy.Properties.GetFloat(Property.Health));
        // One strike ends the player's first turn.
        Assert.Equal(1, ActionManager.Instance.CurrentTurn);
        Assert.Null(ActionManager.Instance.GetAction(id));
        // Getting the same object back from the pool shows the finished action was returned and is
        // handed out next.
        Assert.Same(action, ActionManager.Instance.ActionSkillPool.New());
        // The first quest event recorded is the player's completed skill.
        Assert.Equal(Quest.Event.Id.PlayerSkillCompleted, player.Quests.Events[0].EventId);
    }

    [Fact]
    public void APlayerActsFirstAndAMonsterThenHitsBackWithItsNearestOption()
    {
        Player player = Boot.Gauntlet(out s_prefabs, out s_monsters);
        // At 1 health the weak monster dies to the strike; the strong one stands on the next open
        // cell.
        Actor weak = monster(player, 1f);
        Actor strong = monster(player, 100f, 1);
        strike(player, weak);

        Boot.Frames(Boot.AttackFrames);
        // A destroyed Unity object compares equal to null, so the check covers both a removed and
        // a merely dead monster.
        Assert.False(weak != null && weak.IsAlive());
        Assert.Equal(100f, strong.Properties.GetFloat(Property.Health));
        // Only the strong monster was left to bite back.
        Assert.Equal(95f, player.Properties.GetFloat(Property.Health));
        // Both counters read 1: one kill was credited and one player turn passed.
        Assert.Equal(1, GameStats.Instance.EnemiesKilled);
        Assert.Equal(1, GameStats.Instance.TurnsTaken);
    }

    [Fact]
    public void ASkillWhoseMaterialIsMissingIsRefusedAndPayingTakesTheMaterial()
    {
        Player player = Boot.Gauntlet(out s_prefabs, out s_monsters);
        Actor enemy = monster(player, 100f, withAI: false);
        // A bare Item parented under the prefab root serves as the material kind Smite must pay.
        Item gem = new GameObject("Gem").AddComponent<Item>();
        gem.transform.SetParent(s_prefabs, false);
        SkillPrototype smite = Boot.Skill<SkillPrototype>("Smite", s_prefabs);
        smite.Cost.Materials = new List<SkillCost.MaterialCost> { new SkillCost.MaterialCost { MaterialPrefab = gem, Count = 1 } };
        Skill skill = smite.NewInstance(player);
        Inventory general = player.GetInventoryById(Inventory.Id.General1);

        player.CommandStack.Push(ActionManager.Instance.NewActionSkill(player, skill, new CombatTarget(enemy), Interact.Method.Tap, ActionSkill.InitFlag.None));
        // With no gem held, the skill is refused and the enemy is untouched.
        Boot.Frames(3);
        Assert.Equal(100f, enemy.Properties.GetFloat(Property.Health));
        // The refused command cost no turn.
        Assert.Equal(0, ActionManager.Instance.CurrentTurn);

        // One gem goes into the general inventory; -1 lets the inventory choose the slot.
        general.Add(player.Map.CreateActor(new ActorSpec(gem)), -1, true);
        player.CommandStack.Push(ActionManager.Instance.NewActionSkill(player, skill, new CombatTarget(enemy), Interact.Method.Tap, ActionSkill.InitFlag.None));
        Boot.Frames(3);
        Assert.Equal(95f, enemy.Properties.GetFloat(Property.Health));
        // Paying took the only gem, so none of its kind is left.
        Assert.Equal(0, general.GetCountOfType(gem));
    }

    [Fact]
    public void SkillDecisionsKeepOptionsInRangeNearestFirst()
    {
        Player player = Boot.Gauntlet(out s_prefabs, out s_monsters);
        Actor monsterActor = monster(player, 100f, withAI: false);
        SkillPrototype bolt = Boot.Skill<SkillPrototype>("Bolt", s_prefabs);
        // A four tile range, with the bite's one tile, gives the monster both a ranged and a melee
        // option.
        bolt.MaxRangeInTiles = 4;
        monsterActor.Combat.SkillPrototypes.Add(bolt);
        // Passing monsterActor as beside places the ally next to the monster rather than next to
        // the player.
        Actor ally = monster(player, 100f, 0, false, monsterActor);
        // On the player's team it is hostile to the monster, as the player is.
        ally.TeamPrefab = player.TeamPrefab;
        // The player may not see round a corner to the ally's cell; the monster does.
        ally.Cell.Reveal();
        AI ai = monsterActor.gameObject.AddComponent<AI>();

        SkillDecisions decisions = new SkillDecisions();
        decisions.Collect(monsterActor, 6, null);
        // The player and the ally are both beside the monster and hostile to it, in reach of the
        // bite and the bolt.
        Assert.Equal(2, decisions.GetNumOptions(SkillDecisions.OptionType.Ranged));
        Assert.Equal(2, decisions.GetNumOptions(SkillDecisions.OptionType.Melee));
        Actor nearest = decisions.GetClosestTargetForOptionByPath(ai, SkillDecisions.OptionType.Melee);
        // The nearest melee target by path stands one tile from the monster.
        Assert.Equal(1, nearest.TileDistanceTo(monsterActor));

        // Collecting for a null actor replaces the earlier options with none, so even the NumTypes
        // count reads zero.
        decisions.Collect(null, 6, null);
        Assert.Equal(0, decisions.GetNumOptions(SkillDecisions.OptionType.NumTypes));
    }

    [Fact]
    public void AUseThatSucceedsClearsTheStrikeQueuedAfterIt()
    {
        Player player = Boot.Gauntlet(out s_prefabs, out s_monsters);
        Actor enemy = monster(player, 100f, withAI: false);
        Actor lever = new GameObject("Lever").AddComponent<Actor>();
        lever.gameObject.AddComponent<Usable>();
        lever.transform.SetParent(s_prefabs, false);
        // The lever variable now points at the placed instance; the one under the prefab root
        // stays as the spec's source.
        lever = player.Map.CreateActorAtCoord(new ActorSpec(lever), Boot.OpenAround(player));
        // The blocking use is pushed before the strike and costs one action point.
        player.CommandStack.Push(ActionManager.Instance.NewActionUse(player, lever.Coord, Interact.Method.Tap, TurnAction.Run.Blocking, TurnAction.ActionPointCost.One));
        strike(player, enemy);
        Boot.Frames(3);
        // Unchanged health shows the strike queued after the use was dropped once the use
        // succeeded.
        Assert.Equal(100f, enemy.Properties.GetFloat(Property.Health));
    }
}
