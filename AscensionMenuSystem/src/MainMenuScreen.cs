/*
 * Builds the top-level menu and wires each entry's Selected event to a handler, most of which push
 * a new screen for the player who chose it. Play and Endurance Mode both open DifficultyScreen,
 * with the campaign and endless styles. Tutorial pushes no screen; it sets pregame status and the
 * tutorial game type, then resets the menu system. Exit asks for confirmation before closing the
 * game. The endurance and audio entries are created and wired but not listed at first. Update puts
 * them in place of the buy entry once the game is no longer in trial mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Ascension.MenuSystem.Languages;
using Ascension.MenuSystem.Screens;
using GameLibrary.Options;

namespace Ascension.MenuSystem
{
    /// <summary>
    /// The main menu screen is the first thing displayed when the game starts up.
    /// It's simply the master menu page.
    /// </summary>
    class MainMenuScreen : MenuScreen
    {
        MenuEntry playGameMenuEntry;
        MenuEntry optionsMenuEntry;
        MenuEntry endlessModeMenuEntry;
        MenuEntry audioModeMenuEntry;
        MenuEntry purchaseMenuEntry;
        MenuEntry instructionsMenuEntry;
        MenuEntry tutorialMenuEntry;
        MenuEntry creditsMenuEntry;
        MenuEntry exitMenuEntry;

        
        /// <summary>
        /// Turned off after the swap in Update, so the buy entry is replaced only once.
        /// </summary>
        bool buyVisible = true;

        public MainMenuScreen()
            : base(Lang.TitleMainMenu, true)
        {
            playGameMenuEntry = new MenuEntry(Lang.EntryPlayGame, "Play");
            optionsMenuEntry = new MenuEntry(Lang.TitleOptions, "Options");
            endlessModeMenuEntry = new MenuEntry("Endurance Mode", "Endurance Mode");
            audioModeMenuEntry = new MenuEntry("Game Audio", "Audio Mode");
            purchaseMenuEntry = new MenuEntry(Lang.EntryBuy, "Buy");
            instructionsMenuEntry = new MenuEntry(Lang.EntryInstructions, "Instructions");
            tutorialMenuEntry = new MenuEntry("Tutorial", "Tutorial");
            creditsMenuEntry = new MenuEntry(Lang.EntryCredits, "Credits");
            exitMenuEntry = new MenuEntry(Lang.EntryExit, "Exit");


            playGameMenuEntry.Selected += PlayGameMenuEntrySelected;
            optionsMenuEntry.Selected += OptionsMenuEntrySelected;
            instructionsMenuEntry.Selected += instructionsMenuEntry_Selected;
            purchaseMenuEntry.Selected += purchaseMenuEntry_Selected;
            endlessModeMenuEntry.Selected += endlessModeMenuEntry_Selected;
            audioModeMenuEntry.Selected += audioModeMenuEntry_Selected;
            tutorialMenuEntry.Selected += tutorialMenuEntry_Selected;
            creditsMenuEntry.Selected += creditsMenuEntry_Selected;
            exitMenuEntry.Selected += exitMenuEntry_Selected;

            // Entries appear in the order they are added here. Endurance and audio are left out
            // until Update swaps them in.
            MenuEntries.Add(playGameMenuEntry);
            MenuEntries.Add(tutorialMenuEntry);
            MenuEntries.Add(instructionsMenuEntry);
            MenuEntries.Add(optionsMenuEntry);
            MenuEntries.Add(purchaseMenuEntry);
            MenuEntries.Add(creditsMenuEntry);
            MenuEntries.Add(exitMenuEntry);

        }

        void tutorialMenuEntry_Selected(object sender, PlayerIndexEventArgs e)
        {
            
           
            // Writes shared state on MenuSystemManager and on the manager's options, then calls
            // ResetMenuSystem instead of adding a screen.
            MenuSystemManager.menuGameStatus = MenuSystemManager.GameStatus.PREGAME;

            ScreenManager.options.GameType = OptionSettings.GameplayStyle.TUTORIAL;


            ScreenManager.ResetMenuSystem();

        }

        void audioModeMenuEntry_Selected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new AudioScreen(), e.PlayerIndex);
        }

        void endlessModeMenuEntry_Selected(object sender, PlayerIndexEventArgs e)
        {
            // Reuses DifficultyScreen with the ENDLESS style, just as Play uses it with CAMPAIGN.
            ScreenManager.AddScreen(new DifficultyScreen(OptionSettings.GameplayStyle.ENDLESS), e.PlayerIndex);
        }

        private void exitMenuEntry_Selected(object sender, PlayerIndexEventArgs e)
        {
            string message = Lang.PromptExit;

            MessageBoxScreen confirmExitMessageBox = new MessageBoxScreen(message);

            // Only the Accepted event is subscribed, so the game exits only when the prompt is
            // accepted.
            confirmExitMessageBox.Accepted += ConfirmExitMessageBoxAccepted;

            ScreenManager.AddScreen(confirmExitMessageBox, e.PlayerIndex);


        }

        private void ConfirmExitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {

            ScreenManager.Game.Exit();

        }



        void creditsMenuEntry_Selected(object sender, PlayerIndexEventArgs e)
        {

            ScreenManager.AddScreen(new CreditsScreen(), e.PlayerIndex);

        }



        void instructionsMenuEntry_Selected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new InstructionsScreen(), e.PlayerIndex);
        }

        void purchaseMenuEntry_Selected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new PurchaseScreen(), e.PlayerIndex);
        }

        internal override void Initialize()
        {
            // Stores FetchLongest's result in the inherited theLongest field when the screen is
            // initialized.
            theLongest = FetchLongest();

        }

        void PlayGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new DifficultyScreen(OptionSettings.GameplayStyle.CAMPAIGN), e.PlayerIndex);
        }

        void OptionsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new OptionsMenuScreen(), e.PlayerIndex);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {

            // The swap needs three things: it has not run yet, Guide reports a full version, and
            // the buy entry is still listed. With the starting order Play, Tutorial, Instructions,
            // Options, Buy, Credits, Exit, Buy sits at index 4. Audio is inserted at 4, then
            // Endurance is inserted at 4 and pushes Audio to 5. The menu ends as ... Options,
            // Endurance Mode, Game Audio, Credits, Exit.
            if (buyVisible && !Guide.IsTrialMode && MenuEntries.Contains(purchaseMenuEntry))
            {
                int index = MenuEntries.IndexOf(purchaseMenuEntry);
                MenuEntries.Remove(purchaseMenuEntry);
                buyVisible = false;

                MenuEntries.Insert(index, audioModeMenuEntry);
                MenuEntries.Insert(index, endlessModeMenuEntry);


            }
            // Runs after the swap so the base menu logic works on the updated entry list in this
            // same frame.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

        }

      


    }
}
