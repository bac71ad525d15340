/// <summary>
/// An inventory slot that always shows the buy value, whatever value text is requested.
/// </summary>
public class VendorSlot : InventorySlot
{
	protected override ValueText tryOverrideValueText(ValueText valueText)
	{
		return ValueText.Buy;
	}

	public override void ShowDetails(Actor actor)
	{
		base.ShowDetails(actor);
		setValueText(actor, ValueText.Buy);
	}
}
