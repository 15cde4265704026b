using System;
using GameLibrary.Audio;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Ascension.GameObjects
{
    /// <summary>
    /// Player-mounted turret that stays on its parent's location and rotates to face the parent's
    /// target.
    /// </summary>
    public class Turret : GameObject
    {
        internal PlayerObject parent;
        private static Model turretModel;

        /// <summary>
        /// Sets and returns the turret model
        /// </summary>
        public static Model TurretModel
        {
            get { return Turret.turretModel; }
            set { Turret.turretModel = value; }
        }

        /// <summary>
        /// Initializes a new Turret using the parent object reference
        /// </summary>
        /// <param name="parentObject">The parent PlayerObject</param>
        public Turret(PlayerObject parentObject) :base (null)
        {
            parent = parentObject;         
        }

        /// <summary>
        /// Updates the turret so that it follows its parent and points at the parent's target
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        public override void Update(GameTime gameTime)
        {
            location = parent.Location;
            // Atan2 of the parent minus the target gives the angle pointing away from the target;
            // subtracting π/2 then aligns the model's axis. Example: a target directly above gives
            // -π/2, which becomes -π.
            orientation.Z = (float)Math.Atan2(
                (parent.Location.Y - parent.Target.Location.Y),
                (parent.Location.X - parent.Target.Location.X));

            orientation.Z -= MathHelper.PiOver2;

            base.Update(gameTime);
        }
    }
}
