using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using GameLibrary.Audio;

namespace Ascension.MenuSystem
{
    /// <summary>
    /// The background screen sits behind all the other menu screens.
    /// It draws a background image that remains fixed in place regardless
    /// of whatever transitions the screens on top of it may be doing.
    /// </summary>
    internal class BackgroundScreen : GameScreen
    {
        ContentManager content;

        Texture2D backgroundTexture;


        /// <summary>
        /// Constructor.
        /// </summary>
        public BackgroundScreen()
        {
            
            // A 0.1 s fade in and out.
            TransitionOnTime = TimeSpan.FromSeconds(0.1); 
            TransitionOffTime = TimeSpan.FromSeconds(0.1);
        }

        /// <summary>
        /// Loads a randomly chosen background texture through this screen's
        /// own ContentManager.
        /// </summary>
        public override void LoadContent()
        {
            // Its own ContentManager, so UnloadContent frees only this screen's textures. It is
            // created once and reused on reload.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            // Next(4) returns 0..3 for both picks, giving 16 names. For example kind = 1 and
            // number = 2 load Textures\hot_nebula_2.
            Random random = new Random();
            int kind = random.Next(4);
            int number = random.Next(4);
            string theTexture = "";

            switch (kind)
            {
                case 0:
                    theTexture = "gray_matter_";
                    break;
                case 1:
                    theTexture = "hot_nebula_";
                    break;
                case 2:
                    theTexture = "ice_field_";
                    break;
                case 3:
                    theTexture = "thick_rb_";
                    break;
                default:
                    break;
            }

            theTexture = theTexture + number.ToString();
            backgroundTexture = content.Load<Texture2D>(@"Textures\" + theTexture);
        }

        public override void UnloadContent()
        {
           content.Unload();
        }

        /// <summary>
        /// Updates the background screen. Unlike most screens, this should not
        /// transition off even if it is covered by another screen: it is supposed
        /// to be covered, after all! This overload forces the coveredByOtherScreen
        /// parameter to false in order to stop the base Update method wanting to
        /// transition off.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, false);
        }

        /// <summary>
        /// Draws the background screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            
            // Cleared first because additive blending adds onto whatever is already in the target.
            ScreenManager.GraphicsDevice.Clear(Color.Black);
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            Rectangle fullscreen = new Rectangle(0, 0,
                                                 viewport.Width, viewport.Height);

            // Under BlendState.Additive the alpha scales how much of the image is added, so the
            // fade follows the transition.
            byte fade = TransitionAlpha;

            Color fadercolour = Color.White;
            fadercolour.A = fade;

            spriteBatch.Begin( SpriteSortMode.Deferred, BlendState.Additive );

            spriteBatch.Draw(backgroundTexture, fullscreen, fadercolour);

            if (ScreenManager.DisplayLogo)
            {
                // The logo is centred horizontally on the safe area, and vertically on a fifth of
                // its height.
                Vector2 pos = new Vector2(ScreenManager.viewport.TitleSafeArea.Center.X - ScreenManager.GameLogo.Width / 2,
                                            ScreenManager.viewport.TitleSafeArea.Height/5 - ScreenManager.GameLogo.Height / 2);
                spriteBatch.Draw(ScreenManager.GameLogo, pos, Color.White);
                
            }
            spriteBatch.End();
        }
    }



}
