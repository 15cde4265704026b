/*
 * Defines an enemy that drifts down by speed.Y on every update in both difficulties. When its base
 * collision handling reports true, it fires back toward the player: a triple shot in hard mode and
 * a single shot otherwise. Drawing is batched: each glider's world matrix is collected into a
 * shared list, and the static Draw renders them all in one instanced call and then empties the
 * list.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Ascension.GameObjects.Enemies
{
    public class Glider : EnemyObject
    {
        const int shotClock = 1500;
        /// <summary>
        /// Shared by all gliders, so it holds one matrix for each glider registered since the last
        /// clear.
        /// </summary>
        static readonly List<Matrix> worlds = new List<Matrix>();
        const int MAX_EASY_SATELLITES = 1;
        const int MAX_HARD_SATELLITES = 2;

        /// <summary>
        /// Used by GameObjectManager to draw the instanced models along with the other objects of the same type
        /// </summary>
        internal static Model instancedGliderModel;

        internal override Toughness Tier
        {
            get { return Toughness.REGULAR; }
        }

        int shotInterval = 500;

        /// <summary>
        /// Constructor.  New-Ed by GameObjectManager
        /// </summary>
        /// <param name="theParams"></param>
        public Glider(EnemyParameters theParams) : base(theParams, GameObjectSettings.ObjectParameters[ObjectType.GLIDER]) { }

        protected override void EasyMode(GameTime gameTime)
        {
            Process(gameTime);
        }

        protected override void HardMode(GameTime gameTime)
        {
            Process(gameTime);
        }

        void Process(GameTime gameTime)
        {
            // The movement is per update rather than scaled by elapsed time, so frame rate affects
            // the speed of descent.
            location.Y -= speed.Y;
        }

        public override bool HandleCollision(GameObject collidingObject)
        {
            // The shot is fired only when the base handler returns true.
            bool returnValue = base.HandleCollision(collidingObject);
            if (returnValue)
            {
                if (GameObjectManager.isHardMode)
                {
                    BasicEnemyProjectile.AddTripleShot(this, BasicEnemyProjectile.GetAngleFacingPlayer(location));
                }
                else
                {
                    BasicEnemyProjectile.AddNew(this, BasicEnemyProjectile.GetAngleFacingPlayer(location));
                }
            }

            return returnValue;
        }

        internal static void HandleDrawableParameter(EnemyObject myobject)
        {
            worlds.Add(myobject.World);
        }

        internal static void ResetDrawableParameters()
        {
            worlds.Clear();
        }

        public static void Draw(GameTime gameTime)
        {
            // The list is cleared after drawing, so gliders must be registered again every frame
            // to appear.
            GameObjectManager.DrawInstancedModels(instancedGliderModel, worlds.ToArray());
            worlds.Clear();
        }
    }
}
