/*
 * Shows the player's HP as one spawned prefab per point, rebuilding the whole set whenever the
 * level module's player reports an HP change.
 */
using System.Collections.Generic;
using DG.Tweening;
using Features.Level;
using Features.Modules;
using Features.Spawner;
using UnityEngine;

namespace Player
{
    public class HpView : ModuleProvider<LevelModule>
    {
        [SerializeField] private GameObject prefab;

        private StackPool pool;
        private List<GameObject> spawned = new();

        protected override void OnModuleInited()
        {
            base.OnModuleInited();
            // The pool is built from the prefab, this transform and the starting HP, and the view
            // is drawn once here because no change event has fired yet.
            pool = new StackPool(prefab, transform, module.Player.Hp);
            OnHpChange();
        }

        protected override void UpdateView()
        {
            base.UpdateView();
            module.Player.OnHpChange += OnHpChange;
        }

        private void OnHpChange()
        {
            spawned.ForEach(s => { s.SetActive(false); });
            spawned.Clear();

            for (int i = 0; i < module.Player.Hp; i++)
            {
                var spawn = pool.Spawn();
                spawned.Add(spawn);
            }
        }

        private void OnDisable()
        {
            module.Player.OnHpChange -= OnHpChange;
        }
    }
}
