/*
 * Runs short-lived explosion effects drawn with one shared texture. SpawnExplosion takes an effect
 * from a fixed pool, places all its particles at the spawn point with random directions and
 * activates it. Update advances each effect and returns it to the pool once its time runs out, and
 * Draw renders the effects still active.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xna.Common.Core.Events;
using Shmup.Engine.Interfaces;


namespace Xna.Common.Core.Vfx
{
    public class SimpleParticleManager
    {
        private readonly Texture2D m_Texture2D;
        private readonly IRandomizer m_Randomizer;


        readonly ResourcePoolStore<SimpleParticleEffect> m_ResourcePool;
        readonly List<SimpleParticleEffect> m_ActiveEffects = new List<SimpleParticleEffect>();
        public SimpleParticleManager(Texture2D texture2D, IRandomizer randomizer )
        {
            m_Texture2D = texture2D;
            m_Randomizer = randomizer;
            m_ResourcePool = new ResourcePoolStore<SimpleParticleEffect>();
            // Key 0 is the only pool, and SpawnExplosion requests from it without growth, so a
            // 51st simultaneous explosion is skipped.
            m_ResourcePool.AddResourcePool(0, () => new SimpleParticleEffect(), 50);
        }

        public void Update(int dt)
        {
            for (var index = 0; index < m_ActiveEffects.Count; index++)
            {
                var particleEffect = m_ActiveEffects[index];
                particleEffect.Update(dt);
                if (particleEffect.TimeRemaining <= 0)
                {
                    m_ActiveEffects.Remove(particleEffect);
                    // Stepping the index back keeps the element that shifted into this slot from
                    // being skipped.
                    index--;
                    m_ResourcePool.ReturnPoolItem(particleEffect);
                }
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            for (int index = 0; index < m_ActiveEffects.Count; index++)
            {
                var particleEffect = m_ActiveEffects[index];
                particleEffect.Draw(spriteBatch, m_Texture2D);
            }
        }

        public void SpawnExplosion(float x, float y)
        {
            var p = m_ResourcePool.RequestPoolItem(0, false);
            if (p == null) return;
            p.TimeRemaining = 2000;
            for (int i = 0; i < p.Particles.Length; i++)
            {
                p.Particles[i].Position = new Vector2(x, y);
                p.Particles[i].Color = Color.White;
                // Subtracting 32 spreads the random values on both sides of zero, so particles
                // scatter in all directions.
                var randx = m_Randomizer.GetRandomNumber(1, 64) - 32;
                var randy = m_Randomizer.GetRandomNumber(1, 64) - 32;
                // A zero direction would leave the particle standing still, so one axis is nudged
                // to 1.
                if (randx == 0 && randy == 0)
                {
                    randx = 1;
                }
                p.Particles[i].Direction = new Vector2(randx, randy);
            }


            m_ActiveEffects.Add(p);
        }
    }
}
