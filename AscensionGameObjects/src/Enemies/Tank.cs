/*
 * Drives a strong enemy that moves along Y and fires at the player each time a millisecond clock
 * passes one second, with two shots per volley in hard mode. It releases rushers when it
 * detonates. Its scale and collision radius are enlarged at construction, where its rusher count
 * and a Distance value for the shared rusher-release helper are also set. World matrices are
 * queued into a static list and drawn as one instanced batch, which Draw clears.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace Ascension.GameObjects.Enemies
{
    /// <summary>
    /// This is the Tank object.
    /// </summary>
    public class Tank : EnemyObject, IRusherProvider
    {
        internal override Toughness Tier
        {
            get
            {
                return Toughness.STRONG;
            }
        }

        private const int RUSHER_CAPACITY_HARD = 4, RUSHER_CAPACITY_EASY = 2, SHOT_DELAY = 1000;
        private readonly int rusherCapacity;
        internal static Model instancedTankModel;
        private readonly int distance;
        private float shotClock;
        private static List<Matrix> worlds = new List<Matrix>();

        public Tank(EnemyParameters theParams)
            : base(theParams, GameObjectSettings.ObjectParameters[ObjectType.TANK])
        {
            // The radius is multiplied by the whole new scale, not by 5: a scale of 1 and a radius
            // of 10 become 5 and 50.
            scaleFactor *= 5;
            boundingSphere.Radius *= scaleFactor;

            if (GameObjectManager.isHardMode)
                RusherCapacity = RUSHER_CAPACITY_HARD;
            else
                RusherCapacity = RUSHER_CAPACITY_EASY;

            // The cast comes before halving, so the division is on integers: a radius of 51.7
            // gives 51 / 2 = 25.
            Distance = (int)boundingSphere.Radius / 2;
        }

        protected override void EasyMode(GameTime gameTime)
        {
            location.Y -= speed.Y;
            shotClock += gameTime.ElapsedGameTime.Milliseconds;
            // Resetting to 0 drops any overshoot: with 16 ms frames the clock reads 1008 on the
            // 63rd frame and fires, and the extra 8 ms is lost.
            if (shotClock > SHOT_DELAY)
            {
                shotClock = 0;
                BasicEnemyProjectile.AddNew(
                    BasicEnemyProjectile.GetPointInObject(location, boundingSphere.Radius),
                    BasicEnemyProjectile.GetAngleFacingPlayer(location));
            }
        }

        protected override void HardMode(GameTime gameTime)
        {
            location.Y -= speed.Y;
            shotClock += gameTime.ElapsedGameTime.Milliseconds;
            if (shotClock > SHOT_DELAY)
            {
                shotClock = 0;
                // Each projectile gets its own GetPointInObject call for its start point.
                BasicEnemyProjectile.AddNew(
                    BasicEnemyProjectile.GetPointInObject(location, boundingSphere.Radius),
                    BasicEnemyProjectile.GetAngleFacingPlayer(location));
                BasicEnemyProjectile.AddNew(
                    BasicEnemyProjectile.GetPointInObject(location, boundingSphere.Radius),
                    BasicEnemyProjectile.GetAngleFacingPlayer(location));
            }
            // Once below the bottom bound the tank has escaped: it is dropped like any enemy that
            // leaves the field, with no detonation, rushers or points.
            if (location.Y < maxBoundings.Bottom)
                isBeingUsed = false;
        }

        internal static void HandleDrawableParameter(EnemyObject myobject)
        {
            worlds.Add(myobject.World);
        }

        internal static void ResetDrawableParameters()
        {
            worlds.Clear();
        }

        public static void Draw(GameTime gameTime )
        {
            GameObjectManager.DrawInstancedModels(instancedTankModel, worlds.ToArray());
            worlds.Clear();
        }

        protected override void Detonate()
        {
            // Rushers are released before the base detonation runs.
            ReleaseRushers();
            base.Detonate();
        }

        #region IRUSHERPROVIDER MEMBERS

        public int RusherCapacity
        {
            get;
            set;
        }

        public int Distance
        {
            get;
            set;
        }

        public void ReleaseRushers()
        {
            // Passes this tank to the shared helper as the provider, so its RusherCapacity and
            // Distance are available through the interface.
            IRusherProviderMethods.ReleaseRushers(this);
        }
	   #endregion

    }
}
