using AssemblyCSharp;

/// <summary>
/// The actor's skeleton, when it is drawn by one: its SpineController plays the actor's animations.
/// </summary>
public partial class Actor
{
    /// <summary>
    /// An event of an animation on the actor's skeleton, for the actor and its listeners.
    /// </summary>
    public void OnSkeletonAnimationEvent(Anim.Id animId, Anim.Event animEvent)
    {
        raiseAnimationEvent(animId, animEvent);
    }
}
