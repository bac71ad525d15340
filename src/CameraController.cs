/*
 * Turns mouse wheel and pinch input into orthographic zoom on the main camera, keeping the target
 * zoom between ZoomMin and ZoomMax. Wheel steps start an eased zoom through CameraManager. Pinches
 * instead set the world cameras' size directly on each move, measured from the zoom captured when
 * the pinch began. Start must have run to cache the camera before input arrives.
 */
using UnityEngine;
using AssemblyCSharp;

/// <summary>
/// Singleton class for managing cameras.
/// </summary>
public class CameraController : MonoBehaviour, IInputListener
{
	public float ZoomMin;
	public float ZoomMax;

	/// <summary>
	/// Zoom increment per mouse wheel increment.
	/// </summary>
	public float ZoomIncrementMousewheel;
	
	public float ZoomEaseSpeedInSeconds;
	
	/// <summary>
	/// Target zoom captured at PinchBegin; every PinchMoved is scaled from it, not from the
	/// previous move.
	/// </summary>
	private float m_anchorZoom;
	
	private Camera							m_zoomCamera;
	private bool							m_zoomActive;

	public static CameraController Instance						{ get { return InputManager.Instance.CameraController; } }

    private void Start()
    {
        m_zoomCamera = Camera.main;
    }

	/// <summary>
	/// With a transition, the zoom eases over ZoomEaseSpeedInSeconds from the camera's current
	/// size. Without one, every world camera is set at once.
	/// </summary>
	void startZoomTo(float targetZoom, bool playTransition)
	{
		CameraManager cameraManager = CameraManager.Instance;

		if(playTransition)
		{
			cameraManager.ZoomCamera(
				m_zoomCamera,							// Camera
				m_zoomCamera.orthographicSize,			// Beginning zoom value
                targetZoom,                             // Ending zoom value
				ZoomEaseSpeedInSeconds,					// Duration seconds.
				cameraManager.DefaultEaseZoom,          // Ease method
				null, null, false);                     // Callback parameters, callback, callback param, early invoke (doesn't apply)
        }
        else
        {
			cameraManager.SetCamerasOrthographicSize(CameraManager.CameraSet.World, targetZoom);
        }
    }

	public InputEvent.EventResult ProcessInputEvent(InputEvent inputEvent)
	{
        // Wheel forward lowers the target by one increment, floored at ZoomMin. The event is not
        // consumed, so it still reaches the Unused return unless a pinch case consumes it.
        if (inputEvent.MouseWheel > 0f)
        {
            float targetZoomMW = Mathf.Max(CameraManager.Instance.GetTargetZoom(m_zoomCamera) - ZoomIncrementMousewheel, ZoomMin);

            startZoomTo(targetZoomMW, true);
        }
        else if (inputEvent.MouseWheel < 0f)
        {
            float targetZoomMW = Mathf.Min(CameraManager.Instance.GetTargetZoom(m_zoomCamera) + ZoomIncrementMousewheel, ZoomMax);

            startZoomTo(targetZoomMW, true);
        }

		switch(inputEvent.Action)
		{
			case InputEvent.EventAction.PinchBegin:
			{
				m_anchorZoom = CameraManager.Instance.GetTargetZoom(m_zoomCamera);

				m_zoomActive = true;

				return InputEvent.EventResult.Consumed;
			}
			case InputEvent.EventAction.PinchMoved:
			{
				// Moves arriving without a preceding PinchBegin are left unused.
				if(m_zoomActive)
				{
					float pinchAmount = inputEvent.PinchAmount;

					float targetZoom = CameraManager.Instance.GetTargetZoom(m_zoomCamera);
					
					if(pinchAmount >= 0)
					{
						// A positive pinch moves toward ZoomMax and a negative one toward ZoomMin,
						// in proportion to the remaining range. For example, anchor 5 with max 10
						// and pinch 0.5 gives 7.5; with min 2, a pinch of -0.5 gives 3.5.
						targetZoom = m_anchorZoom + (ZoomMax - m_anchorZoom) * pinchAmount;
					}
					else
					{
						targetZoom = m_anchorZoom + (m_anchorZoom - ZoomMin) * pinchAmount;
					}
					
					targetZoom = Mathf.Clamp(targetZoom, ZoomMin, ZoomMax);
					
					startZoomTo(targetZoom, false);
					
					return InputEvent.EventResult.Consumed;
				}
				
				break;
			}
			case InputEvent.EventAction.PinchEnd:
			{
				if(m_zoomActive)
				{
					m_zoomActive = false;

					return InputEvent.EventResult.Consumed;
				}
				
				break;
			}
		}
		
		return InputEvent.EventResult.Unused;
	}	
}
