/*
 * Drives the tutorial hand: it deals the cards, then unlocks one card at a time in the order of
 * interactList, and opens the game overlay once that list is used up.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Cards
{
  using Features.Modules;
  using Features.UI;

  public class TutorCardsSpawn : HandCardsSpawner
  {
    [SerializeField] private List<Data.CardData> interactList;
    private Queue<Data.CardData> interacts;
    private List<TutorCardView> cards = new();
    private UiModule uiModule;

    protected override void OnInited()
    {
      // This override replaces the base deal, so no cards are dealt at init; dealing starts from
      // UpdateView.
      uiModule = Core.Get<UiModule>();

      foreach (var slot in slots)
        cards.Add((TutorCardView)slot);
    }

    protected override void UpdateView() => SpawnCards();

    protected override Awaitable SpawnCards()
    {
      module.StartTutorial();
      // Rebuilding the queue on every deal restarts the unlock order from the first entry.
      interacts = new Queue<Data.CardData>(interactList);

      return base.SpawnCards();
    }

    public void HighlightNext()
    {
      if (interacts.Count == 0)
      {
        uiModule.WindowController.ForceOpen("GameOverlay", true);
        return;
      }

      Data.CardData next = interacts.Dequeue();
      // Only the first card whose data equals the dequeued entry is unlocked; if none match, the
      // entry is used up with nothing unlocked.
      foreach (var card in cards)
        if (card.Data.Equals(next))
        {
          card.CanInteract = true;
          return;
        }
    }
  }
}
