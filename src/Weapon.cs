using AssemblyCSharp;

/// <summary>
/// Equipment that is wielded to attack with a skill.
/// </summary>
public class Weapon : Equipment
{
    public enum EquipResult
    {
        Failed,
        Equipped,
        /// <summary>
        /// The weapon is going on while its equip animation plays.
        /// </summary>
        Switching,
    }

    public enum EquipContext
    {
        Execute,
    }

    /// <summary>
    /// The skill the weapon attacks with; its owner is the weapon and its user the wielder.
    /// </summary>
    public SkillPrototype ExecuteSkillPrototype;

    /// <summary>
    /// The effect the weapon shows on its wielder's wardrobe; null for none.
    /// </summary>
    public WardrobeEffect WardrobeEffectPrefab;

    private Skill m_executeSkill;

    public Skill ExecuteSkill
    {
        get
        {
            if (m_executeSkill == null && ExecuteSkillPrototype != null)
            {
                m_executeSkill = ExecuteSkillPrototype.NewInstance(this);
            }
            return m_executeSkill;
        }
    }

    /// <summary>
    /// Moves the weapon into the preferred slot of the user's inventory and equips it there, which
    /// shows over the user. No equip animation is played, so it is on at once and equipAnim is
    /// Invalid.
    /// </summary>
    public EquipResult BeginEquip(Actor user, EquipContext context, out Anim.Id equipAnim, InventoryLocation preferredLocation)
    {
        equipAnim = Anim.Id.Invalid;
        if (!ChangeInventoryLocation(preferredLocation) || !Equip(true, EquipOption.None))
        {
            return EquipResult.Failed;
        }
        FloatyManager.Instance.NewText(user, FloatyManager.TextId.Equipped);
        return EquipResult.Equipped;
    }

    /// <summary>
    /// Makes the execute skill's properties a child of the weapon's, so the weapon's values
    /// include the skill's (its attack), or takes them off again. True when a child was added or
    /// removed.
    /// </summary>
    public bool ParentExecuteSkillProperties(bool parent)
    {
        Skill skill = ExecuteSkill;
        if (skill == null)
        {
            return false;
        }
        if (parent)
        {
            return Properties.AddChild(skill.Properties);
        }
        Properties.RemoveChild(skill.Properties);
        return true;
    }

    /// <summary>
    /// Told when an attack with the weapon starts; a plain weapon does nothing then.
    /// </summary>
    public virtual void OnStartAttack(CombatTarget target)
    {
    }

    protected override PropertyCollection newPropertyCollection()
    {
        return new WeaponPropertyCollection(this);
    }
}
