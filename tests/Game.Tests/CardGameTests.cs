/*
 * Tests the card game: dealing from a level's deck, merging cards dragged onto each other,
 * answering the bubble's symbols by dropping cards on Box, hp, resets, winning and level choice.
 * It also checks PlayerModel's own clamping and events. Most tests call EnterGame, overwrite hand
 * slots with Deal so results do not depend on the deck's order, drive the game through Run, and
 * read the LevelModule, its PlayerModel and views by scene path. Cards are compared as Key
 * strings, so copies with equal content count as equal.
 */
using System.Collections.Generic;
using System.Linq;
using Cards;
using Data;
using Features.Level;
using Features.Localization;
using Features.Modules;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class CardGameTests : Harness
    {
        private static LevelModule Level => Core.Get<LevelModule>();
        private static PlayerModel Player => Level.Player;
        private static CardSlotView Card(int n) => Get<CardSlotView>("GameOverlay/Hand/Card" + n);
        /// <summary>
        /// Key joins symbol, alt and result with slashes, and an empty part leaves two slashes
        /// together: CardData("moon", "", "star") becomes "moon//star".
        /// </summary>
        private static string Key(CardData c) => $"{c.Symbol}/{c.AltSymbol}/{c.ResultSymbol}";
        private static List<string> Hand() => Enumerable.Range(1, 3).Select(n => Key(Card(n).Data)).ToList();
        /// <summary>
        /// Sorting lets a deck and a dealt round be compared as multisets.
        /// </summary>
        private static List<string> Deck() => Level.GetCurrentLevel().Deck.Select(Key).OrderBy(k => k).ToList();
        private static List<string> OneShots() => Get<AudioSource>("Audio/Sfx").OneShots.Select(c => c.name).ToList();

        /// <summary>Enters Game past the intro and the tutorial (their keys set as after a first run).</summary>
        private static void EnterGame()
        {
            PlayerPrefs.SetString("intro", "");
            PlayerPrefs.SetString("_tutor", "");
            Run("wait 1", "click Play", "wait 8");
        }

        /// <summary>Puts a card in a slot of the hand, as a deal would.</summary>
        private static void Deal(int n, string symbol, string alt = "", string result = "") =>
            Card(n).Init(new CardData(symbol, alt, result));

        [Fact]
        public void EnteringGameLoadsDataAndDealsCopiesFromTheDeck()
        {
            EnterGame();

            Assert.True(Level.Data.Levels.Count >= 2);
            var deck = Level.GetCurrentLevel().Deck;
            Assert.All(deck, c => Assert.True(Level.Sprites.ContainsKey(c.Symbol)));
            var hand = Hand();
            // Three distinct keys mean no card was dealt twice into the first hand.
            Assert.Equal(3, hand.Distinct().Count());
            for (int n = 1; n <= 3; n++)
            {
                Assert.Contains(Key(Card(n).Data), Deck());
                // Each hand card matches a deck entry by key but is never the same object, so
                // edits to a dealt card cannot reach the deck.
                Assert.DoesNotContain(deck, c => ReferenceEquals(c, Card(n).Data));
                Assert.Equal(Level.Sprites[Card(n).Data.Symbol], Get<Image>($"GameOverlay/Hand/Card{n}/Symbol").sprite);
                Assert.Equal(CardState.Normal, Card(n).State);
            }
        }

        [Fact]
        public void MatchingCardsMergeAndOthersShake()
        {
            EnterGame();
            Deal(1, "sun", "", "star");
            Deal(2, "moon", "sun");
            var target = Card(2).Data;

            // sun//star and moon/sun share sun through Card2's alt, and Card1 has a result, so the
            // two merge.
            Run("drag Card1 Card2", "wait 1.5");

            // The merge leaves star alone in Card1, and Card2 is dealt a fresh card.
            Assert.Equal("star//", Key(Card(1).Data));
            Assert.NotSame(target, Card(2).Data);
            Assert.Contains("Match", OneShots());

            Deal(1, "fire");
            Deal(3, "moon", "", "star");
            Run("drag Card1 Card3");
            // fire shares nothing with moon//star, so Card3 is locked while it shakes and keeps
            // its data.
            Assert.Equal(CardState.Locked, Card(3).State);
            Assert.Equal("moon//star", Key(Card(3).Data));
            Run("wait 1.1");
            Assert.Equal(CardState.Normal, Card(3).State);
            Assert.Contains("Wrong", OneShots());
        }

        [Fact]
        public void AnsweringTheBubble()
        {
            EnterGame();
            // The first message asks for sun, then fire.
            Assert.Equal(new[] { "sun", "fire" }, Bubble("GameOverlay"));
            Run("click Reset", "wait 2");
            Deal(1, "moon");

            Run("drag Card1 Box");
            // moon is not asked for, so the ball shows Error and hp drops from 3 to 2.
            Assert.Equal(BallState.Error, Player.BallState);
            Assert.Equal(2, Player.Hp);
            Run("wait 1");

            Deal(1, "sun");
            var played = Card(1).Data;
            Run("drag Card1 Box");
            Assert.Equal(BallState.Good, Player.BallState);
            Run("wait 1");
            Assert.Equal(new[] { "fire" }, Bubble("GameOverlay"));
            // The played card is replaced by a new deal, and the Take sound plays.
            Assert.NotSame(played, Card(1).Data);
            Assert.Contains("Take", OneShots());

            // One reset was spent by the click above.
            Assert.Equal(1, Player.Resets);
            Deal(2, "fire");
            Run("drag Card2 Box", "wait 3");
            Assert.Equal(new[] { "star" }, Bubble("GameOverlay"));
            // Answering fire completes the first message: the bubble moves on to star, the resets
            // count goes back from 1 to 2, and hp stays at 2.
            Assert.Equal(2, Player.Resets);
            Assert.Equal(2, Player.Hp);
        }

        [Fact]
        public void HeartsFollowHpAndLosingOpensGameover()
        {
            EnterGame();
            // There is one Image per heart under Hp, so the count tracks hp.
            int Hearts() => Find("GameOverlay/Hp").GetComponentsInChildren<Image>().Length;
            Assert.Equal(3, Hearts());
            Player.ChangeHp(-1);
            Assert.Equal(2, Hearts());

            // Hp 2 minus 5 clamps to 0, leaving no hearts, and the loss opens Gameover.
            Player.ChangeHp(-5);
            Assert.Equal(0, Hearts());
            Run("wait 2");
            Assert.NotNull(Find("Gameover/Retry"));

            // Retry reloads the Game scene with hp back at 3 and no Gameover.
            Run("click Retry", "wait 8");
            Assert.Equal("Game", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.Equal(3, Player.Hp);
            Assert.Equal(3, Hearts());
            Assert.Null(Find("Gameover"));

            Player.ChangeHp(-3);
            Run("wait 2", "click ToMenu", "wait 8");
            Assert.Equal("Menu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.NotNull(Find("Menu/Play"));
        }

        [Fact]
        public void ResetRedealsAndSpendsAReset()
        {
            EnterGame();
            var first = Hand();

            Run("click Reset");
            // The player starts with two resets, so the first click leaves 1 and shows the reset_1
            // icon.
            Assert.Equal(1, Player.Resets);
            Assert.Equal("reset_1", Get<Image>("GameOverlay/Reset/Icon").sprite.name);
            // A click while the new hand is still being dealt is ignored.
            Run("wait 0.8", "click Reset", "wait 1.2");
            Assert.Equal(1, Player.Resets);
            // The rest of the deck's round: none of the first hand again.
            Assert.Empty(Hand().Intersect(first));

            Run("click Reset", "wait 2");
            Assert.Equal(0, Player.Resets);
            Assert.Equal("reset_0", Get<Image>("GameOverlay/Reset/Icon").sprite.name);
            Assert.False(Get<Button>("GameOverlay/Reset").interactable);
            // With the button no longer interactable, Run reports the click as taken by nothing,
            // and the count stays at 0.
            Assert.Contains("nothing took it", Run("click Reset"));
            Assert.Equal(0, Player.Resets);
        }

        [Fact]
        public void AnsweringEveryMessageWins()
        {
            EnterGame();
            // Symbols are answered in message order, each dropped on Box with 3 s to settle.
            foreach (var symbol in Level.GetCurrentLevel().Messages.SelectMany(m => m.Symbols))
            {
                Deal(1, symbol);
                Run("drag Card1 Box", "wait 3");
            }
            Run("wait 2");

            Assert.True(Player.IsWin);
            Assert.Equal(BallState.Win, Player.BallState);
            Assert.NotNull(Find("Dialogue/Line"));
            Assert.Equal(Level.GetCurrentLevel().EndDialogue, Core.Get<LocModule>().NextDialogue);
            Assert.NotNull(Find("GameOverlay/Victory/Page/Ok"));

            // The end dialogue's window tag leads on to the Menu.
            Run("click Panel", "wait 2");
            Assert.True(Get<Button>("Menu/Play").interactable);
        }

        [Fact]
        public void BallAnimatorFollowsTheBallState()
        {
            EnterGame();
            var animator = Get<Animator>("GameOverlay/Ball");
            foreach (var state in new[] { BallState.Good, BallState.Error, BallState.Talk, BallState.Normal, BallState.Win })
            {
                Player.BallState = state;
                // The animator's State parameter takes each ball state's integer value.
                Assert.Equal((int)state, animator.GetInteger("State"));
            }
        }

        [Fact]
        public void Level2AndLevel1PickTheLevelPlayed()
        {
            EnterGame();
            // Each button name is paired with the LevelId it should select: Level2 is index 1 and
            // Level1 is index 0.
            foreach (var (button, id) in new[] { ("Level2", 1), ("Level1", 0) })
            {
                Run("click Pause", "wait 1", "click " + button, "click Close", "wait 1");
                // Losing 9 hp forces a loss, and Retry then loads the selected level with its own
                // first message, deck and hp.
                Player.ChangeHp(-9);
                Run("wait 2", "click Retry", "wait 8");

                Assert.Equal(id, Level.LevelId);
                Assert.Equal(Level.Data.Levels[id].Messages[0].Symbols, Bubble("GameOverlay"));
                Assert.All(Hand(), k => Assert.Contains(k, Deck()));
                Assert.Equal(Level.Data.Levels[id].PlayerHp, Player.Hp);
            }
        }

        [Fact]
        public void DeckDealsEveryCardOnceARoundAsCopies()
        {
            EnterGame();
            // The three cards in hand plus the next three make one round, which must equal the
            // deck card for card.
            var round = Hand().Concat(Enumerable.Range(0, 3).Select(_ => Key(Level.GetNextCard())));
            Assert.Equal(Deck(), round.OrderBy(k => k));

            // The next six form a second full round.
            var next = Enumerable.Range(0, 6).Select(_ => Level.GetNextCard()).ToList();
            Assert.Equal(Deck(), next.Select(Key).OrderBy(k => k));
            // Changing a returned card leaves the deck untouched, so GetNextCard hands out copies.
            next[0].Symbol = "changed";
            Assert.DoesNotContain("changed", Level.GetCurrentLevel().Deck.Select(c => c.Symbol));
        }

        [Fact]
        public void CanMergeNeedsAResultAndASymbolOrAltInCommon()
        {
            EnterGame();
            var card = Card(1);
            bool Can(CardData a, CardData b) => card.CanMerge(a, b);

            // Neither card has a result, so they cannot merge even with equal symbols.
            Assert.False(Can(new("sun"), new("sun")));
            Assert.True(Can(new("sun", "", "star"), new("sun")));
            Assert.True(Can(new("sun"), new("moon", "sun", "star")));
            Assert.True(Can(new("moon", "sun", "star"), new("sun")));
            Assert.True(Can(new("moon", "sun", "star"), new("fire", "sun")));
            // Both cards have results, but moon and sun differ, so nothing is shared.
            Assert.False(Can(new("moon", "", "star"), new("sun", "", "star")));
            // A result does not count as a shared symbol: a's result sun against b's symbol sun
            // gives false.
            Assert.False(Can(new("moon", "", "sun"), new("sun")));
        }

        [Fact]
        public void MergeOfTwoResultsGivesSymbolAndAlt()
        {
            EnterGame();
            Deal(1, "moon", "", "star");
            Deal(2, "moon", "", "sun");
            Run("drag Card1 Card2", "wait 1");
            // With two results and moon in common, the first result becomes the symbol and the
            // second the alt, giving star and sun.
            Assert.Equal("star/sun/", Key(Card(1).Data));

            Deal(1, "fire");
            Deal(3, "water", "fire", "star");
            Run("drag Card1 Card3", "wait 1");
            // Only one card has a result, so the merge gives star alone.
            Assert.Equal("star//", Key(Card(1).Data));
        }

        [Fact]
        public void DropMatchesOnSymbolOrAltButNotResult()
        {
            EnterGame();
            Deal(1, "moon", "", "sun");
            // moon//sun has sun only as its result, which does not answer the bubble: hp falls to
            // 2 and sun is still asked for.
            Run("drag Card1 Box", "wait 1");
            Assert.Equal(2, Player.Hp);
            Assert.Equal(new[] { "sun", "fire" }, Bubble("GameOverlay"));

            Deal(2, "water", "sun");
            // water/sun answers through its alt, so sun is taken and hp stays at 2.
            Run("drag Card2 Box", "wait 1");
            Assert.Equal(2, Player.Hp);
            Assert.Equal(new[] { "fire" }, Bubble("GameOverlay"));
        }

        [Fact]
        public void PlayerModelClampsAndRaisesEventsOnlyOnChange()
        {
            var player = new PlayerModel(3);
            var events = new List<string>();
            player.OnHpChange += () => events.Add("hp " + player.Hp);
            player.OnLose += () => events.Add("lose");
            player.OnResetsChange += () => events.Add("resets " + player.Resets);
            player.OnBallStateChange += s => events.Add("ball " + (BallState)s);
            player.OnWin += () => events.Add("win " + player.IsWin);

            // Against the expected events: +1 reset changes nothing and raises nothing, −5 clamps
            // to 0, and −1 at 0 is silent. For hp, +2 from 3 is silent, −1 gives 2, −4 clamps to 0
            // and also raises lose, and the last −1 is silent.
            player.ChangeResets(1);
            player.ChangeResets(-5);
            player.ChangeResets(-1);
            player.ChangeHp(2);
            player.ChangeHp(-1);
            player.ChangeHp(-4);
            player.ChangeHp(-1);
            // Setting Normal raises nothing, and neither does Good while the tutor flag is on. Win
            // after the flag clears is raised, Error after that is not, and Win() raises win with
            // IsWin already true.
            player.BallState = BallState.Normal;
            player.SetTutor(true);
            player.BallState = BallState.Good;
            player.SetTutor(false);
            player.BallState = BallState.Win;
            player.BallState = BallState.Error;
            player.Win();

            Assert.Equal(new[] { "resets 0", "hp 2", "hp 0", "lose", "ball Win", "win True" }, events);
        }
    }
}
