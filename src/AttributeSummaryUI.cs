using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// The player's three attributes; its button pulses while the player has attribute points to
/// spend.
/// </summary>
public class AttributeSummaryUI : MonoBehaviour
{
    public SpriteTextEx TextPower;
    public SpriteTextEx TextFinesse;
    public SpriteTextEx TextStamina;
    public UIButtonEx ButtonAttributes;

    /// <summary>
    /// Null clears the texts.
    /// </summary>
    public void SetSubject(Player player)
    {
        TextPower.Text = attribute(player, Property.AttributePower);
        TextFinesse.Text = attribute(player, Property.AttributeFinesse);
        TextStamina.Text = attribute(player, Property.AttributeStamina);
    }

    public void Pulse(bool pulse)
    {
        ButtonAttributes.EnablePulse(pulse, true);
    }

    private static string attribute(Player player, Property attribute)
    {
        if (player == null)
        {
            return string.Empty;
        }
        return player.Properties.GetInt(attribute).ToIntDisplayString();
    }
}
