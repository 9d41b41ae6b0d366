using Microsoft.Xna.Framework.Input;

namespace Xna.Common.Input
{
    /// <summary>
    /// Keeps the last frame's KeyboardState so a key press is reported once, on the frame the key
    /// goes down.
    /// </summary>
    public class KeyboardStateWrapper
    {
        private KeyboardState lastFrame;
        private KeyboardState thisFrame;

        public void Update(KeyboardState ks)
        {
            lastFrame = thisFrame;
            thisFrame = ks;
        }

        public bool JustPressed(Keys key)
        {
            return thisFrame.IsKeyDown(key) && lastFrame.IsKeyUp(key);
        }
    }
}
