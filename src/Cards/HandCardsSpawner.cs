using Features.Level;
using Features.Modules;
using UnityEngine;

namespace Cards
{
  public class HandCardsSpawner : ModuleProvider<LevelModule>
  {
    [SerializeField] protected CardDropView[] slots;

    /// <summary>
    /// Slots get the module before any card is dealt, since dealing happens in OnInited.
    /// </summary>
    protected override void OnModuleInited()
    {
      base.OnModuleInited();

      foreach (CardDropView slot in slots)
        slot.Init(module);

      OnInited();
    }

    protected virtual void OnInited() => SpawnCards();

    /// <summary>
    /// Cards are set up one slot after another.
    /// </summary>
    protected virtual async Awaitable SpawnCards()
    {
      foreach (CardDropView slot in slots)
        await slot.SetupNextCard();
    }

    /// <summary>
    /// All exit animations finish before a new hand is dealt; the returned task completes once the
    /// new cards have been dealt.
    /// </summary>
    public virtual async Awaitable ResetHand()
    {
      foreach (CardDropView slot in slots)
        await slot.EndAnimation();

      await SpawnCards();
    }
  }
}
