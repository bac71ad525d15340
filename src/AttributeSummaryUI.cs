using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// The player's three attributes, each its base plus its bonus; its button pulses while the
/// player has attribute points to spend.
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
        TextPower.Text = attribute(player, Property.AttributePowerBase, Property.AttributePowerBonus);
        TextFinesse.Text = attribute(player, Property.AttributeFinesseBase, Property.AttributeFinesseBonus);
        TextStamina.Text = attribute(player, Property.AttributeStaminaBase, Property.AttributeStaminaBonus);
    }

    public void Pulse(bool pulse)
    {
        ButtonAttributes.EnablePulse(pulse, true);
    }

    private static string attribute(Player player, Property attributeBase, Property attributeBonus)
    {
        if (player == null)
        {
            return string.Empty;
        }
        return (player.Properties.GetInt(attributeBase) + player.Properties.GetInt(attributeBonus)).ToIntDisplayString();
    }
}
