using System.Collections.Generic;
using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// An actor's part in fights, on the actor's GameObject: the skills it fights with, what damage
/// hurts it more or less, how its maximum health is scaled, and how a hit is taken.
/// </summary>
public class Combat : MonoBehaviour
{
    [System.Flags]
    public enum Result
    {
        None = 0,
        Died = 1 << 0,
        Defended = 1 << 1,
        Shielded = 1 << 2,
        /// <summary>
        /// The hit stops here: effects that would follow it (a modifier the skill adds) don't.
        /// </summary>
        HaltSpecialEffectCombat = 1 << 3,
    }

    [System.Flags]
    public enum CombatFlag
    {
        None = 0,
        NoOrientToSource = 1 << 0,
        NoShield = 1 << 1,
        NoDefend = 1 << 2,
        NoSourceModifiersOnAttacking = 1 << 3,
    }

    [System.Flags]
    public enum ChangeHealthFlags
    {
        None = 0,
    }

    /// <summary>
    /// Pins the rank part of maximum health to 1, with no quality or combat multiplier.
    /// </summary>
    public bool OneHealth;

    public float HealthMaxMultiplier = 1f;

    /// <summary>
    /// The skills the actor fights with of itself; equipped weapons add theirs.
    /// </summary>
    public List<SkillPrototype> SkillPrototypes = new List<SkillPrototype>();

    /// <summary>
    /// Damage of these types does nothing, half or double.
    /// </summary>
    public List<DamageType> DamageImmunities = new List<DamageType>();
    public List<DamageType> DamageResistances = new List<DamageType>();
    public List<DamageType> DamageWeaknesses = new List<DamageType>();

    /// <summary>
    /// Skills that can't target this actor.
    /// </summary>
    public List<SkillPrototype> SkillImmunities = new List<SkillPrototype>();

    private Actor m_actor;
    private List<Skill> m_skills;
    private List<Skill> m_equippedSkills = new List<Skill>();
    /// <summary>
    /// The inventories whose equipped weapons' skills are the actor's: the hands, then the
    /// shortcut bar, whose weapons are spells.
    /// </summary>
    private static readonly Inventory.Id[] s_skillInventories = { Inventory.Id.HandWeapon, Inventory.Id.Shortcut };

    public Actor Actor
    {
        get
        {
            if (m_actor == null)
            {
                m_actor = GetComponent<Actor>();
            }
            return m_actor;
        }
    }

    /// <summary>
    /// The actor's own skills, then the skill of each weapon it holds equipped, then that of each
    /// spell equipped in its shortcut bar. The list is refilled on each read.
    /// </summary>
    public List<Skill> EquippedSkills
    {
        get
        {
            if (m_skills == null)
            {
                m_skills = new List<Skill>();
                foreach (SkillPrototype prototype in SkillPrototypes)
                {
                    m_skills.Add(prototype.NewInstance(Actor));
                }
            }
            m_equippedSkills.Clear();
            m_equippedSkills.AddRange(m_skills);
            foreach (Inventory.Id id in s_skillInventories)
            {
                Inventory inventory = Actor.GetInventoryById(id);
                if (inventory == null)
                {
                    continue;
                }
                foreach (Actor actor in inventory.EnumerateActors(Inventory.EnumerateOption.EquippedActors))
                {
                    Weapon weapon = actor as Weapon;
                    if (weapon != null && weapon.ExecuteSkill != null)
                    {
                        m_equippedSkills.Add(weapon.ExecuteSkill);
                    }
                }
            }
            return m_equippedSkills;
        }
    }

    public static bool TestResult(Result result, Result test)
    {
        return (result & test) != 0;
    }

    /// <summary>
    /// This actor takes a hit from source (with instrument, the weapon or missile, when there is
    /// one). Nothing happens to a dead or invulnerable actor. The actor's modifiers see the hit
    /// first, unless the flags say no shield, and may take it whole (a shield); the source's
    /// modifiers hear of the attack unless the flags say not. Each damage type then does nothing
    /// if the actor is immune, half if it resists, double if it is weak, and is cut by its
    /// defense unless the flags say not: damage d against defense f does d*d/(d+f); immunity or
    /// resistance shows in floating text over the actor. Health drops
    /// by the sum, which is told, and at 0 the actor is killed.
    /// </summary>
    public Result DoCombat(Actor source, Actor instrument, DamagePayload payload, CombatFlag flags)
    {
        Actor target = Actor;
        if (!target.IsAlive() || target.Properties.GetInt(Property.Invulnerable) > 0)
        {
            return Result.None;
        }
        if ((flags & CombatFlag.NoOrientToSource) == 0 && source != null && source.IsInWorld())
        {
            target.OrientTo(source.Coord);
        }
        if (source != null && (flags & CombatFlag.NoSourceModifiersOnAttacking) == 0)
        {
            ModifierCollection sourceModifiers = source.GetModifiers();
            if (sourceModifiers != null)
            {
                sourceModifiers.OnAttacking(target);
            }
        }

        Result result = Result.None;
        ModifierCollection modifiers = target.GetModifiers();
        if (modifiers != null && (flags & CombatFlag.NoShield) == 0)
        {
            for (int i = modifiers.Modifiers.Count - 1; i >= 0; i--)
            {
                result |= modifiers.Modifiers[i].OnAttacked(source, instrument, payload, flags);
            }
        }

        float defense = ((flags & CombatFlag.NoDefend) == 0) ? target.Properties.GetFloat(Property.Defense) : 0f;
        float total = 0f;
        bool immune = false;
        bool resisted = false;
        for (int i = 0; i < payload.NumDamageTypes; ++i)
        {
            DamageType damageType;
            bool isEnhanced;
            float damage = payload.GetDamage(i, out damageType, out isEnhanced);
            bool typeImmune = DamageImmunities.Contains(damageType);
            immune |= typeImmune;
            if (damage <= 0f || typeImmune)
            {
                continue;
            }
            if (DamageResistances.Contains(damageType))
            {
                resisted = true;
                damage *= 0.5f;
            }
            if (DamageWeaknesses.Contains(damageType))
            {
                damage *= 2f;
            }
            if (defense > 0f)
            {
                damage = damage * damage / (damage + defense);
            }
            total += damage;
        }

        // A hit the actor shrugged off, whole or in part, says so over it.
        GameLogicUI ui = GameLogicUI.Instance;
        if (ui != null && (immune || resisted))
        {
            ui.FloatyManager.NewText(target, (total <= 0f) ? FloatyManager.TextId.Immune : FloatyManager.TextId.Resist);
        }
        if (total > 0f)
        {
            float health = Mathf.Max(target.Properties.GetFloat(Property.Health) - total, 0f);
            target.Properties.SetFloat(Property.Health, health);
            Actor by = (instrument != null) ? instrument : source;
            Debug.Log(target.TranslateDisplayName() + " took " + total.ToFloatDisplayString() + " damage" + ((by != null) ? " from " + by.TranslateDisplayName() : "") + ", health " + health.ToFloatDisplayString());
            if (health <= 0f)
            {
                target.Kill(source, ChangeHealthFlags.None);
                result |= Result.Died;
            }
        }
        return result;
    }
}
