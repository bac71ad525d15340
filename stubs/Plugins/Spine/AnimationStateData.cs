// Stand-in for the Spine runtime's AnimationStateData: the skeleton data an AnimationState plays from (no mixing between animations).
namespace Spine
{
    public class AnimationStateData
    {
        public AnimationStateData(SkeletonData skeletonData)
        {
            SkeletonData = skeletonData;
        }

        public SkeletonData SkeletonData { get; private set; }
    }
}
