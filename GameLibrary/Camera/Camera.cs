using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameLibrary.Camera
{
    /// <summary>
    /// Perspective camera looking down the Z axis at the Z=0 plane, placed so that on that plane
    /// one world unit is one pixel, the origin is the screen centre and Y points up.
    /// </summary>
    public class Camera
    {
        const float FIELD_OF_VIEW = MathHelper.PiOver4;
        const float NEAR_PLANE = 1f;

        public Matrix View { get; private set; }
        public Matrix Projection { get; private set; }

        public Camera(GraphicsDevice device, Vector3 position)
        {
            View = Matrix.CreateLookAt(position, new Vector3(position.X, position.Y, 0), Vector3.Up);
            Projection = Matrix.CreatePerspectiveFieldOfView(FIELD_OF_VIEW, device.Viewport.AspectRatio,
                NEAR_PLANE, position.Z * 2);
        }

        /// <summary>
        /// The distance at which the viewport's height spans as many world units as pixels.
        /// </summary>
        public static Vector3 CalculateCameraPosition(Viewport viewport)
        {
            return new Vector3(0, 0, viewport.Height / 2f / (float)Math.Tan(FIELD_OF_VIEW / 2));
        }
    }
}
