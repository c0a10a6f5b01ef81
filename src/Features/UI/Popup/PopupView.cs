/*
 * A popup that plays its pages in sequence while the player is put into talk and tutor mode. Open
 * refills the queue with every page and shows the first one; Close closes and removes the front
 * page, then shows the next. When the queue runs out, ShowNext turns tutor mode off and returns
 * the ball state to normal, as OnDisable also does. busy blocks overlapping calls while an
 * animation is awaited.
 */
using System.Collections.Generic;
using Features.Level;
using Features.Modules;
using Player;
using UnityEngine;

namespace Features.UI.Popup
{
    public sealed class PopupView : ModuleProvider<LevelModule>, IPopupView
    {
        [SerializeField] private List<PageView> allPages;
        [SerializeField] bool openOnEnable = true;
        private Queue<PageView> pages = new();
        
        private bool busy;
        private bool loaded;
        
        private void Awake()
        {
            Init();
        }

        protected override void UpdateView()
        {
            base.UpdateView();

            if (openOnEnable)
                Open();
        }

        private void Init()
        {
            foreach (var p in allPages)
            {
                p.Init(this);
            }

            loaded = true;
        }

        public void Open()
        {
            if (busy)
                return;

            // Guarded because Open can run before module is set, but ShowNext's end case and
            // OnDisable need module.
            if (module != null)
            {
                module.Player.BallState = BallState.Talk;
                module.Player.SetTutor(true);
            }
            
            pages.Clear();

            if (!loaded)
            {
                Init();
            }
            
            // The front page stays in the queue while shown, so Peek finds it until Close dequeues
            // it.
            pages = new Queue<PageView>(allPages);

            ShowNext();
        }

        public async void Close()
        {
            if (busy)
                return;

            busy = true;

            if (pages.Count > 0)
            {
                await pages.Dequeue().Close();
            }

            // busy is cleared before ShowNext, which would otherwise return at once.
            busy = false;

            ShowNext();
        }

        public async void ShowNext()
        {
            if (busy)
                return;

            busy = true;

            if (pages.Count > 0)
            {
                await pages.Peek().Open();
            }
            else
            {
                module.Player.SetTutor(false);
                module.Player.BallState = BallState.Normal;
            }

            busy = false;
        }

        private void OnDisable()
        {
            busy = false;
            module.Player.SetTutor(false);
            module.Player.BallState = BallState.Normal;
            if (pages.Count > 0)
            {
                pages.Peek().gameObject.SetActive(false);
            }
        }
    }
}
