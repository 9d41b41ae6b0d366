using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Xna.Common.Core.Geometry
{
    /// <summary>
    /// An outline of points around the origin, drawn at Position.
    /// </summary>
    public class Ellipse2D
    {
        public Vector2 Position { get; set; }
        public List<Vector2> Points { get; set; }
    }
}
