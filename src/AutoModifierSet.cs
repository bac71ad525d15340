/*
 * Specializes AutoPrefabSet for ModifierPrototype and adds no members of its own.
 */
using UnityEngine;

public class AutoModifierSet : AutoPrefabSet<ModifierPrototype>
{

}
