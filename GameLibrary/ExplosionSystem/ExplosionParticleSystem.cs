/*
 * Keeps a fixed pool of sprite particles. AddParticles claims free slots for a burst, Update ages,
 * moves and slows the live ones, and Draw renders them additively, fading them and growing them to
 * double size over their life. A slot is free once its Age has reached its Lifetime, and all three
 * methods share that one test, so no separate list of live particles is kept. LoadContent must run
 * before Draw. The caller's SpriteBatch must not be inside Begin when Draw runs.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameLibrary.ExplosionSystem
{
    /// <summary>
    /// Screen-space explosion particles. Each explosion throws a burst of sprites of the
    /// "explosion" texture outward from a point; they slow, grow and fade out. Room is kept for
    /// howManyEffects bursts at once; a burst that finds no free particles is dropped.
    /// </summary>
    public class ExplosionParticleSystem : DrawableGameComponent
    {
        const int PARTICLES_PER_EFFECT = 24;

        struct Particle
        {
            public Vector2 Position, Velocity;
            public float Scale, Rotation, Age, Lifetime;
        }

        Particle[] particles;
        Texture2D texture;
        SpriteBatch spriteBatch;
        Random random = new Random();

        public ExplosionParticleSystem(Game game, int howManyEffects, SpriteBatch spriteBatch)
            : base(game)
        {
            this.spriteBatch = spriteBatch;
            // Zeroed structs have Age equal to Lifetime, so every slot starts free; 4 effects give
            // 96 slots.
            particles = new Particle[howManyEffects * PARTICLES_PER_EFFECT];
        }

        protected override void LoadContent()
        {
            texture = Game.Content.Load<Texture2D>("explosion");
        }

        /// <summary>
        /// Starts a burst at a screen position; scale sizes the burst (1 for a radius of 100).
        /// </summary>
        public void AddParticles(Vector2 where, float scale)
        {
            int added = 0;
            // The scan stops at the end of the array, so with fewer than 24 free slots the burst
            // comes out smaller.
            for (int i = 0; i < particles.Length && added < PARTICLES_PER_EFFECT; i++)
            {
                if (particles[i].Age < particles[i].Lifetime) continue;
                float angle = (float)(random.NextDouble() * MathHelper.TwoPi);
                // With scale 1 this gives 75 to 300 units per second: 50 to 200, times 1.5.
                float speed = (float)(50 + random.NextDouble() * 150) * (0.5f + scale);
                particles[i].Position = where;
                particles[i].Velocity = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * speed;
                particles[i].Scale = (0.3f + scale) * (float)(0.5 + random.NextDouble());
                particles[i].Rotation = angle;
                particles[i].Age = 0;
                // Half a second to one second; Draw's fade runs across this whole time.
                particles[i].Lifetime = (float)(0.5 + random.NextDouble() * 0.5);
                added++;
            }
        }

        public void Reset()
        {
            for (int i = 0; i < particles.Length; i++)
                particles[i].Age = particles[i].Lifetime = 0;
        }

        public override void Update(GameTime gameTime)
        {
            float seconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
            for (int i = 0; i < particles.Length; i++)
            {
                if (particles[i].Age >= particles[i].Lifetime) continue;
                particles[i].Age += seconds;
                particles[i].Position += particles[i].Velocity * seconds;
                // The velocity is damped by 2·seconds per frame, so a 16 ms frame keeps 96.8% of
                // the speed. Math.Min keeps the factor from going negative on a frame of half a
                // second or more.
                particles[i].Velocity *= 1 - Math.Min(1, 2 * seconds);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            Vector2 origin = new Vector2(texture.Width / 2f, texture.Height / 2f);
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);
            foreach (Particle p in particles)
            {
                if (p.Age >= p.Lifetime) continue;
                // life runs from 0 to 1. At half life the sprite is half as bright and 1.5 times
                // its starting scale.
                float life = p.Age / p.Lifetime;
                spriteBatch.Draw(texture, p.Position, null, Color.White * (1 - life), p.Rotation, origin,
                    p.Scale * (1 + life), SpriteEffects.None, 0);
            }
            spriteBatch.End();
        }
    }
}
