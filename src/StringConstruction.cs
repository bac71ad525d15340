/// <summary>
/// Fills tokens written as {Name} in display text.
/// </summary>
public static class StringConstruction
{
    public enum Token
    {
        Hours,
        Minutes,
        Seconds,
        Value,
        Experience,
    }

    public static string Replace(Token token, string value, string text)
    {
        return text.Replace("{" + token + "}", value);
    }
}
