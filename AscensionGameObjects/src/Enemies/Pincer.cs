/*
 * Moves a weak enemy steadily along Y while its X follows a sine wave around its spawn X. The wave
 * is mirrored by the sign of that X, so pincers on opposite sides swing in opposite senses. Easy
 * mode fires one shot each time the distance from the centre line starts to shrink. Hard mode
 * modulates the wave with a slower sine and also fires a triple shot each time that distance
 * starts to grow. World matrices are queued through HandleDrawableParameter into a shared static
 * list, which Draw turns into one instanced draw and empties.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;

namespace Ascension.GameObjects.Enemies
{
    public class Pincer : EnemyObject
    {
        const float AMPLITUDE = 150;
        const double FREQUENCY = 0.03;
        const double CARRIER = 0.015;
        internal static Model instancedPincerModel;
        bool innerShotFired = true;
        /// <summary>
        /// Stays 1 when the spawn X is exactly 0.
        /// </summary>
        private readonly int swingDirection = 1;
        Vector3 baseSpeed;
        float offset;
        bool outerShotFired;
        float previousLocation;
        internal override Toughness Tier
        {
            get
            {
                return Toughness.WEAK;
            }
        }
        public Pincer(EnemyParameters enemyParams)
            : base(enemyParams, GameObjectSettings.ObjectParameters[ObjectType.PINCER])
        {
            baseSpeed = speed;
            // Vector3.Down is (0, -1, 0) and the product is per component, so X and Z become 0 and
            // Y is negated; baseSpeed keeps the original value.
            speed *= Vector3.Down;
            offset = location.X;
            if (offset != 0)
                swingDirection = Math.Sign(offset);
        }

        protected override void EasyMode(GameTime gameTime)
        {
            previousLocation = location.X;
            location.Y += speed.Y;
            // Example: when 0.03 * Y equals pi/2 the sine is 1, so X sits 150 units from offset,
            // on the side given by swingDirection.
            location.X = swingDirection *
                        (AMPLITUDE * (float)Math.Sin(FREQUENCY * location.Y))
                        + offset;
            CheckForAndFireOuterShot(previousLocation);
        }

        protected override void HardMode(GameTime gameTime)
        {
            previousLocation = location.X;
            location.Y += speed.Y;
            // The carrier sine has a period of about 419 units of Y, against about 209 for the
            // main wave, so the swing width rises and falls between 0 and 150.
            location.X = swingDirection *
                        (AMPLITUDE * (float)(Math.Sin(FREQUENCY * location.Y) * (float)Math.Sin(CARRIER * location.Y)))
                        + offset;
            CheckForAndFireOuterShot(previousLocation);
            CheckForAndFireInnerShot(previousLocation);
        }

        private void CheckForAndFireOuterShot(float previousLocation)
        {
            // Moving outward re-arms the shot, and equal distances change nothing.
            if (Math.Abs(previousLocation - offset) < Math.Abs(location.X - offset))
            {
                outerShotFired = false;
                return;
            }
            // The first Update that moves back toward offset after an outward run comes just past
            // the wave's peak, and the shot fires there once.
            if (!outerShotFired && Math.Abs(previousLocation - offset) > Math.Abs(location.X - offset))
            {
                BasicEnemyProjectile.AddNew(
                          this,
                          MathHelper.ToRadians(270)
                          );
                outerShotFired = true;
            }
        }

        private void CheckForAndFireInnerShot(float previousLocation)
        {
            // Mirror of the outer check: moving in re-arms, and the first outward move after
            // crossing the centre line fires the triple shot; since the flag starts set, no triple
            // shot fires until the pincer has first moved inward.
            if (Math.Abs(previousLocation - offset) > Math.Abs(location.X - offset))
            {
                innerShotFired = false;
                return;
            }
            if (!innerShotFired && Math.Abs(previousLocation - offset) < Math.Abs(location.X - offset))
            {
                BasicEnemyProjectile.AddTripleShot(
                          this,
                          MathHelper.ToRadians(270)
                          );
                innerShotFired = true;
            }
        }

        private void Spin()
        {
            if (Math.Abs(orientation.Z) > 360)
                orientation.Z = 0;
            orientation.Z += swingDirection * 0.05f;
        }

        public static Matrix[] FetchTransforms()
        {
            List<Matrix> worlds = new List<Matrix>();
            foreach (EnemyObject myPincer in thesePincers)
            {
                worlds.Add(myPincer.World);
            }
            // Clearing here means each queued pincer is drawn at most once per filling of the
            // queue.
            thesePincers.Clear();
            return worlds.ToArray();
        }
        static List<Pincer> thesePincers = new List<Pincer>();
        internal static void HandleDrawableParameter(EnemyObject myObject)
        {
            // The cast throws InvalidCastException for any enemy that is not a Pincer.
            thesePincers.Add((Pincer)myObject);
        }
        internal static void ResetDrawableParameters()
        {
            thesePincers.Clear();
        }

        internal static void Draw(GameTime gameTime)
        {
            GameObjectManager.DrawInstancedModels(instancedPincerModel, FetchTransforms());
        }
    }
}
