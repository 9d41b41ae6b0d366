/*
 * One particle: its position, its tint, and its movement in pixels per 100 ms.
 */
using Microsoft.Xna.Framework;

namespace Xna.Common.Core.Vfx
{
    public struct SimpleParticle
    {
        public Vector2 Position;
        public Color Color;
        public Vector2 Direction;
    }
}
