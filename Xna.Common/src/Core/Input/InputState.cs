using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Xna.Common.Input;

namespace Xna.Common.Core.Input
{
    /// <summary>
    /// The keyboard and mouse (or touch) as seen this frame, fed once per frame by the game.
    /// </summary>
    public class InputState
    {
        private readonly KeyboardStateWrapper m_KeyboardState = new KeyboardStateWrapper();
        private readonly MouseStateWrapper m_MouseState = new MouseStateWrapper();

        public KeyboardStateWrapper KeyboardState
        {
            get { return m_KeyboardState; }
        }

        public MouseStateWrapper MouseState
        {
            get { return m_MouseState; }
        }

        public void Update(TouchCollection touchCollection, MouseState mouseState, KeyboardState keyboardState, float scaleFactor)
        {
            m_MouseState.Update(touchCollection, mouseState, scaleFactor);
            m_KeyboardState.Update(keyboardState);
        }
    }
}
