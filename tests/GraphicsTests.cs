/*
 * Renders library drawing objects into an 8x8 render target and reads the pixels back to check
 * what was drawn. The constructor builds a game host, attaches a graphics device manager and runs
 * one frame so a graphics device exists, then makes a sprite batch and the target from it. Render
 * clears the target to white, runs a draw callback between Begin and End, switches back to the
 * back buffer and copies out all 64 pixels. Each test reads single pixels or scans for red.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xna.Common.Core.Graphics;
using Xunit;

namespace HeartBEATBoxV.Tests
{
    /// <summary>
    /// xUnit runs test classes that share a collection name one after another, never in parallel
    /// with each other.
    /// </summary>
    [Collection("Game")]
    public class GraphicsTests : IDisposable
    {
        private readonly Game m_Host = new Game();
        private readonly GraphicsDevice m_Device;
        private readonly SpriteBatch m_SpriteBatch;
        private readonly RenderTarget2D m_Target;

        public GraphicsTests()
        {
            // The manager is not kept: the game is given it so that the next line's RunOneFrame
            // can create GraphicsDevice, which is read only after that frame.
            new GraphicsDeviceManager(m_Host);
            m_Host.RunOneFrame();
            m_Device = m_Host.GraphicsDevice;
            m_SpriteBatch = new SpriteBatch(m_Device);
            // 8x8 gives the 64 pixels that Render allocates; the two sizes must change together.
            m_Target = new RenderTarget2D(m_Device, 8, 8);
        }

        public void Dispose()
        {
            m_Host.Dispose();
        }

        private Color[] Render(Action<SpriteBatch> draw)
        {
            m_Device.SetRenderTarget(m_Target);
            // The white clear is the background, so a pixel nothing covers reads 255 in every
            // channel.
            m_Device.Clear(Color.White);
            m_SpriteBatch.Begin();
            draw(m_SpriteBatch);
            m_SpriteBatch.End();
            m_Device.SetRenderTarget(null);
            var pixels = new Color[64];
            // Pixels come back row by row, so the pixel at column x and row y is at index y * 8 +
            // x.
            m_Target.GetData(pixels);
            return pixels;
        }

        [Fact]
        public void AReverseFadeStartsAtTheFullColourAndClearsOverItsTotalTime()
        {
            var white = new Texture2D(m_Device, 1, 1);
            white.SetData(new[] { Color.White });
            var flash = new ColorFlash(0, 0, 8, 8, 1000, 0, new Rectangle(0, 0, 1, 1), white);
            // Reads the red channel of the top-left pixel after drawing the flash over the white
            // background.
            Func<byte> shade = () => Render(flash.Draw)[0].R;

            Assert.Equal(255, shade());
            flash.StartReverseFade(Color.Black);
            // Right after a reverse fade to black starts, the full colour shows and red reads 0.
            Assert.Equal(0, shade());
            flash.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(500)));
            // After 500 of 1000 ms the fade is about half done, near 127; the range allows for
            // rounding.
            Assert.InRange(shade(), 120, 135);
            flash.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(500)));
            // With 1000 ms passed the fade has cleared and the white background shows again.
            Assert.Equal(255, shade());
        }

        [Fact]
        public void DebugDrawQueuesOnlyWhenEnabledAndReturnsItsItemsOnEachDraw()
        {
            var debugDraw = new DebugDraw();
            debugDraw.Initalize(m_Device);
            Func<Color[], bool> anyRed = pixels => pixels.Any(p => p.R > 200 && p.G < 50);

            // While disabled, even 300 queued lines must draw nothing.
            for (int i = 0; i < 300; i++) debugDraw.AddLine(new Vector2(0, 2), new Vector2(8, 2), Color.Red);
            Assert.False(anyRed(Render(debugDraw.Draw)));

            debugDraw.IsEnabled = true;
            for (int frame = 0; frame < 2; frame++)
            {
                // Each frame takes every line of the pool; only lines given back let the next one.
                for (int i = 0; i < 200; i++) debugDraw.AddLine(new Vector2(0, 2), new Vector2(8, 2), Color.Red);
                var pixels = Render(debugDraw.Draw);
                // Index 2 * 8 + 4 is column 4 of row 2, which the line from (0, 2) to (8, 2)
                // crosses.
                Assert.Equal(Color.Red, pixels[2 * 8 + 4]);
            }

            // No colour is passed here, yet the check expects red pixels.
            debugDraw.AddEllipse(4, 4, 3, 2, 0.5f, 12);
            Assert.True(anyRed(Render(debugDraw.Draw)));
        }
    }
}
