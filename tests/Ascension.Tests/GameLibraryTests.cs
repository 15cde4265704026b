/*
 * Exercises the GameLibrary services on the shared BareGame fixture: registration as services,
 * reticle speed steps, rumble timing, the camera's projection, and music playback through
 * MediaPlayer. Each of AudioEngine, OptionSettings and RumbleHandler registers itself when it is
 * constructed, so the constructor removes all three first and every test can build its own on the
 * shared game.
 */
using System;
using GameLibrary.Audio;
using GameLibrary.Camera;
using GameLibrary.Options;
using GameLibrary.Rumble;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace Ascension.Tests
{
    public class GameLibraryTests : IClassFixture<BareGame>
    {
        readonly Game game;

        public GameLibraryTests(BareGame bare)
        {
            game = bare.Game;
            game.Services.RemoveService(typeof(IAudioEngine));
            game.Services.RemoveService(typeof(IOptionSettings));
            game.Services.RemoveService(typeof(IRumbleHandler));
        }

        /// <summary>
        /// Only the elapsed time is set; total game time stays zero.
        /// </summary>
        static GameTime Elapsed(double ms)
        {
            return new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(ms));
        }

        [Fact]
        public void Services_register_themselves_under_their_interfaces()
        {
            var audio = new AudioEngine(game);
            var options = new OptionSettings(game);
            var rumble = new RumbleHandler(game);
            Assert.Same(audio, game.Services.GetService(typeof(IAudioEngine)));
            Assert.Same(options, game.Services.GetService(typeof(IOptionSettings)));
            Assert.Same(rumble, game.Services.GetService(typeof(IRumbleHandler)));
        }

        [Fact]
        public void Reticle_speed_grows_with_the_selected_step()
        {
            var options = new OptionSettings(game);
            float previous = 0;
            // Steps through the enum from SLOW to VERY_FAST with ++, so every step in between must
            // be strictly faster than the one before, and STANDARD must give exactly 1.
            for (var speed = OptionSettings.reticleSpeed.SLOW; speed <= OptionSettings.reticleSpeed.VERY_FAST; speed++)
            {
                options.SelectedReticleSpeed = speed;
                Assert.True(options.GetReticleSpeed() > previous);
                previous = options.GetReticleSpeed();
            }
            options.SelectedReticleSpeed = OptionSettings.reticleSpeed.STANDARD;
            Assert.Equal(1f, options.GetReticleSpeed());
        }

        [Fact]
        public void Rumble_runs_for_its_time_then_stops()
        {
            var rumble = new RumbleHandler(game);
            // With a 100 ms request the rumble is still on after 60 ms and off after 120 ms.
            rumble.RequestRumble(RumbleHandler.RumbleIntensity.HIGH, 100);
            rumble.Update(Elapsed(60));
            Assert.True(rumble.IsRumbling);
            rumble.Update(Elapsed(60));
            Assert.False(rumble.IsRumbling);

            rumble.RequestRumble(RumbleHandler.RumbleIntensity.Mild, 1000);
            // A 10 ms light request made after a 1000 ms mild one does not cut the rumble short:
            // it is still on at 500 ms. DeactivateRumble then stops it at once.
            rumble.RequestRumble(RumbleHandler.RumbleIntensity.LIGHT, 10);
            rumble.Update(Elapsed(500));
            Assert.True(rumble.IsRumbling);
            rumble.DeactivateRumble();
            Assert.False(rumble.IsRumbling);
        }

        [Fact]
        public void Camera_maps_one_world_unit_to_one_pixel_with_the_origin_centred()
        {
            Viewport viewport = game.GraphicsDevice.Viewport;
            var camera = new Camera(game.GraphicsDevice, Camera.CalculateCameraPosition(viewport));
            // With an identity world, the point (100, 50) must land 100 pixels right of and 50
            // above the viewport centre, since screen y grows downward; on a 1280x720 viewport
            // that is (740, 310).
            Vector3 pixel = viewport.Project(new Vector3(100, 50, 0), camera.Projection, camera.View, Matrix.Identity);
            Assert.Equal(viewport.Width / 2 + 100, pixel.X, 1);
            Assert.Equal(viewport.Height / 2 - 50, pixel.Y, 1);
        }

        [Fact]
        public void Songs_play_pause_resume_and_stop_at_the_option_volume()
        {
            var audio = new AudioEngine(game);
            Song song = game.Content.Load<Song>("Music\\menu");
            audio.AddSong(AudioEngine.AudioTrack.MainMenu, song);
            // Lengths read as minutes:seconds with two-digit seconds, and a track with no song
            // added reads 0:00.
            Assert.Equal(string.Format("{0}:{1:00}", (int)song.Duration.TotalMinutes, song.Duration.Seconds),
                audio.GetTrackLength(AudioEngine.AudioTrack.MainMenu));
            Assert.Equal("0:00", audio.GetTrackLength(AudioEngine.AudioTrack.Track5));

            audio.PlaySong(AudioEngine.AudioTrack.MainMenu, OptionSettings.Volume.LOW, true);
            Assert.True(audio.IsPlayingMusic);
            Assert.True(MediaPlayer.IsRepeating);
            Assert.Equal(MediaState.Playing, MediaPlayer.State);
            // LOW plays at a third of full volume and OFF at zero.
            Assert.Equal(1 / 3f, MediaPlayer.Volume, 3);
            audio.SetMusicVolume(OptionSettings.Volume.OFF);
            Assert.Equal(0f, MediaPlayer.Volume);

            audio.PauseSong();
            Assert.Equal(MediaState.Paused, MediaPlayer.State);
            audio.PlayFromPause();
            Assert.Equal(MediaState.Playing, MediaPlayer.State);

            audio.SetMusicVolume(OptionSettings.Volume.HIGH);
            // Re-applying HIGH partway through a fade must leave the volume below full but at
            // least half, with the song still counted as playing.
            audio.FadeSongOut();
            System.Threading.Thread.Sleep(300);
            audio.SetMusicVolume(OptionSettings.Volume.HIGH);
            Assert.InRange(MediaPlayer.Volume, 0.5f, 0.99f);
            Assert.True(audio.IsPlayingMusic);

            audio.StopSong();
            Assert.False(audio.IsPlayingMusic);
            Assert.Equal(MediaState.Stopped, MediaPlayer.State);
            // Asking for a track with no song added leaves no music playing.
            audio.PlaySong(AudioEngine.AudioTrack.Track5, OptionSettings.Volume.HIGH, false);
            Assert.False(audio.IsPlayingMusic);
        }
    }
}
