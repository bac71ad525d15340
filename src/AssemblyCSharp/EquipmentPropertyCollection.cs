namespace AssemblyCSharp
{
	/// <summary>
	/// The property collection of a piece of equipment; its variance is the piece's own.
	/// </summary>
	public class EquipmentPropertyCollection : ActorPropertyCollection
	{
		public EquipmentPropertyCollection(Equipment equipment) : base(equipment)
		{
		}
	}
}
