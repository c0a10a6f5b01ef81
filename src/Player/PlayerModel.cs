/*
 * Holds one player's HP, reset count, ball state and tutorial flag, clamping each change to its
 * range and raising an event only when a value actually changes; HP reaching zero also raises
 * OnLose.
 */
using System;
using UnityEngine;

namespace Player
{
    public class PlayerModel
    {
        /// <summary>
        /// Every event starts with an empty handler, so it can be invoked without a null check.
        /// </summary>
        public event Action OnWin = () => {};
        public event Action OnLose = () => {};
        public event Action OnHpChange = () => {};
        public event Action OnResetsChange = () => {};
        public event Action<int> OnBallStateChange = (a) => {};

        public event Action<bool> OnTutor = (a) =>
        {
        };

        private const int maxResetCount = 2;

        private int maxHp;

        public BallState BallState
        {
            get => ballState;
            set
            {
                // A new state is dropped when it equals the current one, once the state is Win, or
                // while the tutorial flag is set.
                if (ballState != value && ballState != BallState.Win && !tutor)
                {
                    ballState = value;
                    OnBallStateChange.Invoke((int)value);   
                }
            }
        }
        private BallState ballState;

        private bool tutor = false; 

        public bool IsTutor => tutor;
        public bool IsWin { get; private set; }
        public int Hp { get; private set; }
        public int Resets { get; private set; }

        public PlayerModel(int hp)
        {
            maxHp = hp;
            Resets = maxResetCount;
            Hp = hp;
        }

        public void SetTutor(bool val)
        {
            if (tutor != val)
            {
                tutor = val;
                OnTutor.Invoke(val);
            }
        }

        public void ChangeResets(int val)
        {
            // Resets stay within 0..2, so with 2 left ChangeResets(1) clamps back to 2 and raises
            // nothing.
            int tmp = Math.Clamp(val + Resets, 0, maxResetCount);

            if (tmp != Resets)
            {
                Resets = tmp;
                OnResetsChange.Invoke();
            }
        }

        public void ChangeHp(int val)
        {
            // Example: maxHp 3, Hp 1, ChangeHp(-4) gives Clamp(-3, 0, 3) = 0, which fires
            // OnHpChange and then OnLose.
            int tmp = Math.Clamp(val + Hp, 0, maxHp);

            if (tmp != Hp)
            {
                Hp = tmp;
                UpdateHpView();
            }
        }

        private void UpdateHpView()
        {
            OnHpChange.Invoke();

            if (Hp <= 0)
            {
                OnLose.Invoke();
            }
        }

        public void Win()
        {
            IsWin = true;
            OnWin.Invoke();
        }
    }
}
