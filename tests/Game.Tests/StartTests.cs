/*
 * Checks a fresh boot: after two seconds the UI, audio and localization modules are registered,
 * Play is interactable, the menu music plays above half volume and the cursor line has 100 points.
 */
using Features.Audio;
using Features.Localization;
using Features.Modules;
using Features.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class StartTests : Harness
    {
        [Fact]
        public void StartRegistersModulesShowsMenuPlaysMenuMusicAndDrawsCursor()
        {
            Run("wait 2");

            Assert.True(Core.Has<UiModule>() && Core.Has<AudioModule>() && Core.Has<LocModule>());
            Assert.True(Get<Button>("Menu/Play").interactable);
            var bgm = Get<AudioSource>("Audio");
            Assert.Equal("Menu", bgm.clip.name);
            Assert.True(bgm.isPlaying && bgm.volume > 0.5f);
            Assert.Equal(100, Get<LineRenderer>("Cursor").positionCount);
        }
    }
}
