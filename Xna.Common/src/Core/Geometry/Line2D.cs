/*
 * A coloured segment from StartPoint to EndPoint, with no behaviour of its own.
 */
using Microsoft.Xna.Framework;

namespace Xna.Common.Core.Geometry
{
    public class Line2D
    {
        public Vector2 StartPoint { get; set; }
        public Vector2 EndPoint { get; set; }
        public Color Color { get; set; }
    }
}
