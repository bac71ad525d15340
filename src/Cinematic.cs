/*
 * Plays a sequence of slides with narrative text, driven entirely by callbacks rather than
 * per-frame updates. Run shows the first slide; once its image has faded in, the current dialog
 * line types into TextNarrative, and an input release rushes the typing. The next release then
 * either advances to the next line of the same slide or moves on to the next slide. After the last
 * slide hides, the cinematic may open the game-over screen for the last eulogy, then asks
 * CinematicManager to stop it. Setup must be called before Run.
 */
using System.Collections.Generic;
using UnityEngine;
using AssemblyCSharp;

public class Cinematic : MonoBehaviour
{
    public delegate void CinematicCallback(Cinematic cinematic, object param);

	public SpriteTextEx TextNarrative;

	public List<Slide> Slides;
	
	public bool ShowGameOverAtEnd;

	/// <summary>
	/// Null before the first slide; findNextSlide uses it to locate the current position in Slides.
	/// </summary>
	private Slide m_currentSlide;

	private Slide.OnShownCallback m_onCurrentSlideShown;
	private Slide.OnHiddenCallback m_onComplete;
	private AssemblyCSharp.Tween.TweenCallback m_onTypeInComplete;
	private InputManager.WaitForInputCallback m_onInputGotoNextSlide;
	private InputManager.WaitForInputCallback m_rushText;
	private InputManager.WaitForInputCallback m_onInputAdvanceDialogLine;
	private HallOfFameUI.CloseCallback m_onFinished;

    /// <summary>
    /// True while a rush-text input wait is registered, so it can be cancelled if typing finishes
    /// on its own.
    /// </summary>
    private bool m_listeningForRushText;
    /// <summary>
    /// Index into the current slide's dialog lines; reset to 0 whenever a new slide is shown.
    /// </summary>
    private int m_dialogLineIndex;

	public static float TextFadeTimeInSeconds = 1;

	#region Settings
	public struct Settings
	{
        public Cinematic Prefab;
        public CinematicCallback OnComplete;
        public object OnCompleteParam;

		public bool IsValid																	    { get { return Prefab != null; } }
	}
	#endregion

	#region Unity

	/// <summary>
	/// Called when the script instance is being loaded.
	/// AWAKE IS CALLED ON INSTANCED PREFAB!!
	/// </summary>
	public virtual void Awake ()
	{
		// Delegates are created once here and reused, so the same instances can be registered with
		// and cancelled from InputManager.
		m_onCurrentSlideShown = new Slide.OnShownCallback(onCurrentSlideShown);
		m_onComplete = new Slide.OnHiddenCallback(onComplete);
		m_onTypeInComplete = new AssemblyCSharp.Tween.TweenCallback(onTypeInComplete);
		m_onInputGotoNextSlide = new InputManager.WaitForInputCallback(onInputGotoNextSlide);
		m_onInputAdvanceDialogLine = new InputManager.WaitForInputCallback(onInputAdvanceDialogLine);
		m_rushText = new InputManager.WaitForInputCallback(rushText);
		m_onFinished = new HallOfFameUI.CloseCallback(onFinished);
	}
	#endregion	

	#region Public

	public virtual void Setup()
	{
		// Narrative text wraps at 70% of screen width, for example 1344 pixels on a 1920-wide
		// screen.
		TextNarrative.SetMaxWidth(Screen.width * 0.7f);
		TextNarrative.Text = string.Empty;
		TextNarrative.gameObject.SetActive(false);
		
		for(int slideIdx = 0 ; slideIdx < Slides.Count ; ++slideIdx)
		{
			Slide slide = Slides[slideIdx];

			// The slides are hidden/visible using alpha-methods.
			slide.Setup();
		}
	}

	public virtual void Run()
	{
		gotoNextSlide();
	}

	#endregion

	#region Private

	private Slide findNextSlide(Slide currentSlide)
	{
		// No current slide means start from the first one; an empty list returns null, and the
		// cinematic then completes at once.
		if(currentSlide == null)
		{
			if(Slides.Count > 0)
			{
				return Slides[0];
			}

			return null;
		}

		// The current slide is found by reference. Being the last slide, or not being in the list,
		// yields null, which ends the cinematic.
		for(int slideIdx = 0 ; slideIdx < Slides.Count ; ++slideIdx)
		{
			Slide slide = Slides[slideIdx];

			if(slide == currentSlide)
			{
				if(slideIdx < Slides.Count-1)
				{
					return Slides[slideIdx + 1];
				}

				return null;
			}
		}

		return null;
	}

	private void gotoNextSlide()
	{
		Slide nextSlide = findNextSlide(m_currentSlide);

		TextNarrative.AlphaOut(TextFadeTimeInSeconds);

		if(nextSlide != null)
		{
			if(m_currentSlide != null)
			{
				m_currentSlide.Hide();
			}
			
			m_currentSlide = nextSlide;
            m_dialogLineIndex = 0;
			m_currentSlide.Show(m_onCurrentSlideShown);
		}
		else
		{
			// End of slides: the last slide hides first and completion runs from its hidden
			// callback, or runs at once if no slide was ever shown.
			if(m_currentSlide != null)
			{
				m_currentSlide.Hide(m_onComplete);
			}
			else
			{
				m_onComplete();
			}
		}
	}

	void onCurrentSlideShown()
	{
		bool messageShown = false;
		
		if(m_currentSlide != null)
		{
			DialogPrototype dialogPrototype = m_currentSlide.DialogPrototype;
			
			if(dialogPrototype != null && dialogPrototype.Lines != null && dialogPrototype.Lines.Count > 0)
            {
                if (m_dialogLineIndex >= 0 &&
                    m_dialogLineIndex < dialogPrototype.Lines.Count)
                {
                    messageShown = true;

                    m_listeningForRushText = InputManager.Instance.WaitForAnyInput(m_rushText, null, InputManager.WaitTrigger.Release);

                    TextNarrative.gameObject.SetActive(true);
                    TextNarrative.FadableSetAlpha(1f);
                    TextNarrative.StartTypeIn(dialogPrototype.GetLine(m_dialogLineIndex).Translate(null), 1, m_onTypeInComplete);
                }
			}
		}

		// Slides without a dialog line at this index skip straight to the continue prompt by
		// calling the type-in completion directly.
		if(!messageShown)
		{
			TextNarrative.AlphaOut(TextFadeTimeInSeconds);
			m_onTypeInComplete(null, null);
		}
	}

    void rushText(InputEvent inputEvent, object param)
    {
        m_listeningForRushText = false;
        TextNarrative.CompleteTypeIn();
    }

    void onTypeInComplete(AssemblyCSharp.Tween tween, object param)
	{
        // If typing ended without a rush input, the pending rush wait is cancelled so it no longer
        // fires on the next release.
        if (m_listeningForRushText && InputManager.Instance.WaitForAnyInputCancel(m_rushText))
        {
            m_listeningForRushText = false;
        }

		CinematicManager.Instance.ShowTextContinue(true);

		InputManager.WaitForInputCallback inputCallback = m_onInputGotoNextSlide;

		DialogPrototype dialogPrototype = m_currentSlide.DialogPrototype;

		if(dialogPrototype !=  null)
		{
			if(dialogPrototype.Lines != null && dialogPrototype.Lines.Count > 0)
			{
                // While more lines remain on this slide, the next release advances the line
                // instead of the slide.
                if (m_dialogLineIndex + 1 < dialogPrototype.Lines.Count)
                {
                    inputCallback = m_onInputAdvanceDialogLine;
                }
			}
		}

		InputManager.Instance.WaitForAnyInput(inputCallback, null, InputManager.WaitTrigger.Release);
	}

    void onInputAdvanceDialogLine(InputEvent inputEvent, object param)
    {
        CinematicManager.Instance.ShowTextContinue(false);

        ++m_dialogLineIndex;

        onCurrentSlideShown();
    }

	void onInputGotoNextSlide(InputEvent inputEvent, object param)
	{
		CinematicManager.Instance.ShowTextContinue(false);
		gotoNextSlide();
	}

	void onComplete()
	{
		CinematicManager.Instance.ShowTextContinue(false);

		Eulogy lastEulogy = Game.Instance.LastEulogy;

		// The game-over screen opens only when this cinematic asks for it and a last eulogy
		// exists. All slides are force-hidden first, even RemainVisible ones.
		if(lastEulogy != null && ShowGameOverAtEnd)
		{
			for(int slideIdx = 0 ; slideIdx < Slides.Count ; ++slideIdx)
			{
				Slide slide = Slides[slideIdx];
				
				if(slide != null)
				{
					slide.Hide(null, true);
				}
			}

			GameOverUI.Instance.OpenGameOverUI(lastEulogy, m_onFinished);
		}
		else
		{
			m_onFinished();
		}
	}

	void onFinished()
	{
		CinematicManager.Instance.Stop(this);
	}
	
	public virtual void Shutdown()
	{
	}
	#endregion
}
