// Stand-in for the Spine runtime's TrackEntry: one play of an animation on a track of an AnimationState, with the handlers told of its events.
namespace Spine
{
    public class TrackEntry
    {
        internal int m_nextEvent;
        internal int m_passes;

        public Animation Animation { get; private set; }

        public bool Loop { get; private set; }

        /// <summary>Seconds played, counting every pass of a loop.</summary>
        public float Time;

        public float TimeScale = 1f;

        /// <summary>Raised when the entry leaves its track, replaced or cleared.</summary>
        public event AnimationState.TrackEntryDelegate End;

        /// <summary>Raised each time the animation plays through: each pass of a loop, once otherwise.</summary>
        public event AnimationState.TrackEntryDelegate Complete;

        /// <summary>Raised for each event of the animation as the time reaches it.</summary>
        public event AnimationState.TrackEntryEventDelegate Event;

        /// <summary>Readies the entry, new or reused, for a play from the start.</summary>
        internal void Set(Animation animation, bool loop)
        {
            Animation = animation;
            Loop = loop;
            Time = 0f;
            TimeScale = 1f;
            m_nextEvent = 0;
            m_passes = 0;
        }

        internal void OnEnd()
        {
            if (End != null)
                End(this);
        }

        internal void OnComplete()
        {
            if (Complete != null)
                Complete(this);
        }

        internal void OnEvent(Event e)
        {
            if (Event != null)
                Event(this, e);
        }
    }
}
