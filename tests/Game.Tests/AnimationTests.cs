/*
 * Exercises the game's animation code end to end: each test advances the game with Harness command
 * strings passed to Run (waits, clicks, drags, pointer moves, hovers) and then reads components
 * found by scene path. Several tests set private fields such as startDelay, loop and loopCount by
 * reflection to build cases the scenes do not provide. Wave turns the cursor ring's points into
 * harmonic amplitudes, so preset tests compare shape rather than raw positions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Animation;
using Cards;
using Data;
using Features.Animation;
using Features.Modules;
using Features.UI;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class AnimationTests : Harness
    {
        /// <summary>Amplitude of the ring's radial wave at one whole frequency (a DFT over its points).</summary>
        private static float Wave(LineRenderer ring, int frequency)
        {
            float re = 0, im = 0;
            int n = ring.positionCount;
            for (int i = 0; i < n; i++)
            {
                var p = ring.GetPosition(i);
                float r = MathF.Sqrt(p.x * p.x + p.y * p.y) - 3f, a = 2 * MathF.PI * i / n * frequency;
                re += r * MathF.Cos(a);
                im += r * MathF.Sin(a);
            }
            return 2f / n * MathF.Sqrt(re * re + im * im);
        }

        /// <summary>
        /// Unity returns these Euler angles wrapped into 0..360, which is why a negative pitch
        /// reads as a value near 360.
        /// </summary>
        private static Vector3 Euler() => Find("Main Camera").transform.localRotation.eulerAngles;

        [Fact]
        public void ShakenCardReturnsToItsSavedStateAndWindowsFadeIn()
        {
            // Past the intro and the tutorial, as after a first run.
            PlayerPrefs.SetString("intro", "");
            PlayerPrefs.SetString("_tutor", "");
            // The wait has to cover the overlay's fade-in, since the next line expects its
            // CanvasGroup to be fully opaque.
            Run("wait 1", "click Play", "wait 8");
            Assert.Equal(1f, Get<CanvasGroup>("GameOverlay").alpha);
            var card = Find("GameOverlay/Hand/Card2");
            var shake = card.GetComponent<ShakeImageAnimation>();
            // Fire and moon share no symbol or alt, so the two cards cannot merge, and dropping
            // Card1 on Card2 shakes Card2 instead.
            Get<CardSlotView>("GameOverlay/Hand/Card1").Init(new CardData("fire", "", ""));
            card.GetComponent<CardSlotView>().Init(new CardData("moon", "", "star"));

            Run("drag Card1 Card2", "wait 0.1");
            Assert.True(shake.IsPlaying);
            // Mid-shake, the card is pushed away from its saved local position of zero.
            Assert.NotEqual(Vector3.zero, card.transform.localPosition);

            // After 1.6 s in all, the shake has finished and restored the saved scale of one and
            // the zero position.
            Run("wait 1.5");
            Assert.True(shake.IsCompleted);
            Assert.Equal(Vector3.one, card.transform.localScale);
            Assert.Equal(Vector3.zero, card.transform.localPosition);
        }

        [Fact]
        public void CursorRingIsRedrawnEachFrameAndPlayPresetChangesIt()
        {
            Run("wait 1");
            var ring = Get<LineRenderer>("Cursor");
            // Single throws unless exactly one line of the show report describes the 100-point
            // ring, so a change in the report's format fails here loudly.
            string Shown() => Run("show").Split('\n').Single(l => l.StartsWith("Cursor: ring 100 points"));
            var before = Shown();
            Run("wait 0.1");
            // A tenth of a second later, the same line must read differently, which shows the
            // ring's points are recomputed as frames pass.
            Assert.NotEqual(before, Shown());

            Get<CursorWaveAnimator>("Cursor").PlayPreset(WavePreset.Star);
            Run("wait 1.5");
            // After 1.5 s, the blend to Star has finished: its width of 0.2 and its yellow start
            // colour are in place.
            Assert.Equal(0.2f, ring.startWidth, 3);
            Assert.Equal(new Color(1, 1, 0, 1), ring.startColor);
        }

        [Fact]
        public void PointerTiltsCameraUpAndRightUpToMaxAngle()
        {
            Run("wait 1", "key Point 1920 1080", "wait 3");
            // The top-right corner gives full tilt: x reads 345, that is 15 degrees up, and y
            // reads 15, so each axis stops at 15 degrees.
            Assert.Equal(345f, Euler().x, 1);
            Assert.Equal(15f, Euler().y, 1);
        }

        [Fact]
        public void HoverPlaySetsTheSelectCursorAndLeavingRestoresTheSystemOne()
        {
            Run("wait 2", "hover Play");
            Assert.NotNull(Cursor.Current);
            // Hovering Play installs the UI module's own select cursor, checked as the same
            // instance.
            Assert.Same(Core.World.Get<UiModule>().SelectCursor, Cursor.Current);

            Run("hover Title");
            // Moving onto the title clears the custom cursor; null here stands for the system
            // cursor.
            Assert.Null(Cursor.Current);
        }

        [Fact]
        public void TiltIsZeroInsideTheDeadZoneAndRescaledFromItsEdge()
        {
            // 0.1 of the half screen off centre on both axes: inside the 0.15 dead zone.
            Run("wait 1", "key Point 1056 594", "wait 2");
            // With the centre at 960, 540, the point is 96 of 960 and 54 of 540 away from it. Both
            // make 0.1, below the 0.15 dead zone, so the rotation stays exactly identity.
            Assert.Equal(Quaternion.identity, Find("Main Camera").transform.localRotation);

            // 0.575 right of centre is 0.5 once rescaled from the edge: half of maxAngle.
            Run("key Point 1512 540", "wait 3");
            // 552 of 960 is 0.575 off centre. Then (0.575 − 0.15) / (1 − 0.15) = 0.5, and 0.5 × 15
            // gives 7.5 degrees of yaw. Row 540 is the centre, so there is no pitch.
            Assert.Equal(7.5f, Euler().y, 1);
            Assert.Equal(0f, Euler().x, 1);
        }

        [Fact]
        public void PlayPresetBlendsToTheTargetShapeColourAndWidthAndIgnoresUnknownOrCurrentOnes()
        {
            Run("wait 1");
            var ring = Get<LineRenderer>("Cursor");
            var cursor = Get<CursorWaveAnimator>("Cursor");

            // Cursor is the current preset and Ripple has no entry: the default harmonics 3, 7, 12 stay.
            cursor.PlayPreset(WavePreset.Cursor);
            cursor.PlayPreset(WavePreset.Ripple);
            Run("wait 1.5");
            // Frequency 12 still reads 0.4 and the width stays 0.1, so neither PlayPreset call
            // started a blend.
            Assert.Equal(0.4f, Wave(ring, 12), 2);
            Assert.Equal(0.1f, ring.startWidth, 3);

            cursor.PlayPreset(WavePreset.Star);
            Run("wait 0.5");
            // Half a second into the blend, the width lies between the old 0.1 and Star's 0.2, so
            // it is interpolated rather than switched.
            Assert.InRange(ring.startWidth, 0.12f, 0.18f);

            Run("wait 1");
            // Once the blend ends, only Star's harmonics 5, 10 and 15 remain, at 1, 0.5 and 0.2,
            // and the default 3, 7 and 12 have faded to zero.
            foreach (var (frequency, amplitude) in new[] { (5, 1f), (10, 0.5f), (15, 0.2f), (3, 0f), (7, 0f), (12, 0f) })
                Assert.Equal(amplitude, Wave(ring, frequency), 2);
            Assert.Equal(new Color(1, 0.5f, 0, 1), ring.endColor);
            Assert.Equal(0.2f, ring.endWidth, 3);
        }

        [Fact]
        public void SecondPlayIsIgnoredStopResetsAndCompleteFiresCompleted()
        {
            Run("wait 2");
            var animator = Get<BaseAnimator>("Menu");
            // Single also asserts that the Start entry holds exactly one animation, the menu's
            // fade.
            var fade = animator.GetAnimations("Start").Single();
            var group = Get<CanvasGroup>("Menu");
            int started = 0, completed = 0;
            fade.Started += () => started++;
            fade.Completed += () => completed++;

            animator.Play("Start");
            Run("wait 0.1");
            float alpha = group.alpha;
            // After 0.1 s the fade is partway through, so a restart would show up as a jump in
            // alpha.
            Assert.InRange(alpha, 0.3f, 0.99f);
            animator.Play("Start");
            Assert.Equal(alpha, group.alpha);
            Assert.Equal(1, started);

            animator.Stop("Start");
            Assert.False(fade.IsPlaying);
            // Stop both halts the fade and puts the group back at its starting alpha of 0.
            Assert.Equal(0f, group.alpha);

            animator.Play("Start");
            animator.Complete("Start");
            // Play raised Started a second time, and Complete jumped to the end, raising Completed
            // once.
            Assert.Equal((2, 1), (started, completed));
            Assert.True(fade.IsCompleted && !fade.IsPlaying);
            Assert.Equal(1f, group.alpha);

            // A fade to zero lets clicks through once it ends.
            animator.Play("End");
            Run("wait 0.5");
            Assert.False(group.blocksRaycasts);

            // A Stop during the start delay cancels the run.
            typeof(AbstractAnimation).GetField("startDelay", BindingFlags.Instance | BindingFlags.NonPublic)!.SetValue(fade, 0.5f);
            animator.Play("Start");
            animator.Stop("Start");
            Run("wait 1");
            Assert.False(fade.IsPlaying);
            Assert.Equal(0f, group.alpha);
            // A Play after that Stop, still within the first delay, makes one run, not two.
            animator.Play("Start");
            animator.Stop("Start");
            animator.Play("Start");
            Run("wait 1");
            // Started counts 3. The plain Play and the Play before Complete give two, the
            // cancelled delayed run gives none, and Play, Stop, Play gives exactly one.
            Assert.Equal(3, started);

            // The intro's Bg and Spr share the name FadeIn; the second never played, yet stops.
            Get<BaseAnimator>("Dialogue").StopAll();
        }

        [Fact]
        public void LoopingScaleNeverCompletes()
        {
            Run("wait 2", "click Gallery", "wait 1");
            // Index 0 takes the first animation registered under Idle on the gallery's first page.
            var idle = Get<BaseAnimator>("Pages/P1").GetAnimations("Idle")[0];
            int completed = 0;
            idle.Completed += () => completed++;
            var scales = new List<float>();
            // Twenty samples 0.05 s apart cover one second of the loop.
            for (int i = 0; i < 20; i++)
            {
                Run("wait 0.05");
                scales.Add(Find("Pages/P1").transform.localScale.x);
            }
            Assert.True(idle.IsPlaying);
            Assert.Equal(0, completed);
            Assert.InRange(scales.Min(), 0.99f, 1.01f);
            // The scale swings between about 1 and 1.05, and Completed never fires while it
            // repeats.
            Assert.InRange(scales.Max(), 1.04f, 1.051f);
        }

        [Fact]
        public void SpriteSequencePlaysFramesInOrderForItsLoopCountThenCompletes()
        {
            Run("wait 1");
            var go = new GameObject("Frames");
            var image = go.AddComponent<Image>();
            var frames = Enumerable.Range(0, 3)
                .Select(i => Addressables.LoadAssetNow<Sprite>($"Assets/Features/UI/Sprites/reset_{i}.png")).ToList();
            var sequence = go.AddComponent<SpriteSequenceAnimation>();
            sequence.SetSprites(frames);
            // At 10 frames a second, each sprite shows for 0.1 s.
            sequence.SetFrameRate(10);
            // loop and loopCount are private, so reflection makes the sequence run through its
            // frames twice.
            foreach (var (field, value) in new (string, object)[] { ("loop", true), ("loopCount", 2) })
                typeof(SpriteSequenceAnimation).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic)!.SetValue(sequence, value);
            int completed = 0;
            sequence.Completed += () => completed++;

            sequence.Play();
            var shown = new List<Sprite>();
            for (int i = 0; i < 6; i++)
            {
                // The first sample at 0.05 s lands mid-frame, and each later 0.1 s step lands
                // mid-frame again. The six samples therefore read frames 0, 1, 2, 0, 1, 2 without
                // hitting a frame boundary.
                Run(i == 0 ? "wait 0.05" : "wait 0.1");
                shown.Add(image.sprite);
            }
            Assert.Equal(frames.Concat(frames), shown);
            Assert.True(sequence.IsPlaying);

            // At 0.65 s the second pass has ended: Completed fires once and the sequence stops.
            Run("wait 0.1");
            Assert.Equal(1, completed);
            Assert.False(sequence.IsPlaying);
        }
    }
}
