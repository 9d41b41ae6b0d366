/*
 * Collects debug lines and ellipses during a frame and draws them with one stretched white pixel,
 * recycling their objects through two pools. AddLine and AddEllipse queue shapes only while
 * drawing is enabled. Initalize must run before Draw so the pixel texture exists. Each Draw
 * renders the queued shapes, shifted by an optional camera offset, and then returns every queued
 * item to its pool, so a shape lasts for exactly one Draw.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xna.Common.Core.Events;
using Xna.Common.Core.Geometry;

namespace Xna.Common.Core.Graphics
{
    public class DebugDraw
    {
        /// <summary>
        /// Checked when shapes are queued and drawn; turning it off does not stop Draw from
        /// returning items already queued.
        /// </summary>
        private bool m_IsEnabled;
        public bool IsEnabled
        {
            get { return m_IsEnabled; } set { m_IsEnabled = value; }
        }

        private Texture2D dummyTexture;
        private readonly ResourcePool<Line2D> m_Lines2D;
        private readonly ResourcePool<Ellipse2D> m_Ellipses;
        private readonly List<Line2D> m_ActiveLinesList = new List<Line2D>();
        private readonly List<Ellipse2D> m_ActiveEllipsesList = new List<Ellipse2D>();

        public DebugDraw()
        {
            m_Lines2D = new ResourcePool<Line2D>(() => new Line2D(),200);
            m_Ellipses = new ResourcePool<Ellipse2D>(() => new Ellipse2D(), 200);
        }

        public void Initalize(GraphicsDevice graphicsDevice)
        {
            // A 1x1 white texture, so the Color passed to SpriteBatch.Draw becomes the line's
            // colour unchanged.
            dummyTexture = new Texture2D(graphicsDevice, 1, 1);
            dummyTexture.SetData(new[] { Color.White });
            
        }

        /// <summary>
        /// Draws a segment by rotating the pixel to the segment's angle and scaling it to length by
        /// width, with the origin at point1. For (0,0) to (3,4): angle = atan2(4, 3) ≈ 0.93 rad and
        /// length = 5, so the pixel becomes a 5 by 1 bar turned about the start point.
        /// </summary>
        void DrawLine(SpriteBatch batch, Texture2D blank, float width, Color color, Vector2 point1, Vector2 point2)
        {
            var angle = (float)Math.Atan2(point2.Y - point1.Y, point2.X - point1.X);
            var length = Vector2.Distance(point1, point2);

            batch.Draw(blank, point1, null, color,
                       angle, Vector2.Zero, new Vector2(length, width),
                       SpriteEffects.None, 0);
        }

        public void AddLine(Line2D line, Color color)
        {
            if (!m_IsEnabled) return;
            // Passing false means the pool is not grown when exhausted; the field writes assume an
            // item is returned.
            var line2D = m_Lines2D.RequestPoolItem(false);
            line2D.StartPoint = line.StartPoint;
            line2D.EndPoint = line.EndPoint;
            line2D.Color = color;
            m_ActiveLinesList.Add(line2D);
        }

        public void AddLine(Vector2 startPoint, Vector2 endPoint, Color color)
        {
            if (!m_IsEnabled) return;
            var line2D = m_Lines2D.RequestPoolItem(false);
            line2D.StartPoint = startPoint;
            line2D.EndPoint = endPoint;
            line2D.Color = color;
            m_ActiveLinesList.Add(line2D);
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            if (IsEnabled)
            {
                DrawLines(spriteBatch, Vector2.Zero);
                DrawEllipses(spriteBatch, Vector2.Zero);
            }


            // Runs whether or not drawing is enabled, so the pools get their items back even if
            // IsEnabled was turned off after shapes were added.
            ReturnObjects();
        }

        public void Draw(SpriteBatch spriteBatch, Vector2 cameravector)
        {
            if (IsEnabled)
            {
                DrawLines(spriteBatch, cameravector);
                DrawEllipses(spriteBatch, cameravector);
            }


            ReturnObjects();
        }

        private void ReturnObjects()
        {
            foreach (var line in m_ActiveLinesList)
            {
                m_Lines2D.ReturnPoolItem(line);
            }

            foreach (var ellipse in m_ActiveEllipsesList)
            {
                m_Ellipses.ReturnPoolItem(ellipse);
            }

            m_ActiveLinesList.Clear();
            m_ActiveEllipsesList.Clear();
        }

        private void DrawLines(SpriteBatch spriteBatch, Vector2 cameravector)
        {
            foreach (var line in m_ActiveLinesList)
            {
                // The camera vector is added to both ends, shifting every line by the same offset;
                // the width is fixed at 1.
                DrawLine(spriteBatch, dummyTexture, 1f, line.Color, line.StartPoint + cameravector, line.EndPoint + cameravector);
            }
        }

        private void DrawEllipses(SpriteBatch spriteBatch, Vector2 cameravector)
        {
            foreach (var ellipse in m_ActiveEllipsesList)
            {
                var points = ellipse.Points;

                // Each segment joins point i-1 to point i, and a list with fewer than two points
                // draws nothing. Position is added here because the stored points are relative to
                // the ellipse's centre.
                for (int i = 1; i < points.Count; i++)
                {
                    var point1 = points[i - 1];
                    var point2 = points[i];

                    var length = Vector2.Distance(point1, point2);
                    var angle = (float)Math.Atan2(point2.Y - point1.Y, point2.X - point1.X);
                    spriteBatch.Draw(dummyTexture, ellipse.Position + point1 + cameravector, null, Color.Red,
                       angle, Vector2.Zero, new Vector2(length, 1.0f),
                       SpriteEffects.None, 0);
                }
            }
        }

        public void AddEllipse(float x, float y, float semimajor_axis, float semiminor_axis, float rotation, int sides)
        {
            if (!m_IsEnabled) return;
            var points = new List<Vector2>();
            const float max = MathHelper.Pi * 2;
            // Angles advance by 2π/sides. With sides = 4 the loop yields points at 0, π/2, π and
            // 3π/2, and the closing point below repeats angle 0, giving 5 points and 4 segments.
            var step = max / sides;
            const float theta = 0.0f;
            const float cX = 0f;
            const float cY = 0f;

            for (float i = theta; i < max; i += step)
            {
                points.Add(new Vector2((float)(cX + semimajor_axis * Math.Cos(i)),
                                       (float)(cY + semiminor_axis * Math.Sin(i))));
            }

            //need one more point
            points.Add(new Vector2((float)(cX + semimajor_axis * Math.Cos(theta)),
                                   (float)(cY + semiminor_axis * Math.Sin(theta))));


            //rotate matrix
            var rotationmatrix = Matrix.CreateRotationZ(rotation);
            // The rotation is about the origin, which works because the points are built around
            // (0,0) and are offset by Position only when drawn.
            for (int i = 0; i < points.Count; i++)
            {
                points[i] = Vector2.Transform(points[i], rotationmatrix);
            }

            // Unlike the line pool, the ellipse pool is asked to grow when it runs out.
            var ellipse2D = m_Ellipses.RequestPoolItem(true);
            ellipse2D.Position = new Vector2(x, y);
            ellipse2D.Points = points;
            m_ActiveEllipsesList.Add(ellipse2D);
        }

    }
}
