using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Ascension.GameObjects
{
    /// <summary>
    /// Base for every world object; derived types set their own state first and then call base
    /// Update so the world matrix and bounding sphere follow the latest location.
    /// </summary>
    public abstract class GameObject
    {
        // Data members that are common across all objects ----
        // Size and Location parameters
        // Current Transformation info
        protected Vector3 location;
        protected Vector3 trajectory;
        protected Vector3 speed;
        protected Vector3 orientation;

        // Model Transformations
        protected Matrix yawPitchRoll;
        protected Matrix scale;
        protected Matrix position;
        protected Matrix world;

        // Miscellaneous object data
        protected int vitality;
        protected int totalVitality;
        protected int collisionDamage;

        protected BoundingSphere boundingSphere;
        protected static Rectangle titleSafeBoundings;
        protected static Rectangle absoluteScreenBoundings;

        // Bounding Box for serving as the limit on Game Object behavior
        protected static Rectangle maxBoundings;
        protected ObjectType typeOfObject;

        // Small pieces of data that are useful in object management.
        // A stretch of space is taken into account for removal of objects that stray beyond
        // the outer boundaries to allow objects to approach and impact the play field.
        private const int offset = 144;
        protected float scaleFactor = 1f;
        protected bool isBeingUsed = true;
        private static int halfWidth;
        private static int halfHeight;

        // Accessor methods - Separation between the actual game display
        // and all other parts of the monitor
        public static Rectangle AbsoluteScreenBoundings { get => absoluteScreenBoundings; set => absoluteScreenBoundings = value; }
        public static Rectangle TitleSafeBoundings { get => titleSafeBoundings; set => titleSafeBoundings = value; }

        public static Rectangle MaxBoundings { get => maxBoundings; set => maxBoundings = value; }
        public Matrix World { get => world; set => world = value; }
        public Matrix YawPitchRoll { get => yawPitchRoll; set => yawPitchRoll = value; }
        public Vector3 Location { get => location; set => location = value; }
        public Vector3 Trajectory { get => trajectory; set => trajectory = value; }
        public Vector3 Speed { get => speed; set => speed = value; }
        public BoundingSphere BoundingSphere { get => boundingSphere; set => boundingSphere = value; }
        public Vector3 Orientation { get => orientation; set => orientation = value; }
        public bool IsBeingUsed { get => isBeingUsed; set => isBeingUsed = value; }
        /// <summary>
        /// Once vitality has reached zero the setter keeps it at zero and ignores the assigned
        /// value, so a destroyed object cannot be revived through this property.
        /// </summary>
        public int Vitality { get => vitality; set => vitality = (vitality <= 0 ? vitality = 0 : vitality = value); }
        public int CollisionDamage { get => collisionDamage; }
        public int TotalVitality { get => totalVitality;}
        /// <summary>
        /// The setter discards its value; the type can only be set from ObjectInfo in the
        /// constructor.
        /// </summary>
        public ObjectType TypeOfObject { get => typeOfObject; set { } }

        /* Constructor that delegates its resources to the
         * Object Info parameters */
        public GameObject(ObjectInfo thisObject)
        {
            // With a null info the object keeps default values: zero vitality, zero speed and an
            // empty bounding sphere.
            if (thisObject != null)
            {
                this.boundingSphere = thisObject.boundingSphere;
                this.typeOfObject = thisObject.objectType;
                this.speed = thisObject.speed;
                this.vitality = thisObject.totalVitality;
                this.totalVitality = thisObject.totalVitality;
                this.collisionDamage = thisObject.collisionDamage;
            }
        }

        /* Overridable Draw and update loop stubs. Each object contains its own implementation.*/
        public virtual void Draw(GameTime gameTime)
        {

        }
        
        /* Update object transformations and positional data.
         * Responsible for maintaining Game Object transformations,
         * so derived types ought to call this after updating their
         * other information alone.
         */
        public virtual void Update(GameTime gameTime)
        {
            // The sphere is moved here so collision checks made after this update use the current
            // location.
            boundingSphere.Center = location;
            float yaw = orientation.Y;
            yawPitchRoll = Matrix.CreateFromYawPitchRoll(yaw, orientation.X, orientation.Z);
            position = Matrix.CreateTranslation(location);
            scale = Matrix.CreateScale(scaleFactor);
            // Order matters: rotate, then scale about the origin, then translate; translating
            // first would scale and rotate the offset as well.
            world = Matrix.Identity * yawPitchRoll * scale * position;
        }
        
        // Boolean checks that are used on most objects.
        // Absolute boundaries (closest to screen boundaries)
        internal static bool IsWithinAbsoluteBoundaries(GameObject objectToCheck)
        {
            // The rectangle has a negative height (Y grows upward), which Rectangle.Contains never
            // matches, so each axis is tested between its own edges.
            return IsWithinBoundaries(objectToCheck.location.X, absoluteScreenBoundings.Left, absoluteScreenBoundings.Right)
                && IsWithinBoundaries(objectToCheck.location.Y, absoluteScreenBoundings.Bottom, absoluteScreenBoundings.Top);
        }
        /// <summary>
        /// This uses a world space where Y grows upward, so Top is the larger Y and Bottom the
        /// smaller; an object counts as inside while it is within 144 units beyond any edge.
        /// </summary>
        internal static bool IsWithinExtendedBoundaries(GameObject objectToCheck)
        {
            // Slighty offset these checks by the const offset - so that pop-in doesn't happen.
            return objectToCheck.location.Y < MaxBoundings.Top + offset
                && objectToCheck.location.Y > MaxBoundings.Bottom - offset
                && objectToCheck.location.X > MaxBoundings.Left - offset
                && objectToCheck.location.X < MaxBoundings.Right + offset;
        }

        /// <summary>
        /// Both ends are exclusive, so a value equal to either bound is outside.
        /// </summary>
        protected static bool IsWithinBoundaries(float p, int minBounding, int maxBounding) => minBounding < p && p < maxBounding;
        /// <summary>
        /// Shaped as a predicate for bulk removal of objects no longer in use.
        /// </summary>
        public static bool IsNoLongerNeeded(GameObject theObject) => !theObject.isBeingUsed;

        // Virtualized abstractions for derived types.
        public virtual void Initialize()
        {

        }

        // Explode. if applicable
        protected virtual void Detonate()
        {
            ExplosionHandler.CreateNewExplosion(this);
        }

        // Collision behaviors
        public virtual bool IsCollidedEventNecessary(GameObject collidingObject )
        {
            return false;
        }

        public virtual bool HandleCollision(GameObject collidingObject)
        {
            return false;
        }

        // Utility methods for object behaviors.
        // Behind the scenes helper methods.
        public static Vector3 ConvertWorldToScreen(Vector3 input)
        {
            // The world matrix is identity, so the input must already be in world coordinates.
            Vector3 output = GameObjectManager.theGame
                .GraphicsDevice.Viewport.Project(
                input, 
                GameObjectManager.camera.Projection,
                GameObjectManager.camera.View,
                Matrix.Identity);
            return output;
        }

        public static Vector3 ConvertScreenToWorld(Vector3 input)
        {
            Vector3 screenCoords = GameObjectManager.theGame
                .GraphicsDevice.Viewport.Unproject(
                input,
                GameObjectManager.camera.Projection,
                GameObjectManager.camera.View,
                Matrix.Identity
                );
            // Z is forced to zero so the result lies on the play plane whatever depth the
            // unprojection gave.
            screenCoords.Z = 0;

            return screenCoords;
        }

        // Internal interaction
        internal static void CreateParameters(Viewport viewPort)
        {

            // Regular screen area
            Rectangle screenArea = new Rectangle(
                -(viewPort.Width / 2), viewPort.Height / 2,
                viewPort.Width, -viewPort.Height);

            // The rectangle is centred on the origin, with Y positive upward and a negative
            // height; for example an 800x600 viewport gives X -400, Y 300, width 800, height -600.
            absoluteScreenBoundings = screenArea;

            // Graphics method call, show up to where
            titleSafeBoundings = new Rectangle(
                -(viewPort.TitleSafeArea.Width / 2),
                viewPort.TitleSafeArea.Height / 2,
                viewPort.TitleSafeArea.Width,
                -viewPort.TitleSafeArea.Height
                );

            // Extend the boundaries a bit to prevent artifacts going out from under each other
            screenArea.Inflate(50, -50);
            // Inflate(50, -50) moves left and right out by 50 and, with the negative height, moves
            // top and bottom out by 50 too; for 800x600 that gives X -450, Y 350, width 900,
            // height -700.
            MaxBoundings = screenArea;

            // Integer halves round down for odd sizes.
            halfWidth = (viewPort.Width / 2);
            halfHeight = (viewPort.Height / 2);
        }
    }
}
