/// <summary>
/// A prefab set for PropertyDefinition that adds nothing beyond the generic base.
/// </summary>
public class AutoPropertySet : AutoPrefabSet<PropertyDefinition>
{
}
