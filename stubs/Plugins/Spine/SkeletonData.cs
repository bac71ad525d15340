// Stand-in for the Spine runtime's SkeletonData: what an exported skeleton holds, here only its animations.
using System.Collections.Generic;

namespace Spine
{
    public class SkeletonData
    {
        public List<Animation> Animations = new List<Animation>();

        /// <summary>The animation of that name, or null.</summary>
        public Animation FindAnimation(string animationName)
        {
            foreach (Animation animation in Animations)
            {
                if (animation.Name == animationName)
                    return animation;
            }
            return null;
        }
    }
}
