/*
 * Drives enemy agents, followers, pets, eggs and quest actions through a full gauntlet game. start
 * boots the scene, keeps the test prefab root and list alive across the new game's scene loads,
 * starts the game, and then moves the player onto a freshly generated open map with a party
 * inventory. The turns helper queues a pass and gives it three frames, so monsters, followers and
 * eggs act between the player's passes. The other helpers build prefabs under the shared root,
 * place them at rank 1 and put followers in the party. Tests that look at the host's own enemies
 * edit those prefabs in place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AssemblyCSharp;
using UnityEngine;
using Xunit;

/// <summary>
/// A follower whose roster time a test can set, as if it had gone to the roster back then.
/// </summary>
public class RosterFollower : Follower
{
    /// <summary>
    /// Overwrites the protected time the follower entered the roster, so recovery time can be
    /// checked without waiting.
    /// </summary>
    public void EnteredRosterAt(DateTime time)
    {
        m_addedToRosterTime = time;
    }
}

/// <summary>
/// A quest action that counts its runs and always completes, so a test can see when and how often a
/// quest fires it.
/// </summary>
public class CountingAction : QuestAction
{
    public int Runs;

    protected override Result doTryAction(Quest quest, Quest.Event questEvent)
    {
        Runs++;
        return Result.Complete;
    }
}

/// <summary>
/// A quest condition whose result the test sets through Holds.
/// </summary>
public class SwitchCondition : QuestCondition
{
    public bool Holds;

    public override bool TestCondition(Quest quest, Quest.Event questEvent)
    {
        return Holds;
    }
}

public class AgentTests
{
    static Transform s_prefabs;
    static TestPrefabList s_list;
    /// <summary>
    /// Made after the new game starts and shared by the helpers and tests.
    /// </summary>
    static Team s_monsters;
    /// <summary>
    /// The party inventory start creates; follower puts each follower in it.
    /// </summary>
    static Inventory s_party;

    static T prefab<T>(string name) where T : Component
    {
        return Boot.Prefab<T>(name, s_prefabs, s_list);
    }

    /// <summary>
    /// A new gauntlet game whose player stands at (5,5) of an open 20 by 20 map (floor from 1 to
    /// 18 each way), with a party inventory. savedPrefabs makes the prefabs a save must find.
    /// </summary>
    static Player start(Action savedPrefabs = null)
    {
        Boot.Scene(() =>
        {
            s_list = new GameObject("TestPrefabList").AddComponent<TestPrefabList>();
            s_prefabs = Boot.NewPrefabs();
            // They outlive the scene loads of a new game, as the boot prefabs do.
            UnityEngine.Object.DontDestroyOnLoad(s_list);
            UnityEngine.Object.DontDestroyOnLoad(s_prefabs);
            // Prefabs a save must resolve are made here, in the same callback and list as the
            // rest.
            savedPrefabs?.Invoke();
        });
        // Each NewGame call builds the player and the first map that the rest of start reuses.
        Game.Instance.NewGame(GameSettings.Mode.Gauntlet);
        s_monsters = prefab<Team>("Monsters");
        Player player = Player.GetPlayer(Player.Index.One);
        Map cave = (Map)Map.Instance;
        Map map = new GameObject("Open").AddComponent<Map>();
        // The open map reuses the level and level spec of the map the new game made, so only the
        // layout differs.
        map.Initialize(cave.Level, cave.LevelSpec, 1);
        DebugDungeonGenerator generator = new GameObject("Generator").AddComponent<DebugDungeonGenerator>();
        generator.Width = generator.Height = 20;
        Assert.True(generator.Generate(map, new System.Random(1), null));
        player.ChangeMap(map, new MapCoord(5, 5));
        InventoryPrototype party = prefab<InventoryPrototype>("Party");
        party.Id = Inventory.Id.Followers;
        party.Capacity = 4;
        // Creates the party inventory from this prototype on the player; the true argument is
        // passed through as given.
        s_party = player.GetInventoryByPrototype(party, true);
        return player;
    }

    static void turns(Player player, int count)
    {
        for (int i = 0; i < count; i++)
        {
            // Each pass gets three frames to finish, with the other actors' answering moves,
            // before the next one is queued.
            player.CommandStack.Push(ActionManager.Instance.NewActionPass(player, true, false));
            Boot.Frames(3);
        }
    }

    static T skill<T>(string name) where T : SkillPrototype
    {
        return Boot.Skill<T>(name, s_prefabs, s_list);
    }

    /// <summary>
    /// A skill its user aims at itself, as a teleport or a hatch is.
    /// </summary>
    static T selfSkill<T>(string name) where T : SkillPrototype
    {
        T skill = skill<T>(name);
        // Allowing the user as a target without requiring a hostile target lets the skill aim at
        // its own user.
        skill.AllowTargetSelf = true;
        skill.RequireHostileToTargetActor = false;
        return skill;
    }

    static T actor<T>(string name, Team team, params Type[] components) where T : Actor
    {
        T actor = prefab<T>(name);
        actor.TeamPrefab = team;
        // Every test actor borrows the player's actor class.
        actor.ActorClassPrefab = Player.GetPlayer(Player.Index.One).ActorClassPrefab;
        foreach (Type type in components)
        {
            // Components are added in the order given.
            actor.gameObject.AddComponent(type);
        }
        return actor;
    }

    static Actor place(Actor prefab, MapCoord coord)
    {
        ActorSpec spec = new ActorSpec(prefab);
        spec.Rank = 1;
        return Player.GetPlayer(Player.Index.One).Map.CreateActorAtCoord(spec, coord);
    }

    /// <summary>
    /// A follower of the player's team in the player's party, standing at coord.
    /// </summary>
    static T follower<T>(Player player, MapCoord coord) where T : Follower
    {
        T prefab = actor<T>("Follower", player.TeamPrefab, typeof(Combat), typeof(Locomotor), typeof(FollowerAI));
        prefab.RevealRadiusInTiles = 1;
        T follower = (T)place(prefab, coord);
        // A follower not placed in the party fails the test at once.
        Assert.True(follower.ChangeInventoryLocation(new InventoryLocation(s_party, -1)));
        return follower;
    }

    [Fact]
    public void AnEnemyAgentTakesItsQualitysScaleAndAffixesStrikesOnItsTurnAndDiesHoldingAWeaponItHasNoWardrobeFor()
    {
        Player player = start();
        AffixPrototype rich = prefab<AffixPrototype>("Rich");
        // The Rich affix gives 7 gold.
        rich.PropertyInitialValues.Add(new PropertyInitialValue { Definition = PropertyDefinitionManager.Instance.GetDefinition(Property.Gold), IntValueMin = 7 });
        AffixGroup group = prefab<AffixGroup>("Wealth");
        group.Affixes.Add(rich);
        CombatManager.Instance.AllCombatAffixGroups = prefab<AutoAffixGroupSet>("AffixGroups");
        // With only the Wealth group, holding only Rich, any affix the quality draws is Rich.
        CombatManager.Instance.AllCombatAffixGroups.Set = new List<AffixGroup> { group };
        CombatQuality elite = prefab<CombatQuality>("Elite");
        elite.ActorScale = 1.5f;
        elite.AffixCount = 1;
        Agent wolf = actor<Agent>("Wolf", s_monsters, typeof(Combat), typeof(AI));
        wolf.GetComponent<Combat>().SkillPrototypes.Add(skill<SkillPrototype>("Bite"));

        Agent agent = (Agent)place(wolf, new MapCoord(6, 5));
        // Elite scales the agent by 1.5 and draws one affix, so the agent grows and carries 7
        // gold.
        agent.ChangeQuality(elite, true);
        Assert.Equal(1.5f, agent.Trans.localScale.y);
        Assert.Equal(7, agent.Properties.GetInt(Property.Gold));
        turns(player, 1);
        // The wolf bit back: 10 damage at rank 1 against 10 defense.
        Assert.Equal(95f, player.Properties.GetFloat(Property.Health));

        // Back in a pool, the agent loses its affixes and is drawn at its own size again.
        agent.OnReturningToPool();
        Assert.Equal(1f, agent.Trans.localScale.y);
        Assert.False(agent.Properties.HasProperty(Property.Gold));

        InventoryPrototype hand = player.GetInventoryById(Inventory.Id.HandWeapon).Prototype;
        // With a hand weapon inventory the second wolf can hold and equip the blade.
        wolf.InventoryPrototypes = new List<InventoryPrototype> { hand };
        Agent armed = (Agent)place(wolf, new MapCoord(7, 5));
        Weapon blade = prefab<Weapon>("Blade");
        blade.ActorClassPrefab = hand.ActorClassPrefab;
        blade.WardrobeEffectPrefab = prefab<WardrobeEffect>("Glow");
        Weapon held = (Weapon)player.Map.CreateActor(new ActorSpec(blade));
        Assert.True(held.ChangeInventoryLocation(new InventoryLocation(armed.GetInventoryById(Inventory.Id.HandWeapon), 0)) && held.Equip(true, Equipment.EquipOption.None));
        // Killing an agent that holds the blade with its wardrobe effect must still leave it dead.
        armed.Kill(player, Combat.ChangeHealthFlags.None);
        Assert.False(armed.IsAlive());
    }

    [Fact]
    public void AMonsterMadeWithADoubleDamageQualityBitesTwiceAsHardAsAPlainOne()
    {
        Player player = start();
        // No defense, so a bite takes off what it deals.
        player.DefenseMultiplier = 0f;
        CombatQuality champion = prefab<CombatQuality>("Champion");
        champion.DamageMultiplier = 2f;
        Agent wolf = actor<Agent>("Wolf", s_monsters, typeof(Combat), typeof(AI));
        wolf.GetComponent<Combat>().SkillPrototypes.Add(skill<SkillPrototype>("Bite"));

        // The plain wolf's bite is measured first as a baseline.
        Actor plain = place(wolf, new MapCoord(6, 5));
        turns(player, 1);
        float plainHit = 100f - player.Properties.GetFloat(Property.Health);
        Assert.True(plainHit > 0f);
        // The plain wolf is removed so only the champion bites next turn.
        plain.Destroy();
        ActorSpec spec = new ActorSpec(wolf);
        spec.Rank = 1;
        // The champion quality is set through the spec instead of being applied after creation.
        spec.QualityPrefab = champion;
        player.Map.CreateActorAtCoord(spec, new MapCoord(6, 5));
        // Health is reset so both hits are measured from 100.
        player.Properties.SetFloat(Property.Health, 100f);
        turns(player, 1);
        // The doubled multiplier doubles the damage taken.
        Assert.Equal(2f * plainHit, 100f - player.Properties.GetFloat(Property.Health));
    }

    [Fact]
    public void AFollowerFarFromItsOwnerTeleportsToTheFirstOpenCellBesideIt()
    {
        Player player = start();
        CombatManager.Instance.TeleportToOwnerSkillPrototype = selfSkill<TeleportToOwnerSkillPrototype>("Teleport");
        // The player goes to the corner floor cell, far from where the follower is placed.
        player.TeleportTo(new MapCoord(1, 1));
        Follower follower = follower<Follower>(player, new MapCoord(10, 10));

        turns(player, 1);
        // The row above the player and the cell left of it are wall, so (2,1) is the first open one.
        Assert.Equal(new MapCoord(2, 1), follower.Coord);
    }

    [Fact]
    public void AFollowerInSightWalksTowardsItsOwner()
    {
        Player player = start();
        CombatManager.Instance.TeleportToOwnerSkillPrototype = selfSkill<TeleportToOwnerSkillPrototype>("Teleport");
        Follower follower = follower<Follower>(player, new MapCoord(10, 5));

        turns(player, 1);
        // Starting five tiles off at (10,5), one step brings the follower to four.
        Assert.Equal(4, follower.TileDistanceTo(player));
    }

    [Fact]
    public void AFollowerLeftBehindADiagonalStepStepsIntoItsOwnersLastCell()
    {
        Player player = start();
        player.TeleportTo(new MapCoord(6, 4));
        // The two teleports leave (6,4) as the player's previous cell and (5,5) as its current
        // one.
        player.TeleportTo(new MapCoord(5, 5));
        Follower follower = follower<Follower>(player, new MapCoord(5, 4));

        turns(player, 1);
        // Though already beside the player, the follower steps into that previous cell.
        Assert.Equal(new MapCoord(6, 4), follower.Coord);
    }

    [Fact]
    public void AFollowerTapsADetectedTrapInItsWayInsteadOfSteppingOnIt()
    {
        Player player = start();
        Follower follower = follower<Follower>(player, new MapCoord(5, 3));
        // Walls on both sides leave the trap's cell as the follower's only way towards the player.
        player.Map.AddWall(4, 4);
        player.Map.AddWall(6, 4);
        Actor trap = place(actor<Actor>("Trap", s_monsters, typeof(TrapUse)), new MapCoord(5, 4));
        TrapUse trapUse = (TrapUse)trap.Usable;
        trapUse.IsDetected = true;

        turns(player, 1);
        // While the trap is detected the follower stays put instead of stepping on it.
        Assert.Equal(new MapCoord(5, 3), follower.Coord);
        trapUse.IsDetected = false;
        turns(player, 1);
        // Once undetected, the follower walks onto the trap's cell.
        Assert.Equal(new MapCoord(5, 4), follower.Coord);
    }

    [Fact]
    public void InStoryModeAFallenFollowersGhostTakesItsTurnsUntilItsFormEndsAndARecruitableOneRecoversOnItsRoster()
    {
        Player player = start();
        GameSettings.Instance.SetGameMode(GameSettings.Mode.Story);
        ModifierPrototype ghostForm = prefab<ModifierPrototype>("GhostForm");
        // Ghost form lasts five turns.
        ghostForm.DurationInTurnsDefault = 5;
        CombatManager.Instance.GhostFormModPrototype = ghostForm;
        Inventory rosterInventory = player.GetInventoryById(Inventory.Id.FollowerRoster);

        Follower ghost = follower<Follower>(player, new MapCoord(4, 5));
        ghost.GhostOnDie = true;
        // A follower set to ghost on death becomes a ghost at 1 health, counts as not alive and
        // stays in the party.
        ghost.Kill(null, Combat.ChangeHealthFlags.None);
        Assert.True(ghost.IsGhost);
        Assert.False(ghost.IsAlive());
        Assert.Equal(1f, ghost.Properties.GetFloat(Property.Health));
        Assert.Same(s_party, ghost.InventoryLocation.Inventory);

        RosterFollower recruit = follower<RosterFollower>(player, new MapCoord(6, 5));
        recruit.Recruitable = true;
        recruit.Kill(null, Combat.ChangeHealthFlags.None);
        // A recruitable follower stays in the party right after falling.
        Assert.Same(s_party, recruit.InventoryLocation.Inventory);
        // One second's delay and one second's fade, at sixty frames a second.
        Boot.Frames(125);
        // After the delay it sits in the roster, alive, with nearly twenty minutes of recovery
        // left.
        Assert.Same(rosterInventory, recruit.InventoryLocation.Inventory);
        Assert.True(recruit.IsAlive());
        Assert.InRange(recruit.RecoveryTimeRemaining, TimeSpan.FromMinutes(19), TimeSpan.FromMinutes(20));

        // Back-dating the roster entry by 15 minutes leaves between 4 and 5 minutes of recovery;
        // 21 minutes leaves zero.
        recruit.EnteredRosterAt(DateTime.Now - TimeSpan.FromMinutes(15));
        Assert.InRange(recruit.RecoveryTimeRemaining, TimeSpan.FromMinutes(4), TimeSpan.FromMinutes(5));
        recruit.EnteredRosterAt(DateTime.Now - TimeSpan.FromMinutes(21));
        Assert.Equal(TimeSpan.Zero, recruit.RecoveryTimeRemaining);

        // The ghost takes its turns while its form counts down, then lives again.
        turns(player, 1);
        // The ghost acted on the turn just taken.
        Assert.Equal(ActionManager.Instance.CurrentTurn, ghost.LastActionTurn);
        // After four more turns, five in all, the form has run out and the follower lives again.
        turns(player, 4);
        Assert.False(ghost.IsGhost);
        Assert.True(ghost.IsAlive());
    }

    [Fact]
    public void AFollowersFallInTheDungeonIsToldOnlyTheFirstTime()
    {
        Player player = start();
        GameSettings.Instance.SetGameMode(GameSettings.Mode.Story);
        Follower follower = follower<Follower>(player, new MapCoord(4, 5));
        follower.GhostOnDie = true;
        string log = Boot.LogOf(() =>
        {
            follower.Kill(null, Combat.ChangeHealthFlags.None);
            Boot.Tap();
            // Ten turns of ghost form, then a second fall.
            turns(player, 10);
            Assert.False(follower.IsGhost);
            follower.Kill(null, Combat.ChangeHealthFlags.None);
            Boot.Frames(5);
        });
        // Despite two falls, the message appears on exactly one log line.
        Assert.Single(log.Split('\n'), line => line.Contains("A fallen companion lingers as a ghost"));
        // The second fall still turns the follower into a ghost.
        Assert.True(follower.IsGhost);
    }

    [Fact]
    public void ASkillHitsOnlyATargetStillInReachAndARangedOneFacesItsFarTargetWithoutAnError()
    {
        Player player = start();
        // The dummy stands at (9,5), four tiles from the player at (5,5).
        Actor dummy = place(actor<Actor>("Dummy", s_monsters, typeof(Combat)), new MapCoord(9, 5));
        dummy.Properties.SetFloat(Property.Health, 100f);
        SkillPrototype bolt = skill<SkillPrototype>("Bolt");
        // A range of 4 just reaches the dummy.
        bolt.MaxRangeInTiles = 4;

        player.CommandStack.Push(ActionManager.Instance.NewActionSkill(player, player.Combat.EquippedSkills[0], new CombatTarget(dummy), Interact.Method.Tap, ActionSkill.InitFlag.None));
        Boot.Frames(3);
        // The strike reaches one tile, the dummy stands four off.
        Assert.Equal(100f, dummy.Properties.GetFloat(Property.Health));
        player.CommandStack.Push(ActionManager.Instance.NewActionSkill(player, bolt.NewInstance(player), new CombatTarget(dummy), Interact.Method.Tap, ActionSkill.InitFlag.None));
        // No error is logged while the bolt aims at its far target.
        Assert.DoesNotContain("Error:", Boot.LogOf(() => Boot.Frames(3)));
        Assert.Equal(95f, dummy.Properties.GetFloat(Property.Health));
    }

    [Fact]
    public void AFrozenMonsterDoesNotStepAndAnInvisiblePlayerIsNotBitten()
    {
        Player player = start();
        Agent wolf = actor<Agent>("Wolf", s_monsters, typeof(Combat), typeof(Locomotor), typeof(AI));
        wolf.GetComponent<Combat>().SkillPrototypes.Add(skill<SkillPrototype>("Bite"));
        Actor frozen = place(wolf, new MapCoord(8, 5));
        Actor free = place(wolf, new MapCoord(5, 8));
        // The freeze lasts three turns.
        frozen.AddModifier(prefab<FreezeModifierPrototype>("Freeze"), null, 3);
        turns(player, 1);
        Assert.Equal(new MapCoord(8, 5), frozen.Coord);
        // The free wolf came one tile closer, from three tiles to two, while the frozen one
        // stayed.
        Assert.Equal(2, free.TileDistanceTo(player));

        // The host's monsters don't bite what they can't see.
        free.Destroy();
        // The skeleton is the first enemy kind of the host's first location theme.
        Actor skeleton = place(Game.Instance.GauntletManagerPrefab.FirstLocationThemePrefab.EnemyPrefabs[0], new MapCoord(4, 5));
        Modifier invisible = player.AddModifier(prefab<InvisibleModifierPrototype>("Invisible"), player, 3);
        turns(player, 1);
        Boot.Frames(Boot.AttackFrames);
        Assert.Equal(100f, player.Properties.GetFloat(Property.Health));
        // Disabling the modifier makes the player visible again.
        invisible.Enable(false);
        // Seen again, it walks back if it wandered off, and bites.
        for (int i = 0; i < 3; i++)
        {
            turns(player, 1);
            Boot.Frames(Boot.AttackFrames);
        }
        Assert.True(player.Properties.GetFloat(Property.Health) < 100f);
    }

    [Fact]
    public void AShadesFadeIsAimedAtItselfOrAFriendButNeverAtItsFoe()
    {
        Player player = start();
        Actor kind = Game.Instance.GauntletManagerPrefab.LevelChainPrefabs[1].LocationThemePrefab.EnemyPrefabs.Find(a => a.name == "Shade");
        Actor shade = place(kind, new MapCoord(6, 5));
        Actor friend = place(kind, new MapCoord(7, 5));
        // The second equipped skill is taken as the shade's fade.
        Skill fade = shade.Combat.EquippedSkills[1];
        // The fade's modifier is put on the shade itself, as if it had just faded.
        shade.AddModifier(((ModifierSkillPrototype)fade.Prototype).ModifierPrototype, shade, 3);

        Skill.TargetQuery foe = new Skill.TargetQuery(new CombatTarget(player));
        // CanTarget writes its verdict into the query's Result.
        fade.CanTarget(ref foe);
        Assert.False(foe.Result.IsSuccess());
        Skill.TargetQuery other = new Skill.TargetQuery(new CombatTarget(friend));
        fade.CanTarget(ref other);
        Assert.True(other.Result.IsSuccess());
    }

    /// <summary>
    /// The host's egg, whose hatch has only the one effect.
    /// </summary>
    static HatchAI egg(HatchAI.EffectId effect)
    {
        // Finds the first enemy kind with a HatchAI in the second chain's theme and cuts its
        // effects to the given one with weight 1; this edits the shared prefab, so a later call
        // changes eggs placed afterwards. Returns null if no kind hatches.
        foreach (Actor kind in Game.Instance.GauntletManagerPrefab.LevelChainPrefabs[1].LocationThemePrefab.EnemyPrefabs)
        {
            HatchAI hatch = kind.GetComponent<HatchAI>();
            if (hatch != null)
            {
                hatch.Effects = new List<HatchAI.Effect> { new HatchAI.Effect { EffectId = effect, Weight = 1 } };
                return hatch;
            }
        }
        return null;
    }

    [Fact]
    public void EggsHatchThreeToFiveTurnsAfterTheyAreReadyInFieldsOrASummonedEnemy()
    {
        Player player = start();
        Actor wolf = actor<Actor>("Wolf", s_monsters, typeof(Combat));
        // The wolf joins the map's populated enemies, which the summon draws from.
        player.Map.GeneratorPopulatedEnemyPrefabs.Add(wolf);
        HatchAI hatch = egg(HatchAI.EffectId.ElectricFields);
        Actor field = hatch.ElectricFieldPrefab;

        Actor seen = place(hatch.Actor, new MapCoord(7, 7));
        // The first egg was already placed with electric fields; eggs placed from now on summon an
        // enemy.
        egg(HatchAI.EffectId.SummonEnemy);
        // Beyond the player's sight: it hatches at the start of its turn, unseen.
        Actor unseen = place(hatch.Actor, new MapCoord(16, 16));
        turns(player, 2);
        // After two turns neither egg has hatched.
        Assert.True(seen.IsAlive() && unseen.IsAlive());
        turns(player, 3);
        // After five turns both have hatched, whether seen or unseen.
        Assert.False(seen != null && seen.IsAlive());
        Assert.False(unseen != null && unseen.IsAlive());

        List<Actor> fields = player.Map.Actors.Where(a => a != null && a.ParentPrefab == field).ToList();
        // The seen egg left 3 or 4 fields, one on its own cell and all within a tile of it, lit in
        // the field colour.
        Assert.InRange(fields.Count, 3, 4);
        Assert.Contains(fields, a => a.Coord == new MapCoord(7, 7));
        Assert.All(fields, a => Assert.True((a.Coord - new MapCoord(7, 7)).Length <= 1 && a.TileLight.Color == hatch.ElectricFieldColor));
        // The unseen egg summoned a wolf on its own cell.
        Assert.Contains(player.Map.Actors, a => a != null && a.ParentPrefab == wolf && a.Coord == new MapCoord(16, 16));
        // The fields live FieldLifetimeInTurnsMin to FieldLifetimeInTurnsMax turns, counted from the hatch.
        turns(player, 3);
        // Three turns later, eight in all, no field remains.
        Assert.DoesNotContain(player.Map.Actors, a => a != null && a.ParentPrefab == field);
    }

    [Fact]
    public void AnEggKilledUnhatchedSplatsAndACopyKeepsItsHatchTurn()
    {
        Player player = start();
        Actor wolf = actor<Actor>("Wolf", s_monsters, typeof(Combat));
        player.Map.GeneratorPopulatedEnemyPrefabs.Add(wolf);
        HatchAI hatch = egg(HatchAI.EffectId.SummonEnemy);
        // Capping the hatch at 3 turns fixes when the later egg hatches.
        hatch.HatchInTurnsMax = 3;

        Actor killed = place(hatch.Actor, new MapCoord(7, 7));
        // Killing an egg before it hatches leaves a splat effect on its cell.
        killed.Kill(null, Combat.ChangeHealthFlags.None);
        Assert.Contains(player.Map.Actors, a => a != null && a.ParentPrefab == hatch.SplatEffectPrefab && a.Coord == new MapCoord(7, 7));

        Actor laid = place(hatch.Actor, new MapCoord(16, 16));
        turns(player, 2);
        // The clone is made after two turns and placed on the original's cell once the original is
        // gone.
        Actor copy = laid.Clone();
        laid.Destroy();
        copy.ChangeMap(player.Map, new MapCoord(16, 16));
        // Due on turn 3 as saved, not three turns after the copy was made.
        turns(player, 1);
        Assert.Contains(player.Map.Actors, a => a != null && a.ParentPrefab == wolf && a.Coord == new MapCoord(16, 16));
    }

    [Fact]
    public void AMonsterHatchedOnAMapTakesTheMapsRankAndItsHealth()
    {
        Player player = start();
        Actor dreamer = Game.Instance.GauntletManagerPrefab.LevelChainPrefabs[1].LocationThemePrefab.EnemyPrefabs.Find(a => a.name == "Dreamer");
        // The dreamer joins the map's populated enemies for the summon.
        player.Map.GeneratorPopulatedEnemyPrefabs.Add(dreamer);
        HatchAI hatch = egg(HatchAI.EffectId.SummonEnemy);
        hatch.HatchInTurnsMax = 3;

        place(hatch.Actor, new MapCoord(16, 16));
        turns(player, 3);
        Actor hatched = player.Map.Actors.First(a => a != null && a.ParentPrefab == dreamer);
        // The hatched dreamer takes the map level's rank as its base rank and has health.
        Assert.Equal(player.Map.Level.Rank, hatched.GetRankBase());
        Assert.True(hatched.Properties.GetFloat(Property.Health) > 0f);
    }

    [Fact]
    public void PetsTakePetNamesAndLoadTheirRosterStateFromArchivesBeforeAndAfterFollowerRecruits()
    {
        Pet petPrefab = null;
        // The pet prefab is made in start's scene callback, so the archive read below can resolve
        // it.
        Player player = start(() => petPrefab = prefab<Pet>("Pet"));
        QuestManager.Instance.AllFollowerPetNames = prefab<AutoSavedLocalizedTextSet>("PetNames");
        SavedLocalizedText rex = prefab<SavedLocalizedText>("Rex");
        rex.Text = "Rex";
        SavedLocalizedText tib = prefab<SavedLocalizedText>("Tib");
        tib.Text = "Tib";
        // Two pet names to choose from.
        QuestManager.Instance.AllFollowerPetNames.Set = new List<SavedLocalizedText> { rex, tib };
        Pet first = (Pet)place(petPrefab, new MapCoord(4, 5));
        first.ChangeInventoryLocation(new InventoryLocation(s_party, -1));
        // Only the first pet is in the party when it chooses a name; the second chooses without
        // being in it.
        first.ChooseName(player);
        Pet second = (Pet)place(petPrefab, new MapCoord(6, 5));
        second.ChooseName(player);
        // The pets end with different names, compared in sorted order.
        Assert.Equal(new[] { "Rex", "Tib" }, new[] { first.TranslateDisplayName(), second.TranslateDisplayName() }.OrderBy(n => n));

        Pet pet = (Pet)place(petPrefab, new MapCoord(5, 6));
        // A pet made ready has no recovery time left, which both reads must keep.
        pet.MakeReadyNow();
        MemoryStream stream = new MemoryStream();
        Actor written = pet;
        Assert.True(Actor.TransferToFromArchive(ref written, new Archive(Archive.Mode.Write, stream, ArchiveComponentStore.Instance, Archive.Flag.None)));
        byte[] current = stream.ToArray();
        // Before FollowerRecruits the pet wrote the same fields itself, and there was no name flag
        // (the last byte) yet.
        byte[] old = current.Take(current.Length - 1).ToArray();
        // The test writes a version just before FollowerRecruits over the leading two bytes, as a
        // short, to match the shortened data.
        BitConverter.GetBytes((short)(SaveGameVersion.FollowerRecruits - 1)).CopyTo(old, 0);
        foreach (byte[] bytes in new[] { current, old })
        {
            Actor read = null;
            Assert.True(Actor.TransferToFromArchive(ref read, new Archive(Archive.Mode.Read, new MemoryStream(bytes), ArchiveComponentStore.Instance, Archive.Flag.AssignNewActorIds)));
            // Current and older data both load with no recovery time left.
            Assert.Equal(TimeSpan.Zero, ((Pet)read).RecoveryTimeRemaining);
        }
    }

    [Fact]
    public void AQuestActionRunsInItsModeOnceItsConditionsHoldAndChainsItsNextAction()
    {
        Player player = start();
        SwitchCondition condition = prefab<SwitchCondition>("Condition");
        CountingAction action = prefab<CountingAction>("Action");
        // Barred from gauntlet mode, the action cannot run in this game yet.
        action.AllowGauntletMode = false;
        action.Conditions = new List<QuestCondition> { condition };
        action.NextActionPrefab = prefab<CountingAction>("Next");
        QuestPrototype prototype = prefab<QuestPrototype>("Quest");
        prototype.ActionPrefabs.Add(action);
        Quest quest = new Quest { Id = (Quest.IID)1, Prototype = prototype };
        // A quest is accepted once; a second accept is refused.
        Assert.True(quest.Accept(player.Quests));
        Assert.False(quest.Accept(player.Quests));
        Actor target = place(actor<Actor>("Dummy", s_monsters, typeof(Combat)), new MapCoord(6, 5));
        Quest.Event skillCompleted = new Quest.Event(Quest.Event.Id.PlayerSkillCompleted, player);

        condition.Holds = true;
        // The condition holds but gauntlet mode is barred, so nothing runs.
        player.Quests.SendEvent(skillCompleted);
        action.AllowGauntletMode = true;
        condition.Holds = false;
        // Gauntlet mode is allowed but the condition fails, so nothing runs.
        player.Quests.SendEvent(skillCompleted);
        Assert.Equal(0, action.Runs);
        condition.Holds = true;
        // A completed strike is sent to the player's quests.
        player.CommandStack.Push(ActionManager.Instance.NewActionSkill(player, player.Combat.EquippedSkills[0], new CombatTarget(target), Interact.Method.Tap, ActionSkill.InitFlag.None));
        // A completed strike sends the event, running the action once and then its chained next
        // action once.
        Boot.Frames(Boot.AttackFrames);
        Assert.Equal(1, action.Runs);
        Assert.Equal(1, ((CountingAction)action.NextActionPrefab).Runs);
        // As one-shot, two more events add only one more run, leaving 2.
        action.OneShot = true;
        player.Quests.SendEvent(skillCompleted);
        player.Quests.SendEvent(skillCompleted);
        Assert.Equal(2, action.Runs);
    }
}
