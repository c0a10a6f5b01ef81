/*
 * Tutorial drop box: it loads the tutorial messages, and on each step tells the tutorial spawner
 * to unlock the next card, opening extra popups after a new symbol and at the end.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Cards
{
  using Features.Audio;
  using Features.UI.Popup;

  public class TutorBox : DropBox
  {
    [SerializeField] private PopupView secondPopup;
    [SerializeField] private PopupView thirdPopup;
    [SerializeField] private TutorCardsSpawn cardsSpawn;

    protected override void SetupMessages()
    {
      messages = new Queue<Data.Message>(module.Data.Tutorial.Messages);
      // The box's own canvas group stops catching pointer raycasts during the tutorial.
      canvasGroup.blocksRaycasts = false;

      UpdateViews();
    }

    /// <summary>
    /// The tutorial ends on the third popup instead of the normal win flow; once it is closed, the
    /// last HighlightNext opens the game overlay.
    /// </summary>
    protected override async void OnWin()
    {
      thirdPopup.Open();
      // IsTutor is polled every 0.1 s, and HighlightNext runs only after it turns false.
      while (module.Player.IsTutor)
        await Awaitable.WaitForSecondsAsync(0.1f);
      cardsSpawn.HighlightNext();
    }

    protected override void OnNextMessage() => cardsSpawn.HighlightNext();

    protected override async Awaitable OnNextSymbol()
    {
      await base.OnNextSymbol();
      secondPopup.Open();
      cardsSpawn.HighlightNext();
    }

    protected override async void Drop(CardSlotView card)
    {
      // A card matches if either its main or alternate symbol equals the id of the symbol at the
      // front of spawned; Peek reads it without removing it.
      if (card.Data.Symbol == spawned.Peek().Id
          || card.Data.AltSymbol == spawned.Peek().Id)
      {
        module.Player.BallState = Player.BallState.Good;
        OnRightCardDrop();
        secondModule.Model.PlaySound(Sounds.Take);

        await card.SetupNextCard();
      }
      else
      {
        module.Player.BallState = Player.BallState.Error;
        secondModule.Model.PlaySound(Sounds.Wrong);
      }

      // BallState stays Good across the await for the next card, but on a wrong card nothing is
      // awaited, so Normal follows at once.
      module.Player.BallState = Player.BallState.Normal;
    }
  }
}
