using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Ascension.GameManager;
using System;

namespace Ascension
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class AscensionGame : Game
    {
        /// <summary>
        /// Top-level game that delegates updates to the GameManager.
        /// </summary>
        GraphicsDeviceManager graphics;
        GameManager.GameManager gameManager;
        GamerServicesComponent gamerServicesComponent;

        const int WINDOW_WIDTH = 1280;
        const int WINDOW_HEIGHT = 720;

        public AscensionGame()
        {
            graphics = new GraphicsDeviceManager(this);
            // Requests a 1280x720 back buffer. Title-safe areas used elsewhere derive from this
            // viewport.
            graphics.PreferredBackBufferWidth = WINDOW_WIDTH;
            graphics.PreferredBackBufferHeight = WINDOW_HEIGHT;

            Content.RootDirectory = "Content";
            gameManager = new GameManager.GameManager(this);

            // Gamer services must exist for sign-in and Guide calls. It is initialized and updated
            // by hand below rather than through Components.
            gamerServicesComponent = new GamerServicesComponent(this);
            Exiting += new EventHandler<EventArgs>(AscensionGame_Exiting);

        }

        void AscensionGame_Exiting(object sender, EventArgs e)
        {

        }


        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            gamerServicesComponent.Initialize();
            base.Initialize();
        }
        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
        }
        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }
        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {


            // The game manager updates before gamer services, so Guide state read this frame comes
            // from the previous update.
            gameManager.Update(gameTime);
            gamerServicesComponent.Update(gameTime);
        }
        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {

            base.Draw(gameTime);
        }
    }
}
