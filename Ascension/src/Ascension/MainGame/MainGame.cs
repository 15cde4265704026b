using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Ascension.GameObjects;
using Ascension.Levels;
using Ascension.GameManager;
using GameLibrary.Audio;
using GameLibrary.Camera;
using Ascension.MenuSystem;
using GameLibrary.Options;
using Ascension.GameObjects.Enemies.Boss;
using SafeArea;

using AudioEngine = GameLibrary.Audio.AudioEngine;

namespace Ascension.MainGame
{
    /// <summary>
    /// Gameplay screen component. Update and Draw each switch on progress, so every phase needs a
    /// matching case in both. Pausing and returning to the menu only set the static status, which
    /// the owner reads through GetGameStatus.
    /// </summary>
    public class MainGame : DrawableGameComponent
    {
        const string RETURN_TO_MENU = "Menu";
        const string NEXT_LEVEL = "Proceed";
        /// <summary>
        /// Seconds shown on the continue countdown. The countdown is reset to this whenever the
        /// player continues or returns to the menu.
        /// </summary>
        const int MAX_CONTINUE_TIME = 10;
        const int ONE_ITERATION = 1;
        /// <summary>
        /// Milliseconds of accumulated game time per countdown tick.
        /// </summary>
        const int ITERATION = 1000;
        const string GAME_OVER = "Game Over";
        const string BUY = "Buy";
        const string YOU_WIN = "You win";
        const string EASY_MODE_WIN = "Try hard mode for a new challenge";
        const string HARD_MODE_WIN = "Hard mode complete.  Well done!";
        const string LEVEL_COMPLETE = "Level complete";
        const string CONTINUE = "Continue?";

        Game theGame;
        public static Camera camera;
        /// <summary>
        /// Starts fully transparent, so each fade screen has alpha rising from 0 toward 255.
        /// </summary>
        Color fadeColour, originalFadeColour = new Color(new Vector4(Color.Transparent.ToVector3(), 0));
        int continueTime = MAX_CONTINUE_TIME;
        PlayerIndex currentPlayer;
        AudioEngine theAudioEngine;
        OptionSettings theOptions;
        ContentManager contentManager;
        SpriteBatch spriteBatchHandler;
        SpriteFont continueFont;
        LevelManager levelManager;
        GameObjectManager gameObjectManager;
        Texture2D texControllerButtonA, texControllerButtonB, filler;
        Texture2D texPurchaseScreen;
        /// <summary>
        /// Static, so pausing and menu changes can be read through GetGameStatus without an
        /// instance.
        /// </summary>
        static GameManager.GameManager.GameStatus theStatus = GameManager.GameManager.GameStatus.GAME;

        public enum GameProgress
        {
            STANDARD,
            MIDGAMEPURCHASE,
            PLAYERISDEAD,
            LEVELCOMPLETED,
            GAMECOMPLETED
        }
        public GameProgress Progress { get { return progress; } }

        GameProgress progress;
        /// <summary>
        /// Constructs a new instance of the MainGame class.
        /// </summary>
        /// <param name="game">The game's current instance.</param>
        public MainGame(Game game)
            : base(game)
        {
            theGame = game;
            this.contentManager = game.Content;
            this.progress = GameProgress.STANDARD;
            this.fadeColour = originalFadeColour;
        }

        /// <summary>
        /// Boolean representing whether the game is
        /// fully loaded.
        /// </summary>
        public static bool LoadingComplete { get; private set; }

        /// <summary>
        /// String representing the current step
        /// the game is loading.
        /// </summary>
        public static string LoadingProcess { get; private set; }

        /// <summary>
        /// Loads levels, models, audio and screen assets,
        /// reporting the step currently being loaded.
        /// </summary>
        public void LoadAllContent()
        {

            // Cleared first so a loading screen polling these static properties sees progress
            // until the final step.
            LoadingComplete = false;
            LoadingProcess = "Loading levels and backgrounds";
            levelManager.LoadContent(contentManager);
            LoadingProcess = "Loading models and textures";
            gameObjectManager.LoadContent(GraphicsDevice);
            LoadingProcess = "Initializing audio";
            // The service must be registered as IAudioEngine and be the concrete AudioEngine, or
            // this cast throws.
            theAudioEngine = (AudioEngine)(theGame.Services.GetService(typeof(IAudioEngine)));
            LoadingProcess = "Loading audio...";
            theAudioEngine.LoadAudio(contentManager);
            theAudioEngine.LoadSFX(contentManager);
            // The music list comes from the levels, so levels must be loaded before this line.
            theAudioEngine.LoadBackgroundMusic(levelManager.GetMusic());
            theOptions = (OptionSettings)(theGame.Services.GetService(typeof(IOptionSettings)));

            texPurchaseScreen = contentManager.Load<Texture2D>("GameScreens\\purchase_prompt");

            texControllerButtonA = contentManager.Load<Texture2D>("ControllerImages\\xboxControllerButtonA");
            texControllerButtonB = contentManager.Load<Texture2D>("ControllerImages\\xboxControllerButtonB");
            filler = contentManager.Load<Texture2D>("HudAssets\\health_pellet");
            continueFont = contentManager.Load<SpriteFont>("Fonts\\Font");

            LoadingComplete = true;
            
        }

        /// <summary>
        /// Initializes LevelManager, GameObjectManager and
        /// Camera instances.  Further initializes each
        /// instance with its proper initialize method.
        /// </summary>
        public override void Initialize()
        {
            // Must run before LoadAllContent and LoadContent, which use both managers.
            gameObjectManager = new GameObjectManager(theGame);
            gameObjectManager.Initialize();
            levelManager = new LevelManager();
            base.Initialize();
            // Created after base.Initialize, so GraphicsDevice is available for the viewport.
            camera = new Camera(theGame.GraphicsDevice, Camera.CalculateCameraPosition(GraphicsDevice.Viewport));
            GameObjectManager.Camera = camera;

        }

        /// <summary>
        /// Loads any resources necessary to run the game.
        /// </summary>
        protected override void LoadContent()
        {
            spriteBatchHandler = new SpriteBatch(GraphicsDevice);

            levelManager.backGroundManager.Load(GraphicsDevice);
            base.LoadContent();
        }

        /// <summary>
        /// Upon released, unload content.
        /// </summary>
        protected override void UnloadContent()
        {
            base.UnloadContent();
        }
        GamePadState currentState, previousState;
        int timer;
        bool levelInProgress;

        /// <summary>
        /// Stores the gamepad's current state, keeping the
        /// previous one for comparison.
        /// </summary>
        /// <param name="newState">User's current input.</param>
        public void UpdateGamePads(GamePadState newState)
        {
            // Called once per Update, so previous and current differ by exactly one frame. The
            // edge checks that find a press rely on that.
            previousState = currentState;
            currentState = newState;
           
        }


        public void FrozenUpdate(GameTime gameTime)
        {
              gameObjectManager.SpecialFreeze(gameTime);
        }
        /// <summary>
        /// Update method.  Determines which update method to
        /// call based on the state of the game.
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime)
        {

            // Input is read before the phase logic so every handler in this frame sees the same
            // pad pair.
            ProcessInput(currentPlayer);
            
            UpdateMusic();

            switch (progress)
            {
                case GameProgress.STANDARD:
                    ProcessStandardUpdate(gameTime);
                    break;
                case GameProgress.MIDGAMEPURCHASE:
                    ProcessMidPurchase(gameTime);
                    break;
                case GameProgress.PLAYERISDEAD:
                    if (LevelManager.GameType == OptionSettings.GameplayStyle.ENDLESS)
                    {
                        ProcessEndlessDefeat(gameTime);
                    }
                    else
                    {
                        ProcessPlayerContinue(gameTime);
                    }
                    break;
                case GameProgress.LEVELCOMPLETED:
                    ProcessEndOfLevel();
                    break;
                case GameProgress.GAMECOMPLETED:
                    ProcessEndOfGame();
                    break;
                default:
                    break;
            }

            //  if not within the standard level progression, revert positions
            if (progress != GameProgress.STANDARD)
            {
                // Outside normal play, object positions are reverted every frame so nothing moves
                // behind the overlay screens.
                GameObjectManager.Revert();
            }

            // set player's ship movement regardless of state
            GameObjectManager.PlayerShip.UpdateInput(currentState);
        }

        /// <summary>
        /// Endless mode defeat screen.  Returns to the menu
        /// when the A button is pressed.
        /// </summary>
        private void ProcessEndlessDefeat(GameTime gameTime)
        {
            if (currentState.IsButtonDown(Buttons.A) && previousState.IsButtonUp(Buttons.A))
            {
                ResetToMenu();
            }
        }

        /// <summary>
        /// Counts down the continue timer.  Restarts the level
        /// if the player chooses to continue, otherwise waits
        /// for the player to return to the menu once time is up.
        /// </summary>
        private void ProcessPlayerContinue(GameTime gameTime)
        {
            // The countdown has run out, and from here A returns to the menu instead of
            // continuing.
            if (continueTime == 0)
            {
                ProcessPlayerDefeat(gameTime);
                return;
            }

            if (ContinuePastScreenRequested())
            {
                // The countdown is restored before restarting, so a later death starts again from
                // the full count.
                continueTime = MAX_CONTINUE_TIME;
                theAudioEngine.StopSong();
                gameObjectManager.Reset(currentPlayer);
                levelManager.ContinueLevelAfterDefeat();
                progress = GameProgress.STANDARD;
                return;
            }

            //  count down once per second, or faster on request.
            timer += gameTime.ElapsedGameTime.Milliseconds;
            // Only one tick is taken per frame, however long the frame. With 16 ms frames a tick
            // falls after about 63 frames, since the timer must pass 1000.
            if (timer > ITERATION)
            {
                DecrementContinueTimer();
            }

            // Otherwise pressing B takes a tick off at once and also clears the accumulated time;
            // one tick a frame at most, so the count stops at zero.
            else if (DecrementContinueCounterRequested())
            {
                DecrementContinueTimer();
            }

            // Stops the continue music as the timer hits zero, so the game-over track can start
            // next frame.
            if (continueTime == 0)
            {
                theAudioEngine.StopSong();
            }
        }

        private void ProcessPlayerDefeat(GameTime gameTime)
        {
            if (ContinuePastScreenRequested())
            {
                ResetToMenu();
            }
        }

        /// <summary>
        /// Clearing the timer here keeps manual and timed ticks from adding up to two drops in
        /// quick succession.
        /// </summary>
        private void DecrementContinueTimer()
        {
            timer = 0;
            continueTime--;
        }

        private void ProcessInput(PlayerIndex currentPlayer)
        {
            // Reads only the current player's pad. Other controllers are ignored.
            UpdateGamePads(GamePad.GetState(currentPlayer));

            //  if controller disconnected, stop game and show the screen
            if (currentState.IsConnected == false
                && previousState.IsConnected == true
                && progress == GameProgress.STANDARD)
            {
                theStatus = GameManager.GameManager.GameStatus.PAUSED;
            }

            //  if start has been pressed, stop game and show the screen.
            if (currentState.Buttons.Start == ButtonState.Pressed
                && previousState.Buttons.Start == ButtonState.Released
                && progress == GameProgress.STANDARD)
            {

                theStatus = GameManager.GameManager.GameStatus.PAUSED;
            }
        }

        private void UpdateMusic()
        {
            //  only start a song if background music is not switched off.
            if (!theAudioEngine.IsPlayingMusic && theOptions.BGMVolume != OptionSettings.Volume.OFF)
            {
                switch (progress)
                {
                    case GameProgress.STANDARD:
                        UpdateStandardMusic();
                        break;
                    case GameProgress.PLAYERISDEAD:
                        theAudioEngine.PlaySong(AudioEngine.AudioTrack.DEFEAT, theOptions.BGMVolume, false);
                        break;
                    case GameProgress.LEVELCOMPLETED:
                        theAudioEngine.PlaySong(AudioEngine.AudioTrack.LEVELEND, theOptions.BGMVolume, false);
                        break;
                    case GameProgress.GAMECOMPLETED:
                        theAudioEngine.PlaySong(AudioEngine.AudioTrack.VICTORY, theOptions.BGMVolume, false);
                        break;
                    default:
                        break;
                }
            }

            // Applied every frame so volume changes in the options take effect during play.
            theAudioEngine.SetMusicVolume(theOptions.BGMVolume);

            // Turning music off stops a song that is already playing. The check above only keeps
            // new songs from starting.
            if (theAudioEngine.IsPlayingMusic && theOptions.BGMVolume == OptionSettings.Volume.OFF)
            {
                theAudioEngine.StopSong();
            }

        }

        /// <summary>
        /// Updates music...as simple as that.  Toggles between game type
        /// selecting what audio to play.  Adjusts various tunes during 
        /// the progression of the game.
        /// </summary>
        private void UpdateStandardMusic()
        {
            // This reads theOptions.GameType, while the defeat logic reads the static
            // LevelManager.GameType, which is copied from it in SetGameParameters.
            switch (theOptions.GameType)
            {
                case OptionSettings.GameplayStyle.CAMPAIGN:
                    UpdateStandardGameplayMusic();
                    break;
                case OptionSettings.GameplayStyle.ENDLESS:
                    theAudioEngine.PlaySong(AudioEngine.AudioTrack.ENDLESS);
                    break;
                // Boss rush picks no track here, so no music starts during normal play in that
                // mode.
                case OptionSettings.GameplayStyle.BOSS_RUSH:
                    break;
                default:
                    break;
            }
        }

        private void UpdateStandardGameplayMusic()
        {
            switch (levelManager.LevelStatus)
            {
                case LevelManager.LevelState.BOSS:
                    // In the boss state the current song fades out instead of a new track
                    // starting.
                    theAudioEngine.FadeSongOut();
                    break;
                default:
                    theAudioEngine.PlaySong(AudioEngine.GetProperTrack(levelManager.CurrentLevel), theOptions.BGMVolume, true);
                    break;
            }
        }

        private void ProcessStandardUpdate(GameTime gameTime)
        {
            // Death is checked before the level updates, so the frame the ship dies goes straight
            // to the continue phase with a reset fade.
            if (GameObjectManager.PlayerShip.IsAlive == false)
            {

                ResetFader();

                progress = GameProgress.PLAYERISDEAD;
                return;

            }

            else
            {
                //  update level manager if the levelManager status does not
                //  say the tutorial is completed.

                levelInProgress = (levelManager.LevelStatus != LevelManager.LevelState.ENDING);
                if (levelInProgress)
                {
                    levelManager.Update(gameTime);
                }
                else if (levelManager.ExitFromTutorial)
                {
                    levelManager.ExitFromTutorial = false;
                    theStatus = GameManager.GameManager.GameStatus.MENU;
                    GameManager.GameManager.MenuManager.ResetMenuSystem();
                    MenuSystemManager.SetGameStatus(MenuSystemManager.GameStatus.MENU);
                }
                //  process end of level if no enemies are remaining.
                else if (GameObjectManager.EnemyObjects.Count <= 0 && BossFactory.TheFactory.BossIsActive == BossFactory.BossStyle.NONE)
                {
                    ResetFader();
                    progress = GameProgress.LEVELCOMPLETED;
                }
            }



            // Game objects still update on the frame the phase changes.
            gameObjectManager.Update(gameTime);

            if (progress != GameProgress.STANDARD)
            {
                //  stop level for "End of Level" jingle.

                theAudioEngine.IsPlayingMusic = false;
            }
            else
            {
                //  if there was a level change, stop music.

                if(previousLevelState != LevelManager.LevelState.CLEAR 
                    && previousLevelState != levelManager.LevelStatus)
                {
                    theAudioEngine.IsPlayingMusic = false;
                }

                previousLevelState = levelManager.LevelStatus;
            }

            

            //  update backgrounds
            levelManager.backGroundManager.Update(gameTime);
        }

        /// <summary>
        /// Reset the background color of the screen.
        /// </summary>
        private void ResetFader()
        {
            fadeColour = originalFadeColour;
        }

        /// <summary>
        /// end of game..... just require the player to
        /// hit the A button while the screen is fully
        /// faded in.
        /// </summary>
        private void ProcessEndOfGame()
        {
            // A is accepted only after the fade reaches full opacity, which takes 255 drawn
            // frames.
            if (fadeColour.A >= 255 && ContinuePastScreenRequested())
            {
                ResetToMenu();
            }
        }

        private void ResetToMenu()
        {
            // Levels are reset before leaving, so the next SetGameParameters starts from a clean
            // level state.
            levelManager.Reset();

            //  reset timer since the screen is no longer existent.
            continueTime = MAX_CONTINUE_TIME;
            theAudioEngine.StopSong();

            //  return to menu and reset game objects.
            GameManager.GameManager.status = GameManager.GameManager.GameStatus.MENU;
            theStatus = GameManager.GameManager.GameStatus.MENU;
            MenuSystemManager.SetGameStatus((MenuSystemManager.GameStatus)GameManager.GameManager.status);
            GameManager.GameManager.MenuManager.ResetMenuSystem();
        }

        /// <summary>
        /// method checks for A button input.
        /// </summary>
        /// <returns></returns>
        private bool ContinuePastScreenRequested()
        {
            // True only on the frame A goes from released to pressed. Holding A does not repeat.
            if (currentState.Buttons.A == ButtonState.Pressed && previousState.Buttons.A == ButtonState.Released)
                return true;
            return false;
        }

        /// <summary>
        /// method checks for B button input to decrease
        /// timer.
        /// </summary>
        /// <returns></returns>
        private bool DecrementContinueCounterRequested()
        {

            if (currentState.Buttons.B == ButtonState.Pressed && previousState.Buttons.B == ButtonState.Released)
                return true;
            return false;
        }

        /// <summary>
        /// Handles level change, also checks for boss level.  Awaits
        /// input from the player until finding out whether it should
        /// continue or restart the level.
        /// </summary>
        private void ProcessEndOfLevel()
        {
            // The A edge is ignored until the fade has reached full opacity.
            if (fadeColour.A >= 255 && ContinuePastScreenRequested())
            {
                if (levelManager.HasMoreLevels())
                {
                    theAudioEngine.StopSong();

                    // Objects are reset before the branch, so the purchase prompt and the next
                    // level both start from a reset ship.
                    gameObjectManager.Reset(currentPlayer);
                    

                    // Trial players are stopped after the first level and shown the purchase
                    // prompt instead of moving on.
                    if(levelManager.CurrentLevel == 0 && Guide.IsTrialMode)
                    {
                        progress = GameProgress.MIDGAMEPURCHASE;
                    }
                    else
                    {
                        
                        levelManager.GoToNextLevel();
                        progress = GameProgress.STANDARD;
                    }
                    

                }
                else
                {
                    progress = GameProgress.GAMECOMPLETED;
                }
            }
        }
        /// <summary>
        /// Set true once the privilege check passes. Draw uses it to show the purchase screen only
        /// to a player who is allowed to buy.
        /// </summary>
        bool isPlayerCapableOfPurchase;
        private void ProcessMidPurchase(GameTime gameTime)
        {

            //  loop through active gamers and determine
            //  if they are able to make a purchase.
            foreach (SignedInGamer gamer in Gamer.SignedInGamers)
            {

                if (gamer.PlayerIndex == currentPlayer)
                {

                    if (!gamer.Privileges.AllowPurchaseContent)
                    {
                        ResetToMenu();
                        return;
                    }
                }
            }
            isPlayerCapableOfPurchase = true;
            //  if a guide screen is visible, don't do anything
            if (Guide.IsVisible) return;

            if (PurchaseDeclined())
            {
                ResetToMenu();
            }
            // A opens the Marketplace. When the Guide closes, a finished purchase clears trial
            // mode and the check below moves to the next level.
            if (PurchaseRequested())
            {

                Guide.ShowMarketplace(currentPlayer);
            }
            // Trial mode is polled every frame. Once it ends, play goes on to the next level.
            if (!Guide.IsTrialMode)
            {
                levelManager.GoToNextLevel();
                progress = GameProgress.STANDARD;
            }

        }



        private bool PurchaseRequested()
        {
            return currentState.IsButtonDown(Buttons.A) && previousState.IsButtonUp(Buttons.A);
        }

        private bool PurchaseDeclined()
        {
            return currentState.IsButtonDown(Buttons.B) && previousState.IsButtonUp(Buttons.B);
        }

        private void DrawMidGamePurchase(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);

            spriteBatchHandler.Begin();

            spriteBatchHandler.Draw(texPurchaseScreen, GraphicsDevice.Viewport.TitleSafeArea, Color.White);

            spriteBatchHandler.End();

        }

        /// <summary>
        /// Determines which draw method based on the
        /// state of the game.
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {
            // The background is drawn in its own batch before every phase, so each overlay sits on
            // top of the level.
            GraphicsDevice.Clear(Color.LightSkyBlue);

            spriteBatchHandler.Begin();

            //  draw the background

            levelManager.Draw(spriteBatchHandler);

            spriteBatchHandler.End();

            switch (progress)
            {

                case GameProgress.STANDARD:
                    DrawStandard(gameTime);
                    break;
                case GameProgress.PLAYERISDEAD:
                    DrawPlayerDeath(gameTime);
                    break;
                case GameProgress.MIDGAMEPURCHASE:
                    // Before the privilege check has run, nothing beyond the background is drawn.
                    if (isPlayerCapableOfPurchase)
                    {
                        DrawMidGamePurchase(gameTime);
                    }
                    break;
                case GameProgress.LEVELCOMPLETED:
                    DrawEndOfLevel(gameTime);
                    break;
                case GameProgress.GAMECOMPLETED:
                    DrawGameCompleted(gameTime);
                    break;
                default:
                    break;
            }

            base.Draw(gameTime);
        }

        private void DrawGameCompleted(GameTime gameTime)
        {
            FadeInScreen(gameTime, RETURN_TO_MENU);

            string congrats = EASY_MODE_WIN;

            //  if in hard mode, change to congratulatory message.
            if (GameObjectManager.IsHardMode)
                congrats = HARD_MODE_WIN;

            // Heading scale. The X offset multiplies half the measured width by the same factor so
            // the scaled text stays centred.
            float multFactor = 2.5f;
            var measYou = continueFont.MeasureString(YOU_WIN);
            var measWin = continueFont.MeasureString(congrats);
            // The heading starts a third of the way down the title-safe height, for example 240
            // for a height of 720.
            int topY = (int)(GraphicsDevice.Viewport.TitleSafeArea.Height * .33f);
            
            spriteBatchHandler.Begin();

            spriteBatchHandler.DrawString(continueFont, YOU_WIN, new Vector2(
                 GraphicsDevice.Viewport.TitleSafeArea.Center.X - (measYou.X / 2) * multFactor, topY), Color.White
          , 0
          , Vector2.Zero
          , multFactor
          , SpriteEffects.None
          , 0);

            // Drawn at normal scale one scaled line below the heading.
            spriteBatchHandler.DrawString(continueFont, congrats, new Vector2(
                  GraphicsDevice.Viewport.TitleSafeArea.Center.X - measWin.X / 2, topY + measYou.Y * multFactor)
          , Color.White);

            spriteBatchHandler.End();
        }

        private void DrawEndOfLevel(GameTime gameTime)
        {
            FadeInScreen(gameTime, NEXT_LEVEL);

            // The accuracy line sits just below centre, under the "Level complete" line, which
            // ends at centre.
            string accuracyPerc = "Accuracy: " + GameObjectManager.PlayerShip.AccuracyPercentage;

            var measureLevel = continueFont.MeasureString(LEVEL_COMPLETE);
            var measureAccuracy = continueFont.MeasureString(accuracyPerc).X;
            spriteBatchHandler.Begin();
            spriteBatchHandler.DrawString(continueFont, LEVEL_COMPLETE, new Vector2(
                GraphicsDevice.Viewport.TitleSafeArea.Center.X - measureLevel.X / 2,
                GraphicsDevice.Viewport.TitleSafeArea.Center.Y - measureLevel.Y), Color.White);

            spriteBatchHandler.DrawString(continueFont, accuracyPerc, new Vector2(
               GraphicsDevice.Viewport.TitleSafeArea.Center.X - measureAccuracy / 2,
               GraphicsDevice.Viewport.TitleSafeArea.Center.Y), Color.Red);

            spriteBatchHandler.End();

        }

        private void DrawPlayerDeath(GameTime gameTime)
        {
            if (LevelManager.GameType == OptionSettings.GameplayStyle.ENDLESS)
            {

                FadeInScreen(gameTime, RETURN_TO_MENU);
                DrawPlayerDeathEndless(gameTime);
            }
            else
            {
                // The overload without a caption is used here so the prompt depends on the
                // countdown rather than the fade.
                FadeInScreen(gameTime);

                Vector2 sizeOfText;

                //  if continue time is 0, stop decrementing the counter
                //  and display the "Game Over" text.
                if (continueTime == 0)
                {
                    ShowButton(RETURN_TO_MENU);

                    spriteBatchHandler.Begin();

                    sizeOfText = continueFont.MeasureString(GAME_OVER);
                    spriteBatchHandler.DrawString(continueFont, GAME_OVER, new Vector2(
                        GraphicsDevice.Viewport.TitleSafeArea.Center.X - sizeOfText.X / 2,
                        GraphicsDevice.Viewport.TitleSafeArea.Center.Y - sizeOfText.Y / 2),
                        Color.Red);

                    spriteBatchHandler.End();
                }

                //  else draw the timer and halt normal spriteBatchHandler drawing.
                else
                {
                    ShowButton(CONTINUE);

                    spriteBatchHandler.Begin();
                    float countdownFontSize = 5;
                    // The size is measured at scale 5, so the position centres the enlarged
                    // digits.
                    sizeOfText = continueFont.MeasureString(continueTime.ToString()) * countdownFontSize;
                    spriteBatchHandler.DrawString(continueFont, continueTime.ToString(), new Vector2(
                        GraphicsDevice.Viewport.TitleSafeArea.Center.X - sizeOfText.X / 2,
                        GraphicsDevice.Viewport.TitleSafeArea.Center.Y - sizeOfText.Y / 2),
                        Color.White
                   , 0
                   , Vector2.Zero
                   , countdownFontSize
                   , SpriteEffects.None
                   , 0);

                    spriteBatchHandler.End();
                }
            }
        }

        private void DrawPlayerDeathEndless(GameTime gameTime)
        {

            // The score block is anchored a quarter of the way down the safe height. One line sits
            // above the anchor and two below.
            var topScore = (int)(GraphicsDevice.Viewport.TitleSafeArea.Height * .25f);
            string accuracyPerc = "Accuracy: " + GameObjectManager.PlayerShip.AccuracyPercentage;
            string baseScore = string.Format("Base score: {0}", GameObjectManager.PlayerShip.FlatScore);
            string accuracyAddOn = string.Format("Accuracy Bonus:  {0}", GameObjectManager.PlayerShip.ScoreAsPercentageOfAccuracy);
            // Final score is the flat score plus the accuracy bonus, the two values shown on the
            // lines above.
            string finalScore = string.Format("Final score: {0}", GameObjectManager.PlayerShip.ScoreAsPercentageOfAccuracy + GameObjectManager.PlayerShip.FlatScore);

            var measureAccuracy = continueFont.MeasureString(accuracyPerc);
            var measureBaseScore = continueFont.MeasureString(baseScore);
            var measureAccBonus = continueFont.MeasureString(accuracyAddOn);
            var measureFinalScore = continueFont.MeasureString(finalScore);
            
            spriteBatchHandler.Begin();
            spriteBatchHandler.DrawString(continueFont, accuracyPerc, new Vector2(
               GraphicsDevice.Viewport.TitleSafeArea.Center.X - measureAccuracy.X / 2,
               topScore - measureAccuracy.Y), Color.Red);

            spriteBatchHandler.DrawString(continueFont, baseScore, new Vector2(
               GraphicsDevice.Viewport.TitleSafeArea.Center.X - measureBaseScore.X / 2,
               topScore), Color.Red);

            spriteBatchHandler.DrawString(continueFont, accuracyAddOn, new Vector2(
               GraphicsDevice.Viewport.TitleSafeArea.Center.X - measureAccBonus.X / 2,
               topScore + measureAccBonus.Y), Color.Red);

            spriteBatchHandler.DrawString(continueFont, finalScore, new Vector2(
              GraphicsDevice.Viewport.TitleSafeArea.Center.X - measureFinalScore.X / 2,
              topScore + (measureFinalScore.Y * 2)), Color.Red);

            spriteBatchHandler.End();


        }

        /// <summary>
        /// Last level state seen during normal play. It is compared each frame to spot a change of
        /// level state that should restart the music.
        /// </summary>
        LevelManager.LevelState previousLevelState = LevelManager.LevelState.CLEAR;
        /// <summary>
        /// Draw method when the game is being played.
        /// </summary>
        /// <param name="gameTime"></param>
        private void DrawStandard(GameTime gameTime)
        {
          
            gameObjectManager.Draw(gameTime);
        }

        /// <summary>
        /// Fades the screen to a white screen then prompts
        /// the appropriate graphic for input.
        /// </summary>
        private void FadeInScreen(GameTime gameTime, string caption)
        {
            FadeInScreen(gameTime);
            if (fadeColour.A >= 255)
            {
                ShowButton(caption);
            }
        }

        /// <summary>
        /// Draw-driven fade that adds 1 to alpha per drawn frame, so the screen becomes opaque
        /// after 255 frames whatever the update rate.
        /// </summary>
        private void FadeInScreen(GameTime gameTime)
        {
            spriteBatchHandler.Begin();

            
            // Covers the whole viewport, not just the title-safe area, so no gameplay shows at the
            // edges.
            Rectangle rect = new Rectangle(0, 0, GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height);
            spriteBatchHandler.Draw(filler, rect, fadeColour);

            if (fadeColour.A < 255)
            {
                fadeColour.A += 1;
            }

            spriteBatchHandler.End();
        }

        /// <summary>
        /// Prompt and show the next step to continue the game.
        /// </summary>
        /// <param name="caption">Return to Menu, or Continue?</param>
        private void ShowButton(string caption)
        {

            var textLength = continueFont.MeasureString(caption);
            // The button and caption are centred as one group, and the caption starts at the
            // button's right edge, three quarters of the way down the screen.
            var pos = new Rectangle(GraphicsDevice.Viewport.Width / 2 - texControllerButtonA.Width / 2 - (int)(textLength.X / 2),
                (int)((GraphicsDevice.Viewport.Height * .75)), texControllerButtonA.Width, texControllerButtonA.Height);

            // Opens its own batch, so callers must call this outside Begin/End.
            spriteBatchHandler.Begin();

            spriteBatchHandler.Draw(texControllerButtonA, pos, Color.White);
            spriteBatchHandler.DrawString(continueFont, caption,
                new Vector2(pos.Right, pos.Center.Y - textLength.Y / 2),
                 Color.Yellow);

            spriteBatchHandler.End();
        }

        /// <summary>
        /// Method for Screen Manager.  Sets the game parameters
        /// based on what was selected in the menu.
        /// </summary>
        /// <param name="playerIndex">Current player</param>
        /// <param name="gameStatus">New game or load game.</param>
        public bool SetGameParameters(PlayerIndex playerIndex, int gameStatus)
        {

            // Only PREGAME (3) sets up a new game. Any other value leaves state untouched, and the
            // method returns true either way.
            if (gameStatus == (int)GameManager.GameManager.GameStatus.PREGAME)
            {
                // Mode and game type are copied before levels reinitialize, since levels and music
                // choice read them.
                GameObjectManager.IsHardMode = theOptions.IsHardMode;
                LevelManager.GameType = theOptions.GameType;

                levelManager.Initialize(); // reinitialize levels

                theAudioEngine.StopSong();

                // The player must be set before the reset, since input and purchase checks use
                // this index.
                currentPlayer = playerIndex;
                ResetFader();
                gameObjectManager.Reset(playerIndex);
                levelManager.Reset();
                progress = GameProgress.STANDARD;
                
                theStatus = GameManager.GameManager.GameStatus.GAME;
            }

            return true;
        }
        internal static GameManager.GameManager.GameStatus GetGameStatus()
        {
            return theStatus;
        }
        /// <summary>
        /// Method that takes the game out of pause.
        /// </summary>
        internal static void UnPause()
        {
            theStatus = GameManager.GameManager.GameStatus.GAME;
        }


    }
}
