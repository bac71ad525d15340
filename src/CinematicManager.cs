/*
 * Runs one cinematic at a time as a chain of camera fades. Play instantiates the prefab under this
 * object and fades the UI post camera to black; setupCinematic then hides the HUD and main camera
 * and fades back in, and runCinematic starts the cinematic. Stopping reverses this: doStop fades
 * to black, shutdownCinematic restores the HUD and main camera and fades in, and cinematicComplete
 * pops the input controller, calls the caller's OnComplete and destroys the instance. InputBlocker
 * is active throughout, and input is disabled during every fade. m_currentCinematic blocks a
 * second Play until cinematicComplete clears it.
 */
using UnityEngine;
using AssemblyCSharp;

/// <summary>
/// A singleton class that provides facilities for managing
/// cinematics that can play.
/// </summary>
public class CinematicManager : MonoBehaviour, IInputController, IPrefabSystem
{
    //--------------------------------------------------------------------
    #region Vars

    private const float c_textAlphaInSeconds = 1;
    private const float c_textPulseInSeconds = 0.5f;
    private const float c_fadeTimeInSeconds = 1.0f;
    private const Tween.Ease c_fadeEase = Tween.Ease.Linear;

    public SpriteTextEx TextContinue;

    public UIButtonEx InputBlocker;

    private static Color s_textPulseColor = Color.red;

    private CameraManager.CameraCallback m_setupCinematic;
    private CameraManager.CameraCallback m_runCinematic;
    private CameraManager.CameraCallback m_shutdownCinematic;
    private CameraManager.CameraCallback m_cinematicComplete;
    private InputManager.WaitForInputCallback m_doStop;

    private Cinematic m_currentCinematic;
    private Cinematic.Settings m_currentSettings;

    /// <summary>
    /// Fade camera. A reference is added at the start of each fade to black and released when the
    /// matching fade back in finishes: in runCinematic for the opening, in cinematicComplete for
    /// the closing.
    /// </summary>
    private Camera m_transitionCamera;
    /// <summary>
    /// Referenced from setupCinematic until shutdownCinematic.
    /// </summary>
    private Camera m_cinematicCamera;

    #endregion Vars
    //--------------------------------------------------------------------
    #region Props

    public IUIObject InputRestrictedToObject                        { get { return InputBlocker; } }

    /// <summary>
    /// Cached reference to singleton instance.
    /// </summary>
    public static CinematicManager Instance                         { get { return Director.Instance.CinematicManager; } }

    #endregion Props
    //--------------------------------------------------------------------
    #region IPrefabSystem

    public virtual void OnSystemCreated()
    {
        transform.position = Vector3.zero;

        // Callbacks are built once so every fade and input wait reuses the same delegate
        // instances.
        m_setupCinematic = new CameraManager.CameraCallback(setupCinematic);
        m_runCinematic = new CameraManager.CameraCallback(runCinematic);
        m_shutdownCinematic = new CameraManager.CameraCallback(shutdownCinematic);
        m_cinematicComplete = new CameraManager.CameraCallback(cinematicComplete);
        m_doStop = new InputManager.WaitForInputCallback(doStop);

        InputBlocker.gameObject.SetActive(false);
    }

    #endregion IPrefabSystem
    //--------------------------------------------------------------------
    #region Main

    /// <summary>
    /// Play a cinematic.
    /// </summary>
    public bool Play(Cinematic.Settings settings)
    {
        // Rejects a missing prefab, or a second cinematic while one is active; nothing is changed
        // on either failure.
        if (!settings.IsValid)
        {
            Debug.LogError(string.Format("Invalid cinematic settings {0}", settings));
            return false;
        }
        if (m_currentCinematic != null)
        {
            Debug.LogError(string.Format("Already running cinematic {0}", m_currentCinematic));
            return false;
        }

        m_currentCinematic = GameObject.Instantiate(settings.Prefab);

        if (m_currentCinematic == null)
        {
            Debug.LogError(string.Format("Unable to instance cinematic from prefab {0}", settings.Prefab));
            return false;
        }

        m_currentCinematic.transform.parent = transform;
        m_currentCinematic.transform.localPosition = Vector3.zero;

        m_currentCinematic.gameObject.SwitchToLayer(Render.Layer.Cinematic, true);

        // Input stays off through the first fade and is re-enabled only in runCinematic.
        InputManager.Instance.Enable(false);

        ShowTextContinue(false);

        m_currentSettings = settings;

        m_cinematicCamera = CameraManager.Instance.CinematicCamera;
        m_transitionCamera = CameraManager.Instance.UIPostCamera;
        m_transitionCamera.AddRef();

        // Fade to black; when it finishes, setupCinematic swaps the views behind the black screen.
        CameraManager.Instance.FadeTo(
            m_transitionCamera,
            Color.clear, Color.black,
            c_fadeTimeInSeconds, c_fadeEase,
            m_setupCinematic, null);

        InputBlocker.gameObject.SetActive(true);

        InputManager.Instance.PushController(this);

        return true;
    }

    /// <summary>
    /// Enable/disable game cameras.
    /// </summary>
    private void enableGameCameras(bool enable)
    {
        CameraManager cameraManager = CameraManager.Instance;

        cameraManager.MainCamera.enabled = enable;
    }

    /// <summary>
    /// Slide screen in cinematic mode.
    /// </summary>
    private void setupCinematic(Camera transitionCamera, object param)
    {
        Hud hud = Hud.Instance;
        if (hud != null)
        {
            hud.SetMode(Hud.Mode.Hidden, true);
        }

        enableGameCameras(false);

        m_cinematicCamera.AddRef();

        // Slides are deactivated here while the screen is black, before fading back in to run.
        m_currentCinematic.Setup();

        CameraManager.Instance.FadeTo(
            transitionCamera,
            Color.black, Color.clear,
            c_fadeTimeInSeconds, c_fadeEase,
            m_runCinematic, null);
    }

    private void runCinematic(Camera transitionCamera, object param)
    {
        transitionCamera.ReleaseRef();
        
        InputManager.Instance.Enable(true);

        // Run comes after the fade in, so the first slide starts on a visible screen.
        m_currentCinematic.Run();
    }

    public void Stop(Cinematic cinematic)
    {
        // Only the active instance may stop the cinematic; any other is logged and ignored.
        if (m_currentCinematic != cinematic)
        {
            Debug.LogError(string.Format("Can't stop cinematic {0} because {1} is playing", cinematic, m_currentCinematic));
            return;
        }

        doStop(InputEvent.Invalid, null);
    }

    public void ShowTextContinue(bool show)
    {
        // Showing fades the prompt in and pulses its colour; hiding stops the pulse and
        // deactivates the object.
        if (show)
        {
            TextContinue.AlphaIn(c_textAlphaInSeconds, true);
            TextContinue.PulseColorEnable(s_textPulseColor, c_textPulseInSeconds);
        }
        else
        {
            TextContinue.PulseColorDisable(true);
            TextContinue.gameObject.SetActive(false);
        }
    }

    void doStop(InputEvent inputEvent, object userParam)
    {
        InputManager.Instance.Enable(false);
        m_transitionCamera.AddRef();

        CameraManager.Instance.FadeTo(
            m_transitionCamera,
            Color.clear, Color.black,
            c_fadeTimeInSeconds, c_fadeEase,
            m_shutdownCinematic, null);
    }

    private void shutdownCinematic(Camera transitionCamera, object param)
    {
        if (m_currentCinematic != null)
        {
            m_currentCinematic.Shutdown();
        }

        // Releases the reference taken in setupCinematic before the game cameras come back.
        m_cinematicCamera.ReleaseRef();
        ShowTextContinue(false);
        enableGameCameras(true);

        Hud hud = Hud.Instance;
        if (hud != null)
        {
            hud.SetMode(Hud.Mode.Default, true);
        }

        CameraManager.Instance.FadeTo(
            transitionCamera,
            Color.black, Color.clear,
            c_fadeTimeInSeconds, c_fadeEase,
            m_cinematicComplete, null);
    }

    private void cinematicComplete(Camera transitionCamera, object param)
    {
        InputManager.Instance.PopListenerController(null, this);
        InputBlocker.gameObject.SetActive(false);
        InputManager.Instance.Enable(true);

        transitionCamera.ReleaseRef();
        m_transitionCamera = null;
        
        // State is cleared before OnComplete runs, so the callback can start another cinematic
        // without being rejected. The old instance is destroyed only after the callback returns.
        if(m_currentCinematic != null)
        {
            Cinematic cinematic = m_currentCinematic;
            Cinematic.Settings settings = m_currentSettings;
            m_currentCinematic = null;
            m_currentSettings = new Cinematic.Settings();

            if (settings.OnComplete != null)
            {
                settings.OnComplete(cinematic, settings.OnCompleteParam);
            }
			
            Destroy(cinematic.gameObject);
        }
    }

    #endregion Main
    //--------------------------------------------------------------------
}
