using Microsoft.Xna.Framework;

namespace GameLibrary.Options
{
    /// <summary>
    /// Service key under which the game's option settings are registered.
    /// </summary>
    public interface IOptionSettings
    {
    }

    /// <summary>
    /// The player's options, kept in memory for the session. The menus write them and the game
    /// reads them; the constructor registers the instance as the IOptionSettings service.
    /// </summary>
    public class OptionSettings : IOptionSettings
    {
        public enum GameplayStyle
        {
            CAMPAIGN,
            ENDLESS,
            TUTORIAL,
            BOSS_RUSH,
            LevelSelect
        }

        /// <summary>
        /// Four steps, 0 to 3, in the order of the menus' Off/Low/Medium/High labels.
        /// </summary>
        public enum Volume
        {
            OFF,
            LOW,
            MEDIUM,
            HIGH
        }

        /// <summary>
        /// Four steps, 0 to 3, in the order of the options screen's Slow/Standard/Fast/Very Fast.
        /// </summary>
        public enum reticleSpeed
        {
            SLOW,
            STANDARD,
            FAST,
            VERY_FAST
        }

        static readonly float[] reticleMultipliers = { 0.5f, 1.0f, 1.5f, 2.0f };

        public GameplayStyle GameType { get; set; }
        public Volume BGMVolume { get; set; }
        public Volume SFXVolume { get; set; }
        public reticleSpeed SelectedReticleSpeed { get; set; }
        public bool RumbleActivated { get; set; }
        public bool IsHardMode { get; set; }

        public OptionSettings(Game game)
        {
            GameType = GameplayStyle.CAMPAIGN;
            BGMVolume = Volume.MEDIUM;
            SFXVolume = Volume.MEDIUM;
            SelectedReticleSpeed = reticleSpeed.STANDARD;
            RumbleActivated = true;
            game.Services.AddService(typeof(IOptionSettings), this);
        }

        /// <summary>
        /// Multiplier applied to the reticle's speed for the selected reticle speed.
        /// </summary>
        public float GetReticleSpeed()
        {
            return reticleMultipliers[(int)SelectedReticleSpeed];
        }
    }
}
