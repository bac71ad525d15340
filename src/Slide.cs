/*
 * One cinematic slide: an image that fades in and out through FadableManager, with optional dialog
 * and a flag to stay on screen. Show and Hide each disable global input and store the caller's
 * callback. When the fade completes, they re-enable input and call that callback once, clearing it
 * first. Fades last the text fade time plus a tenth of a second.
 */
using UnityEngine;
using AssemblyCSharp;

public class Slide : MonoBehaviour
{
    public delegate void OnShownCallback();
    public delegate void OnHiddenCallback();

    public PackedSpriteEx Image;

    public DialogPrototype DialogPrototype;

    public bool RemainVisible;

    private OnShownCallback m_onShownUserCallback;
    private OnHiddenCallback m_onHiddenUserCallback;
    
    private AssemblyCSharp.FadableManager.AlphaCallback m_onImageAlphaInComplete;
    private AssemblyCSharp.FadableManager.AlphaCallback m_onImageAlphaOutComplete;

    /// <summary>
    /// 1.1 seconds with the default TextFadeTimeInSeconds of 1; the value is read once, when the
    /// field is initialized.
    /// </summary>
    System.TimeSpan m_fadeTime = System.TimeSpan.FromSeconds(Cinematic.TextFadeTimeInSeconds + 0.1);

    #region Unity

    public virtual void Awake()
    {
		m_onImageAlphaInComplete = new AssemblyCSharp.FadableManager.AlphaCallback(onImageAlphaInComplete);
		m_onImageAlphaOutComplete = new AssemblyCSharp.FadableManager.AlphaCallback(onImageAlphaOutComplete);
    }
    #endregion Unity
    //--------------------------------------------------------------------
    #region Public Methods

    public void Setup()
    {
        // Slides start inactive; Show reactivates them.
        gameObject.SetActive(false);
    }

    public void Show(OnShownCallback onShownUserCallback = null)
    {
        m_onShownUserCallback = onShownUserCallback;

        gameObject.SetActive(true);

        InputManager.Instance.Enable(false);

        // The image starts fully transparent so the fade in begins from nothing.
        Image.FadableSetAlpha(0f);

        FadableManager.FadeSettings fadeSettings = new FadableManager.FadeSettings();
        fadeSettings.FadeTime = m_fadeTime;
        fadeSettings.OnComplete = m_onImageAlphaInComplete;

        FadableManager.Instance.AlphaIn(Image, fadeSettings);
    }

    void onImageAlphaInComplete(float alpha, IFadable fadable, object callbackParam)
    {
        InputManager.Instance.Enable(true);

        // The callback is cleared before it runs, so a new Show started from inside it keeps its
        // own callback.
        OnShownCallback onShownUserCallback = m_onShownUserCallback;
        m_onShownUserCallback = null;
        if (onShownUserCallback != null)
        {
            onShownUserCallback();
        }
    }

    public void Hide(OnHiddenCallback onHideUserCallback = null, bool force = false)
    {
        // RemainVisible slides stay on screen unless forced, but the callback still runs at once
        // so the sequence continues.
        if (RemainVisible && !force)
        {
            if (onHideUserCallback != null)
            {
                onHideUserCallback();
            }

            return;
        }

        InputManager.Instance.Enable(false);

        m_onHiddenUserCallback = onHideUserCallback;
        
        FadableManager.FadeSettings fadeSettings = new FadableManager.FadeSettings();
        fadeSettings.FadeTime = m_fadeTime;
        fadeSettings.OnComplete = m_onImageAlphaOutComplete;

        FadableManager.Instance.AlphaOut(Image, fadeSettings);
    }

    void onImageAlphaOutComplete(float alpha, AssemblyCSharp.IFadable fadable, object callbackParam)
    {
        InputManager.Instance.Enable(true);

        OnHiddenCallback onHideUserCallback = m_onHiddenUserCallback;
        m_onHiddenUserCallback = null;

        // The slide is deactivated before the callback runs, so the callback already sees it
        // hidden.
        gameObject.SetActive(false);

        if (onHideUserCallback != null)
        {
            onHideUserCallback();
        }
    }
    #endregion Public Methods
}
