using System.Collections.Generic;
using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// The scene's cameras by role, and their moves: zooms ease a camera's orthographic size, fades
/// ease the colour laid over a camera's view.
/// </summary>
public class CameraManager : MonoBehaviour
{
    public enum CameraSet
    {
        World,
    }

    public delegate void CameraCallback(Camera camera, object param);

    public Camera MainCamera;
    public Camera UICamera;
    public Camera UIPostCamera;
    public Camera BuildCamera;
    public Camera CinematicCamera;
    public Camera PaperDollCamera;
    public Camera PortraitCamera;
    public Tween.Ease DefaultEaseZoom = Tween.Ease.SineOut;
    public Tween.Ease DefaultEaseMove = Tween.Ease.SineOut;
    public Tween.Ease DefaultEaseFade = Tween.Ease.Linear;

    /// <summary>
    /// The size each zooming camera is heading for.
    /// </summary>
    private Dictionary<Camera, float> m_targetZooms = new Dictionary<Camera, float>();
    private Dictionary<Camera, Tween.IID> m_zoomTweens = new Dictionary<Camera, Tween.IID>();
    private Dictionary<Camera, Tween.IID> m_moveTweens = new Dictionary<Camera, Tween.IID>();

    /// <summary>
    /// How far in front of its camera a fade sprite lies.
    /// </summary>
    private const float kFadeDepth = 1f;
    private Dictionary<Camera, PackedSpriteEx> m_fadeSprites = new Dictionary<Camera, PackedSpriteEx>();
    private Dictionary<Camera, Tween.IID> m_fadeTweens = new Dictionary<Camera, Tween.IID>();

    /// <summary>
    /// What a camera's tween tells as it ends: the camera, the running tweens it leaves and the
    /// callback with its param.
    /// </summary>
    private class TweenDone
    {
        public Dictionary<Camera, Tween.IID> Tweens;
        public Camera Camera;
        public CameraCallback Callback;
        public object Param;

        public TweenDone(Dictionary<Camera, Tween.IID> tweens, Camera camera, CameraCallback callback, object param)
        {
            Tweens = tweens;
            Camera = camera;
            Callback = callback;
            Param = param;
        }
    }

    public static CameraManager Instance
    {
        get { return Director.Instance.CameraManager; }
    }

    /// <summary>
    /// The size a zoom in progress ends at, else the camera's size.
    /// </summary>
    public float GetTargetZoom(Camera camera)
    {
        float target;
        return m_targetZooms.TryGetValue(camera, out target) ? target : camera.orthographicSize;
    }

    /// <summary>
    /// Eases the camera's size from fromSize to toSize, replacing a zoom already running on it.
    /// The callback runs at the end, or at once with earlyInvoke.
    /// </summary>
    public void ZoomCamera(Camera camera, float fromSize, float toSize, float seconds, Tween.Ease ease, CameraCallback callback = null, object param = null, bool earlyInvoke = false)
    {
        Tween.IID running;
        if (m_zoomTweens.TryGetValue(camera, out running))
        {
            TweenManager.Instance.Kill(ref running);
        }
        m_targetZooms[camera] = toSize;
        if (callback != null && earlyInvoke)
        {
            callback(camera, param);
            callback = null;
        }

        Tween.Settings settings = new Tween.Settings();
        settings.ValueStart = fromSize;
        settings.ValueEnd = toSize;
        settings.DurationInSeconds = seconds;
        settings.Ease = ease;
        settings.OnUpdate = onZoomUpdate;
        settings.OnComplete = onZoomDone;
        settings.OnCompleteParam = new TweenDone(m_zoomTweens, camera, callback, param);
        m_zoomTweens[camera] = TweenManager.Instance.StartTween(settings);
    }

    /// <summary>
    /// Eases the camera to the world position, replacing a move already running on it; with
    /// keepDepth only x and y move. The callback runs at the end, onUpdate at each step.
    /// </summary>
    public void MoveCamera(Camera camera, Vector3 position, bool keepDepth, float seconds, Tween.Ease ease, CameraCallback callback = null, object param = null, Tween.TweenCallback onUpdate = null)
    {
        Tween.IID running;
        if (m_moveTweens.TryGetValue(camera, out running))
        {
            TweenManager.Instance.Kill(ref running);
        }
        if (keepDepth)
        {
            position.z = camera.transform.position.z;
        }
        PositionTween.PositionSettings settings = new PositionTween.PositionSettings();
        settings.Transform = camera.transform;
        settings.Space = PositionTween.Space.Global;
        settings.Destination = position;
        settings.TweenSettings.DurationInSeconds = seconds;
        settings.TweenSettings.Ease = ease;
        settings.TweenSettings.OnUpdate = onUpdate;
        settings.TweenSettings.OnComplete = onTweenDone;
        settings.TweenSettings.OnCompleteParam = new TweenDone(m_moveTweens, camera, callback, param);
        m_moveTweens[camera] = TweenManager.Instance.StartPositionTween(settings);
    }

    /// <summary>
    /// Sets the size of every camera of the set at once, ending their zooms.
    /// </summary>
    public void SetCamerasOrthographicSize(CameraSet set, float size)
    {
        Tween.IID running;
        if (m_zoomTweens.TryGetValue(MainCamera, out running))
        {
            TweenManager.Instance.Kill(ref running);
            m_zoomTweens.Remove(MainCamera);
        }
        m_targetZooms.Remove(MainCamera);
        MainCamera.orthographicSize = size;
    }

    /// <summary>
    /// The role camera that draws the layer: the first, in the order the roles are declared, whose
    /// culling mask holds it. Null, with an error, when none does.
    /// </summary>
    public Camera GetCameraByLayer(Render.Layer layer)
    {
        int bit = 1 << (int)layer;
        foreach (Camera camera in new Camera[] { MainCamera, UICamera, UIPostCamera, BuildCamera, CinematicCamera, PaperDollCamera, PortraitCamera })
        {
            if (camera != null && (camera.cullingMask & bit) != 0)
            {
                return camera;
            }
        }
        Debug.LogError("No camera draws layer " + layer);
        return null;
    }

    /// <summary>
    /// Lays a sprite over the camera's whole view and eases its colour from one to the other,
    /// replacing a fade already running on that camera. The callback runs when the colour is
    /// reached.
    /// </summary>
    public void FadeTo(Camera camera, Color from, Color to, float seconds, Tween.Ease ease, CameraCallback callback, object param)
    {
        PackedSpriteEx sprite;
        if (!m_fadeSprites.TryGetValue(camera, out sprite) || sprite == null)
        {
            sprite = new GameObject("Fade").AddComponent<PackedSpriteEx>();
            sprite.transform.SetParent(camera.transform, false);
            sprite.transform.localPosition = new Vector3(0f, 0f, kFadeDepth);
            m_fadeSprites[camera] = sprite;
        }
        sprite.height = camera.orthographicSize * 2f;
        sprite.width = sprite.height * Screen.width / Screen.height;

        Tween.IID running;
        if (m_fadeTweens.TryGetValue(camera, out running))
        {
            TweenManager.Instance.Kill(running);
        }
        ColorTween.ColorSettings settings = new ColorTween.ColorSettings();
        settings.Colorable = sprite;
        settings.Start = from;
        settings.End = to;
        settings.TweenSettings.DurationInSeconds = seconds;
        settings.TweenSettings.Ease = ease;
        settings.TweenSettings.OnComplete = onTweenDone;
        settings.TweenSettings.OnCompleteParam = new TweenDone(m_fadeTweens, camera, callback, param);
        m_fadeTweens[camera] = TweenManager.Instance.StartColorTween(settings);
    }

    /// <summary>
    /// A zoom's update sizes the camera it runs on.
    /// </summary>
    private void onZoomUpdate(Tween tween, object unused)
    {
        foreach (KeyValuePair<Camera, Tween.IID> zoom in m_zoomTweens)
        {
            if (zoom.Value == tween.Id)
            {
                zoom.Key.orthographicSize = tween.Value;
                return;
            }
        }
    }

    private void onZoomDone(Tween tween, object param)
    {
        m_targetZooms.Remove(((TweenDone)param).Camera);
        onTweenDone(tween, param);
    }

    /// <summary>
    /// Ends a camera's tween: the camera is taken off the running ones and the callback told.
    /// </summary>
    private static void onTweenDone(Tween tween, object param)
    {
        TweenDone done = (TweenDone)param;
        done.Tweens.Remove(done.Camera);
        if (done.Callback != null)
        {
            done.Callback(done.Camera, done.Param);
        }
    }
}
