/*
 * Creates, moves, draws and removes enemy bullets, all kept in one static list that every Add
 * method appends to. Each bullet turns its angle into a unit heading and moves one fixed step per
 * Update while inside the extended boundaries. LoadContent must run before Draw, since it supplies
 * the sprite batch, texture and draw offset. Cleanup then drops the bullets that Update marked
 * unused, and FetchTransforms hands out their world matrices in list order.
 */
namespace Ascension.GameObjects
{
    using ExtensionMethods;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using System;
    using System.Collections.Generic;

    public class BasicEnemyProjectile : Projectile
    {
        #region Declarations

        #region Constants

        /// <summary>
        /// Headings are in radians, counterclockwise from the positive X axis in 45-degree steps,
        /// so SOUTH is 3π/2, about 4.712.
        /// </summary>
        public const float EAST = 0f;
        public const float NORTHEAST = ((float)Math.PI)/4;
        public const float NORTH = ((float) Math.PI)/2;
        public const float NORTHWEST = NORTH + ((float) Math.PI)/4;
        public const float WEST = (float)Math.PI;
        public const float SOUTHWEST = WEST + (float)Math.PI / 4; 
        public const float SOUTH = 3 * ((float) Math.PI) / 2;
        public const float SOUTHEAST = SOUTH + (float) Math.PI/4;

        /// <summary>
        /// Width and height in pixels of each drawn bullet. With the 20-pixel upperLeft shift in
        /// Draw, the sprite sits centred on the bullet.
        /// </summary>
        private const int offset = 40;

        #endregion

        #region Fields

        private static List<BasicEnemyProjectile> theseBasicEnemyProjectiles =
            new List<BasicEnemyProjectile>();

        private static Texture2D projectileImage;
        private static GraphicsDevice graphicsDevice;
        private static Vector2 upperLeft;
        private static Rectangle imageTarget;
        private static SpriteBatch spriteBatch;

        private static Random theRandom = new Random();

        #endregion Fields

        #region Properties

        public static List<BasicEnemyProjectile> TheseBasicEnemyProjectiles
        {
            get { return theseBasicEnemyProjectiles; }
            set { theseBasicEnemyProjectiles = value; }
        }

        #endregion Properties

        #endregion Declarations


        #region Constructors

        /// <summary>
        /// Rotating UnitX about Z gives the unit heading (cos, sin), so NORTH yields about (0, 1).
        /// The componentwise product with the object's speed vector turns this into a per-Update
        /// step: a speed of (5, 5, 5) becomes about (0, 5, 0).
        /// </summary>
        private BasicEnemyProjectile(Vector3 origin, float direction) : this(origin)
        {

            trajectory = new Vector3(
                Vector2.Transform ( Vector2.UnitX, 
                    Matrix.CreateRotationZ(direction)),0);
               
            speed = Vector3.Multiply(trajectory, speed);

            
        }

        private BasicEnemyProjectile(Vector3 origin) :
            base(origin, Vector3.Zero, GameObjectSettings.ObjectParameters[ObjectType.ENEMY_LASER])
        {
            

            // Sets the collision radius to 20, replacing whatever the ENEMY_LASER parameters
            // supplied.
            boundingSphere.Radius = 20;
        }

        #endregion Constructors


        public static void AddNew(GameObject parent, float direction)
        {
            theseBasicEnemyProjectiles.Add(new BasicEnemyProjectile(parent.Location, direction));
        }

        public static void AddNew(Vector3 location, float direction)
        {
            theseBasicEnemyProjectiles.Add(new BasicEnemyProjectile(location, direction));
        }

        public static void AddNewBatch(GameObject parent, List<float> directions)
        {
            foreach (var direction in directions)
            {
                theseBasicEnemyProjectiles.Add(new BasicEnemyProjectile(parent.Location, direction));
            }
        }

        public static void AddNewBatch(Vector3 location, List<float> directions)
        {
            foreach (var direction in directions)
            {
                theseBasicEnemyProjectiles.Add(new BasicEnemyProjectile(location, direction));
            }
        }


        public static void AddTripleShot(GameObject parent, float primaryDirection)
        {
            BasicEnemyProjectile.AddNew(parent, primaryDirection + MathHelper.ToRadians(23));
            BasicEnemyProjectile.AddNew(parent, primaryDirection);
            BasicEnemyProjectile.AddNew(parent, primaryDirection - MathHelper.ToRadians(23));
        }

        /// <summary>
        /// Fires five bullets, at +45, +23, 0, −23 and −45 degrees; the middle three come from
        /// AddTripleShot.
        /// </summary>
        public static void AddFiveWayShot(GameObject parent, float primaryDirection)
        {
            BasicEnemyProjectile.AddNew(parent, primaryDirection + MathHelper.ToRadians(45));
            BasicEnemyProjectile.AddTripleShot(parent, primaryDirection);
            BasicEnemyProjectile.AddNew(parent, primaryDirection - MathHelper.ToRadians(45));
        }

        /// <summary>
        /// Picks a random point in a square around location, not a circle. The radius is truncated,
        /// and Random.Next excludes its upper bound, so a radius of 20.7 gives offsets from −20 to
        /// 19. Z stays 0.
        /// </summary>
        public static Vector3 GetPointInObject(Vector3 location, float radius)
        {
            Vector3 result = Vector3.Zero;
            int offsetRadius = (int)radius;
            result.X = theRandom.Next(-offsetRadius, offsetRadius);
            result.X += location.X;
            result.Y = theRandom.Next(-offsetRadius, offsetRadius);
            result.Y += location.Y;
            
            return result;
        }

        internal static void LoadContent(SpriteBatch batch, ContentManager content)
        {
            upperLeft = new Vector2(20, 20);

            projectileImage = content.Load<Texture2D>("enemy_bullet");

            spriteBatch = batch;

        }

        private static void BuildShotDictionary()
        {

        }

        

        /// <summary>
        /// A bullet outside the extended boundaries is flagged unused and neither moves nor runs
        /// the base update, which leaves it for Cleanup. The step is applied once per call and is
        /// not scaled by elapsed time.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            isBeingUsed = IsWithinExtendedBoundaries(this);

            if (!isBeingUsed)
            {
                return;
            }

            location += speed;

            base.Update(gameTime);

        }



        /// <summary>
        /// Needs LoadContent to have run first, to set spriteBatch and the texture. It draws every
        /// listed bullet, including any that Cleanup has not yet removed.
        /// </summary>
        internal static void Draw(GameTime gameTime)
        {
            spriteBatch.Begin();

            Vector3 location;
            Rectangle target;
            
            for (int i = 0; i < theseBasicEnemyProjectiles.Count; i++)
            {
                location = ConvertWorldToScreen(theseBasicEnemyProjectiles[i].location);

                // Shifting the screen point by upperLeft (20, 20) puts it at the centre of the
                // 40-pixel square.
                target = new Rectangle( (int)(location.X - upperLeft.X) ,
                    (int)(location.Y - upperLeft.Y), offset, offset);
                spriteBatch.Draw(projectileImage, target, Color.White);
            }

            spriteBatch.End();
        }

        /// <summary>
        /// Run this after Update, because Update's boundary check sets the flag that this removal
        /// reads.
        /// </summary>
        internal static void Cleanup()
        {
            ListExtensions.RemoveAll<BasicEnemyProjectile>(theseBasicEnemyProjectiles, toCheck => !toCheck.isBeingUsed);
        }

        /// <summary>
        /// Atan2 of the vector from the player to location points away from the player, and
        /// subtracting π (WEST) turns it toward the player. With location at (10, 0) and the player
        /// at the origin, atan2 gives 0, and the result −π heads west, toward the player.
        /// </summary>
        internal static float GetAngleFacingPlayer(Vector3 location)
        {
            float result = (float)Math.Atan2(
                location.Y - GameObjectManager.PlayerShip.Location.Y,
                location.X - GameObjectManager.PlayerShip.Location.X);
            return result - WEST;
        }

        /// <summary>
        /// Element i holds the world matrix of the bullet at list index i, so the array no longer
        /// matches once the list changes.
        /// </summary>
        internal static Matrix[] FetchTransforms()
        {
            Matrix[] result = new Matrix[BasicEnemyProjectile.theseBasicEnemyProjectiles.Count];
            for (int i = 0; i < theseBasicEnemyProjectiles.Count; i++)
            {
                result[i] = theseBasicEnemyProjectiles[i].world;
            }
            return result;

        }

        /// <summary>
        /// Fires eight bullets from location at 45-degree steps, one on each compass heading.
        /// </summary>
        internal static void AddEightWayOmniShot(Vector3 location)
        {
            List<float> result = new List<float>();
            result.Add(NORTH);
            result.Add(NORTHEAST);
            result.Add(EAST);
            result.Add(SOUTHEAST);
            result.Add(SOUTH);
            result.Add(SOUTHWEST);
            result.Add(WEST);
            result.Add(NORTHWEST);

            AddNewBatch(location, result);
        }
    }
}
