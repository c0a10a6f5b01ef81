/*
 * Spends one reset on each click and redeals the hand through the spawner, ignoring further clicks
 * while that redeal runs. The button's enabled state and icon follow the player's reset count.
 */
using System.Collections.Generic;
using Features.Level;
using Features.Modules;
using UnityEngine;
using UnityEngine.UI;

namespace Cards
{
  public class ResetButton : ProvidedButton<LevelModule>
  {
    [SerializeField] private HandCardsSpawner controller;
    [SerializeField] private List<Sprite> sprites;
    [SerializeField] private Image icon;

    private bool busy;

    protected override void OnModuleInited()
    {
      base.OnModuleInited();

      OnResetsChange();
    }

    private void OnResetsChange()
    {
      // The sprites list is indexed by the reset count, so it needs an entry for every count from
      // zero up to the most resets a player can hold; with 2 resets, sprites[2] is shown.
      button.interactable = module.Player.Resets > 0;
      icon.sprite = sprites[module.Player.Resets];
    }

    protected override void UpdateView()
    {
      base.UpdateView();
      module.Player.OnResetsChange += OnResetsChange;
    }

    protected override void OnClick()
    {
      if (busy) return;

      // busy stays true until ResetHand has finished both the exit animations and the new deal.
      busy = true;
      Click();
    }

    private async void Click()
    {
      module.Player.ChangeResets(-1);
      await controller.ResetHand();
      busy = false;
    }

    protected override void OnDisable()
    {
      module.Player.OnResetsChange -= OnResetsChange;
      base.OnDisable();
      busy = false;
    }
  }
}
