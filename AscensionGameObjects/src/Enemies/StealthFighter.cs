/*
 * A regular enemy driven by its own state machine: it travels to a random point in the title-safe
 * area, aims for a second, fires one shot at the player and then picks a new point. When its
 * redirects run out it drifts off along Y. In hard mode it is invisible while travelling, so the
 * processDrawable handler leaves it out of the draw queue, and touching the player while invisible
 * zeroes its vitality. Every constructor reassigns the static delegate from the current hard-mode
 * flag. The static list has to be filled through HandleDrawableParameter before Draw drains it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Ascension.GameObjects.Enemies
{
    public class StealthFighter : EnemyObject
    {
        internal delegate void ProcessDrawable(EnemyObject theObject);
        /// <summary>
        /// This delegate is static, so one easy or hard handler is shared by every stealth fighter,
        /// and the most recently constructed fighter decides which one.
        /// </summary>
        internal static ProcessDrawable processDrawable;
        internal static Model instancedStealthFighterModel;
        internal override Toughness Tier
        {
            get { return Toughness.REGULAR; }
        }
        static List<StealthFighter> theseStealthFighters = new List<StealthFighter>();
        static int minimumKillDistance = 5;
        static Random theRandom = new Random();
        /// <summary>
        /// Starts true, so until the first mode update runs, even an easy-mode fighter takes the
        /// invisible-contact path in HandleCollision.
        /// </summary>
        bool isInvisible = true;

        /// <summary>
        /// Each state takes its own update. FIRING spawns its projectile in exactly one update
        /// before switching to SEEKING, and SEEKING picks the next point in the update after that.
        /// </summary>
        enum StealthFighterStatus { TRAVELLING, AIMING, FIRING, SEEKING, GONE }
        StealthFighterStatus status;
        Vector3 destination;
        Vector3 currentSpeed;
        int aimTimer;
        const int AIM_TIME = 1000;
        /// <summary>
        /// Because the check is currentRedirects &gt; MAX_REDIRECTS, the fighter fires four shots:
        /// one at the constructor's destination and one after each of three redirects. The fourth
        /// SEEKING pass sends it to GONE.
        /// </summary>
        const int MAX_REDIRECTS = 3;
        int currentRedirects;

        public StealthFighter(EnemyParameters enemyParams) :
            base(enemyParams, GameObjectSettings.ObjectParameters[ObjectType.STEALTH_FIGHTER])
        {
            if (GameObjectManager.isHardMode)
                processDrawable = HardHandleDrawableParameter;
            else
                processDrawable = EasyHandleDrawableParameter;
            // Picks the first destination and velocity, so the fighter is already heading
            // somewhere on its first TRAVELLING update.
            AdjustMe();
        }

        protected override void EasyMode(GameTime gameTime)
        {
            // Easy mode never hides the fighter, so after this line HandleCollision falls through
            // to the base collision handling only.
            isInvisible = false;
            switch (status)
            {
                default:
                    break;
                case StealthFighterStatus.TRAVELLING:
                    {
                        location = Vector3.Add(location, currentSpeed);
                        // Arrival is tested on each axis separately: both X and Y must be within 5
                        // units of the destination. Until a step lands there, the fighter keeps
                        // adding currentSpeed.
                        if (MathHelper.Distance(location.X, destination.X) < minimumKillDistance &&
                            MathHelper.Distance(location.Y, destination.Y) < minimumKillDistance)
                            status = StealthFighterStatus.AIMING;
                        break;
                    }
                case StealthFighterStatus.AIMING:
                    {
                        // Whole elapsed milliseconds are added here. The switch to FIRING happens
                        // on the first update where the total exceeds 1000, for example the 63rd
                        // 16 ms update (1008).
                        aimTimer += gameTime.ElapsedGameTime.Milliseconds;
                        if (aimTimer > AIM_TIME)
                        {
                            status = StealthFighterStatus.FIRING;
                            aimTimer = 0;
                        }
                        break;
                    }
                case StealthFighterStatus.FIRING:
                    {
                        BasicEnemyProjectile.AddNew(this, BasicEnemyProjectile.GetAngleFacingPlayer(location));
                        status = StealthFighterStatus.SEEKING;
                        break;
                    }
                case StealthFighterStatus.SEEKING:
                    {
                        currentRedirects++;
                        if (currentRedirects > MAX_REDIRECTS)
                            status = StealthFighterStatus.GONE;
                        else
                        {
                            AdjustMe();
                            status = StealthFighterStatus.TRAVELLING;
                        }
                        break;
                    }
                case StealthFighterStatus.GONE:
                    {
                        // GONE is terminal: from here the fighter only slides along Y by speed.Y.
                        location.Y -= speed.Y;
                        break;
                    }
            }
        }

        protected override void HardMode(GameTime gameTime)
        {
            // Recomputed on every hard-mode update from the current state. The fighter becomes
            // visible, and the instant-kill contact rule stops applying, as soon as it reaches its
            // destination and starts aiming.
            isInvisible = (status == StealthFighterStatus.TRAVELLING);

            switch (status)
            {
                default:
                    break;
                case StealthFighterStatus.TRAVELLING:
                    {
                        location = Vector3.Add(location, currentSpeed);
                        if (MathHelper.Distance(location.X, destination.X) < minimumKillDistance &&
                            MathHelper.Distance(location.Y, destination.Y) < minimumKillDistance)
                            status = StealthFighterStatus.AIMING;
                        break;
                    }
                case StealthFighterStatus.AIMING:
                    {
                        aimTimer += gameTime.ElapsedGameTime.Milliseconds;
                        if (aimTimer > AIM_TIME)
                        {
                            status = StealthFighterStatus.FIRING;
                            aimTimer = 0;
                        }
                        break;
                    }
                case StealthFighterStatus.FIRING:
                    {
                        BasicEnemyProjectile.AddNew(this, BasicEnemyProjectile.GetAngleFacingPlayer(location));
                        status = StealthFighterStatus.SEEKING;
                        break;
                    }
                case StealthFighterStatus.SEEKING:
                    {
                        currentRedirects++;
                        if (currentRedirects > MAX_REDIRECTS)
                            status = StealthFighterStatus.GONE;
                        else
                        {
                            AdjustMe();
                            status = StealthFighterStatus.TRAVELLING;
                        }
                        break;
                    }
                case StealthFighterStatus.GONE:
                    {
                        location.Y -= speed.Y;
                        break;
                    }
            }
        }

        internal static void HandleDrawableParameter(EnemyObject myObject)
        {
            // Calls whichever handler the last constructor installed, so at least one
            // StealthFighter must have been constructed before this runs.
            processDrawable(myObject);
        }

        internal static void ResetDrawableParameters()
        {
            theseStealthFighters.Clear();
        }

        private static void EasyHandleDrawableParameter(EnemyObject myObject)
        {
            theseStealthFighters.Add((StealthFighter)myObject);
        }

        private static void HardHandleDrawableParameter(EnemyObject myObject)
        {
            // Invisible fighters are left out of the queue, so they are not drawn this frame.
            if (!((StealthFighter)myObject).isInvisible)
                theseStealthFighters.Add((StealthFighter)myObject);
        }

        public static Matrix[] FetchTransforms()
        {
            List<Matrix> theTransforms = new List<Matrix>();
            foreach (EnemyObject stealthFighter in theseStealthFighters)
            {
                theTransforms.Add(stealthFighter.World);
            }
            // Clearing the list here means each queued fighter is drawn once, so the list must be
            // refilled every frame.
            theseStealthFighters.Clear();

            return theTransforms.ToArray();
        }

        public static void Draw(GameTime gameTime)
        {
            GameObjectManager.DrawInstancedModels(instancedStealthFighterModel, FetchTransforms());
        }

        public override bool HandleCollision(GameObject collidingObject)
        {
            // Contact with the player while invisible destroys this fighter by zeroing its own
            // vitality. It reports the collision as handled without calling the base handler.
            if (isInvisible && collidingObject.TypeOfObject == ObjectType.PLAYER && boundingSphere.Intersects(collidingObject.BoundingSphere))
            {
                vitality = 0;
                return true;
            }

            return base.HandleCollision(collidingObject);
        }

        private void AdjustMe()
        {
            // Random.Next excludes its upper bound, so the destination never lands exactly on the
            // Right or Top value.
            int x = theRandom.Next(GameObject.titleSafeBoundings.Left, GameObject.titleSafeBoundings.Right);
            int y = theRandom.Next(GameObject.titleSafeBoundings.Bottom, GameObject.titleSafeBoundings.Top);

            destination = new Vector3(x, y, 0);
            // The direction to the destination is normalized and then scaled component-wise by
            // speed, so each axis moves by its own speed component per update. For example, a unit
            // direction (0.6, 0.8, 0) with speed (5, 5, 0) gives a step of (3, 4, 0).
            trajectory = Vector3.Subtract(destination, location);
            trajectory.Normalize();

            currentSpeed = Vector3.Multiply(trajectory, speed);
        }
    }
}
