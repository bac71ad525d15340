/*
 * Grants one-time level awards. Each AwardId is looked up in the Awards list of AwardSettings, and
 * a per-map boolean property records whether that award was already given. Granting pays party
 * experience, shows a notice, plays a sound and may spawn loot. IsAwardGiven and GiveAward both go
 * through getAwardSettings and read the same map flag, so an award whose settings have a
 * MapFlagPropertyDef is paid at most once per map. An award without that property can be paid
 * repeatedly and always reports not given.
 */
using System.Collections.Generic;
using UnityEngine;
using AssemblyCSharp;

public class AwardManager : MonoBehaviour, AssemblyCSharp.IPrefabSystem
{
	public enum AwardId {
		Invalid,
		UnlockedAll,
		EnemiesKilled,
		TrapsRemoved
	}

	public List<AwardSettings> Awards;

	public static AwardManager Instance							{ get { return GameLogicManager.Instance.AwardManager; } }
	public virtual void OnSystemCreated()						{}

	/// <summary>
	/// Linear search that returns the first settings entry whose AwardId matches. Later duplicates
	/// are ignored, and a null list or no match yields null.
	/// </summary>
	AwardSettings getAwardSettings(AwardManager.AwardId awardId)
	{
		if(Awards != null)
		{
			for(int i = 0 ; i < Awards.Count ; ++i)
			{
				AwardSettings awardSettings = Awards[i];

				if(awardSettings.AwardId == awardId)
				{
					return awardSettings;
				}
			}
		}

		return null;
	}

	public bool IsAwardGiven(AwardManager.AwardId award)
	{
		AwardSettings awardSettings = getAwardSettings(award);

		if(awardSettings == null)
		{
			return false;
		}

		// Without a flag property nothing records the award, so it counts as not given.
		if(awardSettings.MapFlagPropertyDef != null)
		{
			MapBase mapBase = MapBase.Instance;

			Property property = awardSettings.MapFlagPropertyDef.Enum;

			if(mapBase.Properties.GetBool(property, default(PropertyParam)))
			{
				return true;
			}
		}
		
		return false;
	}

	public void GiveAward(AwardManager.AwardId award)
	{
		MapBase mapBase = MapBase.Instance;

		Player player = Player.GetPlayer(Player.Index.One);

		// Both the first player and the current map must exist; otherwise the call does nothing.
		if(player != null && mapBase != null)
		{
			// Each award kind can be switched off per level prototype. Invalid has no case and
			// falls through to the settings lookup.
			switch(award)
			{
				case AwardManager.AwardId.EnemiesKilled:
					// Find out if Level awards are disabled and, if so, bail out..
					if(!mapBase.Level.Prototype.AwardEnemiesKilledEnabled)
					{
						return;
					}
					break;
				case AwardManager.AwardId.UnlockedAll:
					// Find out if Level awards are disabled and, if so, bail out..
					if(!mapBase.Level.Prototype.AwardUnlockAllEnabled)
					{
						return;
					}
					break;
				case AwardManager.AwardId.TrapsRemoved:
					// Find out if Level awards are disabled and, if so, bail out..
					if(!mapBase.Level.Prototype.AwardTrapsRemovedEnabled)
					{
						return;
					}
					break;
			}

			AwardSettings awardSettings = getAwardSettings(award);

			if(awardSettings == null)
			{
				Debug.LogError("Missing award settings for " + award);
				return;
			}

			if(awardSettings.MapFlagPropertyDef != null)
			{
				Property property = awardSettings.MapFlagPropertyDef.Enum;

				// Already flagged on this map: return before any reward so the award is not paid
				// twice.
				if(mapBase.Properties.GetBool(property, default(PropertyParam)))
				{
					return;
				}

				// The flag is set before the reward is paid out.
				mapBase.Properties.SetBool(property, true, default(PropertyParam));
			}

			// Experience is the kill experience for the level rank, times XPMultiplier (truncated
			// to int), times the chain index plus one. For example, a base of 30 with multiplier
			// 10 and LevelChainIndex 2 gives 300 * 3 = 900.
			int xp = ProgressionManager.Instance.CalculateKillExperience(mapBase.Level.Rank);

			xp = (int)(xp * awardSettings.XPMultiplier);

			int levelsCompleted = mapBase.Level.LevelChainIndex + 1;

			xp = xp * levelsCompleted;

			LocalizedText noticeText = awardSettings.NoticeText;

			if(noticeText != null)
			{
				Notice.Settings settings = new Notice.Settings();
				// Replaces the Experience token in the translated notice with the signed amount,
				// for example +900.
				settings.Text = StringConstruction.Replace(StringConstruction.Token.Experience, xp.ToIntDisplayString(NumberExtensions.DisplayOption.ShowSign), noticeText.Translate());
				NoticeManager.Instance.CreateNotice(settings);
			}
			
			player.GivePartyExperience(xp);

            if (awardSettings.SoundGroupPrefab != null)
            {
                awardSettings.SoundGroupPrefab.Play(player.Coord);
            }

			// Can give awards on Level1, but do not give loot..
			if(awardSettings.LootTablePrefab != null && mapBase.Level.LevelChainIndex > 0)
			{
				awardSettings.LootTablePrefab.SpawnLoot(player, player);
			}
		}
	}
}
