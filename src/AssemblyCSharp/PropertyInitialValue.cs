namespace AssemblyCSharp
{
	public partial class PropertyInitialValue
	{
		/// <summary>
		/// The param at paramIndex, typed by its parameter definition: an int or a prefab.
		/// </summary>
		private void buildParam(int paramIndex, out PropertyParam param)
		{
			ParameterValue value = ParameterValues[paramIndex];
			if (Definition.ParameterDefinitions[paramIndex].ParameterType == PropertyDefinition.ParamType.Prefab)
			{
				param = new PropertyParam(value.PrefabParamValue);
			}
			else
			{
				param = new PropertyParam(value.IntParamValue);
			}
		}
	}
}
