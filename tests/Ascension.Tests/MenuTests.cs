/*
 * Plays the real game's menus through GameScript, each test in its own process, since only one
 * game can run per process. One test cycles options and checks they persist across leaving the
 * menu, one checks that Exit asks first, and one checks that the purchase prompt leaves trial mode
 * in place. GameScript.Start begins in trial mode unless the full version is asked for.
 */
using Ascension.MenuSystem;
using Ascension.MenuSystem.Screens;
using GameLibrary.Options;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace Ascension.Tests
{
    public class MenuTests
    {
        [Fact]
        public void Options_cycle_and_keep_their_values_after_back()
        {
            GameScript.Isolated(() =>
            {
                // Choosing an options entry moves it one step on: Standard to Fast, and Medium
                // music volume to High, which plays at full volume 1.
                GameScript.Start().ToMainMenu()
                    .Choose("Ascension - Options").Until("options", GameScript.IsTop<OptionsMenuScreen>)
                    .Choose("Reticle Speed: Standard")
                    .Choose("Adjust Music Volume:  Medium")
                    .Until("music louder", () => MediaPlayer.Volume == 1f)
                    .Press(Buttons.B).Until("main menu again", GameScript.IsTop<MainMenuScreen>)
                    .Until("values kept", () =>
                    {
                        // After backing out with B and reaching the main menu, the changed values
                        // must still be held.
                        Assert.Equal(OptionSettings.reticleSpeed.FAST, GameScript.Menus.options.SelectedReticleSpeed);
                        Assert.Equal(OptionSettings.Volume.HIGH, GameScript.Menus.options.BGMVolume);
                        return true;
                    })
                    .Choose("Ascension - Options").Until("options", GameScript.IsTop<OptionsMenuScreen>)
                    .Choose("Reticle Speed: Fast")
                    .Until("next step", () => GameScript.Menus.options.SelectedReticleSpeed == OptionSettings.reticleSpeed.VERY_FAST)
                    .Run();
            });
        }

        [Fact]
        public void Exit_asks_first_no_returns_and_yes_quits()
        {
            GameScript.Isolated(() =>
            {
                // B on the confirm box returns to the main menu. A must make the game exit by
                // itself, which PressToQuit counts as the script ending without failure.
                GameScript.Start().ToMainMenu()
                    .Choose("Exit").Until("confirm box", GameScript.IsTop<MessageBoxScreen>)
                    .Press(Buttons.B).Until("main menu again", GameScript.IsTop<MainMenuScreen>)
                    .Choose("Exit").Until("confirm box", GameScript.IsTop<MessageBoxScreen>)
                    .PressToQuit(Buttons.A)
                    .Run();
            });
        }

        [Fact]
        public void Purchase_prompt_asks_the_marketplace_and_stays_in_trial()
        {
            GameScript.Isolated(() =>
            {
                // Ten frames after pressing A on the prompt, the game must still be in trial mode
                // with the prompt on top, and B then returns to the main menu.
                GameScript.Start().ToMainMenu()
                    .Choose("Purchase Full Version").Until("purchase prompt", GameScript.IsTop<PurchaseScreen>)
                    .Press(Buttons.A).Frames(10)
                    .Until("still trial", () => Guide.IsTrialMode && GameScript.IsTop<PurchaseScreen>())
                    .Press(Buttons.B).Until("main menu again", GameScript.IsTop<MainMenuScreen>)
                    .Run();
            });
        }
    }
}
