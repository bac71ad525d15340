// Stands in for the prefab assets of the monsters that fight with more than a bite (the caster, the silencer, the hive, the imp, the warden, the shade, the hexer, the dreamer, the voidcaller, the egg and the golem), with their skills, missiles, modifiers and sounds, built in code.
using System.Collections.Generic;
using AssemblyCSharp;
using UnityEngine;

public static class MonsterData
{
    /// <summary>
    /// The mines' golem, which the spells' data makes immune to the freeze.
    /// </summary>
    public static Agent Golem { get; private set; }

    /// <summary>
    /// The crypt's caster and silencer, between its skeleton and ghoul and after them: in this
    /// order every new gauntlet's first floor still draws its ghoul pack. The mines' other kinds,
    /// four of them drawn for each of its floors.
    /// </summary>
    public static void Build(GauntletManager gauntlet, AutoPropertySet definitions, DamageType melee, MinimapMarker marker, Transform prefabs)
    {
        LocationTheme crypt = gauntlet.FirstLocationThemePrefab;
        Team monsters = crypt.EnemyPrefabs[0].TeamPrefab;
        DamageType fire = GauntletData.NewPrefab<DamageType>("Fire", prefabs);
        BurnModifierPrototype burn = modifier<BurnModifierPrototype>("Burn", 3, definitions, Property.BurningPercentOfMaxHealth, 0.02f, prefabs);
        burn.BurnDamageTypePrefab = fire;
        burn.BurnEffectPrefab = GauntletData.NewPrefab<PackedSpriteEx>("Flames", prefabs);
        burn.SoundOnBurnedPrefab = sound("Burn", prefabs);

        // A floor holds one kind of each family: of the crypt's, a caster and a silencer.
        AgentFamily cultists = GauntletData.NewPrefab<AgentFamily>("Cultists", prefabs);
        AgentFamily spirits = GauntletData.NewPrefab<AgentFamily>("Spirits", prefabs);
        Agent caster = GauntletData.enemy("Caster", monsters, melee, marker, prefabs);
        caster.Family = cultists;
        MissileSkillPrototype firebolt = skill<MissileSkillPrototype>("Firebolt", melee, 0.5f, 4, caster, prefabs);
        firebolt.MissilePrefab = GauntletData.NewPrefab<Missile>("FireboltMissile", prefabs);
        firebolt.ScreenDecalPrefabs = new List<ScreenDecal>();
        firebolt.ActionCompleteTrigger = SkillPrototype.ActionEndTrigger.Manual;
        firebolt.OnHitModifiers = new List<ModifierPrototype> { burn };
        crypt.EnemyPrefabs.Insert(1, caster);

        Agent silencer = GauntletData.enemy("Silencer", monsters, melee, marker, prefabs);
        silencer.Family = spirits;
        SilenceSkillPrototype hush = skill<SilenceSkillPrototype>("Hush", null, 0f, 4, silencer, prefabs);
        // The hush ends its cast itself, once its loop is over.
        hush.ActionCompleteTrigger = SkillPrototype.ActionEndTrigger.Manual;
        modifierSkill(hush, GauntletData.NewPrefab<SilenceModifierPrototype>("Silence", prefabs), 3, 8);
        crypt.EnemyPrefabs.Add(silencer);

        LocationTheme mines = gauntlet.LevelChainPrefabs[1].LocationThemePrefab;
        gauntlet.LevelChainPrefabs[1].LevelSpecs[0].LevelPrototype.EnemyKindCount = 4;
        mines.EnemyPrefabs.Add(hive(monsters, melee, marker, prefabs));
        mines.EnemyPrefabs.Add(imp(monsters, melee, marker, prefabs));
        mines.EnemyPrefabs.Add(warden(monsters, melee, definitions, marker, prefabs));
        mines.EnemyPrefabs.Add(egg(monsters, marker, prefabs));

        Agent shade = GauntletData.enemy("Shade", monsters, melee, marker, prefabs);
        shade.Family = spirits;
        GauntletData.wardrobe(shade);
        selfSkill(skill<ModifierSkillPrototype>("Fade", null, 0f, 1, shade, prefabs), GauntletData.NewPrefab<InvisibleModifierPrototype>("Invisible", prefabs), 3, 8);
        mines.EnemyPrefabs.Add(shade);

        Agent hexer = GauntletData.enemy("Hexer", monsters, melee, marker, prefabs);
        hexer.Family = cultists;
        ModifierPrototype curse = modifier<ModifierPrototype>("Curse", 0, definitions, Property.DefenseBonusOfRank, -0.5f, prefabs);
        modifierSkill(skill<ModifierSkillPrototype>("Hex", null, 0f, 3, hexer, prefabs), curse, 4, 10);
        mines.EnemyPrefabs.Add(hexer);

        Agent dreamer = GauntletData.enemy("Dreamer", monsters, melee, marker, prefabs);
        dreamer.Family = cultists;
        modifierSkill(skill<ModifierSkillPrototype>("Daze", null, 0f, 3, dreamer, prefabs), GauntletData.NewPrefab<HallucinateModifierPrototype>("Hallucinate", prefabs), 3, 8);
        mines.EnemyPrefabs.Add(dreamer);

        Agent caller = voidcaller(monsters, melee, marker, prefabs);
        caller.Family = cultists;
        mines.EnemyPrefabs.Add(caller);

        // The golem shrugs off half of every blow and all of the fire (and, through the spells' data, the freeze).
        Agent golem = GauntletData.enemy("Golem", monsters, melee, marker, prefabs);
        Combat stone = golem.GetComponent<Combat>();
        stone.DamageResistances.Add(melee);
        stone.DamageImmunities.Add(fire);
        golem.ModifierImmunities.Add(burn);
        mines.EnemyPrefabs.Add(golem);
        Golem = golem;
    }

    /// <summary>
    /// A hive that stays where it is and sends two or three wasps at a foe up to three cells off,
    /// which share its sting's damage; beside it, it bites.
    /// </summary>
    static Agent hive(Team monsters, DamageType melee, MinimapMarker marker, Transform prefabs)
    {
        Agent hive = GauntletData.enemy("Hive", monsters, melee, marker, prefabs);
        Object.DestroyImmediate(hive.GetComponent<Locomotor>());
        hive.gameObject.AddComponent<Swarm>();
        SwarmAttackSkillPrototype sting = skill<SwarmAttackSkillPrototype>("Sting", melee, 1f, 3, hive, prefabs);
        sting.MissilePrefab = GauntletData.NewPrefab<Missile>("Wasp", prefabs);
        sting.MissileCountMethod = MissileSkillPrototype.CountMethod.Absolute;
        sting.MissileCountMin = 2;
        sting.MissileCountMax = 3;
        sting.SplitDamageEvenlyAmongMissiles = true;
        sting.ScreenDecalPrefabs = new List<ScreenDecal>();
        sting.ActionCompleteTrigger = SkillPrototype.ActionEndTrigger.Manual;
        return hive;
    }

    /// <summary>
    /// An imp that, seen and not yet beside its foe, arrives through a portal (fading in, neither
    /// hurt nor targeted meanwhile), at most every ninth turn; beside it, it bites or leaves
    /// through a portal for good.
    /// </summary>
    static Agent imp(Team monsters, DamageType melee, MinimapMarker marker, Transform prefabs)
    {
        Agent imp = GauntletData.enemy("Imp", monsters, melee, marker, prefabs);
        Portal portal = GauntletData.NewPrefab<Portal>("ImpPortal", prefabs);
        PortalSkillPrototype arrive = skill<PortalSkillPrototype>("Arrive", null, 0f, 1, imp, prefabs);
        arrive.PortalBehavior = PortalSkillPrototype.Behavior.ExitPortal;
        arrive.PortalPrefab = portal;
        arrive.AllowTargetSelf = true;
        arrive.RequireHostileToTargetActor = false;
        arrive.SelfTargetLowPriority = true;
        arrive.CooldownInTurns = 8;
        arrive.ActionCompleteTrigger = SkillPrototype.ActionEndTrigger.Manual;
        PortalSkillPrototype leave = skill<PortalSkillPrototype>("Leave", null, 0f, 1, imp, prefabs);
        leave.PortalBehavior = PortalSkillPrototype.Behavior.EnterPortal;
        leave.PortalPrefab = portal;
        leave.ActionCompleteTrigger = SkillPrototype.ActionEndTrigger.Manual;
        return imp;
    }

    /// <summary>
    /// A warden that raises a shield on itself whenever it has none; the shield takes blows for
    /// a fifth of the warden's health, flashing an orb at each.
    /// </summary>
    static Agent warden(Team monsters, DamageType melee, AutoPropertySet definitions, MinimapMarker marker, Transform prefabs)
    {
        Agent warden = GauntletData.enemy("Warden", monsters, melee, marker, prefabs);
        ShieldModifierPrototype shield = modifier<ShieldModifierPrototype>("Shield", 0, definitions, Property.ShieldPointsMultiplier, 0.2f, prefabs);
        shield.OrbOnHitPrefab = GauntletData.NewPrefab<Actor>("ShieldOrb", prefabs);
        ShieldOrb orb = shield.OrbOnHitPrefab.gameObject.AddComponent<ShieldOrb>();
        orb.SphereObject = new GameObject("Sphere").transform;
        orb.SphereObject.SetParent(orb.transform, false);
        orb.SphereRenderer = orb.SphereObject.gameObject.AddComponent<MeshRenderer>();
        selfSkill(skill<ShieldSkillPrototype>("Ward", null, 0f, 1, warden, prefabs), shield, 6, 12);
        return warden;
    }

    /// <summary>
    /// An egg that hatches three to five turns after it is placed, with its hatch skill: into
    /// three or four electric fields around it, or into a monster of its floor.
    /// </summary>
    static Agent egg(Team monsters, MinimapMarker marker, Transform prefabs)
    {
        Agent egg = GauntletData.NewPrefab<Agent>("Egg", prefabs);
        egg.MinimapMarkerPrefab = marker;
        egg.ActorClassPrefab = GauntletData.NewPrefab<ActorClass>("EggClass", prefabs);
        egg.TeamPrefab = monsters;
        egg.gameObject.AddComponent<Combat>();
        GauntletData.skeleton(egg);
        HatchAI hatch = egg.gameObject.AddComponent<HatchAI>();
        hatch.HatchSkillPrototype = GauntletData.NewPrefab<HatchSkillPrototype>("Hatch", prefabs);
        hatch.HatchSkillPrototype.Cost = new SkillCost();
        hatch.HatchSkillPrototype.AllowTargetSelf = true;
        hatch.HatchSkillPrototype.RequireHostileToTargetActor = false;
        hatch.HatchSkillPrototype.OnCastEffects = Sound("Crack", prefabs);
        hatch.HatchSound = sound("Hatch", prefabs);
        hatch.SplatEffectPrefab = GauntletData.NewPrefab<Actor>("Splat", prefabs);
        hatch.ElectricFieldPrefab = GauntletData.NewPrefab<Actor>("ElectricField", prefabs);
        hatch.ElectricFieldPrefab.TeamPrefab = monsters;
        hatch.ElectricFieldPrefab.gameObject.AddComponent<TileLight>();
        hatch.Effects = new List<HatchAI.Effect>
        {
            new HatchAI.Effect { EffectId = HatchAI.EffectId.ElectricFields, Weight = 1 },
            new HatchAI.Effect { EffectId = HatchAI.EffectId.SummonEnemy, Weight = 1 },
        };
        return egg;
    }

    /// <summary>
    /// A voidcaller that opens a singularity on a foe up to four cells off, at most every fourth
    /// turn: it pulls in what stands within a cell of it, hits it, and pushes it back out.
    /// </summary>
    static Agent voidcaller(Team monsters, DamageType melee, MinimapMarker marker, Transform prefabs)
    {
        Agent voidcaller = GauntletData.enemy("Voidcaller", monsters, melee, marker, prefabs);
        SingularitySkillPrototype gravity = skill<SingularitySkillPrototype>("Gravity", melee, 1f, 4, voidcaller, prefabs);
        gravity.CooldownInTurns = 3;
        gravity.GravityRadiusMin = 1;
        gravity.GravityRadiusMax = 3;
        gravity.LifetimeInSeconds = 0.5f;
        gravity.GravityWarpMagnitude = 0.5f;
        gravity.ActionCompleteTrigger = SkillPrototype.ActionEndTrigger.Manual;
        gravity.DynamicRevealerPrefab = GauntletData.NewPrefab<Actor>("GravityRevealer", prefabs);
        gravity.PortalPrefab = GauntletData.NewPrefab<Portal>("Rift", prefabs);
        gravity.SingularityPrefab = GauntletData.NewPrefab<Singularity>("Singularity", prefabs);
        GameObject vacuum = new GameObject("Vacuum");
        vacuum.transform.SetParent(gravity.SingularityPrefab.transform, false);
        gravity.SingularityPrefab.VacuumParticles = vacuum.AddComponent<ParticleSystem>();
        return voidcaller;
    }

    /// <summary>
    /// A skill of the monster's besides its bite, reaching range cells, cast with the attack
    /// animation and its sound; its payload, when damage is given, hits with that share of the
    /// damage of its rank.
    /// </summary>
    static T skill<T>(string name, DamageType damage, float scale, int range, Agent user, Transform prefabs) where T : SkillPrototype
    {
        T skill = GauntletData.NewPrefab<T>(name, prefabs);
        skill.Cost = new SkillCost();
        skill.MaxRangeInTiles = range;
        skill.AnimationExecute = Anim.Id.Attack_01;
        skill.PayloadPrefab = new List<SkillPrototype.Payload>();
        if (damage != null)
        {
            skill.PayloadPrefab.Add(new SkillPrototype.Payload { DamageTypePrefab = damage, DamageScale = scale });
        }
        skill.OnCastEffects = Sound(name, prefabs);
        user.GetComponent<Combat>().SkillPrototypes.Add(skill);
        return skill;
    }

    /// <summary>
    /// The skill gives its modifier for min turns at rank 1, up to max at the top rank, and not
    /// again while the target has it.
    /// </summary>
    static void modifierSkill(ModifierSkillPrototype skill, ModifierPrototype modifier, int min, int max)
    {
        skill.ModifierPrototype = modifier;
        skill.ModifierDurationInTurnsMin = min;
        skill.ModifierDurationInTurnsMax = max;
        skill.CanTargetModifierAlreadyPresent = false;
    }

    /// <summary>
    /// As modifierSkill, for a skill its user casts on itself or a friend, never on a foe.
    /// </summary>
    static void selfSkill(ModifierSkillPrototype skill, ModifierPrototype modifier, int min, int max)
    {
        modifierSkill(skill, modifier, min, max);
        skill.AllowTargetSelf = true;
        skill.RequireHostileToTargetActor = false;
        skill.RequireFriendlyToTargetActor = true;
    }

    /// <summary>
    /// A modifier lasting turns by default (0: as long as its skill says), with one initial
    /// property value.
    /// </summary>
    static T modifier<T>(string name, int turns, AutoPropertySet definitions, Property property, float value, Transform prefabs) where T : ModifierPrototype
    {
        T modifier = GauntletData.NewPrefab<T>(name, prefabs);
        modifier.DurationInTurnsDefault = turns;
        modifier.InitialProperties = modifier.gameObject.AddComponent<PropertyCollectionPrototype>();
        modifier.InitialProperties.InitialValues = new List<PropertyInitialValue> { GauntletData.initialValue(definitions, property, value) };
        return modifier;
    }

    /// <summary>
    /// A skill's effects of one sound alone, played in the world where the skill is cast.
    /// </summary>
    internal static List<SkillPrototype.EffectPrefab> Sound(string name, Transform prefabs)
    {
        return new List<SkillPrototype.EffectPrefab> { new SkillPrototype.EffectPrefab { SoundPrefab = sound(name, prefabs) } };
    }

    static Sound sound(string name, Transform prefabs)
    {
        Sound sound = GauntletData.NewPrefab<Sound>(name + "Sound", prefabs);
        sound.AudioClips = new List<AudioClip> { new AudioClip { name = name, length = 0.5f } };
        return sound;
    }
}
