/*
 * A receiver of events of type T, called through OnEvent.
 */
namespace Xna.Common.Core.Interfaces
{
    public interface IEventListener<T>
    {
        void OnEvent(T myEvent);
    }
}
