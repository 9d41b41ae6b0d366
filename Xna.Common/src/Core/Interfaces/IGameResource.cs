namespace Xna.Common.Core.Interfaces
{
    /// <summary>
    /// A pooled item; its Id is the key of the pool it goes back to.
    /// </summary>
    public interface IGameResource
    {
        int Id { get; set; }
    }
}
