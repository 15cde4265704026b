/*
 * Moves an aiming reticle with the right thumbstick, keeping it inside the title-safe area, and
 * starts it at the centre of that area. The owner passes each new gamepad state to UpdateInput and
 * then calls Update, which moves the reticle and moves the bounding sphere to the new location.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Ascension.GameObjects
{
    public class Reticle : GameObject, IControllableObject
    {
        #region Fields and Properties
        private static Texture2D reticleImage;


        public static Texture2D ReticleImage
        {
            get { return Reticle.reticleImage; }
            set { Reticle.reticleImage = value; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Both constructors start the reticle at the centre of the title-safe area; Z keeps the
        /// value the base class set.
        /// </summary>
        public Reticle()
            : base(GameObjectSettings.ObjectParameters[ObjectType.RETICLE])
        {
            location.X = titleSafeBoundings.Center.X;
            location.Y = titleSafeBoundings.Center.Y;
        }

        public Reticle(ObjectInfo info)
            : base(info)
        {
            location.X = titleSafeBoundings.Center.X;
            location.Y = titleSafeBoundings.Center.Y;
        }
        #endregion

        #region Instance Methods
        public override void Update(GameTime gameTime)
        {
            UpdateLocation();
            // The sphere is moved after the reticle, so collision checks use the new position.
            boundingSphere.Center = location;
        }

        #endregion

        #region IControllableObject Members
        public GamePadState CurrentState { get; set; }

        public GamePadState PreviousState { get; set; }

        public void UpdateInput(GamePadState newInput)
        {
            // Must run once per frame, before Update; shifting the states lets UpdateLocation
            // detect the frame in which a button goes down.
            PreviousState = CurrentState;
            CurrentState = newInput;
        }

        public void UpdateLocation()
        {
            #region Computing Current state
            // Thumbstick X and Y are scaled component by component by speed times the reticle
            // speed setting. For example, a stick reading of (0.5, -1), with speed 4 on each axis
            // and a setting of 2, gives a step of (4, -8, 0).
            Vector3 translationVector = new Vector3(CurrentState.ThumbSticks.Right, 0);
            translationVector = Vector3.Multiply(translationVector, speed * 
                GameObjectManager.Settings.GetReticleSpeed());
            Vector3 newLocation = Vector3.Add(location, translationVector);
            #endregion

            #region Reset on right stick click
            newLocation = Vector3.Add(location, translationVector);
            // Only the frame in which the right stick goes from released to pressed sends the
            // reticle to the world origin; holding the stick does nothing more. The origin still
            // goes through the border check below.
            if (PreviousState.Buttons.RightStick.Equals(ButtonState.Released) &&
                CurrentState.Buttons.RightStick.Equals(ButtonState.Pressed))
            {
                newLocation = Vector3.Zero;
            }
            #endregion

            #region Ensure within borders
            // Each axis is checked on its own: an axis that would leave the title-safe area keeps
            // its old value, so the reticle slides along an edge instead of stopping. Bottom is
            // passed as the lower limit and Top as the upper.
            if (false == IsWithinBoundaries(newLocation.X, titleSafeBoundings.Left,
                               titleSafeBoundings.Right))
            {
                newLocation.X = location.X;
            }

            if (false == IsWithinBoundaries(newLocation.Y, titleSafeBoundings.Bottom,
                titleSafeBoundings.Top))
            {
                newLocation.Y = location.Y;
            }
            #endregion

            location = newLocation;
        }
        #endregion
    }
}
