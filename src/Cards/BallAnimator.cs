/*
 * Mirrors the level module's player ball state onto the Animator's integer State parameter. When
 * the view updates, it subscribes to the ball-state event and applies the current state at once.
 * It unsubscribes when disabled.
 */
using Features.Animation;
using Features.Modules;
using UnityEngine;

namespace Cards
{
    public class BallAnimator : ModuleProvider<Features.Level.LevelModule>
    {
        [SerializeField] private Animator animator;

        
        /// <summary>
        /// The hash is computed once per instance, so SetInteger avoids a string lookup on each
        /// state change.
        /// </summary>
        private readonly int StateHash = Animator.StringToHash("State");
        protected override void UpdateView()
        {
            base.UpdateView();
            module.Player.OnBallStateChange += OnStateChange;
            // Applies the current state right away, because the event only reports later changes.
            OnStateChange((int)module.Player.BallState);
        }

        public void OnStateChange(int id)
        {
            animator.SetInteger(StateHash, id);
        }

        private void OnDisable()
        {
            if (module != null)
            {
                module.Player.OnBallStateChange -= OnStateChange;
            }
        }
    }
}
