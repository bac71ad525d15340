// Stand-in for the Spine runtime's Animation: a named animation with its duration and the events it raises; it moves no bones.
using System.Collections.Generic;

namespace Spine
{
    public class Animation
    {
        public Animation(string name, float duration)
        {
            Name = name;
            Duration = duration;
        }

        public string Name { get; private set; }

        /// <summary>Seconds.</summary>
        public float Duration { get; private set; }

        /// <summary>In time order.</summary>
        public List<Event> Events = new List<Event>();
    }
}
