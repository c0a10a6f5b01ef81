/*
 * Shows one symbol image tagged with an id and plays scale-in or scale-out animations, each
 * awaited for the view's animation time.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Cards
{
  public class SymbolView : AbstractView
  {
    [SerializeField] private Image image;

    public string Id { get; private set; }

    public void Init(Sprite sprite, string id)
    {
      // Moving to the last sibling draws this symbol above its siblings.
      transform.SetAsLastSibling();

      Id = id;
      image.sprite = sprite;
    }
    
    public async Awaitable Select()
    {
      animator?.Play("ScaleIn");
      await Awaitable.WaitForSecondsAsync(animTime);
    }
    
    public async Awaitable Deselect()
    {
      animator.Play("ScaleOut");
      await Awaitable.WaitForSecondsAsync(animTime);
    }
  }
}
