using System;
using System.Collections.Generic;
using System.Linq;
using Ascension.GameObjects;
using Ascension.MenuSystem;
using Ascension.Stubs;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;
using Status = Ascension.GameManager.GameManager.GameStatus;

namespace Ascension.Tests
{
    /// <summary>
    /// Starts the real game as Program.Main does, with the stand-in pad, and plays a script on it:
    /// once a drawn frame the current step is checked, and when it holds the next one starts.
    /// Run() returns when the script ends, fails or times out. MonoGame runs one game per process,
    /// so each test that plays a script runs in a process of its own (Isolated).
    /// </summary>
    public sealed class GameScript : DrawableGameComponent
    {
        const int FRAMES_PER_STEP = 60 * 40;

        readonly List<(string What, Func<bool> Done)> steps = new List<(string, Func<bool>)>();
        int current, frames;
        string failure;
        int quitAllowedFrom = int.MaxValue;

        public AscensionGame TheGame { get; }
        public VirtualGamePad Pad { get; }

        GameScript(AscensionGame game, VirtualGamePad pad) : base(game)
        {
            TheGame = game;
            Pad = pad;
        }

        /// <summary>
        /// A new game, in trial unless fullVersion; the object settings are read again by it.
        /// </summary>
        public static GameScript Start(bool fullVersion = false)
        {
            Guide.SimulateTrialMode = !fullVersion;
            GameObjectSettings.ObjectParameters.Clear();
            MenuSystemManager.IsPaused = false;
            var game = new AscensionGame();
            var pad = new VirtualGamePad(game) { UseKeyboard = false };
            game.Components.Add(pad);
            var script = Current = new GameScript(game, pad);
            game.Components.Add(script);
            return script;
        }

        /// <summary>
        /// Runs the calling test's body in a new process of this test program (see Main), and
        /// fails with what it printed if it fails there.
        /// </summary>
        public static void Isolated(Action body, [System.Runtime.CompilerServices.CallerMemberName] string test = null,
            [System.Runtime.CompilerServices.CallerFilePath] string file = null)
        {
            if (Environment.GetEnvironmentVariable("ASCENSION_TEST") != null)
            {
                body();
                return;
            }
            var start = new System.Diagnostics.ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
            start.ArgumentList.Add(typeof(GameScript).Assembly.Location);
            start.ArgumentList.Add(typeof(GameScript).Namespace + "." + System.IO.Path.GetFileNameWithoutExtension(file));
            start.ArgumentList.Add(test);
            start.Environment["ASCENSION_TEST"] = test;
            using (var child = System.Diagnostics.Process.Start(start))
            {
                var output = child.StandardOutput.ReadToEndAsync();
                string errors = child.StandardError.ReadToEnd();
                child.WaitForExit();
                Assert.True(child.ExitCode == 0, errors + output.Result);
            }
        }

        /// <summary>
        /// The child process: runs one test method, named by class and method.
        /// </summary>
        static int Main(string[] args)
        {
            try
            {
                var type = typeof(GameScript).Assembly.GetType(args[0], true);
                type.GetMethod(args[1]).Invoke(Activator.CreateInstance(type), null);
                return 0;
            }
            catch (System.Reflection.TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException);
                return 1;
            }
        }

        /// <summary>
        /// The script of the game now running.
        /// </summary>
        public static GameScript Current { get; private set; }

        public static MenuSystemManager Menus
        {
            get { return Ascension.GameManager.GameManager.MenuManager; }
        }

        /// <summary>
        /// The screen on top of the stack in use: the pause stack while paused.
        /// </summary>
        public static GameScreen TopScreen
        {
            get { return (MenuSystemManager.IsPaused ? Menus.pauseScreens : Menus.screens).LastOrDefault(); }
        }

        /// <summary>
        /// The menus are up with the "Press Start" intro on top.
        /// </summary>
        public static bool AtTheTitle()
        {
            return Ascension.GameManager.GameManager.Status == Status.MENU && TopScreen is IntroScreen;
        }

        public static bool IsTop<T>()
        {
            return TopScreen is T && TopScreen.ScreenState == ScreenState.Active;
        }

        public Ascension.MainGame.MainGame MainGame
        {
            get { return Field<Ascension.MainGame.MainGame>(Field<Ascension.GameManager.GameManager>(TheGame, "gameManager"), "mainGame"); }
        }

        public Ascension.Levels.LevelManager Levels
        {
            get { return Field<Ascension.Levels.LevelManager>(MainGame, "levelManager"); }
        }

        public GameScript Until(string what, Func<bool> done)
        {
            steps.Add((what, done));
            return this;
        }

        public GameScript Do(Action action)
        {
            return Until("do", () => { action(); return true; });
        }

        public GameScript Frames(int count)
        {
            int left = 0;
            return Do(() => left = count).Until("wait", () => left-- <= 0);
        }

        /// <summary>
        /// Presses and releases a button, a few frames each, so it is seen as a new press.
        /// </summary>
        public GameScript Press(Buttons button)
        {
            return Do(() => Pad.Hold(button, true)).Frames(3).Do(() => Pad.Hold(button, false)).Frames(3);
        }

        public GameScript ToMainMenu()
        {
            return Until("loading ends on the intro", AtTheTitle)
                .Frames(30).Press(Buttons.A).Until("main menu", () => TopScreen is MainMenuScreen && TopScreen.ScreenState == ScreenState.Active);
        }

        /// <summary>
        /// Moves the top menu's selection up or down to the entry whose text starts with this,
        /// then selects it.
        /// </summary>
        public GameScript Choose(string entry)
        {
            int move = 0;
            return Until("entry " + entry, () =>
            {
                if (move > 0)
                {
                    if (--move == 3) Pad.Hold(Buttons.DPadDown | Buttons.DPadUp, false);
                    return false;
                }
                var menu = (MenuScreen)TopScreen;
                var entries = Field<List<MenuEntry>>(menu, "menuEntries");
                int target = entries.FindIndex(e => e.Text.StartsWith(entry)), selected = Field<int>(menu, "selectedEntry");
                Assert.True(target >= 0, entry + " is not on " + menu.GetType().Name);
                if (target == selected) return true;
                Pad.Hold(target > selected ? Buttons.DPadDown : Buttons.DPadUp, true);
                move = 6;
                return false;
            }).Press(Buttons.A);
        }

        /// <summary>
        /// Reads a non-public field of a screen.
        /// </summary>
        public static T Field<T>(object owner, string name)
        {
            return (T)FieldOf(owner, name).GetValue(owner);
        }

        /// <summary>
        /// Sets a non-public field, as the game's own code would on its next step.
        /// </summary>
        public static void SetField(object owner, string name, object value)
        {
            FieldOf(owner, name).SetValue(owner, value);
        }

        static System.Reflection.FieldInfo FieldOf(object owner, string name)
        {
            for (var type = owner.GetType(); type != null; type = type.BaseType)
            {
                var field = type.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);
                if (field != null) return field;
            }
            throw new MissingFieldException(owner.GetType().Name, name);
        }

        /// <summary>
        /// Calls a non-public method; out arguments come back in args.
        /// </summary>
        public static object Call(object owner, string name, params object[] args)
        {
            return owner.GetType().GetMethod(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(owner, args);
        }

        /// <summary>
        /// Presses a button that should make the game quit by itself.
        /// </summary>
        public GameScript PressToQuit(Buttons button)
        {
            quitAllowedFrom = steps.Count;
            return Press(button).Until("the game quits", () => false);
        }

        public void Run()
        {
            try
            {
                TheGame.Run();
            }
            finally
            {
                Guide.SimulateTrialMode = true;
                TheGame.Dispose();
            }
            Assert.True(failure == null, failure);
            Assert.True(current >= Math.Min(steps.Count, quitAllowedFrom),
                "the game quit before: " + steps[Math.Min(current, steps.Count - 1)].What);
        }

        public override void Draw(GameTime gameTime)
        {
            if (current >= steps.Count)
            {
                Game.Exit();
                return;
            }
            try
            {
                if (steps[current].Done())
                {
                    current++;
                    frames = 0;
                }
                else if (++frames > FRAMES_PER_STEP)
                {
                    failure = "timed out waiting for: " + steps[current].What + " (" + Ascension.GameManager.GameManager.Status +
                        ", top screen " + TopScreen?.GetType().Name + ")";
                    current = steps.Count;
                }
            }
            catch (Exception e)
            {
                failure = steps[current].What + ": " + e;
                current = steps.Count;
            }
        }
    }
}
