/// <summary>
/// An int range, both ends included.
/// </summary>
public struct IRange
{
    public int Min;
    public int Max;

    public IRange(int min, int max)
    {
        Min = min;
        Max = max;
    }
}
