/*
 * Tutorial hand card that refuses drags, with a wrong sound and animation, until the spawner marks
 * it interactable. It takes each new card from controller.GetTutorialCard.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Cards
{
  using Features.Audio;

  public class TutorCardView : CardSlotView
  {
    [SerializeField] private bool canDrag;

    public bool CanInteract { get; set; }

    public override void OnBeginDrag(PointerEventData eventData)
    {
      if (!canDrag || !CanInteract)
      {
        Wrong();
        return;
      }

      base.OnBeginDrag(eventData);
    }

    public override void OnDrag(PointerEventData eventData)
    {
      if (!canDrag || !CanInteract)
      {
        Wrong();
        return;
      }

      base.OnDrag(eventData);
    }

    private void Wrong()
    {
      module.Model.PlaySound(Sounds.Wrong);
      WrongAnimation();
    }

    public override async Awaitable SetupNextCard()
    {
      // Each newly dealt card starts locked; TutorCardsSpawn.HighlightNext unlocks it later.
      CanInteract = false;

      Init(controller.GetTutorialCard());

      await StartAnimation();
    }

    protected override void HandleDrop(CardDropView second)
    {
      // The cast requires every drop target to be a TutorCardView; a locked target ignores the
      // drop.
      if (!((TutorCardView)second).CanInteract)
        return;

      base.HandleDrop(second);
    }
  }
}
