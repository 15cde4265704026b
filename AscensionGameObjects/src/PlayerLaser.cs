/*
 * Player shots: each laser flies in a straight line from the ship toward the reticle point. All
 * live lasers sit in one static list: AddNew fills it, CleanUp prunes it, Collect reads it as
 * world matrices and Draw renders it as 40-pixel sprites. A laser earns special-weapon points only
 * until it passes near its target point, and a laser that leaves the extended play area resets the
 * player's score multiplier. LoadContent must run before any laser is created, because the
 * bounding radius comes from its static width.
 */
using System;
using System.Collections.Generic;
using GameLibrary.Audio;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Ascension.GameObjects
{
    public class PlayerLaser : Projectile
    {
        private static List<PlayerLaser> theLasers = new List<PlayerLaser>();
        public static List<PlayerLaser> TheLasers { get { return theLasers; } set { theLasers = value; } }
        const int offset = 40;

        public static Texture2D laserBeam;
        static int width;
        static int height;
        static SpriteBatch localSpriteBatch;
        static Vector2 origin;
        static Vector2 upperLeft = Vector2.Zero;

        private int minimumKillDistance = 5;
        private bool isWorthPoints = true;

        public PlayerLaser(GameObject parent, Vector3 origin, Vector3 destination) :
            base(origin, destination, GameObjectSettings.ObjectParameters[ObjectType.BASICLASER])
        {
            // The heading is the travel direction, from origin to destination.
            orientation.Z = (float)Math.Atan2(destination.Y - origin.Y, destination.X - origin.X);
            trajectory = Vector3.Subtract(destination, origin);
            trajectory.Normalize();

            // Scales the speed from the settings component-wise by the unit direction, which turns
            // it into a per-update velocity vector.
            speed = Vector3.Multiply(trajectory, speed);
            // After LoadContent, width is 40, which gives a radius of 20; before LoadContent,
            // width is 0.
            boundingSphere.Radius = width / 2;
        }

        public static void AddNew(GameObject parent, Vector3 origin, Vector3 destination)
        {
            GameObjectManager.TheAudioEngine.PlaySFX(AudioEngine.SFX.BASIC_ATTACK, GameObjectManager.Settings.SFXVolume);

            // Counts shots on a static counter shared by all lasers, separate from the player's
            // own shot count.
            totalShotsFired++;
            theLasers.Add(new PlayerLaser(parent, origin, destination));
        }

        public bool IsWorthPoints { get { return isWorthPoints; } }

        public override void Update(GameTime gameTime)
        {
            if (isBeingUsed)
            {
                location = Vector3.Add(location, speed);

                if (isWorthPoints)
                {
                    // Once the laser comes within 5 units of its destination on both axes, it
                    // stays not worth points for good, because this test only runs while the flag
                    // is still true.
                    isWorthPoints = !(MathHelper.Distance(location.X, destination.X) < minimumKillDistance &&
                            MathHelper.Distance(location.Y, destination.Y) < minimumKillDistance);
                }

                isBeingUsed = GameObject.IsWithinExtendedBoundaries(this);
                // Because the multiplier is static, a laser leaving the extended area drops it
                // back to 1 for every player.
                if (!isBeingUsed)
                    PlayerObject.ResetMultiplier();

                base.Update(gameTime);
            }
        }

        public static void Draw()
        {
            localSpriteBatch.Begin();
            for (int i = 0; i < theLasers.Count; i++)
            {
                Vector3 screenLocation = GameObject.ConvertWorldToScreen(theLasers[i].location);
                // The 40×40 rectangle is shifted by half its size so it is centred on the
                // projected world position.
                Rectangle drawRect = new Rectangle((int)(screenLocation.X - upperLeft.X), (int)(screenLocation.Y - upperLeft.Y),
                    offset, offset);

                localSpriteBatch.Draw(laserBeam, drawRect, Color.White);
            }

            localSpriteBatch.End();
        }

        public static Matrix[] Collect()
        {
            Matrix[] data = new Matrix[theLasers.Count];
            int i = 0;
            // Unlike the enemies' FetchTransforms methods, this leaves the list untouched.
            foreach (PlayerLaser pl in theLasers)
                data[i++] = pl.World;

            return data;
        }

        #region Static

        internal static void CleanUp()
        {
            theLasers.RemoveAll(IsInactive);
        }

        internal static bool IsInactive(GameObject objectToCheck)
        {
            return !objectToCheck.IsBeingUsed;
        }

        internal static void LoadContent(SpriteBatch spriteBatch, Texture2D texture2D)
        {
            localSpriteBatch = spriteBatch;
            laserBeam = texture2D;
            width = offset;
            height = 70;
            upperLeft = new Vector2(width / 2, height / 2);
            origin = new Vector2(width / 2, height);

            // This final assignment centres the 40-pixel square and replaces the value computed
            // from the 70-pixel height a few lines above.
            upperLeft = new Vector2(offset / 2, offset / 2);
        }

        public static int totalShotsFired = 0;
        #endregion
    }
}
