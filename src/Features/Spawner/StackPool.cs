/*
 * Reuses inactive copies of a prefab: Spawn pops one or instantiates a new one, and each copy
 * pushes itself back through its ItemPool when deactivated.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Features.Spawner
{
  public sealed class StackPool : IPool
  {
    private readonly Stack<GameObject> itemPool = new();

    private GameObject item;
    private Transform parent;
    private GameObject last;

    public StackPool(GameObject item, Transform parent = null, int prewarm = 0)
    {
      // Every copy needs an ItemPool to report back, and adding one to the source object lets
      // every clone inherit it.
      if (!item.TryGetComponent(out ItemPool pool))
        item.AddComponent<ItemPool>();

      this.item = item;
      this.parent = parent;

      for (int i = 0; i < prewarm; i++)
      {
        last = Object.Instantiate(item, parent);
        last.SetActive(false);
        last.GetComponent<ItemPool>().Init(this);
        itemPool.Push(last);
      }
    }

    public GameObject Spawn()
    {
      if (!itemPool.TryPop(out last))
      {
        last = Object.Instantiate(item, parent);
        last.GetComponent<ItemPool>().Init(this);
      }

      // A reused object keeps its last transform, so its position and rotation are reset relative
      // to the parent before it is activated.
      last.transform.SetLocalPositionAndRotation(Vector3.zero, Quaternion.identity);
      last.SetActive(true);
      return last;
    }

    public void ReturnToPool(GameObject item) => itemPool.Push(item);

    public void Clear()
    {
      item = null;
      parent = null;
      last = null;

      // Only pooled objects are destroyed; spawned objects that are still active are left as they
      // are.
      while (itemPool.Count > 0)
        Object.Destroy(itemPool.Pop());
    }
  }
}
