using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace GameLibrary.Rumble
{
    /// <summary>
    /// Service key under which the rumble handler is registered.
    /// </summary>
    public interface IRumbleHandler
    {
    }

    /// <summary>
    /// Runs the main controller's motors for a requested time. Update counts the time down and
    /// stops the motors when it runs out; the constructor registers the instance as the
    /// IRumbleHandler service.
    /// </summary>
    public class RumbleHandler : IRumbleHandler
    {
        /// <summary>
        /// From weakest to strongest; each value indexes motorStrength.
        /// </summary>
        public enum RumbleIntensity
        {
            LIGHT_PULSE,
            LIGHT,
            Mild,
            HIGH,
            ONE
        }

        static readonly float[] motorStrength = { 0.15f, 0.25f, 0.5f, 0.75f, 1.0f };

        PlayerIndex mainController = PlayerIndex.One;
        float remainingMs;

        public RumbleHandler(Game game)
        {
            game.Services.AddService(typeof(IRumbleHandler), this);
        }

        /// <summary>
        /// True while a requested rumble is still running.
        /// </summary>
        public bool IsRumbling
        {
            get { return remainingMs > 0; }
        }

        public void SetMainController(PlayerIndex player)
        {
            DeactivateRumble();
            mainController = player;
        }

        /// <summary>
        /// Starts the motors at the given intensity; the rumble lasts for durationMs from now,
        /// or longer if a running one has more time left.
        /// </summary>
        public void RequestRumble(RumbleIntensity intensity, float durationMs)
        {
            float strength = motorStrength[(int)intensity];
            GamePad.SetVibration(mainController, strength, strength);
            if (durationMs > remainingMs) remainingMs = durationMs;
        }

        public void Update(GameTime gameTime)
        {
            if (remainingMs <= 0) return;
            remainingMs -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            if (remainingMs <= 0) DeactivateRumble();
        }

        public void DeactivateRumble()
        {
            remainingMs = 0;
            GamePad.SetVibration(mainController, 0, 0);
        }
    }
}
