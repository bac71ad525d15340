// Stand-in for the Spine runtime's Event: a named event keyed at a time of an animation.
namespace Spine
{
    public class Event
    {
        public Event(float time, EventData data)
        {
            Time = time;
            Data = data;
        }

        /// <summary>Seconds into the animation.</summary>
        public float Time { get; private set; }

        public EventData Data { get; private set; }
    }
}
