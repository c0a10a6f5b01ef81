/*
 * Drives the booted game through host commands to check localization and the dialogue system. It
 * covers the saved language for UI text, the typed intro with its Next button, arrow and choices,
 * the CSV loader, and the tag reader's title, colour, sprite, sound and choice tags. It also
 * covers typing pauses and the end dialogues that return to the Menu. Each test boots with empty
 * prefs, so the intro is already open after two seconds of frames, and Restart boots again from
 * the same prefs file. The static helpers look objects up by path on every call, so they read the
 * scene as the latest Run left it.
 */
using System.Collections.Generic;
using Features.Dialogue;
using Features.Localization;
using Features.Modules;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class DialogueTests : Harness
    {
        /// <summary>
        /// Looked up again on each call, so the text is whatever the label shows after the last
        /// command.
        /// </summary>
        private static string Text(string name) => Get<TextMeshProUGUI>(name).text;

        private static DialogueController Dialogue => Get<DialogueController>("Dialogue");

        /// <summary>
        /// Next is interactable exactly when the current line has finished typing; the intro test
        /// checks it together with the arrow's alpha.
        /// </summary>
        private static bool NextOn => Get<Button>("Dialogue/Next").interactable;

        private static float ArrowAlpha => Get<Image>("Dialogue/Arrow").color.a;

        [Fact]
        public void MenuTitleShowsItsUiTextInTheSavedLanguage()
        {
            // Two seconds of frames finish the boot. With empty prefs the title uses the first
            // language column, and an id with no row comes back unchanged.
            Run("wait 2");
            Assert.Equal("Шар и карты", Text("Menu/Title"));
            Assert.Equal("no_such_id", Core.Get<LocModule>().GetLocalizedValue("no_such_id"));

            Core.Get<LocModule>().Key = Language.English; // saved on quit
            // Restart shuts the engine down, which writes the prefs file, and boots from that
            // file, so the English title shows only if the language was persisted.
            Restart();
            Run("wait 2");
            Assert.Equal("Ball and Cards", Text("Menu/Title"));
        }

        [Fact]
        public void IntroIsTypedLineByLineAndTheChosenChoiceJumpsToItsLine()
        {
            Run("wait 2");
            // After two seconds the first line is fully typed, so Next is on and the arrow fully
            // opaque.
            Assert.Equal("Привет! Я шар.", Text("Dialogue/Line"));
            Assert.Equal("Ball", Text("Dialogue/Title"));
            Assert.True(NextOn && ArrowAlpha == 1);

            // A fifth of a second into the second line only a prefix is typed: it starts with the
            // right letter but is shorter than the first two words, and while typing, Next is off
            // and the arrow hidden.
            Run("click Next", "wait 0.2");
            Assert.StartsWith("Я", Text("Dialogue/Line"));
            Assert.True(Text("Dialogue/Line").Length < "Я говорю".Length);
            Assert.True(!NextOn && ArrowAlpha == 0);

            // The whole-window Panel skips the typing at once, then advances.
            Run("click Panel", "wait 0.05");
            // The finished line keeps its rich-text colour tag in the label text.
            Assert.Equal("Я говорю <color=red>символами.", Text("Dialogue/Line"));
            Assert.True(NextOn && ArrowAlpha == 1);

            // Two more lines play out; the fourth line brings up two choice buttons under Choices.
            Run("click Next", "wait 3", "click Next", "wait 0.1");
            var choices = Find("Dialogue/Choices").transform;
            Assert.Equal(2, choices.childCount);
            // While choices are up, Next takes no click, and the host prints that nothing took it.
            Assert.Contains("nothing took it", Run("click Next"));

            // A choice clicked while the line types is refused and hurries the typing instead.
            // A choice is clicked by its label.
            Run("click Да", "wait 0.2");
            // The refused click only hurried the typing: the question is fully shown and both
            // choice buttons are still active.
            Assert.Equal("Сыграем?", Text("Dialogue/Line"));
            Assert.True(choices.GetChild(1).gameObject.activeSelf);

            // With typing finished the same choice is accepted, its target line plays and the
            // choice buttons are hidden again.
            Run("click Да", "wait 3");
            Assert.Equal("Отлично! Брось карту в облако.", Text("Dialogue/Line"));
            Assert.False(choices.GetChild(1).gameObject.activeSelf);

            // Its exit tag stops the dialogue at the next click.
            Run("click Next", "wait 1");
            Assert.Equal("Отлично! Брось карту в облако.", Text("Dialogue/Line"));
            // Unchanged text with Typing false shows the dialogue stopped instead of starting
            // another line.
            Assert.False(Dialogue.Typing);
        }

        [Fact]
        public void IntroOpensOnTheFirstStartOnly()
        {
            // The first boot shows the intro and records it in the prefs, so after Restart with
            // those prefs only the Menu is up.
            Run("wait 2");
            Assert.NotNull(Find("Dialogue"));
            Restart();
            Run("wait 2");
            Assert.Null(Find("Dialogue"));
            Assert.NotNull(Find("Menu/Play"));
        }

        [Fact]
        public void CsvLoaderReadsTheLanguageColumnSkipsShortRowsAndFallsBackToTheId()
        {
            var csv = new CsvLoader();
            // The row "short" has no English cell, so it is skipped and its lookup falls back to
            // the id, the same as an id that was never loaded.
            csv.Load("id;Russian;English\nhello;Привет;Hello\nshort;Коротко", Language.English);
            Assert.Equal("Hello", csv.GetString("hello"));
            Assert.Equal("short", csv.GetString("short"));
            Assert.Equal("missing", csv.GetString("missing"));

            // The Language argument picks the column: Russian reads the second one.
            csv.Load("id;Russian;English\nhello;Привет;Hello", Language.Russian);
            Assert.Equal("Привет", csv.GetString("hello"));

            // Dialogue files have no id column.
            var lines = csv.GetText(new TextAsset("Раз;One\nДва;Two"), Language.English);
            // With no id column the chosen language is the second cell, and the first row is data,
            // not a header.
            Assert.Equal(new List<string> { "One", "Two" }, lines);
            // A short row or a closing newline gives an empty line, so later rows keep their index.
            lines = csv.GetText(new TextAsset("Раз\nДва;Two\n"), Language.English);
            Assert.Equal(new List<string> { "", "Two", "" }, lines);
        }

        [Fact]
        public void TagReaderSplitsOnColonBeforeEqualsAndFallsBackToWhiteForAnEmptyColour()
        {
            Run("wait 2");
            // A TagReader built on the live controller writes straight into the open dialogue
            // window.
            var tags = new TagReader(Dialogue);

            // Both ':' and '=' separate a tag name from its value.
            tags.Read("title:Шар");
            Assert.Equal("Шар", Text("Dialogue/Title"));
            tags.Read("title=Ball");
            Assert.Equal("Ball", Text("Dialogue/Title"));
            // Splitting at the colon first leaves no title tag here, and the sound, music and
            // unknown tags do not touch the title either, so it stays "Ball".
            tags.Read("title=A:B");
            tags.Read("se:boom");
            tags.Read("bgm:Game");
            tags.Read("unknown");
            Assert.Equal("Ball", Text("Dialogue/Title"));

            // An empty colour value appends a white colour tag to the line text, and a named
            // colour appends that colour's tag.
            tags.Read("color:");
            Assert.EndsWith("<color=white>", Text("Dialogue/Line"));
            tags.Read("color=red");
            Assert.EndsWith("<color=red>", Text("Dialogue/Line"));

            // The anim tag fires the named trigger on the dialogue window's Animator.
            tags.Read("anim:Jump");
            Assert.Equal("Jump", Get<Animator>("Dialogue").LastTrigger);
        }

        [Fact]
        public void BgAndSprTagsShowTheirSpriteAndPlayTheAnimationGiven()
        {
            Run("wait 2");
            var tags = new TagReader(Dialogue);
            var spr = Get<CanvasGroup>("Dialogue/Spr");

            // The sprite is found by file name without its extension; with no third part it is
            // fully shown 0.1 s later.
            tags.Read("spr:ball.png");
            Run("wait 0.1");
            Assert.Equal("ball", Get<Image>("Dialogue/Spr").sprite.name);
            Assert.Equal(1, spr.alpha);

            // With the third part the sprite fades in: partway after 0.1 s and opaque by 0.6 s.
            tags.Read("spr:night.png:0");
            Run("wait 0.1");
            Assert.Equal("night", Get<Image>("Dialogue/Spr").sprite.name);
            Assert.InRange(spr.alpha, 0.01f, 0.99f);
            Run("wait 0.5");
            Assert.Equal(1, spr.alpha);

            // The bg tag sets the background image and shows its group at full alpha.
            tags.Read("bg:night.png");
            Run("wait 0.1");
            Assert.Equal("night", Get<Image>("Dialogue/Bg").sprite.name);
            Assert.Equal(1, Get<CanvasGroup>("Dialogue/Bg").alpha);
        }

        [Fact]
        public void ChoiceTargetsLineParameterMinusOneThenPlaysTheNextAndTheLastLineStops()
        {
            Run("wait 2");
            var tags = new TagReader(Dialogue);
            var choices = Find("Dialogue/Choices").transform;

            // No target: the current line (0), so the next one plays.
            tags.Read("choice:Дальше");
            Run("wait 0.1");
            // EventSystem.Click presses the button object itself rather than finding it by label
            // as Run does.
            EventSystem.Click(choices.GetChild(0).gameObject);
            Run("wait 3");
            Assert.Equal("Я говорю <color=red>символами.", Text("Dialogue/Line"));

            // "5" sets index 4, and line 5 plays: the intro's "Нет" answer, then its last line.
            tags.Read("choice:Нет:5");
            Run("wait 0.1");
            EventSystem.Click(choices.GetChild(0).gameObject);
            Run("wait 3");
            Assert.Equal("Жаль. Тогда позже.", Text("Dialogue/Line"));
            // The "no" branch goes on to the last line of the intro file.
            Run("click Next", "wait 2");
            Assert.Equal("Пока!", Text("Dialogue/Line"));

            // After the last line the dialogue stops.
            Run("click Next", "wait 1");
            Assert.Equal("Пока!", Text("Dialogue/Line"));
            Assert.False(Dialogue.Typing);
        }

        [Fact]
        public void TyperTypesNoTagsAndPausesLongerOnSignsAndWaits()
        {
            // Moves to the fourth intro line, then counts the frames between each newly typed
            // character and the one before it.
            Run("wait 2", "click Next", "wait 3", "click Next");
            var gaps = new List<(char letter, int frames)>();
            var typed = "";
            // Runs until typing ends or 600 frames pass without a new letter; an empty typed
            // string keeps it going before the first letter appears.
            for (int frames = 1; frames < 600 && (Dialogue.Typing || typed == ""); frames++)
            {
                Engine.Step();
                var line = Text("Dialogue/Line");
                // A frame that added no character only lengthens the current gap.
                if (line.Length == typed.Length) continue;
                gaps.Add((line[^1], frames));
                typed = line;
                // Resetting to 0 makes the loop's increment start the next gap at 1, so frames
                // always counts from the previous letter.
                frames = 0;
            }

            // The typed text has no trace of the tag that fired Shake, so tags are acted on and
            // never typed.
            Assert.Equal("Подожди... Смотри, я прыгаю!", typed);
            Assert.Equal("Shake", Get<Animator>("Dialogue").LastTrigger);
            // gaps[7] is the first full stop and waits longer than the letter before it; gaps[10]
            // is the space after the ellipsis and waits at least 30 frames.
            Assert.True(gaps[7].letter == '.' && gaps[7].frames > gaps[6].frames);
            Assert.True(gaps[10].letter == ' ' && gaps[10].frames >= 30);
        }

        [Fact]
        public void EndDialoguesOpenTheirWindowAndLoadTheMenu()
        {
            // The intro is closed first so the end dialogues open in a window of their own.
            Run("wait 1", "click Dialogue/Close", "wait 1");
            var loads = new List<string>();
            // Records every scene load from here on, to count how the end dialogue returns to the
            // Menu.
            SceneManager.sceneLoaded += (scene, mode) => loads.Add(scene.name);

            // end_1 opens with a background tag, and its first Next brings back the Menu with the
            // dialogue gone.
            Core.Get<LocModule>().StartDialogue("end_1", "Dialogue", false);
            Run("wait 2");
            Assert.Equal("Ты победил!", Text("Dialogue/Line"));
            Assert.Equal("night", Get<Image>("Dialogue/Bg").sprite.name);
            Assert.Equal(1, Get<CanvasGroup>("Dialogue/Bg").alpha);
            Run("click Next", "wait 2");
            Assert.NotNull(Find("Menu/Play"));
            Assert.Null(Find("Dialogue"));

            Core.Get<LocModule>().StartDialogue("end_2", "Dialogue", false);
            // On end_2's third line time stops, and six seconds later exactly one Menu load has
            // happened and time runs again.
            Run("wait 2", "click Next", "wait 2", "click Next", "wait 1");
            Assert.Equal("Домой!", Text("Dialogue/Line"));
            Assert.Equal(0, Time.timeScale);
            Run("wait 6");
            Assert.Equal(new List<string> { "Menu" }, loads);
            Assert.Equal(1, Time.timeScale);
        }
    }
}
