/*
 * Lets the player cycle reticle speed, effects volume, music volume and rumble, with each press
 * stepping to the next value and writing it straight into the shared options. The current values
 * live in static fields, so every instance, including the pause menu derived from this class, sees
 * the same state. Initialize must run once the screen manager is set: it copies the stored options
 * into those fields, refreshes the entry texts and measures the widest entry.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Ascension.MenuSystem.Languages;
using GameLibrary.Audio;
using GameLibrary.Options;

namespace Ascension.MenuSystem
{
    /// <summary>
    /// The options screen is brought up over the top of the main menu
    /// screen, and gives the user a chance to configure the game
    /// in various ways.
    /// </summary>
    internal class OptionsMenuScreen : MenuScreen
    {
        #region volumes
        /// <summary>
        /// Indexed by the int value of the Volume enum, so the four labels line up with enum values
        /// 0 to 3. The localized strings are read once, when the static fields are initialized.
        /// </summary>
        private static string[] volumes ={Lang.SelectionOff,
                                            Lang.SelectionLow,
                                                    Lang.SelectionMedium,
                                                            Lang.SelectionHigh };

        private static string[] speeds ={ "Slow",
                                            "Standard",
                                                    "Fast",
                                                            "Very Fast" };
        #endregion
        #region Entries

        const string RETICLE_SPEED = "Reticle Speed";
        protected MenuEntry sfxVolumeEntry;
        protected MenuEntry bgmVolumeEntry;
        protected MenuEntry rumbleEntry;
        protected MenuEntry backMenuEntry;
        protected MenuEntry reticleSpeedEntry;

        internal AudioEngine.AudioTrack currentSongKey;

        /// <summary>
        /// Static, so a value picked here carries over between screen instances until Initialize
        /// reloads it from the options.
        /// </summary>
        private static OptionSettings.Volume currentSFXvolume;
        private static OptionSettings.Volume currentBGMvolume;
        private static OptionSettings.reticleSpeed currentReticleSpeed;
        private static bool rumble = false;

        #endregion

        #region Initialization


        /// <summary>
        /// Constructor.
        /// </summary>
        public OptionsMenuScreen()
            : base(Lang.TitleOptions, true)
        {
            // Create our menu entries.
            sfxVolumeEntry = new MenuEntry(string.Empty, "SFX Volume");

            bgmVolumeEntry = new MenuEntry(string.Empty, "Music Volume");

            rumbleEntry = new MenuEntry(string.Empty, "Rumble");

            reticleSpeedEntry = new MenuEntry(string.Empty, RETICLE_SPEED);

            // Entries start with empty text, and this call fills in the four option labels from
            // the static values. The back entry is not touched there and keeps its fixed label.
            SetMenuEntryText();

            backMenuEntry = new MenuEntry(Lang.EntryBack, "Back");

            // Hook up menu event handlers.
            sfxVolumeEntry.Selected += sfxVolumeEntry_Selected;
            bgmVolumeEntry.Selected += bgmVolumeEntry_Selected;
            reticleSpeedEntry.Selected += reticleSpeedEntry_Selected;
            rumbleEntry.Selected += rumbleEntry_Selected;
            // Back goes through the event overload of OnCancel, which reaches the override below,
            // so the options are saved before the screen leaves.
            backMenuEntry.Selected += OnCancel;

            // Add entries to the menu.
            MenuEntries.Add(reticleSpeedEntry);
            MenuEntries.Add(sfxVolumeEntry);
            MenuEntries.Add(bgmVolumeEntry);
            MenuEntries.Add(rumbleEntry);
            MenuEntries.Add(backMenuEntry);
        }

        #endregion

        #region Handle Input

        protected override void OnCancel(PlayerIndex playerIndex)
        {
            // Saving happens first. The base call runs ExitScreen, which removes the screen at
            // once because MenuScreen sets a zero transition-off time.
            SaveSettings();
            base.OnCancel(playerIndex);
        }

        protected void SaveSettings()
        {
            ScreenManager.options.BGMVolume = currentBGMvolume;
            ScreenManager.options.SFXVolume = currentSFXvolume;
            ScreenManager.options.SelectedReticleSpeed = currentReticleSpeed;
            ScreenManager.options.RumbleActivated = rumble;
        }

        private void rumbleEntry_Selected(object sender, PlayerIndexEventArgs e)
        {
            rumble = !rumble;
            SaveSettings();
            SetMenuEntryText();
            
        }

        private void bgmVolumeEntry_Selected(object sender, PlayerIndexEventArgs e)
        {
            // Steps to the next volume and wraps to 0 past the last label. For example, High (3)
            // becomes 4, which equals volumes.Length, so the song is stopped and the value is set
            // to 0.
            currentBGMvolume = (OptionSettings.Volume)(((int)currentBGMvolume) + 1);
            if ((int)currentBGMvolume >= volumes.Length)
            {
                ScreenManager.theAudioEngine.StopSong();
                currentBGMvolume = (OptionSettings.Volume)(0);
            }
            else
            {
                // On any step that does not wrap, the song is started only if nothing is playing,
                // which brings music back after the stop at the wrap. It plays the track captured
                // in Initialize.
                if (!ScreenManager.theAudioEngine.IsPlayingMusic)
                    ScreenManager.theAudioEngine.PlaySong(currentSongKey, currentBGMvolume, true);
            }
            SaveSettings();
            SetMenuEntryText();

        }

        private void sfxVolumeEntry_Selected(object sender, PlayerIndexEventArgs e)
        {
            currentSFXvolume = (OptionSettings.Volume)(((int)currentSFXvolume) + 1); // increment current attempt

            // Wraps the same way as music, but no playback is touched. The new volume reaches the
            // options only through SaveSettings.
            if ((int)currentSFXvolume >= volumes.Length)
            {
                 // index is out of bounds
                currentSFXvolume = (OptionSettings.Volume)(0);                             // reset iterator
            }
            
            SaveSettings();
            SetMenuEntryText();
        }
        private void reticleSpeedEntry_Selected(object sender, PlayerIndexEventArgs e)
        {
            currentReticleSpeed = (OptionSettings.reticleSpeed)(((int)currentReticleSpeed) + 1); // increment current attempt

            if ((int)currentReticleSpeed >= speeds.Length)
            {
                currentReticleSpeed = (OptionSettings.reticleSpeed)(0);              // reset iterator
            }

            SaveSettings();
            SetMenuEntryText();
        }
        #endregion



        internal override void Initialize()
        {
            // Reloads the static values from the options each time the screen is initialized,
            // replacing whatever an earlier instance left behind.
            currentSFXvolume = ScreenManager.options.SFXVolume;
            currentBGMvolume = ScreenManager.options.BGMVolume;
            rumble = ScreenManager.options.RumbleActivated;
            currentReticleSpeed = ScreenManager.options.SelectedReticleSpeed;
            currentSongKey = ScreenManager.theAudioEngine.CurrentTrack;
            SetMenuEntryText();
            // Measured with SelectFont after the texts are final. PauseScreen sizes its panel from
            // this width.
            theLongest = FetchLongest();
            base.Initialize();
        }

        /// <summary>
        /// Fills in the latest values for the options screen menu text.
        /// </summary>
        protected virtual void SetMenuEntryText()
        {
            // The casts index the arrays directly, so each value must stay within 0 to 3, which
            // the wrap checks in the handlers maintain.
            sfxVolumeEntry.Text = Lang.EntrySFXVolumeAdjust + ":  " + volumes[(int)currentSFXvolume];
            bgmVolumeEntry.Text = Lang.EntryBGMVolAdjust + ":  " + volumes[(int)currentBGMvolume];
            reticleSpeedEntry.Text = "Reticle Speed: " + speeds[(int)currentReticleSpeed];
            rumbleEntry.Text = Lang.EntryRumbleToggle + ":  " + ((rumble) ? Lang.SelectionOn : Lang.SelectionOff);
        }

    }
}
