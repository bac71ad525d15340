using AssemblyCSharp;

/// <summary>
/// A kind of actor (weapon, armour, shield, spell...). Classes form a tree through ParentClass,
/// so a class is also each class above it.
/// </summary>
public class ActorClass : PropertyKeyComponent
{
    public ActorClass ParentClass;

    public override PropertyKeyComponentGroup.Enum PropertyGroupEnum
    {
        get { return PropertyKeyComponentGroup.Enum.ActorClass; }
    }

    /// <summary>
    /// True when this class is actorClass or lies below it; false for null.
    /// </summary>
    public bool IsA(ActorClass actorClass)
    {
        if (actorClass == null)
        {
            return false;
        }
        for (ActorClass current = this; current != null; current = current.ParentClass)
        {
            if (current == actorClass)
            {
                return true;
            }
        }
        return false;
    }
}
