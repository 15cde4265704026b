/*
 * A weak enemy that moves along Y by speed.Y on every update and fires a southward
 * BasicEnemyProjectile whenever its shot timer passes shotClock. Easy mode fills the timer at 75%
 * of the elapsed milliseconds, and hard mode fills it at the full rate. Each frame,
 * HandleDrawableParameter has to queue the riders before Draw runs. Draw turns that queue into
 * world matrices for one instanced draw and then empties it.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Ascension.GameObjects.Enemies
{
    public class Rider : EnemyObject
    {
        internal static Model instancedRiderModel;
        internal override Toughness Tier
        {
            get { return Toughness.WEAK; }
        }

        static List<Rider> theseRiders = new List<Rider>();
        const int shotClock = 1000;
        /// <summary>
        /// Starts halfway to shotClock, so the first shot comes sooner than later ones. With 16 ms
        /// updates in hard mode, 500 + 32 × 16 = 1012 fires on the 32nd update, and after that a
        /// shot comes every 63 updates counted from zero.
        /// </summary>
        int shotInterval = 500;

        public Rider(EnemyParameters theParams) :
            base(theParams, GameObjectSettings.ObjectParameters[ObjectType.RIDER])
        {
        }

        protected override void EasyMode(GameTime gameTime)
        {
            location.Y -= speed.Y;
            // The scaled value is truncated to an int, so a 16 ms update adds 12.
            shotInterval += (int)(gameTime.ElapsedGameTime.Milliseconds * 0.75) ;

            if (shotInterval > shotClock)
            {
                shotInterval = 0;
                BasicEnemyProjectile.AddNew(this, BasicEnemyProjectile.SOUTH);
            }
        }

        protected override void HardMode(GameTime gameTime)
        {
            location.Y -= speed.Y;
            shotInterval += (int)(gameTime.ElapsedGameTime.Milliseconds * 1.0);

            if (shotInterval > shotClock)
            {
                shotInterval = 0;
                BasicEnemyProjectile.AddNew(this, BasicEnemyProjectile.SOUTH);
            }
        }

        internal static void HandleDrawableParameter(EnemyObject myObject)
        {
            theseRiders.Add((Rider)myObject);
        }

        internal static void ResetDrawableParameters()
        {
            theseRiders.Clear();
        }

        public static Matrix[] FetchTransforms()
        {
            List<Matrix> theTransforms = new List<Matrix>();
            foreach (Rider ridersInAction in theseRiders)
            {
                theTransforms.Add(ridersInAction.World);
            }
            theseRiders.Clear();

            return theTransforms.ToArray();
        }

        public static void Draw(GameTime gameTime)
        {
            GameObjectManager.DrawInstancedModels(instancedRiderModel, FetchTransforms());
        }



    }
}
