/*
 * Text label that replaces its shown text with the localized value of its key each time it is
 * enabled.
 */
using ZenviRen.Features.UI;
using UnityEngine;

namespace Features.Localization
{
  public class LocalizedTextView : AbstractTextView
  {
    [SerializeField, HideInInspector] private string key;
    public string Key => key;

    protected override void Awake()
    {
      base.Awake();
      // An empty key falls back to the label's current text, so the authored text itself serves as
      // the key.
      if (key == string.Empty) key = text.text;
    }

    private async void OnEnable()
    {
      // Polls every 0.1 s until LocModule is registered, as ModuleProvider does.
      while (!Modules.Core.Has<LocModule>())
        await Awaitable.WaitForSecondsAsync(0.1f);
      SetText(Modules.Core.Get<LocModule>().GetLocalizedValue(key));
    }

    public virtual void SetText(string value) => text.text = value;
  }
}
