/*
 * Shows short-lived text and sprite popups ("floaties") over actors, cells or world positions. The
 * public New and Create methods take an instance from GameObjectPools, configure it and pass it to
 * addFloaty, which records it in the active list. An instance leaves that list only when
 * OnFloatyComplete returns it to the pool. Popups on the same actor share one rotation and are
 * pushed upward so they do not overlap. OnActorDestroyed detaches popups from an actor that is
 * going away.
 */
using System.Collections.Generic;
using AssemblyCSharp;
using UnityEngine;

public class FloatyManager : MonoBehaviour, IPrefabSystem
{
	public enum TextId
	{
		Invalid,
		Disarmed,
		Critical,
		KeyBroke,
		ShrineReuse,
		Detected,
		Immune,
		Resist,
		Counter,
		SkipTurn,
		Equipped,
		NoTargets,
		Silenced,
		Healed,
		Waypoint,
		Stuck,
		UnStuck
	}

	public FloatyText FloatyTextPrefab;
	public FloatySprite FloatyKeyPrefab;
	public FloatySprite FloatyHealPrefab;
	public FloatySprite FloatyUIMoneyPrefab;
	public LocalizedText TextDisarmed;
	public LocalizedText TextKeyBroke;
	public LocalizedText TextShrineReuse;
	public LocalizedText TextDetected;
	public LocalizedText TextCritical;
	public LocalizedText TextImmune;
	public LocalizedText TextResist;
	public LocalizedText TextCounter;
	public LocalizedText TextSkipTurn;
	public LocalizedText TextEquipped;
	public LocalizedText TextNoTargets;
	public LocalizedText TextSilenced;
	public LocalizedText TextHealed;
	public LocalizedText TextWaypoint;
	public LocalizedText TextStuck;
	public LocalizedText TextUnStuck;
	/// <summary>
	/// Every floaty from CreateText or CreateSprite is kept here until OnFloatyComplete removes it.
	/// addFloaty scans this list to stack popups that share an actor.
	/// </summary>
	private List<Floaty> m_activeFloaties = new List<Floaty>(8);

	public static FloatyManager Instance
	{
		// Looked up through GameLogicUI on every access, so this is valid only once that object
		// and its FloatyManager exist.
		get
		{
			return GameLogicUI.Instance.FloatyManager;
		}
	}

	public virtual void OnSystemCreated()
	{
	}

	public Floaty NewHeal(Actor target)
	{
		if (target != null)
		{
			FloatySprite.SpriteSettings spriteSettings = new FloatySprite.SpriteSettings();
			spriteSettings.FloatySpritePrefab = FloatyHealPrefab;
			spriteSettings.Settings.SetDefault(target);
			return CreateSprite(spriteSettings);
		}
		return null;
	}

	public Floaty NewMoney(Vector3 worldPosition)
	{
		// A null money prefab yields null here, before any settings are built; CreateSprite would
		// also return null for it.
		if (FloatyUIMoneyPrefab != null)
		{
			FloatySprite.SpriteSettings spriteSettings = new FloatySprite.SpriteSettings();
			spriteSettings.FloatySpritePrefab = FloatyUIMoneyPrefab;
			spriteSettings.Settings.SetDefault(null);
			spriteSettings.Settings.WorldPosition = worldPosition;
			return CreateSprite(spriteSettings);
		}
		return null;
	}

	public Floaty CreateText(FloatyText.TextSettings settings)
	{
		// Unlike CreateSprite, there is no null check on the prefab here.
		FloatyText floatyText = GameObjectPools.Instance.NewObject(FloatyTextPrefab);
		floatyText.ConfigureText(settings);
		addFloaty(floatyText, settings.Settings);
		return floatyText;
	}

	public Floaty CreateSprite(FloatySprite.SpriteSettings settings)
	{
		if (settings.FloatySpritePrefab == null)
		{
			return null;
		}
		FloatySprite floatySprite = GameObjectPools.Instance.NewObject(settings.FloatySpritePrefab);
		floatySprite.ConfigureSprite(settings);
		addFloaty(floatySprite, settings.Settings);
		return floatySprite;
	}

	private void addFloaty(Floaty newFloaty, Floaty.Settings settings)
	{
		// A duplicate is only logged; it is still added again below.
		if (m_activeFloaties.Contains(newFloaty))
		{
			Debug.LogErrorFormat("Floaty {0} is already in active floaty list", newFloaty);
		}
		if (newFloaty.Actor != null)
		{
			// The box is 1 wide, as tall as the floaty and 0 deep. Because it has no depth, only
			// floaties at the same z count as overlapping.
			Bounds baseBounds = new Bounds(newFloaty.transform.position, new Vector3(1f, newFloaty.Height, 0f));
			Quaternion rotation = newFloaty.transform.rotation;
			// Walks from newest to oldest. Each same-actor floaty is checked against the one just
			// placed below it, so older popups climb upward in a stack.
			for (int i = m_activeFloaties.Count - 1; i >= 0; i--)
			{
				Floaty floaty = m_activeFloaties[i];
				if (floaty.Actor == newFloaty.Actor)
				{
					floaty.transform.rotation = rotation;
					Bounds floatyBounds = new Bounds(floaty.transform.position, new Vector3(1f, floaty.Height, 0f));
					if (floatyBounds.Intersects(baseBounds))
					{
						// Moves the older floaty so its bottom sits on the top of the base box.
						// Example: a base at y 0 with height 0.5 has a top of 0.25. An older
						// floaty at y 0.1 with height 0.5 has a bottom of -0.15. The offset is
						// 0.4, so that floaty moves to y 0.5.
						Vector3 offset = new Vector3(0f, baseBounds.max.y - floatyBounds.min.y, 0f);
						floaty.transform.position += offset;
						floatyBounds.center += offset;
					}
					// Even a floaty that did not move becomes the base for the next older one.
					baseBounds = floatyBounds;
				}
			}
			newFloaty.transform.rotation = rotation;
		}
		m_activeFloaties.Add(newFloaty);
	}

	public void OnFloatyComplete(Floaty floaty)
	{
		if (floaty != null)
		{
			// A floaty that is not in the list is logged, but it is still returned to the pool.
			if (!m_activeFloaties.Remove(floaty))
			{
				Debug.LogErrorFormat("Floaty {0} not found in active list", floaty);
			}
			GameObjectPools.Instance.FreeObject(floaty, true);
		}
	}

	private void createActionText(Cell cell, Actor actor, TextId textId)
	{
		// Nothing is shown, and nothing is logged, for a missing cell or one that is neither
		// revealing nor revealed.
		if (cell == null || !cell.IsRevealingOrRevealed)
		{
			return;
		}
		Vector3 position = ((actor != null) ? actor.CenterOfGravityWorld() : cell.Trans.position);
		// Depth comes from the cell's foremost actor, not from the chosen point. It is then moved
		// 0.1 toward negative z from that actor.
		position.z = cell.GetForemostActorWorldZ();
		position += new Vector3(0f, 0f, -0.1f);
		FloatyText.TextSettings textSettings = new FloatyText.TextSettings
		{
			TextSize = 0.5f,
			Settings = 
			{
				Actor = actor,
				Color = Color.white,
				WorldPosition = position,
				Lifetime = System.TimeSpan.FromSeconds(2.0),
				FadeOutOverLifetime = true,
				FloatOverLifetime = true,
				FloatSpeedMultiplier = 0.5f
			}
		};
		LocalizedText localizedText = null;
		// TextId.Invalid has no case, so it leaves localizedText null and is reported below.
		switch (textId)
		{
		case TextId.Disarmed:
			localizedText = TextDisarmed;
			break;
		case TextId.Critical:
			localizedText = TextCritical;
			break;
		case TextId.KeyBroke:
			localizedText = TextKeyBroke;
			break;
		case TextId.ShrineReuse:
			localizedText = TextShrineReuse;
			break;
		case TextId.Detected:
			localizedText = TextDetected;
			break;
		case TextId.Immune:
			localizedText = TextImmune;
			break;
		case TextId.Resist:
			localizedText = TextResist;
			break;
		case TextId.Counter:
			localizedText = TextCounter;
			break;
		case TextId.SkipTurn:
			localizedText = TextSkipTurn;
			break;
		case TextId.Equipped:
			localizedText = TextEquipped;
			break;
		case TextId.NoTargets:
			localizedText = TextNoTargets;
			break;
		case TextId.Silenced:
			localizedText = TextSilenced;
			break;
		case TextId.Healed:
			localizedText = TextHealed;
			break;
		case TextId.Waypoint:
			localizedText = TextWaypoint;
			break;
		case TextId.Stuck:
			localizedText = TextStuck;
			break;
		case TextId.UnStuck:
			localizedText = TextUnStuck;
			break;
		}
		switch (textId)
		{
		// These four ids stay upright; every other id gets a random z rotation.
		case TextId.SkipTurn:
		case TextId.Equipped:
		case TextId.NoTargets:
		case TextId.Waypoint:
			break;
		default:
			textSettings.Settings.RandomZRotation = true;
			break;
		}
		// This returns before any pooled object is taken, so a missing text costs nothing but the
		// log.
		if (localizedText == null)
		{
			Debug.LogError("Missing text for " + textId);
			return;
		}
		textSettings.Text = localizedText.Translate(LocalizedText.TranslateFlag.None);
		Debug.Log(textSettings.Text + ((actor != null) ? " over " + actor.TranslateDisplayName() : " at " + cell.Coord));
		textSettings.Alignment = SpriteTextEx.TextAlignment.Center;
		textSettings.Anchor = SpriteTextEx.TextAnchor.MiddleCenter;
		CreateText(textSettings);
	}

	public void NewText(Cell cell, TextId textId)
	{
		createActionText(cell, null, textId);
	}

	public void NewText(Actor source, TextId textId)
	{
		// An actor that is not in the world gets no text. Otherwise the actor's own cell decides
		// whether the text is visible.
		if (source != null && source.IsInWorld())
		{
			createActionText(source.Cell, source, textId);
		}
	}

	public void OnActorDestroyed(Actor actor)
	{
		if (actor == null)
		{
			return;
		}
		// Floaties are only orphaned here, not removed; they stay in the active list until
		// OnFloatyComplete.
		for (int i = 0; i < m_activeFloaties.Count; i++)
		{
			Floaty floaty = m_activeFloaties[i];
			if (floaty.Actor == actor)
			{
				floaty.OrphanActor();
			}
		}
	}
}
