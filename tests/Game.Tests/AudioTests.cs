/*
 * Checks the game's sound handling through the AudioModule's SoundModel and the AudioSources and
 * mixer under the Audio object. It covers music per scene and crossfades, one-shot effects, pooled
 * fading loops, and volume sliders with their saved values. Tests drive the game with Harness
 * commands passed to Run, or with Engine.Step for single frames, then read clip names, volumes and
 * mixer parameters. In the volume test, Restart stands between two runs, so the saved settings
 * must survive it.
 */
using System.Collections.Generic;
using System.Linq;
using Features.Audio;
using Features.Level;
using Features.Modules;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class AudioTests : Harness
    {
        private static SoundModel Model => Core.Get<AudioModule>().Model;
        private static AudioSource Bgm => Get<AudioSource>("Audio");
        private static AudioMixer Mixer => Get<AudioManager>("Audio").Mixer;

        /// <summary>
        /// GetFloat returns false when the mixer has no exposed parameter by that name, and NaN
        /// then makes any equality check fail.
        /// </summary>
        private static float Db(string name) => Mixer.GetFloat(name, out var value) ? value : float.NaN;

        [Fact]
        public void CreditsSwitchesToGameMusicAndMenuComesBackAfterIt()
        {
            Run("wait 2", "click Credits", "wait 3");
            // Credits uses the Game track, which is near full volume after 3 s.
            Assert.Equal(Sounds.Game, Model.CurrentMusic);
            Assert.Equal("Game", Bgm.clip.name);
            Assert.True(Bgm.isPlaying && Bgm.volume > 0.9f);

            // Ten more seconds let the credits close, and the menu's track then returns at full
            // volume.
            Run("wait 10");
            Assert.Null(Find("UI/Credits"));
            Assert.Equal(Sounds.Menu, Model.CurrentMusic);
            Assert.Equal("Menu", Bgm.clip.name);
            Assert.True(Bgm.isPlaying && Bgm.volume > 0.9f);
        }

        [Fact]
        public void ClicksPlayOneShotsExplosionAfterItsDelayAndSceneLoadStopsFadedSounds()
        {
            // An empty _tutor key, as after a first run, lets Play lead straight into the game.
            PlayerPrefs.SetString("_tutor", "");
            var sfx = Get<AudioSource>("Audio/Sfx");
            var faded = Get<AudioSource>("Audio/Faded");
            Run("wait 2");
            Model.PlayFadedSound(Sounds.Cloud);
            Run("wait 1");
            Assert.True(faded.isPlaying && faded.volume > 0.9f);

            Run("click Play");
            Assert.Equal("Click", sfx.OneShots.Last().name);
            Run("wait 6");
            // Six seconds after Play, the scene load has stopped the faded sound and cleared its
            // clip.
            Assert.False(faded.isPlaying);
            Assert.Null(faded.clip);

            // Counting first makes the next check look at the one-shot added by this click, not an
            // older Click.
            int count = sfx.OneShots.Count;
            Run("click Ball", "wait 0.1");
            Assert.Equal("Click", sfx.OneShots[count].name);

            // Hp 3 minus 3 is a loss. Gameover shows within 1.1 s, but the Explosion one-shot
            // comes between 1.1 and 1.7 s after the loss, and only once.
            Core.Get<LevelModule>().Player.ChangeHp(-3);
            Run("wait 1.1");
            Assert.NotNull(Find("Gameover"));
            Assert.DoesNotContain(sfx.OneShots, c => c.name == "Explosion");
            Run("wait 0.6");
            Assert.Single(sfx.OneShots, c => c.name == "Explosion");
        }

        [Fact]
        public void SlidersSetVolumesThatAreSavedOnQuitAndLoadedAtTheNextStart()
        {
            Run("wait 2", "click Settings", "wait 1", "slide Master 0.25", "slide Music 0.8", "slide Sfx 0.1");
            Assert.Equal((0.25f, 0.8f, 0.1f), (Model.MasterVolume, Model.BgmVolume, Model.SfxVolume));

            Restart();
            Run("wait 2", "click Settings", "wait 1");
            Assert.Equal((0.25f, 0.8f, 0.1f), (Model.MasterVolume, Model.BgmVolume, Model.SfxVolume));
            Assert.Equal(0.25f, Get<Slider>("Volume/Master").value);
            Assert.Equal(0.8f, Get<Slider>("Volume/Music").value);
            Assert.Equal(0.1f, Get<Slider>("Volume/Sfx").value);
            // 20·log10(0.1) = −20 dB, so the loaded sfx value reached the mixer, not just the
            // slider.
            Assert.Equal(-20f, Db("sfxVolume"), 3);
        }

        [Fact]
        public void MixerGetsTwentyLog10DecibelsWithMinus80AtZero()
        {
            Run("wait 2");
            // The default master of 0.5 gives 20·log10(0.5) ≈ −6.0206 dB, and 0.25 halves that
            // again, giving −12.0412.
            Assert.Equal(-6.0206f, Db("masterVolume"), 3);
            Run("click Settings", "wait 1", "slide Master 0.25", "slide Music 0", "slide Sfx 1");
            Assert.Equal(-12.0412f, Db("masterVolume"), 3);
            // Zero has no logarithm, so a slider at 0 maps to −80 dB, while 1 maps to 0 dB.
            Assert.Equal(-80f, Db("bgmVolume"));
            Assert.Equal(0f, Db("sfxVolume"));
        }

        [Fact]
        public void CrossfadeLowersOldTrackToZeroThenSwitchesAndRaisesNewOneWhileTimeIsFrozen()
        {
            Run("wait 2", "click Play");
            var frames = new List<(string clip, float volume, float timeScale)>();
            // Each Engine.Step advances one frame, and 420 frames are recorded with their clip,
            // volume and time scale.
            for (int i = 0; i < 7 * 60; i++)
            {
                Engine.Step();
                frames.Add((Bgm.clip.name, Bgm.volume, Time.timeScale));
            }

            // FindIndex gives −1 if Game never starts and 0 if it was already on, so change > 0
            // requires both a menu phase and a switch.
            int change = frames.FindIndex(f => f.clip == "Game");
            Assert.True(change > 0);
            var before = frames.Take(change).ToList();
            var after = frames.Skip(change).ToList();
            Assert.All(before, f => Assert.Equal("Menu", f.clip));
            Assert.All(after, f => Assert.Equal("Game", f.clip));
            // Across adjacent frames, the menu track only falls and the game track only rises, and
            // both are near silent at the switch.
            Assert.True(before.Zip(before.Skip(1)).All(p => p.Second.volume <= p.First.volume));
            Assert.True(after.Zip(after.Skip(1)).All(p => p.Second.volume >= p.First.volume));
            Assert.True(before.Last().volume < 0.05f && after[0].volume < 0.05f);
            Assert.True(after.Last().volume > 0.95f);
            // At least one drop happens on a frame where timeScale is 0, so the fade keeps going
            // while time is frozen.
            Assert.Contains(before.Zip(before.Skip(1)), p => p.Second.timeScale == 0 && p.Second.volume < p.First.volume);
        }

        [Fact]
        public void NewFadedSoundFadesOthersOutReplayedOneComesBackAndSourcesReturnToThePool()
        {
            Run("wait 2");
            // This is a method group, not an array, so each call re-reads the components and sees
            // sources the pool adds later.
            var sources = Find("Audio/Faded").GetComponents<AudioSource>;
            Model.PlayFadedSound(Sounds.Cloud);
            Run("wait 1");
            var first = sources()[0];
            Assert.Equal("Cloud", first.clip.name);
            Assert.True(first.isPlaying && first.volume > 0.95f);

            Model.PlayFadedSound(Sounds.Voice);
            Run("wait 0.8");
            // Voice needs a second source, and Cloud, now displaced by the newer sound, is only
            // partway faded after 0.8 s.
            Assert.Equal(2, sources().Length);
            var second = sources()[1];
            Assert.True(second.loop && second.isPlaying && second.volume > 0.95f);
            Assert.Equal("Voice", second.clip.name);
            Assert.InRange(first.volume, 0.1f, 0.9f);

            Model.PlayFadedSound(Sounds.Cloud);
            Run("wait 1.5");
            Assert.Equal("Cloud", first.clip.name);
            Assert.True(first.isPlaying && first.volume > 0.95f);
            // Replaying Cloud fades Voice out, and its source is stopped with the clip cleared,
            // ready for reuse.
            Assert.False(second.isPlaying);
            Assert.Null(second.clip);

            Model.PlayFadedSound(Sounds.Match);
            Run("wait 0.6");
            // Match reuses the freed second source instead of adding a third.
            Assert.Equal(2, sources().Length);
            Assert.Equal("Match", second.clip.name);

            Model.StopFadedSound(Sounds.Match);
            Run("wait 0.7");
            Model.PlayFadedSound(Sounds.Match);
            Run("wait 1.5");
            Assert.True(second.isPlaying && second.volume > 0.95f);
            // Match comes back after being stopped, and Cloud has faded out because a newer sound
            // played.
            Assert.Null(first.clip);

            // Stopping them all (as a scene load does) and replaying one within its delay keeps it.
            Model.StopFadedSound();
            Run("wait 0.2");
            Model.PlayFadedSound(Sounds.Match);
            Run("wait 2");
            Assert.True(second.isPlaying && second.volume > 0.95f);
        }

        [Fact]
        public void StopMusicBlocksSceneMusicUntilResumePlaysTheLastRequestedTrack()
        {
            PlayerPrefs.SetString("_tutor", "");
            Run("wait 2");
            Model.StopMusic();
            Run("wait 1.2");
            Assert.False(Bgm.isPlaying);

            Run("click Play", "wait 6");
            Assert.Equal(Sounds.Game, Model.CurrentMusic);
            // The Game scene's track becomes CurrentMusic, but nothing plays while music is
            // stopped.
            Assert.False(Bgm.isPlaying);

            Run("click Pause", "wait 1", "click Resume", "wait 1.1");
            // Resume starts the last requested track, Game, and 1.1 s brings it near full volume.
            Assert.Equal("Game", Bgm.clip.name);
            Assert.True(Bgm.isPlaying && Bgm.volume > 0.95f);
        }
    }
}
