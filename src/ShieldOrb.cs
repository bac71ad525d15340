/*
 * Shows a short-lived tinted sphere on an actor. CreateOrb spawns the orb at the parent's
 * coordinate, and initOrb moves it into the parent's effect inventory. initOrb then reparents the
 * sphere to the parent while keeping its world position and fades the alpha in. A scheduled event
 * starts the fade-out, and when the fade-out finishes the sphere is restored under the orb and the
 * orb is destroyed. m_alphaTweenId and m_beginHideHandle track the pending tween and event, so
 * CancelAndDestroy can stop them early.
 */
using UnityEngine;
using AssemblyCSharp;

public class ShieldOrb : MonoBehaviour 
{
	public Color OrbColor = Color.cyan;
	private Color m_currentColor;
	public Color CurrentColor { get { return m_currentColor; } }

	public Transform SphereObject;
	public MeshRenderer SphereRenderer;
	private Vector3 m_sphereOriginalLocalPos;

	private Actor m_actor;
	public Actor Actor { get { return m_actor; } }

	public float RevealTimeInSeconds = 0.1f;
	public float RevealAlpha = 0.2f;
	public float ShowTimeInSeconds = 0.1f;
	public float HideTimeInSeconds = 0.2f;

	private Tween.IID m_alphaTweenId;
	private EventScheduler.EventHandle m_beginHideHandle;

	private EventScheduler.EventCallback m_beginHide;
	private Tween.TweenCallback m_onAlphaUpdate;
	private Tween.TweenCallback m_onShowComplete;
	private Tween.TweenCallback m_onHideComplete;

	public virtual void Awake()
	{
		// Converting the method groups to delegates once lets every tween and event reuse the same
		// instances instead of allocating a new delegate on each call.
		m_beginHide = beginHide;
		m_onAlphaUpdate = onAlphaUpdate;
		m_onShowComplete = onShowComplete;
		m_onHideComplete = onHideComplete;
		m_actor = GetComponent<Actor>();
	}

	public virtual void OnReturningToPool()
	{
		// Copy the size of the prefab sphere before returning to the pool so 
		// its scaling is kept across pools
		if(m_actor != null && m_actor.ParentPrefab != null && SphereObject != null)
		{
			ShieldOrb originalPrefab = m_actor.ParentPrefab.GetComponent<ShieldOrb>();
			if(originalPrefab != null)
			{
				// Restores the prefab's sphere scale, so scaling applied during use does not carry
				// over to the next use.
				SphereObject.localScale = originalPrefab.SphereObject.transform.localScale;
			}
		}
	}

	public static ShieldOrb CreateOrb(Actor parent, Actor orbPrefab, Color colorOverride = default(Color))
	{
		if(orbPrefab != null && parent != null && parent.IsInWorld())
		{
			ActorSpec orbSpec = new ActorSpec(orbPrefab);
			if(colorOverride != default(Color))
			{
				orbSpec.ColorOverrideLights = true;
				orbSpec.ColorOverride = colorOverride;
			}

			ShieldOrb newOrb = parent.Map.CreateActorAtCoord<ShieldOrb>(orbSpec, parent.Coord);
			if(newOrb != null)
			{
				newOrb.initOrb(parent, colorOverride);
				return newOrb;
			}
		}
		return null;
	}

	private void initOrb(Actor parent, Color colorOverride = default(Color))
	{
		if(parent == null)
		{
			return;
		}

		Color newColor = colorOverride != default(Color) ? colorOverride : OrbColor;
		setColor(newColor);

		// Captured before the inventory change so the sphere can be put back at the same world
		// spot after reparenting.
		Vector3 cachedWorldPos = SphereObject.transform.position;
		if(parent.Inventories == null && !parent.AddInventoryCollection())
		{
			Debug.LogErrorFormat("Unable to add inventory collection to actor {0} for shield orb", parent);
			m_actor.Destroy();
			return;
		}

		Inventory effectInventory = parent.Inventories.GetInventoryByPrototype(InventoryManager.Instance.EffectnventoryPrototype, true);
		InventoryLocation invLoc = new InventoryLocation(effectInventory, -1);
		if(m_actor.ChangeInventoryLocation(invLoc))
		{
			m_sphereOriginalLocalPos = SphereObject.transform.localPosition;
			SphereObject.transform.parent = parent.Trans;
			SphereObject.transform.position = cachedWorldPos;
			reveal();
		}
		else
		{
			m_actor.Destroy();
		}
	}

	private void reveal()
	{
		if(RevealTimeInSeconds <= 0.0f)
		{
			setAlpha(RevealAlpha);
		}
		else
		{
			setAlpha(0.0f);

			Tween.Settings revealTween = new Tween.Settings();
			revealTween.DurationInSeconds = RevealTimeInSeconds;
			revealTween.ValueStart = 0.0f;
			revealTween.ValueEnd = RevealAlpha;
			revealTween.OnUpdate = m_onAlphaUpdate;
			revealTween.OnComplete = m_onShowComplete;
			m_alphaTweenId = TweenManager.Instance.StartTween(revealTween);
		}

		// The hide starts after the show time plus the reveal time, with a negative reveal time
		// counted as zero. For example, a reveal of 0.1 s and a show of 0.1 s schedule beginHide
		// at 0.2 s.
		m_beginHideHandle = EventScheduler.Instance.AddEvent(System.TimeSpan.FromSeconds(ShowTimeInSeconds + Mathf.Max(0.0f, RevealTimeInSeconds)), null, m_beginHide);
	}

	private void onAlphaUpdate(Tween tween, object param)
	{
		setAlpha(tween.Value);
	}

	private void onShowComplete(Tween tween, object param)
	{
		onAlphaComplete();
	}

	private void setColor(Color newColor)
	{
		// Keeps the current alpha so that a colour change does not alter the visible fade level.
		float existingAlpha = m_currentColor.a;
		m_currentColor = newColor;
		setAlpha(existingAlpha);
	}

	private void setAlpha(float alpha)
	{
		m_currentColor.a = alpha;
		SphereRenderer.material.SetColor("_TintColor", m_currentColor);
	}

	private void beginHide(object param)
	{
		// The event has already fired, so its handle is cleared to keep CancelAndDestroy from
		// removing it again.
		m_beginHideHandle.Clear();
		if(HideTimeInSeconds <= 0.0f)
		{
			setAlpha(0.0f);
			// With no hide time, the sphere is cleared at once and the completion callback is
			// called directly with a null tween, so it finishes the same way as a tweened hide.
			m_onHideComplete.Invoke(null, null);
		}
		else
		{
			Tween.Settings hideTween = new Tween.Settings();
			hideTween.DurationInSeconds = HideTimeInSeconds;
			hideTween.ValueStart = RevealAlpha;
			hideTween.ValueEnd = 0.0f;
			hideTween.OnUpdate = m_onAlphaUpdate;
			hideTween.OnComplete = m_onHideComplete;
			m_alphaTweenId = TweenManager.Instance.StartTween(hideTween);
		}
	}

	private void onAlphaComplete()
	{
		m_alphaTweenId = Tween.IID.Invalid;
	}

	private void onHideComplete(Tween tween, object param)
	{
		onAlphaComplete();
		destroyEffect();
	}

	private void destroyEffect()
	{
		// Puts the sphere back under the orb at its original local position before destroying, so
		// the orb is whole again.
		SphereObject.transform.parent = transform;
		SphereObject.transform.localPosition = m_sphereOriginalLocalPos;
		m_actor.Destroy(); 
	}

	public void CancelAndDestroy()
	{
		// Killing the tween and removing the event first stops their callbacks from running on the
		// destroyed orb.
		if(m_alphaTweenId != Tween.IID.Invalid)
		{
			TweenManager.Instance.Kill(ref m_alphaTweenId);
		}

		if(m_beginHideHandle.IsValid())
		{
			EventScheduler.Instance.RemoveEvent(ref m_beginHideHandle);
		}

		destroyEffect();	
	}
}
