/*
 * Hands its game object back to its pool when the object itself is deactivated, not when only a
 * parent is.
 */
using UnityEngine;

namespace Features.Spawner
{
  public class ItemPool : MonoBehaviour
  {
    protected IPool spawner;

    public virtual void Init(IPool _spawner) => spawner = _spawner;

    protected virtual void OnDisable()
    {
      if (!gameObject.activeSelf) spawner?.ReturnToPool(gameObject);
    }
  }
}
