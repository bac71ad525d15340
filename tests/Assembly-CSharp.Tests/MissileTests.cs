/*
 * Tests skills that fire missiles, swarm, open portals and make a singularity. Each test boots a
 * gauntlet level, casts a skill from the player, steps frames and reads health, positions and
 * leftover actors. Skills are made to end their action only when the skill says so. Monsters join
 * the team in s_monsters with 100 health. hit gives the expected loss per hit, so health drops can
 * be compared to three places.
 */
using System.Collections.Generic;
using AssemblyCSharp;
using UnityEngine;
using Xunit;

public class MissileTests
{
    static Transform s_prefabs;
    /// <summary>
    /// The monsters' team, set by Boot.Gauntlet.
    /// </summary>
    static Team s_monsters;

    static T prefab<T>(string name) where T : Component
    {
        return Boot.Prefab<T>(name, s_prefabs);
    }

    /// <summary>
    /// A skill the action completes only when the skill says so, hitting with the first damage
    /// type; a missile skill has no screen decals (the list the engine would load empty).
    /// </summary>
    static T skill<T>(string name) where T : SkillPrototype
    {
        T skill = Boot.Skill<T>(name, s_prefabs);
        if (skill is MissileSkillPrototype missiles)
            missiles.ScreenDecalPrefabs = new List<ScreenDecal>();
        skill.ActionCompleteTrigger = SkillPrototype.ActionEndTrigger.Manual;
        return skill;
    }

    static Actor monster(Player player, SkillPrototype skill = null, Component extra = null)
    {
        Actor prefab = prefab<Actor>("Monster");
        // A monster reuses the player's actor class and always gets a Combat. Only a monster given
        // a skill also gets an AI.
        prefab.ActorClassPrefab = player.ActorClassPrefab;
        prefab.TeamPrefab = s_monsters;
        Combat combat = prefab.gameObject.AddComponent<Combat>();
        if (skill != null)
        {
            combat.SkillPrototypes.Add(skill);
            prefab.gameObject.AddComponent<AI>();
        }
        ActorSpec spec = new ActorSpec(prefab);
        spec.Rank = 1;
        // The monster is placed on an open cell around the player, then its health is set to 100.
        Actor actor = player.Map.CreateActorAtCoord(spec, Boot.OpenAround(player));
        actor.Properties.SetFloat(Property.Health, 100f);
        return actor;
    }

    static TurnAction cast(Player player, SkillPrototype prototype, CombatTarget target)
    {
        // The skill instance is made for the player; the action starts from the player's command
        // stack.
        TurnAction action = ActionManager.Instance.NewActionSkill(player, prototype.NewInstance(player), target, Interact.Method.Tap, ActionSkill.InitFlag.None);
        player.CommandStack.Push(action);
        return action;
    }

    /// <summary>
    /// What one hit for share of the skill's 10 damage takes from 10 defense.
    /// </summary>
    static float hit(int shares)
    {
        // A hit of d = 10/shares against defense 10 takes d²/(d+10). One share gives 100/20 = 5.
        // Three shares give d = 3.33, so 11.11/13.33 = 0.833 each, 2.5 in all.
        float damage = 10f / shares;
        return damage * damage / (damage + 10f);
    }

    [Fact]
    public void AVolleyFliesToItsTargetOverFramesEachHitTakesItsShareAndTheLastCompletesTheAction()
    {
        Player player = Boot.Gauntlet(out s_prefabs, out s_monsters);
        Actor enemy = monster(player);
        MissileSkillPrototype volley = skill<MissileSkillPrototype>("Volley");
        volley.MissilePrefab = prefab<Missile>("Bolt");
        volley.MissileCountMethod = MissileSkillPrototype.CountMethod.Absolute;
        volley.MissileCountMin = 2;
        volley.MissileCountMax = 4;
        volley.SplitDamageEvenlyAmongMissiles = true;
        volley.TimeBetweenMissilesInSeconds = 0.1f;
        TurnAction action = cast(player, volley, new CombatTarget(enemy));
        TurnAction.IID id = action.Id;

        List<float> hits = new List<float>();
        List<bool> actionLeft = new List<bool>();
        float health = 100f;
        // Over 120 frames, records each drop in health and whether the action still existed at
        // that moment.
        for (int frame = 0; frame < 120; frame++)
        {
            Boot.Frames(1);
            float now = enemy.Properties.GetFloat(Property.Health);
            if (now < health)
            {
                hits.Add(health - now);
                actionLeft.Add(ActionManager.Instance.GetAction(id) != null);
                health = now;
            }
        }
        // One hit a frame apart for each missile of the volley, each its share of the damage.
        Assert.InRange(hits.Count, 2, 4);
        // Damage is split evenly, so each hit matches the share for however many missiles actually
        // flew.
        Assert.All(hits, h => Assert.Equal(hit(hits.Count), h, 3));
        // The action outlives every hit but the last, which ends it.
        Assert.Equal(hits.Count - 1, actionLeft.FindAll(left => left).Count);
        Assert.False(actionLeft[hits.Count - 1]);
    }

    [Fact]
    public void AMonsterSwarmsThePlayerWhoseViewIsSpatteredForATurn()
    {
        Player player = Boot.Gauntlet(out s_prefabs, out s_monsters);
        SwarmAttackSkillPrototype sting = skill<SwarmAttackSkillPrototype>("Sting");
        sting.MissilePrefab = prefab<Missile>("Wasp");
        // At rank 1 of 50 the swarm sends a fiftieth of the way from 2 to 62 wasps: 3.
        sting.MissileCountMin = 2;
        sting.MissileCountMax = 62;
        sting.SplitDamageEvenlyAmongMissiles = true;
        sting.ScreenDecalPrefabs = new List<ScreenDecal> { prefab<ScreenDecal>("Spatter") };
        sting.ScreenDecalTurnsMin = sting.ScreenDecalTurnsMax = 1;
        // The monster has the sting as its skill and an AI, and a Swarm component is added.
        Actor enemy = monster(player, sting);
        enemy.gameObject.AddComponent<Swarm>();
        // Wait ends when its animation ends and targets the player's own cell, so casting it
        // passes the player's turn.
        SkillPrototype wait = skill<SkillPrototype>("Wait");
        wait.RequireTargetActor = false;
        wait.ActionCompleteTrigger = SkillPrototype.ActionEndTrigger.ExecuteAnimationEnd;
        CombatTarget here = new CombatTarget(player.Map, player.Coord);
        Transform ui = CameraManager.Instance.UICamera.transform;

        cast(player, wait, here);
        Boot.Frames(20);
        // After one turn the player has lost three hits at a three-way split, 97.5 health, and no
        // missile is left on the map.
        Assert.Equal(100f - 3 * hit(3), player.Properties.GetFloat(Property.Health), 3);
        Assert.Equal(0, enemy.Map.Actors.FindAll(actor => actor is Missile).Count);
        // A spatter for each wasp.
        Assert.Equal(3, ui.GetComponentsInChildren<ScreenDecal>().Length);

        // With the enemy gone, the next wait leaves the three spatters in place and the one after
        // removes them, as each lasts one turn.
        enemy.Destroy();
        cast(player, wait, here);
        Boot.Frames(20);
        Assert.Equal(3, ui.childCount);
        cast(player, wait, here);
        Boot.Frames(20);
        Assert.Equal(0, ui.childCount);
    }

    static PortalSkillPrototype portalSkill(PortalSkillPrototype.Behavior behavior, bool withPortal = true)
    {
        PortalSkillPrototype portal = skill<PortalSkillPrototype>(behavior.ToString());
        portal.PortalBehavior = behavior;
        portal.PortalPrefab = withPortal ? prefab<Portal>("Portal") : null;
        portal.RequireTargetActor = false;
        return portal;
    }

    static bool emerging(Player player)
    {
        // True while the player is faded, invulnerable or not targetable by skills.
        return player.FadableGetAlpha() < 1f || player.Properties.GetInt(Property.Invulnerable) > 0 || !player.IsTargetableBySkills;
    }

    [Fact]
    public void AMonsterLeavesThroughAPortalAndThePlayerArrivesThroughOneToBeSeenAndTargetedAgain()
    {
        Player player = Boot.Gauntlet(out s_prefabs, out s_monsters);
        PortalSkillPrototype leave = portalSkill(PortalSkillPrototype.Behavior.EnterPortal);
        // The monster's leave skill needs a target actor.
        leave.RequireTargetActor = true;
        Actor enemy = monster(player, leave);
        // The player arrives through an ExitPortal at its own cell.
        TurnAction arrival = cast(player, portalSkill(PortalSkillPrototype.Behavior.ExitPortal), new CombatTarget(player.Map, player.Coord));

        Boot.Frames(2);
        // Two frames in, the player is still emerging and a Portal stands on its cell.
        Assert.True(emerging(player));
        Assert.Contains(player.Cell.EnumerateActors(), actor => actor is Portal);
        // The portal stays open a second; the player fades in over the first half of it.
        Boot.Frames(40);
        // Fully faded in, the player still counts as emerging until the portal's second is over.
        Assert.Equal(1f, player.FadableGetAlpha());
        Assert.True(emerging(player));
        Boot.Frames(30);
        Assert.False(emerging(player));
        // Once emerging ends, the arrival action is gone.
        Assert.Null(ActionManager.Instance.GetAction(arrival.Id));

        // Then the monster takes its turn and goes through a portal of its own.
        Boot.Frames(40);
        // The monster fades while leaving. enemy == null then holds, by Unity's equality for
        // destroyed objects, and no portal remains.
        Assert.True(enemy != null && enemy.FadableGetAlpha() < 1f);
        Boot.Frames(40);
        Assert.True(enemy == null);
        Assert.Empty(player.Map.Actors.FindAll(actor => actor is Portal));
    }

    [Fact]
    public void WithNoPortalToArriveThroughThePlayerIsStillSeenAndTargetedWhenTheActionEnds()
    {
        Player player = Boot.Gauntlet(out s_prefabs, out s_monsters);
        // Without a portal prefab, five frames are enough for the player to be visible and
        // targetable again.
        cast(player, portalSkill(PortalSkillPrototype.Behavior.ExitPortal, false), new CombatTarget(player.Map, player.Coord));
        Boot.Frames(5);
        Assert.False(emerging(player));
    }

    [Fact]
    public void ASingularityPullsItsTargetsInHitsThemAndPushesTheSurvivorsOutOntoOpenCellsThenTheFloorIsRestored()
    {
        Player player = Boot.Gauntlet(out s_prefabs, out s_monsters);
        Actor enemy = monster(player);
        MapCoord center = enemy.Coord;
        SingularitySkillPrototype gravity = skill<SingularitySkillPrototype>("Gravity");
        gravity.RequireTargetActor = false;
        // A fixed radius of 3 and a short lifetime.
        gravity.GravityRadiusMin = gravity.GravityRadiusMax = 3;
        gravity.LifetimeInSeconds = 0.1f;
        gravity.GravityWarpMagnitude = 1f;
        // A cooldown holds back neither the first cast nor the cast's own pull.
        gravity.CooldownInTurns = 3;
        gravity.DynamicRevealerPrefab = prefab<Actor>("Revealer");
        gravity.PortalPrefab = prefab<Portal>("Rift");
        gravity.SingularityPrefab = prefab<Singularity>("Singularity");
        // The singularity prefab gets a ParticleSystem on a child object as its VacuumParticles.
        GameObject vacuum = new GameObject("Vacuum");
        vacuum.transform.SetParent(gravity.SingularityPrefab.transform, false);
        gravity.SingularityPrefab.VacuumParticles = vacuum.AddComponent<ParticleSystem>();
        TurnAction action = cast(player, gravity, new CombatTarget(player.Map, center));
        Cell centerCell = player.Map.GetCell(center);

        // After 40 frames the centre cell sits more than 0.2 below its reveal position, and
        // exactly one Singularity exists.
        Boot.Frames(40);
        // The floor sinks towards the singularity, most at its centre.
        Assert.True(centerCell.Trans.position.y < centerCell.RevealPosition.y - 0.2f);
        Assert.Single(player.Map.Actors.FindAll(actor => actor is Singularity));

        Boot.Frames(300);
        // A loss of 5 is hit(1): the full 10 damage against 10 defense. The enemy ends one to
        // three tiles from the centre, off the centre itself, with revealing enabled again.
        Assert.Equal(95f, enemy.Properties.GetFloat(Property.Health));
        Assert.NotEqual(center, enemy.Coord);
        Assert.InRange(enemy.Cell.TileDistanceTo(center), 1, 3);
        Assert.False(enemy.TestStatus(Actor.Status.DisableRevealing));
        // Every cell in the radius-3 disc is back at its reveal position.
        foreach (IVector2 point in Circle.FillEnumerate(center.X, center.Y, 3))
        {
            Cell cell = player.Map.GetCell(point.X, point.Y);
            Assert.True(cell == null || cell.Trans.position == cell.RevealPosition);
        }
        // No singularity or portal is left, and the action is finished.
        Assert.Empty(player.Map.Actors.FindAll(actor => actor is Singularity || actor is Portal));
        Assert.Null(ActionManager.Instance.GetAction(action.Id));

        // The tooltip gives the payload's damage and the gravity radius, each in its own colour.
        gravity.DisplayDescription = BootScene.NewText("Pull", s_prefabs, "Deals {Damage} within {Count} tiles");
        TooltipManager tooltips = TooltipManager.Instance;
        Assert.Equal("Deals " + tooltips.ColorDamageValue + "10" + Color.white + " within " + tooltips.ColorCountValue + "3" + Color.white + " tiles",
            gravity.NewInstance(player).DetailedDescription(Color.white));
    }
}
