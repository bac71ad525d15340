namespace AssemblyCSharp
{
	/// <summary>
	/// Hears the animation events of the animatables it registered with.
	/// </summary>
	public interface IAnimationListener
	{
		/// <summary>
		/// The animatable dropped this listener itself, so no unregister should follow.
		/// </summary>
		void AnimationListenerExternallyUnregistered(IAnimatable animatable);

		void AnimationListenerOnEvent(IAnimatable animatable, Anim.Id animId, Anim.Event animEvent);
	}
}
