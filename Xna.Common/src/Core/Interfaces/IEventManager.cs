/*
 * The contract shared by both event managers: events are raised by Id, the pool may be allowed to
 * grow, listeners register per Id, and active and queued events can be counted.
 */
using System.Collections.Generic;

namespace Xna.Common.Core.Interfaces
{
    /// <summary>
    /// What EventManager and SequencedEventManager share.
    /// </summary>
    public interface IEventManager<T> where T : IEvent
    {
        List<T> ActiveEvents { get; }
        void Update(int deltaInMilliseconds);
        T RaiseEvent(int eventId, bool increasePoolIfExhaused);
        void RegisterListener(IEventListener<T> myListener, int eventId);
        void ClearEvents();
        int NumberOfActiveEvents();
        int NumberOfQueuedEvents();
    }
}
