/*
 * Defines two bases and a card. The button base routes Button clicks to OnClick while the object
 * is enabled. The view base plays Start and End animator states and waits animTime after each. The
 * card shows the symbols of its CardData using sprites from the level module and reacts to hover
 * and drops. A matching drop rebuilds the dragged card from both cards' result symbols and then
 * refills this card from the module's next card. Init(LevelModule) must run before Init(CardData),
 * because UpdateViews reads controller.Sprites.
 */
using UnityEngine;
using DG.Tweening;
using Features.Animation;
using Features.Audio;
using Data;
using Features.Level;
using Features.Modules;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace Cards
{
    /// <summary>
    /// The click listener is attached only while enabled, so subclasses overriding OnEnable or
    /// OnDisable must call base to keep it.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public abstract class AbstractButton : MonoBehaviour
    {
        protected Button button;

        protected virtual void Awake()
        {
            button = GetComponent<Button>();
        }



        protected virtual void OnEnable()
        {
            button.onClick.AddListener(OnClick);
        }

        protected virtual void OnDisable()
        {
            button.onClick.RemoveListener(OnClick);
        }

        protected abstract void OnClick();

    }


    /// <summary>
    /// Callers that await StartAnimation or EndAnimation resume only after animTime seconds, so the
    /// transition finishes first.
    /// </summary>
    [RequireComponent(typeof(BaseAnimator))]
    public abstract class AbstractView : ModuleProvider<AudioModule>
    {
        /// <summary>
        /// Seconds waited after each Start or End animation; the inspector limits it to 0.01–1.
        /// </summary>
        [SerializeField, Range(0.01f,1f)] protected float animTime = 0.2f;
        protected BaseAnimator animator;

        protected virtual void Awake()
        {
            animator = GetComponent<BaseAnimator>();
        }

        
        public virtual async Awaitable StartAnimation()
        {
            animator?.Play("Start");
            // Without a module the appear sound is skipped, but the animation and wait still run.
            if (module != null)
            {
                module.Model.PlaySound(Sounds.Appear);
            }
            await Awaitable.WaitForSecondsAsync(animTime);
        }

        public virtual async Awaitable EndAnimation()
        {
            animator.Play("End");
            await Awaitable.WaitForSecondsAsync(animTime);
        }
    }
    
    [RequireComponent(typeof(CanvasGroup))]
    [RequireComponent(typeof(Canvas))]
    public class CardDropView : AbstractView , IDropHandler, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] protected InputActionReference reference;
        [SerializeField] protected Image symbolImg;
        [SerializeField] protected Image altSymbolImg;
        [SerializeField] protected Image resultImg;
        [SerializeField] protected Image cover;
        
        public CardState State { get; private set; }
        public Data.CardData Data { get; private set; }
        protected CanvasGroup canvasGroup;
        protected LevelModule controller;
        protected Canvas canvas;

        protected override void Awake()
        {
            base.Awake();
            canvasGroup = GetComponent<CanvasGroup>();
            // The card starts locked and transparent, and StartAnimation later moves it to Normal.
            // If Locked equals State's default value, ChangeState returns early and OnLockState
            // does not run here.
            ChangeState(CardState.Locked);
            canvasGroup.alpha = 0;
            canvas = GetComponent<Canvas>();
        }

        public void Init(LevelModule controller)
        {
            this.controller = controller;
        }

        public virtual void ChangeState(CardState state)
        {
            // Requests for the current state are ignored, so the state hooks run only on real
            // transitions.
            if (state == State)
                return;
            State = state;
            switch (state)
            {
                case CardState.Locked:
                    OnLockState();
                    break;
                case CardState.Normal:
                    OnNormalState();
                    break;
                case CardState.Dragging:
                    OnDragState();
                    break;
            }
        }

        protected virtual void OnLockState()
        {
            // With raycasts off, the card receives no hover or drop events and cannot start a
            // drag.
            canvasGroup.blocksRaycasts = false;
        }

        protected virtual void OnNormalState()
        {
            // Resting cards sit at sorting order 3, and OnDragState raises a dragged card to 4 so
            // it draws above them.
            canvas.sortingOrder = 3;
            canvasGroup.blocksRaycasts = true;
        }
        
        protected virtual void OnDragState()
        {
            canvas.sortingOrder = 4;
        }

        public virtual void Init(Data.CardData data)
        {
            Data = data;
            Debug.Log("init " + Data.ResultSymbol + " from " + gameObject.name);
            UpdateViews();
        }

        /// <summary>
        /// Shows the result and alt images only when their symbols are non-empty. Showing or hiding
        /// the result image also swaps the cover between the cards_1 and cards_2 sprites. The
        /// IsActive checks stop the cover from being reassigned when visibility is unchanged.
        /// </summary>
        protected virtual void UpdateViews()
        {
            symbolImg.sprite = controller.Sprites[Data.Symbol];
            if (Data.ResultSymbol != "")
            {
                resultImg.sprite = controller.Sprites[Data.ResultSymbol];
                if (!resultImg.IsActive())
                {
                    cover.sprite = controller.Sprites["cards_1"];
                    resultImg.gameObject.SetActive(true);
                }
            }
            else if (Data.ResultSymbol == "" && resultImg.IsActive())
            {
                cover.sprite = controller.Sprites["cards_2"];
                resultImg.gameObject.SetActive(false);
            }

            if (Data.AltSymbol != "")
            {
                altSymbolImg.sprite = controller.Sprites[Data.AltSymbol];
                if (!altSymbolImg.IsActive())
                {
                    altSymbolImg.gameObject.SetActive(true);
                }
            }
            else if(Data.AltSymbol=="" && altSymbolImg.IsActive())
            {
                altSymbolImg.gameObject.SetActive(false);
            }
        }
        
        public override async Awaitable StartAnimation()
        {
            await base.StartAnimation();
            ChangeState(CardState.Normal);
        }

        public override async Awaitable EndAnimation()
        {
            ChangeState(CardState.Locked);
            await base.EndAnimation();
        }
        
        /// <summary>
        /// Two cards merge when at least one has a result symbol and they share a symbol. Either
        /// their main symbols match, or one card's alt symbol matches the other's main or alt
        /// symbol. Example: A (Symbol x, Result r) and B (Symbol y, Alt x) merge because B's alt
        /// equals A's symbol.
        /// </summary>
        public virtual bool CanMerge(Data.CardData one, Data.CardData other)
        {
            return (other.ResultSymbol != "" || one.ResultSymbol != "") && (other.Symbol == one.Symbol ||
                   HasCommonAltSymbol(one, other) || HasCommonAltSymbol(other, one));
        }

        protected virtual bool HasCommonAltSymbol(Data.CardData one, Data.CardData other)
        {
            // An empty alt symbol never counts, so cards without alt symbols cannot match through
            // empty strings.
            return one.AltSymbol != "" && (one.AltSymbol == other.Symbol || one.AltSymbol == other.AltSymbol);
        }

        

        /// <summary>
        /// The non-empty result is passed first to CardData, with firstRes preferred when both are
        /// set; the third argument is always empty. Example: Merge("", "b") builds CardData("b",
        /// "", "").
        /// </summary>
        public virtual async Awaitable Merge(string firstRes, string secondRes)
        {
            await EndAnimation();

            if (firstRes != "")
            {
                Init(new Data.CardData(firstRes, secondRes, ""));
            }
            else
            {
                Init(new Data.CardData(secondRes, firstRes, ""));
            }
            await StartAnimation();
        }

        public virtual async Awaitable SetupNextCard()
        {
            Init(controller.GetNextCard());
            await StartAnimation();
        }
        

        /// <summary>
        /// Called on the drop target with itself as drop. The target's EndAnimation is started
        /// without awaiting, so it runs alongside the dragged card's merge. After a further
        /// animTime, the target loads the next card. Being async void, it cannot be awaited by
        /// HandleDrop.
        /// </summary>
        public virtual async void MergeCards(CardDropView drop, CardDropView drag)
        {
            EndAnimation();
            // The dragged card's result goes first, so it becomes the main symbol unless it is
            // empty.
            await drag.Merge(drag.Data.ResultSymbol, drop.Data.ResultSymbol);
            await Awaitable.WaitForSecondsAsync(animTime);
            await SetupNextCard();
        }

        public virtual void OnDrop(PointerEventData eventData)
        {
            var other = eventData.pointerDrag.GetComponent<CardDropView>();
            HandleDrop(other);
        }


        protected virtual void HandleDrop(CardDropView second)
        {
            // Dropping a card onto itself does nothing.
            if (second == this)
                return;
            if (CanMerge(Data, second.Data))
            {
                module.Model.PlaySound(Sounds.Match);
                MergeCards(this, second);
            }
            else
            {
                module.Model.PlaySound(Sounds.Wrong);
                WrongAnimation();
            }

            Debug.Log("drop " + second.Data.ResultSymbol + " on " + Data.ResultSymbol);
        }



        /// <summary>
        /// Locks the card for the one-second shake so it ignores drops and drags, then returns it
        /// to Normal.
        /// </summary>
        protected async void WrongAnimation()
        {
            ChangeState(CardState.Locked);
            animator.Play("Shake");
            await Awaitable.WaitForSecondsAsync(1f);
            ChangeState(CardState.Normal);
        }

        /// <summary>
        /// Hover scaling runs even while the card is in the Dragging state.
        /// </summary>
        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            animator.Play("ScaleIn");
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
            animator.Play("ScaleOut");
        }
    }
}
