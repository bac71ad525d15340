using System;
using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// An actor a missile skill fires: it leaves the cell it was made on and flies in a straight line
/// from a point on the user to a point on the target, one step each frame, telling the skill as it
/// goes. On arrival it may enter the target cell, and it tells the skill it reached the target.
/// </summary>
public class Missile : Actor
{
    public enum OriginPoint
    {
        UserMissilePoint,
        UserCenter,
    }

    public enum TargetPoint
    {
        ActorMissilePoint,
        ActorCenter,
    }

    [Serializable]
    public class Settings
    {
        public float SpeedInTilesPerSecond = 10f;
    }

    public class FireSettings
    {
        public Map Map;
        public MissileSkill SourceSkill;
        public CombatTarget Target;
        public OriginPoint OriginPoint;
        public TargetPoint TargetPoint;
        /// <summary>
        /// The last missile of the volley: its arrival completes the action.
        /// </summary>
        public bool IsFinalTarget;
        /// <summary>
        /// Null for the missile's own settings.
        /// </summary>
        public Settings MissileSettings;
        public bool EnterCellAtDest;
    }

    public Settings MissileSettings = new Settings();

    /// <summary>
    /// Made where the missile lands, when its skill lets it play its hit effects.
    /// </summary>
    public Actor HitEffectPrefab;

    private FireSettings m_fire;
    private MapCoord m_originCoord;
    private MapCoord m_logicalCoord;
    private float m_flightSeconds;

    public Actor Actor { get { return this; } }

    public void Fire(FireSettings settings)
    {
        m_fire = settings;
        Actor user = settings.SourceSkill.User;
        Vector3 origin = (settings.OriginPoint == OriginPoint.UserCenter) ? user.CenterOfGravityWorld() : user.GetMissilePointWorld();
        Actor targetActor = settings.Target.TargetActor;
        Vector3 destination = settings.Map.MapToWorld(settings.Target.TargetCoord);
        if (targetActor != null)
        {
            destination = (settings.TargetPoint == TargetPoint.ActorCenter) ? targetActor.CenterOfGravityWorld() : targetActor.GetMissilePointWorld();
        }
        Settings missileSettings = (settings.MissileSettings != null) ? settings.MissileSettings : MissileSettings;
        m_flightSeconds = Vector3.Distance(origin, destination) / missileSettings.SpeedInTilesPerSecond;

        // In flight the missile belongs to the map but stands on no cell.
        m_originCoord = Coord;
        m_logicalCoord = m_originCoord;
        ChangeLocation(MapCoord.Invalid, ChangeLocationFlag.None);
        Trans.position = origin;

        PositionTween.PositionSettings flight = new PositionTween.PositionSettings();
        flight.Transform = Trans;
        flight.Space = PositionTween.Space.Global;
        flight.Destination = destination;
        flight.TweenSettings.DurationInSeconds = m_flightSeconds;
        flight.TweenSettings.OnUpdate = onFlightUpdate;
        flight.TweenSettings.OnComplete = onFlightComplete;
        TweenManager.Instance.StartPositionTween(flight);

        settings.SourceSkill.OnMissileFired(this);
    }

    /// <summary>
    /// Makes this missile the one whose arrival completes the action.
    /// </summary>
    public void BecomeFinalMissile()
    {
        m_fire.IsFinalTarget = true;
    }

    /// <summary>
    /// The logical coord is the cell under the missile's share of the way from its origin cell to
    /// the target's.
    /// </summary>
    private void onFlightUpdate(Tween tween, object param)
    {
        if (this == null)
        {
            return;
        }
        MissileSkill skill = m_fire.SourceSkill;
        MapCoord delta = m_fire.Target.TargetCoord - m_originCoord;
        MapCoord coord = new MapCoord(m_originCoord.X + Mathf.RoundToInt(delta.X * tween.Value), m_originCoord.Y + Mathf.RoundToInt(delta.Y * tween.Value));
        if (coord != m_logicalCoord)
        {
            MapCoord prevCoord = m_logicalCoord;
            m_logicalCoord = coord;
            skill.OnMissileNewLogicalCoord(this, coord, prevCoord);
        }
        skill.OnMissileUpdatePosition(this, TimeSpan.FromSeconds(m_flightSeconds * (1f - tween.Value)));
    }

    private void onFlightComplete(Tween tween, object param)
    {
        if (this == null)
        {
            return;
        }
        MissileSkill skill = m_fire.SourceSkill;
        if (HitEffectPrefab != null && skill.PlayMissileOnHitEffects(this))
        {
            Actor effect = Actor.Create(new ActorSpec(HitEffectPrefab), Map);
            effect.Trans.position = Trans.position;
        }
        if (m_fire.EnterCellAtDest && ChangeLocation(m_fire.Target.TargetCoord, ChangeLocationFlag.None))
        {
            Inventory tracking = skill.GetRequiredTrackingInventory();
            if (tracking != null)
            {
                tracking.Add(this, -1, false);
            }
        }
        skill.OnMissileReachedTarget(this, m_fire.Target, m_fire.IsFinalTarget);
    }
}
