/*
 * Extends Actor with an instanced avatar, a wardrobe for visual effects, quality-driven affixes
 * and visuals, and archive transfer of affixes. OnCreate picks a facing, applies quality visuals,
 * locates the wardrobe and instantiates the avatar. ChangeQuality rerolls affixes only when the
 * quality really changes. OnReturningToPool reverses this by clearing affixes, reverting visuals
 * and destroying the avatar. The wardrobe reference is shared state: InstanceAvatar sets it,
 * destroyAvatar clears it, and death, animation events and missile placement read it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using AssemblyCSharp;

public class Agent : Actor, IAffixOwner, IPropertyListener {

	/// <summary>
	/// Maximum size handed to every AffixCollection this class creates.
	/// </summary>
	private static int AffixLimit = 8;

	public AgentFamily Family;

	private Wardrobe m_wardrobe;
	public override Wardrobe Wardrobe { get { return m_wardrobe; } }

	public bool SpecialQualityAllowed;
	
	private AffixCollection m_affixes;
	public  AffixCollection Affixes { get { return m_affixes; } }
	
	public  Avatar AvatarPrefab;
	private Avatar m_avatar;
	public  Avatar Avatar { get { return m_avatar; } }


	[Serializable]
	public class AnimWardrobeEffect
	{
		public WardrobeEffect Prefab;
		public Anim.Id AnimId;
		public Anim.Event AnimEvent;
	}
	public List<AnimWardrobeEffect> AnimWardrobeEffects;

	public Transform MissilePoint;

	public StoryState AvailableAtStoryState;

	//-------------------------------------------------------
	// Lifecycle
	//-------------------------------------------------------
	public override void OnReturningToPool()
	{
		if (m_affixes != null)
			m_affixes.Clear();
		
		// Passing false drops the quality scale but keeps any generation scale. If the quality
		// saturates light, the light is restored from the parent prefab.
		applyQualityVisuals(QualityPrefab as CombatQuality, false);
		destroyAvatar();
		m_wardrobe = null;
		
		base.OnReturningToPool();
	}

	public override void Awake() 
	{ 
		base.Awake();
	}
	
	public override void Start()
	{ 
		base.Start(); 
	}
	
	public override void ChangeMap(MapBase newMap, MapCoord newCoord, bool isFromArchive = false)
	{
		base.ChangeMap(newMap, newCoord, isFromArchive);

		// Idle or low-health animation and facing are refreshed only when the agent lands on a
		// real map coordinate.
		if(newMap != null && newCoord != MapCoord.Invalid)
		{
			Anim.Id idleAnim = Anim.Id.Idle_01;
			if(IsLowHealth())
			{
				idleAnim = Anim.Id.LowHealth_01;
			}
			PlayAnimation(idleAnim, 0f, 1f);

			ChangeFacing(CurrentFacing);
		}
	}
	
	public override void Destroy()
	{
		// The wardrobe is told about the destruction before the base teardown runs.
		if(m_wardrobe != null)
			m_wardrobe.OnActorDestroyed(this);

		base.Destroy();
	}


	//-------------------------------------------------------
	// Property Triggers
	//-------------------------------------------------------
	public override void OnReady(bool wasLoadedFromArchive)
	{
		base.OnReady(wasLoadedFromArchive);
		applyRuntimeScale(true);
		// Fresh agents get quality visuals in OnCreate. Archive loads need them applied here, or
		// the saturated light colour would be missing.
		if(wasLoadedFromArchive)
		{
			applyQualityVisuals(QualityPrefab as CombatQuality, true);
		}
	}

	public override void OnDie(Actor killer)
	{
		if(Inventories != null)
		{
			// Each equipped weapon that has a wardrobe effect is hidden by the weapon's Id, with a
			// null prefab, so its visuals vanish on death.
			foreach(var actor in Inventories.EnumerateActors(InventoryCollection.EnumerateOption.EquipmentInventories, Inventory.EnumerateOption.EquippedActors, null))
			{
				var weapon = actor as Weapon;
				if(weapon != null && weapon.WardrobeEffectPrefab != null && m_wardrobe != null)
					m_wardrobe.HideEffect(weapon.Id, null);
			}
		}

		base.OnDie(killer);
	}

	//-------------------------------------------------------
	// Quality / Affixes
	//-------------------------------------------------------
	public override void ChangeQuality(Quality qualityPrefab, bool selectAffixes)
	{
		// Captured before the base call so the comparison below can tell whether the quality
		// actually changed.
		var originalQuality = this.QualityPrefab;
		
		base.ChangeQuality(qualityPrefab, selectAffixes);

		if(originalQuality != QualityPrefab && selectAffixes)
		{
			if(m_affixes != null)
				m_affixes.Clear();
			
			CombatQuality combatQuality = qualityPrefab as CombatQuality;
			if(combatQuality != null)
			{
				if(combatQuality.AffixCount > 0)
				{
					int concreteBaseRank = GetRankBase();
					// A rank of zero or less logs an error and selects no affixes, but quality
					// visuals are still applied below.
					if(concreteBaseRank <= 0)
					{
						Debug.LogError(string.Format("Agent {0} changing to quality {1}, but agent has no rank", this, qualityPrefab));
					}
					else
					{
						AutoAffixGroupSet affixGroupDB = CombatManager.Instance.AllCombatAffixGroups;
						ActorSpec.AffixSet affixSet = new ActorSpec.AffixSet();
						// The AffixSet is filled by reference, using the parent prefab, base rank,
						// quality and the agent's own Random.
						affixGroupDB.SelectAffixes(ref affixSet, ParentPrefab, concreteBaseRank, qualityPrefab, this.Random);
						
						instanceAffixSet(affixSet);
					}
				}
				
				applyQualityVisuals(combatQuality, true);	
			}
		}
	}

	/// <summary>
	/// Scale is the quality's ActorScale, or 1, plus a clamped delta per replication generation.
	/// Example: ActorScale 1.2, generation 3, delta per generation -0.1, clamp range -0.25 to 0.
	/// The delta -0.3 clamps to -0.25, giving 0.95.
	/// </summary>
	private void applyRuntimeScale(bool includeScaleFromQuality)
	{
		float scale = 1.0f;
		
		if(includeScaleFromQuality && QualityPrefab != null)
		{
			var combatQuality = QualityPrefab as CombatQuality;
			if(combatQuality != null)
				scale = combatQuality.ActorScale;
		}
		
		// Generation 0 or below adds no delta, and so does a source skill that is not a
		// ReplicateSkillPrototype.
		int generation = Properties.GetInt(Property.Generation);
		if (generation > 0)
		{
			SkillPrototype skill = Properties.GetPrefab<SkillPrototype>(Property.SourceSkill);
			if(skill != null)
			{
				var replicateSkill = skill as ReplicateSkillPrototype;
				if(replicateSkill != null)
				{
					float scaleDelta = Mathf.Clamp(replicateSkill.ScaleDeltaPerGeneration * generation, replicateSkill.ScaleDeltaGenerationMin, replicateSkill.ScaleDeltaGenerationMax);
				
					scale += scaleDelta;
				}
			}
		}


		DrawableSetScale(scale);
	}


	/// <summary>
	/// A null quality does nothing. Enabling tints the existing TileLight with SaturateColor;
	/// disabling copies the parent prefab's TileLight back.
	/// </summary>
	private void applyQualityVisuals(CombatQuality qualityPrefab, bool enable)
	{
		if(qualityPrefab != null)
		{
			applyRuntimeScale(enable);

			if(qualityPrefab.SaturateLight)
			{
				var light = this.TileLight;
				if(light != null)
				{
					if(enable)
					{
						light.Color = qualityPrefab.SaturateColor;
					}
					else
					{
						var parentLight = this.ParentPrefab.GetComponent<TileLight>();
						light.Copy(parentLight);
					}
				}
			}
		}
	}
	
	public virtual void OnAffixAdded(Affix affix) { }
	public virtual void OnAffixRemoved(Affix affix) { }
	
	private void instanceAffixSet(ActorSpec.AffixSet affixSet)
	{
		if(m_affixes != null)
			m_affixes.Clear();
		
		// The collection is created lazily, only for a non-empty set. With an empty set and no
		// collection, the loop does not run and m_affixes stays null.
		if( affixSet.NumAffixes > 0 && m_affixes == null)
		{
			m_affixes = new AffixCollection(this, Agent.AffixLimit);
		}
		
		for (int i = 0, count = affixSet.NumAffixes; i < count; i++)
		{
			var affixProto = affixSet[i];
						
			// Each affix gets its own seed from the global game Random, not the agent's Random.
			Affix affix = new Affix(affixProto, Game.Instance.Random.Next(), this);
			
			m_affixes.Add(affix);
		}
	}

	//-------------------------------------------------------
	// Avatar
	//-------------------------------------------------------
	protected virtual Avatar getAvatarPrefab()
	{
		return AvatarPrefab;
	}
	
	private void destroyAvatar()
	{
		if(m_avatar != null)
		{
			UnityEngine.Object.Destroy(m_avatar.gameObject);
			m_avatar = null;
			// The wardrobe reference is dropped with the avatar; InstanceAvatar looks it up again.
			m_wardrobe = null;
		}
	}
	
	public void InstanceAvatar(Avatar avatarPrefabOverride = null)
	{
		// An explicit override wins; otherwise the virtual getAvatarPrefab supplies the prefab.
		// With neither, nothing happens.
		var avatarPrefab = avatarPrefabOverride;
		
		if(avatarPrefab == null)
			avatarPrefab = getAvatarPrefab();
		
		if(avatarPrefab != null)
		{
			if(m_avatar != null)
			{
				// A leftover avatar is logged and destroyed so that only one avatar is ever
				// attached.
				Debug.LogError(string.Format("Expected null avatar on {0} but found {1}", this, m_avatar));
				destroyAvatar();
			}
			m_avatar = UnityEngine.Object.Instantiate(avatarPrefab);
			
			// A light is configured only for avatars with a positive radius, reusing any existing
			// TileLight before adding one.
			if(m_avatar.LightRadiusInTiles > 0)
			{
				var mapLight = GetComponent<TileLight>();
				if(mapLight == null)
				{
					mapLight = gameObject.AddComponent<TileLight>();
				}
				if(mapLight == null)
				{
					Debug.LogError("Unable to add light to player from avatar " + this);
				}
				else
				{
					mapLight.Color           = m_avatar.LightColor;
					mapLight.RadiusInTiles   = m_avatar.LightRadiusInTiles;
				}
			}
			
			// The avatar is parented at the agent's origin before the wardrobe search, so a
			// wardrobe inside the avatar can be found under Trans.
			m_avatar.transform.parent = Trans;
			m_avatar.transform.localPosition = Vector3.zero;
			
			m_wardrobe = GameObjectUtils.GetComponentInChildren<Wardrobe>(Trans, true);
			
			// Attachment is announced last, once the avatar is positioned and the light and
			// wardrobe are set.
			m_avatar.OnAvatarAttached(this);
		}
	}
	
	public override void OnCreate()
	{
		base.OnCreate();
		
		// East when the roll exceeds 50, otherwise West.
		Facing facing = (Random.Next(100) > 50) ? Facing.East : Facing.West;
		ChangeFacing(facing);

		applyQualityVisuals(QualityPrefab as CombatQuality, true);

		// Finds any wardrobe on the agent itself; InstanceAvatar replaces the reference once the
		// avatar exists.
		m_wardrobe = GameObjectUtils.GetComponentInChildren<Wardrobe>(Trans, true);
		InstanceAvatar();
	}
			
	public override bool Transfer(Archive archive)
	{
		if(!base.Transfer(archive) )
			return false;
		
		// On write the flag records whether affixes exist; on read the archived flag decides
		// whether affixes follow.
		bool hasAffixes = m_affixes != null;
		archive.TransferBool(ref hasAffixes);
		if(hasAffixes) // Update affix ownership on read
		{
			if(archive.IsRead())
			{
				// On read, the collection is created or emptied before its contents are loaded. It
				// is owned by this agent.
				if(m_affixes == null)
				{
					m_affixes = new AffixCollection(this, Agent.AffixLimit);
				} 
				else 
				{
					m_affixes.Clear();
				}
			}
			if(!m_affixes.Transfer(archive))
				return false;
		}
		return true;
	}

	public override bool DetectHidden()
	{
		base.DetectHidden();
		// Only in-world player allies roll; a success reveals hidden things within 3 of Coord. The
		// base result is ignored.
		if(IsInWorld() && this.IsPlayerAlly())
		{
			if(RollDetectHidden())
				return this.Map.RevealHidden(this, Coord, 3);
		}
		return false;
	}

	public override Vector3 GetMissilePointWorld()
	{
		// Priority: the wardrobe's missile slot, then the MissilePoint transform, then the base
		// position.
		if(m_wardrobe != null && m_wardrobe.MissilePointSlot != Wardrobe.Slot.None)
			return m_wardrobe.GetSlotWorldPos(m_wardrobe.MissilePointSlot);

		if(MissilePoint != null)
			return MissilePoint.position;

		return base.GetMissilePointWorld();
	}


	//=====================================================================================
	// IDisplayNameProvider
	//=====================================================================================
	public override string TranslateDisplayName(out bool isProperName, bool allowNull = false)
	{
		if(Properties != null)
		{
			bool isQuestTargetActorName = Properties.GetBool(Property.QuestTargetIsActorName);
			// The quest's target name replaces the display name only if the flag is set, the quest
			// id is valid, player one exists, the quest is found and its target name is non-null.
			// Any miss falls back to the base name.
			if(isQuestTargetActorName)
			{
				Quest.IID questIID = (Quest.IID)Properties.GetInt(Property.QuestContent);
				if(questIID != Quest.IID.Invalid)
				{
					Player player = Player.GetPlayer(Player.Index.One);
					if(player != null)
					{
						Quest quest = player.GetQuests().GetQuest(questIID);
						if(quest != null)
						{
							string targetName = quest.GetTargetName();
							if(targetName != null)
							{
								isProperName = true;
								return targetName;
							}
						}
					}
				}
			}
		}

		return base.TranslateDisplayName(out isProperName, allowNull);
	}

	//=====================================================================================
	// Animation
	//=====================================================================================
	public override void OnAnimationEvent(Anim.Id animId, Anim.Event animEvent)
	{
		base.OnAnimationEvent(animId, animEvent);
		
		if(animEvent == Anim.Event.WardrobeEffectOn || animEvent == Anim.Event.WardrobeEffectOff)
		{
			if(AnimWardrobeEffects != null)
			{
				bool enable = animEvent == Anim.Event.WardrobeEffectOn;

				// Every entry matching both the animation id and the event is toggled, so one
				// event can switch several effects.
				for(int i=0; i < AnimWardrobeEffects.Count; i++)
				{
					var effect = AnimWardrobeEffects[i];
					if(effect != null && effect.AnimId == animId && effect.AnimEvent == animEvent)
					{
						enableWardrobeEffect(effect.Prefab, enable);
					}
				}
			}
		}
	}

	private void enableWardrobeEffect(WardrobeEffect effectPrefab, bool enable)
	{
		if(effectPrefab == null)
			return;

		var wardrobe = this.Wardrobe;

		if(wardrobe == null)
			return;

		if(enable)
		{
			// Effects are keyed by the agent's Id and tinted white.
			wardrobe.ShowEffect(Id, effectPrefab, Color.white);
		}
		else
		{
			wardrobe.HideEffect(Id, effectPrefab);
		}
	}

	//=====================================================================================
	// Helpers
	//=====================================================================================
	public bool IsAvailableForPopulation()
	{
		// In story mode with a required state set, the agent is unavailable until that state is
		// activated; in every other case it is available.
		if(GameSettings.Instance.IsStory && AvailableAtStoryState != null && !Storyline.Instance.IsStateActivated(AvailableAtStoryState))
			return false;

		return true;
	}
}
