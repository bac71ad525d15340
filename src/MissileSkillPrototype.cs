/*
 * Settings for MissileSkill: missile prefab, spawn cell, volley size and count method, firing
 * cadence, arrival behavior and screen decals; NewInstance builds the skill from them.
 */
using System.Collections.Generic;
using AssemblyCSharp;

public class MissileSkillPrototype : SkillPrototype
{
	public Missile MissilePrefab;
	
	public enum SpawnCell
	{
		UserCell,
		TargetCell = 100,
	}
	public SpawnCell MissileSpawnCell;
	
	public Missile.OriginPoint MissileOrigin = Missile.OriginPoint.UserCenter;
	public Missile.TargetPoint MissileTarget;
	
	public enum CountMethod
	{
		RankRatioToMax,
		Absolute = 100,
	}
	public CountMethod MissileCountMethod;
	
	/// <summary>
	/// getNumMissiles treats a minimum below 1 as 1 and a maximum below the minimum as the minimum.
	/// </summary>
	public int MissileCountMin = 1;
	public int MissileCountMax = 1;
	
	public float TimeBetweenMissilesInSeconds;
	public bool AutoFireAllMissiles = true;
	public bool SplitDamageEvenlyAmongMissiles;
	
	public bool ScanActorsAtTargetCellForCombat;
	/// <summary>
	/// Above zero, each missile aims at a random open cell within this radius of the target instead
	/// of the target itself.
	/// </summary>
	public int FireAtOpenCellsAroundTargetRadius;
	
	public bool DestroyMissileAtTarget = true;
	public bool CompleteActionAtTarget = true;
	public bool CombatOnReachTarget = true;
	
	public bool EnterCellOnReachTarget;
	public int EnterCellMissileLimit;
	public bool SaveActorDisabledInFlight;
	
	public List<ScreenDecal> ScreenDecalPrefabs;
	public int ScreenDecalTurnsMin;
	public int ScreenDecalTurnsMax;
	
	public MissileSkillPrototype()
	{
	}

	public override Skill NewInstance(Actor owner)
	{
		return new MissileSkill(this, owner);
	}
}
