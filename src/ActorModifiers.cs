using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// What the actor's modifiers do to it and its drawing, and their saving with it.
/// </summary>
public partial class Actor
{
    private bool m_animationsFrozen;

    /// <summary>
    /// Frozen, the actor plays no new animation and the one playing holds still (its skeleton is
    /// paused): its events wait until the actor thaws.
    /// </summary>
    public void FreezeAnimations(bool freeze)
    {
        m_animationsFrozen = freeze;
        SkeletonAnimationEx skeleton = GetComponentInChildren<SkeletonAnimationEx>();
        if (skeleton != null)
        {
            skeleton.Paused = freeze;
        }
    }

    /// <summary>
    /// Puts the sprite on the actor at the offset, so it goes where the actor goes, or takes it
    /// off, leaving it where it is on the map.
    /// </summary>
    public void AttachSprite(PackedSpriteEx sprite, bool attach, Vector3 offset = default(Vector3))
    {
        if (attach)
        {
            sprite.Trans.SetParent(m_trans, false);
            sprite.Trans.localPosition = offset;
        }
        else if (sprite.Trans.parent == m_trans)
        {
            sprite.Trans.SetParent((m_map != null) ? m_map.transform : null, true);
        }
    }

    /// <summary>
    /// The texts floating over the actor stay where they are when it goes.
    /// </summary>
    private void orphanFloaties()
    {
        if (GameLogicUI.Instance != null)
        {
            FloatyManager.Instance.OnActorDestroyed(this);
        }
    }

    /// <summary>
    /// Whether a modifier collection follows, then the collection.
    /// </summary>
    private bool transferModifiers(Archive archive)
    {
        bool hasModifiers = m_modifiers != null;
        archive.TransferBool(ref hasModifiers);
        return !hasModifiers || GetModifiers(true).Transfer(archive);
    }
}
