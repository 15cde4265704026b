/*
 * Draws the player's heads-up display. It shows a ring gauge of weapon points with a multiplier
 * ring behind it when no special is active, the current special-weapon icon, an aim reticle
 * projected from the target's world position, a row of health pellets, and the score in
 * LevelSelect games. The constructor loads the assets and derives every layout size from the gauge
 * texture and the player's total vitality. Update copies player state into the gauge fractions,
 * colour and icon. Draw then renders from those cached values, so Update should run before it each
 * frame.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using GameLibrary.Options;
using GameLibrary.Rumble;

#endregion

namespace Ascension.GameObjects
{
    public class HeadsUpDisplay
    {
        #region Private constants
        /// <summary>
        /// The pulse moves the green channel between these bounds by FADE_RATE per call, which
        /// takes 25 calls in each direction.
        /// </summary>
        private const float MIN_FADE = 0.0f;
        private const float MAX_FADE = 0.5f;
        private const float FADE_RATE = .02f;
        private const string SCORE = "SCORE: ";
        #endregion

        #region Variables
        Vector2 hudLocation;

        /// <summary>
        /// A quarter of the player's vitality at construction; pellets turn crimson when current
        /// vitality drops below it.
        /// </summary>
        readonly int THRESHOLD;
        SpriteBatch batch;
        PlayerObject.ActiveWeapon currentWeapon;
        Effect theEffect;
        Texture2D pointGauge;
        Texture2D iconCurrentWeapon;
        Texture2D iconRegenerator, iconDeathBlossom, iconMissileCluster, iconHyperLaser;
        Texture2D pellet;
        PlayerObject playerObject;

        string streak = string.Empty;

        float scale = 0.5f;
        float currentMultiplier;
        float currentPoints;

        Color gaugeChargingColor = Color.Transparent;
        Color healthColour = Color.White;
        Color damageColour = Color.DarkSlateGray;
        Color healthToRegenColour = Color.Cyan;
        Color startColour = Color.Red;
        Color midColour = Color.Yellow;

        GraphicsDevice graphicsDevice;

        readonly int OFFSET;
        readonly int SPACE_PER_PELLET;
        readonly int HEALTH_WIDTH;
        /// <summary>
        /// Static, so PELLET_HEIGHT reports the value from the most recently constructed display.
        /// </summary>
        static int HEALTH_HEIGHT;
        float currentFade;
        bool isIncrementingTo = true;
        readonly Rectangle SPECIAL_ICON_LOCATION;

        public static int PELLET_HEIGHT
        {
            get { return HEALTH_HEIGHT; }
        }

        #endregion


        #region Initialization

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="content">Content.  Needs the point gauge texture, and the RotatingGauge.fxc</param>
        /// <param name="device">Graphics device.  Used to get the Device Viewport</param>
        public HeadsUpDisplay(ContentManager content, GraphicsDevice device, PlayerObject parent)
        {
            playerObject = parent;
            graphicsDevice = device;
            batch = new SpriteBatch(graphicsDevice);

            pointGauge = content.Load<Texture2D>(@"HudAssets\meter");
            theEffect = content.Load<Effect>(@"HudAssets\RotatingGauge");

            OFFSET = pointGauge.Height / 2;
            iconDeathBlossom = content.Load<Texture2D>(@"HudAssets\icon_death-blossom");
            iconHyperLaser = content.Load<Texture2D>(@"HudAssets\icon_hyper-laser");
            iconMissileCluster = content.Load<Texture2D>(@"HudAssets\icon_destruction-field");
            iconRegenerator = content.Load<Texture2D>(@"HudAssets\icon_regenerator");
            // The reticle image is stored statically on Reticle, where DrawCurrentWeapon reads it
            // back.
            Reticle.ReticleImage = content.Load<Texture2D>(@"HudAssets\reticle");
            pellet = content.Load<Texture2D>(@"HudAssets\health_pellet");
            iconCurrentWeapon = iconRegenerator;

            hudLocation = new Vector2(graphicsDevice.Viewport.TitleSafeArea.Left, graphicsDevice.Viewport.TitleSafeArea.Top);

            // Example with a 256×256 gauge and scale 0.5: the icon region is 96 pixels, and the
            // icon sits at (left+16, top+16), centred in the 128-pixel scaled gauge.
            float specialIconRegionSize = pointGauge.Height * scale * .75f;
            int iconSize = (int)specialIconRegionSize;
            SPECIAL_ICON_LOCATION = new Rectangle(
                (int)(hudLocation.X + (pointGauge.Width / 2 * scale - specialIconRegionSize / 2f)),
                (int)(hudLocation.Y + (pointGauge.Height / 2 * scale - specialIconRegionSize / 2f)),
                iconSize, iconSize);
            // Pellet spacing divides the scaled gauge width among all vitality slots; a width of
            // 128 and 10 slots gives 12 (truncated from 12.8). HEALTH_WIDTH is then 8, leaving a
            // gap between pellets, and HEALTH_HEIGHT is 32.
            SPACE_PER_PELLET = (int)((pointGauge.Width * scale) / playerObject.TotalVitality);
            HEALTH_WIDTH = (SPACE_PER_PELLET * 2)/3;
            HEALTH_HEIGHT = (int)((pointGauge.Height * scale) / 4f);
            THRESHOLD = (playerObject.Vitality / 4);
        }

        #endregion


        #region Core

        public void Update(GameTime gameTime)
        {
            UpdateGauge();
            // An unmatched weapon keeps the previously shown icon.
            switch (currentWeapon)
            {
                case PlayerObject.ActiveWeapon.DEATHBLOSSOM:
                    iconCurrentWeapon = iconDeathBlossom;
                    break;

                case PlayerObject.ActiveWeapon.MISSILEPOD:
                    iconCurrentWeapon = iconMissileCluster;
                    break;

                case PlayerObject.ActiveWeapon.HYPERLASER:
                    iconCurrentWeapon = iconHyperLaser;
                    break;

                case PlayerObject.ActiveWeapon.REGENERATE:
                    iconCurrentWeapon = iconRegenerator;
                    break;

                default:
                    break;
            }
        }

        public void UpdateGauge()
        {
            // Fills the point ring as a fraction of maximum weapon energy. While a special is
            // active, it shows the special's remaining fraction instead.
            currentPoints = playerObject.Points/playerObject.MaxWeaponEnergy;
            if (playerObject.SpecialActive)
            {
                currentPoints = 1 - playerObject.specialWeapon.PercentageComplete;
            }
            // The multiplier ring shows points plus multiplier, so it extends past the point ring
            // drawn over it.
            currentMultiplier = (playerObject.Multiplier + playerObject.Points)/playerObject.MaxWeaponEnergy;
            currentWeapon = playerObject.CurrentWeapon;
            if (currentPoints >= 1)
            {
                gaugeChargingColor = PulsateColour();
            }

            else
            {
                if (playerObject.SpecialActive)
                {
                    // Shades from (0,0.5,0.5) at the start of the special to full cyan at
                    // completion.
                    gaugeChargingColor = new Color(0, .5f + playerObject.specialWeapon.PercentageComplete/2, .5f + playerObject.specialWeapon.PercentageComplete/2);
                }
                else
                {
                    // Red brightness tracks the charge, e.g. half charged gives (0.5,0,0).
                    gaugeChargingColor = new Color(currentPoints, 0, 0);
                }
            }
        }

        /// <summary>
        /// Called once per Update while the gauge is full; it bounces the green channel between 0
        /// and 0.5 to pulse between red and orange.
        /// </summary>
        private Color PulsateColour()
        {
            if (isIncrementingTo)
            {
                currentFade += FADE_RATE;
                if (currentFade >= MAX_FADE)
                {
                    currentFade = MAX_FADE;
                    isIncrementingTo = false;
                }
            }
            else
            {
                currentFade -= FADE_RATE;
                if (currentFade <= MIN_FADE)
                {
                    currentFade = MIN_FADE;
                    isIncrementingTo = true;
                }
            }
            return new Color(1, currentFade, 0);
        }

        public void Draw()
        {
            DrawHealthBar();
            DrawPointsRing();
            DrawCurrentWeapon();
            if (GameObjectManager.Settings.GameType == OptionSettings.GameplayStyle.LevelSelect)
            {
                DrawScore();
            }
        }

        private void DrawScore()
        {
            // scorePosition and stringWidth are computed, but the text is drawn at the top of the
            // HUD, just right of the scaled gauge.
            float scorePosition = pointGauge.Height + HEALTH_HEIGHT;
            batch.Begin();
            float stringWidth = GameObjectManager.Font.MeasureString(SCORE).X;
            Vector2 pointLocation = new Vector2(hudLocation.X + pointGauge.Width * scale, hudLocation.Y);
            batch.DrawString(GameObjectManager.Font, String.Format("{0}{1}", SCORE, playerObject.FlatScore), pointLocation, Color.White);
            batch.End();
        }

        private void DrawCurrentWeapon()
        {
            batch.Begin();
            batch.Draw(iconCurrentWeapon, SPECIAL_ICON_LOCATION, Color.White);

            // Projects the target's world location to screen space with the camera's matrices;
            // subtracting half the image size centres the reticle on that point.
            Vector3 reticleVec = graphicsDevice.Viewport.Project(playerObject.Target.Location, GameObjectManager.camera.Projection, GameObjectManager.camera.View, Matrix.Identity);

            Vector2 reticleLocation = new Vector2(reticleVec.X - Reticle.ReticleImage.Width / 2, reticleVec.Y - Reticle.ReticleImage.Height / 2);

            batch.Draw(Reticle.ReticleImage, reticleLocation, Color.White);
            batch.End();
        }

        private void DrawPointsRing()
        {
            if (!playerObject.SpecialActive)
            {
                // The multiplier ring is drawn first, so the point ring, using the same texture
                // and position, is drawn over it.
                DrawMultiplierRing();
            }
            DrawPointRing();
        }

        private void DrawPointRing()
        {
            theEffect.Parameters["meterValue"].SetValue(currentPoints);
            theEffect.Parameters["Color"].SetValue(gaugeChargingColor.ToVector4());
            // Immediate mode draws each sprite as it is submitted, so the effect pass applied next
            // is active for the gauge sprite. NonPremultiplied blending uses the colour's alpha
            // directly.
            batch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
            theEffect.CurrentTechnique.Passes[0].Apply();
            batch.Draw(pointGauge, hudLocation, null, Color.White, 0f, Vector2.Zero, scale, SpriteEffects.None, 1.0f);

            batch.End();
        }

        private void DrawMultiplierRing()
        {
            // Set the parameters
            theEffect.Parameters["meterValue"].SetValue(currentMultiplier);
            // Blue intensity follows the multiplier fraction, at half alpha.
            theEffect.Parameters["Color"].SetValue(new Vector4(0, 0, currentMultiplier, .5f));

            batch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);

            // Set the passes for the gauge Effect
            theEffect.CurrentTechnique.Passes[0].Apply();

            // Draw the puppy
            batch.Draw(pointGauge, hudLocation, null, Color.White, 0f, Vector2.Zero, scale, SpriteEffects.None, 1.0f);
            batch.End();
        }

        private void DrawHealthBar()
        {
            // Pellets sit in one row just below the scaled gauge.
            int healthY = (int)((hudLocation.Y + pointGauge.Height * scale));
            batch.Begin();
            // Draw the health
            int i = 0;
            healthColour = Color.White;
            if (playerObject.Vitality < THRESHOLD)
            {
                healthColour = Color.Crimson;
            }
            // Draw the normal health bars
            Regenerator theRegenerator = playerObject.specialWeapon as Regenerator;
            // The three loops share the slot index. For example, with total 10, vitality 4 and 3
            // pending regeneration, slots 0–3 are white, 4–6 cyan and 7–9 grey.
            for (; i < playerObject.Vitality; i++)
            {
                batch.Draw(
                    pellet,
                    new Rectangle((int)(i * SPACE_PER_PELLET + hudLocation.X), healthY, HEALTH_WIDTH, HEALTH_HEIGHT),
                    healthColour
                    );
            }
            // Draw the regenerate bars
            int regenAmount = 0;
            if (theRegenerator != null)
            {
                regenAmount = theRegenerator.AmountToRegen - theRegenerator.AmountRegenerated;
            }
            // Pending regeneration is capped at the total number of slots.
            for (; i < playerObject.Vitality + regenAmount && i < playerObject.TotalVitality; i++)
            {
                batch.Draw(
                    pellet,
                    new Rectangle((int)(i * SPACE_PER_PELLET + hudLocation.X), healthY, HEALTH_WIDTH, HEALTH_HEIGHT),
                    healthToRegenColour
                    );
            }
            // Draw the damaged health bars
            for (int j = playerObject.Vitality + regenAmount; j < playerObject.TotalVitality; j++)
            {
                batch.Draw(
                    pellet,
                    new Rectangle((int)(j * SPACE_PER_PELLET + hudLocation.X), healthY, HEALTH_WIDTH, HEALTH_HEIGHT),
                    damageColour
                    );
            }
            batch.End();
        }

        #endregion
    }
}
