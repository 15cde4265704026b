using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;
using GameLibrary.Options;

namespace GameLibrary.Audio
{
    /// <summary>
    /// Service key under which the audio engine is registered.
    /// </summary>
    public interface IAudioEngine
    {
    }

    /// <summary>
    /// Keeps the game's songs by AudioTrack and its sound effects by SFX. Songs play one at a
    /// time through MediaPlayer, effects through SoundEffect; volumes come from the option
    /// steps, OFF being silent. The constructor registers the instance as the IAudioEngine
    /// service.
    /// </summary>
    public class AudioEngine : IAudioEngine
    {
        public enum SFX
        {
            Menu,
            Menu_Confirm,
            BASIC_ATTACK,
            HYPER_CHARGE,
            HYPER_FIRE,
            EnemyExplosion,
            DestructionPod_Thrown,
            DestructionPod_Detonate,
            DestructionPod_Fizzle,
            DestructionPod_Damage,
            SPECIAL_REGEN,
            CHARGE,
            DETONATION
        }

        /// <summary>
        /// The jukebox tracks lie from Unused1 up to Track14, which the audio screen's loop
        /// relies on; the game's own tracks follow.
        /// </summary>
        public enum AudioTrack
        {
            Unused1,
            Track1,
            Track3,
            Track4,
            Track5,
            Track6,
            Track7,
            Track8,
            Track9,
            Track10,
            Track11,
            Track12,
            Track13,
            Unused2,
            Track14,
            MainMenu,
            LEVEL01,
            LEVEL02,
            LEVEL03,
            LEVEL04,
            DEFEAT,
            LEVELEND,
            VICTORY,
            ENDLESS
        }

        const double FADE_OUT_MS = 3000;

        Dictionary<AudioTrack, Song> songs = new Dictionary<AudioTrack, Song>();
        Dictionary<SFX, SoundEffect> effects = new Dictionary<SFX, SoundEffect>();
        OptionSettings.Volume musicVolume = OptionSettings.Volume.MEDIUM;
        Stopwatch fade = new Stopwatch();

        public AudioEngine(Game game)
        {
            game.Services.AddService(typeof(IAudioEngine), this);
        }

        /// <summary>
        /// Set when a song is started and cleared when it is stopped; the game clears it itself
        /// to have the next song chosen.
        /// </summary>
        public bool IsPlayingMusic { get; set; }

        public AudioTrack CurrentTrack { get; private set; }

        static float Gain(OptionSettings.Volume volume)
        {
            return (int)volume / 3f;
        }

        public void LoadAudio(ContentManager content)
        {
            songs[AudioTrack.DEFEAT] = content.Load<Song>("Music\\defeat");
            songs[AudioTrack.LEVELEND] = content.Load<Song>("Music\\levelend");
            songs[AudioTrack.VICTORY] = content.Load<Song>("Music\\victory");
            songs[AudioTrack.Track1] = content.Load<Song>("Music\\track1");
            for (AudioTrack track = AudioTrack.Track4; track <= AudioTrack.Track10; track++)
                songs[track] = content.Load<Song>("Music\\track" + (track - AudioTrack.Track4 + 4));
        }

        public void LoadSFX(ContentManager content)
        {
            effects[SFX.Menu_Confirm] = content.Load<SoundEffect>("Sounds\\menu_confirm");
            effects[SFX.BASIC_ATTACK] = content.Load<SoundEffect>("Sounds\\basic_attack");
            effects[SFX.HYPER_CHARGE] = content.Load<SoundEffect>("Sounds\\hyper_charge");
            effects[SFX.HYPER_FIRE] = content.Load<SoundEffect>("Sounds\\hyper_fire");
            effects[SFX.EnemyExplosion] = content.Load<SoundEffect>("Sounds\\enemy_explosion");
            effects[SFX.DestructionPod_Thrown] = content.Load<SoundEffect>("Sounds\\destruction_pod_thrown");
            effects[SFX.DestructionPod_Detonate] = content.Load<SoundEffect>("Sounds\\destruction_pod_detonate");
            effects[SFX.DestructionPod_Fizzle] = content.Load<SoundEffect>("Sounds\\destruction_pod_fizzle");
            effects[SFX.DestructionPod_Damage] = content.Load<SoundEffect>("Sounds\\destruction_pod_damage");
            effects[SFX.SPECIAL_REGEN] = content.Load<SoundEffect>("Sounds\\special_regen");
            effects[SFX.CHARGE] = content.Load<SoundEffect>("Sounds\\charge");
            effects[SFX.DETONATION] = content.Load<SoundEffect>("Sounds\\detonation");
        }

        /// <summary>
        /// Keeps the level songs, in level order, as LEVEL01 onwards.
        /// </summary>
        public void LoadBackgroundMusic(List<Song> levelSongs)
        {
            for (int i = 0; i < levelSongs.Count; i++)
                songs[AudioTrack.LEVEL01 + i] = levelSongs[i];
        }

        public static AudioTrack GetProperTrack(int level)
        {
            return AudioTrack.LEVEL01 + level;
        }

        public void AddSong(AudioTrack track, Song song)
        {
            songs[track] = song;
        }

        public void ReplaceSong(AudioTrack track, Song song)
        {
            songs[track] = song;
        }

        public void AddSfx(SFX sfx, SoundEffect effect)
        {
            effects[sfx] = effect;
        }

        public void PlaySFX(SFX sfx, OptionSettings.Volume volume)
        {
            SoundEffect effect;
            if (volume != OptionSettings.Volume.OFF && effects.TryGetValue(sfx, out effect))
                effect.Play(Gain(volume), 0, 0);
        }

        public void PlaySong(AudioTrack track)
        {
            PlaySong(track, musicVolume, true);
        }

        public void PlaySong(AudioTrack track, OptionSettings.Volume volume, bool repeat)
        {
            Song song;
            if (!songs.TryGetValue(track, out song)) return;
            fade.Reset();
            MediaPlayer.IsRepeating = repeat;
            SetMusicVolume(volume);
            MediaPlayer.Play(song);
            CurrentTrack = track;
            IsPlayingMusic = true;
        }

        public void StopSong()
        {
            fade.Reset();
            MediaPlayer.Stop();
            IsPlayingMusic = false;
        }

        public void PauseSong()
        {
            MediaPlayer.Pause();
        }

        public void PlayFromPause()
        {
            MediaPlayer.Resume();
        }

        public void RepeatSong(bool repeat)
        {
            MediaPlayer.IsRepeating = repeat;
        }

        /// <summary>
        /// Lowers the playing song to silence over FADE_OUT_MS, then stops it. The music still
        /// counts as playing, so no other song is started meanwhile.
        /// </summary>
        public void FadeSongOut()
        {
            if (!fade.IsRunning) fade.Restart();
            IsPlayingMusic = true;
            SetMusicVolume(musicVolume);
        }

        /// <summary>
        /// Sets the music volume step; a running fade-out scales it down and stops the song when
        /// it ends.
        /// </summary>
        public void SetMusicVolume(OptionSettings.Volume volume)
        {
            musicVolume = volume;
            float fadeLeft = 1f;
            if (fade.IsRunning)
            {
                fadeLeft = (float)Math.Max(0, 1 - fade.Elapsed.TotalMilliseconds / FADE_OUT_MS);
                if (fadeLeft == 0 && MediaPlayer.State != MediaState.Stopped) MediaPlayer.Stop();
            }
            MediaPlayer.Volume = Gain(volume) * fadeLeft;
        }

        public string GetPlayPosition()
        {
            return Display(MediaPlayer.PlayPosition);
        }

        public string GetTrackLength(AudioTrack track)
        {
            Song song;
            return Display(songs.TryGetValue(track, out song) ? song.Duration : TimeSpan.Zero);
        }

        static string Display(TimeSpan time)
        {
            return string.Format("{0}:{1:00}", (int)time.TotalMinutes, time.Seconds);
        }
    }
}
