using ZenviRen.Features.UI;
using UnityEngine;

namespace Features.Localization
{
  public class LocalizedTextView : AbstractTextView
  {
    [SerializeField, HideInInspector] private string key;
    public string Key => key;

    /// <summary>
    /// With no key set, the text shown at startup becomes the key.
    /// </summary>
    protected override void Awake()
    {
      base.Awake();
      if (key == string.Empty) key = text.text;
    }

    public virtual void SetText(string value) => text.text = value;
  }
}
