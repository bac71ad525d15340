using System.Collections.Generic;
using UnityEngine;

//! EventSorter
//! \note Singleton
namespace AssemblyCSharp
{
    /// <summary>
    /// The clock is chosen from a alone, so a and b must both be real-time or both game-time. Each
    /// sorted list holds only one kind.
    /// </summary>
    public class EventSorter : IComparer<EventScheduler.ScheduledEvent>
    {
        public static EventSorter Instance = new EventSorter();

        // Assumes both messages are valid....
        public int Compare(EventScheduler.ScheduledEvent a, EventScheduler.ScheduledEvent b)
        {
            int retVal = 0;

            // Sort each message by time
            if (a.IsRealTime())
            {
                retVal = a.FireRealTime.CompareTo(b.FireRealTime);
            }
            else
            {
                retVal = a.FireGameTime.CompareTo(b.FireGameTime);
            }

            // As tiebreaker, sort by id in ascending numeric order
            if (retVal == 0)
            {
                // Ties on time fall back to id, so events due together fire in the order they were
                // added, and distinct events never compare equal.
                retVal = a.Id.CompareTo(b.Id);
            }

            return retVal;
        }
    }
}
