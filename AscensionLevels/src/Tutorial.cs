/*
 * Drives a step-by-step controls tutorial. A phase enum walks through the game's controls, and
 * GetProperTutorial maps each phase to its text and, for some phases, an action such as spawning
 * practice targets or activating a super weapon. Update reads new button presses from the player
 * ship's gamepad states: A and B move forward and back, X spawns three practice pulsars, and Y
 * sets the exit flag. The constructor loads the font, background and controller button images into
 * static fields shared by all instances, and turns hard mode off.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Ascension.GameObjects;
using Ascension.GameObjects.Enemies;

namespace Ascension.Levels
{
    class Tutorial
    {
        #region Public constants

        public const string NEXT = "Next";
        public const string EXIT = "Exit";
        public const string TARGETS = "Targets";
        public const string BACK = "Back";

        #endregion

        /// <summary>
        /// Phases run in declaration order, since moving forward and back adds or subtracts one, so
        /// reordering the values changes the tutorial sequence.
        /// </summary>
        enum TutorialState
        {
            INTRO,
            SHIP_MOVEMENT,
            TARGET_MOVEMENT,
            TARGET_CENTER,
            FIRING,
            PAUSE,
            reticle_SPEED,
            ENEMY_INTRO,
            ACCURACY,
            OVERSHOT,
            SUPER_WEAPON,
            FIRE_SUPER_WEAPON,
            REGENERATOR,
            DESTRUCTION_FIELD,
            DEATH_BLOSSOM,
            HYPER_LASER,
            MORE_TARGETS,
            END
        }
        #region Static members

        static public Texture2D tutorialBackground;
        static public SpriteFont tutFont;
        static public Texture2D buttonA, buttonB, buttonY, buttonX;

        #endregion

        #region Private members

        /// <summary>
        /// Text for the current phase, refreshed after every phase change.
        /// </summary>
        string currentTutorial = "";

        // Tutorial Flow and Management:
        private bool exitRequested;
        private ContentManager localManager;
        private TutorialState theState;

        #endregion

        #region Public properties

        public bool ExitRequested
        {
            get { return exitRequested; }
            set { exitRequested = value; }
        }
        public string CurrentTutorial {
            get { return currentTutorial; }
        }

        #endregion

        #region Constructors

        public Tutorial(ContentManager localManager)
        {
            this.localManager = localManager;
            // Turns hard mode off through the shared GameObjectManager setting.
            GameObjectManager.IsHardMode = false;
            exitRequested = false;

            // Load Static Content:
            tutFont = this.localManager.Load<SpriteFont>("Fonts\\Font");
            tutorialBackground = this.localManager.Load<Texture2D>("MenuSystem\\pausebackground");
            buttonA = this.localManager.Load<Texture2D>("ControllerImages\\xboxControllerButtonA");
            buttonB = this.localManager.Load<Texture2D>("ControllerImages\\xboxControllerButtonB");
            buttonX = this.localManager.Load<Texture2D>("ControllerImages\\xboxControllerButtonX");
            buttonY = this.localManager.Load<Texture2D>("ControllerImages\\xboxControllerButtonY");

            // theState starts at INTRO, its default value, so this yields the welcome text.
            currentTutorial = GetProperTutorial();
        }

        #endregion

        #region Public methods

        public void Update(GameTime gameTime)
        {
            // Each press is compared with the previous frame's state, so holding a button acts
            // only once. Pressing A and B together steps forward and then back.
            if (CheckButtonPress(Buttons.A))
            {
                GoToNextPhase();
            }
            if (CheckButtonPress(Buttons.B))
            {
                GoToPreviousPhase();
            }
            // Assigned rather than set, so the flag is true only in the Update where Y was newly
            // pressed and turns false again on the next one.
            exitRequested = CheckButtonPress(Buttons.Y);
            if (CheckButtonPress(Buttons.X))
            {
                SpawnEnemies();
            }
        }

        /// <summary>
        /// Clears enemies, returns to the first phase and refreshes the text.
        /// </summary>
        public void ResetTutorial()
        {
            GameObjectManager.DestroyAllEnemies();
            theState = TutorialState.INTRO;
            currentTutorial = GetProperTutorial();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Spawn pulsar enemies for practicing.
        /// </summary>
        private void SpawnEnemies()
        {
            // Existing enemies are removed first, so repeated X presses don't pile new pulsars on
            // top of earlier ones.
            GameObjectManager.DestroyAllEnemies();

            // Setup the positions of our 3 pulsars:
            int pulsarSpacing = GameObject.AbsoluteScreenBoundings.Width;
            // With a quarter-screen spacing and multiples of -1, 0 and 1, the pulsars sit at -w/4,
            // 0 and w/4; a width of 1280 gives -320, 0 and 320.
            pulsarSpacing /= 4;
            for (int i = 0; i < 3; i++)
            {
                int multiple = i-1;
                #region Parameter Setup
                EnemyObject.EnemyParameters param = new EnemyObject.EnemyParameters()
                {
                    EnemyType = ObjectType.PULSAR,
                    XPos = multiple * pulsarSpacing
                };
                #endregion

                EnemyObject theEnemy = new Pulsar(param);
                GameObjectManager.ReleaseTheHounds(theEnemy);
            }
        }

        private void GoToNextPhase()
        {
            // Stays at END, but the text is refreshed either way.
            if (theState != TutorialState.END)
            {
                theState = theState + 1;
            }
            currentTutorial = GetProperTutorial();
        }
        private void GoToPreviousPhase()
        {
            if (theState != TutorialState.INTRO)
            {
                theState = theState - 1;
            }
            currentTutorial = GetProperTutorial();
        }

        /// <summary>
        /// This is not a pure lookup. ENEMY_INTRO respawns the practice pulsars, and the four
        /// weapon phases activate a special when none is active, every time the text is fetched,
        /// including when stepping back into the phase.
        /// </summary>
        private string GetProperTutorial()
        {
            switch (theState)
            {
                case TutorialState.INTRO:
                    return "Welcome to Ascension.";
                case TutorialState.SHIP_MOVEMENT:
                    return "Use the left stick to move the ship.";
                case TutorialState.TARGET_MOVEMENT:
                    return "Use the right stick to move the target reticle.";
                case TutorialState.TARGET_CENTER:
                    return "Click the right stick to center the target reticle.";
                case TutorialState.FIRING:
                    return "Use the right trigger to fire.";
                case TutorialState.PAUSE:
                    return "Press Start to pause.";
                case TutorialState.reticle_SPEED:
                    return "The pause menu has options for sound, music, and reticle speed.";
                case TutorialState.ENEMY_INTRO:
                    SpawnEnemies();
                    return "Hitting enemies builds the super bar.";
                case TutorialState.ACCURACY:
                    return "Accurate shots charge the super bar faster.";
                case TutorialState.OVERSHOT:
                    return "Shots that travel past the reticle don't charge the super bar.";
                case TutorialState.SUPER_WEAPON:
                    return "Use the left and right shoulder buttons to choose a super weapon.";
                case TutorialState.FIRE_SUPER_WEAPON:
                    return "Use the left trigger to activate the current super weapon.";
                case TutorialState.REGENERATOR:
                    // Skipped while a special is running, so moving quickly between weapon phases
                    // leaves the earlier weapon active.
                    if (!GameObjectManager.PlayerShip.SpecialActive)
                    {
                        GameObjectManager.PlayerShip.ActivateSpecial(PlayerObject.ActiveWeapon.REGENERATE);
                    }
                    return "The Regenerator restores vitality and increases speed.";
                case TutorialState.HYPER_LASER:
                    if (!GameObjectManager.PlayerShip.SpecialActive)
                    {
                        GameObjectManager.PlayerShip.ActivateSpecial(PlayerObject.ActiveWeapon.HYPERLASER);
                    }
                    return "The Hyper Cannon fires a wide energy beam.";
                case TutorialState.DEATH_BLOSSOM:
                    if (!GameObjectManager.PlayerShip.SpecialActive)
                    {
                        GameObjectManager.PlayerShip.ActivateSpecial(PlayerObject.ActiveWeapon.DEATHBLOSSOM);
                    }
                    return "The Energy Aura wraps the ship in a protective field.";
                case TutorialState.DESTRUCTION_FIELD:
                    if (!GameObjectManager.PlayerShip.SpecialActive)
                    {
                        GameObjectManager.PlayerShip.ActivateSpecial(PlayerObject.ActiveWeapon.MISSILEPOD);
                    }
                    return "The Destruction Field creates a persisting damage area.";
                case TutorialState.MORE_TARGETS:
                    return "Press X to create more targets to practice with.";
                case TutorialState.END:
                    return "Press Y to return to the menu.";
            }
            return string.Empty;
        }

        /// <summary>
        /// True only on a press edge, with the button up in the player ship's previous gamepad
        /// state and down in the current one.
        /// </summary>
        private bool CheckButtonPress(Buttons buttons)
        {
            GamePadState previousButtonState = GameObjectManager.PlayerShip.PreviousState;
            GamePadState currentButtonState = GameObjectManager.PlayerShip.CurrentState;

            return previousButtonState.IsButtonUp(buttons) && currentButtonState.IsButtonDown(buttons);
        }

        #endregion
    }
}
