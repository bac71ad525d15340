using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// Makes an item something to drink or eat.
/// </summary>
public class Consumable : MonoBehaviour
{
    /// <summary>
    /// Using it brings health back to full.
    /// </summary>
    public bool HealFully;

    /// <summary>
    /// The holder of the item drinks or eats one of its stack: with HealFully its health is back
    /// to its maximum, which shows over it, and the heal tip is done.
    /// </summary>
    public void Use()
    {
        Actor item = GetComponent<Actor>();
        Inventory inventory = item.InventoryLocation.Inventory;
        Actor user = inventory.Owner;
        if (HealFully)
        {
            user.Properties.SetFloat(Property.Health, user.Properties.GetFloat(Property.HealthMax));
            Tutorial.Instance.Complete(Tutorial.Id.DungeonHeal);
            FloatyManager.Instance.NewText(user, FloatyManager.TextId.Healed);
        }
        Debug.Log(user.TranslateDisplayName() + " used " + item.TranslateDisplayName() + ": health " +
            user.Properties.GetFloat(Property.Health).ToFloatDisplayString() + "/" + user.Properties.GetFloat(Property.HealthMax).ToFloatDisplayString());
        inventory.DestroyCountOfType(item.ParentPrefab, 1);
    }
}
