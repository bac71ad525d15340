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
        Value0,
        Value1,
        Damage,
        Count,
    }

    public static string Replace(Token token, string value, string text)
    {
        return text.Replace("{" + token + "}", value);
    }

    /// <summary>
    /// The value shows in valueColor, and the text after it in textColor again.
    /// </summary>
    public static string Replace(Token token, string value, string text, UnityEngine.Color valueColor, UnityEngine.Color textColor)
    {
        return Replace(token, valueColor.ToString() + value + textColor.ToString(), text);
    }
}
