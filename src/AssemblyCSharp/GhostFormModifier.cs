/*
 * Swaps the owner's visible body for a ghost flock while enabled and restores it on disable. While
 * the ghost shows, the owner stops blocking its cell and is fully visible when active; on disable
 * it is resurrected, moved off a cell shared with another blocking actor when a suitable nearby
 * cell exists, and made blocking again.
 */
using System;
using UnityEngine;
using AssemblyCSharp;

public class GhostFormModifierPrototype : ModifierPrototype
{
    public GhostForm GhostFormPrefab;
    public bool HealOwnerOnDisable = false;

    public override AssemblyCSharp.Modifier NewInstance(AssemblyCSharp.Modifier parentModifier, ModifierCollection parentCollection, Actor source, int durationInTurns)
    {
        return new GhostFormModifier(parentModifier, parentCollection, this, source, durationInTurns);
    }
}

namespace AssemblyCSharp
{
    public class GhostFormModifier : Modifier
    {
        private GhostFormModifierPrototype m_ghostFormModPrototype;

        private GhostForm m_ghostForm;

        public GhostFormModifier(Modifier parentModifier, ModifierCollection parentCollection, GhostFormModifierPrototype prototype, Actor source, int durationInTurns)
            : base(parentModifier, parentCollection, prototype, source, durationInTurns)
        {
            m_ghostFormModPrototype = prototype;
        }

        protected override void onModifierEnabled(bool enable)
        {
            if (enable)
            {
                // The ghost object is created only once and only when the owner has a wardrobe,
                // which supplies its colour and is hidden while the ghost shows.
                if (m_ghostForm == null && m_ghostFormModPrototype.GhostFormPrefab != null && Owner.Wardrobe != null)
                {
                    m_ghostForm = UnityEngine.Object.Instantiate(m_ghostFormModPrototype.GhostFormPrefab);
                    if (m_ghostForm != null)
                    {
                        m_ghostForm.transform.parent = Owner.Trans;
                        // Parented to the owner and raised 1.25 units so it moves with the actor.
                        m_ghostForm.transform.localPosition = new Vector3(0f, 1.25f, 0f);
                        m_ghostForm.InitializeFlock(Owner.Wardrobe.GetGhostFormColor());
                    }
                }

                if (m_ghostForm != null)
                {
                    Owner.Wardrobe.WardrobeHide(true);
                    m_ghostForm.FlockAnimator.LinkBoidsToActorLighting(Owner);
                    m_ghostForm.gameObject.SetActive(true);

                    // Blocking is switched off both on the cell and on the bounds, so other actors
                    // can end up in the ghost's cell.
                    if (Owner.Cell != null)
                        Owner.Cell.ChangeBlocking(Owner, false);
                    Owner.SetStatus(Actor.Status.BoundsBlockingDisabled, true);

                    Owner.SetStatus(Actor.Status.VisibilityFullWhenActive, true);
                }
            }
            else
            {
                if (m_ghostForm != null)
                {
                    // Resurrect runs first, healing only when HealOwnerOnDisable is set; the ghost
                    // object is then unlinked from lighting, deactivated, unparented and
                    // destroyed.
                    Owner.Resurrect(m_ghostFormModPrototype.HealOwnerOnDisable);
                    m_ghostForm.FlockAnimator.LinkBoidsToActorLighting(null);
                    m_ghostForm.gameObject.SetActive(false);
                    m_ghostForm.gameObject.transform.parent = null;
                    UnityEngine.Object.Destroy(m_ghostForm.gameObject);
                    m_ghostForm = null;
                    Owner.Wardrobe.WardrobeHide(false);

                    // The owner is not blocking yet, so a non-zero count means another actor holds
                    // the cell; the owner moves to the closest open, revealed, on-screen floor
                    // cell within 5 with clear line of sight to the centre, or stays if none is
                    // found.
                    if (Owner.IsInWorld() && Owner.Cell.NumBlockingActors > 0)
                    {
                        int searchRadius = 5;
                        Map.FindCellFlag flags = Map.FindCellFlag.ClearLOSToCenter
                            | Map.FindCellFlag.IsOnScreen
                            | Map.FindCellFlag.IsFloor
                            | Map.FindCellFlag.IsRevealingOrRevealed
                            | Map.FindCellFlag.IsOpen;
                        Map.FindCellBias bias = Map.FindCellBias.Closest;
                        Cell relocateTo = Owner.Map.FindCellAround(Owner.Cell.Coord, searchRadius, flags, bias);
                        if (relocateTo != null)
                            Owner.ChangeLocation(relocateTo, Actor.ChangeLocationFlag.None);
                    }

                    // Blocking is restored after any relocation so it is registered on the cell
                    // the owner ends up in.
                    Owner.SetStatus(Actor.Status.BoundsBlockingDisabled, false);
                    if (Owner.IsInWorld())
                        Owner.Cell.ChangeBlocking(Owner, true);

                    Owner.SetStatus(Actor.Status.VisibilityFullWhenActive, false);
                }
            }

            base.onModifierEnabled(enable);
        }
    }
}
