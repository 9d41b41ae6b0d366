namespace Xna.Common.Core.Interfaces
{
    /// <summary>
    /// An event is delivered to the listeners registered for its Id.
    /// </summary>
    public interface IEvent
    {
        int Id { get; set; }
    }
}
