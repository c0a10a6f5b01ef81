/*
 * Covers the first-game tutorial, the Gallery's paged popup and the prefs keys that gate them.
 * EnterGame marks the intro as seen so Play is reachable, and each test sets the tutorial keys it
 * needs before entering. The tutorial unlocks one hand card at a time: dropping the unlocked card
 * on the Box changes the bubble's symbols and opens the next tip. After the last tip the
 * GameOverlay replaces the tutorial window. Other tests call PopupListView, PopupView and
 * TutorCardsSpawn directly to check paging bounds, busy and closed states, and the unlock order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Cards;
using Features.Animation;
using Features.Level;
using Features.Modules;
using Features.UI;
using Features.UI.Popup;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class TutorialTests : Harness
    {
        /// <summary>
        /// Read through LevelModule on each call, so it is the player of the current Game load.
        /// </summary>
        private static PlayerModel Player => Core.Get<LevelModule>().Player;
        private static TutorCardView Card(int n) => Get<TutorCardView>("GameTutor/Hand/Card" + n);
        /// <summary>
        /// Whether each of the three tutorial cards accepts interaction, in card order.
        /// </summary>
        private static bool[] Unlocked() => Enumerable.Range(1, 3).Select(n => Card(n).CanInteract).ToArray();
        private static bool Shown(string name) => Find(name) != null;

        /// <summary>Enters Game past the intro dialogue; the tutorial keys stay as the test left them.</summary>
        private static void EnterGame()
        {
            // Only the key's presence marks the intro as seen, so an empty value is enough.
            PlayerPrefs.SetString("intro", "");
            Run("wait 1", "click Play", "wait 8");
        }

        [Fact]
        public void FirstEntryPlaysTheTutorialToTheGameOverlayAndLaterEntriesSkipIt()
        {
            EnterGame();
            // On first entry the tutorial window, its first tip and tutor mode are up, with two
            // symbols in the bubble and only the first card unlocked.
            Assert.True(Shown("GameTutor") && !Shown("GameOverlay"));
            Assert.True(Shown("Tip1/Page") && Player.IsTutor);
            Assert.Equal(new[] { "sun", "moon" }, Bubble("GameTutor"));
            Assert.Equal(new[] { true, false, false }, Unlocked());

            // Plain cards do not merge; a locked card is refused with a shake and Wrong.
            Run("click Ok", "wait 1", "drag Card1 Card2", "wait 1.5");
            // Counts Wrong one-shots on the sfx source, so a refused drop shows up as an increase.
            int Wrongs() => Get<AudioSource>("Audio/Sfx").OneShots.Count(c => c.name == "Wrong");
            var wrongs = Wrongs();
            // Card2 is still locked, so dropping it on the Box plays its Shake and Wrong and
            // leaves the bubble as it was.
            Run("drag Card2 Box", "wait 0.1");
            Assert.True(Card(2).GetComponent<BaseAnimator>().GetAnimations("Shake")[0].IsPlaying);
            Assert.True(Wrongs() > wrongs);
            Assert.Equal(new[] { "sun", "moon" }, Bubble("GameTutor"));

            // The unlocked first card takes the first symbol, opens the second tip and passes the
            // unlock to card two.
            Run("wait 1.5", "drag Card1 Box", "wait 2");
            Assert.Equal(new[] { "moon" }, Bubble("GameTutor"));
            Assert.True(Shown("Tip2/Page"));
            Assert.Equal(new[] { false, true, false }, Unlocked());

            // Card two turns the remaining symbol into fire and unlocks only card three.
            Run("click Ok", "wait 1", "drag Card2 Box", "wait 3");
            Assert.Equal(new[] { "fire" }, Bubble("GameTutor"));
            Assert.Equal(new[] { false, false, true }, Unlocked());

            // The last card brings the third tip while the tutorial is still up; closing it opens
            // the GameOverlay, ends tutor mode and leaves 3 hp.
            Run("drag Card3 Box", "wait 1.5");
            Assert.True(Shown("Tip3/Page") && Shown("GameTutor"));
            Run("click Ok", "wait 3");
            Assert.True(Shown("GameOverlay") && !Shown("GameTutor"));
            Assert.False(Player.IsTutor);
            Assert.Equal(3, Player.Hp);

            // After Restart the key written by the finished tutorial sends Play straight to the
            // GameOverlay.
            Restart();
            Run("wait 1", "click Play", "wait 8");
            Assert.True(Shown("GameOverlay") && !Shown("GameTutor"));
        }

        [Fact]
        public void GalleryKeyTogglesThePagesAndScrollPagesThem()
        {
            PlayerPrefs.SetString("intro", "");
            // Opening, closing and reopening the Gallery shows its first page each time.
            Run("wait 1", "click Gallery", "wait 1", "click Close", "wait 1", "click Gallery", "wait 1");
            Assert.True(Shown("Pages/P1") && !Shown("Pages/P2"));

            // A scroll of 1 moves to the next page and a scroll of -1 back.
            Run("key Scroll 1 0", "wait 0.5");
            Assert.True(!Shown("Pages/P1") && Shown("Pages/P2"));
            Run("key Scroll -1 0", "wait 0.5");
            Assert.True(Shown("Pages/P1") && !Shown("Pages/P2"));

            // The Gallery key closes the open page list and opens it again on the first page.
            Run("key Gallery", "wait 0.5");
            Assert.True(!Shown("Pages/P1") && !Shown("Pages/P2"));
            Assert.False(Get<PopupListView>("Gallery/Pages").IsOpen);
            Run("key Gallery", "wait 0.5");
            Assert.True(Shown("Pages/P1"));
        }

        [Fact]
        public void IntroImageIsHiddenBeforeTheIntroAndFadesInAfterIt()
        {
            // The Gallery opens as soon as the Menu is up, before the intro dialogue starts.
            while (!Core.Has<UiModule>() || Core.Get<UiModule>().Busy) Engine.Step();
            // The loop steps only until the UiModule exists and is idle, before the intro has
            // started or written its key.
            Assert.False(PlayerPrefs.HasKey("intro"));
            Run("click Gallery", "wait 0.5");
            var intro = Get<ConstImgView>("Gallery/Pages/P1/Intro");
            // Before the intro the Intro image is locked and fully transparent.
            Assert.False(intro.Unlocked);
            Assert.Equal(0f, intro.GetComponent<CanvasGroup>().alpha);

            Run("wait 1");
            // The intro writes its key as soon as its dialogue shows.
            Assert.True(Shown("Dialogue") && PlayerPrefs.HasKey("intro"));
            // Closing and reopening the Gallery lets the image see the new key; it then fades in,
            // partway at 0.1 s and opaque by 0.6 s.
            Run("key Gallery", "wait 0.5", "key Gallery", "wait 0.1");
            Assert.True(intro.Unlocked);
            var alpha = intro.GetComponent<CanvasGroup>().alpha;
            Assert.InRange(alpha, 0.01f, 0.99f);
            Run("wait 0.5");
            Assert.Equal(1f, intro.GetComponent<CanvasGroup>().alpha);
        }

        [Fact]
        public void PopupListViewStaysWithinItsPagesAndIgnoresPagingWhileClosedOrBusy()
        {
            PlayerPrefs.SetString("intro", "");
            Run("wait 1", "click Gallery", "wait 1");
            var list = Get<PopupListView>("Gallery/Pages");

            // Indexes past either end leave the list on its first or last page.
            list.SetIndex(-1);
            Run("wait 0.5");
            Assert.True(Shown("Pages/P1") && !Shown("Pages/P2"));

            // An index past the last page lands on P2.
            list.SetIndex(5);
            list.SetIndex(-1); // still busy opening P2
            Run("wait 0.5");
            Assert.True(!Shown("Pages/P1") && Shown("Pages/P2"));
            list.SetIndex(1);
            Run("wait 0.5");
            Assert.True(Shown("Pages/P2"));

            // Open on a list that is already open closes it, so the SetIndex that follows is
            // ignored and no page shows; the next Open brings back P2.
            list.Open();
            Run("wait 0.5");
            list.SetIndex(-1);
            Run("wait 0.5");
            Assert.True(!list.IsOpen && !Shown("Pages/P1") && !Shown("Pages/P2"));
            list.Open();
            Run("wait 0.5");
            Assert.True(!Shown("Pages/P1") && Shown("Pages/P2"));
        }

        [Fact]
        public void PopupViewShowsItsPagesInOrderAndEndsTutorModeAfterTheLast()
        {
            // With _tutor set, entering Game skips the tutorial and opens the GameOverlay, which
            // parents the test popup.
            PlayerPrefs.SetString("_tutor", "");
            EnterGame();
            var go = new GameObject("Tips");
            go.transform.parent = Find("GameOverlay").transform;
            // Built inactive so allPages and openOnEnable can be set by reflection before the
            // PopupView is enabled.
            go.SetActive(false);
            var pages = new List<PageView>();
            foreach (var name in new[] { "A", "B" })
            {
                var page = new GameObject(name);
                page.transform.parent = go.transform;
                pages.Add(page.AddComponent<PageView>());
            }
            var popup = go.AddComponent<PopupView>();
            typeof(PopupView).GetField("allPages", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(popup, pages);
            typeof(PopupView).GetField("openOnEnable", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(popup, false);
            // With openOnEnable false, enabling shows no page until Open is called.
            go.SetActive(true);
            Run("wait 0.5");
            Assert.True(!Shown("Tips/A") && !Shown("Tips/B"));

            // Open puts the player in tutor mode with the Talk ball state at once, before the
            // first page has appeared.
            popup.Open();
            Assert.True(Player.IsTutor);
            Assert.Equal(BallState.Talk, Player.BallState);
            Run("wait 0.5");
            Assert.True(Shown("Tips/A") && !Shown("Tips/B"));

            // Each Close moves to the next page; after the last one tutor mode ends and the ball
            // returns to Normal.
            popup.Close();
            popup.Close(); // a second Ok while the first page closes is ignored
            Run("wait 0.5");
            Assert.True(!Shown("Tips/A") && Shown("Tips/B"));
            Assert.True(Player.IsTutor);

            popup.Close();
            Run("wait 0.5");
            Assert.True(!Shown("Tips/A") && !Shown("Tips/B"));
            Assert.False(Player.IsTutor);
            Assert.Equal(BallState.Normal, Player.BallState);
        }

        [Fact]
        public void PrefsWindowAndPopupPrefsOpenOnlyWhileTheirKeyIsMissingAndWriteIt()
        {
            // With tutor_tip already present the tutorial opens without its first tip, and
            // entering writes _tutor.
            PlayerPrefs.SetString("tutor_tip", "");
            EnterGame();
            Assert.True(Shown("GameTutor") && !Shown("Tip1/Page"));
            Assert.True(PlayerPrefs.HasKey("_tutor"));

            // After Restart _tutor alone skips the tutorial, and the skipped window does not write
            // tutor_tip back.
            Restart();
            PlayerPrefs.DeleteKey("tutor_tip");
            Run("wait 1", "click Play", "wait 8");
            Assert.True(Shown("GameOverlay") && !Shown("GameTutor"));
            Assert.False(PlayerPrefs.HasKey("tutor_tip"));
        }

        [Fact]
        public void HighlightNextUnlocksTheListedCardsInOrderThenOpensTheGameOverlay()
        {
            EnterGame();
            // HighlightNext is called directly to step through the tutorial's card entries without
            // playing any card.
            var spawn = Get<TutorCardsSpawn>("GameTutor/Hand");
            Assert.Equal(new[] { true, false, false }, Unlocked());

            // Each call unlocks the next listed card and keeps the earlier ones unlocked.
            spawn.HighlightNext();
            Assert.Equal(new[] { true, true, false }, Unlocked());

            // The fire entry is used up although no card in the hand is fire.
            Card(3).Init(new Data.CardData("water"));
            spawn.HighlightNext();
            Assert.Equal(new[] { true, true, false }, Unlocked());
            Assert.True(Shown("GameTutor"));

            // Past the last entry the tutorial ends and the GameOverlay takes over.
            spawn.HighlightNext();
            Run("wait 3");
            Assert.True(Shown("GameOverlay") && !Shown("GameTutor"));
        }
    }
}
