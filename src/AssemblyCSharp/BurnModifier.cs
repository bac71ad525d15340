/*
 * Deals a share of the owner's maximum health as damage each turn, starting the turn after the
 * burn is applied, and shows a burning sprite on the owner while enabled. BurnModifierPrototype
 * holds the tuning and prefabs and builds BurnModifier instances. On each damaging turn a combat
 * pass runs and the sprite pulses: it scales up to double size, and that tween's OnComplete starts
 * a linear scale back to the size recorded at attach time. m_combatEffectTweenId tracks whichever
 * half is running so a new pulse or a disable can kill it, and disabling hands the sprite to a
 * fade whose static callback returns it to the pool.
 */
using System;
using UnityEngine;
using AssemblyCSharp;

public class BurnModifierPrototype : ModifierPrototype
{
    public DamageType BurnDamageTypePrefab;
    public PackedSpriteEx BurnEffectPrefab;
    public Sound SoundOnBurnedPrefab;

    public float ScaleSecondsUpOnBurn = 0.2f;
    public float ScaleSecondsDownOnBurn = 0.4f;
    public float FadeSeconds = 0.50f;

    public override AssemblyCSharp.Modifier NewInstance(AssemblyCSharp.Modifier parentModifier, ModifierCollection parentCollection, Actor source, int durationInTurns)
    {
        return new BurnModifier(parentModifier, parentCollection, this, source, durationInTurns);
    }
}

namespace AssemblyCSharp
{
    public class BurnModifier : Modifier
    {
        public BurnModifierPrototype BurnPrototype { get; private set; }

        private PackedSpriteEx m_effect = null;
        private Tween.IID m_combatEffectTweenId = Tween.IID.Invalid;
        private Tween.TweenCallback m_onEffectScaledUp = null;
        private Tween.TweenCallback m_onEffectScaledDown = null;
        private Vector3 m_combatEffectOriginalScale = Vector3.zero;

        private static FadableManager.AlphaCallback s_onEffectFadeOut = null;

        private int m_firstDamageTurn;

        public BurnModifier(
            Modifier parentModifier,
            ModifierCollection parentCollection,
            BurnModifierPrototype prototype,
            Actor source,
            int durationInTurns)
            : base(parentModifier, parentCollection, prototype, source, durationInTurns)
        {
            BurnPrototype = prototype;
            // Damage starts the turn after application, so a burn applied on turn 5 first burns on
            // turn 6.
            m_firstDamageTurn = ActionManager.Instance.CurrentTurn + 1;

            // The method groups become delegates once here and are reused as OnComplete for every
            // pulse.
            m_onEffectScaledUp = onEffectScaledUp;
            m_onEffectScaledDown = onEffectScaledDown;

            // onEffectFadeOut is static and gets its sprite from the callback parameter, so one
            // shared delegate serves every instance.
            if (s_onEffectFadeOut == null)
                s_onEffectFadeOut = onEffectFadeOut;
        }

        public override Status OnNewTurn(int turnNumber)
        {
            // Before the first damage turn the method returns Ok without calling base.OnNewTurn,
            // so the base turn handling only starts once burning has begun.
            if (turnNumber >= m_firstDamageTurn)
            {
                Combat combat = Owner.Combat;
                if (combat != null)
                {
                    float maxHealth = Owner.Properties.GetFloat(Property.HealthMax);
                    float percent = Properties.GetFloat(Property.BurningPercentOfMaxHealth);
                    // Example: HealthMax 200 and BurningPercentOfMaxHealth 0.05 give 10 damage;
                    // the percent comes from the modifier's own properties, not the owner's.
                    float damage = maxHealth * percent;

                    DamagePayload payload = CombatManager.Instance.NewPayload(null, SourceTeamPrefab);
                    if (payload != null)
                    {
                        startCombatEffect();

                        Actor source = ActorManager.Instance.GetActor(SourceActorId);
                        payload.AddDamage(BurnPrototype.BurnDamageTypePrefab, damage);
						payload.DisableOnHits = true;

						// The burn skips orienting to the source, shields, defending and the
						// source's attacking modifiers, and on-hit effects are off for this
						// payload.
						Combat.CombatFlag combatFlags =
							Combat.CombatFlag.NoOrientToSource |
							Combat.CombatFlag.NoShield |
							Combat.CombatFlag.NoDefend |
							Combat.CombatFlag.NoSourceModifiersOnAttacking;
						
						Combat.Result res = combat.DoCombat(source, null, payload, combatFlags);
                        
                        // The payload is freed before the death check so it is released on both
                        // paths; on death the method returns Dead without running base.OnNewTurn.
                        payload.Free();

                        if ((res & Combat.Result.Died) != 0)
                            return Status.Dead;
                    }
                }

                return base.OnNewTurn(turnNumber);
            }

            return Status.Ok;
        }

        private void startCombatEffect()
        {
            if (m_effect != null)
            {
                if (m_combatEffectTweenId != Tween.IID.Invalid)
                {
                    // A pulse still running is killed so two tweens never drive the same transform
                    // at once.
                    TweenManager.Instance.Kill(m_combatEffectTweenId);
                    m_combatEffectTweenId = Tween.IID.Invalid;
                }

                ScaleTween.ScaleSettings scaleUp = new ScaleTween.ScaleSettings();
                scaleUp.Transform = m_effect.Trans;
                // The target is double the current scale; the scale-down returns to
                // m_combatEffectOriginalScale rather than halving.
                scaleUp.TargetScale = m_effect.Trans.localScale * 2.0f;
                scaleUp.TweenSettings.DurationInSeconds = BurnPrototype.ScaleSecondsUpOnBurn;
                scaleUp.TweenSettings.Ease = Tween.Ease.BackOut;
                scaleUp.TweenSettings.OnComplete = m_onEffectScaledUp;
                m_combatEffectTweenId = TweenManager.Instance.StartScaleTween(scaleUp);

				if (Owner != null && Owner.IsInWorld() && BurnPrototype.SoundOnBurnedPrefab != null)
				{
					BurnPrototype.SoundOnBurnedPrefab.Play(Owner.Coord);
				}
			}
        }

        private void onEffectScaledUp(Tween tween, System.Object param)
        {
            // The finished tween's id is cleared first, so the early return on a missing sprite
            // leaves no stale id behind.
            m_combatEffectTweenId = Tween.IID.Invalid;

            if (m_effect == null)
            {
                Debug.LogError("Missing effect for burn scale back to normal");
                return;
            }

            ScaleTween.ScaleSettings scaleDown = new ScaleTween.ScaleSettings();
            scaleDown.Transform = m_effect.Trans;
            scaleDown.TargetScale = m_combatEffectOriginalScale;
            scaleDown.TweenSettings.DurationInSeconds = BurnPrototype.ScaleSecondsDownOnBurn;
            scaleDown.TweenSettings.Ease = Tween.Ease.Linear;
            scaleDown.TweenSettings.OnComplete = m_onEffectScaledDown;
            m_combatEffectTweenId = TweenManager.Instance.StartScaleTween(scaleDown);
        }

        private void onEffectScaledDown(Tween tween, System.Object param)
        {
            m_combatEffectTweenId = Tween.IID.Invalid;
        }

        protected override void onModifierEnabled(bool enable)
        {
            if (enable)
            {
                if (m_effect == null && BurnPrototype.BurnEffectPrefab != null)
                {
                    m_effect = GameObjectPools.Instance.NewObject(BurnPrototype.BurnEffectPrefab);
                    if (m_effect != null)
                    {
                        // Scale is reset to one before attaching, and the resting scale is read
                        // only after AttachSprite so pulses return to the size the attached sprite
                        // ends up with.
                        m_effect.Trans.localScale = Vector3.one;
                        Owner.AttachSprite(m_effect, true, new Vector3(0.0f, 0.0f, Modifier.ZOffsetBurn));
                        m_combatEffectOriginalScale = m_effect.Trans.localScale;
                    }
                }
            }
            else
            {
                if (m_effect != null)
                {
                    if (m_combatEffectTweenId != Tween.IID.Invalid)
                    {
                        TweenManager.Instance.Kill(m_combatEffectTweenId);
                        m_combatEffectTweenId = Tween.IID.Invalid;
                    }

                    // m_effect is cleared right after the fade starts, so a re-enable during the
                    // fade creates a fresh sprite while the old one fades out.
                    Owner.AttachSprite(m_effect, false);

                    FadableManager.FadeSettings fade = new FadableManager.FadeSettings();
                    fade.FadeTime = TimeSpan.FromSeconds(BurnPrototype.FadeSeconds);
                    fade.OnComplete = s_onEffectFadeOut;
                    fade.OnCompleteParam = m_effect;

                    FadableManager.Instance.AlphaOut(m_effect, fade);

                    m_effect = null;
                }
            }

            base.onModifierEnabled(enable);
        }

        private static void onEffectFadeOut(float alpha, IFadable fadable, System.Object callbackParam)
        {
            // The parameter is the sprite set as OnCompleteParam on disable; it goes back to the
            // pool only once the fade has finished.
            PackedSpriteEx sprite = callbackParam as PackedSpriteEx;
            if (sprite != null)
            {
                GameObjectPools.Instance.FreeObject(sprite, true);
            }
            else
            {
                Debug.LogError(string.Format("Unable to convert callback param {0}", callbackParam));
            }
        }
    }
}
