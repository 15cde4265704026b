using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GameLibrary.Rumble;
using Ascension.GameObjects.Enemies;
using static GameLibrary.Rumble.RumbleHandler;

namespace Ascension.GameObjects
{
    public abstract class EnemyObject : GameObject
    {
        // Structure for enemy parameters
        public struct EnemyParameters
        {
            // Enemy parameters - Initial Spawn X-Position
            private float initialX;

            // This controls what enemy type we will be putting
            // on the title safe area.
            private ObjectType enemyType;

            public ObjectType EnemyType
            {
                get => enemyType;
                set => enemyType = value;
            }

            public float XPos
            {
                get => initialX;
                set => initialX = value;
            }

            public EnemyParameters(float initX ,  ObjectType theEnemy)
            {
                this.initialX = initX;
                this.enemyType = theEnemy;
            }
        }

        /// <summary>
        /// The shield flash length in milliseconds.
        /// </summary>
        private const int MAX_SHIELD_TIME = 250;

        // These delegates collect methods that can be called when the object in
        // question needs to run its behavior.
        protected readonly Behavior theBehavior;
        protected readonly SatelliteBehavior theSatelliteBehavior;

        // Shield States
        protected bool shieldIsActive;
        private Rectangle shieldBoundaries;
        private int shieldDelay;

        // This shield encapsulates active shield info
        private ShieldParameters shield = new ShieldParameters();

        /* Toughness is assigned for point awarding and determines default vitality,
         * and adds additional points to value based on harder adversaries.
         */
        internal abstract Toughness Tier { get; }

        /* Strategy patterns for an enemy to execute. */
        protected abstract void EasyMode(GameTime gameTime);
        protected abstract void HardMode(GameTime gameTime);

        /* Additional properties for later expansion */
        public virtual bool ShouldAwardPoints { get => true; }

        /* Constructor. Used for creating a new enemy object with the appropriate type
         * enemy parameters, and object. */
        public EnemyObject(
            EnemyParameters thisEnemy, ObjectInfo info) : base (info)
        {
            // Enemies spawn one diameter above the top of the extended bounds, which is still
            // inside the extra strip used by IsWithinExtendedBoundaries.
            this.location = new Vector3(
                thisEnemy.XPos, 
                GameObject.MaxBoundings.Top + (boundingSphere.Radius * 2), 
                0);
            boundingSphere.Center = location;

            #region // Assign this enemy's behavior for AI
            // The difficulty is read once here; changing the mode later does not affect enemies
            // that already exist.
            if (GameObjectManager.IsHardMode)
                this.theBehavior = HardMode;
            else if (!GameObjectManager.IsHardMode)
                this.theBehavior = EasyMode;
            #endregion
            #region // Assign this enemy's behavior regarding their
            // own satellites (if they have them)
            ISatelliteProvider satelliteController = this as ISatelliteProvider;
            // A no-op is assigned first so Update can always invoke the delegate, even for enemies
            // without satellites.
            this.theSatelliteBehavior = Pass;

            if (satelliteController != null)
            {
                satelliteController.InitializeSatelliteParameters();
                this.theSatelliteBehavior = satelliteController.UpdateSatellites;
            }
            #endregion
        }

        public bool ShieldIsActive { get => shieldIsActive; }
        public ShieldParameters Shield { get => shield; }

        /* Prototypal implementation of update and behavior state manangement
         * Responsible for the default behavior handlers as well as score adjustment
         * and destruction state transitions.
         */
        public override void Update(GameTime gameTime)
        {
            // This is set before the vitality check so an enemy that leaves the area is marked
            // unused, while the destroy branch below overrides it.
            isBeingUsed = GameObject.IsWithinExtendedBoundaries(this);

            /* Destroy the object */
            if (Vitality <= 0)
            {
                // The explosion, satellite removal and score award all happen in the same frame
                // the enemy is marked unused; the method returns before any behaviour runs.
                Detonate();
                // Enemy is no longer needed once we have obliterated it.
                isBeingUsed = false;

                /* In this case we need to make sure we remove the satellties,
                 * because in destroying the parent object, we do not update
                 * the child objects. 
                 */
                if (this is ISatelliteProvider)
                    ((ISatelliteProvider)this).DestroyAllSatellites();

                GameObjectManager.PlayerShip.AwardScore(Tier);
                return;
            }

            if (shieldIsActive)
            {
                // Time accumulates in milliseconds; once it passes 250 the shield drops and the
                // frame's behaviour is skipped.
                shieldDelay += gameTime.ElapsedGameTime.Milliseconds;

                if (shieldDelay > MAX_SHIELD_TIME)
                {
                    shieldIsActive = false;
                    shieldDelay = 0;
                    return;
                }
                else
                {
                    // Alpha rises with time, for example 125 ms gives 0.5 and an alpha of 127 when
                    // truncated.
                    float theRatio = (float)shieldDelay / (float)MAX_SHIELD_TIME;

                    float theAlpha = theRatio * 255f;
                    byte theFinalAlpha = (byte)theAlpha;

                    Viewport theViewPort = GameObjectManager.graphicsDevice.Viewport;

                    Vector3 portSpace = theViewPort.Project(
                        location,
                        GameObjectManager.camera.Projection,
                        GameObjectManager.camera.View,
                        Matrix.Identity);

                    // This is a screen-space square centred on the projected point, with the world
                    // radius used as a pixel size.
                    Rectangle theTarget = new Rectangle(
                        (int)(portSpace.X - boundingSphere.Radius),
                        (int)(portSpace.Y - boundingSphere.Radius),
                        (int)(boundingSphere.Radius * 2),
                        (int)(boundingSphere.Radius * 2));

                    shield = new ShieldParameters(theTarget, theFinalAlpha);
                }
            }
            /* Default or AI behavior */
            theBehavior.Invoke(gameTime);
            theSatelliteBehavior.Invoke(gameTime);

            /* Invoke base method, handle world transformations and remaining
             * bounding sphere info */
            base.Update(gameTime);
        }

        /* Collision Behavior - Can be overridden by derived objects for further
         * customization
         */
        public override bool HandleCollision(GameObject collidingObject)
        {
            ObjectType collidingObjectType = collidingObject.TypeOfObject;
            // Damage applies only on sphere overlap; a true return for other object types still
            // signals a collision, with no damage.
            if (boundingSphere.Intersects(collidingObject.BoundingSphere))
            {
                /* Reduce the enemy's vitality by the colliding object's info */
                if (collidingObjectType == ObjectType.PLAYER)
                {
                    GameObjectManager.PlayerShip.ModifyVitality(-this.collisionDamage);
                    // Both sides lose vitality: the player takes this enemy's damage and the enemy
                    // takes the player's.
                    this.vitality -= GameObjectManager.PlayerShip.CollisionDamage;
                }
                else if (collidingObjectType == ObjectType.BASICLASER)
                {
                    // Create shield too...
                    PlayerLaser laser = (PlayerLaser)collidingObject;
                    this.shieldIsActive = true;
                    // Each laser hit restarts the shield flash timer.
                    this.shieldDelay = 0;
                    this.vitality -= laser.CollisionDamage;

                    // The laser is used up on its first hit.
                    laser.IsBeingUsed = false;
                }

                return true;
            }
            return false;
        }

        // Default satellite behavior for enemies without satellites.
        private void Pass(GameTime gameTime)
        {
        }

        /* Convenience methods for setting up many instanced games objects for display */
        protected static Matrix[] FetchTransforms(List<EnemyObject> theObjects)
        {
            // The array index matches the list order.
            Matrix[] theTransforms = new Matrix[theObjects.Count];
            for(int i = 0; i < theObjects.Count; i++)
            {
                theTransforms[i] = theObjects[i].world;
            }
            return theTransforms;
        }

        protected delegate void Behavior(GameTime gameTime);
        protected delegate void SatelliteBehavior(GameTime gameTime);

        // Difficulty levels for point awarding.
        public enum Toughness
        {
            WEAK,
            REGULAR,
            STRONG,
            BOSS,
            SPECIAL
        }

        public struct ShieldParameters
        {
            private Rectangle shieldRenderTarget;
            private byte shieldTransparency;

            public Rectangle ShieldRenderTarget { get => shieldRenderTarget; }
            public byte ShieldTransparency { get => shieldTransparency; }

            public ShieldParameters(Rectangle target, byte transparency)
            {
                this.shieldRenderTarget = target;
                this.shieldTransparency = transparency;
            }
        }
    }
}
