/*
 * Shows a dialog where the player picks how many units of an item stack to act on, and reports the
 * choice through callbacks supplied in Settings. Show checks the settings and places the dialog
 * near a screen point, kept inside the screen. It also clamps the starting count, spawns a display
 * copy of the item and pushes itself as input controller. The up and down buttons step the count,
 * repeating faster while held, and each change refreshes the buy, sell or donate value. OK or
 * Cancel runs its callback and then Hide(false), whose fade-out callback calls Hide(true) to tear
 * everything down.
 */
using System;
using AssemblyCSharp;
using UnityEngine;

public class StackSplitUI : MonoBehaviour, IInputController, IFadable, IPrefabSystem
{
	public enum ValueContext
	{
		None,
		Buy,
		Sell,
		Donate
	}

	/// <summary>
	/// Receives the original item, the chosen count, and the location and parameter given in
	/// Settings.
	/// </summary>
	public delegate void OkCallback(Item item, int quantity, InventoryLocation invLoc, object param);

	public delegate void CancelCallback(Item item, object param);

	public struct Settings
	{
		public Item Item;

		/// <summary>
		/// Zero or less starts at the maximum count; larger values are clamped to it.
		/// </summary>
		public int QuantityInitial;

		/// <summary>
		/// Zero or less means no cap beyond the item's own quantity.
		/// </summary>
		public int QuantityLimit;

		public ValueContext Context;

		public InventoryLocation InventoryLocation;

		public Vector3 ScreenPosition;

		public string OkLabel;

		public OkCallback OkCallback;

		public object OkCallbackParam;

		public string CancelLabel;

		public CancelCallback CancelCallback;

		public object CancelCallbackParam;
	}

	public UIButtonEx BackgroundInputBlocker;

	public UIButtonEx ForegroundInputBlocker;

	public PackedSpriteEx Background;

	public UIButtonEx ButtonOk;

	public UIButtonEx ButtonCancel;

	public Transform ActorPosition;

	public SpriteTextEx CountText;

	public UIButtonEx ButtonValueUp;

	public UIButtonEx ButtonValueDown;

	public SpriteTextEx ValueText;

	public PackedSpriteEx IconValueGold;

	public PackedSpriteEx IconValueExperience;

	private Settings m_settings;

	private Item m_itemCopy;

	private int m_countToSplit;

	public float ShowTimeInSeconds = 0.5f;

	/// <summary>
	/// -1 while hidden; Show sets it to the stack quantity, capped by QuantityLimit when that is
	/// positive.
	/// </summary>
	private int m_maxCount = -1;

	/// <summary>
	/// Hold-to-repeat timing: the step interval starts at this value and shrinks linearly to
	/// SecondsBetweenChangeMin over SecondsUntilMaxSpeedChange seconds of holding.
	/// </summary>
	public double SecondsBetweenChangeMax = 0.4;

	public double SecondsBetweenChangeMin = 0.02;

	public double SecondsUntilMaxSpeedChange = 5.0;

	private bool m_changingValue;

	private DateTime m_startValueChange;

	private DateTime m_nextValueChange;

	private int m_changingValueIncrement;

	private FadableManager.AlphaCallback m_onFadeOut;

	private FadableManager.AlphaCallback m_onFadeIn;

	/// <summary>
	/// Set when the buy price exceeds the player's gold, and blocks OnOk in Buy context.
	/// </summary>
	private bool m_cantAffordBuy;

	/// <summary>
	/// While this dialog is the pushed controller, input is limited to the background blocker.
	/// </summary>
	public IUIObject InputRestrictedToObject => BackgroundInputBlocker;

	public static StackSplitUI Instance => GameLogicUI.Instance.StackSplitUI;

	/// <summary>
	/// Checks the required references and hooks the value buttons once; the fade callbacks are
	/// cached as delegates for Show and Hide to invoke.
	/// </summary>
	public virtual void OnSystemCreated()
	{
		Validate.Reference(this, BackgroundInputBlocker);
		Validate.Reference(this, Background);
		Validate.Reference(this, ButtonOk);
		Validate.Reference(this, ButtonCancel);
		Validate.Reference(this, ActorPosition);
		Validate.Reference(this, ButtonValueUp);
		Validate.Reference(this, ButtonValueDown);
		Validate.Reference(this, ValueText);
		Validate.Reference(this, IconValueGold);
		Validate.Reference(this, IconValueExperience);
		m_onFadeOut = onFadeOut;
		m_onFadeIn = onFadeIn;
		ButtonValueUp.AddInputDelegate(onValueUp);
		ButtonValueDown.AddInputDelegate(onValueDown);
	}

	/// <summary>
	/// A second Show while active, a null item, an empty label or a non-positive quantity logs an
	/// error and returns with nothing changed.
	/// </summary>
	public void Show(Settings settings)
	{
		if (gameObject.activeInHierarchy)
		{
			Debug.LogError("Stack split UI already active");
			return;
		}
		if (settings.Item == null)
		{
			Debug.LogError("No actor specified for split stack UI");
			return;
		}
		if (string.IsNullOrEmpty(settings.OkLabel) || string.IsNullOrEmpty(settings.CancelLabel))
		{
			Debug.LogError("Invalid labels for stack split ui");
			return;
		}
		int quantity = settings.Item.Properties.GetInt(Property.Quantity);
		if (quantity <= 0)
		{
			Debug.LogError("Actor has no quantity to split " + settings.Item);
			return;
		}
		m_settings = settings;
		// Puts the OK button on ScreenPosition by subtracting its offset within the dialog from
		// the target point.
		Camera uiCamera = CameraManager.Instance.UICamera;
		Vector3 okButtonPosition = uiCamera.ScreenToWorldPoint(settings.ScreenPosition);
		float dialogZ = UIZLayers.StackSplitUI;
		okButtonPosition.z = dialogZ;
		Vector3 okButtonOffset = ButtonOk.transform.position - transform.position;
		Vector3 position = okButtonPosition - okButtonOffset;
		position.z = dialogZ;
		transform.position = position;
		// Activated before measuring because the bounds come from the drawn background; the dialog
		// is then recentred on bounds moved inside the screen.
		gameObject.SetActive(true);
		Bounds bounds = Background.DrawableScreenBounds(uiCamera);
		bounds = ScreenUtils.BringBoundsInsideScreen(bounds);
		position = uiCamera.ScreenToWorldPoint(bounds.center);
		position.z = dialogZ;
		transform.position = position;
		// Example: quantity 20 and limit 5 give a max of 5; initial 0 then starts at 5, initial 3
		// at 3.
		m_maxCount = quantity;
		if (settings.QuantityLimit > 0)
		{
			m_maxCount = Mathf.Min(quantity, settings.QuantityLimit);
		}
		int countToSplit = Mathf.Min(settings.QuantityInitial > 0 ? settings.QuantityInitial : m_maxCount, m_maxCount);
		// m_countToSplit is 0 after a Hide and the clamped count is at least 1, so this call
		// always refreshes the count and value texts.
		setCountToSplit(countToSplit);
		// A fresh actor built from the item's parent prefab is moved to the UI layer and parented
		// under ActorPosition as the shown icon; Hide(true) destroys it.
		m_itemCopy = MapBase.Instance.CreateActor(new ActorSpec(settings.Item.ParentPrefab)) as Item;
		m_itemCopy.SwitchToLayer(Render.Layer.UI, true);
		m_itemCopy.SizeForInventory();
		m_itemCopy.Trans.parent = ActorPosition;
		m_itemCopy.Trans.localPosition = Vector3.zero;
		m_itemCopy.gameObject.SetActive(true);
		ButtonOk.Text = settings.OkLabel;
		ButtonCancel.Text = settings.CancelLabel;
		gameObject.SetActive(true);
		ForegroundInputBlocker.gameObject.SetActive(true);
		BackgroundInputBlocker.gameObject.SetActive(true);
		// Popped again in Hide(true).
		InputManager.Instance.PushController(this);
		m_onFadeIn(0f, this, null);
	}

	/// <summary>
	/// Non-immediate hides drop the background blocker, raise the foreground blocker to swallow
	/// input, and run the fade-out callback, which calls Hide(true). Immediate hides pop the
	/// controller, clear the settings and item copy, and reset the counters for the next Show.
	/// </summary>
	public void Hide(bool immediate)
	{
		if (!immediate)
		{
			BackgroundInputBlocker.gameObject.SetActive(false);
			ForegroundInputBlocker.gameObject.SetActive(true);
			m_onFadeOut(0f, this, null);
			return;
		}
		InputManager.Instance.PopListenerController(null, this);
		BackgroundInputBlocker.gameObject.SetActive(false);
		ForegroundInputBlocker.gameObject.SetActive(false);
		m_settings = default(Settings);
		if (m_itemCopy != null)
		{
			m_itemCopy.Destroy();
			m_itemCopy = null;
		}
		m_countToSplit = 0;
		m_maxCount = -1;
		m_cantAffordBuy = false;
		gameObject.SetActive(false);
	}

	/// <summary>
	/// PRESS steps once and starts the repeat timer; NO_CHANGE and MOVE events while held step
	/// again each time the timer expires; TAP, MOVE_OFF and release events stop repeating.
	/// </summary>
	private void valueButtonDelegate(ref POINTER_INFO pointerInfo, int increment)
	{
		switch (pointerInfo.evt)
		{
		case POINTER_INFO.INPUT_EVENT.PRESS:
			m_changingValueIncrement = increment;
			setCountToSplit(m_countToSplit + m_changingValueIncrement);
			m_changingValue = true;
			m_startValueChange = DateTime.Now;
			m_nextValueChange = DateTime.Now + TimeSpan.FromSeconds(SecondsBetweenChangeMax);
			break;
		case POINTER_INFO.INPUT_EVENT.NO_CHANGE:
		case POINTER_INFO.INPUT_EVENT.MOVE:
			if (m_changingValue)
			{
				DateTime now = DateTime.Now;
				if (now >= m_nextValueChange)
				{
					setCountToSplit(m_countToSplit + m_changingValueIncrement);
					TimeSpan heldTime = now - m_startValueChange;
					// Example with defaults: held 2.5 s of 5 gives t 0.5, so the interval is 0.38
					// × 0.5 + 0.02 = 0.21 s; from 5 s on it stays at 0.02 s.
					float t = 1f - Mathf.Clamp((float)(heldTime.TotalMilliseconds / TimeSpan.FromSeconds(SecondsUntilMaxSpeedChange).TotalMilliseconds), 0f, 1f);
					TimeSpan intervalRange = TimeSpan.FromSeconds(SecondsBetweenChangeMax - SecondsBetweenChangeMin);
					double intervalAboveMinMs = intervalRange.TotalMilliseconds * t;
					TimeSpan interval = TimeSpan.FromMilliseconds(intervalAboveMinMs + TimeSpan.FromSeconds(SecondsBetweenChangeMin).TotalMilliseconds);
					m_nextValueChange = now + interval;
				}
			}
			break;
		case POINTER_INFO.INPUT_EVENT.TAP:
		case POINTER_INFO.INPUT_EVENT.MOVE_OFF:
		case POINTER_INFO.INPUT_EVENT.RELEASE:
		case POINTER_INFO.INPUT_EVENT.RELEASE_OFF:
			m_changingValue = false;
			break;
		}
	}

	private void onValueUp(ref POINTER_INFO pointerInfo)
	{
		valueButtonDelegate(ref pointerInfo, 1);
	}

	private void onValueDown(ref POINTER_INFO pointerInfo)
	{
		valueButtonDelegate(ref pointerInfo, -1);
	}

	/// <summary>
	/// Clamps to 1..m_maxCount and, only when the count really changes, updates the count text and
	/// the value display for the context.
	/// </summary>
	private void setCountToSplit(int count)
	{
		count = Mathf.Clamp(count, 1, m_maxCount);
		if (m_countToSplit != count)
		{
			m_countToSplit = count;
			CountText.Text = m_countToSplit.ToIntDisplayString();
			switch (m_settings.Context)
			{
			case ValueContext.None:
				ValueText.gameObject.SetActive(false);
				IconValueExperience.gameObject.SetActive(false);
				IconValueGold.gameObject.SetActive(false);
				break;
			case ValueContext.Buy:
			{
				int buyValue = m_settings.Item.GetBuyValue(m_countToSplit, true);
				ValueText.Text = buyValue.ToIntDisplayString();
				Player player = Player.GetPlayer(Player.Index.One);
				// A missing player or too little gold marks the purchase unaffordable, unless
				// debug god mode is on, in which case the flag is left as it was.
				if (player == null || player.Properties.GetInt(Property.Gold) < buyValue)
				{
					if (!DeviceSettings.Instance.DebugGodMode)
					{
						m_cantAffordBuy = true;
					}
				}
				else
				{
					m_cantAffordBuy = false;
				}
				if (m_cantAffordBuy)
				{
					ValueText.Color = LootManager.Instance.ColorNotEnoughMoney;
				}
				else
				{
					ValueText.Color = LootManager.Instance.ColorMoneyValue;
				}
				ValueText.gameObject.SetActive(true);
				IconValueExperience.gameObject.SetActive(false);
				IconValueGold.gameObject.SetActive(true);
				break;
			}
			case ValueContext.Sell:
			{
				int sellValue = m_settings.Item.GetSellValue(m_countToSplit);
				ValueText.Text = sellValue.ToIntDisplayString();
				ValueText.Color = LootManager.Instance.ColorMoneyValue;
				ValueText.gameObject.SetActive(true);
				IconValueExperience.gameObject.SetActive(false);
				IconValueGold.gameObject.SetActive(true);
				break;
			}
			case ValueContext.Donate:
			{
				int donateValue = m_settings.Item.GetDonateValue(m_countToSplit);
				ValueText.Text = donateValue.ToIntDisplayString();
				ValueText.Color = LootManager.Instance.ColorDonateValue;
				ValueText.gameObject.SetActive(true);
				IconValueExperience.gameObject.SetActive(true);
				IconValueGold.gameObject.SetActive(false);
				break;
			}
			}
		}
	}

	/// <summary>
	/// An unaffordable purchase leaves the dialog open and calls no callback.
	/// </summary>
	public void OnOk()
	{
		if (m_settings.Context == ValueContext.Buy && m_cantAffordBuy)
		{
			return;
		}
		if (m_settings.OkCallback != null)
		{
			m_settings.OkCallback(m_settings.Item, m_countToSplit, m_settings.InventoryLocation, m_settings.OkCallbackParam);
		}
		Hide(immediate: false);
	}

	public void OnCancel()
	{
		if (m_settings.CancelCallback != null)
		{
			m_settings.CancelCallback(m_settings.Item, m_settings.CancelCallbackParam);
		}
		Hide(immediate: false);
	}

	/// <summary>
	/// Sets one alpha on each faded part, including the item copy; FadableGetAlpha reads back the
	/// background's alpha.
	/// </summary>
	public void FadableSetAlpha(float alpha)
	{
		Background.FadableSetAlpha(alpha);
		ButtonOk.FadableSetAlpha(alpha);
		ButtonCancel.FadableSetAlpha(alpha);
		CountText.FadableSetAlpha(alpha);
		ButtonValueUp.FadableSetAlpha(alpha);
		ButtonValueDown.FadableSetAlpha(alpha);
		ValueText.FadableSetAlpha(alpha);
		m_itemCopy.FadableSetAlpha(alpha);
	}

	public float FadableGetAlpha()
	{
		return Background.Color.a;
	}

	/// <summary>
	/// Invoked at the end of Show; lifts the foreground blocker so the dialog's buttons take input.
	/// </summary>
	private void onFadeIn(float alpha, IFadable fadable, object callbackParam)
	{
		ForegroundInputBlocker.gameObject.SetActive(false);
	}

	/// <summary>
	/// Finishes a non-immediate Hide by performing the immediate one.
	/// </summary>
	private void onFadeOut(float alpha, IFadable fadable, object callbackParam)
	{
		Hide(immediate: true);
	}
}
