/*
 * Drives the game through scripted controller input to check three modes from the main menu: the
 * tutorial, endurance play and the audio screen. Each test runs inside GameScript.Isolated and
 * builds one chain of steps that ends in Run. In the chain, Press and Choose give input, Do
 * changes game state directly, and Until waits on a labelled condition. Private game fields are
 * read through GameScript.Field, so these tests depend on those field names staying the same.
 */
using System.Linq;
using Ascension.GameObjects;
using Ascension.GameObjects.Enemies;
using Ascension.GameObjects.Enemies.Boss;
using Ascension.Levels;
using Ascension.MenuSystem;
using Ascension.MenuSystem.Screens;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;
using AudioTrack = GameLibrary.Audio.AudioEngine.AudioTrack;
using Progress = Ascension.MainGame.MainGame.GameProgress;
using Status = Ascension.GameManager.GameManager.GameStatus;

namespace Ascension.Tests
{
    public class ModeTests
    {
        /// <summary>
        /// Compares against the Playing state only, so a paused or stopped player returns false;
        /// the Until calls below pass it as a method group.
        /// </summary>
        static bool Playing()
        {
            return MediaPlayer.State == MediaState.Playing;
        }

        [Fact]
        public void Tutorial_steps_with_a_and_b_makes_targets_with_x_and_y_returns_to_the_menu()
        {
            GameScript.Isolated(() =>
            {
                var script = GameScript.Start();
                // Set inside the first Until condition. That condition only passes once the field
                // is non-null, so the later conditions can read the tutorial without checking for
                // null.
                Tutorial tutorial = null;
                script.ToMainMenu().Choose("Tutorial")
                    .Until("tutorial", () => Ascension.GameManager.GameManager.Status == Status.GAME
                        && (tutorial = GameScript.Field<Tutorial>(script.Levels, "theTutorial")) != null)
                    .Press(Buttons.B).Until("first phase", () => tutorial.CurrentTutorial == "Welcome to Ascension.")
                    .Press(Buttons.A).Until("next phase", () => tutorial.CurrentTutorial.StartsWith("Use the left stick"))
                    .Press(Buttons.X).Until("three targets", () => GameObjectManager.EnemyObjects.Count(e => e is Pulsar) == 3)
                    .Do(() => script.Pad.RightTrigger = 1).Until("fires", () => PlayerLaser.TheLasers.Count > 0)
                    .Do(() => script.Pad.RightTrigger = 0);
                // Goes through phases 2 to 12 inclusive, which is eleven presses of A, to reach
                // the Regenerator phase that the next condition waits for.
                for (int phase = 2; phase <= 12; phase++) script.Press(Buttons.A);
                script.Until("the regenerator it describes", () => tutorial.CurrentTutorial.StartsWith("The Regenerator")
                        && GameObjectManager.PlayerShip.SpecialActive && GameObjectManager.PlayerShip.specialWeapon is Regenerator)
                    .Do(() => tutorial.ResetTutorial()).Until("reset to the first phase", () => tutorial.CurrentTutorial == "Welcome to Ascension.")
                    .Press(Buttons.Y).ToMainMenu()
                    .Run();
            });
        }

        /// <summary>
        /// Destroys the enemies a player can see (those on screen), the ship kept whole.
        /// </summary>
        static void ShootDownWhatIsOnScreen()
        {
            // Vitality is refilled first, so enemies touching the ship during the sweep can't end
            // the run.
            GameObjectManager.PlayerShip.Vitality = GameObjectManager.PlayerShip.TotalVitality;
            // An enemy counts as on screen when the absolute value of its X is no more than half
            // the screen width and the absolute value of its Y is no more than screen.Y.
            var screen = GameObject.AbsoluteScreenBoundings;
            foreach (var enemy in GameObjectManager.EnemyObjects)
                if (System.Math.Abs(enemy.Location.X) <= screen.Width / 2 && System.Math.Abs(enemy.Location.Y) <= screen.Y)
                    enemy.Vitality = 0;
        }

        [Fact]
        public void Endurance_sends_waves_a_boss_at_1000_points_once_the_screen_is_clear_and_death_shows_the_score_then_the_menu()
        {
            GameScript.Isolated(() =>
            {
                var script = GameScript.Start(fullVersion: true);
                // Counts how many times the wave condition is checked, not game time. The
                // condition passes only after more than 600 checks and only while an enemy exists.
                int frames = 0;
                script.ToMainMenu().Choose("Endurance Mode").Choose("Normal")
                    .Until("endless song", () => Ascension.GameManager.GameManager.Status == Status.GAME
                        && Playing() && GameObjectManager.TheAudioEngine.CurrentTrack == AudioTrack.ENDLESS)
                    .Until("an enemy", () => GameObjectManager.EnemyObjects.Count > 0)
                    .Do(() =>
                    {
                        EnemyObject first = GameObjectManager.EnemyObjects[0];
                        // The first enemy must start no lower than the top bound plus its own
                        // radius.
                        Assert.True(first.Location.Y <= GameObject.AbsoluteScreenBoundings.Top + first.BoundingSphere.Radius, "enters at the top edge");
                    })
                    .Until("waves run for ten seconds", () =>
                    {
                        // Refilled on every check so the waves can't kill the ship while the count
                        // runs.
                        GameObjectManager.PlayerShip.Vitality = GameObjectManager.PlayerShip.TotalVitality;
                        return ++frames > 600 && GameObjectManager.EnemyObjects.Count > 0;
                    })
                    .Do(() => { for (int i = 0; i < 14; i++) GameObjectManager.PlayerShip.AwardScore(EnemyObject.Toughness.BOSS); })
                    .Until("a boss once what is on screen is shot down", () =>
                    {
                        // Clears the screen on every check until the boss factory reports a style
                        // other than NONE.
                        ShootDownWhatIsOnScreen();
                        return BossFactory.TheFactory.BossIsActive != BossFactory.BossStyle.NONE;
                    })
                    .Do(() => GameObjectManager.PlayerShip.Vitality = 0)
                    .Until("score screen", () => script.MainGame.Progress == Progress.PLAYERISDEAD)
                    .Frames(60).Press(Buttons.A).ToMainMenu()
                    .Run();
            });
        }

        [Fact]
        public void Game_audio_plays_pauses_resumes_and_stops()
        {
            GameScript.Isolated(() =>
            {
                // Holds the track name from before Track is chosen, so the next condition can tell
                // that the track changed.
                string track = null;
                // Y toggles between pause and resume, X stops playback and Y starts it again.
                // Choosing Volume once is expected to bring the volume to exactly 2/3.
                GameScript.Start(fullVersion: true).ToMainMenu().Choose("Game Audio")
                    .Until("audio screen plays", () => GameScript.IsTop<AudioScreen>() && Playing())
                    .Press(Buttons.Y).Until("paused", () => MediaPlayer.State == MediaState.Paused)
                    .Press(Buttons.Y).Until("resumed", Playing)
                    .Press(Buttons.X).Until("stopped", () => MediaPlayer.State == MediaState.Stopped)
                    .Press(Buttons.Y).Until("plays again", Playing)
                    .Do(() => track = GameScript.Field<string>(GameScript.TopScreen, "currentTrack"))
                    .Choose("Track").Until("next track", () => Playing() && GameScript.Field<string>(GameScript.TopScreen, "currentTrack") != track)
                    .Choose("Volume").Until("louder", () => MediaPlayer.Volume == 2 / 3f)
                    .Press(Buttons.B).Until("main menu", GameScript.IsTop<MainMenuScreen>)
                    .Run();
            });
        }
    }
}
