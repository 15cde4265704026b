/*
 * Turns game objects or world positions into on-screen particle explosions through one particle
 * system that is shared by every static helper here. Each explosion projects its 3D location into
 * viewport pixel coordinates using GameObjectManager's graphics device and camera. It then adds
 * particles sized at one hundredth of a radius. Sequences are queued, and Update releases them one
 * at a time after a delay. An ExplosionHandler must be constructed, and GameObjectManager's
 * graphicsDevice and camera set, before any explosion is created.
 */
using System;
using System.Collections.Generic;
using GameLibrary.Audio;
using GameLibrary.ExplosionSystem;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Ascension.GameObjects.Enemies;

namespace Ascension.GameObjects
{
    class ExplosionHandler
    {
        /// <summary>
        /// Milliseconds between queued explosions; the ticker must exceed it, so with 16 ms frames
        /// the next one fires on the tenth frame (160 &gt; 150).
        /// </summary>
        const int EXPLOSION_SEQUENCE_DELAY = 150; // increase to make explosion sequence less frequent
        /// <summary>
        /// Static and shared by all helpers; each new ExplosionHandler replaces it.
        /// </summary>
        static ExplosionParticleSystem handler;
        /// <summary>
        /// Accumulates elapsed milliseconds only while the queue is non-empty, and is zeroed
        /// whenever an explosion is released.
        /// </summary>
        int ticker = 0;

        /// <summary>
        /// First-in, first-out: Update always takes index 0.
        /// </summary>
        static List<ExplosionParameter> queuedExplosions = new List<ExplosionParameter>();
        static Random theRandom = new Random();

        internal ExplosionHandler(Game theGame, GraphicsDevice graphicsDevice)
        {
            handler = new ExplosionParticleSystem(theGame, 20, new SpriteBatch(graphicsDevice));
            handler.Initialize();
        }

        /// <summary>
        /// Explodes the object itself, then each of its satellites in list order if it provides
        /// any.
        /// </summary>
        internal static void CreateNewExplosion(GameObject objectToBlowUp)
        {
            NukeThis(objectToBlowUp);

            ISatelliteProvider theProvider = objectToBlowUp as ISatelliteProvider;
            if (theProvider != null)
            {
                for( int i = 0; i < theProvider.MySatellites.Count; i++ )
                {
                    Satellite theSatelliteToDetonate = theProvider.MySatellites[i];
                    NukeThis(theSatelliteToDetonate);
                }
            }
        }

        internal static void CreateNewExplosion(Vector3 location, float radius)
        {
            NukeThis(location, radius);
        }

        /// <summary>
        /// Queues explosions rather than creating them now. Each one lands at a random X and Y
        /// within radius of location, with Z forced to 0. Random.Next excludes its upper bound and
        /// the casts truncate, so location X 100 with radius 30 gives X from 70 to 129. A negative
        /// radius puts the lower bound above the upper, which Random.Next rejects with an
        /// exception.
        /// </summary>
        internal static void CreateExplosionSequence(Vector3 location, float radius, int totalExplosions)
        {
            for( int i = 0; i < totalExplosions; i++ )
            {
                int theX = theRandom.Next((int)(location.X - radius), (int)(location.X + radius));
                int theY = theRandom.Next((int)(location.Y - radius), (int)(location.Y + radius));


                Vector3 newLocation = new Vector3(theX, theY, 0f);
                ExplosionParameter theParam = new ExplosionParameter(newLocation, radius);
                queuedExplosions.Add(theParam);

            }
        }
        
        /// <summary>
        /// The only overload that plays the explosion sound; its size comes from the object's
        /// bounding sphere radius.
        /// </summary>
        private static void NukeThis(GameObject objectToBlowUp)
        {
            GameObjectManager.TheAudioEngine.PlaySFX(AudioEngine.SFX.EnemyExplosion, GameObjectManager.Settings.SFXVolume);
            // Projecting with an identity world matrix yields screen pixels in X and Y; the depth
            // in Z is discarded.
            Vector3 locationMod = GameObjectManager.graphicsDevice.Viewport.Project(objectToBlowUp.Location, GameObjectManager.camera.Projection, GameObjectManager.camera.View,
                Matrix.Identity);
            handler.AddParticles(new Vector2(locationMod.X, locationMod.Y), objectToBlowUp.BoundingSphere.Radius * 0.01f);
        }

        private static void NukeThis(Vector3 location, float radius)
        {
            Vector3 locationMod = GameObjectManager.graphicsDevice.Viewport.Project(location, GameObjectManager.camera.Projection, GameObjectManager.camera.View,
                Matrix.Identity);
            handler.AddParticles(new Vector2(locationMod.X, locationMod.Y), radius * 0.01f);
        }

        private static void NukeThis(ExplosionParameter explosionParams)
        {
            Vector3 locationMod = GameObjectManager.graphicsDevice.Viewport.Project(explosionParams.Location, GameObjectManager.camera.Projection, GameObjectManager.camera.View,
                Matrix.Identity);
            handler.AddParticles(new Vector2(locationMod.X, locationMod.Y), explosionParams.Radius * 0.01f);
        }

        /// <summary>
        /// Does nothing if no ExplosionHandler has been constructed yet. The queued explosions are
        /// not cleared here.
        /// </summary>
        public static void Reset()
        {
            if( handler != null )
            {
                handler.Reset();
            }
        }

        /// <summary>
        /// Releases at most one queued explosion per call, then always advances the particle
        /// system.
        /// </summary>
        internal void Update(GameTime gameTime)
        {
            if( queuedExplosions.Count > 0 )
            {
                ticker += gameTime.ElapsedGameTime.Milliseconds;

                if( ticker > EXPLOSION_SEQUENCE_DELAY )
                {
                    ticker = 0;
                    NukeThis(queuedExplosions[0]);
                    queuedExplosions.RemoveAt(0);
                }
            }

            handler.Update(gameTime);
        }

        internal void Draw(GameTime gameTime)
        {
            handler.Draw(gameTime);
        }
    }

    /// <summary>
    /// Location and radius of one queued sequence explosion, consumed by the ExplosionParameter
    /// overload of NukeThis.
    /// </summary>
    struct ExplosionParameter
    {
        public Vector3 Location { get; set; }
        public float Radius { get; set; }

        public ExplosionParameter(Vector3 location_, float radius_) : this()
        {
            Location = location_;
            Radius = radius_;
        }
    }
}
