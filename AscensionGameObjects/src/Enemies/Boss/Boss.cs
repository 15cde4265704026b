/*
 * Moves a boss core through a fixed lifecycle: it slides into place, becomes vulnerable, runs its
 * per-subclass behaviour until vitality reaches zero, then retreats and stops. Update switches the
 * phase, then rebuilds the world matrix and refreshes armour. Armour and beam support are optional
 * and are detected by testing whether the instance implements IArmourProvider or IBeamProvider.
 * HandleCollision applies damage both ways and awards points, and the static Draw picks the core
 * model from a vulnerability flag passed in.
 */
namespace Ascension.GameObjects.Enemies.Boss
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    public class Boss : EnemyObject
    {
        #region Declarations

        #region Constants

        protected const int INTRO_SPEED = 3;
        protected const int RETREAT_SPEED = 3;

        protected const int CORE_RADIUS = 40;
        private static Color VULNERABLE = Color.LawnGreen;
        private static Color INVULNERABLE = Color.Crimson;
        private static readonly Vector2 upperLeft = new Vector2(CORE_RADIUS, CORE_RADIUS);

        private const float ROTATION_RATE = 0.03f;

        #endregion Constants

        #region Enumerations

        public enum BaselineBehavior { INTRODUCING, SWITCHING, STANDARD, RETREATING, FINISHED }

        #endregion Enumerations
        #region Fields

        /// <summary>
        /// The constructor leaves this unset, so it starts at INTRODUCING, the enum's default
        /// value, unless a subclass changes it.
        /// </summary>
        internal BaselineBehavior baseLineBehavior;

        // PRIVATE
        private SpriteBatch spriteBatch;

        // PROTECTED
        protected static Model core;
        protected bool isVulnerable = true;

        // INTERNAL
        internal static Model coreInvulnerable;
        internal static Model coreInvulnerableAura;
        internal static Model coreVulnerable;
        internal static Model coreVulnerableAura;


        #endregion Fields

        #region Properties


        public bool IsVulnerable { get { return isVulnerable; } }
        public static int CoreRadius { get { return CORE_RADIUS; } }
        public static Model Core { get { return core; } set { core = value; } }

        public BaselineBehavior BaseLineBehavior { get { return baseLineBehavior; }
            set { baseLineBehavior = value; } }

        internal override Toughness Tier { get { return Toughness.BOSS; } }

        #endregion

        #endregion Declarations


        /// <summary>
        /// Base constructor bodies run before derived ones, so the armour and beam initializers
        /// called here run before any subclass constructor body. The boss starts invulnerable with
        /// 20 vitality, and colliding with it costs the player 3.
        /// </summary>
        public Boss(EnemyParameters bossParams) : base(
            bossParams, GameObjectSettings.ObjectParameters[ObjectType.BOSS])
        {
            boundingSphere = new BoundingSphere(location, CORE_RADIUS);

            isVulnerable = false;
            spriteBatch = new SpriteBatch(GameObjectManager.graphicsDevice);

            if (this is IArmourProvider)
            {
                ((IArmourProvider)this).InitializeArmourParameters();
            }

            if (this is IBeamProvider)
            {
                ((IBeamProvider)this).InitializeBeamComponents();
            }

            vitality = 20;
            totalVitality = 20;

            collisionDamage = 3;

        }


        /// <summary>
        /// Phases run in this order: INTRODUCING, then SWITCHING for one update, STANDARD,
        /// RETREATING, and finally FINISHED, which only keeps the model updated.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            switch (baseLineBehavior)
            {
                case BaselineBehavior.INTRODUCING:
                    baseLineBehavior = ProcessIntroduction(gameTime);
                    break;
                case BaselineBehavior.SWITCHING:
                    isVulnerable = true;
                    baseLineBehavior = BaselineBehavior.STANDARD;
                    break;

                case BaselineBehavior.STANDARD:

                    theBehavior(gameTime);
                    // The boss stays in STANDARD while vitality is positive. At zero or below, its
                    // armour is destroyed and it starts retreating.
                    if (vitality <= 0)
                    {
                        if (this is IArmourProvider)
                        {
                            ((IArmourProvider)this).DestroyArmour();
                        }
                        baseLineBehavior = BaselineBehavior.RETREATING;
                    }
                    break;

                case BaselineBehavior.RETREATING:
                    isVulnerable = false;
                    // While beams are still being disposed, the early return also skips the model
                    // and armour updates below, so the core neither spins nor moves until disposal
                    // completes.
                    if (this is IBeamProvider && !((IBeamProvider)this).BeamDisposalComplete(gameTime))
                    {
                        return;
                    }
                    baseLineBehavior = ProcessRetreat(gameTime);
                    break;
                case BaselineBehavior.FINISHED:
                    break;
                default:
                    break;
            }

            UpdateModelParameters(gameTime);

            if (this is IArmourProvider)
            {
                (this as IArmourProvider).UpdateArmourParameters(gameTime);
            }
           
          
        }

        /// <summary>
        /// Spins the core 0.03 radians about Z per update and keeps the bounding sphere on
        /// location. Rotation and scale come before translation so the core turns in place; in the
        /// reverse order it would swing around the origin.
        /// </summary>
        private void UpdateModelParameters(GameTime gameTime)
        {
            boundingSphere.Center = location;
            orientation.Z += ROTATION_RATE;
            yawPitchRoll = Matrix.CreateFromYawPitchRoll(orientation.Y, orientation.X, orientation.Z);
            position = Matrix.CreateTranslation(location);

            scaleFactor = 2f;
            scale = Matrix.CreateScale(scaleFactor);

            world = Matrix.Identity * yawPitchRoll * scale * position;
        }

        protected override void EasyMode(GameTime gameTime)
        {
            
        }

        protected override void HardMode(GameTime gameTime)
        {
           
        }

        

        /// <summary>
        /// Raises Y by 3 per update until it reaches AbsoluteScreenBoundings.Top, then reports
        /// FINISHED.
        /// </summary>
        private BaselineBehavior ProcessRetreat(GameTime gameTime)
        {
            if (location.Y < AbsoluteScreenBoundings.Top)
            {
                location.Y += RETREAT_SPEED;
                return BaselineBehavior.RETREATING;
            }
            return BaselineBehavior.FINISHED;
        }



        /// <summary>
        /// Lowers Y by 3 per update while Y is above 0. Starting at 7, Y goes to 4, 1 and −2, and
        /// the next call returns SWITCHING, so the boss can stop slightly below 0.
        /// </summary>
        private BaselineBehavior ProcessIntroduction(GameTime gameTime)
        {
            if (location.Y > 0)
            {
                location.Y -= INTRO_SPEED;
                return BaselineBehavior.INTRODUCING;
            }
            return BaselineBehavior.SWITCHING;
        }

        public override bool HandleCollision(GameObject collidingObject)
        {
            // A defeated boss, at zero vitality or below, no longer collides.
            if (vitality <= 0)
            {
                return false;
            }

            // If an active special weapon claims the hit, handling ends here, before the
            // bounding-sphere test and whatever the colliding object is.
            if (GameObjectManager.PlayerShip.SpecialActive 
                && GameObjectManager.PlayerShip.specialWeapon.HandleCollisionOnEnemy(this))
            {
                return true;
            }


            if (boundingSphere.Intersects(collidingObject.BoundingSphere))
            {
                bool isWorthPoints = false;
                if (collidingObject.TypeOfObject == ObjectType.PLAYER)
                {
                    // The player always takes the core's collision damage; the boss loses vitality
                    // only while vulnerable.
                    GameObjectManager.PlayerShip.ModifyVitality(-collisionDamage);
                    if (isVulnerable)
                    {
                        vitality -= GameObjectManager.PlayerShip.CollisionDamage;
                    }
                    
                }
                else if (collidingObject.TypeOfObject == ObjectType.BASICLASER)
                {
                    PlayerLaser theLaser = (PlayerLaser)collidingObject;
                    isWorthPoints = theLaser.IsWorthPoints;
                    if (isVulnerable)
                    {
                        vitality -= theLaser.CollisionDamage;
                    }
                    
                    // The laser is spent even when the boss is invulnerable, so shots are absorbed
                    // rather than passing through.
                    theLaser.IsBeingUsed = false;
                }

                // Points are requested on every intersection, but the worth-points flag can be
                // true only when it came from a laser.
                GameObjectManager.PlayerShip.AwardPoints(ShouldAwardPoints, isWorthPoints);

                // Any intersecting object counts as a collision, including types other than the
                // player and lasers.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Uses the flag and matrix passed in rather than an instance, so each caller supplies a
        /// boss's IsVulnerable and world.
        /// </summary>
        public static void Draw(GameTime gameTime, bool isVulnerable, Matrix world)
        {
            if (isVulnerable)
            {
                GameObjectManager.DrawUninstancedModel(world, Boss.coreVulnerable, true);
                
            }
            else
            {
                GameObjectManager.DrawUninstancedModel(world, Boss.coreInvulnerable, true);
            }
        }
        
    }
}
