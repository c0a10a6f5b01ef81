/*
 * Checks the window stack, scene loading and the bootstrap objects that outlive scenes, using host
 * commands and direct calls on WindowController, LoadingController and the asset loaders. The
 * constructor sets the intro key so no dialogue shares the window stack, and Settle gives a new
 * scene time to finish animating before the test ends. Windows open on top of one another and
 * Close pops the top one. ForceOpen closes down to a stacked window of that name or replaces the
 * stack, and Open and Close are dropped while a window animates. Loading stops time during its
 * delays and reports progress, and reloading a scene leaves one Core, AudioManager and
 * LoadingController.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Features.Audio;
using Features.Level;
using Features.Loading;
using Features.Modules;
using Features.UI;
using ZenviRen.Features.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class WindowTests : Harness
    {
        /// <summary>Skips the one-time intro dialogue, which would share the window stack.</summary>
        public WindowTests() => PlayerPrefs.SetString("intro", "intro");

        /// <summary>Whether that window is open (not the Menu's button of the same name).</summary>
        private static bool Shown(string window) => Find(window)?.GetComponent<Window>() != null;

        /// <summary>
        /// Runs frames until the windows and bubble of a new scene are done animating: xunit waits
        /// for the async void methods a test started, and a scene left mid-animation throws in them.
        /// </summary>
        private static void Settle() => Run("wait 3");

        /// <summary>
        /// Counts root objects carrying T, to show that a scene reload left no duplicate bootstrap
        /// object.
        /// </summary>
        private static int Count<T>() where T : Component => Engine.Roots.Count(r => r.GetComponent<T>() != null);

        [Fact]
        public void WindowsStackPopAndReplaceAndIgnoreClicksWhileAnimating()
        {
            // Gallery is clicked while Settings is still animating open, so only Settings stacks
            // on the Menu.
            Run("wait 2", "click Settings", "click Gallery", "wait 1");
            Assert.True(Shown("Menu") && Shown("Settings"));
            Assert.False(Shown("Gallery"));

            // Close pops only the top window.
            Run("click Close", "wait 1");
            Assert.True(Shown("Menu"));
            Assert.False(Shown("Settings"));

            // The Settings key opens it too; the first Cancel closes it, and the second, on the
            // bottom Menu, leaves the Menu open.
            Run("key Settings", "wait 1");
            Assert.True(Shown("Settings"));
            Run("key Cancel", "wait 1", "key Cancel", "wait 1");
            Assert.False(Shown("Settings"));
            Assert.True(Shown("Menu"));

            // Credits replaces the Menu instead of stacking on it.
            Run("click Credits", "wait 1");
            Assert.True(Shown("Credits"));
            Assert.False(Shown("Menu"));
        }

        [Fact]
        public void PlayLoadsGameWithLevelModuleAndOverlayAndASecondLoadResetsTheLevel()
        {
            // _tutor skips the tutorial so Play lands on the GameOverlay.
            PlayerPrefs.SetString("_tutor", "");
            Run("wait 2");
            // A second Add while the first initializes makes no second module.
            Core.World.Add<LevelModule>();
            Core.World.Add<LevelModule>();
            Run("click Play", "wait 6");
            // Debug.Errors gathers logged errors; the doubled Add and the load must log none.
            Assert.Empty(UnityEngine.Debug.Errors);

            Assert.Equal("Game", SceneManager.GetActiveScene().name);
            Assert.Equal(1f, Time.timeScale);
            Assert.True(Shown("GameOverlay"));
            Assert.Equal(Sounds.Game, Core.Get<AudioModule>().Model.CurrentMusic);
            var level = Core.Get<LevelModule>();
            var player = level.Player;

            // The first load's animations finish before another load starts.
            Settle();
            // Loading Game again keeps the same LevelModule but gives it a new player, and four
            // modules means none was added twice.
            LoadingController.Instance.LoadScene(SceneInfo.Game);
            Run("wait 6");
            Assert.Same(level, Core.Get<LevelModule>());
            Assert.NotSame(player, level.Player);
            Assert.Equal(4, Core.World.Modules.Count);
            Assert.True(Shown("GameOverlay"));
            Settle();
        }

        [Fact]
        public void ExitQuitsDisposesModulesAndWritesPrefs()
        {
            // Exit only asks the engine to quit; Shutdown then clears roots and modules and writes
            // the slider value into the prefs file.
            Run("wait 2", "click Settings", "wait 1", "slide Master 0.25", "click Exit");
            Assert.True(Engine.QuitRequested);

            Engine.Shutdown();
            Assert.Empty(Engine.Roots);
            Assert.Empty(Core.World.Modules);
            var prefs = JsonDocument.Parse(File.ReadAllText(PrefsFile)).RootElement;
            Assert.Equal(0.25f, prefs.GetProperty("masterVolume").GetSingle());
            Assert.Equal(0, prefs.GetProperty("Language").GetInt32());
        }

        [Fact]
        public void CreditsScrollThenLoadTheMenuAgainWithOneOfEachBootstrapObject()
        {
            // Two seconds into Credits the list is partway scrolled; by ten seconds Credits has
            // loaded the Menu as a new scene.
            Run("wait 2", "click Credits", "wait 2");
            var scroll = Get<ScrollRect>("Credits").verticalNormalizedPosition;
            Assert.InRange(scroll, 0.01f, 0.99f);
            var scene = SceneManager.GetActiveScene();

            Run("wait 8");
            Assert.NotEqual(scene, SceneManager.GetActiveScene());
            Assert.Equal("Menu", SceneManager.GetActiveScene().name);
            Assert.True(Shown("Menu"));
            Assert.False(Shown("Credits"));
            // The reload must not add a second copy of any bootstrap object.
            Assert.Equal(1, Count<Core>());
            Assert.Equal(1, Count<AudioManager>());
            Assert.Equal(1, Count<LoadingController>());
        }

        [Fact]
        public void LoadingScreenFadesInThenOutAndHides()
        {
            // Samples the loading screen's alpha every frame until it hides, for at most seven
            // seconds of 60 frames.
            Run("wait 2", "click Play");
            var screen = Find("Loading/Screen");
            var group = screen.GetComponent<CanvasGroup>();
            var alphas = new List<float>();
            for (int i = 0; i < 7 * 60 && screen.activeSelf; i++)
            {
                alphas.Add(group.alpha);
                Engine.Step();
            }

            Assert.False(screen.activeSelf);
            // The fade starts below half, reaches exactly 1 on a later frame, and is below half
            // again on the last frame before hiding, with the bar over half filled.
            int top = alphas.IndexOf(1f);
            Assert.True(top > 0 && alphas[0] < 0.5f);
            Assert.True(alphas.Last() < 0.5f);
            Assert.True(screen.transform.Find("Bar").GetComponent<Image>().fillAmount > 0.5f);
            Settle();
        }

        [Fact]
        public void WindowStackPopsTopFirstKeepsBottomAndForceOpenClosesDownToAWindowOrReplaces()
        {
            Run("wait 2");
            var windows = Core.Get<UiModule>().WindowController;
            // Open returns a task that is discarded here, and the test steps the frames itself.
            _ = windows.Open("Settings", false);
            Run("wait 0.5");
            _ = windows.Open("Gallery", false);
            Run("wait 0.5");
            // Each Open stacks on the window below it.
            Assert.True(Shown("Menu") && Shown("Settings") && Shown("Gallery"));

            _ = windows.Close();
            Run("wait 0.5");
            Assert.False(Shown("Gallery"));
            Assert.True(Shown("Settings"));

            _ = windows.Open("Gallery", false);
            Run("wait 0.5");
            // ForceOpen on a window already in the stack closes down to it.
            windows.ForceOpen("Settings");
            Run("wait 0.5");
            Assert.False(Shown("Gallery"));
            Assert.True(Shown("Settings") && Shown("Menu"));

            // The first Close pops Settings; the second leaves the bottom Menu in place.
            _ = windows.Close();
            Run("wait 0.5");
            _ = windows.Close();
            Run("wait 0.5");
            Assert.True(Shown("Menu"));

            // ForceOpen of a window not in the stack replaces the Menu.
            windows.ForceOpen("Credits");
            Run("wait 1");
            Assert.True(Shown("Credits"));
            Assert.False(Shown("Menu"));
        }

        [Fact]
        public void WhileAWindowAnimatesOpenAndCloseAreIgnoredAndForceOpenWaits()
        {
            Run("wait 2");
            var windows = Core.Get<UiModule>().WindowController;
            _ = windows.Open("Settings", false);
            // Busy is set as soon as Open starts animating, so the next Open and Close are
            // dropped, while ForceOpen waits and opens Credits on top once Settings is done.
            Assert.True(windows.Busy);
            _ = windows.Open("Gallery", false);
            _ = windows.Close();
            windows.ForceOpen("Credits", false);
            Run("wait 1");
            Assert.False(windows.Busy);
            Assert.False(Shown("Gallery"));
            Assert.True(Shown("Menu") && Shown("Settings") && Shown("Credits"));

            _ = windows.Close();
            Run("wait 0.5");
            Assert.False(Shown("Credits"));
            Assert.True(Shown("Settings"));

            // A scene that loads while a window opens gets its own window, and only that one.
            PlayerPrefs.SetString("_tutor", "");
            _ = windows.Open("Gallery", false);
            // Play loads Game while Gallery is still opening; only the GameOverlay shows there,
            // and a Close does not pop it.
            Run("click Play", "wait 8");
            Assert.True(Shown("GameOverlay"));
            Assert.False(windows.Busy);
            _ = windows.Close();
            Run("wait 0.5");
            Assert.True(Shown("GameOverlay"));
        }

        [Fact]
        public void LoadersShareOverlappingLoadsOfAKey()
        {
            Run("wait 2");
            // Two requests for one key, made before the first finishes, resolve to the same object
            // for both loaders.
            var windows = new ObjectLoader<Window>();
            var texts = new AssetLoader<TextAsset>();
            const string settings = "Assets/Features/UI/Prefabs/Settings.prefab", intro = "Assets/Features/Loc/Data/intro.csv";
            var windowLoads = new[] { windows.GetAsset(settings), windows.GetAsset(settings) };
            var textLoads = new[] { texts.GetAsset(intro), texts.GetAsset(intro) };
            Run("wait 0.1");
            Assert.Same(windowLoads[0].Result, windowLoads[1].Result);
            Assert.Same(textLoads[0].Result, textLoads[1].Result);
        }

        [Fact]
        public void LoadingFreezesTimeReportsProgressAndActivatesOnlyAfterTheTimeout()
        {
            Run("wait 2");
            var loading = LoadingController.Instance;
            var progress = new List<float>();
            int starts = 0, completes = 0;
            loading.onLoadStart += () => starts++;
            loading.onSceneProgressLoadChanged += progress.Add;
            loading.onComplete += () => completes++;
            float time = Time.time;

            // A second LoadScene during a load is ignored: only one start is counted, and Game is
            // the scene that finally loads.
            loading.LoadScene(SceneInfo.Game);
            loading.LoadScene(SceneInfo.Menu);
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal(1, starts);

            Engine.Run(3.85f); // startDelay 1 + loadingTimeout 3, less a few frames
            Assert.Equal("Menu", SceneManager.GetActiveScene().name);
            // Time.time stays put because timeScale is 0 throughout the delays, and progress only
            // rises, ending at 0.9 before activation.
            Assert.Equal(time, Time.time);
            Assert.Equal(0.9f, progress.Last());
            Assert.Equal(progress.OrderBy(p => p), progress);

            // Game activates just after the timeout, but time stays stopped and onComplete waits
            // for the end delay.
            Engine.Run(0.3f);
            Assert.Equal("Game", SceneManager.GetActiveScene().name);
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal(0, completes);

            Engine.Run(1f); // endDelay
            Assert.Equal(1, completes);
            Assert.Equal(1f, Time.timeScale);
            // Only the frames after time resumes add to Time.time.
            Assert.InRange(Time.time - time, 0.01f, 0.2f);
            Settle();
        }

        [Fact]
        public void ReloadedBootstrapCopiesDestroyThemselvesAndTheFirstOnesGoOn()
        {
            Run("wait 2");
            // Keeps the first bootstrap instances, to compare after a Menu to Game to Menu round
            // trip.
            var core = Find("Core").GetComponent<Core>();
            var world = Core.World;
            var ui = Core.Get<UiModule>();
            var audio = AudioManager.Instance;
            var loading = LoadingController.Instance;

            Run("click Play", "wait 6");
            Settle();
            loading.LoadScene(SceneInfo.Menu);
            Run("wait 6");

            Assert.Equal("Menu", SceneManager.GetActiveScene().name);
            // A destroyed Unity object converts to false, so this shows the first instances
            // survived.
            Assert.True(core && audio && loading);
            Assert.Same(world, Core.World);
            Assert.Same(ui, Core.Get<UiModule>());
            Assert.Same(audio, AudioManager.Instance);
            Assert.Same(loading, LoadingController.Instance);
            Assert.Equal(1, Count<Core>());
            Assert.Equal(1, Count<AudioManager>());
            Assert.Equal(1, Count<LoadingController>());
            Assert.True(Shown("Menu"));
            // The surviving AudioManager is back on the Menu music.
            Assert.Equal("Menu", audio.GetComponent<AudioSource>().clip.name);
            Assert.Empty(UnityEngine.Debug.Errors);
        }
    }
}
