using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// An item that can be worn or wielded. Equipped, its property collection is a child of its
/// wearer's, so its values count towards the wearer's.
/// </summary>
public class Equipment : Item
{
    [System.Flags]
    public enum EquipOption
    {
        None = 0,
        IgnoreRequirements = 1 << 0,
        IgnoreSwitchingItem = 1 << 1,
    }

    /// <summary>
    /// How far this piece's values stray from the norm; 1 for the norm.
    /// </summary>
    public float Variance = 1f;

    private bool m_isEquipped;
    private Actor m_wearer;

    public bool IsEquipped { get { return m_isEquipped; } }

    /// <summary>
    /// Puts the piece on or takes it off. It must sit in an equipment inventory to go on; in one
    /// that allows a single equipped actor, the one equipped there comes off first. No
    /// requirements are checked and there is no switching step, so the options change nothing.
    /// </summary>
    public bool Equip(bool equip, EquipOption options)
    {
        if (equip == m_isEquipped)
        {
            return true;
        }
        if (!equip)
        {
            m_isEquipped = false;
            if (m_wearer != null)
            {
                m_wearer.Properties.RemoveChild(Properties);
                m_wearer.OnInventoryChanged(this, InventoryChange.Unequipped);
            }
            m_wearer = null;
            return true;
        }

        InventoryLocation invLoc = InventoryLocation;
        if (!invLoc.IsValid() || !invLoc.Inventory.Prototype.IsEquipment)
        {
            Debug.LogError("Equipment " + this + " is not in an equipment inventory: " + invLoc);
            return false;
        }
        if (invLoc.Inventory.Prototype.SingleEquipped)
        {
            foreach (Actor actor in invLoc.Inventory.EnumerateActors(Inventory.EnumerateOption.EquippedActors))
            {
                ((Equipment)actor).Equip(false, options);
            }
        }
        m_isEquipped = true;
        m_wearer = invLoc.Inventory.Owner;
        m_wearer.Properties.AddChild(Properties);
        m_wearer.OnInventoryChanged(this, InventoryChange.Equipped);
        return true;
    }

    /// <summary>
    /// Told when the actor that holds the piece, or the one holding that actor, is silenced or no
    /// longer is. Plain equipment doesn't mind.
    /// </summary>
    public virtual void OnContainerSilenced(bool silenced)
    {
    }

    protected override PropertyCollection newPropertyCollection()
    {
        return new EquipmentPropertyCollection(this);
    }
}
