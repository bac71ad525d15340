// Stand-in for the Spine runtime's AnimationState: plays one animation per track, moving its time on with each Update and raising its events, completions and ends; it poses no skeleton.
using System.Collections.Generic;

namespace Spine
{
    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);
        public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);

        private List<TrackEntry> m_tracks = new List<TrackEntry>();

        public AnimationState(AnimationStateData data)
        {
            Data = data;
        }

        public AnimationStateData Data { get; private set; }

        /// <summary>The entry playing on the track, or null.</summary>
        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex < m_tracks.Count ? m_tracks[trackIndex] : null;
        }

        /// <summary>Plays the animation from its start on the track; the entry playing there ends.</summary>
        public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
        {
            TrackEntry entry = newTrackEntry(animation);
            entry.Set(animation, loop);
            while (m_tracks.Count <= trackIndex)
                m_tracks.Add(null);
            replace(trackIndex, entry);
            return entry;
        }

        public void ClearTrack(int trackIndex)
        {
            if (trackIndex < m_tracks.Count)
                replace(trackIndex, null);
        }

        /// <summary>
        /// Moves every track on by delta seconds times its entry's TimeScale. The events the time
        /// passes are raised in order, each pass's before its Complete. A handler may replace or
        /// clear the track; the entry then gets no more of this update.
        /// </summary>
        public void Update(float delta)
        {
            for (int i = 0; i < m_tracks.Count; i++)
            {
                TrackEntry entry = m_tracks[i];
                if (entry == null)
                    continue;
                entry.Time += delta * entry.TimeScale;
                List<Event> events = entry.Animation.Events;
                float duration = entry.Animation.Duration;
                while (m_tracks[i] == entry)
                {
                    float passStart = entry.m_passes * duration;
                    if (entry.m_nextEvent < events.Count && passStart + events[entry.m_nextEvent].Time <= entry.Time)
                    {
                        entry.OnEvent(events[entry.m_nextEvent++]);
                    }
                    else if (entry.Time >= passStart + duration && (entry.Loop ? duration > 0f : entry.m_passes == 0))
                    {
                        entry.m_passes++;
                        if (entry.Loop)
                            entry.m_nextEvent = 0;
                        entry.OnComplete();
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }

        protected virtual TrackEntry newTrackEntry(Animation animation)
        {
            return new TrackEntry();
        }

        /// <summary>The entry has ended and is no longer used.</summary>
        protected virtual void freeTrackEntry(TrackEntry entry)
        {
        }

        /// <summary>
        /// The new entry takes the track before the old one's End is raised, so a handler that sets
        /// or clears the track again is not undone.
        /// </summary>
        private void replace(int trackIndex, TrackEntry entry)
        {
            TrackEntry current = m_tracks[trackIndex];
            m_tracks[trackIndex] = entry;
            if (current != null)
            {
                current.OnEnd();
                freeTrackEntry(current);
            }
        }
    }
}
