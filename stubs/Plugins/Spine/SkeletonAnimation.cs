// Stand-in for the Spine runtime's SkeletonAnimation component: each frame it moves its AnimationState on by the frame's time; nothing is drawn.
using UnityEngine;

public class SkeletonAnimation : MonoBehaviour
{
    public SkeletonDataAsset skeletonDataAsset;

    /// <summary>Made on Awake when the component has its data asset.</summary>
    public Spine.AnimationState state;

    void Awake()
    {
        if (skeletonDataAsset != null)
        {
            state = allocateAnimationState(skeletonDataAsset.GetAnimationStateData());
        }
    }

    void Update()
    {
        UpdateSkeleton(Time.deltaTime);
    }

    public virtual void UpdateSkeleton(float deltaTime)
    {
        if (state != null)
        {
            state.Update(deltaTime);
        }
    }

    protected virtual Spine.AnimationState allocateAnimationState(Spine.AnimationStateData data)
    {
        return new Spine.AnimationState(data);
    }
}
