using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The parts an actor is drawn with, with named slots on them, and the effects shown on those
/// slots. Each effect is shown for a source (the actor, or an item or skill of it) and stays until
/// that source hides it.
/// </summary>
public class Wardrobe : MonoBehaviour
{
    public enum Slot
    {
        None,
        Head,
        Body,
        HandLeft,
        HandRight,
    }

    /// <summary>
    /// Where one slot sits on the drawing.
    /// </summary>
    [System.Serializable]
    public class SlotPoint
    {
        public Slot Slot;
        public Transform Point;
    }

    public List<SlotPoint> SlotPoints = new List<SlotPoint>();

    /// <summary>
    /// The slot missiles leave from; None leaves it to the actor.
    /// </summary>
    public Slot MissilePointSlot;

    /// <summary>
    /// The colour of the flock that stands for the actor in ghost form.
    /// </summary>
    public Color GhostFormColor = Color.white;

    private class ShownEffect
    {
        public Actor.IID SourceId;
        public WardrobeEffect Prefab;
        public WardrobeEffect Instance;
    }

    private List<ShownEffect> m_shownEffects = new List<ShownEffect>();
    private List<GameObject> m_hiddenParts = new List<GameObject>();

    public Color GetGhostFormColor()
    {
        return GhostFormColor;
    }

    /// <summary>
    /// Hides the parts drawn, the wardrobe's children, or shows again the parts it hid.
    /// </summary>
    public void WardrobeHide(bool hide)
    {
        if (!hide)
        {
            foreach (GameObject part in m_hiddenParts)
            {
                if (part != null)
                {
                    part.SetActive(true);
                }
            }
            m_hiddenParts.Clear();
            return;
        }
        foreach (Transform part in transform)
        {
            if (part.gameObject.activeSelf)
            {
                part.gameObject.SetActive(false);
                m_hiddenParts.Add(part.gameObject);
            }
        }
    }

    /// <summary>
    /// The world position of the slot; the wardrobe's own for a slot it doesn't have.
    /// </summary>
    public Vector3 GetSlotWorldPos(Slot slot)
    {
        return getSlotTransform(slot).position;
    }

    /// <summary>
    /// Shows the effect for the source untinted, in white.
    /// </summary>
    public void ShowEffect(Actor.IID sourceId, WardrobeEffect effectPrefab)
    {
        ShowEffect(sourceId, effectPrefab, Color.white);
    }

    /// <summary>
    /// Shows an instance of the effect on its slot for the source, tinted; showing it again for
    /// the same source only changes the tint.
    /// </summary>
    public void ShowEffect(Actor.IID sourceId, WardrobeEffect effectPrefab, Color tint)
    {
        if (effectPrefab == null)
        {
            Debug.LogError("No wardrobe effect to show on " + this);
            return;
        }
        ShownEffect shown = null;
        foreach (ShownEffect effect in m_shownEffects)
        {
            if (effect.SourceId == sourceId && effect.Prefab == effectPrefab)
            {
                shown = effect;
                break;
            }
        }
        if (shown == null)
        {
            shown = new ShownEffect();
            shown.SourceId = sourceId;
            shown.Prefab = effectPrefab;
            shown.Instance = Object.Instantiate(effectPrefab, getSlotTransform(effectPrefab.Slot));
            m_shownEffects.Add(shown);
        }
        shown.Instance.Color = tint;
    }

    /// <summary>
    /// Takes away the effect shown for the source; with no effect given, every effect shown for
    /// it.
    /// </summary>
    public void HideEffect(Actor.IID sourceId, WardrobeEffect effectPrefab)
    {
        foreach (ShownEffect shown in m_shownEffects.ToArray())
        {
            if (shown.SourceId == sourceId && (effectPrefab == null || shown.Prefab == effectPrefab))
            {
                m_shownEffects.Remove(shown);
                if (shown.Instance != null)
                {
                    Object.Destroy(shown.Instance.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// The effects shown for an actor that is going go with it.
    /// </summary>
    public void OnActorDestroyed(Actor actor)
    {
        HideEffect(actor.Id, null);
    }

    private Transform getSlotTransform(Slot slot)
    {
        foreach (SlotPoint slotPoint in SlotPoints)
        {
            if (slotPoint.Slot == slot && slotPoint.Point != null)
            {
                return slotPoint.Point;
            }
        }
        return transform;
    }
}
