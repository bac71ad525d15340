using System;
using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// A book shown a spread at a time: the even page on the left, the next on the right. Opening
/// fades its cover in, and the first spread is viewed once the cover is shown; closing fades the
/// cover out, then reopens the dual window with the settings the book was opened with. From its
/// opening until its cover is hidden it takes all input: the Close command closes it.
/// </summary>
public class BookUI : MonoBehaviour, IPrefabSystem, IInputListener
{
    public enum FlipDir
    {
        Forward,
        Backward,
    }

    public BookUIPage LeftPage;
    public BookUIPage RightPage;
    public PackedSpriteEx Cover;
    public float CoverFadeTimeInSeconds = 0.25f;

    private Actor m_subject;
    private DualWindowUI.Settings m_settingsOnClose;
    private int m_leftPageIndex;
    private bool m_open;
    private FadableManager.AlphaCallback m_onCoverShown;
    private FadableManager.AlphaCallback m_onCoverHidden;

    public virtual int NumPages
    {
        get { return 0; }
    }

    public Actor Subject
    {
        get { return m_subject; }
    }

    public int CurrentLeftPageIndex
    {
        get { return m_leftPageIndex; }
    }

    public virtual void OnSystemCreated()
    {
        m_onCoverShown = onCoverShown;
        m_onCoverHidden = onCoverHidden;
    }

    /// <summary>
    /// Opens the book for the subject at the spread holding the page (below 0: the first).
    /// </summary>
    protected void Open(Actor subject, DualWindowUI.Settings settingsOnClose, int initialPageIndex)
    {
        m_subject = subject;
        m_settingsOnClose = settingsOnClose;
        m_open = true;
        m_leftPageIndex = Mathf.Max(initialPageIndex, 0) & ~1;
        gameObject.SetActive(true);
        InputManager.Instance.PushListener(this);
        configureSpread();
        Cover.FadableSetAlpha(0f);
        fadeCover(1f, m_onCoverShown);
    }

    /// <summary>
    /// Starts closing; false when the book is not open.
    /// </summary>
    public virtual bool Close()
    {
        if (!m_open)
        {
            return false;
        }
        m_open = false;
        fadeCover(0f, m_onCoverHidden);
        return true;
    }

    void OnDestroy()
    {
        if (m_open || m_subject != null)
        {
            InputManager.Instance.PopListener(this);
        }
    }

    public void OnNextPage()
    {
        if (m_leftPageIndex + 2 < NumPages)
        {
            turnTo(m_leftPageIndex + 2, FlipDir.Forward);
        }
    }

    public void OnPreviousPage()
    {
        if (m_leftPageIndex >= 2)
        {
            turnTo(m_leftPageIndex - 2, FlipDir.Backward);
        }
    }

    public InputEvent.EventResult ProcessInputEvent(InputEvent inputEvent)
    {
        if (inputEvent.Action == InputEvent.EventAction.Command && inputEvent.Data[0].CommandId == Command.Id.Close)
        {
            Close();
        }
        return InputEvent.EventResult.Consumed;
    }

    /// <summary>
    /// Turns to the spread holding the page, flipping the way dir says.
    /// </summary>
    protected void turnTo(int pageIndex, FlipDir dir)
    {
        m_leftPageIndex = Mathf.Max(pageIndex, 0) & ~1;
        Debug.LogFormat("{0} turns {1}", GetType().Name, dir);
        configureSpread();
        onViewing(LeftPage, RightPage);
    }

    protected virtual void configurePage(BookUIPage page, int pageIndex, Actor subject)
    {
        page.PageIndex = pageIndex;
    }

    /// <summary>
    /// The cover has faded in: the book is open and its spread in view.
    /// </summary>
    protected virtual void onCoverShown(float alpha, IFadable fadable, object callbackParam)
    {
        onOpened();
        onViewing(LeftPage, RightPage);
    }

    /// <summary>
    /// The cover has faded out: the book leaves the input stack, is put away and the dual window
    /// opens again with the settings it was opened with, when they have pages.
    /// </summary>
    protected virtual void onCoverHidden(float alpha, IFadable fadable, object callbackParam)
    {
        InputManager.Instance.PopListener(this);
        gameObject.SetActive(false);
        Debug.Log(GetType().Name + " closed");
        DualWindowUI.Settings settings = m_settingsOnClose;
        m_settingsOnClose = new DualWindowUI.Settings();
        m_subject = null;
        if (settings.Pages != null)
        {
            DualWindowUI.Instance.Open(settings);
        }
    }

    protected virtual void onOpened()
    {
    }

    /// <summary>
    /// Told each time a spread comes into view.
    /// </summary>
    protected virtual void onViewing(BookUIPage leftPage, BookUIPage rightPage)
    {
    }

    private void configureSpread()
    {
        Debug.LogFormat("{0} at pages {1} and {2} of {3}", GetType().Name, m_leftPageIndex + 1, m_leftPageIndex + 2, NumPages);
        configurePage(LeftPage, m_leftPageIndex, m_subject);
        configurePage(RightPage, m_leftPageIndex + 1, m_subject);
    }

    private void fadeCover(float alpha, FadableManager.AlphaCallback onComplete)
    {
        FadableManager.FadeSettings settings = new FadableManager.FadeSettings();
        settings.FadeTime = TimeSpan.FromSeconds(CoverFadeTimeInSeconds);
        settings.OnComplete = onComplete;
        if (alpha > 0f)
        {
            FadableManager.Instance.AlphaIn(Cover, settings);
        }
        else
        {
            FadableManager.Instance.AlphaOut(Cover, settings);
        }
    }
}
