/*
 * Exercises the modifier system on a fresh gauntlet level. Each test calls start to build the
 * monster prefabs and load the level, and place to put a full-health copy of one near the player.
 * It then builds modifier prototypes with modifier, and casting skills with skill, and drives
 * turns by having the player strike with its first equipped skill. Assertions read the modifier
 * list, the per-prototype counts and the actor properties. The static fields carry the prefab
 * root, the prefab list and the two monster prefabs from start's setup callback to every helper,
 * so start must run before any other helper in a test.
 */
using System.Collections.Generic;
using AssemblyCSharp;
using UnityEngine;
using Xunit;

public class ModifierTests
{
    /// <summary>
    /// Parent transform of every prefab made through prefab; set in start's setup callback and kept
    /// alive across the scene load.
    /// </summary>
    static Transform s_prefabs;
    /// <summary>
    /// Prefab list that is passed with s_prefabs to Boot.Prefab and Boot.Skill; it is also kept
    /// across the scene load.
    /// </summary>
    static TestPrefabList s_list;
    /// <summary>
    /// Monster prefab with a bite skill and an AI component; the freeze test places it where a
    /// target must hit back.
    /// </summary>
    static Agent s_monster;
    /// <summary>
    /// Same build as s_monster but without the AI component; most tests place copies of it as
    /// passive targets to strike or modify.
    /// </summary>
    static Agent s_bag;

    /// <summary>
    /// A new gauntlet's first level with the host's player on it. The monsters, and what
    /// addPrefabs makes, are made before the first frame and kept across scene loads, so the
    /// component store finds them.
    /// </summary>
    static Player start(System.Action addPrefabs = null)
    {
        Boot.Scene(() =>
        {
            s_list = new GameObject("TestPrefabList").AddComponent<TestPrefabList>();
            s_prefabs = Boot.NewPrefabs();
            // Both are kept across the scene load, so the prefabs under them, and the static
            // fields pointing at them, still exist once NewGame has loaded the level.
            Object.DontDestroyOnLoad(s_list);
            Object.DontDestroyOnLoad(s_prefabs);
            // Both monster prefabs share this Monsters team prefab and differ only in the withAI
            // flag.
            Team monsters = prefab<Team>("Monsters");
            s_monster = agent("Monster", monsters, true);
            s_bag = agent("Bag", monsters, false);
            // The callback runs after the monsters exist, so it can already use prefab and the
            // static fields.
            if (addPrefabs != null)
                addPrefabs();
        });
        Game.Instance.NewGame(GameSettings.Mode.Gauntlet);
        // Player one is the actor every test casts and strikes with.
        return Player.GetPlayer(Player.Index.One);
    }

    static T prefab<T>(string name) where T : Component
    {
        // s_prefabs and s_list come from start, so this must only be called from start's callback
        // or after it.
        return Boot.Prefab<T>(name, s_prefabs, s_list);
    }

    /// <summary>
    /// A monster drawn with a wardrobe of one part, biting by its AI when it has one.
    /// </summary>
    static Agent agent(string name, Team team, bool withAI)
    {
        Agent agent = prefab<Agent>(name);
        agent.TeamPrefab = team;
        // Borrows the player prefab's actor class, so the monster needs no class prefab of its
        // own.
        agent.ActorClassPrefab = Game.Instance.PlayerPrefab.ActorClassPrefab;
        // The Combat component's only skill prototype is a bite named after the agent, for example
        // MonsterBite.
        agent.gameObject.AddComponent<Combat>().SkillPrototypes.Add(Boot.Skill<SkillPrototype>(name + "Bite", s_prefabs, s_list));
        if (withAI)
            agent.gameObject.AddComponent<AI>();
        // The wardrobe's single child, Body, is the object part returns; tests read its activeSelf
        // to tell whether the actor is drawn.
        Transform wardrobe = new GameObject("Wardrobe", typeof(Wardrobe)).transform;
        wardrobe.SetParent(agent.transform, false);
        new GameObject("Body").transform.SetParent(wardrobe, false);
        return agent;
    }

    static GameObject part(Actor actor)
    {
        // Returns child 0 of the wardrobe, which for actors made by agent is always the Body
        // object.
        return actor.Wardrobe.transform.GetChild(0).gameObject;
    }

    static Agent place(Player player, Agent prefab, int skip = 0)
    {
        // Rank is fixed at 1, so the health and damage numbers do not vary with any rank roll.
        ActorSpec spec = new ActorSpec(prefab);
        spec.Rank = 1;
        // Boot.OpenAround picks the cell near the player; tests placing a second actor pass skip
        // 1, so it lands on a different cell from the first.
        Agent agent = player.Map.CreateActorAtCoord<Agent>(spec, Boot.OpenAround(player, skip));
        // Health is set to HealthMax so that the burn and shield tests start from a known full
        // bar.
        agent.Properties.SetFloat(Property.Health, agent.Properties.GetFloat(Property.HealthMax));
        return agent;
    }

    static T modifier<T>(string name, params (Property, float)[] values) where T : ModifierPrototype
    {
        T prototype = prefab<T>(name);
        // The prototype gets a fresh PropertyCollectionPrototype and list, so a call with no pairs
        // leaves InitialValues empty.
        prototype.InitialProperties = prototype.gameObject.AddComponent<PropertyCollectionPrototype>();
        prototype.InitialProperties.InitialValues = new List<PropertyInitialValue>();
        foreach ((Property property, float value) in values)
        {
            PropertyInitialValue initialValue = new PropertyInitialValue();
            initialValue.Definition = PropertyDefinitionManager.Instance.GetDefinition(property);
            // Each value fills both the int and the float minimum, the int truncated; for example
            // 0.1 stores 0 and 0.1f.
            initialValue.IntValueMin = (int)value;
            initialValue.FloatValueMin = value;
            prototype.InitialProperties.InitialValues.Add(initialValue);
        }
        return prototype;
    }

    static T skill<T>(string name, ModifierPrototype modifierPrototype, int min, int max) where T : ModifierSkillPrototype
    {
        T prototype = prefab<T>(name);
        // A blank cost and an empty payload list mean a cast carries nothing but the modifier.
        prototype.Cost = new SkillCost();
        prototype.PayloadPrefab = new List<SkillPrototype.Payload>();
        prototype.ModifierPrototype = modifierPrototype;
        // The duration range is min to max turns; the rank test shows a caster at rank 25 landing
        // half-way between them.
        prototype.ModifierDurationInTurnsMin = min;
        prototype.ModifierDurationInTurnsMax = max;
        return prototype;
    }

    static void cast(Player player, AssemblyCSharp.Skill skill, Actor target)
    {
        // The action is only pushed onto the command stack, so callers advance frames afterwards
        // for it to resolve.
        player.CommandStack.Push(ActionManager.Instance.NewActionSkill(player, skill, new CombatTarget(target), Interact.Method.Tap, ActionSkill.InitFlag.None));
    }

    /// <summary>
    /// Turns pass, the player striking the actor in each.
    /// </summary>
    static void turns(Player player, Actor target, int count)
    {
        for (int i = 0; i < count; i++)
        {
            // Each strike uses the player's first equipped skill and is followed by
            // Boot.AttackFrames frames, so one turn finishes before the next cast.
            cast(player, player.Combat.EquippedSkills[0], target);
            Boot.Frames(Boot.AttackFrames);
        }
    }

    static int count(Actor actor, ModifierPrototype prototype)
    {
        // Reads ModifierCountByType keyed by prototype; a three-deep stack counts 3, and a
        // nullified or broken modifier counts 0.
        return actor.Properties.GetInt(Property.ModifierCountByType, new PropertyParam(prototype));
    }

    [Fact]
    public void AnAddReplacesKeepsOrTakesTheLongerModifierAsItsPrototypeStacks()
    {
        Player player = start();
        ModifierCollection modifiers = place(player, s_bag).GetModifiers(true);
        ModifierPrototype last = modifier<ModifierPrototype>("Last");
        ModifierPrototype first = modifier<ModifierPrototype>("First");
        first.StackingBehavior = ModifierPrototype.Stacking.TakeFirst;
        ModifierPrototype longest = modifier<ModifierPrototype>("Longest");
        longest.StackingBehavior = ModifierPrototype.Stacking.TakeLongest;

        // With the default stacking, the second add of last supersedes the 3-turn one, so only
        // newer stays in the list.
        modifiers.AddModifier(last, null, 3);
        Modifier newer = modifiers.AddModifier(last, null, 2);
        // TakeFirst hands back the existing modifier and ignores the 9-turn add.
        Modifier kept = modifiers.AddModifier(first, null, 2);
        Assert.Same(kept, modifiers.AddModifier(first, null, 9));
        // TakeLongest keeps the existing modifier for an equal 4 turns, but the 6-turn add wins
        // and leaves TurnsRemaining at 6.
        Modifier longer = modifiers.AddModifier(longest, null, 4);
        Assert.Same(longer, modifiers.AddModifier(longest, null, 4));
        longer = modifiers.AddModifier(longest, null, 6);
        // Each prototype keeps one entry, in add order, so the list holds three modifiers and
        // ModifierCount is 3.
        Assert.Equal(new[] { newer, kept, longer }, modifiers.Modifiers);
        Assert.Equal(6, longer.TurnsRemaining);
        Assert.Equal(3, modifiers.Owner.Properties.GetInt(Property.ModifierCount));
    }

    [Fact]
    public void ImmunityRefusesAModifierAndANullifierRemovesItsTarget()
    {
        Player player = start();
        Agent bag = place(player, s_bag);
        ModifierPrototype poison = modifier<ModifierPrototype>("Poison");
        ModifierPrototype cure = modifier<ModifierPrototype>("Cure");
        cure.NullifyModifierPrototype = poison;

        bag.AddModifier(poison, null, 3);
        // Adding cure, whose NullifyModifierPrototype is poison, removes poison, leaving poison's
        // count at 0 and cure's at 1.
        bag.AddModifier(cure, null, 3);
        Assert.Equal(0, count(bag, poison));
        Assert.Equal(1, count(bag, cure));
        // Once poison is among the immunities, AddModifier returns null instead of a modifier.
        bag.ModifierImmunities.Add(poison);
        Assert.Null(bag.AddModifier(poison, null, 3));
    }

    [Fact]
    public void AThirdStackedModifierJoinsTheEndOfTheChainAMiddleOneLeavesItAndRemovingNegativesTakesTheWholeStack()
    {
        Player player = start();
        Agent bag = place(player, s_bag);
        ModifierPrototype bleed = modifier<ModifierPrototype>("Bleed");
        bleed.StackingBehavior = ModifierPrototype.Stacking.Stack;

        // With Stack, later adds chain beneath the first: 5, then 2, then 4;
        // MinStackedTurnsRemaining gives the least of the chain, 2.
        Modifier root = bag.AddModifier(bleed, null, 5);
        bag.AddModifier(bleed, null, 2);
        bag.AddModifier(bleed, null, 4);
        Assert.Equal(2, root.MinStackedTurnsRemaining());
        // Destroying the root promotes its child, so the single listed modifier is the 2-turn one
        // with the 4-turn one below it. Modifiers added with a null source are found with
        // Actor.IID.Invalid.
        root.DestroyModifier();
        Modifier second = Assert.Single(bag.GetModifiers().Modifiers);
        Assert.Equal(2, second.TurnsRemaining);
        Assert.Equal(4, second.FindChildModifier(Actor.IID.Invalid).TurnsRemaining);
        Assert.Equal(2, count(bag, bleed));

        Modifier middle = second.FindChildModifier(Actor.IID.Invalid);
        // The new 3-turn add joins the end of the chain; destroying the middle 4-turn one links
        // the 3-turn one directly under second.
        bag.AddModifier(bleed, null, 3);
        middle.DestroyModifier();
        Assert.Same(second, Assert.Single(bag.GetModifiers().Modifiers));
        Assert.Equal(3, second.FindChildModifier(Actor.IID.Invalid).TurnsRemaining);

        // RemoveNegative takes the whole chain, not only its root, and the count drops to 0.
        bag.GetModifiers().RemoveNegative();
        Assert.Empty(bag.GetModifiers().Modifiers);
        Assert.Equal(0, count(bag, bleed));
    }

    [Fact]
    public void ModifiersCountDownEachTurnAndAnActorThatActedGetsOneMore()
    {
        Player player = start();
        Agent bag = place(player, s_bag);
        ModifierPrototype haste = modifier<ModifierPrototype>("Haste");
        // One turn passes first, so the player has already acted when the modifier is added.
        turns(player, bag, 1);

        // The player has acted, so a 2-turn add reports 3; two turns bring it to 1, and the next
        // one removes it.
        Modifier hasted = player.AddModifier(haste, null, 2);
        Assert.Equal(3, hasted.TurnsRemaining);
        turns(player, bag, 2);
        Assert.Equal(1, hasted.TurnsRemaining);
        turns(player, bag, 1);
        Assert.Empty(player.GetModifiers().Modifiers);
        // The removal also brings ModifierCount back to 0.
        Assert.Equal(0, player.Properties.GetInt(Property.ModifierCount));
    }

    [Fact]
    public void AnActorSavesItsSavedModifiersInStackOrder()
    {
        // These prototypes are built inside start's callback, before the first frame, unlike the
        // other tests' prototypes.
        ModifierPrototype bleed = null, blessing = null;
        Player player = start(() =>
        {
            bleed = modifier<ModifierPrototype>("Bleed");
            bleed.StackingBehavior = ModifierPrototype.Stacking.Stack;
            blessing = modifier<ModifierPrototype>("Blessing");
            // Saved false keeps blessing out of what Clone carries over, so the copy holds only
            // the bleed chain.
            blessing.Saved = false;
        });
        Agent bag = place(player, s_bag);
        bag.AddModifier(bleed, null, 5);
        bag.AddModifier(bleed, null, 2);
        bag.AddModifier(bleed, null, 4);
        bag.AddModifier(blessing, null, 3);

        Actor copy = bag.Clone();
        Modifier root = Assert.Single(copy.GetModifiers().Modifiers);
        Assert.Same(bleed, root.Prototype);
        Modifier child = root.FindChildModifier(Actor.IID.Invalid);
        // The chain comes back in add order, 5, 2, 4, and counts 3 on the copy.
        Assert.Equal(new[] { 5, 2, 4 }, new[] { root.TurnsRemaining, child.TurnsRemaining, child.FindChildModifier(Actor.IID.Invalid).TurnsRemaining });
        Assert.Equal(3, count(copy, bleed));
    }

    [Fact]
    public void BurnTakesItsShareOfMaxHealthEachTurnFromTheNextAndItsSpriteGoesBackToThePool()
    {
        Player player = start();
        Agent bag = place(player, s_bag);
        Agent target = place(player, s_bag, 1);
        // A BurningPercentOfMaxHealth of 0.1 makes each tick a tenth of HealthMax; a HealthMax of
        // 50 would give 5.
        BurnModifierPrototype burn = modifier<BurnModifierPrototype>("Burn", (Property.BurningPercentOfMaxHealth, 0.1f));
        burn.BurnDamageTypePrefab = CombatManager.Instance.AllDamageTypePrefabs[0];
        burn.BurnEffectPrefab = new GameObject("Flames").AddComponent<PackedSpriteEx>();
        float health = target.Properties.GetFloat(Property.Health);
        float tick = target.Properties.GetFloat(Property.HealthMax) * 0.1f;

        target.AddModifier(burn, null, 2);
        PackedSpriteEx flames = target.GetComponentInChildren<PackedSpriteEx>();
        // Right after the add, health is unchanged; the first tick comes with the next turn.
        Assert.Equal(health, target.Properties.GetFloat(Property.Health));
        turns(player, bag, 1);
        Assert.Equal(health - tick, target.Properties.GetFloat(Property.Health), 3);
        // The 2-turn burn ends during these turns, so they add only one more tick, for two ticks
        // in all.
        turns(player, bag, 2);
        Assert.Equal(health - 2 * tick, target.Properties.GetFloat(Property.Health), 3);
        // 40 frames after the burn ends, the flames sprite must be inactive.
        Boot.Frames(40);
        Assert.False(flames.gameObject.activeSelf);
    }

    [Fact]
    public void FreezeCancelsTheQueuedActionRestrictsMovementAndEnds()
    {
        Player player = start();
        Agent monster = place(player, s_monster);
        FreezeModifierPrototype freeze = modifier<FreezeModifierPrototype>("Freeze");
        // Min and max are both 2, so the freeze lasts exactly 2 turns whatever the rank.
        ModifierSkillPrototype frost = skill<ModifierSkillPrototype>("Frost", freeze, 2, 2);
        float health = player.Properties.GetFloat(Property.Health);

        // The cast cancels the monster's queued action, so three frames later the player's health
        // is still full.
        cast(player, frost.NewInstance(player), monster);
        Boot.Frames(3);
        Assert.Equal(health, player.Properties.GetFloat(Property.Health));
        Assert.False(monster.IsForcedMovementAllowed());
        // Frozen, it still bites; only its movement is restricted.
        turns(player, monster, 1);
        Assert.False(monster.IsForcedMovementAllowed());
        Assert.True(player.Properties.GetFloat(Property.Health) < health);
        // The second turn ends the freeze, which allows forced movement again and empties the
        // list.
        turns(player, monster, 1);
        Assert.True(monster.IsForcedMovementAllowed());
        Assert.Empty(monster.GetModifiers().Modifiers);
    }

    [Fact]
    public void AFrozenActorThatDiesIsNoLongerFrozen()
    {
        Player player = start();
        Agent bag = place(player, s_bag);
        FreezeModifierPrototype freeze = modifier<FreezeModifierPrototype>("Freeze");
        FreezeModifierPrototype chill = modifier<FreezeModifierPrototype>("Chill");
        chill.RemoveOnDeath = true;
        // freeze has 0 turns and chill has RemoveOnDeath; after Kill, neither leaves a movement
        // restriction or a modifier behind.
        bag.AddModifier(freeze, null, 0);
        bag.AddModifier(chill, null, 3);

        bag.Kill(null, Combat.ChangeHealthFlags.None);
        Assert.Equal(0, bag.Properties.GetInt(Property.MovementRestricted));
        Assert.Equal(0, bag.Properties.GetInt(Property.ModifierCount));
    }

    [Fact]
    public void AGhostStopsBlockingAndOnItsEndIsHealedAndMovedOffAnOccupiedCell()
    {
        Player player = start();
        Agent ghost = place(player, s_bag);
        GhostFormModifierPrototype ghostForm = modifier<GhostFormModifierPrototype>("GhostForm");
        ghostForm.HealOwnerOnDisable = true;
        ghostForm.GhostFormPrefab = prefab<GhostForm>("Flock");
        ghostForm.GhostFormPrefab.FlockAnimator = ghostForm.GhostFormPrefab.gameObject.AddComponent<FlockAnimator>();
        // Health is set to 1, so the heal when the form ends shows as a jump to HealthMax.
        ghost.Properties.SetFloat(Property.Health, 1f);
        CameraManager.Instance.MainCamera.transform.position = player.Trans.position;

        // While in ghost form, the cell stays open and the Body part is hidden.
        ghost.AddModifier(ghostForm, null, 1);
        Assert.True(ghost.Cell.IsOpen());
        Assert.False(part(ghost).activeSelf);
        // The open cell lets the squatter be created on the ghost's own coord. When the 1-turn
        // form ends, the ghost moves off to a cell where it is the only blocker.
        Agent squatter = player.Map.CreateActorAtCoord<Agent>(new ActorSpec(s_bag), ghost.Coord);
        turns(player, squatter, 1);
        Assert.NotSame(squatter.Cell, ghost.Cell);
        Assert.Equal(1, ghost.Cell.NumBlockingActors);
        Assert.True(part(ghost).activeSelf);
        Assert.Equal(ghost.Properties.GetFloat(Property.HealthMax), ghost.Properties.GetFloat(Property.Health));
    }

    [Fact]
    public void InvisibilityBreaksOnASkillStartAnAttackAndASurvivedHit()
    {
        Player player = start();
        Agent bag = place(player, s_bag);
        InvisibleModifierPrototype invisible = modifier<InvisibleModifierPrototype>("Invisible");

        bag.AddModifier(invisible, null, 5);
        Assert.False(part(bag).activeSelf);
        // The strike is a hit the bag survives, which removes the invisibility and shows the Body
        // part again.
        turns(player, bag, 1);
        Assert.Equal(0, count(bag, invisible));
        Assert.True(part(bag).activeSelf);

        // On the player, starting the skill breaks it before any hit lands.
        player.AddModifier(invisible, null, 5);
        turns(player, bag, 1);
        Assert.Equal(0, count(player, invisible));

        bag.AddModifier(invisible, null, 5);
        // A hit dealt directly through DoCombat also breaks it; the payload is freed once the hit
        // has been dealt.
        DamagePayload payload = CombatManager.Instance.NewPayload(bag, bag.TeamPrefab);
        player.Combat.DoCombat(bag, null, payload, Combat.CombatFlag.None);
        payload.Free();
        Assert.Equal(0, count(bag, invisible));
    }

    [Fact]
    public void AShieldAbsorbsHitsFromItsPointsFlashesAnOrbAndCollapsesAtZero()
    {
        Player player = start();
        Agent bag = place(player, s_bag);
        ShieldModifierPrototype shield = modifier<ShieldModifierPrototype>("Shield");
        shield.OrbOnHitPrefab = prefab<Actor>("Orb");
        ShieldOrb orb = shield.OrbOnHitPrefab.gameObject.AddComponent<ShieldOrb>();
        orb.SphereObject = new GameObject("Sphere").transform;
        orb.SphereObject.SetParent(orb.transform, false);
        orb.SphereRenderer = orb.SphereObject.gameObject.AddComponent<MeshRenderer>();
        float health = bag.Properties.GetFloat(Property.Health);

        Modifier raised = bag.AddModifier(shield, player, 5);
        // The multiplier scales the shield to 15 points whatever ShieldPointsMax was before, so
        // the first strike of 10 leaves 5 and the bag loses no health.
        raised.Properties.SetFloat(Property.ShieldPointsMultiplier, 15f / raised.Properties.GetFloat(Property.ShieldPointsMax));
        turns(player, bag, 1);
        Assert.Equal(health, bag.Properties.GetFloat(Property.Health));
        Assert.Equal(5f, raised.Properties.GetFloat(Property.ShieldPointsRemaining), 3);
        // The orb shown on that hit sits in the effects inventory and must be gone after 30
        // frames.
        Inventory effects = bag.Inventories.GetInventoryByPrototype(InventoryManager.Instance.EffectnventoryPrototype, false);
        Assert.Single(effects.EnumerateActors());
        Boot.Frames(30);
        Assert.Empty(effects.EnumerateActors());

        // 5 of the 10 get through, cut by the defense of 10 to 5 * 5 / 15.
        turns(player, bag, 1);
        Assert.Equal(health - 5f / 3f, bag.Properties.GetFloat(Property.Health), 3);
        // The second hit empties the shield, which collapses and counts 0.
        Assert.Equal(0, count(bag, shield));
    }

    [Fact]
    public void ASilencedPlayerGetsTheSpellItHadEquippedBackWhenTheSilenceEnds()
    {
        Player player = start();
        Agent bag = place(player, s_bag);
        SilenceModifierPrototype silence = modifier<SilenceModifierPrototype>("Silence");
        Inventory shortcut = player.GetInventoryById(Inventory.Id.Shortcut);
        Spell spell = (Spell)player.Map.CreateActor(new ActorSpec(prefab<Spell>("Spark")));
        Spell other = (Spell)player.Map.CreateActor(new ActorSpec(prefab<Spell>("Frost")));
        // spark sits in shortcut slot 0 and is equipped; frost sits in slot 1 and is not.
        spell.ChangeInventoryLocation(new InventoryLocation(shortcut, 0));
        other.ChangeInventoryLocation(new InventoryLocation(shortcut, 1));
        spell.Equip(true, Equipment.EquipOption.None);

        // The silence unequips the equipped spell, and its end equips it again.
        player.AddModifier(silence, bag, 1);
        Assert.True(player.IsSilenced());
        Assert.False(spell.IsEquipped);
        turns(player, bag, 1);
        Assert.False(player.IsSilenced());
        Assert.True(spell.IsEquipped);

        // Another spell equipped meanwhile stays.
        player.AddModifier(silence, bag, 1);
        other.Equip(true, Equipment.EquipOption.None);
        turns(player, bag, 1);
        Assert.True(other.IsEquipped);
        // A spell equipped during the silence is kept, and spark is not put back.
        Assert.False(spell.IsEquipped);
    }

    [Fact]
    public void TheEndOfAHallucinationClearsTheHallucinations()
    {
        Player player = start();
        Agent bag = place(player, s_bag);
        Agent phantom = place(player, s_bag, 1);
        // A hallucination made beforehand stands apart from the ones hallucinate creates, yet it
        // is removed when the modifier ends too.
        phantom.SetStatus(Actor.Status.Hallucination, true);
        HallucinateModifierPrototype hallucinate = modifier<HallucinateModifierPrototype>("Hallucinate");

        player.AddModifier(hallucinate, null, 1);
        Assert.True(player.IsHallucinating());
        // A hallucination of each monster kind of the floor appears near the player and goes for it.
        Map map = (Map)player.Map;
        List<Actor> appeared = new List<Actor>(map.Actors).FindAll(a => a != phantom && a.IsHallucination());
        Assert.Equal(map.GeneratorPopulatedEnemyPrefabs.Count, appeared.Count);
        Assert.All(appeared, a => Assert.True(map.GeneratorPopulatedEnemyPrefabs.Contains(a.ParentPrefab) && a.TileDistanceTo(player) <= 2));
        // An actor that is itself a hallucination refuses the modifier.
        Assert.Null(phantom.AddModifier(hallucinate, null, 1));
        turns(player, bag, 1);
        Assert.False(player.IsHallucinating());
        Assert.False(phantom.IsInWorld());
        Assert.All(appeared, a => Assert.False(a.IsInWorld()));
        // Only hallucinations are removed; the real bag stays in the world.
        Assert.True(bag.IsInWorld());
    }

    [Fact]
    public void AModifierSkillLastsLongerForAHigherRankedCaster()
    {
        Player player = start();
        Agent bag = place(player, s_bag);
        ModifierPrototype weakness = modifier<ModifierPrototype>("Weakness");
        ModifierSkillPrototype curse = skill<ModifierSkillPrototype>("Curse", weakness, 2, 12);
        // RankBase 25 sets the caster rank that picks the duration from the skill's 2 to 12 range.
        player.Properties.SetInt(Property.RankBase, 25);

        cast(player, curse.NewInstance(player), bag);
        Boot.Frames(3);
        // Rank 25 of 50 is half-way from 2 to 12 turns.
        Assert.Equal(7, bag.GetModifiers().GetModifier(player.Id, weakness).TurnsRemaining);
    }

    [Fact]
    public void TheSilenceSkillSilencesOnlyAfterItsCastLoopAndSaysSo()
    {
        Player player = start();
        Agent bag = place(player, s_bag);
        SilenceSkillPrototype hush = skill<SilenceSkillPrototype>("Hush", modifier<SilenceModifierPrototype>("Silence"), 3, 3);
        // With a half-second cast loop, after 3 frames the target is not yet silenced and the
        // player's last animation is the magic loop.
        hush.AnimLoopTimeInSeconds = 0.5f;

        cast(player, hush.NewInstance(player), bag);
        Boot.Frames(3);
        Assert.False(bag.IsSilenced());
        Assert.Equal(AssemblyCSharp.Anim.Id.Magic_Loop_01_Loop, player.LastAnimationPlayed);
        // 30 more frames run past the loop; the silence lands, counts 1 and shows a single floaty
        // text.
        Boot.Frames(30);
        Assert.True(bag.IsSilenced());
        Assert.Equal(1, count(bag, hush.ModifierPrototype));
        FloatyText text = Assert.Single((FloatyText[])Object.FindObjectsOfType(typeof(FloatyText)));
        Assert.Equal("Silenced", text.SpriteText.Text);
    }
}
