/*
 * Controls a weak enemy that moves toward lower Y until it reaches a randomly chosen height. It
 * then picks a horizontal direction and strafes sideways, spinning and firing at a fixed interval.
 * The states run INCOMING, then TOGGLING for one frame to choose a direction, then STRAFING, which
 * the enemy never leaves. Drawing is batched: each instance adds its world matrix to a static list
 * through HandleDrawableParameter, and the static Draw renders them all in one instanced call with
 * the shared model before clearing the list.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Ascension.GameObjects.Enemies
{
    public class Strafer : EnemyObject
    {
        static Random theRandom = new Random();

        /// <summary>
        /// Shared by all Strafers. It fills between draws and is emptied by Draw or
        /// ResetDrawableParameters.
        /// </summary>
        static List<Matrix> worlds = new List<Matrix>();

        internal enum Status
        {
            INCOMING,
            TOGGLING,
            STRAFING
        }

        internal static Model instancedStraferModel;

        private Status theStatus;

        int direction;

        int destination;

        int ticker;

        /// <summary>
        /// Milliseconds between shots.
        /// </summary>
        int shotClock = 500;

        internal override Toughness Tier
        {
            get { return Toughness.WEAK; }
        }

        internal Status TheStatus
        {
            get { return theStatus; }
            set { theStatus = value; }
        }

        internal int Direction
        {
            get { return direction; }
            set { direction = value; }
        }

        /// <summary>
        /// Generates a Strafer object using the information passed in
        ///<param name="theParams"> The struct holding all of the necessary arguments to create an EnemyObject. Pass as struct, with application of appropriate labels in order to ensure correct value <value>EnemyParameters</value></param> 
        /// </summary>
        public Strafer(EnemyParameters theParams) : 
            base(theParams, GameObjectSettings.ObjectParameters[ObjectType.STRAFER])
        {           
            // Random.Next(n) returns a value from 0 to n-1, so the stopping height lies below the
            // top bound. Hard mode halves it, so the enemy travels further. For example, with a
            // top of 400 a pick of 250 becomes 125.
            destination = theRandom.Next(absoluteScreenBoundings.Top);
            if (GameObjectManager.isHardMode)
            {
                destination /= 2;
            }
        }

        protected override void EasyMode(GameTime gameTime)
        {
            Process(gameTime);
        }

        protected override void HardMode(GameTime gameTime)
        {
            Process(gameTime);
        }

        private void Process(GameTime gameTime)
        {
            switch (theStatus)
            {
                case Status.INCOMING:
                    // Moves by speed.Y each frame until Y is at or below the destination. The
                    // state changes on the following frame.
                    if (location.Y > destination)
                    {
                        location.Y -= speed.Y;
                    }
                    else
                    {
                        theStatus = Status.TOGGLING;
                    }
                    break;
                case Status.TOGGLING:
                    direction = GetNewDirection(location.X);
                    // Priming the ticker to shotClock makes the first AdjustShotClock call fire at
                    // once, because ticker is then at least 500.
                    ticker = shotClock;
                    theStatus = Status.STRAFING;
                    break;
                case Status.STRAFING:
                    //moves horizontally
                    location.X += speed.X * direction;
                    AdjustShotClock(gameTime);
                    RotateOnAxis(gameTime);
                    break;
            }
        }

        private void RotateOnAxis(GameTime gameTime)
        {
            // The wrap happens only after the magnitude passes 360. At 0.05 per frame that takes
            // 7200 frames.
            if (Math.Abs(orientation.Y) > 360.0f)
            {
                orientation.Y = 0.0f;
            }
            orientation.Y += direction * 0.05f;

        }

        private void AdjustShotClock(GameTime gameTime)
        {
            // With 16 ms frames a shot fires every 32nd frame (512 ms), and the leftover 12 ms is
            // dropped by the reset.
            ticker += gameTime.ElapsedGameTime.Milliseconds;
            if (ticker >= shotClock)
            {                
                // Fires in a fixed direction regardless of movement (SOUTH is 3π/2 radians).
                BasicEnemyProjectile.AddNew(this, BasicEnemyProjectile.SOUTH);           
                ticker = 0;
            }
        }

        private int GetNewDirection(float location)
        {
            if (GameObjectManager.isHardMode)
            {
                // Hard mode heads toward the player ship: +1 when this ship's X is at or below the
                // player's X, otherwise -1.
                return this.location.X <= GameObjectManager.PlayerShip.Location.X ? 1 : -1; 
            }
            
            // Easy mode uses the parameter, which is the current X, and heads toward X = 0. For
            // example, X = 120 gives -1, X = -50 gives +1, and exactly 0 gives +1.
            if (location == 0)
            {
                return 1;
            }
            return Math.Sign(location) * -1;
        }
        #region Global Methods
        /// <summary>
        /// Registers any new world instancing parameter by assuming an element is being added to the list of worlds...
        /// </summary>
        /// <param name="myobject">The object in need of processing...</param>
        protected internal static void HandleDrawableParameter(EnemyObject myobject)
        {
            // An instance is drawn only if this runs for it before the static Draw in the same
            // frame.
            worlds.Add(myobject.World);
        }

        internal static void ResetDrawableParameters()
        {
            worlds.Clear();
        }

        public static void Draw(GameTime gameTime)
        {
            // Clearing after the instanced draw means every instance must re-register each frame.
            GameObjectManager.DrawInstancedModels(instancedStraferModel, worlds.ToArray());
            worlds.Clear();
        }

        #endregion
    }
}
