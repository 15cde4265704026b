/*
 * A special-weapon projectile flies from the player's cannon toward a target point, then becomes a
 * sphere that grows, pulses for a fixed time and shrinks away. Update runs a one-way state machine
 * from LAUNCHED to GONE. It moves the object and sets boundingSphere's radius from scaleFactor.
 * Draw animates a 4x4 sprite sheet scaled by the same scaleFactor, so the picture and the hit area
 * grow and shrink together. HandleCollisionOnEnemy changes that same state: a hit during flight
 * detonates the field early, and a boss hit cuts the pulsing phase short.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GameLibrary.Audio;
using System.Collections.Generic;
using Ascension.GameObjects.Enemies;
using Ascension.ExtensionMethods;

namespace Ascension.GameObjects
{
    internal class DestructionField : Projectile, ISpecialWeapon
    {
        #region Enumerations

        private enum Status
        {
            LAUNCHED,  FLYING, DETONATING,
            EXPANDING, PULSATING, COLLAPSING, GONE
        }

        #endregion

        #region Field Region
        /// <summary>
        /// Enemies already counted by this field. The list is passed by ref to
        /// Methods.VerifyNewCollisionAndProcess on each overlap and kept for the field's whole
        /// life.
        /// </summary>
        List<GameObject> collidedEnemies = new List<GameObject>();

        /// <summary>
        /// Change in scaleFactor per update while expanding and collapsing. Starting from 0.2,
        /// expansion reaches maxSize 5.0 after about 48 updates.
        /// </summary>
        const float growthRate = 0.1f;
        const float maxSize = 5.0f;
        /// <summary>
        /// Milliseconds the field spends in PULSATING, measured by time.
        /// </summary>
        const float MAX_DURATION = 8500;
        /// <summary>
        /// Used both as the lower scaleFactor bound that ends COLLAPSING and as the amount added to
        /// time on a damage hit.
        /// </summary>
        const float timeHit = 0.0f;

        /// <summary>
        /// Starts at LAUNCHED, the enum's default value, because the constructor never assigns it.
        /// </summary>
        Status theState;
        float time;

        // Sprite sheet
        float baseRadius;
        Texture2D spriteSheet;

        const int SPRITE_SHEET_ROWS = 4;
        const int SPRITE_SHEET_COLS = 4;
        const int SPRITE_DELAY = 50;

        /// <summary>
        /// The row is multiplied by spriteWidth to give the frame's X, and the col by spriteHeight
        /// to give its Y.
        /// </summary>
        int currentSpriteSheetRow;
        int currentSpriteSheetCol;
        float spriteHeight;
        float spriteWidth;
        int currentSpriteDelay;

        GraphicsDevice device;
        /// <summary>
        /// Distance on each of X and Y within which a flying field counts as arrived.
        /// </summary>
        const int minimumKillDistance = 5;
        #endregion

        #region Properties

        /// <summary>
        /// Fraction of the pulsing time used; 4250 ms gives 0.5. A boss hit sets time to
        /// MAX_DURATION, giving 1, and the last pulsing update can push the value slightly past 1.
        /// </summary>
        public float PercentageComplete
        {
            get
            {
                return time / MAX_DURATION;
            }
        }

        #endregion

        #region Constructor Region

        /// <summary>
        /// baseRadius is three times the radius from the DESTRUCTION_POD settings, and the sphere
        /// starts at 0.2 of that. speed becomes a per-update velocity along the line from origin to
        /// destination.
        /// </summary>
        public DestructionField(PlayerObject parent, Vector3 origin, Vector3 destination)
            : base(origin, destination, GameObjectSettings.ObjectParameters[ObjectType.DESTRUCTION_POD])
        {
            spriteSheet = GameObjectManager.contentManager.Load<Texture2D>("destruction-field");
            baseRadius = boundingSphere.Radius * 3;
            spriteHeight = spriteSheet.Height / 4;
            spriteWidth = spriteSheet.Width / 4;

            device = GameObjectManager.graphicsDevice;

            // The model faces along the cannon's Z rotation turned half a turn, with Y set to 90
            // degrees in radians.
            orientation.Z = parent.Cannon.Orientation.Z;
            orientation.Z += (float)Math.PI;
            orientation.Y = 90.0f * ((float)Math.PI / 180.0f);

            trajectory = Vector3.Subtract(destination, origin);
            trajectory.Normalize();

            // Componentwise product of the unit direction and the base speed vector; each FLYING
            // update adds it to location.
            speed = Vector3.Multiply(trajectory, speed);

            scaleFactor = 0.20f;
            boundingSphere.Radius = baseRadius * scaleFactor;
        }

        #endregion

        #region Update region

        /// <summary>
        /// Each call runs one state step. LAUNCHED and DETONATING play their sound and advance, so
        /// each lasts exactly one update.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            switch (theState)
            {
                case Status.LAUNCHED:
                    GameObjectManager.TheAudioEngine.PlaySFX(AudioEngine.SFX.DestructionPod_Thrown, GameObjectManager.Settings.SFXVolume);
                    theState = Status.FLYING;
                    break;
                case Status.FLYING:
                    // The arrival check ignores Z: location (103, 98) against destination (100,
                    // 100) is within 5 on both axes, so the field detonates.
                    this.location = Vector3.Add(location, speed);

                    if (MathHelper.Distance(location.X, destination.X) < minimumKillDistance &&
                        MathHelper.Distance(location.Y, destination.Y) < minimumKillDistance)
                    {
                        theState = Status.DETONATING;
                    }

                    break;
                case Status.DETONATING:
                    GameObjectManager.TheAudioEngine.PlaySFX(AudioEngine.SFX.DestructionPod_Detonate, GameObjectManager.Settings.SFXVolume);
                    theState = Status.EXPANDING;
                    break;
                case Status.EXPANDING:
                    if (scaleFactor < maxSize)
                    {
                        scaleFactor += growthRate;
                        boundingSphere.Radius = baseRadius * scaleFactor;
                    }
                    else
                    {
                        theState = Status.PULSATING;
                    }

                    break;
                case Status.PULSATING:
                    // Only this state advances time, so the duration counts from the moment the
                    // field is fully grown.
                    time += gameTime.ElapsedGameTime.Milliseconds;

                    // Spin graphic
                    orientation.X += (float)Math.PI;
                    orientation.Y += (float)Math.PI;

                    if (time >= MAX_DURATION)
                    {
                        GameObjectManager.TheAudioEngine.PlaySFX(AudioEngine.SFX.DestructionPod_Fizzle, GameObjectManager.Settings.SFXVolume);
                        theState = Status.COLLAPSING;
                    }

                    break;
                case Status.COLLAPSING:
                    // Shrinks by 0.1 per update until scaleFactor is no longer above timeHit, then
                    // moves to GONE.
                    if (scaleFactor > timeHit)
                    {
                        scaleFactor -= growthRate;
                        boundingSphere.Radius = baseRadius * scaleFactor;
                    }
                    else
                    {
                        theState = Status.GONE;
                    }

                    break;
                case Status.GONE:
                    // Clears the player ship's SpecialActive flag again on every update while the
                    // object stays in GONE.
                    GameObjectManager.PlayerShip.SpecialActive = false;
                    break;
            }
        }

        #endregion

        #region Render Region

        public override void Draw(GameTime gameTime)
        {
            DrawFromSpriteSheet(gameTime);
        }

        private void DrawFromSpriteSheet(GameTime gameTime)
        {
            // Projects the world location into screen pixels and centers a rectangle there sized
            // frame × scaleFactor / 5. A 128 px frame draws 128 px wide at scale 5.0 and about 5
            // px wide at 0.2.
            Vector3 screenSpace = GameObjectManager.graphicsDevice.Viewport.Project(location,
                GameObjectManager.camera.Projection, GameObjectManager.camera.View, Matrix.Identity);
            Rectangle bounds = new Rectangle(
                (int)(screenSpace.X - ((spriteWidth * scaleFactor) / 5) / 2),
                (int)(screenSpace.Y - ((spriteHeight * scaleFactor) / 5) / 2),
                (int)((spriteWidth * scaleFactor) / 5),
                (int)((spriteHeight * scaleFactor) / 5));

            Rectangle framing = new Rectangle((int)(currentSpriteSheetRow * spriteWidth),
                (int)(currentSpriteSheetCol * spriteHeight), (int)spriteWidth, (int)spriteHeight);

            // Begins and ends its own batch, so the call must not be nested inside another
            // Begin/End pair.
            GameObjectManager.spriteBatch.Begin();
            GameObjectManager.spriteBatch.Draw(spriteSheet, bounds, framing, Color.White);
            GameObjectManager.spriteBatch.End();

            // The animation clock advances in Draw. Once more than 50 ms has built up, it takes
            // one frame step, goes through all 4 rows before moving to the next col, and wraps
            // after 16 frames.
            currentSpriteDelay += gameTime.ElapsedGameTime.Milliseconds;

            if (currentSpriteDelay > SPRITE_DELAY)
            {
                currentSpriteDelay = 0;

                currentSpriteSheetRow++;

                if (currentSpriteSheetRow >= SPRITE_SHEET_ROWS)
                {
                    currentSpriteSheetRow = 0;

                    currentSpriteSheetCol++;

                    if (currentSpriteSheetCol >= SPRITE_SHEET_COLS)
                    {
                        currentSpriteSheetCol = 0;
                    }
                }
            }
        }
        #endregion

        #region Handle Collision

        public bool HandleCollisionOnEnemy(GameObject enemyObject)
        {
            bool hit = false;

            if (boundingSphere.Intersects(enemyObject.BoundingSphere))
            {
                hit = Methods.VerifyNewCollisionAndProcess(enemyObject, ref collidedEnemies);
            }

            if (hit)
            {
                if (enemyObject.TypeOfObject != ObjectType.ENEMY_LASER)
                {
                    GameObjectManager.TheAudioEngine.PlaySFX(AudioEngine.SFX.DestructionPod_Damage, GameObjectManager.Settings.SFXVolume);
                    time += timeHit;
                }

                // An enemy met in flight sets the field off where it is, not at the destination.
                if (theState == Status.FLYING)
                {
                    theState = Status.DETONATING;
                }

                // A boss hit sets time to the full duration, so the first PULSATING update after
                // it starts the collapse.
                if (hit && enemyObject.TypeOfObject == ObjectType.BOSS)
                {
                    time = MAX_DURATION;
                }
            }

            return hit;
        }
        #endregion
    }
}
