/*
 * Runs the enchantment shrine page of the dual window UI. When shown for a shrine actor, it binds
 * the target inventory grid, renders a portrait once and builds the controls. updateControls is
 * the one refresh point: it resets every control, then a simulated enchant of the item in the
 * target slot decides what appears. OnEnchant, OnUpgrade and inventory-change notifications each
 * act and then refresh. Hiding frees the portrait texture and clears every cached reference.
 */
using System;
using System.Linq;
using UnityEngine;
using AssemblyCSharp;

public class EnchantmentShrineUI : DualWindowPanel, IPrefabSystem
{
	public Transform TransformBuildableControls;
	public Transform TransformEnchantControls;
	public Transform TransformEnchantPosBuildable;
	public Transform TransformEnchantPosUsable;
	public SpriteTextEx LabelName;
	public SpriteTextEx LabelDescription;
	public SpriteTextEx LabelUsesRemaining;
	public SpriteTextEx LabelInstructions;
	public ExperienceUI ExperienceUI;
	public UpgradeControl UpgradeControl;
	public UpgradeControl EnchantControl;
	public InventoryGrid GridTarget;
	public SpriteTextEx LabelEnchantCost;
	public GameObject PortraitPlane;
	public LocalizedText TextInstructionsAdd;
	public LocalizedText TextInstructionsInvalid;
	public LocalizedText TextInstructionsUpgradeNeeded;
	public LocalizedText TextInstructionsItemTooAdvanced;
	public LocalizedText TextDescriptionLimited;
	public LocalizedText TextDescriptionUnlimited;
	public LocalizedText TextUsesRemaining;

	private GameLogicUI.PortraitRenderData m_portraitRenderData;

	private Player m_player;
	private Actor m_subject;
	private EnchantmentShrineBuildable m_buildableShrine;
	private EnchantmentShrine m_shrine;
	/// <summary>
	/// Shared local offset for every upgrade effect this panel plays, half a unit along negative z
	/// from the effect's parent.
	/// </summary>
	private Vector3 m_effectLocalPos = new Vector3(0.0f, 0.0f, -0.5f);

	public static DualWindowUI.PageId UIPageId = DualWindowUI.PageId.EnchantmentShrineUI;
	public Player Player
	{
		get { return m_player; }
	}

	public Actor Subject
	{
		get { return m_subject; }
	}

	public static EnchantmentShrineUI Instance
	{
		get
		{
			var page = DualWindowUI.Instance.GetPageById(UIPageId);

			return page != null ? page.Window as EnchantmentShrineUI : null;
		}
	}

	public virtual void OnSystemCreated()
	{
		DualWindowUI.Instance.AddPage(UIPageId, this, DualWindowUI.PanelOffsetScroll);
	}

	/// <summary>
	/// Show or hide is applied first, so each early return after a logged error leaves the window
	/// visible with no bound grid or portrait. Hiding undoes the showing steps in reverse and nulls
	/// every cached reference.
	/// </summary>
	public override void ShowPanel(Actor subject, object param, bool show)
	{
		Show(show);

		if(show)
		{
			if(subject == null)
			{
				Debug.LogError("No subject for item enchantment ui");
				return;
			}

			m_shrine = subject.GetComponent<EnchantmentShrine>();
			m_buildableShrine = subject.GetComponent<EnchantmentShrineBuildable>();
			if(m_shrine == null)
			{
				Debug.LogError("Subject is missing required components for UI");
				return;
			}

			m_subject = subject;

			m_player = global::Player.GetPlayer(global::Player.Index.One);
			if(m_player == null)
			{
				Debug.LogError("A player is required");
				return;
			}

			LabelName.Text = subject.TranslateDisplayName();

			GridTarget.InitializeGrid();
			GridTarget.Bind(subject.Inventories.GetInventoryById(Inventory.Id.EnchantmentModifierTarget));

			ExperienceUI.SetSubject(m_subject);

			renderPortrait(m_shrine);

			updateControls();
		}
		else
		{
			renderPortrait(null);

			ExperienceUI.SetSubject(null);

			GridTarget.Unbind();

			m_player = null;

			m_shrine = null;
			m_buildableShrine = null;

			m_subject = null;
		}
	}

	/// <summary>
	/// A non-null shrine renders its actor once into a render texture taken from GameLogicUI, and
	/// null hands that texture back. Showing again without hiding first logs an error and reuses
	/// the existing data.
	/// </summary>
	private void renderPortrait(EnchantmentShrine subject)
	{
		if(subject != null)
		{
			if(PortraitPlane != null)
			{
				if(m_portraitRenderData != null)
				{
					Debug.LogError("Expected null portrait render data");
				}
				else
				{
					m_portraitRenderData = GameLogicUI.Instance.NewPortraitRenderData();
				}

				if(m_portraitRenderData != null)
				{
					PortraitPlane.SetActive(true);

					PortraitPlane.GetComponent<Renderer>().material = m_portraitRenderData.Material;

					// The portrait camera is reference counted, so AddRef and ReleaseRef bracket
					// the render. Its target texture is reset to null afterwards, and
					// PortraitComplete restores the actor state that PortraitPrepare returned.
					var cam = CameraManager.Instance.PortraitCamera;
					cam.AddRef();

					var origState = subject.Actor.PortraitPrepare(PortraitSettings.Context.Details, cam);

					cam.targetTexture = m_portraitRenderData.RenderTexture;
					cam.Render();
					cam.targetTexture = null;

					subject.Actor.PortraitComplete(origState);

					cam.ReleaseRef();
				}
			}
		}
		else if(m_portraitRenderData != null)
		{
			PortraitPlane.gameObject.SetActive(false);

			PortraitPlane.GetComponent<Renderer>().material = null;

			GameLogicUI.Instance.FreePortraitRenderData(m_portraitRenderData);

			m_portraitRenderData = null;
		}
	}

	/// <summary>
	/// The item to enchant is the actor in slot 0 of the bound target inventory. An unbound grid,
	/// an empty slot or a non-Item actor gives null.
	/// </summary>
	private Item getTargetItem()
	{
		if(GridTarget != null)
		{
			var target = GridTarget.BoundInventory;
			if(target != null)
			{
				return target.GetActor(0) as Item;
			}
		}

		return null;
	}

	/// <summary>
	/// Every control is first put back in its hidden or default state, and then only what applies
	/// is turned on, so calling this again after any change redraws the panel.
	/// </summary>
	private void updateControls()
	{
		LabelUsesRemaining.gameObject.SetActive(false);

		LabelInstructions.Text = TextInstructionsAdd.Translate();
		LabelInstructions.gameObject.SetActive(true);

		EnchantControl.gameObject.SetActive(false);
		UpgradeControl.gameObject.SetActive(false);
		TransformBuildableControls.gameObject.SetActive(false);

		var rank = m_shrine.GetEnchantingRankLimit();
		var description = string.Empty;
		// A limit of zero or less means any rank is accepted. Otherwise, for example with a limit
		// of 3, the rank token in the limited text becomes 3.
		if(rank <= 0)
		{
			description = TextDescriptionUnlimited.Translate();
		}
		else
		{
			description = StringConstruction.Replace(StringConstruction.Token.Rank, rank.ToIntDisplayString(), TextDescriptionLimited.Translate());
		}

		LabelDescription.Text = description;

		var targetItem = getTargetItem();
		if(targetItem != null)
		{
			EnchantControl.gameObject.SetActive(false);

			var cost = m_shrine.GetEnchantmentCost(targetItem);

			// A dry run of Enchant with SimulateOnly and IgnoreCost. OnEnchant repeats the call
			// with no flags to apply the enchant.
			const Item.EnchantFlag enchantFlags = Item.EnchantFlag.SimulateOnly | Item.EnchantFlag.IgnoreCost;
			var canEnchant = m_shrine.Enchant(targetItem, m_player, enchantFlags, cost);
			// The rank-limit check comes before canEnchant. For a non-buildable shrine this branch
			// changes nothing, so the add-item instruction stays.
			if(!m_shrine.IsWithinShrineRankLimits(targetItem))
			{
				if(m_buildableShrine != null)
				{
					if(m_buildableShrine.CanUpgrade())
					{
						LabelInstructions.Text = TextInstructionsUpgradeNeeded.Translate();
					}
					else
					{
						LabelInstructions.Text = TextInstructionsItemTooAdvanced.Translate();
					}
				}
			}
			else if(canEnchant)
			{
				EnchantControl.gameObject.SetActive(true);
				LabelInstructions.gameObject.SetActive(false);

				EnchantControl.SetCost(cost);
			}
			else
			{
				LabelInstructions.Text = TextInstructionsInvalid.Translate();
			}
		}

		// A buildable shrine moves the enchant controls beside the upgrade control. A usable
		// shrine moves them beside a uses-remaining count, and zero or fewer uses hides both the
		// enchant control and the instructions.
		if(m_buildableShrine != null)
		{
			TransformEnchantControls.transform.parent = TransformEnchantPosBuildable.transform;
			TransformEnchantControls.transform.localPosition = Vector3.zero;

			TransformBuildableControls.gameObject.SetActive(true);

			if(m_buildableShrine.CanUpgrade())
			{
				UpgradeControl.SetCost(m_buildableShrine.GetUpgradeCost());
				UpgradeControl.gameObject.SetActive(true);
			}
		}
		else
		{
			TransformEnchantControls.transform.parent = TransformEnchantPosUsable.transform;
			TransformEnchantControls.transform.localPosition = Vector3.zero;

			var usable = m_subject.Usable;
			if(usable != null)
			{
				int usesRemaining = usable.NumUsesRemaining();
				var usesRemainingDescription = StringConstruction.Replace(StringConstruction.Token.Count, usesRemaining.ToIntDisplayString(), TextUsesRemaining.Translate());
				LabelUsesRemaining.Text = usesRemainingDescription;
				LabelUsesRemaining.gameObject.SetActive(true);

				if(usesRemaining <= 0)
				{
					EnchantControl.gameObject.SetActive(false);
					LabelInstructions.gameObject.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Applies the enchant at the current cost, plays effects on the button and the grid, records
	/// one use when the usable is a UseShrine, and refreshes. A failed enchant changes nothing.
	/// </summary>
	public void OnEnchant()
	{
		var target = getTargetItem();
		if(target != null)
		{
			var cost = m_shrine.GetEnchantmentCost(target);

			const Item.EnchantFlag enchantFlags = Item.EnchantFlag.None;
			if(m_shrine.Enchant(target, m_player, enchantFlags, cost))
			{
				playUpgradeEffect(EnchantControl.transform, m_effectLocalPos, false);
				playUpgradeEffect(GridTarget.transform, m_effectLocalPos, true);
                
                UseShrine useShrine = m_subject.Usable as UseShrine;
                if(null != useShrine)
                {
                    useShrine.RecordSingleUse(m_player);
                }

                updateControls();
			}
		}
	}

	protected void playUpgradeEffect(Transform parent, Vector3 localPosition, bool playAudio)
	{
		EffectManager.Instance.PlayUpgradeEffect(parent, localPosition, playAudio);
	}

	/// <summary>
	/// Requires a player and CanUpgrade before upgrading. On success it plays effects on the
	/// upgrade control and the experience display, then refreshes.
	/// </summary>
	public virtual void OnUpgrade()
	{
		if(m_player != null && m_buildableShrine.CanUpgrade() && m_buildableShrine.Upgrade(m_player))
		{
			playUpgradeEffect(UpgradeControl.transform, m_effectLocalPos, false);
			playUpgradeEffect(ExperienceUI.transform, m_effectLocalPos, true);

			updateControls();
		}
	}

	/// <summary>
	/// Refreshes only while the panel is active and the changed inventory belongs to the shrine
	/// being shown.
	/// </summary>
	public void MonitorSubjectInventoryChanges(Actor possibleSubject, Actor changedActor)
	{
		if(gameObject.activeInHierarchy && m_subject == possibleSubject && m_subject != null)
		{
			updateControls();
		}
	}
}
