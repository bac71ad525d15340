/*
 * Spine skeleton component that can be paused and that supplies the pooling AnimationStateEx,
 * which reads the SpineController required on the same GameObject.
 */
using UnityEngine;

using Spine;

[RequireComponent(typeof (SpineController))]
public class SkeletonAnimationEx : SkeletonAnimation
{
	private SpineController m_spineController;
	public SpineController SpineController
	{
		get
		{
			if (m_spineController == null)
			{
				m_spineController = GetComponent<SpineController>();
			}
			return m_spineController;
		}
	}

	public bool Paused = false;
	public override void UpdateSkeleton (float deltaTime)
	{
		// While Paused the whole skeleton update is skipped, so no time accumulates.
		if (!Paused)
		{
			base.UpdateSkeleton (deltaTime);
		}
	}

	protected override Spine.AnimationState allocateAnimationState (AnimationStateData data)
	{
		return new AssemblyCSharp.AnimationStateEx (this, data);
	}
}
