// Stand-in for the Spine runtime's SkeletonDataAsset (a ScriptableObject asset in the engine): it holds the skeleton data in place of the exported file.
using UnityEngine;

public class SkeletonDataAsset : Object
{
    public Spine.SkeletonData SkeletonData = new Spine.SkeletonData();

    public Spine.AnimationStateData GetAnimationStateData()
    {
        return new Spine.AnimationStateData(SkeletonData);
    }
}
