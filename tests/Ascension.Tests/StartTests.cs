/*
 * Checks start-up: the loading screen must be seen while the status is LOADING, and the script
 * must then reach the main menu.
 */
using Ascension.MenuSystem;
using Xunit;
using Status = Ascension.GameManager.GameManager.GameStatus;

namespace Ascension.Tests
{
    public class StartTests
    {
        [Fact]
        public void Loading_ends_on_the_intro_and_start_opens_the_main_menu()
        {
            GameScript.Isolated(() =>
            {
                // Stays false unless the condition held at least once, so the assert after Run
                // confirms that loading was seen.
                bool sawLoading = false;
                var script = GameScript.Start();
                script.Until("loading screen", () => sawLoading = GameScript.Menus.IsLoading && Ascension.GameManager.GameManager.Status == Status.LOADING)
                    .ToMainMenu()
                    .Run();
                Assert.True(sawLoading);
            });
        }
    }
}
