/*
 * Pool contract: Spawn hands out a GameObject and ReturnToPool takes one back.
 */
using UnityEngine;

namespace Features.Spawner
{
    public interface IPool
    {
        void ReturnToPool(GameObject item);
        GameObject Spawn();
    }
}
