// Stand-in for a physical Xbox controller on PlayerIndex.One, which these machines lack.
// Attaches an SDL virtual game controller inside the SDL library MonoGame itself loaded, so
// GamePad.GetState(PlayerIndex.One) reports a connected pad, and sets its buttons, sticks and
// triggers each frame from the keyboard and from tests (Hold, LeftStick, RightStick, triggers).
using System;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Ascension.Stubs
{
    public class VirtualGamePad : GameComponent, IDrawable
    {
        const string Lib = "libSDL2-2.0.so.0";
        [DllImport(Lib)] static extern int SDL_JoystickAttachVirtual(int type, int axes, int buttons, int hats);
        [DllImport(Lib)] static extern IntPtr SDL_JoystickOpen(int deviceIndex);
        [DllImport(Lib)] static extern int SDL_JoystickSetVirtualAxis(IntPtr joy, int axis, short value);
        [DllImport(Lib)] static extern int SDL_JoystickSetVirtualButton(IntPtr joy, int button, byte value);
        [DllImport(Lib)] static extern void SDL_JoystickUpdate();

        // Resolve Lib to the very handle MonoGame loaded (its internal Sdl.NativeLibrary), not a second copy.
        static VirtualGamePad() => NativeLibrary.SetDllImportResolver(typeof(VirtualGamePad).Assembly, (name, asm, path) =>
            name == Lib ? (IntPtr)typeof(Game).Assembly.GetType("Sdl").GetField("NativeLibrary").GetValue(null) : IntPtr.Zero);

        // SDL_GameControllerButton order (SDL's automatic mapping for a virtual controller: a:b0 ... dpright:b14; the hat is unused), and each key.
        static readonly Buttons[] Order = { Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.Back, Buttons.BigButton,
            Buttons.Start, Buttons.LeftStick, Buttons.RightStick, Buttons.LeftShoulder, Buttons.RightShoulder,
            Buttons.DPadUp, Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadRight };
        static readonly Keys[] KeyOf = { Keys.Enter, Keys.Escape, Keys.X, Keys.Y, Keys.Back, Keys.None,
            Keys.P, Keys.None, Keys.R, Keys.Q, Keys.E, Keys.None, Keys.None, Keys.None, Keys.None };

        readonly IntPtr joystick;
        /// <summary>Buttons held by a test (also LeftTrigger/RightTrigger); OR-ed with the keyboard.</summary>
        public Buttons Held;
        /// <summary>Stick positions (Y up, as XNA) and trigger values (0..1) set by a test, added to the keyboard's; sent at the next Update/Draw or Apply().</summary>
        public Vector2 LeftStick, RightStick;
        public float LeftTrigger, RightTrigger;
        /// <summary>False: ignore the keyboard (tests that want only their own input).</summary>
        public bool UseKeyboard = true;

        public VirtualGamePad(Game game) : base(game)
        {
            // SDL is initialised by the Game's constructor; MonoGame opens the pad when it sees SDL's device-added event.
            int index = SDL_JoystickAttachVirtual(1 /* SDL_JOYSTICK_TYPE_GAMECONTROLLER */, 6, 15, 1);
            joystick = index < 0 ? IntPtr.Zero : SDL_JoystickOpen(index);
            if (joystick == IntPtr.Zero) throw new InvalidOperationException("SDL virtual game controller could not be attached");
            Apply();
        }

        /// <summary>Presses or releases buttons (any Buttons flags: face, Start, Back, shoulders, stick clicks, d-pad, triggers); takes effect at once.</summary>
        public void Hold(Buttons button, bool down) { Held = down ? Held | button : Held & ~button; Apply(); }

        public override void Update(GameTime gameTime) => Apply();

        // AscensionGame.Update does not call base.Update, so components are not updated; its Draw does call
        // base.Draw, which draws IDrawable components: so the pad is also set from Draw, once per frame.
        public void Draw(GameTime gameTime) => Apply();
        public int DrawOrder => 0;
        public bool Visible => true;
        public event EventHandler<EventArgs> DrawOrderChanged { add { } remove { } }
        public event EventHandler<EventArgs> VisibleChanged { add { } remove { } }

        /// <summary>Sends the keyboard's and the test's state to the SDL controller; GamePad.GetState shows it at once.</summary>
        public void Apply()
        {
            var k = UseKeyboard ? Keyboard.GetState() : default;
            Buttons b = Held;
            for (int i = 0; i < Order.Length; i++)
                if (KeyOf[i] != Keys.None && k.IsKeyDown(KeyOf[i])) b |= Order[i];
            for (int i = 0; i < Order.Length; i++)
                SDL_JoystickSetVirtualButton(joystick, i, (byte)((b & Order[i]) != 0 ? 1 : 0));
            Vector2 l = LeftStick + Dir(k, Keys.W, Keys.S, Keys.A, Keys.D), r = RightStick + Dir(k, Keys.Up, Keys.Down, Keys.Left, Keys.Right);
            float lt = (b & Buttons.LeftTrigger) != 0 || k.IsKeyDown(Keys.LeftShift) ? 1 : LeftTrigger;
            float rt = (b & Buttons.RightTrigger) != 0 || k.IsKeyDown(Keys.Space) ? 1 : RightTrigger;
            // SDL axes: LEFTX, LEFTY, RIGHTX, RIGHTY (Y points down), then the triggers (rest at -32768).
            float[] axes = { l.X, -l.Y, r.X, -r.Y, lt * 2 - 1, rt * 2 - 1 };
            for (int i = 0; i < 6; i++)
                SDL_JoystickSetVirtualAxis(joystick, i, (short)MathHelper.Clamp(axes[i] * 32768, -32768, 32767));
            SDL_JoystickUpdate(); // SDL's state (and events) now, not at the next event pump
        }

        static Vector2 Dir(KeyboardState k, Keys up, Keys down, Keys left, Keys right) => new Vector2(
            (k.IsKeyDown(right) ? 1 : 0) - (k.IsKeyDown(left) ? 1 : 0), (k.IsKeyDown(up) ? 1 : 0) - (k.IsKeyDown(down) ? 1 : 0));
    }
}
