/// <summary>
/// A shrine found in the world rather than built: it can be used NumUses times.
/// </summary>
public class UseShrine : Usable
{
    public int NumUses = 1;

    private int m_uses;

    public override int NumUsesRemaining()
    {
        return NumUses - m_uses;
    }

    public void RecordSingleUse(Player player)
    {
        m_uses++;
    }
}
