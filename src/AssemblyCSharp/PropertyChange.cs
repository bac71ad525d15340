/*
 * Bundles a collection, a property definition, a current and previous value and two params into
 * one object that IPropertyListener.OnPropertyChanged receives. Clear resets all six fields so one
 * instance can be refilled.
 */
namespace AssemblyCSharp
{
	public class PropertyChange
	{
		public PropertyCollection Collection;
		public PropertyDefinition PropertyDef;
		public PropertyCollection.PropertyValue Value;
		public PropertyCollection.PropertyValue ValuePrev;
		public PropertyParam Param0;
		public PropertyParam Param1;

		public PropertyChange()
		{

		}

		public void Clear()
		{
			Collection = null;
			PropertyDef = null;
			Value = new PropertyCollection.PropertyValue();
			ValuePrev = new PropertyCollection.PropertyValue();
			Param0 = new PropertyParam();
			Param1 = new PropertyParam();
		}
	}
}
