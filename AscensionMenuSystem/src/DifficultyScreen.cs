/*
 * Offers normal and hard difficulty for the gameplay style passed in. Choosing either one writes
 * the hard-mode flag to the shared options, then records the style and sets the static menu status
 * to PREGAME.
 */
using Ascension.MenuSystem.Languages;
using GameLibrary.Audio;
using GameLibrary.Options;

namespace Ascension.MenuSystem
{
    internal class DifficultyScreen : MenuScreen
    {
        MenuEntry hardDifficultyEntry;
        MenuEntry normalDifficultyEntry;

        /// <summary>
        /// Captured in the constructor and copied into the options only when a difficulty is
        /// chosen.
        /// </summary>
        OptionSettings.GameplayStyle gameType;

        public DifficultyScreen(OptionSettings.GameplayStyle gameplayStyle)
            : base(Lang.TitleDifficulty, true)
        {
               normalDifficultyEntry = new MenuEntry(Lang.EntryNormal, "Normal Difficulty");
               hardDifficultyEntry = new MenuEntry(Lang.EntryHard, "Hard");

            normalDifficultyEntry.Selected += normalDifficultyEntry_Selected;
            hardDifficultyEntry.Selected += hardDifficultyEntry_Selected;
            menuEntries.Add(normalDifficultyEntry);
            menuEntries.Add(hardDifficultyEntry);
            gameType = gameplayStyle;
        }



        

        void hardDifficultyEntry_Selected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.options.IsHardMode = true; 
            startGame();
        }

        /// <summary>
        /// Both handlers call this after setting IsHardMode, so either choice applies the style and
        /// the status change the same way.
        /// </summary>
        private void startGame()
        {
            MenuSystemManager.menuGameStatus = MenuSystemManager.GameStatus.PREGAME;
            ScreenManager.options.GameType = gameType;
        }

        void normalDifficultyEntry_Selected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.options.IsHardMode = false;
            startGame();
        }

    }
}
