/*
 * Runs three stacks of menu screens: the main stack, a pause stack and a loading stack. Each frame
 * it updates and draws just one of them: the pause stack if IsPaused is set, otherwise the loading
 * stack if IsLoading is set, otherwise the main stack. Screens pass through ProcessNewScreen,
 * which links them to this manager, initializes them, and loads their content at once when
 * Initialize has already run; otherwise LoadContent loads them all together. Update walks the
 * chosen stack from top to bottom, so the first active screen takes the input and full screens
 * mark the ones below as covered. It also starts menu music, refreshes trial mode and draws an
 * aiming reticle over the main stack.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using GameLibrary.Audio;
using GameLibrary.Options;
using Ascension.GameObjects;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;

using Ascension.MenuSystem.Screens;

using AudioEngine = GameLibrary.Audio.AudioEngine;

namespace Ascension.MenuSystem
{
    public class MenuSystemManager : DrawableGameComponent
    {
        #region Properties

        public PlayerIndex ActivePlayer
        {
            get { return activePlayer; }
            protected set
            { }
        }

        internal InputState input = new InputState();
        /// <summary>
        /// Main stack. The last element is the top screen, which takes input first and is drawn
        /// last.
        /// </summary>
        internal List<GameScreen> screens = new List<GameScreen>();
        internal List<GameScreen> pauseScreens = new List<GameScreen>();
        /// <summary>
        /// Scratch copy of the stack being updated, refilled every Update. RemoveScreen also
        /// removes from it, so a screen removed during an update pass is not updated later in that
        /// pass.
        /// </summary>
        private List<GameScreen> screensToUpdate = new List<GameScreen>();
        /// <summary>
        /// Filled in the constructor with a background and a LoadScreen, prepared ahead of time and
        /// shown while IsLoading is set.
        /// </summary>
        private List<GameScreen> loadingScreens = new List<GameScreen>();

        internal List<Texture2D> instructionScreens = new List<Texture2D>();

        /// <summary>
        /// Static, so every instance shares it. Initialize sets it to MENU, and it can be read and
        /// written through GetGameStatus and SetGameStatus.
        /// </summary>
        internal static GameStatus menuGameStatus;

        /// <summary>
        /// Player whose gamepad moves the reticle and who is given control of pause and loading
        /// screens created here.
        /// </summary>
        internal PlayerIndex activePlayer;
        internal SignedInGamer activeGamer;
        /// <summary>
        /// Refreshed from Guide.IsTrialMode on every Update.
        /// </summary>
        internal bool inTrialMode;

        internal ContentManager content;

        internal AudioEngine theAudioEngine;

        internal OptionSettings options;
        
        private SpriteBatch spriteBatch;
        private SpriteFont font, selectFont;
        private Texture2D blankTexture, gameLogo;

        internal Texture2D BlankOverlay
        {
            get { return blankTexture; }
        }
        internal Texture2D pauseBackground;
        internal Texture2D teamLogo;

        internal Viewport viewport;

        public Viewport Viewport
        {
            get { return viewport; }
            set { viewport = value; }
        }

        public Texture2D GameLogo
        {
            get { return gameLogo; }
        }
        public bool DisplayLogo
        {
            get;
            set;
        }

        private Reticle reticle;

        /// <summary>
        /// Static and shared. Update and Draw check it before IsLoading, so the pause stack wins
        /// when both are set, and it also stops menu music from starting.
        /// </summary>
        public static bool IsPaused
        {
            get;
            set;
        }
        public bool IsLoading
        {
            get;
            set;
        }

        /// <summary>
        /// Set only after base.Initialize has run LoadContent. Screens added in the constructor
        /// therefore get their content from the loops in LoadContent, and later screens get it from
        /// ProcessNewScreen.
        /// </summary>
        private bool isInitialized = false;

        public SignedInGamer ActiveGamer
        {
            get { return activeGamer; }
            set { activeGamer = value; }
        }

        internal InputState Input
        {
            get { return input; }
        }

        public SpriteBatch SpriteBatch
        {
            get { return spriteBatch; }
        }
        public SpriteFont Font
        {
            get { return font; }
        }
        public SpriteFont SelectFont
        {
            get { return selectFont; }
        }

        /// <summary>
        /// Float components, so the alpha of 0.25 is about 64 out of 255.
        /// </summary>
        public Color MasterTransparency = new Color(0.0f, 0.0f, 0.0f, 0.25f);

        #endregion

        #region Constructor
        public MenuSystemManager(Game game)
            : base(game)
        {
            // Casts to the concrete OptionSettings: a service of another type registered under
            // IOptionSettings throws InvalidCastException, and a missing service leaves options
            // null until Update first uses it.
            options = (OptionSettings)game.Services.GetService(typeof(IOptionSettings));

            theAudioEngine = (AudioEngine)game.Services.GetService(typeof(IAudioEngine));

            inTrialMode = Guide.IsTrialMode;
            
            // The background goes in first so it sits under the intro screen. Content is not
            // loaded here because isInitialized is still false.
            AddScreen(new BackgroundScreen(), null);
            AddScreen(new IntroScreen(), null);

            // Processed but kept out of the main stack; they are used only while IsLoading is set.
            loadingScreens.Add(ProcessNewScreen(new BackgroundScreen(), null));
            loadingScreens.Add(ProcessNewScreen(new LoadScreen(), null));

            //Load reticle
            ObjectInfo info = new ObjectInfo();
            info.objectType = ObjectType.RETICLE;
            info.speed = new Vector3(10.0f, 10.0f, 0.0f);
            reticle = new Reticle(info);
        }
        #endregion

        #region Main Methods

        public override void Initialize()
        {
            base.Initialize();
            
            menuGameStatus = GameStatus.MENU;

            isInitialized = true;
        }

        protected override void LoadContent()
        {
            // Must be set before the screen loops below, because screens such as PurchaseScreen
            // load through ScreenManager.content.
            content = Game.Content;
            spriteBatch = new SpriteBatch(this.GraphicsDevice);
            font = content.Load<SpriteFont>("MenuSystem\\menufont");
            selectFont = content.Load<SpriteFont>("MenuSystem\\SelecFont");

            blankTexture = content.Load<Texture2D>("MenuSystem\\blank");

            theAudioEngine.AddSong(AudioEngine.AudioTrack.MainMenu, content.Load<Song>("Music\\menu"));
            theAudioEngine.AddSfx(AudioEngine.SFX.Menu, content.Load<SoundEffect>("MenuSystem\\Audio\\sound75"));
            theAudioEngine.RepeatSong(true);

            Reticle.ReticleImage = content.Load<Texture2D>("HudAssets\\reticle");
            gameLogo = content.Load<Texture2D>("MenuSystem\\title");

            teamLogo = content.Load<Texture2D>("MenuSystem\\hd-logo-dark");

            // Loads content for screens added before Initialize, namely those from the
            // constructor.
            foreach (GameScreen screen in screens)
                screen.LoadContent();

            foreach (GameScreen screen in loadingScreens)
            {
                screen.LoadContent();
            }


            // Loaded after the screen loops, so a screen that reads pauseBackground or
            // instructionScreens during its own LoadContent in this pass would find them unset.
            pauseBackground = content.Load<Texture2D>("MenuSystem\\pausebackground");

            instructionScreens.Add(content.Load<Texture2D>("MenuSystem\\controls"));
            instructionScreens.Add(content.Load<Texture2D>("MenuSystem\\hud"));
        }

        protected override void UnloadContent()
        {
            foreach (GameScreen screen in screens)
                screen.UnloadContent();

            foreach (GameScreen screen in loadingScreens)
                screen.UnloadContent();

            foreach (GameScreen screen in pauseScreens)
                screen.UnloadContent();

        }
        public override void Update(GameTime gameTime)
        {
            // Menu music starts only when nothing is playing, the game is not paused, BGM volume
            // is not OFF and no AudioScreen is on the main stack.
            bool audioScreenOpen = screens.Exists((screenToCheck) => screenToCheck is AudioScreen);

            if (!theAudioEngine.IsPlayingMusic && !IsPaused && options.BGMVolume != OptionSettings.Volume.OFF && !audioScreenOpen)
                theAudioEngine.PlaySong(AudioEngine.AudioTrack.MainMenu, options.BGMVolume, true);

            // Applied every frame so a volume change in the options takes effect while a song is
            // already playing.
            theAudioEngine.SetMusicVolume(options.BGMVolume);
            inTrialMode = Guide.IsTrialMode;

            input.Update();

            // Working from a copy lets screens add or remove screens during their own Update
            // without changing the list this loop walks.
            screensToUpdate.Clear();

            if (IsPaused)
            {
                foreach (GameScreen screen in pauseScreens)
                {
                    screensToUpdate.Add(screen);
                }
            }
            else if (IsLoading)
            {
                foreach (GameScreen screen in loadingScreens)
                {
                    screensToUpdate.Add(screen);
                }
            }
            else
            {
                foreach (GameScreen screen in screens)
                {
                    screensToUpdate.Add(screen);
                }

                reticle.Update(gameTime);

                // The reticle reads the gamepad only when the top screen is not the intro; an
                // empty stack skips input as well.
                if (screensToUpdate.Count > 0 && !(screensToUpdate[screensToUpdate.Count - 1] is IntroScreen))
                    reticle.UpdateInput(GamePad.GetState(activePlayer));
            }

            if (screensToUpdate.Count > 0)
            {
                // The logo follows the top screen's setting and keeps its last value when the
                // chosen stack is empty.
                DisplayLogo = screensToUpdate[screensToUpdate.Count - 1].ShowGameLogo;
            }

            // Starts true when the game window is inactive, so in that case no screen gets
            // HandleInput.
            bool otherScreenHasFocus = !Game.IsActive;
            bool coveredByOtherScreen = false;

            // Example with main stack [Background, MainMenu, popup MessageBox]: the MessageBox is
            // updated with (false, false), is active, takes input and leaves covered false.
            // MainMenu is updated with focus taken and not covered, then sets covered. Background
            // is updated as covered.
            while (screensToUpdate.Count > 0)
            {
                // Pop the top screen from the back of the list
                GameScreen topScreen = screensToUpdate[screensToUpdate.Count - 1];
                screensToUpdate.RemoveAt(screensToUpdate.Count - 1);

                topScreen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

                // Only a screen that is transitioning on or active claims focus; a screen that is
                // transitioning off lets the next one down take the input.
                if ((topScreen.ScreenState == ScreenState.TransitionOn || topScreen.ScreenState == ScreenState.Active))
                {
                    if (!otherScreenHasFocus)
                    {
                        topScreen.HandleInput(input);
                        otherScreenHasFocus = true;
                    }

                    if (!topScreen.IsPopup)
                        coveredByOtherScreen = true;
                }
            }
        }
        /// <summary>
        /// Draws the chosen stack from bottom to top, so the top screen is drawn over the others;
        /// hidden screens are skipped.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if (IsPaused)
            {
                foreach (GameScreen screen in pauseScreens)
                {
                    if (screen.ScreenState == ScreenState.Hidden)
                        continue;
                    screen.Draw(gameTime);
                }
            }
            else if (IsLoading)
            {
                foreach (GameScreen screen in loadingScreens)
                {
                    if (screen.ScreenState == ScreenState.Hidden)
                        continue;

                    screen.Draw(gameTime);
                }
            }
            else
            {
                foreach (GameScreen screen in screens)
                {
                    if (screen.ScreenState == ScreenState.Hidden)
                        continue;
                    screen.Draw(gameTime);
                }

                // With the intro on top the reticle is not drawn, which matches Update skipping
                // reticle input in that state.
                if (screens.Count > 0 && screens[screens.Count - 1] is IntroScreen)
                    return;

                //Draw reticle
                spriteBatch.Begin();
                // Projects the reticle's 3D location to screen space with the game camera and an
                // identity world matrix.
                Vector3 projected = this.GraphicsDevice.Viewport.Project(reticle.Location, GameObjectManager.Camera.Projection, GameObjectManager.Camera.View, Matrix.Identity);
                // Centers the image on the projected point: a 64x64 image at (640, 360) is drawn
                // from (608, 328).
                Vector2 reticlePosition = new Vector2(projected.X - Reticle.ReticleImage.Width / 2,
                   projected.Y - Reticle.ReticleImage.Height / 2);
                spriteBatch.Draw(Reticle.ReticleImage, reticlePosition, Color.White);
                spriteBatch.End();
            }
        }

        #endregion

        #region Game Status Methods

        public enum GameStatus
        {
            MENU,
            GAME,
            PAUSED,
            PREGAME,
        }

        /// <summary>
        /// Returns the underlying enum value: MENU 0, GAME 1, PAUSED 2, PREGAME 3.
        /// </summary>
        public static int GetGameStatus()
        {
            return (int)menuGameStatus;
        }

        public static void SetGameStatus(GameStatus status)
        {
            menuGameStatus = status;
        }

        #endregion

        #region Screen Methods

        /// <summary>
        /// A method to add a new screen to the system
        /// </summary>
        public void AddScreen(GameScreen screen, PlayerIndex? controllingPlayer)
        {
            // Appended at the end, so the new screen becomes the top of the main stack.
            screens.Add(ProcessNewScreen(screen, controllingPlayer));
        }
        public void AddPauseScreen(GameScreen screen, PlayerIndex? controllingPlayer)
        {
            pauseScreens.Add(ProcessNewScreen(screen, controllingPlayer));
        }
        public void AddLoadingScreen(GameScreen screen, PlayerIndex? controllingPlayer)
        {
            loadingScreens.Add(ProcessNewScreen(screen, controllingPlayer));
        }
        public void CreateNewPauseScreen()
        {
            // The input is not read during play: catch it up, so the button that paused is not a
            // new press for the pause menu.
            input.Update();
            AddPauseScreen(new PauseScreen(), activePlayer);
           
            // Clear drops the main screens without calling their UnloadContent, unlike
            // RemoveScreen.
            screens.Clear();
        }
        public void CreateNewLoadingScreen()
        {
            // Goes on top of the background and LoadScreen that the constructor already placed in
            // the loading list.
            AddLoadingScreen(new LoadScreen(), activePlayer);
        }
        /// <summary>
        /// A method to take a new screen added to the system and process it for updates, input, and loading if needed.
        /// </summary>
        internal GameScreen ProcessNewScreen(GameScreen screen, PlayerIndex? controllingPlayer)
        {
            // Set owning player.
            screen.ControllingPlayer = controllingPlayer;

            // Set screen manager.
            screen.ScreenManager = this;

            // Screen is not exiting... yet
            screen.IsExiting = false;

            // Initialize the new screen.
            screen.Initialize();

            // If game is initialized already, we need to load content manually.
            if (isInitialized)
                screen.LoadContent();

            // Adds the screen to no list; the caller decides which stack it joins.
            return screen;
        }

        /// <summary>
        /// Removes a screen from the system, and ensures the content is unloaded if need be.
        /// </summary>
        public void RemoveScreen(GameScreen screen)
        {
            // Unloads only after Initialize, matching ProcessNewScreen, which loads only after
            // Initialize.
            if (isInitialized)
                screen.UnloadContent();

            screens.Remove(screen);
            // Keeps a screen removed during Update from being updated later in the same pass.
            screensToUpdate.Remove(screen);
        }

        public void RemovePauseScreen(GameScreen screen)
        {
            if (isInitialized)
                screen.UnloadContent();

            pauseScreens.Remove(screen);
            // Same as RemoveScreen, but for the pause stack.
            screensToUpdate.Remove(screen);
        }
        /// <summary>
        /// A method to return a list of the screens used in this menu.
        /// </summary>
        public GameScreen[] GetScreens()
        {
            // Returns a copy, so callers can remove screens while they loop over the result, as
            // ResetMenuSystem does.
            return screens.ToArray();
        }

        /// <summary>
        /// An overlay that produces a simple transparent image on the screen and will fade the back buffer to black.
        /// Used for pause screens and other full screen prompts, as necessary.
        /// </summary>
        /// <param name="alpha">The level of opaqeness.</param>
        public void FadeBackBufferToBlack(int alpha)
        {
            Viewport viewport = GraphicsDevice.Viewport;

            spriteBatch.Begin();

            // The alpha is cast to byte, so it should be 0 to 255; MessageBoxScreen passes
            // TransitionAlpha * 2 / 3, giving 170 when fully visible.
            spriteBatch.Draw(blankTexture,
                             new Rectangle(0, 0, viewport.Width, viewport.Height),
                             new Color((byte)0, (byte)0, (byte)0, (byte)alpha));

            spriteBatch.End();
        }

        /// <summary>
        /// Method to reset the menu system to prepare for a run through again of title screens.
        /// </summary>
        public void ResetMenuSystem()
        {
            // The local copy hides the field and is needed because RemoveScreen changes the
            // screens list during the loop.
            GameScreen[] screens = this.GetScreens();
            foreach (GameScreen screen in screens)
                RemoveScreen(screen);

            // With nothing playing, the next Update starts the menu song again unless the game is
            // paused, BGM is off or an AudioScreen is open.
            theAudioEngine.StopSong();
            // As for the pause screen: the button that left the game is not a new press here.
            input.Update();
            AddScreen(new BackgroundScreen(), null);
            AddScreen(new IntroScreen(), null);
        }

        public void ClearScreens()
        {
            // Empties the main stack without unloading any screen content.
            screens.Clear();
        }
        #endregion
    }
}
