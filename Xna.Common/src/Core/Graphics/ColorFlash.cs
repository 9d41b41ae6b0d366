/*
 * Lays one colour over a rectangle of the screen and fades it out. StartReverseFade sets full
 * alpha and restarts the timer, Update lowers the alpha in step with the time left, and Draw skips
 * the rectangle once alpha reaches zero.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Xna.Common.Core.Graphics
{
    /// <summary>
    /// A rectangle of one colour laid over the screen. A reverse fade starts it at the full colour
    /// and fades it to clear over the total time.
    /// </summary>
    public class ColorFlash
    {
        private readonly Rectangle m_Destination;
        private readonly int m_TotalTime;
        private readonly Rectangle m_SourceRect;
        private readonly Texture2D m_Texture;
        private int m_TimeRemaining;
        private int m_Alpha;
        private Color m_Color;

        public ColorFlash(int x, int y, int width, int height, int totalTime, int alpha, Rectangle sourceRect, Texture2D texture)
        {
            m_Destination = new Rectangle(x, y, width, height);
            m_TotalTime = totalTime;
            m_Alpha = alpha;
            m_SourceRect = sourceRect;
            m_Texture = texture;
        }

        public void StartReverseFade(Color color)
        {
            m_Color = color;
            m_TimeRemaining = m_TotalTime;
            m_Alpha = 255;
        }

        public void Update(GameTime gameTime)
        {
            if (m_TimeRemaining <= 0) return;
            m_TimeRemaining -= (int)gameTime.ElapsedGameTime.TotalMilliseconds;
            if (m_TimeRemaining < 0) m_TimeRemaining = 0;
            // Alpha falls linearly with the time left. For a total of 500 ms with 200 ms left, it
            // is 255 * 200 / 500 = 102. Multiplying first keeps the integer division from
            // truncating to zero, and a total of zero never reaches this line because the guard
            // above returns first.
            m_Alpha = 255 * m_TimeRemaining / m_TotalTime;
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            if (m_Alpha <= 0) return;
            // Multiplying the Color by alpha/255 scales all four channels, which fades the tint
            // toward clear.
            spriteBatch.Draw(m_Texture, m_Destination, m_SourceRect, m_Color * (m_Alpha / 255f));
        }
    }
}
