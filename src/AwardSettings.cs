/*
 * Inspector-set data for one award: its flag property, notice text, experience multiplier, sound
 * and loot.
 */
using UnityEngine;

public class AwardSettings : MonoBehaviour
{
	public AwardManager.AwardId AwardId;

	public PropertyDefinition MapFlagPropertyDef;

	public LocalizedText NoticeText;

	public float XPMultiplier = 10;

	public Sound SoundGroupPrefab;

	public LootTable LootTablePrefab;
}
