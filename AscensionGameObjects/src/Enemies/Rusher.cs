/*
 * Drives a regular-tier enemy that first moves along Y until it passes the field's top bound, then
 * steps toward the player ship each update and turns to face it. In hard mode its detonation adds
 * a triple shot aimed at the player. World matrices are queued into a shared static list and drawn
 * as one instanced batch, which Draw then clears.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;

namespace Ascension.GameObjects.Enemies
{
    public class Rusher : EnemyObject
    {
        /// <summary>
        /// Each rusher has a tier of strenght which is static for each class
        /// This allows for easy balancing (ie this object is tougher than
        /// the Rusher object. Or a different way would be
        /// see the Tank object that has a tier of STRONG
        /// </summary>
        internal override Toughness Tier
        {
            get
            {
                return Toughness.REGULAR;
            }
        }

        internal static Model instancedRusherModel;
        private static List<Matrix> worlds = new List<Matrix>();
        private bool isIntroduced;

        public Rusher(EnemyParameters enemyParams)
            : base(enemyParams, GameObjectSettings.ObjectParameters[ObjectType.RUSHER])
        {
        }

        protected override void EasyMode(GameTime gameTime)
        {
            Process();
        }

        protected override void HardMode(GameTime gameTime)
        {
            Process();
        }
        private void Process()
        {
            // The update that crosses the bound only sets the flag; chasing starts on the next
            // update.
            if (!isIntroduced && location.Y < maxBoundings.Top)
            {
                isIntroduced = true;
                return;
            }
            if (!isIntroduced)
                location.Y += -speed.Y;
            else
                Chase();
        }

        private void Chase()
        {
            trajectory = Vector3.Subtract(GameObjectManager.PlayerShip.Location, location);
            trajectory.Normalize();

            // Vector3.Multiply with two vectors scales per component, so each axis of the unit
            // direction is scaled by the matching axis of speed.
            Vector3 toLocation = Vector3.Add(Vector3.Multiply(trajectory, speed), location);
            // The angle points from the player toward the rusher, and subtracting 90 degrees turns
            // the model: a player straight below gives atan2(positive, 0) = 90 degrees and a final
            // Z rotation of 0.
            orientation.Z = (float)Math.Atan2((location.Y - GameObjectManager.PlayerShip.Location.Y),
                                                (location.X - GameObjectManager.PlayerShip.Location.X));
            orientation.Z -= MathHelper.ToRadians(90);
            location = toLocation;
        }

        protected override void Detonate()
        {
            // Only hard mode adds the triple shot, and it is added before the base detonation
            // runs.
            if( GameObjectManager.isHardMode )
                BasicEnemyProjectile.AddTripleShot( this, BasicEnemyProjectile.GetAngleFacingPlayer(location) );
            base.Detonate();
        }

        internal static void HandleDrawableParameter(EnemyObject myobject)
        {
            // The matrix is copied into the list when it is queued, since Matrix is a struct.
            worlds.Add(myobject.World);
        }

        internal static void ResetDrawableParameters()
        {
            worlds.Clear();
        }

        public static void Draw(GameTime gameTime)
        {
            GameObjectManager.DrawInstancedModels(instancedRusherModel, worlds.ToArray());
            worlds.Clear();
        }
    }
}
