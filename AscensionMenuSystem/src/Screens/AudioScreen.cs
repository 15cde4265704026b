/*
 * Runs an in-game jukebox menu. Its entries cycle the track, the music volume and a repeat flag,
 * while the Y and X buttons play, pause and stop playback through ScreenManager.theAudioEngine.
 * mediaState records what the next Y press will do, and Draw shows that action beside the Y icon
 * together with the play position and track length. Initialize saves the player's stored music
 * volume and starts the current track. OnCancel, which the Back entry also uses, writes that saved
 * volume back into the options and stops the song.
 */
using System;
using Microsoft.Xna.Framework;
using GameLibrary.Audio;
using GameLibrary.Options;
using Ascension.MenuSystem.Languages;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace Ascension.MenuSystem.Screens
{
    internal class AudioScreen : MenuScreen
    {
        /// <summary>
        /// Names the action the next Y press performs, not the current playback state; for example,
        /// PROCESS_PAUSE means a song is playing and the next press will pause it. Its first member
        /// is the field's default, which matches Initialize starting playback.
        /// </summary>
        private enum ResumeState
        {
            PROCESS_PAUSE,
            PROCESS_RESUME,
            PROCESS_STARTOVER
        }
        
        const string strPlay = "Play";
        const string strResume = "Resume";
        const string strStop = "Stop";

        const string strPause = "Pause";
        const string strCopyright = "All audio copyright by Sam Carter";

        #region variables
        MenuEntry trackEntry, bgmVolumeEntry, repeatEntry, backEntry;
        string currentTrack;
        Texture2D yButton, xButton;
        bool repeat, isPlaying, isPaused, isToggled;

        /// <summary>
        /// The player's music volume, saved in Initialize and written back in OnCancel, so volume
        /// choices made on this screen do not stay in the options after leaving.
        /// </summary>
        private OptionSettings.Volume storedVolume;
        /// <summary>
        /// Static, so the chosen volume carries over to the next AudioScreen instance.
        /// </summary>
        static OptionSettings.Volume currentBGMvolume = OptionSettings.Volume.LOW;

        /// <summary>
        /// SetMenuEntryText indexes this array by the int value of a Volume, and
        /// bgmVolumeEntry_Selected uses its length as the wrap bound, so its order has to follow
        /// the enum's values.
        /// </summary>
        static string[] volumes = { Lang.SelectionOff, Lang.SelectionLow, Lang.SelectionMedium, Lang.SelectionHigh};

        internal AudioEngine.AudioTrack currentSongKey;

        /// <summary>
        /// Current jukebox track. It starts at the enum's default, and the constructor's call to
        /// UpdateTrackIndex moves it onto a playable track.
        /// </summary>
        private AudioEngine.AudioTrack trackIndex;

        private ResumeState mediaState;

        #endregion variables

        #region initialization
        public AudioScreen() :
            base("Game Audio", true)
        {
            currentTrack = "";

            // load the menu entries
            trackEntry = new MenuEntry("Track: ", "track");
            bgmVolumeEntry = new MenuEntry("Volume: ", "Volume");
            repeatEntry = new MenuEntry("Repeat: ", "repeat");
            backEntry = new MenuEntry("Back", "Back");

            // Must run before SetMenuEntryText so that the first label names a playable track.
            UpdateTrackIndex();

            // setup text based on current data
            SetMenuEntryText();

            // hook events
            trackEntry.Selected += trackEntry_Selected;
            bgmVolumeEntry.Selected += bgmVolumeEntry_Selected;
            repeatEntry.Selected += repeatEntry_Selected;
            // Back reuses OnCancel, so leaving through this entry also restores the saved volume
            // and stops the song.
            backEntry.Selected += this.OnCancel;

            // add entries to menu
            base.menuEntries.Add(trackEntry);
            base.menuEntries.Add(bgmVolumeEntry);
            base.menuEntries.Add(repeatEntry);
            base.menuEntries.Add(backEntry);
        }

        void trackEntry_Selected(object sender, PlayerIndexEventArgs e)
        {
            // Advances one track and then skips any excluded ones. Setting PROCESS_STARTOVER
            // before calling TogglePlayPause makes it call PlaySong with the new track instead of
            // pausing or resuming the old one.
            trackIndex++;
            UpdateTrackIndex();
            isPaused = true;
            isToggled = true;
            mediaState = ResumeState.PROCESS_STARTOVER;
            TogglePlayPause();
            SetMenuEntryText();
        }

        void repeatEntry_Selected(object sender, PlayerIndexEventArgs e)
        {
            // The flipped flag goes to the engine at once so the current song picks it up, and it
            // is passed again on every later PlaySong.
            repeat = !repeat;
            ScreenManager.theAudioEngine.RepeatSong(repeat);
            // change repeat state
            SetMenuEntryText();
        }

        void bgmVolumeEntry_Selected(object sender, PlayerIndexEventArgs e)
        {
            // change BGM volume
            currentBGMvolume++;
            // Example: from the value at index 3, the increment gives 4, which equals
            // volumes.Length, so the counter wraps to 0. The loop below then steps past OFF, so
            // this entry never selects OFF.
            if ((int)currentBGMvolume >= volumes.Length)
            {
                currentBGMvolume = 0;
            }
            while (currentBGMvolume == OptionSettings.Volume.OFF) currentBGMvolume++;
            // Applied to the engine and the options together; OnCancel later replaces the options
            // value with storedVolume.
            ScreenManager.theAudioEngine.SetMusicVolume(currentBGMvolume);
            ScreenManager.options.BGMVolume = currentBGMvolume;
            SetMenuEntryText();
        }

        private void UpdateTrackIndex()
        {
            // Track14 acts as the upper bound, so any value at or past it wraps to Unused1.
            if (trackIndex >= AudioEngine.AudioTrack.Track14)
                trackIndex = AudioEngine.AudioTrack.Unused1;
            // Steps forward past every listed track, wrapping the same way, until it lands on a
            // value that is not listed. The constructor and trackEntry_Selected both rely on this
            // to reach a playable track.
            while (trackIndex == AudioEngine.AudioTrack.Track14 || 
                trackIndex == AudioEngine.AudioTrack.Track3 || trackIndex == AudioEngine.AudioTrack.Track12 ||
                trackIndex == AudioEngine.AudioTrack.Track11 || trackIndex == AudioEngine.AudioTrack.Track13 ||
                trackIndex == AudioEngine.AudioTrack.Unused1 || trackIndex == AudioEngine.AudioTrack.Unused2)
            {
                trackIndex++;
                if (trackIndex >= AudioEngine.AudioTrack.Track14)
                    trackIndex = AudioEngine.AudioTrack.Unused1;
            }
        }

        // sets menu entry text to equal the value that is stored in the register currently
        private void SetMenuEntryText()
        {
            currentTrack = GetFriendlyTrackIndexName();
            trackEntry.Text = string.Format("Track: {0}", currentTrack);
            bgmVolumeEntry.Text = string.Format("Volume: {0}", volumes[(int)currentBGMvolume]);
            repeatEntry.Text = string.Format("Repeat: {0}", repeat ? "On" : "Off");
        }

        /// <summary>
        /// Any track not named in the switch gets an empty name, so its label then reads only
        /// "Track: ".
        /// </summary>
        private string GetFriendlyTrackIndexName()
        {
            switch (trackIndex)
            {
                case AudioEngine.AudioTrack.Track1:
                    return "Lost";
                case AudioEngine.AudioTrack.Track4:
                    return "Depths of Space";
                case AudioEngine.AudioTrack.Track5:
                    return "Echoes";
                case AudioEngine.AudioTrack.Track6:
                    return "Hardcore";
                case AudioEngine.AudioTrack.Track7:
                    return "Descent";
                case AudioEngine.AudioTrack.Track8:
                    return "Frantic";
                case AudioEngine.AudioTrack.Track9:
                    return "Mega Death Sphere";
                case AudioEngine.AudioTrack.Track10:
                    return "Mega Death Sphere Redux";
                case AudioEngine.AudioTrack.Track11:
                    return "In the Clear";

                case AudioEngine.AudioTrack.Track13:
                    return "Miss";
            }
            return string.Empty;
        }

        /// <summary>
        /// Loads graphics content for this screen.
        /// </summary>
        public override void LoadContent()
        {
            // Draw reads both icons' sizes every frame, so this must run before the first Draw.
            yButton = ScreenManager.content.Load<Texture2D>("ControllerImages\\xboxControllerButtonY");
            xButton = ScreenManager.content.Load<Texture2D>("ControllerImages\\xboxControllerButtonX");
        }

        internal override void Initialize()
        {
            theLongest = FetchLongest();
            // Saves the player's music volume before overwriting it with this screen's static
            // volume. Any song already playing is stopped so the selected track starts fresh with
            // the current repeat flag.
            storedVolume = ScreenManager.options.BGMVolume;
            ScreenManager.options.BGMVolume = currentBGMvolume;
            ScreenManager.theAudioEngine.StopSong();
            ScreenManager.theAudioEngine.PlaySong(trackIndex, currentBGMvolume, repeat);
            base.Initialize();
        }
        #endregion initialization

        #region update
        /// <summary>
        /// Restores the volume saved in Initialize and stops the jukebox song before the base class
        /// closes the screen.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            ScreenManager.options.BGMVolume = storedVolume;
            ScreenManager.theAudioEngine.StopSong();
            base.OnCancel(playerIndex);
        }

        public override void HandleInput(InputState input)
        {
            PlayerIndex selectingPlayer;
            // Y and X count only for the active player. They are checked before base.HandleInput,
            // so the menu still handles navigation and selection in the same frame.
            if (ScreenManager.Input.IsNewButtonPress(Buttons.Y, ScreenManager.ActivePlayer, out selectingPlayer))
            {
                TogglePlayPause();
            }
            if (ScreenManager.Input.IsNewButtonPress(Buttons.X, ScreenManager.ActivePlayer, out selectingPlayer))
            {
                StopAudio();
            }
            base.HandleInput(input);
        }

        private void StopAudio()
        {
            ScreenManager.theAudioEngine.StopSong();
            // The next Y press then replays the current track from its start instead of resuming
            // it.
            mediaState = ResumeState.PROCESS_STARTOVER;
        }

        private void TogglePlayPause()
        {
            // Each case performs the stored action and stores the next one: pause leads to resume,
            // while resume and start-over both lead to pause.
            switch (mediaState)
            {
                case ResumeState.PROCESS_PAUSE:
                    ScreenManager.theAudioEngine.PauseSong();
                    mediaState = ResumeState.PROCESS_RESUME;
                    break;

                case ResumeState.PROCESS_RESUME:
                    ScreenManager.theAudioEngine.PlayFromPause();
                    mediaState = ResumeState.PROCESS_PAUSE;
                    break;

                case ResumeState.PROCESS_STARTOVER:
                    ScreenManager.theAudioEngine.PlaySong(trackIndex, currentBGMvolume, repeat);
                    mediaState = ResumeState.PROCESS_PAUSE;
                    break;
            }    
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        public override void Draw(GameTime gameTime)
        {
            // Menu entries are drawn first, and the labels below are drawn on top of them in a
            // separate Begin/End pair.
            base.Draw(gameTime);

            string playText = "";
            Color color = Color.Yellow;
            // The label names what the next Y press will do: Pause while playing, Resume while
            // paused, and Play in green after a stop or a track change.
            switch (mediaState)
            {
                case ResumeState.PROCESS_PAUSE:
                    playText = strPause;
                    color = Color.Yellow;
                    break;

                case ResumeState.PROCESS_RESUME:
                    playText = strResume;
                    color = Color.Yellow;
                    break;

                case ResumeState.PROCESS_STARTOVER:
                    playText = strPlay;
                    color = Color.Green;
                    break;
            }

            // The Y icon is centred on a third of the viewport width, with its top at half the
            // viewport height. On a 1280x720 viewport with a 40-pixel icon, that puts it at X 402
            // and Y 360.
            Rectangle yLabel = new Rectangle((int)(ScreenManager.GraphicsDevice.Viewport.Width * .33) - yButton.Width / 2, 
                        (int)(ScreenManager.GraphicsDevice.Viewport.Height * .5), yButton.Width, yButton.Height);
            // The X icon sits 10 pixels below the Y icon and is left-aligned with it.
            Rectangle xLabel = new Rectangle(yLabel.Left, yLabel.Bottom + 10, xButton.Width, xButton.Height);

            ScreenManager.SpriteBatch.Begin();

            ScreenManager.SpriteBatch.Draw(yButton, yLabel, Color.White);
            // An origin at half the measured text height, with a scale of 2.5, centres the text
            // vertically on the icon's middle, 15 pixels to its right.
            ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, playText,
                new Vector2(yLabel.Right + 15, yLabel.Center.Y), color, 0, new Vector2(0,
                ScreenManager.Font.MeasureString(playText).Y / 2),
                2.5f, SpriteEffects.None, 0.0f);

            // Both strings come from the engine every frame, so the readout follows playback
            // without this screen keeping any timing state.
            string playPosition = ScreenManager.theAudioEngine.GetPlayPosition();
            string trackLength = ScreenManager.theAudioEngine.GetTrackLength(trackIndex);
            string timeText = string.Format("{0} / {1}", playPosition, trackLength);

            // The time readout shares the Y icon's row but starts 15 pixels right of the
            // title-safe centre.
            ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, timeText,
                new Vector2(ScreenManager.GraphicsDevice.Viewport.TitleSafeArea.Center.X + 15, yLabel.Center.Y), Color.White, 0, new Vector2(0,
                ScreenManager.Font.MeasureString(timeText).Y / 2),
                2.5f, SpriteEffects.None, 0.0f);

            ScreenManager.SpriteBatch.Draw(xButton, xLabel, Color.White);
            ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, strStop,
                new Vector2(xLabel.Right + 15, xLabel.Center.Y), Color.Red, 0, new Vector2(0,
                ScreenManager.Font.MeasureString(strStop).Y / 2),
                2.5f, SpriteEffects.None, 0.0f);

            // Drawn at scale 1, with its bottom edge resting on the bottom-left of the title-safe
            // area.
            ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, strCopyright,
                new Vector2(ScreenManager.GraphicsDevice.Viewport.TitleSafeArea.Left,
                ScreenManager.GraphicsDevice.Viewport.TitleSafeArea.Bottom - ScreenManager.Font.MeasureString(strCopyright).Y),
                Color.White, 0, Vector2.Zero,
                1, SpriteEffects.None, 0.0f);


            ScreenManager.SpriteBatch.End();
        }
        #endregion update
    }
}
