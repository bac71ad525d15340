/// <summary>
/// Wraps a degree angle into 0 to 360 inclusive by adding or subtracting whole turns.
/// </summary>
public static class Angle
{
    public static float Wrap(float angle)
    {
        while (angle > 360f)
            angle -= 360f;

        while (angle < 0f)
            angle += 360f;

        return angle;
    }
}
