using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;


namespace Xna.Common.Input
{
    /// <summary>
    /// MouseState doesn't have properties I need, so this class
    /// calculates deltas and determines momentary clicks.
    /// </summary>
    public class MouseStateWrapper
    {
        public int X;
        public int Y;
        public int LastX;
        public int LastY;
        private MouseState lastFrame;
        private MouseState thisFrame;

        public ButtonState LeftButton;

        public int NonScaledX;
        public int NonScaledY;

        /// <summary>
        /// Touch takes priority: the first touch sets the position and button, and the method
        /// returns before the mouse position and button are read.
        /// </summary>
        public void Update(TouchCollection touchCollection, MouseState ms, float scaleFactor)
        {
            lastFrame = thisFrame;
            thisFrame = ms;

            LastX = X;
            LastY = Y;

            foreach (var t in touchCollection)
            {


                NonScaledX = (int)t.Position.X;
                NonScaledY = (int)t.Position.Y;

                // X and Y are in scaled space, found by dividing the raw position by scaleFactor;
                // with 2.0, a raw 300 becomes 150. A scaleFactor of zero is not guarded.
                X = (int)(t.Position.X / scaleFactor);
                Y = (int)(t.Position.Y / scaleFactor);

                // Only the frame the touch begins counts as pressed, as with the mouse button.
                if (t.State == TouchLocationState.Pressed)
                {
                    LeftButton = ButtonState.Pressed;
                }
                else
                {
                    LeftButton = ButtonState.Released;
                }

                return;
            }

            NonScaledX = ms.X;
            NonScaledY = ms.Y;

            X = (int)(ms.X / scaleFactor);
            Y = (int)(ms.Y / scaleFactor);


            // Only reports Pressed on the frame the button goes down, which gives a single click
            // rather than a held state.
            LeftButton = thisFrame.LeftButton == ButtonState.Pressed &&
                         lastFrame.LeftButton == ButtonState.Released
                             ?
                         ButtonState.Pressed
                             :
                         ButtonState.Released;
        }

        /// <summary>
        /// Only nonzero while the mouse button is held across two frames, which gives a drag delta
        /// in scaled units. It reads mouse state, so touch drags do not produce it.
        /// </summary>
        public float DeltaX
        {
            get { 
                return thisFrame.LeftButton == ButtonState.Pressed &&
                       lastFrame.LeftButton == ButtonState.Pressed
                           ?
                    X - LastX
                           : 0f; }
        }

        public decimal DeltaY
        {
            get
            {
                return thisFrame.LeftButton == ButtonState.Pressed &&
                       lastFrame.LeftButton == ButtonState.Pressed
                           ? Y - LastY
                           : 0;
            }
        }

    }
}
