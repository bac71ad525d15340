/// <summary>
/// Equipment that is wielded to attack with a skill.
/// </summary>
public class Weapon : Equipment
{
}
