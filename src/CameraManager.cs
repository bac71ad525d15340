using System.Collections.Generic;
using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// The scene's cameras by role, and their moves: zooms ease a camera's orthographic size.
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
    public Tween.Ease DefaultEaseZoom = Tween.Ease.SineOut;

    /// <summary>
    /// The size each zooming camera is heading for.
    /// </summary>
    private Dictionary<Camera, float> m_targetZooms = new Dictionary<Camera, float>();
    private Dictionary<Camera, Tween.IID> m_zoomTweens = new Dictionary<Camera, Tween.IID>();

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
        settings.OnUpdate = (tween, unused) => camera.orthographicSize = tween.Value;
        settings.OnComplete = (tween, unused) =>
        {
            m_targetZooms.Remove(camera);
            m_zoomTweens.Remove(camera);
            if (callback != null)
            {
                callback(camera, param);
            }
        };
        m_zoomTweens[camera] = TweenManager.Instance.StartTween(settings);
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
    /// The camera that draws the layer; the main camera draws the default one.
    /// </summary>
    public Camera GetCameraByLayer(Render.Layer layer)
    {
        return (layer == Render.Layer.Default) ? MainCamera : null;
    }
}
