/*
 * Event manager whose events come from a pool store instead of being built by callers. The
 * constructor creates one pool per system event Id, each filled through CreateEvent for that Id's
 * class. RaiseEvent takes an object from the pool, queues it and returns it, so the caller can set
 * its fields before the next Update. Update dispatches each queued event to the listeners for its
 * Id and then hands it back to the store, so listeners should not hold on to an event after
 * OnEvent returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xna.Common.Core.Events;
using Xna.Common.Core.Events.SystemEvents;
using Xna.Common.Core.Interfaces;

namespace Xna.Common.Core.Managers
{
    public class SequencedEventManager<T> : IEventManager<T>  where T : IEvent
    {
        private readonly List<T> m_ActiveEvents = new List<T>();
        private readonly Dictionary<int, List<IEventListener<T>>> m_EventMap = new Dictionary<int, List<IEventListener<T>>>();
        private readonly Queue<T> m_EventQueue = new Queue<T>();
        private readonly ResourcePoolStore<IEvent> m_EventPoolStore = new ResourcePoolStore<IEvent>();

        public SequencedEventManager()
        {
            // Initial sizes are 5 each for QuitGame and ChangeGameState and 10 for the other five
            // Ids. ResetGame is pooled under the RestartGame Id, which matches the Id it reports.
            m_EventPoolStore.AddResourcePool((int)SystemEventsEnum.QuitGame, CreateEvent<QuitGame>, 5);
            m_EventPoolStore.AddResourcePool((int)SystemEventsEnum.ChangeGameState, CreateEvent<ChangeGameState>, 5);
            m_EventPoolStore.AddResourcePool((int)SystemEventsEnum.ChangeGameObject, CreateEvent<ChangeGameObject>, 10);
            m_EventPoolStore.AddResourcePool((int)SystemEventsEnum.RestartGame, CreateEvent<ResetGame>, 10);
            m_EventPoolStore.AddResourcePool((int)SystemEventsEnum.PlaySFX, CreateEvent<PlaySFX>, 10);
            m_EventPoolStore.AddResourcePool((int)SystemEventsEnum.PlayMusic, CreateEvent<PlayMusic>, 10);
            m_EventPoolStore.AddResourcePool((int)SystemEventsEnum.PlayVFX, CreateEvent<PlayVFX>, 10);
        }

        /// <summary>
        /// Factory passed to each pool; the new() constraint lets it build any event class that has
        /// a parameterless constructor.
        /// </summary>
        private IEvent CreateEvent<K>() where K : IEvent, new()
        {
            return new K();
        }

        public List<T> ActiveEvents
        {
            get
            {
                return m_ActiveEvents;
            }
        }

        public ResourcePoolStore<IEvent> EventPoolStore
        {
            get
            {
                return m_EventPoolStore;
            }
        }

        public void Update(int deltaInMilliseconds)
        {
            // Repeats while listeners queue new events during dispatch, so those are also
            // delivered and returned to the pool within the same Update.
            while (m_EventQueue.Count > 0)
            {
                foreach (var _myEvent in m_EventQueue)
                {
                    m_ActiveEvents.Add(_myEvent);
                }

                m_EventQueue.Clear();

                foreach (var myEvent in ActiveEvents)
                {
                    if (m_EventMap.ContainsKey(myEvent.Id))
                    {
                        var myListeners = m_EventMap[myEvent.Id];
                        foreach (var eventListener in myListeners)
                        {
                            eventListener.OnEvent(myEvent);
                        }

                        
                    }

                    // Runs even when no listener is registered for the Id, so undelivered events
                    // still go back to their pool.
                    m_EventPoolStore.ReturnPoolItem(myEvent);
                }


                m_ActiveEvents.Clear();
            }
        }



        public T RaiseEvent(int eventId, bool increasePoolIfExhaused)
        {
            // When the store yields null, nothing is queued and the null is passed back to the
            // caller.
            var eventItem = m_EventPoolStore.RequestPoolItem(eventId, increasePoolIfExhaused);
            if (eventItem != null)
            {
                m_EventQueue.Enqueue((T)eventItem);
            }
            return (T)eventItem;
        }
        /// <summary>
        /// Works like RaiseEvent but casts the result to S, so a caller can write
        /// RaiseEvent&lt;ChangeGameState&gt;(id, false) and set DestinationGameState directly; S
        /// must match the class pooled under eventId, or the cast throws.
        /// </summary>
        public S RaiseEvent<S>(int eventId, bool increasePoolIfExhaused)
        {
            var eventItem = m_EventPoolStore.RequestPoolItem(eventId, increasePoolIfExhaused);
            if (eventItem != null)
            {
                m_EventQueue.Enqueue((T)eventItem);
            }
            return (S)eventItem;
        }
        public void RegisterListener(IEventListener<T> myListener, int eventId)
        {
            if (myListener == null) throw new ArgumentNullException("myListener");

            List<IEventListener<T>> myEventListeners;

            if (m_EventMap.ContainsKey(eventId))
            {
                myEventListeners = m_EventMap[eventId];
                if (myEventListeners.Contains(myListener))
                {
                    throw new Exception("EventListener already registered");
                }
            }

            if (m_EventMap.ContainsKey(eventId))
            {
                myEventListeners = m_EventMap[eventId];
                myEventListeners.Add(myListener);
            }
            else
            {
                myEventListeners = new List<IEventListener<T>> { myListener };
                m_EventMap.Add(eventId, myEventListeners);
            }
        }

        public void ClearEvents()
        {
            ActiveEvents.Clear();
        }

        public int NumberOfActiveEvents()
        {
            return m_ActiveEvents.Count;
        }

        public int NumberOfQueuedEvents()
        {
            return m_EventQueue.Count;
        }

        public void UnregisterAll(IEventListener<T> myListener)
        {
            // Removes the listener from every Id's list; emptied lists stay in the map.
            foreach (var eventId in m_EventMap.Keys)
            {
                var myEventListeners = m_EventMap[eventId];
                myEventListeners.Remove(myListener);
            }
        }

        /// <summary>
        /// Counts the Ids this listener is registered under; after
        /// RegisterListenerForAllGameSystemEvents on a fresh listener, it returns 7.
        /// </summary>
        public int NumberOfRegisteredEvents(IEventListener<T> myListener)
        {
            var totalCount = 0;
            foreach (var eventId in m_EventMap.Keys)
            {
                var myEventListeners = m_EventMap[eventId];
                if (myEventListeners.Contains(myListener))
                {
                    totalCount++;
                }

            }

            return totalCount;

        }

        /// <summary>
        /// Registers for the seven system Ids in turn; if the listener already holds one of them,
        /// that call throws and the Ids registered before it stay registered.
        /// </summary>
        public void RegisterListenerForAllGameSystemEvents(IEventListener<T> myListener)
        {
            RegisterListener(myListener, (int)SystemEventsEnum.QuitGame);
            RegisterListener(myListener, (int)SystemEventsEnum.ChangeGameState);
            RegisterListener(myListener, (int)SystemEventsEnum.ChangeGameObject);
            RegisterListener(myListener, (int)SystemEventsEnum.RestartGame);
            RegisterListener(myListener, (int)SystemEventsEnum.PlayMusic);
            RegisterListener(myListener, (int)SystemEventsEnum.PlaySFX);
            RegisterListener(myListener, (int)SystemEventsEnum.PlayVFX);
            
        }

        
    }
}
