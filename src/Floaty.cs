/*
 * Base for short-lived floating sprites. ConfigureFloaty parents one to an actor or to
 * FloatyManager and plans its whole life from the lifetime setting: a scale-in, an optional rise,
 * a delayed fade, a scale-out and a scheduled expiry. On expiry it cancels the fade and tweens,
 * releases any layer camera and hands itself to FloatyManager, and OnReturningToPool then resets
 * it for reuse.
 */
using System;
using UnityEngine;
using AssemblyCSharp;

public abstract class Floaty : MonoBehaviour, IFadable
{
	public delegate void FloatyCallback(Floaty floaty, object userParam);

	public struct Settings
	{
		public Actor Actor;
		public Color Color;
		public Vector3 WorldPosition;
		public TimeSpan Lifetime;
		public bool FloatOverLifetime;
		public float FloatSpeedMultiplier;
		public bool FadeOutOverLifetime;
		public bool RandomZRotation;
		public Render.Layer RenderLayer;
		public bool HoldUntilFullyRevealed;

		/// <summary>
		/// RenderLayer and HoldUntilFullyRevealed are not set here and keep whatever the struct
		/// already held. The default position is 0.3 units along negative z from the actor's centre
		/// of gravity, or the origin when there is no actor.
		/// </summary>
		public void SetDefault(Actor actor)
		{
			Actor = actor;
			WorldPosition = (actor != null) ? (actor.CenterOfGravityWorld() + new Vector3(0.0f, 0.0f, -0.3f)) : Vector3.zero;
			Color = Color.white;
			Lifetime = TimeSpan.FromSeconds(2.0f);
			FadeOutOverLifetime = true;
			FloatOverLifetime = true;
			FloatSpeedMultiplier = 0.6f;
			RandomZRotation = false;
		}
	}

    private EventScheduler.EventHandle m_destroyEvent;
	private EventScheduler.EventCallback m_onLifetimeExpired;

	private float m_alpha;
    private Camera m_camera;
    private Actor m_actor;
	protected float m_height;

    private Tween.IID m_scaleInTweenId;
    private Tween.IID m_scaleOutTweenId;

	/// <summary>
	/// Fading tells onLifetimeExpired to cancel the alpha fade, and Floating makes Update move the
	/// floaty upward.
	/// </summary>
	[Flags]
    private enum Flag
	{
		None        = 0x00,
		Floating    = 0x01,
		Fading      = 0x02,
	};
	private Flag m_flags;
	private float m_floatSpeedMultiplier = 1.0f;

	protected Floaty()
	{
		// EMPTY
	}

	public Actor Actor
	{
		get { return m_actor; }
	}

	public float Height
	{
		get { return m_height; }
	}

	/// <summary>
	/// Expects onLifetimeExpired to have already released the layer camera. A leftover camera is
	/// logged and then dropped without ReleaseRef.
	/// </summary>
	public virtual void OnReturningToPool()
	{
		transform.localScale = Vector3.one;
		transform.localRotation = Quaternion.identity;

		FadableSetAlpha(1.0f);

        m_destroyEvent.Clear();

		m_flags = Flag.None;
        m_floatSpeedMultiplier = 1.0f;

		if(m_camera != null)
		{
			Debug.LogError("Expected null camera for floaty");
		}
		m_camera = null;

		m_scaleInTweenId = Tween.IID.Invalid;
		m_scaleOutTweenId = Tween.IID.Invalid;

        m_actor = null;
		m_height = 0.0f;
	}

	protected virtual void configureColor(Color color)
	{
		// EMPTY
	}

	public void ConfigureFloaty(Settings settings)
	{
		m_actor = settings.Actor;
		configureColor(settings.Color);

		// Removing a still-pending expiry lets a floaty be reconfigured without its old lifetime
		// ending it early.
		if (m_destroyEvent.IsValid())
		{
			EventScheduler.Instance.RemoveEvent(ref m_destroyEvent);
		}

		transform.parent = (settings.Actor != null) ? settings.Actor.Trans : FloatyManager.Instance.transform;
		gameObject.transform.position = settings.WorldPosition;

		FadableSetAlpha(1.0f);

        if (settings.Lifetime > TimeSpan.Zero)
		{
			if (m_onLifetimeExpired == null) 
				
				m_onLifetimeExpired = onLifetimeExpired;
			
			m_destroyEvent = EventScheduler.Instance.AddEvent(settings.Lifetime, null, m_onLifetimeExpired, null);
		}

		// With a 2 second lifetime, the scale-in takes 0.4 s. The fade waits 0.4 s and runs for
		// 1.6 s, and the scale-out starts at 1.6 s and lasts 0.4 s. A zero or negative lifetime
		// gets only a 1 s scale-in and never expires on its own.
		var scaleTimeInSeconds = (settings.Lifetime > TimeSpan.Zero) ? (float)settings.Lifetime.TotalSeconds * 0.2f : 1.0f;

		// Only floating floaties are enabled here, so only they get Update calls.
		enabled = false;
		if(settings.Lifetime > TimeSpan.Zero)
		{
			if(settings.FloatOverLifetime)
			{
				m_flags |= Flag.Floating;
				enabled = true;

				m_floatSpeedMultiplier = settings.FloatSpeedMultiplier;
			}

			if(settings.FadeOutOverLifetime)
			{
                FadableManager.FadeSettings fadeSettings;
				fadeSettings = new FadableManager.FadeSettings();
				fadeSettings.StartDelayTime = TimeSpan.FromSeconds(scaleTimeInSeconds);
				fadeSettings.FadeTime = settings.Lifetime - fadeSettings.StartDelayTime;

				FadableManager.Instance.AlphaOut(this, fadeSettings);

				m_flags |= Flag.Fading;
			}
		}

		transform.localScale = Vector3.one;
		if(settings.Lifetime > TimeSpan.Zero)
		{
			ScaleTween.ScaleSettings scaleSettings;
			scaleSettings = new ScaleTween.ScaleSettings();
			scaleSettings.Transform = transform;
			scaleSettings.TargetScale = Vector3.zero;
			scaleSettings.TweenSettings.DurationInSeconds = scaleTimeInSeconds;
			// The scale-out waits until the last scaleTimeInSeconds, so it does not overlap the
			// scale-in.
			scaleSettings.TweenSettings.DelayInSeconds = (float)settings.Lifetime.TotalSeconds - scaleTimeInSeconds;
			scaleSettings.TweenSettings.Ease = Tween.Ease.BackIn;

			m_scaleOutTweenId = TweenManager.Instance.StartScaleTween(scaleSettings);
		}

		// Scale drops to zero after the scale-out is scheduled, so the scale-in grows from nothing
		// to full size.
		transform.localScale = Vector3.zero;

        ScaleTween.ScaleSettings scaleInSettings;
        scaleInSettings = new ScaleTween.ScaleSettings();
		scaleInSettings.Transform = transform;
		scaleInSettings.TargetScale = Vector3.one;
        scaleInSettings.TweenSettings.DurationInSeconds = scaleTimeInSeconds;
		scaleInSettings.TweenSettings.Ease = Tween.Ease.BackOut;

		m_scaleInTweenId = TweenManager.Instance.StartScaleTween(scaleInSettings);

		if(settings.RandomZRotation)
		{
			transform.localRotation = Quaternion.Euler(0.0f, 0.0f, UnityEngine.Random.Range(-10.0f, 10.0f));
		}

		// A non-default layer moves the whole hierarchy onto that layer and holds a reference on
		// its camera until expiry.
		if(settings.RenderLayer != Render.Layer.Default)
		{
			gameObject.SwitchToLayer(settings.RenderLayer, true);

			m_camera = CameraManager.Instance.GetCameraByLayer(settings.RenderLayer);
			if(m_camera == null)
			{
				Debug.LogErrorFormat("Unable to get camera for floaty {0} render layer {1}", this, settings.RenderLayer);
			}
			else
			{
        		m_camera.AddRef();
            }
		}
	}

	private void onLifetimeExpired(object param)
	{
        m_destroyEvent.Clear();

		if((m_flags & Flag.Fading) != 0)
		{
			FadableManager.Instance.Cancel(this);
		}

		var tweenManager = TweenManager.Instance;
		tweenManager.Kill(m_scaleInTweenId);
		tweenManager.Kill(m_scaleOutTweenId);

		if(m_camera != null)
		{
			gameObject.SwitchToLayer(Render.Layer.Default, true);
			m_camera.ReleaseRef();
			m_camera = null;
		}

		FloatyManager.Instance.OnFloatyComplete(this);
    }

	/// <summary>
	/// The rise is per frame, not per second: 0.02 times the multiplier, which is 0.012 units per
	/// frame at the default 0.6. With an actor, the cell light also tints the color every frame.
	/// </summary>
	public void Update()
	{
		if((m_flags & Flag.Floating) != 0)
		{
			var dy = (1.0f / 100) * 2.0f * m_floatSpeedMultiplier;
			transform.localPosition += new Vector3(0.0f, dy, 0.0f);
		}

		Actor actor = Actor;
		if (actor != null) 
		{
			CellLight cellLight = actor.Cell.CellLight;
			if(cellLight != null)
			{
				var color = cellLight.ApplyToSurface(Color.white);
				configureColor(color);
			}
		}
	}

	#region IFadable

	public virtual void FadableSetAlpha(float alpha)
	{
		m_alpha = alpha;
	}

	public float FadableGetAlpha()
	{
		return m_alpha;
	}

	#endregion

	/// <summary>
	/// Drops the actor link, and reparents to FloatyManager only if the floaty is still a child of
	/// that actor.
	/// </summary>
	public void OrphanActor()
	{
		if(m_actor != null)
		{
			if(transform.parent == m_actor.Trans)
			{
				transform.parent = FloatyManager.Instance.transform;
			}

			m_actor = null;
		}
	}
}
