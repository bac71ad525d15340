using UnityEngine;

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
        Experience,
        Rank,
    }

    public static string Replace(Token token, string value, string text)
    {
        return text.Replace("{" + token + "}", value);
    }

    /// <summary>
    /// Fills the token with the value in valueColor, the text after it going back to textColor.
    /// </summary>
    public static string Replace(Token token, string value, string text, Color valueColor, Color textColor)
    {
        return Replace(token, valueColor.ToString() + value + textColor.ToString(), text);
    }
}
