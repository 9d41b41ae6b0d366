/*
 * An empty marker type; GameStateBase lists a screen's elements as these.
 */
namespace Xna.Common.UI.Interfaces
{
    public interface IUIElement
    {
    }
}
