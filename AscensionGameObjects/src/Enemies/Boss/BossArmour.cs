/*
 * Manages one piece of the boss's armour: it places the piece relative to a shared parent boss,
 * moves it each frame with a shared update routine, and draws it as a single uninstanced model.
 * The first constructor reads the static parent's location, so Parent must be assigned before any
 * piece is built that way. Update runs in a fixed order: the hit cooldown, then the movement
 * routine, then the rebuild of the world matrix. Draw uses the matrix from the last Update.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Linq;
using GameLibrary.Options;
using GameLibrary.Rumble;
using Microsoft.Xna.Framework.Content;

namespace Ascension.GameObjects.Enemies.Boss
{
    // This should not inherit from GameObject because it's not a typical GameObject (no collision, which is why GameObject is made stupidly complicated)
    class BossArmour
    {
        #region Delegate Declarations

        /// <summary>
        /// A movement routine receives the frame time and the piece it moves, and changes that
        /// piece through its internal and public members.
        /// </summary>
        internal delegate void UpdateArmourRoutine(GameTime gameTime, BossArmour bossArmour);

        #endregion

        #region Private and Internal Constants

        /// <summary>
        /// Milliseconds after a hit before StruckThePlayer clears and another rumble can be
        /// requested.
        /// </summary>
        private const int COLLISION_DELAY = 1500;

        #endregion

        #region Static Parameters

        static Boss parent;
        static Model armourModel;
        /// <summary>
        /// The routine is static, so every armour piece runs the same one, and assigning it changes
        /// the movement of all pieces at once. It must be set before the first Update.
        /// </summary>
        internal static UpdateArmourRoutine UpdateThisArmourPiece;

        #endregion
               
        #region Main Parameters
        float offset;
        float scaleFactor = 1f;
        int distance;

        Vector3 location;
        Vector3 speed;
        internal Vector3 trajectory;
        Vector3 destination;
        /// <summary>
        /// Only Z is read when the world matrix is built, as a rotation about Z in radians.
        /// </summary>
        internal Vector3 orientation;
        Matrix yawPitchRoll;
        Matrix position;
        Matrix scale;
        Matrix world;

        int collisionTime;
        /// <summary>
        /// Limits each hit to a single rumble request until the cooldown resets.
        /// </summary>
        bool rumbleActivated;
        #endregion

        #region Getters and Setters

        public static Model ArmourModel { get { return armourModel; } set { armourModel = value; } }
        public static Boss Parent { get { return parent; } set { parent = value; } }
        public int Distance { get { return distance; } set { distance = value; } }
        public float ScaleFactor { get { return scaleFactor; } set { scaleFactor = value; } }
        public float Offset { get { return offset; } set { offset = value; } }
        public Vector3 Location { get { return location; } set { location = value; } }
        public bool StruckThePlayer { get; set; }
        public bool MovementCycleComplete { get; set; }

        public Vector3 Speed { get { return speed; } set { speed = value; } }
        public Vector3 Destination { get { return destination; } set { destination = value; } }
        #endregion

        #region Constructors

        /// <summary>
        /// Places the piece at (distance, distance) rotated by offset degrees about Z, relative to
        /// the parent. For example, distance 10 and offset 90 rotate (10,10,0) to (-10,10,0), which
        /// is then added to the parent's location. The piece's Z rotation is set to the same angle.
        /// </summary>
        public BossArmour(float offset, int distance)
        {
            orientation = Vector3.One;
            this.offset = offset;
            this.distance = distance;
            location = parent.Location + Vector3.Transform(new Vector3(distance, distance, 0), Matrix.CreateRotationZ(MathHelper.ToRadians(offset)));
            orientation.Z = MathHelper.ToRadians(offset);
        }

        /// <summary>
        /// Takes an absolute position. Distance is the length from the origin truncated to an int,
        /// and offset is Atan2 in radians: (3,4) gives distance 5 and offset about 0.927.
        /// </summary>
        public BossArmour(float xPosition, float yPosition)
        {
            location = new Vector3(xPosition, yPosition, 0);
            distance = (int)Vector3.Distance(Vector3.Zero, location);
            offset = (float)Math.Atan2(0 + location.Y, 0 + location.X);
        }

        /// <summary>
        /// Constructor.  Accepts an Update Routine that can be passed into the armour piece.
        /// </summary>
        /// <param name="routine"></param>
        private BossArmour(UpdateArmourRoutine routine)
        {
            UpdateThisArmourPiece = routine;
        }

        #endregion

        #region Functions

        #region Core

        public void Update(GameTime gameTime)
        {
            UpdateCollisionTimer(gameTime);
            UpdateThisArmourPiece(gameTime, this);
            // Match world position to local position
            UpdateWorldParameters();
        }

        /// <summary>
        /// With 16 ms frames the timer passes 1500 after 94 frames (1504 ms). It then resets, so a
        /// later hit rumbles again.
        /// </summary>
        private void UpdateCollisionTimer(GameTime gameTime)
        {
            if (StruckThePlayer)
            {
                if (!rumbleActivated)
                {
                    GameObjectManager.TheRumbler.RequestRumble(RumbleHandler.RumbleIntensity.ONE, 250f);
                    rumbleActivated = true;
                }
                collisionTime += gameTime.ElapsedGameTime.Milliseconds;
                if (collisionTime > COLLISION_DELAY)
                {
                    collisionTime = 0;
                    StruckThePlayer = false;
                    rumbleActivated = false;
                }
            }
        }

        private void UpdateWorldParameters()
        {
            yawPitchRoll = Matrix.CreateRotationZ(orientation.Z);
            position = Matrix.CreateTranslation(location);
            scale = Matrix.CreateScale(scaleFactor);
            // With XNA's row vectors the model is rotated first, then scaled, then moved to its
            // location. The Identity factor has no effect.
            world = Matrix.Identity * yawPitchRoll * scale * position;
        }

        public void Draw(GameTime gameTime)
        {
            GameObjectManager.DrawUninstancedModel(world, armourModel, false);
        }

        #endregion

        #endregion
    }
}
