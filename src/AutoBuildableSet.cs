/*
 * Specializes AutoPrefabSet for Buildable and adds no members.
 */
using AssemblyCSharp;

public class AutoBuildableSet : AutoPrefabSet<Buildable>
{
}
