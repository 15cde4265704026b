/*
 * Drives the game's top-level state machine as a drawable component. Each Update reads the shared
 * static status, hands the frame to either the menu system or the main game, and then takes the
 * next status back from whichever one ran. Content loads on a background thread that starts in the
 * PRELOAD state, and the menus stay up until the loader reports completion and that thread has
 * ended. Pausing and unpausing flip a flag so that the pause screen is built once and the game is
 * told to resume once. Draw uses the same status to choose what to render, putting the menus over
 * the game while paused.
 */
using System;
using System.Threading;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;

using GameLibrary.Audio;
using GameLibrary.Options;
using GameLibrary.Rumble;
using Ascension.MenuSystem;
using Ascension.MainGame;

namespace Ascension.GameManager
{
    public sealed class GameManager : DrawableGameComponent
    {
        #region Framework Management
        //system objects for ascension
        MainGame.MainGame mainGame;

        /// <summary>
        /// Static, so MenuManager returns the menu system of whichever GameManager was constructed
        /// last.
        /// </summary>
        static MenuSystemManager menuSystemManager;
        
        AudioEngine theAudioEngine;
        OptionSettings theOptions;
        RumbleHandler theRumbler;

        //status of the game
        internal static GameStatus status;

        PlayerIndex activePlayer;
        /// <summary>
        /// Built in the constructor but started only from PRELOAD; a Thread can be started just
        /// once.
        /// </summary>
        Thread masterLoader;

        public static MenuSystemManager MenuManager
        {
            get { return menuSystemManager; }
        }

        //possiblye states the game can be in        
        public enum GameStatus
        {
            MENU,       //user is in the menu screens
            GAME,       //user is in game
            PAUSED,     //user is in game, but game is paused
            PREGAME,    //user has completed menu and gamesetting, but objects have not been initialized
            LOADING,    //loading screen is up
            PRELOAD     //no loading has happened at all yet
        }

        public static GameStatus Status
        {
            get { return status; }
            set { status = value; }
        }

        public GameManager(Game game)
            : base(game)
        {
            //add in subsystems:
            theAudioEngine = new AudioEngine(game);

            theOptions = new OptionSettings(game);

            theRumbler = new RumbleHandler(game);
            
            mainGame = new MainGame.MainGame(game);

            menuSystemManager = new MenuSystemManager(game);

            masterLoader = new Thread(mainGame.LoadAllContent);

            status = GameStatus.PRELOAD;
                        
            //add to game
            this.Game.Components.Add(this);     
        }

        public override void Initialize()
        {
            base.Initialize();
            mainGame.Initialize();
            menuSystemManager.Initialize();            
            menuSystemManager.Viewport = this.GraphicsDevice.Viewport; //for resizable window support
        }

        public override void Update(GameTime gameTime)
        {
            // Rumble runs only in GAME with the option on; in every other case it is switched off
            // each frame, so leaving or pausing the game stops the vibration.
            if (status != GameStatus.GAME || !theOptions.RumbleActivated) theRumbler.DeactivateRumble();            
            else theRumbler.Update(gameTime);
                       
            if ((mainGame.Progress == MainGame.MainGame.GameProgress.STANDARD) && status == GameStatus.GAME)
            {
                // During standard play, an open Guide overlay or a window that has lost focus
                // forces a pause, and the rest of this frame's state handling is skipped.
                if (Guide.IsVisible || !Game.IsActive) 
                {
                    ProcessGamePause();
                    base.Update(gameTime);
                    return;
                }
            }
            switch (status)
            {
                case GameStatus.MENU:
                    menuSystemManager.Update(gameTime);
                    // The menu system chooses the next state, and the cast depends on the matching
                    // enum order.
                    status = (GameStatus)(MenuSystemManager.GetGameStatus());
                    break;

                case GameStatus.GAME:
                    mainGame.Update(gameTime);
                    status = MainGame.MainGame.GetGameStatus();                
                    break;
                
                case GameStatus.PAUSED:
                    ProcessGamePause();
                    menuSystemManager.Update(gameTime);
                    // The game is drawn behind the pause menu, so it still gets a frozen update.
                    mainGame.FrozenUpdate(gameTime);
                    status = (GameStatus)(MenuSystemManager.GetGameStatus());
                    // Any result other than PAUSED, such as GAME or MENU, clears the pause flag
                    // and resumes the main game.
                    if (status != GameStatus.PAUSED) ProcessGameUnpause();
                    break;
                
                case GameStatus.PREGAME:
                    // Here (int)status is always PREGAME's value, 3. The state stays PREGAME and
                    // retries every frame until the parameters are accepted.
                    if (mainGame.SetGameParameters(menuSystemManager.ActivePlayer, (int)status))
                    {
                        activePlayer = menuSystemManager.ActivePlayer;
                        status = GameStatus.GAME;
                        menuSystemManager.ClearScreens();
                    }
                    break;

                case GameStatus.PRELOAD:
                    if (!masterLoader.IsAlive) masterLoader.Start();
                    menuSystemManager.IsLoading = true;
                    status = GameStatus.LOADING;
                    break;

                case GameStatus.LOADING:
                    if (MainGame.MainGame.LoadingComplete) 
                    { 
                        // Both the completion flag and the end of the thread are required before
                        // the menus take over.
                        if(!masterLoader.IsAlive)
                        {
                            status = GameStatus.MENU;
                            menuSystemManager.IsLoading = false;
                        }
                    }                        
                    menuSystemManager.Update(gameTime);
                    break;
            }
            base.Update(gameTime);
        }

        //code to determine game-to-menu switch and opposite case
        internal bool gameIsPaused = false;

        /// <summary>
        /// In the PAUSED state this runs every frame, so the flag makes sure only one pause screen
        /// is created. Passing PAUSED to the menu system makes its GetGameStatus report PAUSED
        /// until a menu changes it.
        /// </summary>
        void ProcessGamePause()
        {
            if (!gameIsPaused)
            {
                MenuSystemManager.IsPaused = true;
                status = GameStatus.PAUSED;
                gameIsPaused = true;
                MenuSystemManager.SetGameStatus((MenuSystemManager.GameStatus)status);
                menuSystemManager.CreateNewPauseScreen();                
            }
        }

        void ProcessGameUnpause()
        {
            if (gameIsPaused)
            {
                gameIsPaused = false;
                MenuSystemManager.IsPaused = false;
                MainGame.MainGame.UnPause();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            switch (status)
            {
                case GameStatus.MENU:
                    menuSystemManager.Draw(gameTime);
                    break;
                
                case GameStatus.GAME:
                    mainGame.Draw(gameTime);
                    break;
                
                case GameStatus.PAUSED:
                    mainGame.Draw(gameTime);
                    menuSystemManager.Draw(gameTime);
                    break;
                
                // PREGAME, PRELOAD and LOADING all show the menu system, which includes the
                // loading screen.
                default:
                    menuSystemManager.Draw(gameTime);
                    break;

            }
            base.Draw(gameTime);
        }
        #endregion
    }    
}
