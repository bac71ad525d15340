/*
 * Schedules one-shot callbacks after a delay, measured in game time or in real wall-clock time.
 * Each pooled event sits both in one of two lists sorted by fire time and in a dictionary keyed by
 * id; handles carry only the id and the scheduler and find the event through that dictionary.
 * LateUpdate walks each list from the earliest event and removes each due event before running its
 * callback. It stops at the first event that is not yet due. Awake must run before any other
 * member because it creates the lists, the dictionary and three of the pools.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using AssemblyCSharp;

//! EventScheduler
/// Schedules events to occur at user defined time points. Time can be game time or real time.
/// These events can persist after the death of the client that triggers them, and in the case
/// of destroyed client, results in a silent exit.
public class EventScheduler : MonoBehaviour
{
    /// <summary>
    /// Indexes into m_sortedEvents; each event lives in exactly one of the two lists, chosen by its
    /// RealTime flag.
    /// </summary>
    private const int SORTED_EVENTS_GAME_TIME = 0;
    private const int SORTED_EVENTS_REAL_TIME = 1;

    /// <summary>
    /// Only Invalid has a name; real ids come from incrementing m_nextEventId and are cast to uint
    /// as dictionary keys.
    /// </summary>
    public enum EventId
    {
        Invalid = 0,
    }

    public delegate void EventCallback(object param);

    // Object pools
    private HeapObjectPool<SafeLinkedList<ScheduledEvent>.Node> m_eventNodePool;
    private HeapObjectPool <SafeLinkedList<ScheduledEvent>.Enumerator> m_eventEnumeratorPool;
    private HeapObjectPool<SafeLinkedList<ScheduledEvent>.EnumeratorTracker> m_eventEnumeratorTrackerPool;

    private HeapObjectPool<ScheduledEvent> m_eventPool = new HeapObjectPool<ScheduledEvent>(4); 

    // Map of sorted events
    SafeLinkedList<ScheduledEvent>[] m_sortedEvents;

    // Message map by event id. This outlives clients, and may reference destroyed Actor.IIDs by design...
    Dictionary<uint, ScheduledEvent> m_eventsByEventId;

    /// <summary>
    /// Ids are pre-incremented from Invalid (0), so the first event gets 1 and Invalid is never
    /// issued by AddEvent.
    /// </summary>
    EventId m_nextEventId;

    /// <summary>
    /// The lookup goes only through the id dictionary, so a handle whose event has already fired or
    /// been removed gets null even though it still holds its id.
    /// </summary>
    public ScheduledEvent GetEvent(EventHandle handle)
    {
        ScheduledEvent scheduledEvent;
        if (m_eventsByEventId.TryGetValue((uint)handle.Id, out scheduledEvent))
        {
            return scheduledEvent;
        }
        return null;
    }

    public static EventScheduler Instance
    {
        get
        {
            return Director.Instance.EventScheduler;
        }
    }


    /// Event Monitoring
    public struct EventHandle
    {
        /// <summary>
        /// The default value has id Invalid and a null scheduler; ToString reports it as Invalid
        /// and IsValid rejects it.
        /// </summary>
        public static EventHandle Invalid;

        private EventId m_id;
        private EventScheduler m_scheduler;

        public EventHandle(EventId id, EventScheduler scheduler)
        {
            m_id = id;
            m_scheduler = scheduler;
        }

        public EventId Id { get { return m_id; } }
        public EventScheduler Scheduler { get { return m_scheduler; } }

        /// <summary>
        /// For a real-time event this compares against DateTime.Now, the same clock AddEvent used.
        /// The value goes negative once the fire time has passed but LateUpdate has not yet purged
        /// the event.
        /// </summary>
        public TimeSpan TimeRemaining
        {
            get
            {
                if (m_scheduler != null)
                {
                    var monitoredEvent = m_scheduler.GetEvent(this);
                    if (monitoredEvent != null)
                    {
                        if (monitoredEvent.IsRealTime())
                        {
                            return monitoredEvent.FireRealTime - DateTime.Now;
                        }

                        return monitoredEvent.FireGameTime - GameTime.Now;
                    }
                }

                return TimeSpan.Zero;
            }
        }

        public override string ToString()
        {
            if(m_scheduler == null)
            {
                return "Invalid";
            }

            var monitoredEvent = m_scheduler.GetEvent(this);
            if (monitoredEvent != null)
            {
                return monitoredEvent.ToString();
            }

            return String.Format("EventHandle.Id={0}", m_id);
        }

        /// <summary>
        /// Assigning to this resets only the copy it is called on; other copies of the handle keep
        /// the old id.
        /// </summary>
        public void Clear()
        {
            this = EventHandle.Invalid;
        }

        /// <summary>
        /// This goes through EventScheduler.Instance, not the stored scheduler. Passing ref this
        /// lets removeEvent reset the handle to Invalid, but an unknown id only logs an error and
        /// leaves the handle as it was.
        /// </summary>
        public void Cancel()
        {
            //! \note It is actually harmless to destory an EventHandle that is invalid.
            EventScheduler.Instance.RemoveEvent(ref this);
        }

        /// <summary>
        /// Skipping Invalid ids means a cleared handle cancels quietly instead of logging the
        /// not-found error.
        /// </summary>
        public void TryCancel()
        {
            if (m_id != EventId.Invalid)
            {
                Cancel();
            }
        }

        /// <summary>
        /// The id is checked first because the default handle has a null scheduler; after that,
        /// validity means the scheduler's dictionary still holds the id.
        /// </summary>
        public bool IsValid()
        {
            if (m_id == EventId.Invalid)
            {
                return false;
            }

            return m_scheduler.IsValid(this);
        }
    };

    /// Event tracking
    public class ScheduledEvent
    {
        [Flags]
        public enum Flag
        {
            None = 0,
            RealTime = 1 << 0,
        }

        public EventId Id;
        public Flag Flags;
        public GameTime FireGameTime;
        public DateTime FireRealTime;
        public Actor.IID ActorId;
        public EventCallback Callback;
        public object CallbackParam;
        /// <summary>
        /// This is the node returned by AddSorted, which removeEvent uses to unlink the event from
        /// its list.
        /// </summary>
        public SafeLinkedList<ScheduledEvent>.Node Node;

        /// Events
        public void SetFlag(Flag flag, bool value)
        {
            if (value)
            {
                Flags |= flag;
            }
            else
            {
                Flags &= ~flag;
            }
        }

        public bool TestFlag(Flag flag)
        {
            return (Flags & flag) != 0;
        }

        public bool IsRealTime()
        {
            return TestFlag(Flag.RealTime);
        }

        public override string ToString()
        {
            return String.Format("Id={0}, Flags=0x{1:X}, FireGameTime={2}, FireRealTime={3}, ActorId={4}, Callback={5}", Id, Flags, FireGameTime, FireRealTime, ActorId, Callback);
        }

        /// <summary>
        /// Every field is reset before the event goes back to the pool, so a reused instance
        /// carries no old callback, parameter, actor or node.
        /// </summary>
        public void Clear()
        {
            Id = EventId.Invalid;
            Flags = Flag.None;
            FireGameTime = GameTime.Zero;
            FireRealTime = DateTime.MinValue;
            ActorId = Actor.IID.Invalid;
            Callback = null;
            CallbackParam = null;
            Node = null;

        }
    }

    //! Call in Awake() only
    private void Awake()
    {
        m_eventNodePool = new HeapObjectPool<SafeLinkedList<ScheduledEvent>.Node>(4);
        m_eventEnumeratorPool = new HeapObjectPool<SafeLinkedList<ScheduledEvent>.Enumerator>(4);
        m_eventEnumeratorTrackerPool = new HeapObjectPool<SafeLinkedList<ScheduledEvent>.EnumeratorTracker>(4);

        m_sortedEvents = new SafeLinkedList<ScheduledEvent>[2];
        // Both sorted lists draw from the same node, enumerator and tracker pools.
        m_sortedEvents[SORTED_EVENTS_GAME_TIME] = new SafeLinkedList<ScheduledEvent>(m_eventNodePool, m_eventEnumeratorPool, m_eventEnumeratorTrackerPool);
        m_sortedEvents[SORTED_EVENTS_REAL_TIME] = new SafeLinkedList<ScheduledEvent>(m_eventNodePool, m_eventEnumeratorPool, m_eventEnumeratorTrackerPool);
        m_eventsByEventId = new Dictionary<uint, ScheduledEvent>(4);
    }

    /// Queries
    public bool IsValid(EventHandle handle)
    {
        return m_eventsByEventId.ContainsKey((uint)handle.Id);
    }

    /// Event management
    public EventHandle AddEvent(TimeSpan timeTillCallback, Actor source, EventCallback callback, object callbackParam = null, bool realTime = false)
    {
        // A zero delay is accepted and gives a fire time equal to the current clock.
        if (timeTillCallback < TimeSpan.Zero)
        {
            UnityEngine.Debug.LogError("Cannot add an event with a time in the past " + timeTillCallback);
            return EventHandle.Invalid;
        }

        if(callback == null)
        {
            UnityEngine.Debug.LogError("Callback is required to schedule event  ACTOR=" + source);
            return EventHandle.Invalid;
        }

        // Taken from the pool only after both checks pass; from here the event is added to one
        // sorted list and to the dictionary, and removeEvent undoes both.
        var scheduledEvent = m_eventPool.New();

        // Initialize the event
        scheduledEvent.Id = ++m_nextEventId;
        // With a null source the event is global, and LateUpdate runs its callback without
        // checking for any actor.
        scheduledEvent.ActorId = source != null ? source.Id : Actor.IID.Invalid;
        scheduledEvent.Callback = callback;
        scheduledEvent.CallbackParam = callbackParam;

        if (realTime)
        {
            scheduledEvent.FireRealTime = DateTime.Now + timeTillCallback;
            scheduledEvent.SetFlag(ScheduledEvent.Flag.RealTime, true);
            // EventSorter orders by fire time, then by ascending id, so events due at the same
            // moment keep the order they were added in.
            scheduledEvent.Node = m_sortedEvents[SORTED_EVENTS_REAL_TIME].AddSorted(scheduledEvent, EventSorter.Instance);
        }
        else
        {
            scheduledEvent.FireGameTime = GameTime.Now + timeTillCallback;
            scheduledEvent.Node = m_sortedEvents[SORTED_EVENTS_GAME_TIME].AddSorted(scheduledEvent, EventSorter.Instance);
        }

        m_eventsByEventId.Add((uint)scheduledEvent.Id, scheduledEvent);

        // The caller must keep this value to query or cancel the event later.
        return new EventScheduler.EventHandle(scheduledEvent.Id, this);
    }

    // For registration and instances were the callback may be lost
    public void RemoveEvent(ref EventHandle handle)
    {
        // Ids that are unknown, already fired or already removed are logged, and the handle is
        // left untouched.
        var event_ = GetEvent(handle);
        if (event_ == null)
        {
            UnityEngine.Debug.LogErrorFormat("Event handle {0} not found", handle);
            return;
        }

        removeEvent(event_, ref handle);
    }

    /// <summary>
    /// Node and Id are read before Clear wipes them. The order is: unlink from the list, drop from
    /// the dictionary, reset, return to the pool, then invalidate the caller's handle.
    /// </summary>
    void removeEvent(ScheduledEvent scheduledEvent, ref EventHandle handle)
    {
        /// Remove from timer list
        if (scheduledEvent.TestFlag(ScheduledEvent.Flag.RealTime))
        {
            // Remove from sorted event list
            if (!m_sortedEvents[SORTED_EVENTS_REAL_TIME].Remove(scheduledEvent.Node))
            {
                UnityEngine.Debug.LogError("Event data not found in real time sorted collection " + handle);
            }
        }
        else
        {
            // Remove from sorted event list
            if (!m_sortedEvents[SORTED_EVENTS_GAME_TIME].Remove(scheduledEvent.Node))
            {
                UnityEngine.Debug.LogError("Event data not found in game time sorted collection " + handle);
            }
        }

        /// Remove from global list
        m_eventsByEventId.Remove((uint)scheduledEvent.Id);

        // Return the scheduled event to the pool
        scheduledEvent.Clear();
        // After this the object may be handed out again by AddEvent, so callers must copy any
        // fields they still need before calling removeEvent.
        m_eventPool.Free(scheduledEvent);

        // Zero out the callers event handle so they know not to try and use it!
        handle.Clear();
    }

    public void Clear()
    {
        // A fresh enumerator is taken on every pass because removeEvent changes the dictionary,
        // which would invalidate an enumerator kept across removals. Each pass removes one event.
        while(m_eventsByEventId.Count > 0)
        {
            // Get first event
            var eventDataIter = m_eventsByEventId.GetEnumerator();
            eventDataIter.MoveNext();
            // This handle is local, so clearing it inside removeEvent affects nothing outside.
            var eventHandle = new EventHandle((EventId)eventDataIter.Current.Key, this);

            // Remove this event immediately
            removeEvent(eventDataIter.Current.Value, ref eventHandle);
        }
    }

    public void LateUpdate()
    {
        // Both clocks are read once, so every event in this pass is judged against the same
        // instants.
        GameTime gameTime = GameTime.Now;
        System.DateTime realTime = DateTime.Now;

        // If this is null, actor-bound callbacks run without any check that the actor exists.
        ActorManager actorManager = ActorManager.Instance;

        // Go through each list evaluating then purging expired events
        for(int i = 0; i < m_sortedEvents.Length; ++i)
        {
            // Index 0 comes first, so each frame handles game-time events before real-time ones.
            var sortedEvents = m_sortedEvents[i];

            // We can support 0 or more events expiring at the same time.... 
            foreach (var event_ in sortedEvents.Enumerate(EnumDirection.Forward))
            {
                bool fired = false;
                if (event_.IsRealTime())
                {
                    if (event_.FireRealTime <= realTime)
                    {
                        fired = true;
                    }
                }
                else
                {
                    if (event_.FireGameTime <= gameTime)
                    {
                        fired = true;
                    }
                }

                if (fired)
                {
                    // Save a backup of our callback and its param.
                    var callback = event_.Callback;
                    var callbackParam = event_.CallbackParam;
                    // These are copied before removeEvent because it clears the event and returns
                    // it to the pool, where a callback that schedules a new event could reuse it.
                    var actorId = event_.ActorId;
                    var handle = new EventHandle(event_.Id, this);

                    // Purge the callback from our list
                    removeEvent(event_, ref handle);

                    // Execute the callback if we are a global callback or we are still alive
                    if (actorId == Actor.IID.Invalid || actorManager == null || actorManager.GetActor(actorId) != null)
                    {
                        // The callback runs after removal, so it no longer sees its own event as
                        // registered. An actor-bound event whose actor GetActor no longer finds is
                        // dropped without running.
                        callback(callbackParam);
                    }
                }
                else
                {
                    // Because the list is sorted by fire time, the first event not yet due means
                    // none after it is due. With fire times 1, 2 and 5 at time 3, the first two
                    // fire and the loop stops at 5.
                    break;
                }
            }
        }
    }
};
