/*
 * Runs a regular enemy that bounces inside its bounds while satellites orbit it, and draws a link
 * sprite from it toward each satellite that is still orbiting. Each frame, ProcessUpdate prunes
 * unused satellites, sets vitality to the number still orbiting and moves the ship. Each confirmed
 * hit turns the satellite nearest the player into a launched one, or into a homing one in hard
 * mode. HandleDrawableParameter queues link positions into a static list shared by all Linkers,
 * and the static Draw renders that queue in one batch and then empties it, so Draw must come after
 * the queuing in every frame.
 */
using Ascension.ExtensionMethods;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ascension.GameObjects.Enemies
{
    public class Linker : EnemyObject, ISatelliteProvider
    {
        #region Properties and fields

        /// <summary>
        /// Created when the class is first used, so GameObjectManager.graphicsDevice must already
        /// exist at that point; every Linker shares it for drawing links.
        /// </summary>
        static SpriteBatch spriteBatch = new SpriteBatch(GameObjectManager.graphicsDevice);
        /// <summary>
        /// Stays false until the Linker has entered from above its bounds; until then the bounce
        /// checks are skipped so it can fly in from outside.
        /// </summary>
        private bool isIntroduced;
        /// <summary>
        /// Counts every bounce attempt, including those past the limit; because it is a byte, it
        /// wraps to 0 after 256 increments and reversals then start again.
        /// </summary>
        private byte currentRedirects;
        private const byte MAX_REDIRECTS = 6;

        private const int MAX_SATELLITES = 3;

        /// <summary>
        /// Screen positions and angles that HandleDrawableParameter queues for all Linkers during a
        /// frame; DrawLinks empties it.
        /// </summary>
        static List<LinkParameters> linksToDraw = new List<LinkParameters>();

        /// <summary>
        /// Must be assigned through Link before Draw runs, because DrawLinks reads its height to
        /// place the rotation origin.
        /// </summary>
        private static Texture2D link;

        public static Texture2D Link
        {
            get { return link; }
            set { link = value; }
        }

        internal override EnemyObject.Toughness Tier
        {
            get { return EnemyObject.Toughness.REGULAR; }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// MySatellites must already hold a list when the body runs, because the generated
        /// satellites are added to it; InitializeSatelliteParameters is what creates that list.
        /// </summary>
        public Linker(EnemyObject.EnemyParameters theParams)
            : base(theParams, GameObjectSettings.ObjectParameters[ObjectType.LINKER])
        {
            // The vertical speed is always reversed. A Linker spawned left of X = 0 also reverses
            // its horizontal speed and gets clockwise orbiters; any other Linker gets
            // counterclockwise ones.
            speed.Y *= -1f;
            if (location.X < 0)
            {
                speed.X *= -1;
                MySatellites.AddRange(Satellite.GenerateSatellites(this, boundingSphere.Radius,
                    MaxSatellites, Satellite.Behavior.ORBITING_CLOCKWISE));
            }
            else
            {
                MySatellites.AddRange(Satellite.GenerateSatellites(this, boundingSphere.Radius,
                    MaxSatellites, Satellite.Behavior.ORBITING_COUNTERCLOCKWISE));
            }

            // These sizes are static, so each new Linker resets the link size for every Linker; a
            // radius of 40 gives links of 40 by 20 pixels.
            linkWidth = (int)boundingSphere.Radius;
            linkHeight = (int)(boundingSphere.Radius / 2);
        }
        #endregion

        /// <summary>
        /// Both difficulty modes move the ship the same way; they differ only in HandleCollision.
        /// </summary>
        protected override void EasyMode(GameTime gameTime)
        {
            ProcessUpdate(gameTime);
        }

        protected override void HardMode(GameTime gameTime)
        {
            ProcessUpdate(gameTime);
        }

        private void ProcessUpdate(GameTime gameTime)
        {
            UpdateSatellites(gameTime);
            // Only satellites that are still orbiting count toward vitality, so one that is
            // launched or homing stops counting. The count is taken after pruning.
            vitality = (byte)MySatellites.Count(
                delegate(Satellite sat)
                {
                    return (sat.SatelliteType == Satellite.Behavior.ORBITING_CLOCKWISE ||
                        sat.SatelliteType == Satellite.Behavior.ORBITING_COUNTERCLOCKWISE);
                }
                );
            location = Vector3.Add(location, speed);

            // Y grows toward Top here, so the Linker is marked as introduced on the first frame it
            // drops below Top, and that frame does no bounce check.
            if (!isIntroduced && location.Y < maxBoundings.Top)
            {
                isIntroduced = true;
                return;
            }

            // At most one axis is reversed per frame, checked in the order right, left, bottom,
            // top. In a corner, X turns first and Y turns on a later frame.
            if (isIntroduced)
            {
                if (location.X > maxBoundings.Right)
                {
                    speed.X = ChangeDirection(speed.X);
                }
                else if (location.X < maxBoundings.Left)
                {
                    speed.X = ChangeDirection(speed.X);
                }
                else if (location.Y < maxBoundings.Bottom)
                {
                    speed.Y = ChangeDirection(speed.Y);
                }
                else if (location.Y > maxBoundings.Top)
                {
                    speed.Y = ChangeDirection(speed.Y);
                }
            }
        }

        /// <summary>
        /// Reverses the given component on the first five calls, while the counter goes from 1 to 5
        /// and stays below 6. From the sixth call on, it returns the value unchanged, so the Linker
        /// keeps going and leaves its bounds.
        /// </summary>
        private float ChangeDirection(float currentDirection)
        {
            currentRedirects++;
            if (currentRedirects < MAX_REDIRECTS)
            {
                return currentDirection * -1.0f;
            }
            else
                return currentDirection;
        }


        public override bool HandleCollision(GameObject collidingObject)
        {
            // A satellite is sent off only when the base class confirms the hit. The one nearest
            // the player ship is chosen; it becomes homing in hard mode and launched otherwise.
            bool collided = base.HandleCollision(collidingObject);
            if (true == collided)
            {
                Satellite nearestSatellite = Satellite.GetNearestSatellite(this,
               GameObjectManager.PlayerShip);

                if (true == GameObjectManager.isHardMode)
                {
                    nearestSatellite = Satellite.ChangeSatelliteTypeToHoming(nearestSatellite,
                        GameObjectManager.PlayerShip, 5000);
                }
                else
                {
                    nearestSatellite = Satellite.ChangeSatelliteTypeToLaunched(nearestSatellite,
                        GameObjectManager.PlayerShip);
                }
            }
            return collided;
        }


        #region ISatelliteProvider Members

        public List<Satellite> MySatellites { get; set; }

        public int MaxSatellites { get; set; }

        public void UpdateSatellites(GameTime gameTime)
        {
            // Removes every satellite whose IsBeingUsed is false, so destroyed satellites leave
            // both the list and the vitality count.
            ListExtensions.RemoveAll(MySatellites, delegate(Satellite sat)
            {
                return (sat.IsBeingUsed == false);
            }
                );

        }

        /// <summary>
        /// Creates the empty list that the constructor fills, and sets the cap of 3 that the
        /// constructor uses.
        /// </summary>
        public void InitializeSatelliteParameters()
        {
            MySatellites = new List<Satellite>();
            MaxSatellites = MAX_SATELLITES;
        }

        public bool HasSatellites()
        {
            return (MySatellites.Count > 0);
        }

        public void DestroyAllSatellites()
        {
            // The list is replaced by whatever Methods.DestroyAllSatellites returns.
            MySatellites = Methods.DestroyAllSatellites(MySatellites);
        }
        #endregion


        /// <summary>
        /// myobject must implement ISatelliteProvider; otherwise the as cast yields null and
        /// reading MySatellites throws. Every satellite gets its own drawable handling, and each
        /// orbiting one also queues a link at the Linker's screen position.
        /// </summary>
        internal static void HandleDrawableParameter(EnemyObject myobject)
        {
            ISatelliteProvider provider = myobject as ISatelliteProvider;
            for (int i = 0; i < provider.MySatellites.Count; i++)
            {
                Satellite sat = provider.MySatellites[i];
                Satellite.HandleDrawableParameter(sat);

                if (sat.SatelliteType == Satellite.Behavior.ORBITING_CLOCKWISE ||
                    sat.SatelliteType == Satellite.Behavior.ORBITING_COUNTERCLOCKWISE)
                {
                    float angle = (float)Math.Atan2(sat.Location.Y - myobject.Location.Y,
                        sat.Location.X - myobject.Location.X);
                    // Atan2 gives the world-space angle from the Linker to the satellite; negating
                    // it matches screen space, where Y runs the other way. A satellite straight
                    // above gives pi/2, which is drawn at -pi/2 and so points up on screen.
                    angle *= -1f;
                    Vector3 translatedLocation = ConvertWorldToScreen(myobject.Location);
                    linksToDraw.Add(new LinkParameters(translatedLocation.X, translatedLocation.Y, angle));
                }
            }
        }

        public static void Draw(GameTime gameTime)
        {
            // Call this once per frame, after every Linker has queued its links.
            DrawLinks(gameTime);
        }

        #region Helper Methods

        private static void DrawLinks(GameTime gameTime)
        {
            // Rotating about the midpoint of the texture's left edge makes each link start at the
            // Linker and extend toward its satellite.
            Vector2 origin = new Vector2(0, link.Height / 2);
            spriteBatch.Begin(); 
            foreach (LinkParameters parameters in linksToDraw)
            {
                Rectangle myRect =
                                new Rectangle((int)parameters.XPos, (int)parameters.YPos, linkWidth, linkHeight);
                spriteBatch.Draw(link, myRect, null,
                    Color.White, parameters.Angle, origin, SpriteEffects.None, 0);
            }
            spriteBatch.End();
            // Clearing the queue keeps one frame's links from being drawn again in the next frame.
            linksToDraw.Clear();
        }


        #endregion

        private static int linkWidth;
        private static int linkHeight;
    }


    struct LinkParameters
    {
        internal float XPos { get; set; }
        internal float YPos { get; set; }

        internal float Angle { get; set; }
        public LinkParameters(float x, float y, float theAngle)
            : this()
        {
            XPos = x;
            YPos = y;
            this.Angle = theAngle;
        }
    }
}
