/*
 * Queues events and hands each one to the listeners registered for its Id when Update runs.
 * RaiseEvent only logs the Id and queues the event, so nothing reaches listeners until Update.
 * Update moves the queue into the active list, dispatches, clears, and repeats while listeners
 * have queued more. The pooled RaiseEvent overload is not supported here.
 */
using System;
using System.Collections.Generic;
using Xna.Common.Core.Interfaces;

namespace Xna.Common.Core.Managers
{
    public class EventManager<T> : IEventManager<T> where T : IEvent
    {
        private readonly List<T> m_ActiveEvents = new List<T>();
        /// <summary>
        /// Maps an event Id to its listeners in registration order; events whose Id has no entry
        /// are not delivered to anyone.
        /// </summary>
        private readonly Dictionary<int, List<IEventListener<T>>> m_EventMap = new Dictionary< int, List<IEventListener<T>>>();
        private readonly Queue<T> m_EventQueue = new Queue<T>();

        public List<T> ActiveEvents
        {
            get
            {
                return m_ActiveEvents;
            }
        }

        public void Update(int deltaInMilliseconds)
        {
            // Looping until the queue stays empty means that an event raised by a listener inside
            // OnEvent is delivered before Update returns.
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
                }

                m_ActiveEvents.Clear();
            }
        }

        public void RaiseEvent(T myEvent)
        {
            Console.WriteLine("Event Raised:{0}", myEvent.Id);
            m_EventQueue.Enqueue(myEvent);
        }

        public T RaiseEvent(int EventId, bool increasePoolIfExhaused)
        {
            throw new NotSupportedException();
        }

        public void RegisterListener(IEventListener<T> myListener, int eventId)
        {
            // A null listener throws ArgumentNullException, and registering the same listener
            // twice for one Id throws; the first listener for an Id creates that Id's list.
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
            // Clears only the active list, which Update already empties; queued events stay
            // queued.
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
    }
}
