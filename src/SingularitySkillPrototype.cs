using AssemblyCSharp;

public class SingularitySkillPrototype : SkillPrototype
{
    /// <summary>
    /// Placed on the target while the skill runs, to reveal the gravity radius around it.
    /// </summary>
    public Actor DynamicRevealerPrefab;
    public Portal PortalPrefab;
    public Singularity SingularityPrefab;

    /// <summary>
    /// The gravity radius in tiles grows with the owner's rank from Min to Max.
    /// </summary>
    public int GravityRadiusMin;
    public int GravityRadiusMax;
    /// <summary>
    /// How far the floor at the centre sinks while the singularity is out.
    /// </summary>
    public float GravityWarpMagnitude;
    /// <summary>
    /// How long the targets hang on their ropes before they are pulled in.
    /// </summary>
    public float LifetimeInSeconds;

    public override Skill NewInstance(Actor owner)
    {
        return new SingularitySkill(this, owner);
    }
}
