/// <summary>
/// A skill whose user makes copies of itself. Each generation of copies is drawn bigger by
/// ScaleDeltaPerGeneration, the sum held between the min and max.
/// </summary>
public class ReplicateSkillPrototype : SkillPrototype
{
    public float ScaleDeltaPerGeneration;
    public float ScaleDeltaGenerationMin;
    public float ScaleDeltaGenerationMax;
}
