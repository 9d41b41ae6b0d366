using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xna.Common.Core.Interfaces;

namespace Xna.Common.Core.Vfx
{
    /// <summary>
    /// One explosion: particles that move along their Direction (pixels per 100 ms) until
    /// TimeRemaining has run out. Its pool is the one under key 0.
    /// </summary>
    public class SimpleParticleEffect : IGameResource
    {
        private readonly SimpleParticle[] m_Particles = new SimpleParticle[32];

        public int Id { get; set; }
        public int TimeRemaining { get; set; }

        public SimpleParticle[] Particles
        {
            get { return m_Particles; }
        }

        public void Update(int dt)
        {
            TimeRemaining -= dt;
            for (int i = 0; i < m_Particles.Length; i++)
            {
                m_Particles[i].Position += m_Particles[i].Direction * (dt / 100f);
            }
        }

        public void Draw(SpriteBatch spriteBatch, Texture2D texture)
        {
            for (int i = 0; i < m_Particles.Length; i++)
            {
                spriteBatch.Draw(texture, m_Particles[i].Position, m_Particles[i].Color);
            }
        }
    }
}
