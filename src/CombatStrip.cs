using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// A strip of an actor's combat values: attack, defense and health.
/// </summary>
public class CombatStrip : MonoBehaviour
{
    public PackedSpriteEx AttackImage;
    public SpriteTextEx TextAttack;
    public SpriteTextEx TextDefense;
    public SpriteTextEx TextHealth;

    /// <summary>
    /// Shows the attack of the payload, or of the actor's own attack when it is null, and the
    /// actor's defense.
    /// </summary>
    public void SetValues(Actor actor, DamagePayload attack)
    {
        DamagePayload payload = attack ?? actor.Properties.NewDamagePayload(actor, actor.TeamPrefab, 1f, false);
        TextAttack.Text = payload.GetDamageTotal().ToFloatDisplayString();
        if (attack == null)
        {
            payload.Free();
        }
        TextDefense.Text = actor.Properties.GetFloat(Property.Defense).ToFloatDisplayString();
    }

    public void SetHealth(float health, float healthMax)
    {
        TextHealth.Text = health.ToFloatDisplayString() + "/" + healthMax.ToFloatDisplayString();
    }
}
