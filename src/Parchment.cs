/*
 * Drives a scroll-style popup through a fixed sequence: opening fades its sprites in, then unrolls
 * the two scroll ends outward while tilting them and tweening the paper color, and closing rolls
 * them back before fading out. SetState is the single entry point; it cancels running tweens and
 * picks startOpen or startClose. The completion callbacks chain each stage into the next by
 * clearing the tween IDs each stage waits on. While visible, the object sits on the input stack as
 * listener and controller and consumes all input, and the area between the two scroll ends is
 * recomputed as a clipping rectangle on each update of the color tween.
 */
using System;
using UnityEngine;
using AssemblyCSharp;


public class Parchment : MonoBehaviour, IInputController, IInputListener, IPrefabSystem
{
	public UIButtonEx InputController;
	public PackedSpriteEx Background;
	public PackedSpriteEx ScrollLeft;
	public PackedSpriteEx ScrollRight;
	public UIButtonEx ScrollCloseButton;
	public Transform ContentParent;
	public Transform ContentClipped;
	public Transform ContentNotClipped;
	/// <summary>
	/// Paper color when fully open, captured from Background at initialization after any global
	/// scroll color is applied; BackgroundClosedColor is the other end of the color tween.
	/// </summary>
	Color m_backgroundOpenColor;
	public Color BackgroundClosedColor;
	public string MarkerPressedSoundTag;
	public Vector3 ScrollLeftOpenOffset;
	public Vector3 ScrollRightOpenOffset;
	public Sound SoundOpen;
	public Sound SoundClose;
	public Sound SoundFadeIn;
	public Sound SoundFadeOut;

	State m_state;
	/// <summary>
	/// Alpha last applied to Background and both scroll ends, kept between tweens so a new fade
	/// starts from it.
	/// </summary>
	public float CurrentAlpha;

	/// <summary>
	/// World positions of the scroll ends recorded at initialization; the open positions are these
	/// plus the inspector offsets.
	/// </summary>
	Vector3 m_scrollLeftClosed;
	Vector3 m_scrollRightClosed;
	/// <summary>
	/// Local rotations captured by calculateScrollRotations; each open rotation differs from its
	/// closed one by TiltOpenAngle about Z, with opposite signs for the two ends.
	/// </summary>
	Quaternion m_scrollLeftClosedRotation;
	Quaternion m_scrollRightClosedRotation;
	Vector3 m_scrollLeftOpen;
	Vector3 m_scrollRightOpen;
	Quaternion m_scrollLeftOpenRotation;
	Quaternion m_scrollRightOpenRotation;

	/// <summary>
	/// IDs of running tweens; a completion handler sets its own ID to Invalid, and a stage ends
	/// once every ID it waits on is Invalid.
	/// </summary>
	Tween.IID m_scrollLeftTweenId;
	Tween.IID m_scrollRightTweenId;
	Tween.IID m_tiltLeftTweenId;
	Tween.IID m_tiltRightTweenId;
	Tween.IID m_backgroundTweenId;
	Tween.IID m_alphaTweenId;

	bool m_initialized;
	/// <summary>
	/// True from SetState until the last completion callback of the current direction; SetState
	/// reads it to finish an interrupted transition.
	/// </summary>
	bool m_animating;
	Rect3D m_contentClippingRectWorld;

	/// <summary>
	/// Delegates built once in parchmentInitialize so each tween setup reuses them rather than
	/// converting the method groups again.
	/// </summary>
	Tween.TweenCallback m_onUpdateAlpha;
	Tween.TweenCallback m_onUpdateClipping;
	Tween.TweenCallback m_onFadeInComplete;
	Tween.TweenCallback m_onFadeOutComplete;
	Tween.TweenCallback m_onOpenComplete;
	Tween.TweenCallback m_onCloseComplete;

	public bool ColorUseGlobalScrollColors = true;
	Tween.Ease m_backgroundOpenColorEase = Tween.Ease.CubicOut;
	Tween.Ease m_backgroundCloseColorEase = Tween.Ease.ExpoOut;
	public float OpenTimeInSeconds = 1f;
	public float CloseTimeInSeconds = 1f;
	Tween.Ease m_openEase = Tween.Ease.ExpoOut;
	Tween.Ease m_closeEase = Tween.Ease.ExpoOut;
	public float TiltOpenAngle = 5f;
	Tween.Ease m_tiltOpenEase = Tween.Ease.ExpoOut;
	Tween.Ease m_tiltCloseEase = Tween.Ease.ExpoOut;
	public float FadeTimeInSeconds = 0.5f;
	Tween.Ease m_fadeInEase = Tween.Ease.SineIn;
	Tween.Ease m_fadeOutEase = Tween.Ease.SineOut;

	public enum State
	{
		Closed,
		Open
	}

	public bool IsOpen
	{
		get
		{
			return m_state == State.Open;
		}
	}

	public Rect3D ContentClippingRectWorld
	{
		get
		{
			return m_contentClippingRectWorld;
		}
	}

	// IPrefabSystem
	public virtual void OnSystemCreated()
	{
		parchmentInitialize();
	}

	/// <summary>
	/// Subclasses can override the Z layer the parchment is placed on during initialization.
	/// </summary>
	protected virtual float getParchmentUIWorldZ() { return UIZLayers.Parchment; }

	protected virtual void parchmentInitialize()
	{
		// Repeat calls return here, so closed positions, rotations and the open color are captured
		// only once, from the layout at the first call.
		if(m_initialized)
			return;

		m_initialized = true;

		m_onUpdateAlpha = updateAlpha;
		m_onUpdateClipping = updateClipping;
		m_onFadeInComplete = onFadeInComplete;
		m_onFadeOutComplete = onFadeOutComplete;
		m_onOpenComplete = onOpenComplete;
		m_onCloseComplete = onCloseComplete;

		transform.position = new Vector3(0f, 0f, getParchmentUIWorldZ());
		Validate.Reference(this, Background);
		Validate.Reference(this, ScrollLeft);
		Validate.Reference(this, ScrollRight);

		if(ColorUseGlobalScrollColors)
		{
			ScrollLeft.SetColor(Director.Instance.ColorScrollRoll);
			ScrollRight.SetColor(Director.Instance.ColorScrollRoll);
			Background.SetColor(Director.Instance.ColorScrollPaper);
		}

		ScrollLeft.gameObject.SetActive(true);
		ScrollRight.gameObject.SetActive(true);

		// The scroll ends must be in their closed layout at this point, since their current world
		// positions become the closed targets; e.g. a closed left end at (-1,0,0) with
		// ScrollLeftOpenOffset (-3,0,0) opens to (-4,0,0).
		m_scrollLeftClosed = ScrollLeft.Trans.position;
		m_scrollRightClosed = ScrollRight.Trans.position;
		m_scrollLeftOpen = m_scrollLeftClosed + ScrollLeftOpenOffset;
		m_scrollRightOpen = m_scrollRightClosed + ScrollRightOpenOffset;

		calculateScrollRotations(out m_scrollLeftClosedRotation, out m_scrollLeftOpenRotation, ScrollLeft, TiltOpenAngle);
		// The right end gets the negated angle so the two ends tilt in mirror image; with
		// TiltOpenAngle 5 the left turns +5 degrees and the right -5 about their own Z axis.
		calculateScrollRotations(out m_scrollRightClosedRotation, out m_scrollRightOpenRotation, ScrollRight, -TiltOpenAngle);

		// Read after the global colors above, so the open color is the global paper color when
		// ColorUseGlobalScrollColors is set.
		m_backgroundOpenColor = Background.Color;
		m_state = State.Closed;
		// Start hidden, closed and fully transparent; updateClipping then runs on the closed
		// layout so content is clipped from the start.
		activateObjects(false);
		Background.Color = BackgroundClosedColor;

		updateClipping(null, null);

		CurrentAlpha = 0f;
		updateAlpha(null, null);
	}

	public void ParchmentOpen()
	{
		SetState(State.Open);
	}
	public bool ParchmentClose()
	{
		return SetState(State.Closed);
	}

	void calculateScrollRotations(out Quaternion closedRotation, out Quaternion openRotation,
								   PackedSpriteEx scroll, float openAngleInDegrees)
	{
		// Rotates the transform about its own Z axis only to read the resulting local rotation,
		// then restores the original so the scroll end is left as it was.
		closedRotation = scroll.Trans.localRotation;
		scroll.Trans.Rotate(new Vector3(0f, 0f, openAngleInDegrees));
		openRotation = scroll.Trans.localRotation;
		scroll.Trans.localRotation = closedRotation;
	}

	void activateObjects(bool active)
	{
		gameObject.SetActive(active);
	}

	void tryKillTween(ref Tween.IID tweenId)
	{
		// Skips IDs already cleared by a completion handler.
		if(tweenId != Tween.IID.Invalid)
			TweenManager.Instance.Kill(ref tweenId);
	}

	void cancelAllTweens()
	{
		tryKillTween(ref m_scrollLeftTweenId);
		tryKillTween(ref m_scrollRightTweenId);
		tryKillTween(ref m_tiltLeftTweenId);
		tryKillTween(ref m_tiltRightTweenId);
		tryKillTween(ref m_backgroundTweenId);
		tryKillTween(ref m_alphaTweenId);
	}

	public State GetState()
	{
		return m_state;
	}

	public void ParchmentToggle()
	{
		if(IsOpen)
		{
			ParchmentClose();
		}
		else
		{
			ParchmentOpen();
		}
	}

	/// <summary>
	/// Returns false and does nothing when already in the requested state. A change mid-animation
	/// kills every running tween and first runs the end of the interrupted opening or closing, so
	/// input and the input stack stay paired. Each new tween starts from the current alpha,
	/// position, rotation or color, so a reversal continues from where it stopped.
	/// </summary>
	public virtual bool SetState(State state)
	{
		if(m_state == state)
		{
			return false;
		}

		if(m_animating)
		{
			// m_state still holds the old target here: interrupting an opening runs
			// onParchmentOpen, re-enabling input before startClose disables it again, and
			// interrupting a closing runs onParchmentClosed, popping the listener and deactivating
			// before startOpen reactivates and pushes it again.
			if(m_state == State.Open)
				onParchmentOpen();
			else
				onParchmentClosed();
		}
		m_animating = true;
		m_state = state;

		// The HUD switches mode at the start of the transition, not at its end, and only when a
		// Hud instance exists.
		if(Hud.Instance != null)
		{
			Hud.Instance.SetMode(state == State.Open? Hud.Mode.ScrollNotification : Hud.Mode.Normal, false);
		}

		// Cleared before the new direction's tweens start, so the ID fields refer only to tweens
		// of the new sequence.
		cancelAllTweens();

		switch(m_state)
		{
		case State.Open: startOpen(); break;
		case State.Closed: startClose(); break;
		}

		return true;
	}

	void setAlpha(float alpha)
	{
		Background.FadableSetAlpha(alpha);
		ScrollLeft.FadableSetAlpha(alpha);
		ScrollRight.FadableSetAlpha(alpha);
	}

	void updateAlpha(Tween tween, object param)
	{
		// Called with null from parchmentInitialize to reapply CurrentAlpha without a tween.
		if(tween != null)
			CurrentAlpha = tween.Value;

		setAlpha(CurrentAlpha);
	}

	/// <summary>
	/// Second stage of opening: the fade-in has finished, so the scroll ends begin to unroll.
	/// </summary>
	void onFadeInComplete(Tween tween, object param)
	{
		m_alphaTweenId = Tween.IID.Invalid;
		startUnroll();
	}
	/// <summary>
	/// Last stage of closing: the object is hidden and input is handed back through
	/// onParchmentClosed.
	/// </summary>
	void onFadeOutComplete(Tween tween, object param)
	{
		m_alphaTweenId = Tween.IID.Invalid;
		m_animating = false;
		activateObjects(false);

		onParchmentClosed();
	}

	// OPENING ========================================
	void startOpen()
	{
		// First stage of opening: show the object and fade in; the close button and content stay
		// hidden until startUnroll.
		activateObjects(true); // disable/enable is buggy in unity, need to activate/deactivate
		if(SoundFadeIn != null)
			SoundFadeIn.Play();

		if(ScrollCloseButton != null)
			ScrollCloseButton.gameObject.SetActive(false);
		if(ContentParent != null)
			ContentParent.gameObject.SetActive(false);

		Tween.Settings tween = new Tween.Settings();
		// Starting from CurrentAlpha lets a reversal continue: reopening during a fade-out at
		// alpha 0.4 tweens 0.4 to 1, still over the full FadeTimeInSeconds.
		tween.ValueStart = CurrentAlpha;
		tween.ValueEnd = 1f;
		tween.DurationInSeconds = FadeTimeInSeconds;
		tween.Ease = m_fadeInEase;
		tween.OnUpdate = m_onUpdateAlpha;
		tween.OnComplete = m_onFadeInComplete;
		m_alphaTweenId = TweenManager.Instance.StartTween(tween);

		onParchmentOpening();

		updateClipping(null, null);
	}

	void startFadeOut()
	{
		if(SoundFadeOut != null)
			SoundFadeOut.Play();

		Tween.Settings tween = new Tween.Settings();
		tween.ValueStart = CurrentAlpha;
		tween.ValueEnd = 0f;
		tween.DurationInSeconds = FadeTimeInSeconds;
		tween.Ease = m_fadeOutEase;
		tween.OnUpdate = m_onUpdateAlpha;
		tween.OnComplete = m_onFadeOutComplete;
		m_alphaTweenId = TweenManager.Instance.StartTween(tween); 
	}

	void startUnroll()
	{
		if(ScrollCloseButton != null)
			ScrollCloseButton.gameObject.SetActive(true);
		if(ContentParent != null)
			ContentParent.gameObject.SetActive(true);
		if(SoundOpen != null)
			SoundOpen.Play();

		// Both ends move in world space toward the open positions; their completions, together
		// with the background tween's, decide when opening is done.
		PositionTween.PositionSettings scrollLeftSettings = new PositionTween.PositionSettings();
		scrollLeftSettings.Transform = ScrollLeft.Trans;
		scrollLeftSettings.Space = PositionTween.Space.Global;
		scrollLeftSettings.Destination = m_scrollLeftOpen;
		scrollLeftSettings.TweenSettings.DurationInSeconds = OpenTimeInSeconds;
		scrollLeftSettings.TweenSettings.Ease = m_openEase;
		scrollLeftSettings.TweenSettings.OnComplete = m_onOpenComplete;
		m_scrollLeftTweenId = TweenManager.Instance.StartPositionTween(scrollLeftSettings);

		PositionTween.PositionSettings scrollRightSettings = new PositionTween.PositionSettings();
		scrollRightSettings.Transform = ScrollRight.Trans;
		scrollRightSettings.Space = PositionTween.Space.Global;
		scrollRightSettings.Destination = m_scrollRightOpen;
		scrollRightSettings.TweenSettings.DurationInSeconds = OpenTimeInSeconds;
		scrollRightSettings.TweenSettings.Ease = m_openEase;
		scrollRightSettings.TweenSettings.OnComplete = m_onOpenComplete;
		m_scrollRightTweenId = TweenManager.Instance.StartPositionTween(scrollRightSettings);

		// With a zero angle no tilt tweens start; the opening tilt tweens carry no OnComplete, so
		// onOpenComplete never waits on them.
		if(TiltOpenAngle != 0f)
		{
			RotationTween.RotationSettings scrollLeftRotationSettings = new RotationTween.RotationSettings();
			scrollLeftRotationSettings.Transform = ScrollLeft.Trans;
			scrollLeftRotationSettings.Space = RotationTween.Space.Local;
			// The start rotation is the current one, so a tilt interrupted mid-close resumes from
			// there.
			scrollLeftRotationSettings.StartRotation = ScrollLeft.Trans.localRotation;
			scrollLeftRotationSettings.EndRotation = m_scrollLeftOpenRotation;
			scrollLeftRotationSettings.TweenSettings.DurationInSeconds = OpenTimeInSeconds;
			scrollLeftRotationSettings.TweenSettings.Ease = m_tiltOpenEase;
			m_tiltLeftTweenId = TweenManager.Instance.StartRotationTween(scrollLeftRotationSettings);

			RotationTween.RotationSettings scrollRightRotationSettings = new RotationTween.RotationSettings();
			scrollRightRotationSettings.Transform = ScrollRight.Trans;
			scrollRightRotationSettings.Space = RotationTween.Space.Local;
			scrollRightRotationSettings.StartRotation = ScrollRight.Trans.localRotation;
			scrollRightRotationSettings.EndRotation = m_scrollRightOpenRotation;
			scrollRightRotationSettings.TweenSettings.DurationInSeconds = OpenTimeInSeconds;
			scrollRightRotationSettings.TweenSettings.Ease = m_tiltOpenEase;
			m_tiltRightTweenId = TweenManager.Instance.StartRotationTween(scrollRightRotationSettings);
		}

		ColorTween.ColorSettings backgroundSettings = new ColorTween.ColorSettings();
		backgroundSettings.Colorable = Background;
		backgroundSettings.Start = Background.Color;
		backgroundSettings.End = m_backgroundOpenColor;
		backgroundSettings.TweenSettings.DurationInSeconds = OpenTimeInSeconds;
		backgroundSettings.TweenSettings.Ease = m_backgroundOpenColorEase;
		// The color tween also drives updateClipping on each update, keeping the clip rectangle in
		// step with the moving scroll ends, since it runs for the same OpenTimeInSeconds.
		backgroundSettings.TweenSettings.OnUpdate = m_onUpdateClipping;
		backgroundSettings.TweenSettings.OnComplete = m_onOpenComplete;
		m_backgroundTweenId = TweenManager.Instance.StartColorTween(backgroundSettings);


		// Hook for subclasses, called after all unroll tweens are started.
		onUnrollStart();
	}

	protected virtual void onUnrollStart()
	{
	}

	void onOpenComplete(Tween tween, object param)
	{
		// Clears whichever awaited ID matches; opening ends only when left, right and background
		// are all Invalid.
		if(tween.Id == m_scrollLeftTweenId)
		{
			m_scrollLeftTweenId = Tween.IID.Invalid;
		}
		else if(tween.Id == m_scrollRightTweenId)
		{
			m_scrollRightTweenId = Tween.IID.Invalid;
		}
		else if(tween.Id == m_backgroundTweenId)
		{
			m_backgroundTweenId = Tween.IID.Invalid;
		}

		if((m_scrollLeftTweenId == Tween.IID.Invalid) && (m_scrollRightTweenId == Tween.IID.Invalid) && (m_backgroundTweenId == Tween.IID.Invalid))
		{
			m_animating = false;
			onParchmentOpen();
		}
	}

	protected virtual void onParchmentOpening()
	{
		// Input stays disabled for the whole opening and is enabled again in onParchmentOpen.
		InputManager.Instance.Enable(false);

		gameObject.SetActive(true); //disable/enable is buggy, need to activate/deactivate

		// Pushes this object as listener and controller; onParchmentClosed pops it again, as does
		// OnDestroy if the object is still active.
		InputManager.Instance.PushListenterWithController(this, this);

		updateClipping(null, null);
	}

	protected virtual void onParchmentOpen()
	{
		InputManager.Instance.Enable(true);
	}

	protected virtual void onParchmentClosing()
	{
		InputManager.Instance.Enable(false);
	}

	protected virtual void onParchmentClosed()
	{
		// Re-enables input, pops the entry pushed in onParchmentOpening and deactivates, which
		// OnDestroy relies on through activeSelf.
		InputManager.Instance.Enable(true);

		InputManager.Instance.PopListenerController(this, this);

		//disable/enable is buggy, need to activate/deactivate
		gameObject.SetActive(false);
	}

	/// <summary>
	/// A parchment destroyed while open, as its map is left, leaves the input stack with it.
	/// </summary>
	void OnDestroy()
	{
		// activeSelf marks whether the entry is still pushed, since onParchmentClosed deactivates
		// right after popping.
		if(gameObject.activeSelf)
			InputManager.Instance.PopListenerController(this, this);
	}

	//CLOSING========================================
	void startClose()
	{
		// First stage of closing: input is disabled, then the ends roll and tilt back while the
		// paper returns to BackgroundClosedColor.
		onParchmentClosing();

		if(SoundClose != null)
			SoundClose.Play();
	
		PositionTween.PositionSettings scrollLeftSettings = new PositionTween.PositionSettings();
		scrollLeftSettings.Transform = ScrollLeft.Trans;
		scrollLeftSettings.Space = PositionTween.Space.Global;
		scrollLeftSettings.Destination = m_scrollLeftClosed;
		scrollLeftSettings.TweenSettings.DurationInSeconds = CloseTimeInSeconds;
		scrollLeftSettings.TweenSettings.Ease = m_closeEase;
		scrollLeftSettings.TweenSettings.OnComplete = m_onCloseComplete;
		m_scrollLeftTweenId = TweenManager.Instance.StartPositionTween(scrollLeftSettings);

		PositionTween.PositionSettings scrollRightSettings = new PositionTween.PositionSettings();
		scrollRightSettings.Transform = ScrollRight.Trans;
		scrollRightSettings.Space = PositionTween.Space.Global;
		scrollRightSettings.Destination = m_scrollRightClosed;
		scrollRightSettings.TweenSettings.DurationInSeconds = CloseTimeInSeconds;
		scrollRightSettings.TweenSettings.Ease = m_closeEase;
		scrollRightSettings.TweenSettings.OnComplete = m_onCloseComplete;
		m_scrollRightTweenId = TweenManager.Instance.StartPositionTween(scrollRightSettings);

		if(TiltOpenAngle != 0f)
		{
			RotationTween.RotationSettings scrollLeftRotationSettings = new RotationTween.RotationSettings();
			scrollLeftRotationSettings.Transform = ScrollLeft.Trans;
			scrollLeftRotationSettings.Space = RotationTween.Space.Local;
			scrollLeftRotationSettings.StartRotation = ScrollLeft.Trans.localRotation;
			scrollLeftRotationSettings.EndRotation = m_scrollLeftClosedRotation;
			scrollLeftRotationSettings.TweenSettings.DurationInSeconds = CloseTimeInSeconds;
			scrollLeftRotationSettings.TweenSettings.Ease = m_tiltCloseEase;
			// Unlike opening, the closing tilt tweens report completion, so the fade-out waits for
			// them too.
			scrollLeftRotationSettings.TweenSettings.OnComplete = m_onCloseComplete;
			m_tiltLeftTweenId = TweenManager.Instance.StartRotationTween(scrollLeftRotationSettings);

			RotationTween.RotationSettings scrollRightRotationSettings = new RotationTween.RotationSettings();
			scrollRightRotationSettings.Transform = ScrollRight.Trans;
			scrollRightRotationSettings.Space = RotationTween.Space.Local;
			scrollRightRotationSettings.StartRotation = ScrollRight.Trans.localRotation;
			scrollRightRotationSettings.EndRotation = m_scrollRightClosedRotation;
			scrollRightRotationSettings.TweenSettings.DurationInSeconds = CloseTimeInSeconds;
			scrollRightRotationSettings.TweenSettings.Ease = m_tiltCloseEase;
			scrollRightRotationSettings.TweenSettings.OnComplete = m_onCloseComplete;
			m_tiltRightTweenId = TweenManager.Instance.StartRotationTween(scrollRightRotationSettings);
		}

		ColorTween.ColorSettings backgroundSettings = new ColorTween.ColorSettings();
		backgroundSettings.Colorable = Background;
		backgroundSettings.Start = Background.Color;
		backgroundSettings.End = BackgroundClosedColor;
		backgroundSettings.TweenSettings.DurationInSeconds = CloseTimeInSeconds;
		backgroundSettings.TweenSettings.Ease = m_backgroundCloseColorEase;
		backgroundSettings.TweenSettings.OnUpdate = m_onUpdateClipping;
		backgroundSettings.TweenSettings.OnComplete = m_onCloseComplete;
		m_backgroundTweenId = TweenManager.Instance.StartColorTween(backgroundSettings);
	}

	void onCloseComplete(Tween tween, object param)
	{
		if(tween.Id == m_scrollLeftTweenId)
		{
			m_scrollLeftTweenId = Tween.IID.Invalid;
		}
		else if(tween.Id == m_scrollRightTweenId)
		{
			m_scrollRightTweenId = Tween.IID.Invalid;
		}
		else if(tween.Id == m_backgroundTweenId)
		{
			m_backgroundTweenId = Tween.IID.Invalid;
		}
		else if(tween.Id == m_tiltLeftTweenId)
		{
			m_tiltLeftTweenId = Tween.IID.Invalid;
		}
		else if(tween.Id == m_tiltRightTweenId)
		{
			m_tiltRightTweenId = Tween.IID.Invalid;
		}

		// The close button and content are hidden as soon as the first closing tween completes.
		if(ScrollCloseButton != null)
			ScrollCloseButton.gameObject.SetActive(false);
		if(ContentParent != null)
			ContentParent.gameObject.SetActive(false);

		// Only when all five closing tweens are done does the fade-out begin.
		if((m_backgroundTweenId == Tween.IID.Invalid) &&
			(m_scrollLeftTweenId == Tween.IID.Invalid) && (m_scrollRightTweenId == Tween.IID.Invalid) &&
			(m_tiltLeftTweenId == Tween.IID.Invalid) && (m_tiltRightTweenId == Tween.IID.Invalid) )
		{
			startFadeOut();
		}
	}

	void updateClipping(Tween tween, object param)
	{
		// A little hacky!
		Bounds leftBounds = ScrollLeft.DrawableWorldBounds();
		Bounds rightBounds = ScrollRight.DrawableWorldBounds();

		// The rectangle runs from the left end's center to the right end's center horizontally and
		// half of each end's height up and down; with the left at x -2, the right at x 3, both at
		// y 0 and heights 4, the corners are (-2,2), (3,2) and (-2,-2).
		float scrollLeftHeightHalf = leftBounds.Height() / 2f;
		float scrollRightHeightHalf = rightBounds.Height() / 2f;

		Vector3 topLeft = ScrollLeft.Trans.position + new Vector3(0f, scrollLeftHeightHalf, 0f);
		Vector3 topRight = ScrollRight.Trans.position + new Vector3(0f, scrollRightHeightHalf, 0f);
		Vector3 bottomLeft = ScrollLeft.Trans.position - new Vector3(0f, scrollLeftHeightHalf, 0f);

		Rect3D clippingRect = new Rect3D(topLeft, topRight, bottomLeft);

		// Special case, to make sure scroll has finished opening, which can sometimes have negative area.
		if((topRight.x - topLeft.x) <= 0f)
		{
			clippingRect = new Rect3D(Vector3.zero, Vector3.zero, Vector3.zero);
		}

		setClippingRect(clippingRect);
	}

	protected virtual void setClippingRect(Rect3D clippingRectWorld)
	{
		m_contentClippingRectWorld = clippingRectWorld;
		// Only the Background hierarchy and ContentClipped are clipped; ContentNotClipped is not
		// touched here.
		Background.gameObject.ClipHierarchy(true, clippingRectWorld);

		if(ContentClipped != null)
		{
			ContentClipped.gameObject.ClipHierarchy(true, clippingRectWorld);
		}
	}

	public IUIObject InputRestrictedToObject { get { return InputController; } }

	public virtual InputEvent.EventResult ProcessInputEvent(InputEvent inputEvent)
	{
		switch(inputEvent.Action)
		{
		case InputEvent.EventAction.Command:
			Command.Id commandId = inputEvent.Data[0].CommandId;

			switch(commandId)
			{
			case Command.Id.Close:
				ParchmentClose();
				break;
			}
			break;
		}

		// Every event is reported consumed, including ones it ignores; only a Close command acts,
		// closing the parchment.
		return InputEvent.EventResult.Consumed;
	}
}
