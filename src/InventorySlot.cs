using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// One slot of an InventoryGrid: it shows the actor bound to it, the value of that actor in its
/// value context, and whether it is selected; its tooltip tells the properties of the item in it.
/// </summary>
public class InventorySlot : TooltipHandler
{
    /// <summary>
    /// Which of its values an item in the slot shows.
    /// </summary>
    public enum ValueText
    {
        None,
        Buy,
        Sell,
        Donate,
    }

    /// <summary>
    /// How far in front of its slot (towards the UI camera) an actor in it is shown.
    /// </summary>
    public const float ActorZOffset = -0.1f;

    public PackedSpriteEx Background;
    public GameObject HighlightImage;
    public GameObject UsingImage;
    public SpriteTextEx TextValue;
    public ValueText ValueContext;

    private Actor m_actor;

    public Actor GetBoundActor()
    {
        return m_actor;
    }

    /// <summary>
    /// Shows the actor in the slot, in front of it; null empties the slot.
    /// </summary>
    public void Bind(Actor actor)
    {
        m_actor = actor;
        if (actor != null)
        {
            actor.Trans.position = transform.position + new Vector3(0f, 0f, ActorZOffset);
            ShowDetails(actor);
        }
        else if (TextValue != null)
        {
            TextValue.gameObject.SetActive(false);
        }
    }

    public virtual void ShowDetails(Actor actor)
    {
        setValueText(actor, tryOverrideValueText(ValueContext));
    }

    /// <summary>
    /// Lets a kind of slot show another value than the one its context asks for.
    /// </summary>
    protected virtual ValueText tryOverrideValueText(ValueText valueText)
    {
        return valueText;
    }

    /// <summary>
    /// Shows the value of the actor's whole stack in the context; nothing for None or an actor
    /// that is not an item.
    /// </summary>
    protected void setValueText(Actor actor, ValueText valueText)
    {
        if (TextValue == null)
        {
            return;
        }
        Item item = actor as Item;
        bool show = item != null && valueText != ValueText.None;
        TextValue.gameObject.SetActive(show);
        if (!show)
        {
            return;
        }
        int quantity = item.Properties.GetInt(Property.Quantity);
        int value = (valueText == ValueText.Buy) ? item.GetBuyValue(quantity, true) :
            (valueText == ValueText.Sell) ? item.GetSellValue(quantity) : item.GetDonateValue(quantity);
        TextValue.Text = value.ToIntDisplayString();
    }

    /// <summary>
    /// The item's properties, each compared with the same one of the first piece of its kind that
    /// player one has equipped; nothing for an empty slot or an actor that is not an item.
    /// </summary>
    protected override void loadTooltip(Tooltip tooltip)
    {
        Item item = m_actor as Item;
        if (item == null)
        {
            return;
        }
        ActorPropertyCompareSummary comparisons = null;
        Player player = Player.GetPlayer(Player.Index.One);
        foreach (Actor equipped in player.Inventories.EnumerateActors(InventoryCollection.EnumerateOption.EquipmentInventories, Inventory.EnumerateOption.EquippedActors))
        {
            if (equipped != item && equipped.GetType() == item.GetType())
            {
                comparisons = new ActorPropertyCompareSummary();
                comparisons.Compare(item, equipped, PropertyComparer.CompareFlag.None);
                break;
            }
        }
        PropertyDefinitionManager.Instance.OnTooltip(tooltip, item.Properties, comparisons);
    }

    /// <summary>
    /// Shows or hides the slot's image for the kind of selection.
    /// </summary>
    public void ShowSelection(InventoryGrid.SelectionType type, bool selected)
    {
        GameObject image = (type == InventoryGrid.SelectionType.Highlight) ? HighlightImage : UsingImage;
        if (image != null)
        {
            image.SetActive(selected);
        }
    }
}
