/*
 * Runs a drop target that shows the current level's messages one at a time as rows of symbol
 * views, checks each dropped card against the front symbol, and moves on until the level is won.
 * UpdateView hides old views and loads the message queue. UpdateViews then takes one message,
 * plays the bubble animation, spawns and animates its symbols, and selects the first one. A right
 * drop removes the front symbol and selects the next, or loads the next message, while a wrong
 * drop costs one hp. Raycasts stay blocked while animations run, so drops are taken only once a
 * symbol is selected.
 */
using System;
using Data;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Features.Animation;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Features.Level;
using Features.Modules;
using Features.Spawner;

namespace Cards
{
    [RequireComponent(typeof(CanvasGroup))]
    public class DropBox : ModuleProvider<LevelModule, Features.Audio.AudioModule>, IDropHandler
    {

        [SerializeField] protected GameObject symbolPrefab;
        [SerializeField] protected Transform layout;
        [SerializeField] protected float animTime = 0.4f;
        [SerializeField] protected Features.Animation.BaseAnimator animator;
        
        /// <summary>
        /// Built in OnModuleInited together with canvasGroup, so both exist only after module init.
        /// </summary>
        protected StackPool pool;
        /// <summary>
        /// Holds the current message's symbols in display order; the front one is the symbol the
        /// next card must match.
        /// </summary>
        protected readonly Queue<SymbolView> spawned = new Queue<SymbolView>();
        protected Queue<Message> messages;
        protected CanvasGroup canvasGroup;

        protected const string darkKey = "dark_";

        protected override void OnModuleInited()
        {
            base.OnModuleInited();

            canvasGroup = GetComponent<CanvasGroup>();
            pool = new StackPool(symbolPrefab, layout, 0);
        }

        protected virtual void SetupMessages()
        {
            // The queue copies the level's message list, so dequeuing here leaves the level data
            // as it is.
            messages = new Queue<Message>(module.GetCurrentLevel().Messages);
            canvasGroup.blocksRaycasts = false;
            UpdateViews();
        }

        protected override void UpdateView()
        {
            Clean();
            SetupMessages();
            base.UpdateView();
            module.Player.OnTutor += HideBubble;
            HideBubble(module.Player.IsTutor);
        }

        protected virtual void HideBubble(bool val)
        {
            animator.Play(val ? "Stop" : "Speak");
        }

        protected virtual async void OnWin()
        {
            await Awaitable.WaitForSecondsAsync(0.5f);
            module.Player.Win();
            module.Player.BallState = Player.BallState.Win;
            animator.gameObject.SetActive(false);
        }

        protected virtual void OnNextMessage()
        {
            module.Player.ChangeResets(1);
        }

        protected virtual async void UpdateViews()
        {
            
            // An empty queue means every message has been shown, and a level with no messages is
            // won at once.
            if(messages.Count == 0)
            {
                OnWin();
                return;
            }

            module.Player.BallState = Player.BallState.Talk;
            await BubbleAnim();
            OnNextMessage();
            var model = messages.Dequeue();
            foreach (var symbol in model.Symbols)
            {
                var go = pool.Spawn();
                var view = go.GetComponent<SymbolView>();
                // The sprite key is darkKey plus the symbol, so symbol "A" looks up "dark_A".
                view.Init(module.Sprites[darkKey + symbol], symbol);
                await view.StartAnimation();
                spawned.Enqueue(view);
            }
            // Forces the layout so the symbol positions are final before the first one is
            // selected.
            LayoutRebuilder.ForceRebuildLayoutImmediate(layout as RectTransform);
            await spawned.Peek().Select();
            canvasGroup.blocksRaycasts = true;
            module.Player.BallState = Player.BallState.Normal;
        }

        protected virtual async Awaitable BubbleAnim()
        {
            secondModule.Model.PlaySound(Features.Audio.Sounds.Cloud);
            animator.Play("Speak");
            await Awaitable.WaitForSecondsAsync(animTime);
            // The voice sound plays on about one bubble in five.
            if (UnityEngine.Random.value < 0.2f)
            {
                secondModule.Model.PlaySound(Features.Audio.Sounds.Voice);
            }
            animator.Play("Idle");
        }

        protected virtual async Awaitable OnNextSymbol()
        {
            await spawned.Peek().Select();
        }

        protected virtual async void OnRightCardDrop()
        {
            // Stops further drops while the matched symbol animates out.
            canvasGroup.blocksRaycasts = false;
            var sp = spawned.Dequeue();

            await sp.Deselect();
            await sp.EndAnimation();
            sp.gameObject.SetActive(false);
           
            
            // When the last symbol is gone, this stops the bubble and loads the next message.
            // UpdateViews turns raycasts back on itself, so the return skips the line below.
            if(spawned.Count == 0)
            {
                animator.Play("Stop");
                await Awaitable.WaitForSecondsAsync(animTime);
                canvasGroup.blocksRaycasts = false;
                UpdateViews();
                return;
            } else
            {
                await OnNextSymbol();
            }

            canvasGroup.blocksRaycasts = true;
        }

        public void OnDrop(PointerEventData eventData)
        {
            var card = eventData.pointerDrag.GetComponent<CardSlotView>();

            Debug.Log("drop " + card.Data.Symbol + " on drop box");

            Drop(card);
        }

        protected virtual async void Drop(CardSlotView card)
        {
            // A card matches if either its Symbol or its AltSymbol equals the front symbol's Id.
            if(card.Data.Symbol == spawned.Peek().Id || card.Data.AltSymbol == spawned.Peek().Id)
            {
                module.Player.BallState = Player.BallState.Good;
                // OnRightCardDrop is not awaited, so the sound and the next card setup run while
                // its animations play.
                OnRightCardDrop();
                secondModule.Model.PlaySound(Features.Audio.Sounds.Take);
            }
            else
            {
                module.Player.BallState = Player.BallState.Error;
                secondModule.Model.PlaySound(Features.Audio.Sounds.Wrong);
                module.Player.ChangeHp(-1);
            }

            // The card is replaced on both outcomes, and the ball state goes back to Normal only
            // after that.
            await card.SetupNextCard();
            
            module.Player.BallState = Player.BallState.Normal;
        }

        protected virtual void Clean()
        {
            // Views are hidden rather than destroyed, and the queue is left empty.
            while(spawned.Count > 0)
            {
                spawned.Dequeue().gameObject.SetActive(false);
            }
        }

        protected virtual void OnDisable()
        {
            // Removes the handler that UpdateView adds.
            module.Player.OnTutor -= HideBubble;
        }
    }
}
