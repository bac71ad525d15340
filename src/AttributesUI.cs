using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// The window where attribute points are spent: a tap on an attribute's button raises player
/// one's base of it by one for a point, and the character panel's summary follows.
/// </summary>
public class AttributesUI : MonoBehaviour
{
    public SpriteTextEx TextPoints;
    public LocalizedText LocPoints;

    /// <summary>
    /// Null when the map's UI has no attributes window.
    /// </summary>
    public static AttributesUI Instance
    {
        get { return (GameLogicUI.Instance != null) ? GameLogicUI.Instance.AttributesUI : null; }
    }

    /// <summary>
    /// Shows the window where the UI camera sees the screen position.
    /// </summary>
    public void Open(Vector3 screenPosition)
    {
        Vector3 position = CameraManager.Instance.UICamera.ScreenToWorldPoint(screenPosition);
        position.z = transform.position.z;
        transform.position = position;
        gameObject.SetActive(true);
        showPoints(Player.GetPlayer(Player.Index.One));
    }

    public void OnPower()
    {
        spend(Property.AttributePowerBase);
    }

    public void OnFinesse()
    {
        spend(Property.AttributeFinesseBase);
    }

    public void OnStamina()
    {
        spend(Property.AttributeStaminaBase);
    }

    public void OnClose()
    {
        gameObject.SetActive(false);
    }

    private void spend(Property attributeBase)
    {
        Player player = Player.GetPlayer(Player.Index.One);
        if (player.SpendAttributePoint(attributeBase))
        {
            showPoints(player);
            StatsUI.Instance.AttributeSummaryUI.SetSubject(player);
            StatsUI.Instance.AttributeSummaryUI.Pulse(player.Properties.GetInt(Property.AttributePointsAvailable) > 0);
        }
    }

    private void showPoints(Player player)
    {
        TextPoints.Text = StringConstruction.Replace(StringConstruction.Token.Value, player.Properties.GetInt(Property.AttributePointsAvailable).ToIntDisplayString(), LocPoints.Translate());
    }
}
